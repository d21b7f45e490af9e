/*
 * Runs the map side of the game: it keeps every map's triggers and runners, moves runners along
 * their point paths, edits the player's planned route, places task and event triggers, and plans,
 * costs, builds and draws roads. Init must run first, because it loads or creates the map data,
 * picks the main runner, initialises the triggers and registers three timers that fire every game
 * minute for other runners, the main runner and road building. During a step, the runner's
 * movement is checked against trigger shapes to fire enter, stay and exit actions. Road planning
 * runs in order AddRoad, ConfirmRoadBuild, UpdateRoadBuilder and BuildRoadPoint, and RefreshRoad
 * redraws the road mesh after each state change. Shared state includes the registered map data,
 * the cached current map, the main runner, one reused collision buffer and a dirty flag for the
 * road caches.
 */
using System;
using System.Collections.Generic;
using System.Text;
using App.Common;
using App.Config.Extensions;
using DG.Tweening;
using IxraTor.Core;
using IxraTor.Utilities;
using UnityEngine;

public class MapSystem : LogicModuleBase, IMapSystem
{
    /// <summary>
    /// Registered data holding every map keyed by map ID; its CurrentMapID records the map the main
    /// runner's start position was last set for, which SetMainRunnerStart compares against.
    /// </summary>
    private MapDatas _mapData;
    /// <summary>
    /// Cache for GetCurrentMap; -1 in the ID guarantees the first call looks the map up.
    /// </summary>
    private MapData _currentMap;
    private int _currentMapID = -1;
    /// <summary>
    /// Set in Init to the first runner of the current map; stepping, path editing and trigger
    /// membership checks all act on this runner.
    /// </summary>
    public MapRunner MainRunner { get; private set; }

    public Dictionary<int, MapData> AllMapDatas()
    {
        return _mapData.AllMapDatas;
    }

    /// <summary>
    /// The current map ID must be a key of the map dictionary, which Init ensures by loading from
    /// file when needed; the cached object is replaced only when the ID changes or the cache is
    /// empty.
    /// </summary>
    public MapData GetCurrentMap()
    {
        if (_currentMapID != Data.Instance.CurrentMap || _currentMap == null)
        {
            _currentMapID = Data.Instance.CurrentMap;
            _currentMap = _mapData.AllMapDatas[Data.Instance.CurrentMap];
        }

        return _currentMap;
    }

    private MapCentext _context;
    public MapCentext Context => _context;

    /// <summary>
    /// One buffer reused by every CheckCollide call and cleared before each; in each entry the bool
    /// is treated as an entry crossing when true and an exit crossing when false, and the vector is
    /// where the crossing lies.
    /// </summary>
    private List<KeyValuePair<bool, Vector2>> _collidePointsCache = new List<KeyValuePair<bool, Vector2>>();
    /// <summary>
    /// Predicates that mark triggers for highlight; UniqueAdd keeps a predicate from being
    /// registered twice.
    /// </summary>
    private List<Predicate<MapTrigger>> _checkHighlightList = new List<Predicate<MapTrigger>>();

    /// <summary>
    /// Starts true so the first GetAllRoads builds the road list and city links; AddRoad and
    /// RemoveRoad set it again. While it is false, the caches keep the map that was passed at the
    /// last rebuild.
    /// </summary>
    private bool _allroadsDirty = true;
    private List<MapTrigger> _allRoads;
    private HashSet<LinkedCity> _linkCondition;
    private List<RoadBuildModule> _allRoadBuildModule;

    /// <summary>
    /// Distance step of 10 units used to sample a road for terrain and cost, and the grid step used
    /// to search for random target positions.
    /// </summary>
    public const float CalRoadCostDivision = 10;
    public const float RoadCostUnit = 100f;

    public override void Init()
    {
        // When RegisterData reports false, the map data is given an empty dictionary and map 0 as
        // its recorded map.
        if (!RegisterData<MapDatas>(out _mapData, "Default"))
        {
            _mapData.AllMapDatas = new Dictionary<int, MapData>();
            _mapData.CurrentMapID = 0;
        }

        // A map not yet in the saved data is loaded from its JSON before anything reads
        // GetCurrentMap.
        if (!_mapData.AllMapDatas.ContainsKey(Data.Instance.CurrentMap))
        {
            LoadFromFile();
        }

        // Seeds each map's ID counter from the trigger with the highest Id, so GetNewTriggerId
        // continues above loaded IDs; a map with no triggers keeps its stored counter.
        foreach (var map in AllMapDatas())
        {
            if (map.Value.TriggerList.Count > 0)
                map.Value.MaxTriggerId = map.Value.TriggerList.Max(t => t.Id).Id;
        }

        // The main runner starts each session with an empty point list and speed 1, so every step
        // moves it 1 unit per game minute until SetMainSpeed changes this.
        MainRunner = GetCurrentMap().RunnerList[0];
        MainRunner.Points = new List<Vector2>();
        MainRunner.Speed = 1;
        // GetMapFlag has to run before SetMainRunnerStart, because the start position may come
        // from the StartTrigger flag it parses.
        GetMapFlag();
        SetMainRunnerStart();
        ResetPath();
        // Recorded only after SetMainRunnerStart, so that method can still see that the map
        // differs from the last recorded one and reposition the runner.
        _mapData.CurrentMapID = Data.Instance.CurrentMap;
        InitTriggerList(GetCurrentMap().TriggerList);
        SetAllRunnerView(GetCurrentMap().RunnerList);
        _context = new MapCentext();
        // Three repeating timers each run once per game minute: other runners step without
        // collision, the main runner steps with collision under the Drive tag, and road build
        // teams make progress.
        GameMgr.Get<IGameTimer>().RegisterTimeRepeat(UpdateStep, GameDateTime.ByMinutes(1), GameTimerFuncTag.Default);
        GameMgr.Get<IGameTimer>().RegisterTimeRepeat(UpdateMainRunner, GameDateTime.ByMinutes(1), GameTimerFuncTag.Drive);
        GameMgr.Get<IGameTimer>().RegisterTimeRepeat(UpdateRoadBuilder, GameDateTime.ByMinutes(1), GameTimerFuncTag.Default);
        RefreshAllRoad();
        LocalizeMap();

        // Map, city and region names are rebuilt every time the localization update message
        // arrives.
        MessageManager.Instance.Get<LocalizationMsg>().RegisterHandler(LocalizationMsg.Update, (s, a) => { LocalizeMap(); });
    }

    /// <summary>
    /// Rewrites display names on every map from localization keys built from the map key, city ID
    /// and region ID; for map 2 and city 5 the keys are MapName_2, CityName_2_5 and CityDes_2_5.
    /// </summary>
    private void LocalizeMap()
    {
        foreach (var mapData in AllMapDatas())
        {
            mapData.Value.mapName = MapTriggerController.GetLocalizedName($"MapName_{mapData.Key}");
            foreach (var trigger in mapData.Value.TriggerList)
            {
                if (trigger.TriggerController is TriggerCity triggerCity)
                {
                    triggerCity.City.CityName = MapTriggerController.GetLocalizedName($"CityName_{mapData.Key}_{triggerCity.CityId}");
                    triggerCity.City.CityDescrition = MapTriggerController.GetLocalizedName($"CityDes_{mapData.Key}_{triggerCity.CityId}");
                }

                // Only regions with a positive RegionID get a localized name; others keep the name
                // they already hold.
                if (trigger.TriggerController is TriggerRegion triggerRegion && triggerRegion.RegionID > 0)
                {
                    triggerRegion.Name = MapTriggerController.GetLocalizedName($"RegionName_{triggerRegion.RegionID}");
                }
            }
        }
    }

    /// <summary>
    /// Parses each map's table string of the form key:value|key:value into a fresh dictionary; for
    /// example StartTrigger:5|Foo gives StartTrigger to 5 and Foo to an empty value.
    /// </summary>
    private void GetMapFlag()
    {
        foreach (var pair in _mapData.AllMapDatas)
        {
            pair.Value.addtionalData = new Dictionary<string, string>();
            var addtionalData = Data.Instance.TableAgent.GetString("MapAdditionalData", $"{pair.Key}", "Value");
            if (!String.IsNullOrEmpty(addtionalData))
            {
                var list = addtionalData.Split('|');
                foreach (var str in list)
                {
                    var data = str.Split(':');
                    // Dictionary.Add throws when a key repeats within one map's string.
                    pair.Value.addtionalData.Add(data[0], data.Length > 1 ? data[1] : "");
                }
            }
        }
    }

    /// <summary>
    /// Rebuilds the mesh of every road on the current map once at start-up.
    /// </summary>
    private void RefreshAllRoad()
    {
        foreach (var triggerRoad in GetAllRoads(Data.Instance.CurrentMap))
        {
            RefreshRoad(Data.Instance.CurrentMap, triggerRoad.Id);
        }
    }
    
    /// <summary>
    /// Merges saved triggers with the map's JSON by matching trigger names; each pair is compared,
    /// so cost grows with both list sizes.
    /// </summary>
    private void SycnMapData()
    {
        var jsonMapData = JsonUtil.Deserialize<MapData>(Singleton<ResourceManager>.Instance.Load<TextAsset>($"Text/MapJson/Map{Data.Instance.CurrentMap}", false).text);
        var triggerList = Data.Instance.Get<MapDatas>().AllMapDatas[Data.Instance.CurrentMap].TriggerList;
        for (int i = 0; i < jsonMapData.TriggerList.Count; i++)
        {
            for (int j = 0; j < triggerList.Count; j++)
            {
                if (triggerList[j].Name == jsonMapData.TriggerList[i].Name)
                {
                    // A saved city keeps its own modules, but the special, lacking and needed
                    // goods types are taken from the JSON city; the JSON trigger then replaces the
                    // saved one while holding the saved city object.
                    if (triggerList[j].TriggerController is TriggerCity savedTriggerCity && jsonMapData.TriggerList[i].TriggerController is TriggerCity jsonTriggerCity)
                    {
                        var savedCity = savedTriggerCity.City;
                        foreach (var module in savedCity.Modules)
                        {
                            if (module is SpecialGoods specialGoods)
                            {
                                // Each Find expects the JSON city to hold a module of the same
                                // type; if it does not, the cast yields null and reading the type
                                // throws.
                                specialGoods.SpecialGoodsType = (jsonTriggerCity.City.Modules.Find(m => m is SpecialGoods) as SpecialGoods).SpecialGoodsType;
                            }
                            else if (module is LackGoods lackGoods)
                            {
                                lackGoods.LackGoodsType = (jsonTriggerCity.City.Modules.Find(m => m is LackGoods) as LackGoods).LackGoodsType;
                            }
                            else if (module is NeedGoods needGoods)
                            {
                                needGoods.NeedGoodsType = (jsonTriggerCity.City.Modules.Find(m => m is NeedGoods) as NeedGoods).NeedGoodsType;
                            }
                        }

                        triggerList[j] = jsonMapData.TriggerList[i];
                        jsonTriggerCity.City = savedCity;
                    }
                    else if (triggerList[j].TriggerController is TriggerRegion triggerRegion && jsonMapData.TriggerList[i].TriggerController is TriggerRegion jsonRegion)
                    {
                        // Region triggers are replaced by their JSON version but keep their saved
                        // Disabled flag.
                        triggerList[j] = jsonMapData.TriggerList[i];
                        (triggerList[j].TriggerController as TriggerRegion).Disabled = triggerRegion.Disabled;
                    }
                }
            }
        }
    }
    
    /// <summary>
    /// Acts only when the map differs from the one last recorded. The start trigger comes from
    /// saved data, or else from the map's StartTrigger flag when that parses as an integer. The
    /// runner is placed on that trigger's shape position, or at the origin when no trigger matches.
    /// </summary>
    private void SetMainRunnerStart()
    {
        if (_mapData.CurrentMapID != Data.Instance.CurrentMap)
        {
            if (Data.Instance.StartTrigger <= 0 && GetCurrentMap().addtionalData.TryGetValue("StartTrigger", out var startStr) && int.TryParse(startStr, out var start))
            {
                Data.Instance.StartTrigger = start;
            }
            if (Data.Instance.StartTrigger > 0)
            {
                foreach (var trigger in GetCurrentMap().TriggerList)
                {
                    if (trigger.Id == Data.Instance.StartTrigger)
                    {
                        MainRunner.Position = trigger.Collide.Position;
                        return;
                    }
                }
            }

            MainRunner.Position = Vector2.zero;
        }
    }

    /// <summary>
    /// Runs every frame, while runner stepping runs on the game timer; triggers update here whether
    /// or not time is running.
    /// </summary>
    public override void Update()
    {
        UpdateTrigger();
        SetAllRunnerView(GetCurrentMap().RunnerList);
        DebugTool();
    }

    public void DebugTool()
    {
        // Holding Q and pressing the middle mouse button moves the main runner to the point under
        // the cursor.
        if (Input.GetMouseButtonDown(2) && Input.GetKey(KeyCode.Q))
        {
            MainRunner.Position = (Vector2) GameObject.FindObjectOfType<MapCameraController>().ToWorldPoint(Input.mousePosition);
        }
    }

    /// <summary>
    /// Clears the main runner's path state through MapRunner.Clear.
    /// </summary>
    public void ResetPath()
    {
        MainRunner.Clear();
    }

    public void RegisterHighLight(Predicate<MapTrigger> checkId)
    {
        _checkHighlightList.UniqueAdd(checkId);
    }

    /// <summary>
    /// Appends to the given list without clearing it; a trigger matched by two predicates is added
    /// twice.
    /// </summary>
    public List<int> GetHighLightList(List<int> outputList = null)
    {
        if (outputList == null)
        {
            outputList = new List<int>();
        }

        for (int i = 0; i < GetCurrentMap().TriggerList.Count; i++)
        {
            foreach (var check in _checkHighlightList)
            {
                if (check(GetCurrentMap().TriggerList[i]))
                {
                    outputList.Add(GetCurrentMap().TriggerList[i].Id);
                }
            }
        }

        return outputList;
    }

    List<Vector2> IMapSystem.GetPathPointList() => MainRunner.Points;

    /// <summary>
    /// Index is the next path point the runner is heading for, so this is true while at least one
    /// point is still ahead.
    /// </summary>
    public bool ContainsPathDrive()
    {
        return MainRunner.Index < MainRunner.Points.Count;
    }

    /// <summary>
    /// With a route, it closes the city view if one is open, then starts the runner, game time and
    /// the timer, and switches to the run state; without a route it only shows a hint dialog.
    /// </summary>
    public void BeginDriveAndTime()
    {
        if (ContainsPathDrive())
        {
            if (GameMgr.Get<IStateSceneManager>().GetCommandState() == "CityState")
            {
                GameMgr.Get<ICityManager>().ShowExitCity();
            }

            MainRunner.IsRunning = true;
            Logic.TimeStart();
            GameMgr.Get<IGameTimer>().DoStart();
            GameMgr.Get<IStateSceneManager>().ChangeCommandState("RunState");
        }
        else
        {
            UIManager.Instance.Open("DialogWindowUI", 0, "",
                new DialogWindowUI.DialogWindowUIArg("Common_Inform", Singleton<Localization>.Instance.GetText("MapSystem_NoRouteHint"), null, "Confirm_ZhiDaoLe", () => { }));
        }
    }

    /// <summary>
    /// Pauses the timer and moves the command state to StopState only when it was RunState, so
    /// other states are left alone.
    /// </summary>
    public void StopDriveAndTime()
    {
        MainRunner.IsRunning = false;
        GameMgr.Get<IGameTimer>().Pause();
        if (GameMgr.Get<IStateSceneManager>().GetCommandState() == "RunState")
        {
            GameMgr.Get<IStateSceneManager>().ChangeCommandState("StopState");
        }
    }

    /// <summary>
    /// Works in two modes: with no list it returns true at the first trigger within dis of the main
    /// runner that passes func; with a list it collects every such trigger, sorts them nearest
    /// first and returns whether any were found. With triggers at 5, 30 and 12 units and dis 20,
    /// the list holds the 5 and then the 12 unit ones.
    /// </summary>
    public bool FindTrigger(Predicate<MapTrigger> func, float dis, List<MapTrigger> outputList = null)
    {
        foreach (var trigger in GetCurrentMap().TriggerList)
        {
            if ((Vector2.Distance(trigger.Collide.Position, MainRunner.Position) <= dis) && func.Invoke(trigger))
            {
                if (outputList != null)
                    outputList.Add(trigger);
                else
                    return true;
            }
        }

        if (outputList != null && outputList.Count > 0)
        {
            outputList.Sort((MapTrigger t1, MapTrigger t2) =>
            {
                return Vector2.Distance(t1.Collide.Position, MainRunner.Position).CompareTo(Vector2.Distance(t2.Collide.Position, MainRunner.Position));
            });
        }

        return outputList != null ? outputList.Count > 0 : false;
    }

    /// <summary>
    /// Same search as above, but measured from originPos on the given map; an unknown map ID gives
    /// false and leaves the list unchanged.
    /// </summary>
    public bool FindTrigger(Vector2 originPos, int mapId, Predicate<MapTrigger> func, float dis, List<MapTrigger> outputList = null)
    {
        if (AllMapDatas().ContainsKey(mapId))
        {
            foreach (var trigger in AllMapDatas()[mapId].TriggerList)
            {
                if ((Vector2.Distance(trigger.Collide.Position, originPos) <= dis) && func.Invoke(trigger))
                {
                    if (outputList != null)
                        outputList.Add(trigger);
                    else
                        return true;
                }
            }
        }

        if (outputList != null && outputList.Count > 0)
        {
            outputList.Sort((MapTrigger t1, MapTrigger t2) =>
            {
                return Vector2.Distance(t1.Collide.Position, originPos).CompareTo(Vector2.Distance(t2.Collide.Position, originPos));
            });
        }

        return outputList != null ? outputList.Count > 0 : false;
    }

    /// <summary>
    /// Returns 0 when the trigger is not on the current map, so a 0 result alone does not tell an
    /// absent trigger from a trigger at the runner's position.
    /// </summary>
    public float GetDisance(int triggerId)
    {
        var trg = GetCurrentMap().TriggerList.Find(t => t.Id == triggerId);
        if (trg != null)
        {
            return Vector2.Distance(MainRunner.Position, trg.Collide.Position);
        }

        return 0;
    }

    /// <summary>
    /// Returns 0 unless both triggers exist on the current map.
    /// </summary>
    public float GetDisance(int triggerId, int triggerId2)
    {
        var trg = GetCurrentMap().TriggerList.Find(t => t.Id == triggerId);
        var trg2 = GetCurrentMap().TriggerList.Find(t => t.Id == triggerId2);
        if (trg != null && trg2 != null)
        {
            return Vector2.Distance(trg2.Collide.Position, trg.Collide.Position);
        }

        return 0;
    }

    private bool UpdateTrigger()
    {
        // Walks backwards, so a controller that removes its own trigger during Update does not
        // cause the next trigger to be skipped.
        for (int i = GetCurrentMap().TriggerList.Count - 1; i >= 0; i--)
        {
            GetCurrentMap().TriggerList[i].TriggerController.Update();
        }

        return true;
    }

    /// <summary>
    /// Moves every runner except the main one by one unit of time with collision off, so these
    /// runners fire no trigger actions here.
    /// </summary>
    private bool UpdateStep(GameDateTime obj)
    {
        for (int i = 0; i < GetCurrentMap().RunnerList.Count; i++)
        {
            if (GetCurrentMap().RunnerList[i] != MainRunner)
                StepRunner(GetCurrentMap().RunnerList[i], 1, false);
        }

        return true;
    }

    public MapRunner FindRunner(int id)
    {
        return GetCurrentMap().RunnerList.Find(runner => runner.Id == id);
    }

    public bool RemoveRunner(int id)
    {
        return GetCurrentMap().RunnerList.RemoveAll(runner => runner.Id == id) > 0;
    }

    /// <summary>
    /// Steps the main runner once with collisions and then stops driving and the timer.
    /// </summary>
    public void UpdateMainRunner()
    {
        StepRunner(MainRunner, 1, true);
        StopDriveAndTime();
    }

    /// <summary>
    /// After the step, an exhausted path with Index above 0 means a route was driven, so the
    /// arrival dialog opens unless one is already open; Index 0 means there was no route. In both
    /// cases driving and time stop.
    /// </summary>
    private bool UpdateMainRunner(GameDateTime obj)
    {
        if (MainRunner != null)
            StepRunner(MainRunner, 1, true);
        if (!ContainsPathDrive())
        {
            if(MainRunner.Index > 0)
            {
                if(!UIManager.Instance.FindUI("DialogWindowUI"))
                    UIManager.Instance.Open("DialogWindowUI", 0, "",
                        new DialogWindowUI.DialogWindowUIArg("Common_Inform", Singleton<Localization>.Instance.GetText("MapSystem_ReachDestination"), null, "Common_Confirm", null));
            }
            else
            {
                UIManager.Instance.Open("DialogWindowUI", 0, "", new DialogWindowUI.DialogWindowUIArg("Common_Inform",
                    Singleton<Localization>.Instance.GetText("MapSystem_NoRouteHint"), null, "Common_Confirm", null));
            }
            
            StopDriveAndTime();
        }

        return true;
    }

    /// <summary>
    /// Reads the map JSON from resources and falls back to the file at the mod map path when no
    /// resource exists.
    /// </summary>
    private void LoadFromFile()
    {
        var mapText = Singleton<ResourceManager>.Instance.Load<TextAsset>($"Text/MapJson/Map{Data.Instance.CurrentMap}", false);
        string mapJsonStr;
        if (mapText == null)
        {
            mapJsonStr = System.IO.File.ReadAllText(Data.Instance.ModMapPath);
        }
        else
        {
            mapJsonStr = mapText.text;
        }

        var jsonMapData = JsonUtil.Deserialize<MapData>(mapJsonStr);
        
        // Adding the map under the current ID makes GetCurrentMap resolve to this object from now
        // on.
        _mapData.AllMapDatas.Add(Data.Instance.CurrentMap, jsonMapData);
        GetCurrentMap().MapSize = jsonMapData.MapSize;
        GetCurrentMap().RunnerList = jsonMapData.RunnerList;
        GetCurrentMap().TriggerList = jsonMapData.TriggerList;
    }

    /// <summary>
    /// Gives every controller its context and owning trigger; it runs in Init before _context is
    /// assigned.
    /// </summary>
    private void InitTriggerList(List<MapTrigger> triggerList)
    {
        for (int i = 0; i < triggerList.Count; i++)
        {
            MapTrigger mapTrigger = triggerList[i];
            mapTrigger.TriggerController.OnInit(_context, mapTrigger);
        }
    }

    /// <summary>
    /// Lets outside code initialise a trigger it added to a list itself.
    /// </summary>
    public void InitTrigger(MapTrigger mapTrigger)
    {
        mapTrigger.TriggerController.OnInit(_context, mapTrigger);
    }

    private void SetAllRunnerView(List<MapRunner> runnerList)
    {
        for (int i = 0; i < runnerList.Count; i++)
        {
            var mapRunner = runnerList[i];
        }
    }

    /// <summary>
    /// Moves a runner a distance of Speed times time, for example 1 unit per game minute at speed
    /// 1. GetNextRunPoint spends that budget segment by segment, advances Index and reports when
    /// the budget or the path is used up. With collisions on, each segment fires one enter or exit
    /// action for the crossing nearest the segment start. A final pass then fires enter, stay or
    /// exit from whether the end position lies inside each trigger.
    /// </summary>
    private void StepRunner(MapRunner mapRunner, float time, bool useCollide = true)
    {
        var leftDis = mapRunner.Speed * time;
        bool hasReachEnd = false;
        Vector2 newPosition = mapRunner.Position;

        float minDis = float.MaxValue;
        KeyValuePair<bool, Vector2> minCollide = new KeyValuePair<bool, Vector2>(false, Vector2.zero);
        MapTrigger minTrigger = null;
        // Runs at least once, so a runner with no points still gets one GetNextRunPoint call and,
        // with collisions on, the inclusion pass.
        do
        {
            minDis = float.MaxValue;
            minTrigger = null;
            // leftDis and Index are passed by reference, so each pass spends budget and may
            // advance to the next path point.
            hasReachEnd = mapRunner.GetNextRunPoint(ref leftDis, ref mapRunner.Index, newPosition, out var nextPoint);
            if (useCollide)
            {
                for (int i = 0; i < GetCurrentMap().TriggerList.Count; i++)
                {
                    _collidePointsCache.Clear();
                    GetCurrentMap().TriggerList[i].Collide.CheckCollide(newPosition, nextPoint, _collidePointsCache);
                    if (_collidePointsCache.Count > 0)
                    {
                        foreach (var collide in _collidePointsCache)
                        {
                            // Keeps only the crossing closest to the segment start across all
                            // triggers; any other crossing on the same segment fires no action in
                            // this loop and is left to the inclusion pass below.
                            if (Vector2.Distance(newPosition, collide.Value) < minDis)
                            {
                                minCollide = collide;
                                minDis = Vector2.Distance(newPosition, collide.Value);
                                minTrigger = GetCurrentMap().TriggerList[i];
                            }
                        }
                    }
                }

                // The runner is moved to the segment end before the action fires, so handlers see
                // the runner already at nextPoint.
                mapRunner.Position = nextPoint;
                newPosition = nextPoint;
                if (minTrigger != null)
                {
                    if (minCollide.Key)
                    {
                        // An entry crossing records the runner inside the trigger, so the
                        // inclusion pass below does not fire OnEnter for it again.
                        minTrigger.TriggerController.TryRunAction(MapTriggerController.TriggerAction.OnEnter, _context, mapRunner);
                        GetCurrentMap().RecordRunnerInTrigger(mapRunner.Id, minTrigger.Id);
                    }
                    else
                    {
                        minTrigger.TriggerController.TryRunAction(MapTriggerController.TriggerAction.OnExit, _context, mapRunner);
                        GetCurrentMap().RecordRunnerExitTrigger(mapRunner.Id, minTrigger.Id);
                    }
                }
            }
            else
            {
                mapRunner.Position = nextPoint;
                newPosition = nextPoint;
            }
        }
        while (!hasReachEnd);

        // This pass catches triggers the runner ended up inside or outside of without a nearest
        // crossing firing, and it fires OnStay once per step for every trigger that holds the
        // runner.
        if (useCollide)
        {
            for (int i = 0; i < GetCurrentMap().TriggerList.Count; i++)
            {
                var trigger = GetCurrentMap().TriggerList[i];
                if (trigger.Collide.CheckInclude(mapRunner.Position))
                {
                    if (!GetCurrentMap().RunnerIsInTrigger(mapRunner.Id, trigger.Id))
                    {
                        trigger.TriggerController.TryRunAction(MapTriggerController.TriggerAction.OnEnter, _context, mapRunner);
                        GetCurrentMap().RecordRunnerInTrigger(mapRunner.Id, trigger.Id);
                    }

                    trigger.TriggerController.TryRunAction(MapTriggerController.TriggerAction.OnStay, _context, mapRunner);
                }
                else if (GetCurrentMap().RunnerIsInTrigger(mapRunner.Id, trigger.Id))
                {
                    trigger.TriggerController.TryRunAction(MapTriggerController.TriggerAction.OnExit, _context, mapRunner);
                    GetCurrentMap().RecordRunnerExitTrigger(mapRunner.Id, trigger.Id);
                }
            }
        }
    }

    /// <summary>
    /// Fires OnExit for each trigger the main runner is recorded in and clears those records,
    /// without moving the runner.
    /// </summary>
    public void TryExitCurrentTrigger()
    {
        for (int i = 0; i < GetCurrentMap().TriggerList.Count; i++)
        {
            var trigger = GetCurrentMap().TriggerList[i];
            if (GetCurrentMap().RunnerIsInTrigger(MainRunner.Id, trigger.Id))
            {
                trigger.TriggerController.TryRunAction(MapTriggerController.TriggerAction.OnExit, _context, MainRunner);
                GetCurrentMap().RecordRunnerExitTrigger(MainRunner.Id, trigger.Id);
            }
        }
    }

    /// <summary>
    /// Fires OnEnter only for triggers where the main runner is already recorded as inside;
    /// triggers whose records were cleared are not entered here.
    /// </summary>
    public void TryEnterCurrentTrigger()
    {
        for (int i = 0; i < GetCurrentMap().TriggerList.Count; i++)
        {
            var trigger = GetCurrentMap().TriggerList[i];
            if (GetCurrentMap().RunnerIsInTrigger(MainRunner.Id, trigger.Id))
            {
                trigger.TriggerController.TryRunAction(MapTriggerController.TriggerAction.OnEnter, _context, MainRunner);
                GetCurrentMap().RecordRunnerInTrigger(MainRunner.Id, trigger.Id);
            }
        }
    }

    /// <summary>
    /// Appends to the given list and returns it, or returns a new list when none is passed.
    /// </summary>
    public List<MapTrigger> GetTriggersFromPoint(Vector2 point, List<MapTrigger> output = null)
    {
        if (output == null)
        {
            output = new List<MapTrigger>();
        }

        for (int i = 0; i < GetCurrentMap().TriggerList.Count; i++)
        {
            if (GetCurrentMap().TriggerList[i].Collide.CheckInclude(point))
            {
                output.Add(GetCurrentMap().TriggerList[i]);
            }
        }

        return output;
    }

    public bool TrgGetPlayerNextDistance(out float nextDis)
    {
        return TryGetNextDistance(MainRunner, out nextDis);
    }

    /// <summary>
    /// Adds or edits a route point of the main runner. The point is first clamped to the map: with
    /// MapSize (1000, 800), x stays in -500..500 and y in -400..400. The segment leading to it
    /// starts at the last point when appending, at the runner when editing the point it is heading
    /// for, or at the previous point when editing a later one. A blocked segment is shortened to
    /// just before the block.
    /// </summary>
    public void AddPathPoint(Vector2 pos, int index = -1)
    {
        var beforePoint = MainRunner.Position;
        pos.x = Mathf.Clamp(pos.x, -GetCurrentMap().MapSize.x / 2, GetCurrentMap().MapSize.x / 2);
        pos.y = Mathf.Clamp(pos.y, -GetCurrentMap().MapSize.y / 2, GetCurrentMap().MapSize.y / 2);
        if (index == -1)
        {
            if (MainRunner.Points.Count > 0)
            {
                beforePoint = MainRunner.Points[MainRunner.Points.Count - 1];
            }
        }
        else
        {
            // Editing index equal to Index keeps the runner's own position as the segment start;
            // points before Index have already been driven and cannot change.
            if (index != MainRunner.Index)
            {
                if (index > MainRunner.Index)
                {
                    // index must be below Points.Count here, or the read at index - 1 or the write
                    // at index below throws.
                    beforePoint = MainRunner.Points[index - 1];
                }
                else
                {
                    // 不可以改变已经跑完的路径点
                    return;
                }
            }
        }

        if (CheckMoveBlock(beforePoint, pos, out var blockPos))
        {
            pos = blockPos;
        }

        // When the edited point can no longer reach the point after it without a block, every
        // later point is dropped and the route ends at the edited point.
        if (index != -1 && index < MainRunner.Points.Count - 1)
        {
            var nextPoint = MainRunner.Points[index + 1];
            if (CheckMoveBlock(pos, nextPoint, out blockPos))
            {
                for (int i = MainRunner.Points.Count - 1; i > index; i--)
                {
                    MainRunner.Points.RemoveAt(i);
                }
            }
        }

        if (index == -1)
        {
            MainRunner.Points.Add(pos);
        }
        else
        {
            MainRunner.Points[index] = pos;
        }
    }

    /// <summary>
    /// Out-of-range indexes are ignored, leaving MaxIndex as it was.
    /// </summary>
    public void SetMaxIndex(MapRunner mapRunner, int index)
    {
        if (index >= 0 && index < mapRunner.Points.Count)
        {
            mapRunner.MaxIndex = index;
        }
    }

    /// <summary>
    /// float.MaxValue as the distance makes the search cover every region on the current map, so
    /// all regions with that name are toggled; the result says whether any matched.
    /// </summary>
    public bool EnableRegion(string regionName, bool enable)
    {
        var findList = new List<MapTrigger>();
        if (FindTrigger(t => (t.TriggerController is TriggerRegion tr && tr.Name == regionName), float.MaxValue, findList))
        {
            foreach (var stt in findList)
            {
                if (stt.TriggerController is TriggerRegion tri)
                {
                    tri.Disabled = !enable;
                }
            }

            return true;
        }

        return false;
    }

    /// <summary>
    /// Reports whether moving from start to end must stop early and where. It gathers entry
    /// crossings into enabled blocking regions and exit crossings out of enabled passable regions.
    /// Each point is then filtered by the regions covering it, and the crossing nearest start wins.
    /// </summary>
    private bool CheckMoveBlock(Vector2 start, Vector2 end, out Vector2 blockPos)
    {
        blockPos = Vector2.zero;
        var minDis = float.MaxValue;

        //铺设路线位于地图外
        var outMap = end.x <= -GetCurrentMap().MapSize.x / 2 || end.x >= GetCurrentMap().MapSize.x / 2 || end.y <= -GetCurrentMap().MapSize.y / 2 || end.y >= GetCurrentMap().MapSize.y / 2;
        // An end outside the map gives a clamped block position, but a kept region crossing found
        // below replaces it, since minDis is still at its maximum.
        if (outMap)
        {
            blockPos = new Vector2(Mathf.Clamp(end.x, -GetCurrentMap().MapSize.x / 2, GetCurrentMap().MapSize.x / 2), Mathf.Clamp(end.y, -GetCurrentMap().MapSize.y / 2, GetCurrentMap().MapSize.y / 2));
        }

        //获取在阻隔区或边界线上的点
        var onLinePoints = new List<(int, bool, KeyValuePair<bool, Vector2>, TriggerRegion)>();
        // Disabled regions are skipped entirely, so disabling a region both removes its block and
        // stops it from allowing passage.
        for (int i = 0; i < GetCurrentMap().TriggerList.Count; i++)
        {
            if (GetCurrentMap().TriggerList[i].TriggerController is TriggerRegion triggerRegion && !triggerRegion.Disabled)
            {
                _collidePointsCache.Clear();
                GetCurrentMap().TriggerList[i].Collide.CheckCollide(start, end, _collidePointsCache);
                foreach (var collide in _collidePointsCache)
                {
                    if (triggerRegion.Block && collide.Key)
                    {
                        onLinePoints.Add((triggerRegion.Order, true, collide, triggerRegion));
                    }
                    else if (!triggerRegion.Block && !collide.Key)
                    {
                        onLinePoints.Add((triggerRegion.Order, false, collide, triggerRegion));
                    }
                }
            }
        }

        //去除beImport标记区域中被其它区域包含的点
        for (int i = 0; i < onLinePoints.Count; i++)
        {
            // An entry into a blocking region is dropped when an enabled passable region of higher
            // Order covers the point, which lets a passable overlay cut through a block.
            var onLinePoint = onLinePoints[i];
            if (onLinePoint.Item2)
            {
                for (int j = 0; j < GetCurrentMap().TriggerList.Count; j++)
                {
                    if (GetCurrentMap().TriggerList[j].TriggerController is TriggerRegion tri && tri != onLinePoint.Item4 && !tri.Disabled && !tri.Block && tri.Order > onLinePoint.Item1)
                    {
                        if (GetCurrentMap().TriggerList[j].Collide.CheckInclude(onLinePoint.Item3.Value))
                        {
                            onLinePoints.RemoveAt(i);
                            i--;
                            break;
                        }
                    }
                }
            }
            else
            {
                //检测其它区域不禁止
                var isUnique = true;
                // A passable-region exit is kept only when an enabled blocking region covers the
                // point and no other enabled passable region of equal or higher Order does;
                // leaving into open ground or into another passable area does not block.
                for (int j = 0; j < GetCurrentMap().TriggerList.Count; j++)
                {
                    if (GetCurrentMap().TriggerList[j].TriggerController is TriggerRegion tri && tri != onLinePoint.Item4 && !tri.Disabled)
                    {
                        if (GetCurrentMap().TriggerList[j].Collide.CheckInclude(onLinePoint.Item3.Value))
                        {
                            if (tri.Block)
                            {
                                isUnique = false;
                            }
                            else
                            {
                                if (tri.Order >= onLinePoint.Item1)
                                {
                                    isUnique = false;
                                    onLinePoints.RemoveAt(i);
                                    i--;
                                    break;
                                }
                            }
                        }
                    }
                }

                if (isUnique)
                {
                    onLinePoints.RemoveAt(i);
                    i--;
                }
            }
        }

        //获取最短的已经阻隔值
        foreach (var onLinePoint in onLinePoints)
        {
            // The stop point is moved 0.01 back toward start so it lies outside the blocking
            // shape; start (0,0) with a crossing at (10,0) gives (9.99,0).
            var point = onLinePoint.Item3;
            var pathLen = Vector2.Distance(start, point.Value);
            if (pathLen < minDis)
            {
                blockPos = point.Value + (start - point.Value).normalized * 0.01f;
                minDis = pathLen;
            }
        }

        return minDis < float.MaxValue || outMap;
    }

    /// <summary>
    /// Looks ahead without moving the runner: a local copy of Index and an unlimited distance
    /// budget give the next segment. It returns the distance to the nearest crossing of any trigger
    /// on that segment. With no crossing, it returns the distance to the point at Index and reports
    /// true when that is above 0.1.
    /// </summary>
    public bool TryGetNextDistance(MapRunner mapRunner, out float nextDis)
    {
        var lastDis = float.MaxValue;
        var position = mapRunner.Position;
        nextDis = float.MaxValue;
        MapTrigger minTrigger = null;

        var index = mapRunner.Index;
        mapRunner.GetNextRunPoint(ref lastDis, ref index, position, out var nextPoint);
        //计算与触发点的最近碰撞点
        for (int i = 0; i < GetCurrentMap().TriggerList.Count; i++)
        {
            _collidePointsCache.Clear();
            GetCurrentMap().TriggerList[i].Collide.CheckCollide(position, nextPoint, _collidePointsCache);
            if (_collidePointsCache.Count > 0)
            {
                foreach (var collide in _collidePointsCache)
                {
                    if (Vector2.Distance(position, collide.Value) < nextDis)
                    {
                        nextDis = Vector2.Distance(position, collide.Value);
                        minTrigger = GetCurrentMap().TriggerList[i];
                    }
                }
            }
        }

        if (minTrigger != null)
        {
            return true;
        }

        //前往下个路线点
        if (mapRunner.Index < mapRunner.Points.Count)
        {
            nextDis = Vector2.Distance(mapRunner.Position, mapRunner.Points[mapRunner.Index]);
        }

        // When Index is past the last point, nextDis stays float.MaxValue and the result is true.
        return nextDis > 0.1f;
    }

    void IMapSystem.SetMainSpeed(float v)
    {
        MainRunner.Speed = v;
    }

    /// <summary>
    /// Overwrites any Id on the trigger with the next ID from the current map's counter and adds it
    /// to the current map only.
    /// </summary>
    public void AddTrigger(MapTrigger mapTrigger)
    {
        mapTrigger.Id = GetNewTriggerId();
        GetCurrentMap().TriggerList.Add(mapTrigger);
        mapTrigger.TriggerController.OnInit(_context, mapTrigger);
    }

    // \brief 在地图上根据事件template_id设置事件触发器
    public void AddEventRegion(int tid, Vector2 position, float size = 20f)
    {
        // The trigger is a circle of radius size at position, named from the event template and
        // set to remove itself once entered.
        MapTrigger trg = new MapTrigger();
        trg.Id = GetNewTriggerId();
        trg.Name = GameMgr.Get<IEventManager>().GetTemplateName(tid);
        trg.Collide = new CircleCollide
        {
            Position = position,
            Radius = size
        };
        trg.TriggerController = new TriggerPlayerEvent
        {
            EnterEvent = tid,
            DestoryWhenEnterEnable = true,
        };

        this.AddTrigger(trg);
    }

    /// <summary>
    /// Creates a new runner on the current map together with a circle trigger. Its controller wraps
    /// a self-removing player event and a simple move AI built from speed, radius, run time and
    /// stop time. Because this runner is not the main runner, UpdateStep moves it each game minute
    /// without collisions.
    /// </summary>
    public void AddRunnerEventRegion(int tid, Vector2 position, float size, float speed, float radius, int runtime, int stoptime)
    {
        MapTrigger trg = new MapTrigger();
        trg.Id = GetNewTriggerId();

        MapRunner runner = new MapRunner();
        // The runner ID is the largest existing runner ID plus one, read before the runner is
        // added.
        runner.Id = GetNewRunnerId();
        GetCurrentMap().RunnerList.Add(runner);
        trg.Name = GameMgr.Get<IEventManager>().GetTemplateName(tid);
        trg.Collide = new CircleCollide
        {
            Position = position,
            Radius = size
        };
        trg.TriggerController = new TriggerRunnerEvent
        {
            enable = true,
            originController = new TriggerPlayerEvent
            {
                EnterEvent = tid,
                DestoryWhenEnterEnable = true,
            },
            runnerAI = new SimpleMoveRunnerAI
            {
                speed = speed,
                stopTime = stoptime,
                runTime = runtime,
                radius = radius,
            },
            runner = runner,
            runnerId = runner.Id
        };

        this.AddTrigger(trg);
    }

    // 检查当前位置是否有对应taskID的触发器；如果没有，在startPos周围随机dis处生成一个对应的触发器
    public bool CheckOrCreateTaskRegion(out int triggerID, int tid, Vector2 startPos,
                                        float dis, float size = 20f, string regionName = "")
    {
        // Keeps at most one task trigger per task ID on the current map: an existing one is
        // reused, otherwise a new circle is placed at a random position near startPos inside
        // regions whose AppearanceName equals regionName. The returned flag says whether the main
        // runner stands inside it now.
        bool IsIn = false;
        MapTrigger trg = GetCurrentMap().TriggerList.Find(t => (t.TriggerController is TriggerTask && ((TriggerTask)t.TriggerController).TaskEvent == tid));
        if (trg == null)
        {
            trg = new MapTrigger();
            trg.Id = GetNewTriggerId();
            trg.Name = GameMgr.Get<IEventManager>().GetTemplateName(tid);
            trg.Collide = new CircleCollide
            {
                Position = GameMgr.Get<IMapSystem>().GetRandomTargetPosition(startPos, dis, tri => (tri.TriggerController is TriggerRegion triggerRegion && triggerRegion.AppearanceName == regionName)),
                Radius = size
            };
            trg.TriggerController = new TriggerTask { TaskEvent = tid };

            AddTrigger(trg);
        }
        triggerID = trg.Id;
        if (trg.Collide.CheckInclude(MainRunner.Position))
            IsIn = true;
        return IsIn;
    }

    //根据条件检查或创建区域
    public bool CheckOrCreateTaskRegion(out int triggerID, int tid, Vector2 startPos,
                                        float dis, float size = 20f, Predicate<MapTrigger> condition = null)
    {
        // Same as the overload above, but the placement filter is any predicate; a null predicate
        // falls back to a plain random point.
        bool IsIn = false;
        MapTrigger trg = GetCurrentMap().TriggerList.Find(t => (t.TriggerController is TriggerTask && ((TriggerTask)t.TriggerController).TaskEvent == tid));
        if (trg == null)
        {
            trg = new MapTrigger();
            trg.Id = GetNewTriggerId();
            trg.Name = GameMgr.Get<IEventManager>().GetTemplateName(tid);
            trg.Collide = new CircleCollide
            {
                Position = GameMgr.Get<IMapSystem>().GetRandomTargetPosition(startPos, dis, condition),
                Radius = size
            };
            trg.TriggerController = new TriggerTask { TaskEvent = tid };

            AddTrigger(trg);
        }
        triggerID = trg.Id;
        if (trg.Collide.CheckInclude(MainRunner.Position))
            IsIn = true;
        return IsIn;
    }



    // 检查指定地图特定位置是否有对应taskID的触发器；如果没有，在指定地图，指定位置挂载对应任务的触发器
    public bool CheckOrCreateTaskRegionInSpecificPosition(int mapId, int taskId, float posX, float posY, out int triggerId, float size = 20f)
    {
        // Works on any map, not only the current one, so the ID comes from that map's own counter
        // and the trigger is added and initialised directly instead of through AddTrigger. An
        // unknown map gives triggerId -1 and false.
        triggerId = -1;
        if (AllMapDatas().ContainsKey(mapId))
        {
            var trigger = AllMapDatas()[mapId].TriggerList.Find(t => (t.TriggerController is TriggerTask && ((TriggerTask)t.TriggerController).TaskEvent == taskId));
            if (trigger == null)
            {
                trigger = new MapTrigger();
                trigger.Id = GetNewTriggerIdInSpecificMap(mapId);
                trigger.Name = GameMgr.Get<IEventManager>().GetTemplateName(taskId);
                trigger.Collide = new CircleCollide
                {
                    Position = new Vector2(posX, posY),
                    Radius = size
                };
                trigger.TriggerController = new TriggerTask { TaskEvent = taskId };

                AllMapDatas()[mapId].TriggerList.Add(trigger);
                trigger.TriggerController.OnInit(_context, trigger);
            }
            triggerId = trigger.Id;
            // The inclusion test uses the main runner's position even when mapId is not the
            // current map.
            return trigger.Collide.CheckInclude(MainRunner.Position);
        }

        return false;
    }

    /// <summary>
    /// Picks a random reachable point between dis/3 and dis from start. Without a condition, it
    /// draws a random direction and radius, so dis 90 gives a radius of 30 to 90, and retries until
    /// the path from start is unblocked, up to 100 tries. With a condition, it scans a 10-unit grid
    /// over the square around start for points inside a matching trigger that are reachable, and
    /// picks one at random.
    /// </summary>
    public Vector2 GetRandomTargetPosition(Vector2 start,
                                           float dis, Predicate<MapTrigger> condition = null)
    {
        System.Func<Vector2> DefaultMethod = () =>
        {
            var minRadius = dis / 3;
            int count = 0;
            Vector2 pos, blockPos;
            do
            {
                pos = start + UnityEngine.Random.insideUnitCircle.normalized * UnityEngine.Random.Range(minRadius, dis);
                count++;
            }
            while (CheckMoveBlock(start, pos, out blockPos) && count < 100);

            // When the count reaches 100, the block position from the last check is returned
            // instead of the drawn point.
            if (count == 100)
            {
                return blockPos;
            }
            else
                return pos;
        };

        if (condition == null)
        {
            return DefaultMethod();
        }
        else
        {
            var ToutputList = new List<MapTrigger>();
            // Matching triggers are gathered within 10000 units of the main runner's position, not
            // of start.
            FindTrigger(condition, 10000, ToutputList);
            if (ToutputList.Count != 0)//存在符合条件的Trigger
            {
                var outputList = new List<Vector2>();
                // The grid covers start minus dis up to below start plus dis on both axes; dis 50
                // gives 10 by 10 candidate points before the filters.
                for (float i = start.x - dis; i < start.x + dis; i += CalRoadCostDivision)
                {
                    for (float j = start.y - dis; j < start.y + dis; j += CalRoadCostDivision)
                    {
                        foreach (var Trigger in ToutputList)
                        {
                            var targetPos = new Vector2(i, j);
                            // A grid point inside two matching triggers is added twice, which
                            // doubles its chance of being chosen.
                            if ((Vector2.Distance(targetPos, start) < dis) && Trigger.Collide.CheckInclude(targetPos) && !CheckMoveBlock(start, targetPos, out var blockPos) && Vector2.Distance(targetPos, start) > dis / 3)
                            {
                                outputList.Add(targetPos);
                            }
                        }


                    }
                }
                if (outputList.Count > 0)
                {
                    var randomIndex = UnityEngine.Random.Range(0, outputList.Count);
                    return outputList[randomIndex];
                }
                else
                {
                    Debug.Log("一个点都没找到，你怎么回事");
                    return DefaultMethod();
                }
            }
            else
            {
                Debug.Log("一个Trigger都没找到，你怎么回事");
                return DefaultMethod();
            }
        }
    }

    /// <summary>
    /// Removes every trigger with that ID on the map, calling each controller's OnDestroy first,
    /// and reports whether any was found; -1 means the current map, and a map ID missing from the
    /// dictionary throws.
    /// </summary>
    public bool RemoveTrigger(int triggerId, int mapId = -1)
    {
        if (mapId == -1)
        {
            mapId = Data.Instance.CurrentMap;
        }

        var triggers = AllMapDatas()[mapId].TriggerList.FindAll(t => t.Id == triggerId);
        for (int i = triggers.Count - 1; i >= 0; i--)
        {
            var trigger = triggers[i];
            if (trigger.TriggerController != null)
            {
                trigger.TriggerController.OnDestroy();
            }

            AllMapDatas()[mapId].TriggerList.Remove(trigger);
        }

        return triggers.Count > 0;
    }

    /// <summary>
    /// Returns the first trigger with the ID, or null; the map ID must exist in the dictionary.
    /// </summary>
    public MapTrigger GetTrigger(int triggerId, int mapID = -1)
    {
        if (mapID == -1)
        {
            mapID = Data.Instance.CurrentMap;
        }

        foreach (var trigger in _mapData.AllMapDatas[mapID].TriggerList)
        {
            if (trigger.Id == triggerId)
            {
                return trigger;
            }
        }

        return null;
    }

    /// <summary>
    /// The counter only grows, so IDs of removed triggers are not handed out again on that map.
    /// </summary>
    private int GetNewTriggerId()
    {
        GetCurrentMap().MaxTriggerId++;
        return GetCurrentMap().MaxTriggerId;
    }

    /// <summary>
    /// Scans for the largest runner ID and adds one; runners 1 and 3 give 4, and removing the
    /// highest runner lets its ID be reused.
    /// </summary>
    private int GetNewRunnerId()
    {
        var maxId = 0;
        foreach (var runner in GetCurrentMap().RunnerList)
        {
            if (runner.Id > maxId)
            {
                maxId = runner.Id;
            }
        }

        return maxId + 1;
    }

    /// <summary>
    /// -1 is returned when the map is unknown, and the counter of that map only grows.
    /// </summary>
    private int GetNewTriggerIdInSpecificMap(int mapId)
    {
        if (!AllMapDatas().ContainsKey(mapId))
        {
            // 表示该地图不存在
            return -1;
        }
        AllMapDatas()[mapId].MaxTriggerId++;
        return AllMapDatas()[mapId].MaxTriggerId;
    }



    // 直接移动摄像机到指定城市
    public Vector2 GotoCity(int cityId)
    {
        // Moves the map camera to the city's position, which is (0,0) when the city or its trigger
        // is not found.
        var targetPos = new Vector2(0, 0);
        // 根据cityid添加一个摄像机锁定点
        targetPos = GetCityPos(cityId);
        GameObject.FindObjectOfType<MapCameraController>().InMapPosition = targetPos;
        return targetPos;
    }

    /// <summary>
    /// Returns zero when the city manager does not know the city; otherwise it returns the position
    /// of the last TriggerCity on the current map with that city ID, or (0,0) when none matches.
    /// </summary>
    public Vector2 GetCityPos(int cityId)
    {
        var targetPos = new Vector2(0, 0);

        if (!GameMgr.Get<ICityManager>().FindCity(cityId, out var city))
            return Vector2.zero;

        var TriggerList = GetCurrentMap().TriggerList;
        foreach (var trigger in TriggerList)
        {

            if (trigger.TriggerController is TriggerCity triggercity && triggercity.CityId == cityId)
            {
                var targetTrigger = GetCurrentMap().TriggerList.Find(T => T.Id == trigger.Id);
                if (targetTrigger != null)
                {
                    targetPos = targetTrigger.Collide.Position;
                }
            }
        }

        return targetPos;
    }

    /// <summary>
    /// Same lookup on a given map; an unknown map or city gives (0,0).
    /// </summary>
    public Vector2 GetCityPos(int mapId, int cityId)
    {
        var targetPos = new Vector2(0, 0);

        if (!GameMgr.Get<IMapSystem>().AllMapDatas().TryGetValue(mapId, out var mapData))
            return targetPos;
        if (!GameMgr.Get<ICityManager>().FindCity(cityId, mapId, out var city))
            return Vector2.zero;

        var TriggerList = mapData.TriggerList;
        foreach (var trigger in TriggerList)
        {

            if (trigger.TriggerController is TriggerCity triggercity && triggercity.CityId == cityId)
            {
                var targetTrigger = mapData.TriggerList.Find(T => T.Id == trigger.Id);
                if (targetTrigger != null)
                {
                    targetPos = targetTrigger.Collide.Position;
                }
            }
        }

        return targetPos;
    }
    
    /// <summary>
    /// Matches the task controller's _triggerId field rather than the trigger's own Id, returning
    /// the last match's position or (0,0).
    /// </summary>
    public Vector2 GetTriggerPos(int mapId, int triggerId)
    {
        var targetPos = new Vector2(0, 0);
        if (!GameMgr.Get<IMapSystem>().AllMapDatas().TryGetValue(mapId, out var mapData))
            return targetPos;
        var TriggerList = mapData.TriggerList;
        foreach (var trigger in TriggerList)
        {

            if (trigger.TriggerController is TriggerTask triggerTask && triggerTask._triggerId == triggerId)
            {
                var targetTrigger = mapData.TriggerList.Find(T => T.Id == trigger.Id);
                if (targetTrigger != null)
                {
                    targetPos = targetTrigger.Collide.Position;
                }
            }
        }
        return targetPos;
    }

    /// <summary>
    /// Same _triggerId match on the current map; the camera is moved even when nothing matched,
    /// which sends it to (0,0).
    /// </summary>
    public Vector2 GotoTrigger(int triggerID)
    {
        var targetPos = new Vector2(0, 0);
        var TriggerList = GetCurrentMap().TriggerList;
        foreach (var trigger in TriggerList)
        {

            if (trigger.TriggerController is TriggerTask triggerTask && triggerTask._triggerId == triggerID)
            {
                var targetTrigger = GetCurrentMap().TriggerList.Find(T => T.Id == trigger.Id);
                if (targetTrigger != null)
                {
                    targetPos = targetTrigger.Collide.Position;
                }
            }
        }
        GameObject.FindObjectOfType<MapCameraController>().InMapPosition = targetPos;
        return targetPos;
    }

    /// <summary>
    /// Grows every region whose AppearanceName contains Infect by Rate radius units; such triggers
    /// must use CircleCollide, since the cast result is used without a null check.
    /// </summary>
    public void ExpandAllInffectedAreas(float Rate)
    {
        foreach (var trigger in GetCurrentMap().TriggerList)
        {
            if (trigger.TriggerController is TriggerRegion && (trigger.TriggerController as TriggerRegion).AppearanceName.Contains("Infect"))
            {
                (trigger.Collide as CircleCollide).Radius += Rate;
            }
        }
    }

    public List<MapTrigger> GetAllRoads(int mapId)
    {
        CacheRoadData(mapId);
        return _allRoads;
    }
    public HashSet<LinkedCity> GetLinkCondition(int mapId)
    {
        CacheRoadData(mapId);
        return _linkCondition;
    }

    /// <summary>
    /// The flag is cleared before rebuilding so that the GetAllRoads call inside CalLinkCondition
    /// reads the fresh list instead of rebuilding again.
    /// </summary>
    public void CacheRoadData(int mapId)
    {
        if (_allroadsDirty)
        {
            _allroadsDirty = false;
            CacheAllRoad(mapId);
            CalLinkCondition(mapId);
        }
    }

    /// <summary>
    /// Collects every trigger with a road controller on the given map; an unknown map gives an
    /// empty list.
    /// </summary>
    private void CacheAllRoad(int mapId)
    {
        _allRoads = new List<MapTrigger>();
        if (_mapData.AllMapDatas.ContainsKey(mapId))
        {
            foreach (var tri in _mapData.AllMapDatas[mapId].TriggerList)
            {
                if (tri.TriggerController is TriggerRoad)
                {
                    _allRoads.Add(tri);
                }
            }
        }
    }

    /// <summary>
    /// For each road it follows road-point links out of its start and end, recursively, and gathers
    /// the city IDs reached; every pair of distinct cities in that set is stored as linked.
    /// pastRoads is shared across the whole pass, so each road is walked at most once. Cities {3,
    /// 7, 9} give pairs (3,7), (3,9) and (7,9).
    /// </summary>
    private void CalLinkCondition(int mapId)
    {
        _linkCondition = new HashSet<LinkedCity>();
        HashSet<TriggerRoad> pastRoads = new HashSet<TriggerRoad>();
        foreach (var road in GetAllRoads(mapId))
        {
            HashSet<int> linkedCity = new HashSet<int>();
            var roadController = (road.TriggerController as TriggerRoad);
            CalRoad(roadController);

            foreach (var city1 in linkedCity)
            {
                foreach (var city2 in linkedCity)
                {
                    if (city1 != city2)
                    {
                        // LinkedCity orders its two IDs, so the pairs (7,3) and (3,7) become the
                        // same set entry.
                        _linkCondition.Add(new LinkedCity(city1, city2));
                    }
                }
            }
            // Local function that captures the current road's linkedCity set and the shared
            // pastRoads set; the pastRoads check also stops loops in circular road links.
            void CalRoad(TriggerRoad _road)
            {
                //已经计算过
                if (pastRoads.Contains(_road))
                {
                    return;
                }

                pastRoads.Add(_road);

                if (_road.startRoadPoint.roadType == RoadPoint.RoadPointType.City)
                {
                    linkedCity.Add(_road.startRoadPoint.cityID);
                }
                else if (_road.startRoadPoint.roadType == RoadPoint.RoadPointType.RoadPoint)
                {
                    // A road point endpoint refers to another road by trigger ID; only the first
                    // road with that ID is followed.
                    foreach (var item in _mapData.AllMapDatas[mapId].TriggerList)
                    {
                        if (item.TriggerController is TriggerRoad nextRoad && item.Id == _road.startRoadPoint.roadId)
                        {
                            CalRoad(nextRoad);
                            break;
                        }
                    }
                }

                if (_road.endRoadPoint.roadType == RoadPoint.RoadPointType.City)
                {
                    linkedCity.Add(_road.endRoadPoint.cityID);
                }
                else if (_road.endRoadPoint.roadType == RoadPoint.RoadPointType.RoadPoint)
                {
                    foreach (var item in _mapData.AllMapDatas[mapId].TriggerList)
                    {
                        if (item.TriggerController is TriggerRoad nextRoad && item.Id == _road.endRoadPoint.roadId)
                        {
                            CalRoad(nextRoad);
                            break;
                        }
                    }
                }
            }
        }
    }
    //添加一条路，仅添加到固定数据
    public bool AddRoad(int mapId, int cityId, int order, string name,RoadPoint startPoint,RoadPoint endPoint, out MapTrigger trigger)
    {
        //检测重名
        foreach (var tri in GetAllRoads(mapId))
        {
            // A road name already used on that map makes the call fail with a null trigger.
            if (tri.TriggerController is TriggerRoad road && road.Name == name)
            {
                trigger = null;
                return false;
            }
        }

        // Builds a path from the start and end points: a city endpoint adds the position of every
        // city trigger with that city ID, and a road point endpoint adds its stored position. The
        // path is 40 wide and becomes a Subway road when the current map is underground.
        trigger = new MapTrigger();
        trigger.Name = name;
        var points = new List<Vector3>();
        if (startPoint.roadType == RoadPoint.RoadPointType.City)
        {
            if (_mapData.AllMapDatas.ContainsKey(mapId))
            {
                foreach (var tri in _mapData.AllMapDatas[mapId].TriggerList)
                {
                    if (tri.TriggerController is TriggerCity city && city.CityId == startPoint.cityID)
                    {
                        points.Add(tri.Collide.Position);
                    }
                }
            }
        }else if (startPoint.roadType == RoadPoint.RoadPointType.RoadPoint)
        {
            points.Add(startPoint.pos);
        }

        if (endPoint.roadType == RoadPoint.RoadPointType.City)
        {
            if (_mapData.AllMapDatas.ContainsKey(mapId))
            {
                foreach (var tri in _mapData.AllMapDatas[mapId].TriggerList)
                {
                    if (tri.TriggerController is TriggerCity city && city.CityId == endPoint.cityID)
                    {
                        points.Add(tri.Collide.Position);
                    }
                }
            }
        }
        else if (endPoint.roadType == RoadPoint.RoadPointType.RoadPoint)
        {
            points.Add(endPoint.pos);
        }

        trigger.Collide = new PathCollide()
        {
            pathData = points,
            pathWidth = 40
        };

        (trigger.Collide as PathCollide).ProcessData();

        string type = "Road";
        if (GetCurrentMap().mapType == MapTypeEnum.Underground){
            type = "Subway";
        }

        trigger.TriggerController = new TriggerRoad
        {
            Name = name,
            AppearanceName = "RoadArea",
            Order=order,
            startRoadPoint = startPoint,
            endRoadPoint = endPoint,
            builderCityID = cityId,
            builderMapID = mapId,
            canDemolish = true,
            Infos = new List<HeapKeyValue>
            {
                new HeapKeyValue
                {
                    // The four Infos mark the road type, camping, power bonus and power 100;
                    // RefreshRoad reads the Subway entry to choose mesh columns.
                    Name = type,
                    Value = 1
                },
                new HeapKeyValue
                {
                    Name="CanCamp",
                    Value=1,
                },
                new HeapKeyValue
                {
                    Name="PowerPlus",
                    Value=1,
                },
                new HeapKeyValue
                {
                    Name="Power",
                    Value=100
                }
            }
        };

        // AddTrigger adds to the current map whatever mapId says, and marking the caches dirty
        // makes the next GetAllRoads include the new road.
        AddTrigger(trigger);
        _allroadsDirty = true;
        return true;
    }
    /// <summary>
    /// Finds the road trigger on the given map. For each build point it may drop a chest, then
    /// removes the point's trigger and resets the builder city's team for that index. Finally it
    /// takes the road out of the trigger list and marks the road caches dirty.
    /// </summary>
    public void RemoveRoad(int mapId, int triggerId)
    {
        //拆道路，必须把已经建成的道路变得无法通过，并进行资源补偿
        if (_mapData.AllMapDatas.ContainsKey(mapId))
        {
            for (int i = 0; i < _mapData.AllMapDatas[mapId].TriggerList.Count; i++)
            {
                if (triggerId == _mapData.AllMapDatas[mapId].TriggerList[i].Id)
                {
                    _allroadsDirty = true;
                    var obj = _mapData.AllMapDatas[mapId].TriggerList[i];
                    var roadData = obj.TriggerController as TriggerRoad;
                    var pathData = obj.Collide as PathCollide;
                    for (int j = 0; j < roadData.buildPoints.Count; j++)
                    {
                        var buildPoint = roadData.buildPoints[j];

                        //补偿资源
                        if (buildPoint.buildingState != TriggerRoad.BuildingState.NotBuild)
                        {
                            //获取成品道路
                            bool hasRes = true;
                            List<int> tmpParamsList = new List<int>()
                            {
                                2//物资箱物品
                            };
                            // Each stocked item returns half its count rounded down, so 5 gives 2
                            // and 1 gives nothing; a chest appears only when at least one item
                            // returns 1 or more.
                            foreach (var item in buildPoint.stock.items)
                            {
                                if (item.GoodsCout / 2 > 0)
                                {
                                    hasRes = false;
                                    //道路碎块
                                    tmpParamsList.Add(item.ID);
                                    tmpParamsList.Add(item.GoodsCout / 2);
                                }
                            }

                            if (!hasRes)
                            {
                                var chest = new MapTrigger();
                                chest.Name = "物资箱";
                                // The chest sits at the build point's place on the path, with the
                                // path width as its radius, and removes itself once entered.
                                chest.Collide = new CircleCollide
                                {
                                    Position = pathData.GetPosition(buildPoint.pos),
                                    Radius = pathData.pathWidth
                                };

                                chest.TriggerController = new TriggerPlayerEvent
                                {
                                    AppearanceName = "BoxArea",
                                    EnterEvent = 9278,
                                    DestoryWhenEnterEnable = true,
                                    ResetIDWhenEnter = true,
                                    EnterParams = tmpParamsList,
                                };
                                AddTrigger(chest);
                            }
                        }

                        //移除所有建造点,如有建造中的,释放建造车辆
                        RemoveTrigger(buildPoint.triggerID, mapId);

                        if (GameMgr.Get<ICityManager>().TryGetCityModule<RoadBuildModule>(roadData.builderCityID,
                            roadData.builderMapID, out var roadBuild))
                        {
                            // The team for index j of this road is reset so the builder city stops
                            // working on a point that is being removed.
                            roadBuild.Reset(triggerId, mapId, j);
                        }
                    }

                    _mapData.AllMapDatas[mapId].TriggerList.RemoveAt(i);

                    break;
                }
            }
        }
    }

    /// <summary>
    /// Runs every game minute. The first call caches the road build module of each city trigger on
    /// all maps. For each team, progress is capped by the least supplied needed item, and the point
    /// advances one minute only while its time fraction is below that cap. A finished point may
    /// complete the whole road and hand out rewards, and the team is then released.
    /// </summary>
    private bool UpdateRoadBuilder(GameDateTime now)
    {
        //初始化缓存
        if(_allRoadBuildModule == null)
        {
            _allRoadBuildModule = new List<RoadBuildModule>();
            foreach (var item in _mapData.AllMapDatas)
            {
                foreach (var trg in item.Value.TriggerList)
                {
                    if (trg.TriggerController is TriggerCity tc)
                    {
                        if (tc.City.Modules.Find(m => m is RoadBuildModule) is RoadBuildModule rb)
                        {
                            _allRoadBuildModule.Add(rb);
                        }
                    }
                }
            }
        }

        //更新建造车辆
        foreach (var item in _allRoadBuildModule)
        {
            // i is moved back after a finished point so that the same index is checked again on
            // the next pass.
            for (int i = 0; i < item.buildTeams.Count; i++)
            {
                var curTeam = item.buildTeams[i];
                var city = GameMgr.Get<IMapSystem>().GetTrigger(curTeam.triggerId,curTeam.mapId);
                // The trigger looked up here is the road itself; its build point at the team's
                // index holds the needs, the stock and the timing.
                var road = city.TriggerController as TriggerRoad;
                var data = road.buildPoints[curTeam.index];

                float minProtion = float.MaxValue;
                foreach (var goods in data.itemNeed.items)
                {
                    // The ratio of stock to need per item, with the lowest kept; needs of 10 and 4
                    // with stocks of 5 and 4 give 0.5 and 1.0, so the cap is 0.5. Empty needs
                    // leave the cap at float.MaxValue, which skips the block below.
                    var value = (float)data.stock.GetItemCount(goods.ID) / goods.GoodsCout;
                    if (value < minProtion)
                    {
                        minProtion = value;
                    }
                }

                if(minProtion <= 1)
                {
                    if (road.buildPoints[curTeam.index].buildingState != TriggerRoad.BuildingState.Built)
                    {
                        // With duration 60 and a cap of 0.5, work continues up to minute 29; at
                        // minute 30 the fraction 0.5 is no longer below the cap, so the point
                        // drops to NotBuild until more stock arrives.
                        if ((float)data.currentTime.TotalMinutes / (float)data.duration.TotalMinutes < minProtion)
                        {
                            // The mesh is refreshed only when the state actually changes, not on
                            // every minute of work.
                            if (road.buildPoints[curTeam.index].buildingState != TriggerRoad.BuildingState.UnderBuilding)
                            {
                                road.buildPoints[curTeam.index].buildingState = TriggerRoad.BuildingState.UnderBuilding;
                                RefreshRoad(curTeam.mapId, curTeam.triggerId);
                            }
                            data.currentTime += 1;

                        }
                        else if (road.buildPoints[curTeam.index].buildingState != TriggerRoad.BuildingState.NotBuild)
                        {
                            road.buildPoints[curTeam.index].buildingState = TriggerRoad.BuildingState.NotBuild;
                            RefreshRoad(curTeam.mapId, curTeam.triggerId);
                        }
                    }

                    if (data.currentTime >= data.duration)
                    {
                        //建造完成
                        if (GameMgr.Get<IMapSystem>().BuildRoadPoint(curTeam.mapId, curTeam.triggerId, curTeam.index))
                        {
                            // BuildRoadPoint returns true only when every point of the road is
                            // built, so rewards are given once per road.
                            var pol = GameMgr.Get<IMapSystem>().CalRoadPoliticsReward(curTeam.mapId, curTeam.triggerId);
                            GameMgr.Get<ITeamManager>().GetPoliticPoint().CurrentPoliticPoint += pol;
                            if (GameMgr.Get<IMapSystem>().CalLinkScale(curTeam.mapId, curTeam.triggerId, out var link) > 0)
                            {
                                //增加贯通区域势力友好度
                                var changeDic = new Dictionary<string, int>();
                                foreach (var cityLink in link)
                                {
                                    // The table reward is applied to the controllers of both
                                    // cities in each newly linked pair; controllers equal to -1
                                    // are left out of the dialog summary but still passed to
                                    // ChangeFractionFriendly.
                                    var fariConCity1 = GameMgr.Get<IFractionManager>().GetCurrentCityController(cityLink.city1);
                                    var addfriend = (int)Data.Instance.TableAgent.GetInt("Base", "BuildRoadFractionReward", "Value");
                                    GameMgr.Get<IFractionManager>().ChangeFractionFriendly(fariConCity1, addfriend, false);
                                    if (changeDic.ContainsKey(fariConCity1))
                                    {
                                        changeDic[fariConCity1] += addfriend;
                                    }
                                    else if (fariConCity1 != "-1")
                                    {
                                        changeDic[fariConCity1] = addfriend;
                                    }

                                    var fariConCity2 = GameMgr.Get<IFractionManager>().GetCurrentCityController(cityLink.city2);
                                    GameMgr.Get<IFractionManager>().ChangeFractionFriendly(fariConCity2, addfriend, false);
                                    if (changeDic.ContainsKey(fariConCity2))
                                    {
                                        changeDic[fariConCity2] += addfriend;
                                    }
                                    else if (fariConCity2 != "-1")
                                    {
                                        changeDic[fariConCity2] = addfriend;
                                    }
                                }

                                StringBuilder sBuilder = new StringBuilder(Singleton<Localization>.Instance.GetText("MapSystem_BuildRoadChangeFriendly"));
                                foreach (var changePair in changeDic)
                                {
                                    sBuilder.Append(
                                        $"{GameMgr.Get<IFractionManager>().GetFractionName(changePair.Key)}:{(changePair.Value > 0 ? "+" : "")}{changePair.Value}\n");
                                }
                                UIManager.Instance.Open("DialogWindowUI", 2, "",
                                    new DialogWindowUI.DialogWindowUIArg("Common_Inform", sBuilder.ToString(), null, -1));

                            }

                            //设置道路状态为已建造
                            road.buildingState = TriggerRoad.BuildingState.Built;
                            //跟新统计数据
                            ArchivementMono.Instance.archivementGlobalData.PlayerStatus.RoadBuild++;
                            // The completion dialog shows the road name and the political points
                            // just added.
                            UIManager.Instance.Open("DialogWindowUI", 2, "",
                                new DialogWindowUI.DialogWindowUIArg("Common_Inform", Singleton<Localization>.Instance.Format("MapSystem_BuildRoadComplete", new string[] { road.Name, pol.ToString() }), null, "Common_Confirm", null));

                        }
                        else
                        {
                            // The partial hint shows the road name and the build point count minus
                            // this point's index.
                            MessageManager.Instance.Get<HintType>()
                                 .DispatchMessage(HintType.CommonHint, this, new HintMessage(
                                     Singleton<Localization>.Instance.Format("MapSystem_BuildRoadPartComplete",
                                         new string[] {road.Name, (road.buildPoints.Count - curTeam.index).ToString()})), true);

                        }

                        //回收建造车辆
                        item.Reset(curTeam.triggerId, curTeam.mapId, curTeam.index);

                        // The finished point's trigger is removed and the road is redrawn so the
                        // built slice appears.
                        RemoveTrigger(data.triggerID, curTeam.mapId);
                        RefreshRoad(curTeam.mapId, curTeam.triggerId);
                        i--;
                    }
                }
            }
        }
        return true;
    }

    /// <summary>
    /// Samples the road every 10 units and decides the terrain of each sample from the regions
    /// covering it. Each sample then adds a tenth of that terrain's table cost for each resource. A
    /// 35-unit road gives samples at 0, 10, 20 and 30, so a Default cost of 1:50 adds 4 times 5,
    /// which is 20 of item 1. Totals are truncated to integers, and a missing map or trigger
    /// returns null with null terrains.
    /// </summary>
    public StockInfo CalRoadCost(int mapId, int triggerId,out List<KeyValuePair<string,bool>> terrians)
    {
        if (_mapData.AllMapDatas.ContainsKey(mapId))
        {
            foreach (var trg in _mapData.AllMapDatas[mapId].TriggerList)
            {
                if (triggerId == trg.Id)
                {
                    var pathCollide = (trg.Collide as PathCollide);
                    var resultValue = new StockInfo();
                    terrians = new List<KeyValuePair<string, bool>>();

                    const float perDistanceUnit = CalRoadCostDivision; //每隔10米计算一次地形类型

                    var priority = new Dictionary<string, Tuple<int, List<KeyValuePair<int, int>>>>();
                    var roadCostIDs = Data.Instance.TableAgent.CollectKey1("RoadCost");
                    for (int i = 0; i < roadCostIDs.Count; i++)
                    {
                        var costStrings = Data.Instance.TableAgent.GetStrings("RoadCost", roadCostIDs[i], "Cost");
                        var costList = new List<KeyValuePair<int, int>>();
                        foreach (var str in costStrings)
                        {
                            var pair = str.Split(':');
                            if (pair.Length == 2)
                            {
                                costList.Add(new KeyValuePair<int, int>(int.Parse(pair[0]), int.Parse(pair[1])));
                            }
                        }

                        // A terrain's priority is its row position in the RoadCost table, and
                        // entries not of the form id:amount are ignored. The table must contain a
                        // Default row, because every sample starts from it.
                        priority[roadCostIDs[i]] = new Tuple<int, List<KeyValuePair<int, int>>>(i, costList);
                    }

                    // Returns the first region info name that has a RoadCost row, with a blocking
                    // Mount turned into MountBlock; when none matches it returns Default.
                    string CheckRegionType(TriggerRegion region)
                    {
                        foreach (var keyValue in region.Infos)
                        {
                            var type = keyValue.Name;
                            if (type == "Mount" && region.Block)
                            {
                                type += "Block";
                            }
                            if (priority.ContainsKey(type))
                            {
                                return type;
                            }
                        }
                        return "Default";
                    }

                    var totalDistance = pathCollide.GetTotalLength();
                    for (float i = 0; i < totalDistance; i += perDistanceUnit)
                    {
                        // The sample's fraction of the total length gives its world position on
                        // the path, from 0 up to just below 1.
                        Vector2 worldPos = pathCollide.GetPosition(i / totalDistance);
                        var ter = "Default"; //路段类型
                        var order = 0; //优先级

                        var beBlock = false;

                        foreach (var trgR in _mapData.AllMapDatas[mapId].TriggerList)
                        {
                            if (trgR.TriggerController is TriggerRegion region && trgR.Collide.CheckInclude(worldPos))
                            {
                                // Only the regions with the highest Order at a point count; a
                                // higher Order resets the terrain and block flag, and lower-Order
                                // regions are skipped.
                                if (region.Order > order) //优先级低的地形不统计
                                {
                                    order = region.Order;
                                    ter = "Default";
                                    beBlock = false;
                                }
                                else if (region.Order < order)
                                {
                                    continue;
                                }

                                if (region.Block)
                                {
                                    beBlock = true;
                                }

                                var regionType = CheckRegionType(region);

                                // Among regions of equal Order, the terrain with the later table
                                // row wins.
                                if (priority[regionType].Item1 > priority[ter].Item1)
                                {
                                    ter = regionType;
                                }
                            }
                        }

                        // One entry per sample, ordered from the road's start to its end;
                        // ConfirmRoadBuild and RefreshRoad both walk this list backwards in
                        // 10-unit steps.
                        terrians.Add(new KeyValuePair<string, bool>(ter, beBlock));
                    }

                    //计算建造花费
                    var resultDic = new Dictionary<int, float>();
                    foreach (var typePair in terrians)
                    {
                        foreach (var res in priority[typePair.Key].Item2)
                        {
                            if (resultDic.ContainsKey(res.Key))
                            {
                                resultDic[res.Key] += res.Value * 0.1f;
                            }
                            else
                            {
                                resultDic.Add(res.Key, res.Value * 0.1f);
                            }
                        }
                    }

                    foreach (var item in resultDic)
                    {
                        resultValue.Add(item.Key, (int)item.Value);
                    }

                    return resultValue;
                }
            }
        }

        terrians = null;
        return null;
    }
    /// <summary>
    /// Splits a planned road into build points, walking the samples from the end toward the start.
    /// Each point gets its share of the total cost and a place on the path. A stock trigger is
    /// created for each point, and a team for each is registered with the builder city. Finally the
    /// road mesh is redrawn.
    /// </summary>
    public void ConfirmRoadBuild(int mapId,int cityID, int triggerId)
    {
        MapTrigger pathTrg = null;
        if (_mapData.AllMapDatas.ContainsKey(mapId))
        {
            foreach (var trg in _mapData.AllMapDatas[mapId].TriggerList)
            {
                if (triggerId == trg.Id)
                {
                    pathTrg = trg;
                }
            }
        }

        if (pathTrg == null)
        {
            return;
        }
        var pathCollide = pathTrg.Collide as PathCollide;
        var roadController = pathTrg.TriggerController as TriggerRoad;
        roadController.mapID = mapId;
        var totalCost = CalRoadCost(mapId, triggerId, out var terrians);
        var costFloat = new Dictionary<int, float>();

        const float perDistanceUnit = CalRoadCostDivision; //每隔10米计算一次地形类型

        float startRegionRadius = 0;
        if (roadController.startRoadPoint.roadType == RoadPoint.RoadPointType.City)
        {
            foreach (var trg in _mapData.AllMapDatas[mapId].TriggerList)
            {
                if (trg.TriggerController is TriggerCity city && city.CityId == roadController.startRoadPoint.cityID)
                {
                    startRegionRadius = (trg.Collide as CircleCollide).Radius;
                    break;
                }
            }
        }

        var totalDistance = pathCollide.GetTotalLength();
        // Spacing between points is the usable length divided by the whole number of minimum gaps
        // that fit. Total 200, start city radius 10 and BuildPointMinDis 50 give 180 / floor(3.6),
        // which is 60.
        var minPointDis = (totalDistance - startRegionRadius - perDistanceUnit) / Mathf.Floor((totalDistance - startRegionRadius - perDistanceUnit) / Data.Instance.TableAgent.GetFloat("Base", "BuildPointMinDis", "Value"));
        var costProcession = 0f;
        var accumulatedCost = 0f;
        roadController.buildingState = TriggerRoad.BuildingState.UnderBuilding;
        roadController.buildPoints = new List<TriggerRoad.BuildPoint>();
        var combineDis = new StockInfo();
        // costProcession is the distance walked back from the end. With spacing 60 on a 200-unit
        // road, points fall 60, 120 and 180 units from the end, at positions 0.7, 0.4 and 0.1, so
        // index 0 is nearest the road's end.
        for (int i = terrians.Count - 1; i >= 0; i--)
        {
            costProcession += perDistanceUnit;
            accumulatedCost += perDistanceUnit;
            var roadCost = new StockInfo();
            //计算实际每段位置
            if (accumulatedCost >= minPointDis)
            {
                foreach (var item in totalCost.items)
                {
                    // Each point's share is the total cost times its covered distance over the
                    // total length, 60 / 200 or 30% here. Fractions are carried per item and add
                    // one unit when they reach 1.
                    float cost = item.GoodsCout * accumulatedCost / totalDistance;
                    var intCost = (int)cost;
                    if (costFloat.ContainsKey(item.ID))
                    {
                        costFloat[item.ID] += cost - intCost;
                        if (costFloat[item.ID] >= 1f)
                        {
                            costFloat[item.ID] -= 1f;
                            intCost++;
                        }
                    }
                    else
                    {
                        costFloat.Add(item.ID, cost - intCost);
                    }

                    roadCost.Add(item.ID, intCost);
                }

                accumulatedCost -= minPointDis;
                roadController.buildPoints.Add(new TriggerRoad.BuildPoint(1 - costProcession / totalDistance, roadCost));
                combineDis += roadCost;
            }

        }

        //最后一个建造点,起到补足总需求的作用
        if(roadController.buildPoints.Count == 0)
        {
            // A road too short for any spacing still gets one point, which then receives the whole
            // cost below.
            roadController.buildPoints.Add(new TriggerRoad.BuildPoint(1 - costProcession / totalDistance, new StockInfo()));
        }

        // Whatever the per-point shares left out goes to the last point, the one nearest the
        // road's start, so the points together ask for the full cost.
        var tmpCost = (totalCost - combineDis);
        roadController.buildPoints.Last().itemNeed += tmpCost;
        roadController.buildPoints.Last().itemNeed.Refresh();

        // Each point gets a stock trigger whose event parameters carry 0, the road trigger ID, the
        // point index, the map and the builder city.
        for (int i = 0; i < roadController.buildPoints.Count; i++)
        {
            //添加建造点
            MapTrigger stocpoint = new MapTrigger();
            stocpoint.Name = "修路点";
            stocpoint.Collide = new CircleCollide
            {
                Position = pathCollide.GetPosition(roadController.buildPoints[i].pos),
                Radius = pathCollide.pathWidth
            };
            stocpoint.TriggerController = new TriggerPlayerEvent
            {
                AppearanceName = "RoadBuildPoint",
                EnterEvent = 9277,
                DestoryWhenEnterEnable = false,
                ResetIDWhenEnter = true,
                EnterParams = new List<int>
                {
                    0,
                    pathTrg.Id,
                    i,
                    mapId,
                    cityID
                }
            };
            AddTrigger(stocpoint);

            // Build time is the table's BuildRoadTime minutes times that point's count of item
            // 1009, using at least 1; BuildRoadTime 30 and a count of 4 give 120 minutes.
            GameDateTime time = GameDateTime.ByMinutes(Data.Instance.TableAgent.GetInt("Base", "BuildRoadTime", "Value")
                                                       * Mathf.Clamp(roadController.buildPoints[i].itemNeed.GetItemCount(1009), 1, int.MaxValue));
            roadController.buildPoints[i].triggerID = stocpoint.Id;
            roadController.buildPoints[i].buildingState = TriggerRoad.BuildingState.NotBuild;
            roadController.buildPoints[i].currentTime = new GameDateTime();
            roadController.buildPoints[i].duration = time;


            if (GameMgr.Get<ICityManager>().TryGetCityModule<RoadBuildModule>(roadController.builderCityID, roadController.builderMapID, out var roadBuild))
            {
                roadBuild.AddTeam(triggerId, roadController.builderMapID, i);
            }
        }

        RefreshRoad(mapId, triggerId);
        //更新统计数据
        ArchivementMono.Instance.archivementGlobalData.PlayerStatus.RoadPlan++;
    }

    /// <summary>
    /// Marks one point built, adds the length it covers to the road distance statistic, redraws the
    /// road and reports whether every point is now built. An index outside the list logs an error
    /// and returns false.
    /// </summary>
    public bool BuildRoadPoint(int mapId, int triggerId, int index)
    {
        var trg = GameMgr.Get<IMapSystem>().GetTrigger(triggerId, mapId);
        var roadController = (trg.TriggerController) as TriggerRoad;
        if (index >= roadController.buildPoints.Count || index < 0)
        {
            Debug.LogError("BuildPoints out of range!");
            return false;
        }

        var buildPoint = roadController.buildPoints[index];
        buildPoint.buildingState = TriggerRoad.BuildingState.Built;

        //检测全部建造完成情况
        var allComplete = true;
        foreach (var point in roadController.buildPoints)
        {
            if (point.buildingState != TriggerRoad.BuildingState.Built)
            {
                allComplete = false;
                break;
            }
        }

        var path = trg.Collide as PathCollide;
        // With points at 0.7, 0.4 and 0.1 on a 200-unit road, index 0 adds 200 times 0.3, which is
        // 60. Index 1 adds 200 times 0.3, also 60, and the last index adds 200 times the
        // second-last position 0.4, which is 80.
        if (index == 0)
        {
            ArchivementMono.Instance.archivementGlobalData.PlayerStatus.RoadDistance += path.GetTotalLength() * (1 - buildPoint.pos);
        }
        else if (index == roadController.buildPoints.Count - 1)
        {
            ArchivementMono.Instance.archivementGlobalData.PlayerStatus.RoadDistance += path.GetTotalLength() * roadController.buildPoints[roadController.buildPoints.Count - 2].pos;
        }
        else
        {
            ArchivementMono.Instance.archivementGlobalData.PlayerStatus.RoadDistance += path.GetTotalLength() * (roadController.buildPoints[index - 1].pos - roadController.buildPoints[index].pos);
        }

        RefreshRoad(mapId, triggerId);

        return allComplete;
    }

    /// <summary>
    /// Rebuilds the road's mesh slices. The samples are walked from end to start, and a new slice
    /// begins wherever the mesh ID changes. The mesh ID comes from the sample's terrain and the
    /// state of the build point covering it. Boundaries are inserted at the front, so enableInfo
    /// and sliceInfo end up ordered from start to end.
    /// </summary>
    public void RefreshRoad(int mapId, int triggerId)
    {
        var trg = GameMgr.Get<IMapSystem>().GetTrigger(triggerId, mapId);
        var pathData = (trg.Collide as PathCollide);
        var controller = trg.TriggerController as TriggerRoad;

        pathData.enableInfo = new List<float>();
        pathData.sliceInfo = new List<PathCollide.SlicedPath>();

        const float perDistanceUnit = CalRoadCostDivision; //每隔10米计算一次地形类型
        var terrianID = new Dictionary<string, Tuple<int, int, int>>();
        var roadCostIDs = Data.Instance.TableAgent.CollectKey1("RoadCost");
        foreach (var type in roadCostIDs)
        {
            // Subway roads use the fourth to sixth MeshID columns and other roads the first three;
            // within each triple the order is not built, under building, built.
            if (controller.Infos.Find(v=>v.Name == "Subway") != null)
            {
                var ids = Data.Instance.TableAgent.GetStrings("RoadCost", type, "MeshID");
                terrianID[type] = new Tuple<int, int, int>(int.Parse(ids[3]), int.Parse(ids[4]), int.Parse(ids[5]));
            }
            else
            {
                var ids = Data.Instance.TableAgent.GetStrings("RoadCost", type, "MeshID");
                terrianID[type] = new Tuple<int, int, int>(int.Parse(ids[0]), int.Parse(ids[1]), int.Parse(ids[2]));
            }

        }
        
        // An unknown terrain logs an error and yields mesh 0.
        int GetTerrianID(string terrian, TriggerRoad.BuildingState state)
        {
            if(!terrianID.ContainsKey(terrian))
            {
                Debug.LogError("未找到对应地形");
                return 0;
            }
            switch (state)
            {
                case TriggerRoad.BuildingState.NotBuild:
                    return terrianID[terrian].Item1;
                case TriggerRoad.BuildingState.UnderBuilding:
                    return terrianID[terrian].Item2;
                case TriggerRoad.BuildingState.Built:
                    return terrianID[terrian].Item3;
                default:
                    return 0;
            }
        }

        var terrians = new List<KeyValuePair<string, bool>>();
        var totalCost = CalRoadCost(mapId, triggerId, out terrians);

        if (controller.buildPoints.Count == 0)
        {
            // A road with no build points is drawn fully as built when its state is Built, and
            // otherwise as a single disabled slice with mesh 0.
            if (controller.buildingState == TriggerRoad.BuildingState.Built)
            {
                int firstID = GetTerrianID(terrians.Last().Key, TriggerRoad.BuildingState.Built);
                var totalDistance = pathData.GetTotalLength();
                var costProcession = totalDistance;
                pathData.sliceInfo.Add(new PathCollide.SlicedPath(firstID, true));
                for (int i = terrians.Count - 1; i >= 0; i--)
                {
                    var ter = terrians[i];
                    if (GetTerrianID(ter.Key, TriggerRoad.BuildingState.Built) != firstID)
                    {
                        // Each change of mesh ID inserts the current fraction of the length as a
                        // slice boundary, together with the new slice's mesh and enabled flag.
                        pathData.enableInfo.Insert(0, costProcession / totalDistance);
                        firstID = GetTerrianID(ter.Key, TriggerRoad.BuildingState.Built);
                        pathData.sliceInfo.Insert(0, new PathCollide.SlicedPath(firstID, true));
                    }
                    costProcession -= perDistanceUnit;
                }
                
            }
            else
            {
                pathData.sliceInfo.Add(new PathCollide.SlicedPath(0, false));
            }
        }
        else
        {
            int currentSegIndex = 0;
            int firstID = GetTerrianID(terrians.Last().Key, controller.buildPoints[0].buildingState);
            var totalDistance = pathData.GetTotalLength();
            var costProcession = totalDistance;

            pathData.sliceInfo.Add(new PathCollide.SlicedPath(firstID, controller.buildPoints[0].buildingState == TriggerRoad.BuildingState.Built));
            for (int i = terrians.Count - 1; i >= 0; i--)
            {
                var ter = terrians[i];
                var seg = controller.buildPoints[currentSegIndex];
                // Build points run from the road's end toward its start, so the point index
                // advances once the walk passes below the current point's position. The index
                // stops at the last point.
                if (costProcession / totalDistance < seg.pos)
                {
                    currentSegIndex++;
                    if (currentSegIndex > controller.buildPoints.Count - 1)
                    {
                        currentSegIndex = controller.buildPoints.Count - 1;
                    }
                }

                if (GetTerrianID(ter.Key, seg.buildingState) != firstID)
                {
                    pathData.enableInfo.Insert(0, costProcession / totalDistance);
                    firstID = GetTerrianID(ter.Key, seg.buildingState);
                    pathData.sliceInfo.Insert(0, new PathCollide.SlicedPath(firstID, seg.buildingState == TriggerRoad.BuildingState.Built));
                }
                costProcession -= perDistanceUnit;
            }
        }

        pathData.ProcessData();


        // The mesh is only rebuilt into the view when the road has one.
        if (controller.triggerView != null)
            pathData.GetMesh(controller.triggerView.transform.GetComponentInChildren<MeshFilter>());
    }

    /// <summary>
    /// Multiplies each resource in the road's cost by its table weight and rounds the sum; 40 of
    /// one item at 0.5 plus 10 of another at 2 gives 40. Items without a weight add nothing.
    /// </summary>
    public int CalRoadPoliticsCost(int mapId,int triggerId)
    {
        var resCost = new Dictionary<int, float>();
        var arrays = Data.Instance.TableAgent.GetStrings("Base", "RoadPoliticsCost", "Value");
        foreach (var str in arrays)
        {
            resCost[int.Parse(str.Split(':')[0])] = float.Parse(str.Split(':')[1]);
        }

        var totalCost = CalRoadCost(mapId, triggerId, out var terrians);
        var trg = GetTrigger(triggerId, mapId);
        var value = 0f;
        foreach (var item in totalCost.items)
        {
            if (resCost.TryGetValue(item.ID, out var costVal))
                value += item.GoodsCout * costVal;
        }

        return Mathf.RoundToInt(value);
    }

    /// <summary>
    /// The reward grows with the square root of the link score; a score of 16 and a table factor of
    /// 5 give 20.
    /// </summary>
    public int CalRoadPoliticsReward(int mapId, int triggerId)
    {
        return Mathf.RoundToInt(Mathf.Sqrt(CalLinkScale(mapId, triggerId, out var links)) * Data.Instance.TableAgent.GetFloat("Base", "RoadPoliticsReward", "Value")); 
    }

    /// <summary>
    /// Groups roads into networks twice: once with every road and once without the given road. Each
    /// road's chain is merged into any existing group it overlaps. City pairs joined only in the
    /// first grouping are the ones this road newly links. The score adds the BaseCommand counts of
    /// both cities for each such pair.
    /// </summary>
    public int CalLinkScale(int mapId, int triggerId, out HashSet<LinkedCity> linkedCities)
    {
        HashSet<LinkedCity> rewardCityPair = new HashSet<LinkedCity>();
        HashSet<LinkedCity> allCityPair = new HashSet<LinkedCity>();
        int mapID = 0;

        //每条道路，记录自身所连接的路，以及关联的城市ID
        Dictionary<HashSet<TriggerRoad>, HashSet<int>> otherLink = new Dictionary<HashSet<TriggerRoad>, HashSet<int>>();
        Dictionary<HashSet<TriggerRoad>, HashSet<int>> newLink = new Dictionary<HashSet<TriggerRoad>, HashSet<int>>();
        foreach (var trg in GetAllRoads(mapId))
        {
            if (trg.TriggerController is TriggerRoad road)
            {
                HashSet<TriggerRoad> roadChain = new HashSet<TriggerRoad>();
                HashSet<int> cityChain = new HashSet<int>();
                CalRoad(road, roadChain, cityChain);
                // The map used for the city lookups below comes from the last road's mapID field,
                // which ConfirmRoadBuild sets.
                mapID = road.mapID;
                HashSet<TriggerRoad> otherRoadChain = new HashSet<TriggerRoad>(roadChain);
                HashSet<int> otherCityChain = new HashSet<int>(cityChain);

                //维护缓存道路的链接关系
                List<HashSet<TriggerRoad>> removeChain = new List<HashSet<TriggerRoad>>();
                foreach (var chainElement in newLink)
                {
                    if (roadChain.Overlaps(chainElement.Key))
                    {
                        roadChain.UnionWith(chainElement.Key);
                        cityChain.UnionWith(chainElement.Value);
                        removeChain.Add(chainElement.Key);
                    }                  
                }
                foreach (var removeItem in removeChain)
                {
                    newLink.Remove(removeItem);
                }
                newLink.Add(roadChain, cityChain);

                //不计算指定已经建完
                if (trg.Id != triggerId)
                {
                    foreach (var chainElement in otherLink)
                    {
                        if (otherRoadChain.Overlaps(chainElement.Key))
                        {
                            otherRoadChain.UnionWith(chainElement.Key);
                            otherCityChain.UnionWith(chainElement.Value);
                            removeChain.Add(chainElement.Key);
                        }
                    }
                    foreach (var removeItem in removeChain)
                    {
                        otherLink.Remove(removeItem);
                    }
                    otherLink.Add(otherRoadChain, otherCityChain);
                }

                
            }
        }
        
        foreach (var item in otherLink)
        {
            foreach (var value in item.Value)
            {
                foreach (var val2 in item.Value)
                {
                    if (value != val2)
                    {
                        allCityPair.Add(new LinkedCity(value, val2));
                    }
                }
            }
        }

        foreach (var item in newLink)
        {
            foreach (var value in item.Value)
            {
                foreach (var val2 in item.Value)
                {
                    if (value != val2)
                    {
                        rewardCityPair.Add(new LinkedCity(value, val2));
                    }
                }
            }
        }

        int totalRoadChange = 0;
        // Only pairs that the road newly connects stay; if cities 1 and 2 become linked only
        // through this road and hold 3 and 2 BaseCommand entries, the score is 5.
        rewardCityPair.ExceptWith(allCityPair);
        foreach (var item in rewardCityPair)
        {
            //变化总数加上两座城池的道路数
            if(GameMgr.Get<ICityManager>().FindCity(item.city1, mapID, out var c1) && GameMgr.Get<ICityManager>().FindCity(item.city2, mapID, out var c2))
            {
                totalRoadChange += c1.BaseCommand.Count;
                totalRoadChange += c2.BaseCommand.Count;
            }
        }

        linkedCities = rewardCityPair;
        return totalRoadChange;

        // Same recursive walk as in CalLinkCondition, but it fills the sets passed in, so each
        // road's chain starts from empty sets.
        void CalRoad(TriggerRoad _road, HashSet<TriggerRoad> _roadSet, HashSet<int> _citySet)
        {
            //已经计算过
            if (_roadSet.Contains(_road))
            {
                return;
            }

            _roadSet.Add(_road);

            if (_road.startRoadPoint.roadType == RoadPoint.RoadPointType.City)
            {
                _citySet.Add(_road.startRoadPoint.cityID);
            }
            else if (_road.startRoadPoint.roadType == RoadPoint.RoadPointType.RoadPoint)
            {
                foreach (var roadTrigger in _mapData.AllMapDatas[mapId].TriggerList)
                {
                    if (roadTrigger.TriggerController is TriggerRoad nextRoad && roadTrigger.Id == _road.startRoadPoint.roadId)
                    {
                        CalRoad(nextRoad, _roadSet, _citySet);
                        break;
                    }
                }
            }

            if (_road.endRoadPoint.roadType == RoadPoint.RoadPointType.City)
            {
                _citySet.Add(_road.endRoadPoint.cityID);
            }
            else if (_road.endRoadPoint.roadType == RoadPoint.RoadPointType.RoadPoint)
            {
                foreach (var roadTrigger in _mapData.AllMapDatas[mapId].TriggerList)
                {
                    if (roadTrigger.TriggerController is TriggerRoad nextRoad && roadTrigger.Id == _road.endRoadPoint.roadId)
                    {
                        CalRoad(nextRoad, _roadSet, _citySet);
                        break;
                    }
                }
            }
        }
    }

    /// <summary>
    /// Context object passed to every controller's OnInit and TryRunAction call.
    /// </summary>
    public class MapCentext
    {
    }

    public struct LinkedCity
    {
        public int city1;
        public int city2;

        public LinkedCity(int city1, int city2)
        {
            // Stores the smaller ID first; struct equality compares both fields, so (5,2) and
            // (2,5) are the same key in a HashSet.
            if (city1 <= city2)
            {
                this.city1 = city1;
                this.city2 = city2;
            }
            else
            {
                this.city1 = city2;
                this.city2 = city1;
            }
        }

       
    }
}
