/*
 * Keeps the driving scene's background, town layers, camp, sky and car model in step with game
 * state, rebuilding their sprites every frame from composed resource paths. Update reads the
 * command state, current city, map type, weather and environment code to show, hide and re-sprite
 * the town, subway station, dungeon, search point, special point and camp layers. It then derives
 * a background index from day type and area, fades animation groups toward it, scales animator
 * speeds, enables the matching small-object spawners, places sun, moon and light source, tints the
 * lens and dresses the car. State is shared through the _gos name lookup, the _Animator cache
 * rebuilt from it, Armature and NowAniType. Awake collects objects first, Start loads the car
 * model before caching references, and any model swap must rerun CollectObject and then
 * CollectAnimator.
 */
using System;
using System.Collections.Generic;
using App.Common;
using DG.Tweening;
using IxraTor.Core;
using IxraTor.Utilities;
using UnityEngine;
using UnityEngine.EventSystems;

public class AniControl : UIBase
{
    /// <summary>
    /// When set, Update stops recomputing AniType, so whatever value was last assigned stays in
    /// force.
    /// </summary>
    public bool IsDebuging = false;
    /// <summary>
    /// Last background index applied; -1 means none yet, so the next AniType assignment always runs
    /// ChangeAniType.
    /// </summary>
    private int NowAniType = -1;
    private int _aniType;

    /// <summary>
    /// Background roots indexed by AniType; Awake fills 45 of them when the inspector left the
    /// array empty.
    /// </summary>
    public GameObject[] BGtypes;
    /// <summary>
    /// Small-object groups indexed by area type minus one; SetSmallObj enables only the group
    /// matching AreaNowType.
    /// </summary>
    public GameObject[] OGtypes;
    /// <summary>
    /// Tint for car parts and townspeople, indexed by DayNowType: entry 0 for clear days or
    /// underground, entry 1 otherwise.
    /// </summary>
    public Color[] CarCol;
    GameObject Town;
    GameObject SelfTown;
    GameObject SubwayStation;
    GameObject DungeonStation;
    GameObject SelfTownPrefab;
    GameObject SearchPoint;
    GameObject SpecialPoint;
    GameObject Camp;
    GameObject Armature;
    GameObject Fire;
    /// <summary>
    /// Keeps its value between reads of DayNowType, so when no weather entry has started yet the
    /// previous name is reused.
    /// </summary>
    string TmpWeather = "Sun";
    /// <summary>
    /// Animators keyed like _gos, rebuilt by CollectAnimator; SetAniSpeed drives their playback
    /// speed and drops entries whose object was destroyed.
    /// </summary>
    Dictionary<string, Animator> _Animator = new Dictionary<string, Animator>();
    /// <summary>
    /// Underground flag from the previous frame; Update compares it with the scene to send Enter or
    /// Exit exactly once per transition.
    /// </summary>
    public bool _isUnderground;
    /// <summary>
    /// Burden above this threshold starts white exhaust smoke in SetSmoke.
    /// </summary>
    int WarnValue = 80;
    /// <summary>
    /// Current car-part sprites; SetCarText compares their names with the wanted ones and reloads
    /// only on a mismatch.
    /// </summary>
    Sprite engineSprite, liveSprite, cargoSprite, guardSprite, tireSprite;

    /// <summary>
    /// Returns 0 for a clear day and 1 otherwise, and serves both as CarCol index and as the day
    /// offset within an area's three background slots.
    /// </summary>
    public int DayNowType
    {
        get
        {
            // Walks the weather list and keeps the name of the last entry, in enumeration order,
            // whose start is not after the current effect time.
            foreach (var c in GameMgr.Get<IWeatherManager>().GetWeathers())
            {
                if (c.allweather.Start <= GameMgr.Get<IGameTimer>().GetEffectNow())
                {
                    TmpWeather = c.allweather.Name;
                }
            }

            // Underground always counts as day type 0, whatever the weather name.
            if (GameMgr.Get<IStateSceneManager>().ParamsResult.GetIsUnderground())
                return 0;
            if (TmpWeather == "Sun" || TmpWeather == "SandStorm") return 0;
            else return 1;
        }
    }

    /// <summary>
    /// Maps scene parameters to an area code from 1 to 15; checks run in this order and the first
    /// match wins, so a scene carrying both Volcano and Mount yields 13.
    /// </summary>
    public int AreaNowType
    {
        get
        {
            int param;
            // Roads split by terrain: Road with Mount gives 8, Road with Swamp or Mushland gives
            // 9, any other road 7.
            if (GameMgr.Get<IStateSceneManager>().TryGetParams("Road", out param))
            {
                if (GameMgr.Get<IStateSceneManager>().TryGetParams("Mount", out param))
                    return 8;
                else if (GameMgr.Get<IStateSceneManager>().TryGetParams("Swamp", out param) || GameMgr.Get<IStateSceneManager>().TryGetParams("Mushland", out param))
                    return 9;
                return 7;
            }
            else if (GameMgr.Get<IStateSceneManager>().TryGetParams("Subway", out param))
            {
                // Subway areas pick an underground biome; a subway with none of these four
                // parameters returns 8, the same code as a mountain road.
                if (GameMgr.Get<IStateSceneManager>().TryGetParams("UndergroundVolcano", out param))
                    return 10;
                else if (GameMgr.Get<IStateSceneManager>().TryGetParams("UndergroundGlacier", out param))
                    return 11;
                else if (GameMgr.Get<IStateSceneManager>().TryGetParams("UndergroundSwamp", out param))
                    return 14;
                else if (GameMgr.Get<IStateSceneManager>().TryGetParams("UndergroundKarst", out param))
                    return 15;
                else return 8;
            }
            else if (GameMgr.Get<IStateSceneManager>().TryGetParams("IceField", out param))
                return 12;
            else if (GameMgr.Get<IStateSceneManager>().TryGetParams("Volcano", out param))
                return 13;
            else if (GameMgr.Get<IStateSceneManager>().TryGetParams("Wasteland", out param))
                return 2;
            else if (GameMgr.Get<IStateSceneManager>().TryGetParams("Mount", out param))
                return 3;
            else if (GameMgr.Get<IStateSceneManager>().TryGetParams("Mushland", out param))
                return 4;
            else if (GameMgr.Get<IStateSceneManager>().TryGetParams("Swamp", out param))
                return 5;
            else if (GameMgr.Get<IStateSceneManager>().TryGetParams("Forest", out param))
                return 6;
            // No matching parameter falls back to area 1.
            return 1;
        }
    }

    /// <summary>
    /// Setting a new value swaps the visible background and rebuilds the animator cache; assigning
    /// the same value again only stores it.
    /// </summary>
    public int AniType
    {
        get { return _aniType; }
        set
        {
            _aniType = value;
            if (NowAniType != value)
            {
                // ChangeAniType reads AniType, so _aniType has to be stored before this call.
                ChangeAniType();
                CollectAnimator();
            }

            NowAniType = value;
        }
    }

    void Awake()
    {
        // 预制体上拖好的引用：各地区类型×天气的背景（BG/0…），白天与阴天的车身颜色，三种车型的雨水效果位置
        if (BGtypes.Length == 0)
        {
            // Fallback when the inspector left BGtypes empty: each entry is the child named BG/0
            // to BG/44; a missing child throws here.
            BGtypes = new GameObject[45];
            for (int i = 0; i < BGtypes.Length; i++)
            {
                BGtypes[i] = transform.Find("BG/" + i).gameObject;
            }
            // Day tint white and overcast tint gray, matching DayNowType 0 and 1.
            CarCol = new[] { Color.white, Color.gray };
            // Three entries, one per car type as numbered by TypeID, each with default rain-effect
            // heights.
            EffectPosition = new[] { new EffectPos(), new EffectPos(), new EffectPos() };
        }
        CollectObject();
        CollectAnimator();

        // Armature is found after CollectObject, so Start's InitCarModel with an empty car type
        // keeps this child rather than loading a new model.
        Armature = transform.Find("Armature").gameObject;
    }

    /// <summary>
    /// Swaps the car model for the given type. A model whose name already ends in that type is
    /// kept, so calling this every frame costs nothing; otherwise the old model is destroyed and
    /// the prefab for the type is instantiated under this transform.
    /// </summary>
    public void InitCarModel(string Cartype)
    {
        if (Armature != null)
        {
            if (Armature.name == "Armature" + Cartype)
                return;
            Destroy(Armature);
        }
        Armature = ResourceManager.Instance.Instantiate("Prefabs/Car/Armature" + Cartype, transform);
        Armature.name = "Armature" + Cartype;
        // The object lookup and animator cache are rebuilt so they cover the new model's parts;
        // CollectAnimator reads _gos and must come second.
        CollectObject();
        CollectAnimator();
    }

    void Start()
    {
        // The model is loaded first because InitCarModel reruns CollectObject; the cached
        // references below are read from _gos afterwards.
        InitCarModel(GameMgr.Get<IAutoManager>().GetAuto().CarType);
        Town = _gos["Town"];
        SubwayStation = _gos["SubwayStation"];
        DungeonStation = _gos["Dungeon"];
        SelfTown = _gos["SelfTown"];
        SearchPoint = _gos["SearchPoint"];
        SpecialPoint = _gos["SpecialPoint"];
        Camp = _gos["Camp"];
        Fire = _gos["Fire"];
        // Placeholder sprites give SetCarText a name to compare against on its first run.
        engineSprite = ResourceManager.Instance.Load<Sprite>("Pic/Car/E1", false);
        liveSprite = ResourceManager.Instance.Load<Sprite>("Pic/Car/L1", false);
        cargoSprite = ResourceManager.Instance.Load<Sprite>("Pic/Car/C1", false);
        guardSprite = ResourceManager.Instance.Load<Sprite>("Pic/Car/G1", false);
        tireSprite = ResourceManager.Instance.Load<Sprite>("Pic/Car/T1", false);
        // Forces the first AniType assignment in Update to run ChangeAniType even if the computed
        // index is unchanged.
        NowAniType = -1;
    }

    /// <summary>
    /// Returns the sprite-name suffix for the environment code: 0 gives _Sunny, 1 _Cloudy, 2
    /// _Night, and subway scenes always _Sunny.
    /// </summary>
    private string CurrentWeather()
    {
        string dayType = "";
        switch (Data.Instance.GetSomethingData().NowEnvironmental)
        {
            case 0:
                dayType = "_Sunny";
                break;
            case 1:
                dayType = "_Cloudy";
                break;
            case 2:
                dayType = "_Night";
                break;
            default:
                // Any other environment code yields a single space, which goes into the resource
                // path as is.
                dayType = " ";
                break;
        }
        int param;
        if (GameMgr.Get<IStateSceneManager>().TryGetParams("Subway", out param))
        {
            dayType = "_Sunny";
        }
        return dayType;
    }

    /// <summary>
    /// Runs every frame and reloads sprites by path each time; the sections below are independent,
    /// so in one frame several layers can be visible together, such as search point and special
    /// point for a non-safe Special city.
    /// </summary>
    void Update()
    {
        CityData cityData;
        // Player-owned city: the town prefab is created once on entry and re-sprited each frame
        // from building levels.
        if (GameMgr.Get<IStateSceneManager>().GetCommandState() == "CityState" && GameMgr.Get<ICityManager>().TryGetCurrent(out cityData) && cityData.AppearanceName.Contains("SelfCity"))
        {
            if (SelfTownPrefab == null)
            {
                // The prefab variant is chosen only when it is created; it is not rebuilt if the
                // map type changes while it exists.
                if (GameMgr.Get<IMapSystem>().GetCurrentMap().mapType == MapTypeEnum.Underground)
                {
                    SelfTownPrefab = ResourceManager.Instance.Instantiate("Prefabs/Town/TownSelf_" + 103, null);
                }
                else
                {
                    SelfTownPrefab = ResourceManager.Instance.Instantiate("Prefabs/Town/TownSelf_" + 102, null);
                }
                // Parented and placed on the SelfTown anchor so it moves with that layer.
                SelfTownPrefab.transform.parent = SelfTown.transform;
                SelfTownPrefab.transform.position = SelfTown.transform.position;
            }
            if (GameMgr.Get<IMapSystem>().GetCurrentMap().mapType == MapTypeEnum.Underground)
            {
                // Underground sprites ignore weather and take the _Subway suffix; children whose
                // name contains Ignore keep their sprite.
                foreach (Transform t in SelfTownPrefab.transform)
                {
                    if (!t.name.Contains("Ignore"))
                    {
                        var L = 0; //Camp lvl 营地等级
                        L = GameMgr.Get<ISelfCityManager>().GetBuildingLevel(cityData.CityId, t.name);
                        // Defences has separate back and front pieces; each child picks its sprite
                        // from whether its name contains Back or Front.
                        if (t.name == "Defences")
                        {
                            for (int i = 0; i < t.childCount; i++)
                            {
                                if (t.GetChild(i).name.Contains("Back")) t.GetChild(i).GetComponent<SpriteRenderer>().sprite = ResourceManager.Instance.Load<Sprite>("Map/CityOwn/" + t.name + L + "_Subway_Back", false);
                                else if (t.GetChild(i).name.Contains("Front")) t.GetChild(i).GetComponent<SpriteRenderer>().sprite = ResourceManager.Instance.Load<Sprite>("Map/CityOwn/" + t.name + L + "_Subway_Front", false);
                            }
                        }
                        else t.GetComponent<SpriteRenderer>().sprite = ResourceManager.Instance.Load<Sprite>("Map/CityOwn/" + t.name + L + "_Subway", false);
                    }
                }
            }
            else
            {
                // Surface sprites combine child name, building level and weather suffix, e.g.
                // child Wall at level 2 on a cloudy day loads Map/CityOwn/Wall2_Cloudy.
                foreach (Transform t in SelfTownPrefab.transform)
                {
                    var L = 0; //Camp lvl 营地等级
                    L = GameMgr.Get<ISelfCityManager>().GetBuildingLevel(cityData.CityId, t.name);

                    t.GetComponent<SpriteRenderer>().sprite = ResourceManager.Instance.Load<Sprite>("Map/CityOwn/" + t.name + L + CurrentWeather(), false);
                    if (t.childCount != 0)
                    {
                        // The first child of a building is shown only at night and only once the
                        // building has a level above zero.
                        t.GetChild(0).gameObject.SetActive(Data.Instance.GetSomethingData().NowEnvironmental == 2 && L > 0);
                    }
                }
            }
        }
        else if (SelfTownPrefab != null)
        {
            // Leaving the player city removes the instance, so the next visit creates a fresh one.
            Destroy(SelfTownPrefab);
        }

        // Ordinary safe cities only; Special appearances are left to the SpecialPoint section.
        if (GameMgr.Get<IStateSceneManager>().GetCommandState() == "CityState" && GameMgr.Get<ICityManager>().TryGetCurrent(out cityData)
                                                                              && cityData.AppearanceName.Contains("SafeCity") && !cityData.AppearanceName.Contains("Special"))
        {
            // Subway stations use fixed _Subway art regardless of weather.
            if (cityData.AppearanceName.Contains("Subway"))
            {
                SubwayStation.gameObject.SetActive(true);
                string dayType = "_Subway";
                string cityScale = "";

                // Later size checks override earlier ones, so a name containing both Small and Big
                // takes _Big; a name with none leaves the scale suffix empty.
                if (cityData.AppearanceName.Contains("Micro")) cityScale = "_Micro";
                if (cityData.AppearanceName.Contains("Small")) cityScale = "_Small";
                if (cityData.AppearanceName.Contains("Middle")) cityScale = "_Middle";
                if (cityData.AppearanceName.Contains("Big")) cityScale = "_Big";

                SubwayStation.transform.Find("Buildings_Subway").GetComponent<SpriteRenderer>().
                        sprite = ResourceManager.Instance.Load<Sprite>("Map/City/Buildings" + cityScale + dayType, false);
                // Each facility is shown only when its command is in BaseCommand; when absent, its
                // light child is switched off before the building itself is hidden.
                if (cityData.BaseCommand.Contains("Tavern"))
                {
                    SubwayStation.transform.Find("Bar_Subway").gameObject.SetActive(true);
                    SubwayStation.transform.Find("Bar_Subway").GetComponent<SpriteRenderer>().
                            sprite = ResourceManager.Instance.Load<Sprite>("Map/City/Bar" + dayType, false);
                }
                else
                {
                    SubwayStation.transform.Find("Bar_Subway/BLight").gameObject.SetActive(false);
                    SubwayStation.transform.Find("Bar_Subway").gameObject.SetActive(false);
                }

                if (cityData.BaseCommand.Contains("Library"))
                {
                    SubwayStation.transform.Find("Library_Subway").gameObject.SetActive(true);
                    SubwayStation.transform.Find("Library_Subway").GetComponent<SpriteRenderer>().
                            sprite = ResourceManager.Instance.Load<Sprite>("Map/City/Books" + dayType, false);
                }
                else
                {
                    SubwayStation.transform.Find("Library_Subway/LLight").gameObject.SetActive(false);
                    SubwayStation.transform.Find("Library_Subway").gameObject.SetActive(false);
                }

                if (cityData.BaseCommand.Contains("RepairShop"))
                {
                    SubwayStation.transform.Find("Repair_Subway").gameObject.SetActive(true);
                    SubwayStation.transform.Find("Repair_Subway").GetComponent<SpriteRenderer>().
                            sprite = ResourceManager.Instance.Load<Sprite>("Map/City/Repair" + dayType, false);
                }
                else
                {
                    SubwayStation.transform.Find("Repair_Subway/RLight").gameObject.SetActive(false);
                    SubwayStation.transform.Find("Repair_Subway").gameObject.SetActive(false);
                }

                if (cityData.BaseCommand.Contains("Store"))
                {
                    SubwayStation.transform.Find("Shop_Subway").gameObject.SetActive(true);
                    SubwayStation.transform.Find("Shop_Subway").GetComponent<SpriteRenderer>().
                            sprite = ResourceManager.Instance.Load<Sprite>("Map/City/Shop" + dayType, false);
                }
                else
                {
                    SubwayStation.transform.Find("Shop_Subway/SLight").gameObject.SetActive(false);
                    SubwayStation.transform.Find("Shop_Subway").gameObject.SetActive(false);
                }

                SubwayStation.transform.Find("BackGround_Subway").gameObject.SetActive(true);
                SubwayStation.transform.Find("Wall_Subway").GetComponent<SpriteRenderer>().
                        sprite = ResourceManager.Instance.Load<Sprite>("Map/City/Wall" + cityScale + dayType, false);
                SubwayStation.transform.Find("Floor_Subway").GetComponent<SpriteRenderer>().
                        sprite = ResourceManager.Instance.Load<Sprite>("Map/City/Floor" + dayType, false);
                // Townspeople come from the city's seeds; ActiveBuildingPeople caps each group at
                // three, so the level argument only matters for small command lists.
                var cityPeopleSeed = GameMgr.Get<ICityPeopleManager>().GetCityPeopleSeed(cityData.CityId);

                SubwayStation.transform.Find("CityPeople_Subway").gameObject.SetActive(true);
                SubwayStation.transform.Find("CityPeople_Subway/B").gameObject.SetActive(cityData.BaseCommand.Contains("Tavern"));
                // Level is the command count minus one, e.g. three commands show up to two people
                // per facility group.
                ActiveBuildingPeople(SubwayStation.transform.Find("CityPeople_Subway/B"), cityPeopleSeed.NormalSeed, cityData.BaseCommand.Count - 1);
                SubwayStation.transform.Find("CityPeople_Subway/L").gameObject.SetActive(cityData.BaseCommand.Contains("Library"));
                ActiveBuildingPeople(SubwayStation.transform.Find("CityPeople_Subway/L"), cityPeopleSeed.NormalSeed, cityData.BaseCommand.Count - 1);
                SubwayStation.transform.Find("CityPeople_Subway/R").gameObject.SetActive(cityData.BaseCommand.Contains("RepairShop"));
                ActiveBuildingPeople(SubwayStation.transform.Find("CityPeople_Subway/R"), cityPeopleSeed.NormalSeed, cityData.BaseCommand.Count - 1);
                SubwayStation.transform.Find("CityPeople_Subway/S").gameObject.SetActive(cityData.BaseCommand.Contains("Store"));
                ActiveBuildingPeople(SubwayStation.transform.Find("CityPeople_Subway/S"), cityPeopleSeed.NormalSeed, cityData.BaseCommand.Count - 1);
                MoralNeed m;
                SubwayStation.transform.Find("CityPeople_Subway/C").gameObject.SetActive(GameMgr.Get<ICityManager>().TryGetCityModule(cityData.CityId, out m));
                // The C group appears only when the city has a module and uses count minus three,
                // so cities with three or fewer commands show nobody there.
                ActiveBuildingPeople(SubwayStation.transform.Find("CityPeople_Subway/C"), cityPeopleSeed.NormalSeed, cityData.BaseCommand.Count - 3);
                // The O group uses MainSeed and twice the command count, which the cap keeps at
                // three for any city with two or more commands.
                ActiveBuildingPeople(SubwayStation.transform.Find("CityPeople_Subway/O"), cityPeopleSeed.MainSeed, cityData.BaseCommand.Count * 2);
            }
            else
            {
                // Surface towns always show all four facilities; a missing command swaps in the
                // Replace art, e.g. no Tavern at night loads Map/City/BarReplace_Night.
                Town.gameObject.SetActive(true);
                string dayType = "";
                string cityScale = "";

                if (cityData.AppearanceName.Contains("Micro")) cityScale = "_Micro";
                if (cityData.AppearanceName.Contains("Small")) cityScale = "_Small";
                if (cityData.AppearanceName.Contains("Middle")) cityScale = "_Middle";
                if (cityData.AppearanceName.Contains("Big")) cityScale = "_Big";

                dayType = CurrentWeather();

                Town.GetComponent<SpriteRenderer>().sprite = ResourceManager.Instance.Load<Sprite>("Map/City/Backgroung" + dayType, false);

                Town.transform.Find("Bar").GetComponent<SpriteRenderer>().
                        sprite = ResourceManager.Instance.Load<Sprite>("Map/City/Bar" + (cityData.BaseCommand.Contains("Tavern") ? "" : "Replace") + dayType, false);
                // Facility lights are on only at night (environment code 2).
                Town.transform.Find("Bar/BLight").gameObject.SetActive(Data.Instance.GetSomethingData().NowEnvironmental == 2);
                Town.transform.Find("Library").GetComponent<SpriteRenderer>().
                        sprite = ResourceManager.Instance.Load<Sprite>("Map/City/Books" + (cityData.BaseCommand.Contains("Library") ? "" : "Replace") + dayType, false);
                Town.transform.Find("Library/LLight").gameObject.SetActive(Data.Instance.GetSomethingData().NowEnvironmental == 2);
                Town.transform.Find("Repair").GetComponent<SpriteRenderer>().
                        sprite = ResourceManager.Instance.Load<Sprite>("Map/City/Repair" + (cityData.BaseCommand.Contains("RepairShop") ? "" : "Replace") + dayType, false);
                Town.transform.Find("Repair/RLight").gameObject.SetActive(Data.Instance.GetSomethingData().NowEnvironmental == 2);
                Town.transform.Find("Shop").GetComponent<SpriteRenderer>().
                        sprite = ResourceManager.Instance.Load<Sprite>("Map/City/Shop" + (cityData.BaseCommand.Contains("Store") ? "" : "Replace") + dayType, false);
                Town.transform.Find("Shop/SLight").gameObject.SetActive(Data.Instance.GetSomethingData().NowEnvironmental == 2);

                Town.transform.Find("Bar").gameObject.SetActive(true);
                Town.transform.Find("Library").gameObject.SetActive(true);
                Town.transform.Find("Repair").gameObject.SetActive(true);
                Town.transform.Find("Shop").gameObject.SetActive(true);

                // Every special building starts hidden; SetSpecialCity then shows the ones listed
                // for this city id, and those calls run after the facilities are activated so
                // their hide lists take effect.
                foreach (Transform t in Town.transform.Find("SpecialBuilding"))
                {
                    t.gameObject.SetActive(false);
                }
                // Arguments are map id, city id, buildings to show and base facilities to hide,
                // each list separated by |; a call does nothing unless both ids match.
                SetSpecialCity(cityData, dayType, 1, 79, "feichezhen", "Repair");
                SetSpecialCity(cityData, dayType, 1, 66, "gongyedushi", "");
                SetSpecialCity(cityData, dayType, 1, 89, "haolaiwu", "Library");
                SetSpecialCity(cityData, dayType, 1, 73, "jidijiayouzhan", "Library");
                SetSpecialCity(cityData, dayType, 1, 62, "dachengshi|leiyucheng", "Repair");
                SetSpecialCity(cityData, dayType, 1, 64, "lianhedushi", "Repair");
                SetSpecialCity(cityData, dayType, 1, 68, "shanlushaosuo", "");
                SetSpecialCity(cityData, dayType, 1, 61, "shoudu|dachengshi", "");
                SetSpecialCity(cityData, dayType, 1, 103, "SPcheng", "Library");
                SetSpecialCity(cityData, dayType, 1, 102, "WScheng", "Library");
                SetSpecialCity(cityData, dayType, 1, 138, "yuanyouzhen", "");
                SetSpecialCity(cityData, dayType, 1, 92, "zhihuibu", "");
                SetSpecialCity(cityData, dayType, 1, 101, "zhuzhaidushi", "Repair");
                SetSpecialCity(cityData, dayType, 1, 81, "xiaochengshi", "");
                SetSpecialCity(cityData, dayType, 1, 96, "xiaochengshi", "");

                SetSpecialCity(cityData, dayType, 1, 100, "zhongchengshi", "");

                // Street crowd is shown only for weather ids 0 or 1 and only while
                // Data.Instance.IsStart() is false.
                Town.transform.Find("CityPeople").gameObject.
                        SetActive(((Data.Instance.Get<WeatherData>("Default").NowWeather.allweather.id == 0) || (Data.Instance.Get<WeatherData>("Default").NowWeather.allweather.id == 1)) && !Data.Instance.IsStart());
                var cityPeopleSeed = GameMgr.Get<ICityPeopleManager>().GetCityPeopleSeed(cityData.CityId);
                Town.transform.Find("CityPeople/B").gameObject.SetActive(cityData.BaseCommand.Contains("Tavern"));
                ActiveBuildingPeople(Town.transform.Find("CityPeople/B"), cityPeopleSeed.NormalSeed, cityData.BaseCommand.Count - 1);
                Town.transform.Find("CityPeople/L").gameObject.SetActive(cityData.BaseCommand.Contains("Library"));
                ActiveBuildingPeople(Town.transform.Find("CityPeople/L"), cityPeopleSeed.NormalSeed, cityData.BaseCommand.Count - 1);
                Town.transform.Find("CityPeople/R").gameObject.SetActive(cityData.BaseCommand.Contains("RepairShop"));
                ActiveBuildingPeople(Town.transform.Find("CityPeople/R"), cityPeopleSeed.NormalSeed, cityData.BaseCommand.Count - 1);
                Town.transform.Find("CityPeople/S").gameObject.SetActive(cityData.BaseCommand.Contains("Store"));
                ActiveBuildingPeople(Town.transform.Find("CityPeople/S"), cityPeopleSeed.NormalSeed, cityData.BaseCommand.Count - 1);
                MoralNeed m;
                Town.transform.Find("CityPeople/C").gameObject.SetActive(GameMgr.Get<ICityManager>().TryGetCityModule(cityData.CityId, out m));
                ActiveBuildingPeople(Town.transform.Find("CityPeople/C"), cityPeopleSeed.NormalSeed, cityData.BaseCommand.Count - 3);
                ActiveBuildingPeople(Town.transform.Find("CityPeople/O"), cityPeopleSeed.MainSeed, cityData.BaseCommand.Count * 2);

                // Wall and buildings art depend on both city size and weather, e.g.
                // Map/City/Wall_Middle_Night.
                Town.transform.Find("Wall").GetComponent<SpriteRenderer>().sprite
                        = ResourceManager.Instance.Load<Sprite>("Map/City/Wall" + cityScale + dayType, false);
                Town.transform.Find("Buildings").GetComponent<SpriteRenderer>().sprite
                        = ResourceManager.Instance.Load<Sprite>("Map/City/Buildings" + cityScale + dayType, false);
                // Name of the night-light prefab for this size; an instance appears under
                // Buildings with a (Clone) suffix, e.g. Light_Middle(Clone).
                string lightPath = "Light" + cityScale;

                if (Data.Instance.GetSomethingData().NowEnvironmental == 2)
                {
                    // At night every other child of Buildings is destroyed, so a light left from
                    // another city size is removed.
                    for (int i = 0; i < Town.transform.Find("Buildings").childCount; i++)
                    {
                        if (Town.transform.Find("Buildings").GetChild(i).gameObject.name != lightPath + "(Clone)")
                        {
                            Destroy(Town.transform.Find("Buildings").GetChild(i).gameObject);
                        }
                    }
                    // Spawns the light only when no instance of the right name exists, so it is
                    // created once rather than each frame.
                    if (Town.transform.Find("Buildings/" + lightPath + "(Clone)") == null)
                    {
                        ResourceManager.Instance.Instantiate("Prefabs/Town/Lights/" + lightPath, Town.transform.Find("Buildings"));
                    }
                }
                else
                {
                    // Outside night all children of Buildings, the light included, are destroyed.
                    for (int i = 0; i < Town.transform.Find("Buildings").childCount; i++)
                    {
                        Destroy(Town.transform.Find("Buildings").GetChild(i).gameObject);
                    }
                }
            }
        }
        else
        {
            // Any state other than an ordinary safe city hides both town layers.
            Town.gameObject.SetActive(false);
            SubwayStation.gameObject.SetActive(false);
        }

        // Dungeon appearances only toggle the station; its sprites are not changed here.
        if (GameMgr.Get<IStateSceneManager>().GetCommandState() == "CityState" && GameMgr.Get<ICityManager>().TryGetCurrent(out cityData) && cityData.AppearanceName.Contains("Dungeon"))
        {
            DungeonStation.gameObject.SetActive(true);
        }
        else
        {
            DungeonStation.gameObject.SetActive(false);
        }


        // Any city that is not a safe city shows the search point child whose name equals the
        // appearance name.
        if (GameMgr.Get<IStateSceneManager>().GetCommandState() == "CityState" && GameMgr.Get<ICityManager>().TryGetCurrent(out cityData) && !cityData.AppearanceName.Contains("SafeCity"))
        {
            //白天黑夜显示
            string onlyName = cityData.AppearanceName;
            // An environment code outside 0 to 2 leaves the suffix empty, loading the bare
            // appearance sprite.
            string dayType = "";
            if (Data.Instance.GetSomethingData().NowEnvironmental == 0)
            {
                dayType = "_Sunny";
            }
            else if (Data.Instance.GetSomethingData().NowEnvironmental == 1)
            {
                dayType = "_Cloudy";
            }
            else if (Data.Instance.GetSomethingData().NowEnvironmental == 2)
            {
                dayType = "_Night";
            }

            SearchPoint.gameObject.SetActive(true);
            // The sprite is assigned to every child, but only the one named after the appearance
            // stays visible.
            foreach (Transform t in SearchPoint.transform)
            {
                t.gameObject.SetActive(t.name == onlyName);
                t.GetComponent<SpriteRenderer>().sprite = ResourceManager.Instance.Load<Sprite>("Pic/City/" + onlyName + dayType, false);
            }
        }
        else
        {
            SearchPoint.gameObject.SetActive(false);
        }

        // Special appearances are matched by child name, with _Underground appended on underground
        // maps.
        if (GameMgr.Get<IStateSceneManager>().GetCommandState() == "CityState" && GameMgr.Get<ICityManager>().TryGetCurrent(out cityData) && cityData.AppearanceName.Contains("Special"))
        {
            //白天黑夜显示
            string onlyName = cityData.AppearanceName;
            string dayType = "";
            string FixType = "";
            if (Data.Instance.GetSomethingData().NowEnvironmental == 0)
            {
                dayType = "_Sunny";
            }
            else if (Data.Instance.GetSomethingData().NowEnvironmental == 1)
            {
                dayType = "_Cloudy";
            }
            else if (Data.Instance.GetSomethingData().NowEnvironmental == 2)
            {
                dayType = "_Night";
            }
            // Appearances with Underground in their name always use daytime art.
            if (onlyName.Contains("Underground"))
            {
                dayType = "_Sunny";
            }
            SpecialPoint.gameObject.SetActive(true);
            if (GameMgr.Get<IMapSystem>().GetCurrentMap().mapType == MapTypeEnum.Underground)
            {
                FixType = "_Underground";
            }
            foreach (Transform t in SpecialPoint.transform)
            {
                var name = onlyName + FixType;
                t.gameObject.SetActive(t.name == name);
                if (t.name == name)
                {
                    if (FixType == "")
                    {
                        t.GetComponent<SpriteRenderer>().sprite = ResourceManager.Instance.Load<Sprite>("Pic/City/" + onlyName + dayType, false);
                    }
                    else
                    {
                        // The underground variant is a container; its inner child named after the
                        // appearance takes the sprite, always the _Sunny one.
                        t.Find(onlyName).GetComponent<SpriteRenderer>().sprite = ResourceManager.Instance.Load<Sprite>("Pic/City/" + onlyName + "_Sunny", false);
                    }
                }
            }
        }
        else
        {
            SpecialPoint.gameObject.SetActive(false);
        }

        // Camp art depends on surface or underground, day or night, and rain.
        if (GameMgr.Get<IStateSceneManager>().GetCommandState() == "CampState")
        {
            Camp.gameObject.SetActive(true);

            Fire.gameObject.SetActive(true);
            Fire.transform.Find("FireLight").gameObject.SetActive(true);
            if (!GameMgr.Get<IStateSceneManager>().ParamsResult.GetIsUnderground())
            {
                // Surface night: night camp and fire with the fire light on; environment code 1
                // swaps to the rain versions and turns the light off.
                if (!GameMgr.Get<IGameTimer>().GetEffectNow().IsDayTime())
                {
                    Fire.GetComponent<SpriteRenderer>().sprite = ResourceManager.Instance.Load<Sprite>("Pic/Camp/NightFire", false);
                    Camp.GetComponent<SpriteRenderer>().sprite = ResourceManager.Instance.Load<Sprite>("Pic/Camp/NightCamp", false);
                    Fire.transform.Find("FireLight").gameObject.SetActive(true);

                    if (Data.Instance.GetSomethingData().NowEnvironmental == 1)
                    {
                        Fire.GetComponent<SpriteRenderer>().sprite = ResourceManager.Instance.Load<Sprite>("Pic/Camp/NightRainFire", false);
                        Camp.GetComponent<SpriteRenderer>().sprite = ResourceManager.Instance.Load<Sprite>("Pic/Camp/NightRainCamp", false);
                        Fire.transform.Find("FireLight").gameObject.SetActive(false);
                    }
                }
                else
                {
                    // Surface day hides the fire entirely and shows the daytime camp.
                    Fire.SetActive(false);
                    Fire.transform.Find("FireLight").gameObject.SetActive(false);
                    Camp.GetComponent<SpriteRenderer>().sprite = ResourceManager.Instance.Load<Sprite>("Pic/Camp/SunCamp", false);
                }
            }
            else
            {
                // Underground uses the day fire sprite with its own underground light and the
                // night camp sprite.
                Fire.GetComponent<SpriteRenderer>().sprite = ResourceManager.Instance.Load<Sprite>("Pic/Camp/SunFire", false);
                Fire.transform.Find("FireLight").gameObject.SetActive(false);
                Fire.transform.Find("UndergroundFLight").gameObject.SetActive(true);
                Camp.GetComponent<SpriteRenderer>().sprite = ResourceManager.Instance.Load<Sprite>("Pic/Camp/NightCamp", false);
            }
        }
        else
        {
            // Outside camp both objects and both fire lights are switched off.
            Camp.gameObject.SetActive(false);
            Fire.SetActive(false);
            Fire.transform.Find("FireLight").gameObject.SetActive(false);
            Fire.transform.Find("UndergroundFLight").gameObject.SetActive(false);
        }
        if (!IsDebuging)
        {
            // Simplifies to DayNowType + (AreaNowType - 1) * 3, giving each area three slots; e.g.
            // area 7 on an overcast day gives index 19, and area 15 at most 43, inside the 45
            // backgrounds.
            AniType = DayNowType + 1 + (AreaNowType - 1) * 3 - 1;
        }
        if (GameMgr.Get<IStateSceneManager>().ParamsResult.GetIsUnderground())
        {
            // The previous flag is kept so the message and cleanup run only on the frame the state
            // changes.
            bool temp = _isUnderground;
            _isUnderground = true;
            if (!temp)
            {
                Singleton<MessageManager>.Instance.Get<RoadRegionMessageType>().DispatchMessage(RoadRegionMessageType.Enter, this);
                // Every object under each group's Mono child is destroyed, so nothing spawned
                // before the transition stays; each group child must have a Mono child or Find
                // returns null and this throws.
                for (int i = 0; i < OGtypes.Length; i++)
                {
                    foreach (Transform t in OGtypes[i].transform)
                    {
                        if (t.Find("Mono").childCount > 0)
                        {
                            for (int x = 0; x < t.Find("Mono").childCount; x++)
                            {
                                Destroy(t.Find("Mono").GetChild(x).gameObject);
                            }
                        }
                    }
                }

                Debug.Log("进入地铁");
            }
        }
        else
        {
            bool temp = _isUnderground;
            _isUnderground = false;
            if (temp)
            {
                // Leaving runs the same cleanup as entering, after the Exit message.
                Singleton<MessageManager>.Instance.Get<RoadRegionMessageType>().DispatchMessage(RoadRegionMessageType.Exit, this);
                for (int i = 0; i < OGtypes.Length; i++)
                {
                    foreach (Transform t in OGtypes[i].transform)
                    {
                        if (t.Find("Mono").childCount > 0)
                        {
                            for (int x = 0; x < t.Find("Mono").childCount; x++)
                            {
                                Destroy(t.Find("Mono").GetChild(x).gameObject);
                            }
                        }
                    }
                }


                Debug.Log("离开地铁");
            }
        }

        // Runs every frame so the alpha fade advances step by step.
        AnimeControl("AnimGroup", AniType);

        SetAniSpeed();
        SetSmallObj();
        MoonController();
        SetLens();

        // The remaining steps all dress or move the car model, so they are skipped while none
        // exists.
        if (Armature == null)
        {
            return;
        }

        SetCarText();
        // The car sits at x -10 while in a city and at 0 elsewhere, keeping its current y and z.
        Armature.transform.position = new Vector3(GameMgr.Get<IStateSceneManager>().GetCommandState() != "CityState" ? 0f : -10f, Armature.transform.position.y, Armature.transform.position.z);
    }

    /// <summary>
    /// Shows a city's unique buildings and hides the base facilities they replace, but only for the
    /// given city on the given map.
    /// </summary>
    void SetSpecialCity(CityData city, string DayType, int MapID, int cityID, string openBuildings, string shutBuildings)
    {
        if (city.CityId != cityID) return;
        if (Data.Instance.CurrentMap != MapID) return;
        // Split always yields at least one entry, so the empty-string test is what skips the loop
        // when nothing is listed.
        if (openBuildings.Split('|').Length != 0 && openBuildings != "")
        {
            for (int i = 0; i < openBuildings.Split('|').Length; i++)
            {
                Town.transform.Find("SpecialBuilding/" + openBuildings.Split('|')[i]).gameObject.SetActive(true);
                Town.transform.Find("SpecialBuilding/" + openBuildings.Split('|')[i]).GetComponent<SpriteRenderer>()
                        .sprite
                        = ResourceManager.Instance.Load<Sprite>("Map/City/SB/" + openBuildings.Split('|')[i] + DayType, false);
                // A special building with children is expected to have one named Light, lit only
                // at night.
                if (Town.transform.Find("SpecialBuilding/" + openBuildings.Split('|')[i]).childCount > 0)
                {
                    Town.transform.Find("SpecialBuilding/" + openBuildings.Split('|')[i] + "/Light").gameObject
                            .SetActive(Data.Instance.GetSomethingData().NowEnvironmental == 2);
                }
            }
        }

        // Hide names are top-level Town children such as Repair; because this runs after Update
        // activates them, they stay hidden for that city.
        if (shutBuildings.Split('|').Length != 0 && shutBuildings != "")
        {
            for (int i = 0; i < shutBuildings.Split('|').Length; i++)
            {
                Town.transform.Find(shutBuildings.Split('|')[i]).gameObject.SetActive(false);
            }
        }
    }

    /// <summary>
    /// Car type string used as the prefix of engine, living and cargo sprite names.
    /// </summary>
    private string CarPlus()
    {
        return Data.Instance.Get<AutoData>("Default").CarType;
    }

    /// <summary>
    /// Wanted sprite names are car type, part letter and level, e.g. car type 2 with engine level 3
    /// needs 2E3 loaded from Pic/Car/2E3; guard and tire names carry no car-type prefix.
    /// </summary>
    private void SetCarText()
    {
        if (engineSprite.name != CarPlus() + "E" + Data.Instance.Get<LevelUpData>("Default").EngineLvl)
        {
            engineSprite = ResourceManager.Instance.Load<Sprite>("Pic/Car/" + CarPlus() + "E" + Data.Instance.Get<LevelUpData>("Default").EngineLvl, false);
        }
        if (liveSprite.name != CarPlus() + "L" + Data.Instance.Get<LevelUpData>("Default").LiveLvl)
        {
            liveSprite = ResourceManager.Instance.Load<Sprite>("Pic/Car/" + CarPlus() + "L" + Data.Instance.Get<LevelUpData>("Default").LiveLvl, false);
        }
        if (cargoSprite.name != CarPlus() + "C" + Data.Instance.Get<LevelUpData>("Default").CargoLvl)
        {
            cargoSprite = ResourceManager.Instance.Load<Sprite>("Pic/Car/" + CarPlus() + "C" + Data.Instance.Get<LevelUpData>("Default").CargoLvl, false);
        }
        if (guardSprite.name != "G" + Data.Instance.Get<LevelUpData>("Default").GuardLvl)
        {
            guardSprite = ResourceManager.Instance.Load<Sprite>("Pic/Car/G" + Data.Instance.Get<LevelUpData>("Default").GuardLvl, false);
        }
        if (tireSprite.name != "T" + Data.Instance.Get<LevelUpData>("Default").TireLvl)
        {
            tireSprite = ResourceManager.Instance.Load<Sprite>("Pic/Car/T" + Data.Instance.Get<LevelUpData>("Default").TireLvl, false);
        }

        Armature.transform.Find("Engine").GetComponent<SpriteRenderer>().sprite = engineSprite;
        Armature.transform.Find("Live").GetComponent<SpriteRenderer>().sprite = liveSprite;
        Armature.transform.Find("Cargo").GetComponent<SpriteRenderer>().sprite = cargoSprite;
        Armature.transform.Find("Guard").GetComponent<SpriteRenderer>().sprite = guardSprite;
        // All three guard pieces share one sprite.
        Armature.transform.Find("Guard (1)").GetComponent<SpriteRenderer>().sprite = guardSprite;
        Armature.transform.Find("Guard (2)").GetComponent<SpriteRenderer>().sprite = guardSprite;
        // Engine light burns at night or underground, but never while camping.
        Armature.transform.Find("Engine/Light").gameObject.SetActive((!GameMgr.Get<IGameTimer>().GetEffectNow().IsDayTime() || GameMgr.Get<IStateSceneManager>().ParamsResult.GetIsUnderground())
                                                                      && GameMgr.Get<IStateSceneManager>().GetCommandState() != "CampState");
        //雨天效果
        Armature.transform.Find("RainEffectCargo").localPosition
                = new Vector3(-0.5f, EffectPosition[TypeID()].RainEffectCargoPosY[Data.Instance.Get<LevelUpData>("Default").CargoLvl - 1], 0f);
        // Like the cargo effect, the engine rain effect's height comes from the car type's table
        // at level minus one, so levels 1 to 5 map to the five entries; e.g. level 3 gives y 1.55.
        Armature.transform.Find("RainEffectEngine").localPosition
                = new Vector3(-0.5f, EffectPosition[TypeID()].RainEffectEnginePosY[Data.Instance.Get<LevelUpData>("Default").EngineLvl - 1], 0f); //推进器

        // The model is expected to have five tires named T (0) to T (4).
        for (int i = 0; i < 5; i++)
        {
            Armature.transform.Find(string.Format("Tire/T ({0})", i)).GetComponent<SpriteRenderer>().sprite = tireSprite;
        }
        SetDrag();
        SetSmoke();
    }

    /// <summary>
    /// Zero-based index into EffectPosition: an empty car type gives 0, type 1 gives 0, type 3
    /// gives 2; a non-numeric type throws in int.Parse.
    /// </summary>
    private int TypeID()
    {
        if (Data.Instance.Get<AutoData>("Default").CarType == "")
        {
            return 0;
        }
        else
        {
            return int.Parse(Data.Instance.Get<AutoData>("Default").CarType) - 1;
        }
    }

    /// <summary>
    /// Cart 0 hides the trailer pivot; any other number shows it with sprite Pic/Car/CarPlus/Cart
    /// followed by that number.
    /// </summary>
    private void SetDrag()
    {
        if (Data.Instance.Get<LevelUpData>("Default").CurrentCart != 0)
        {
            Armature.transform.Find("DragPivot").gameObject.SetActive(true);
            Armature.transform.Find("DragPivot/Drag").GetComponent<SpriteRenderer>().sprite =
                    ResourceManager.Instance.Load<Sprite>("Pic/Car/CarPlus/Cart" + Data.Instance.Get<LevelUpData>("Default").CurrentCart.ToString(), false);
        }
        else
        {
            Armature.transform.Find("DragPivot").gameObject.SetActive(false);
        }
    }
    private void SetSmoke()
    {
        // Smoke animator flags follow the timer's stop state and whether the game is in camp.
        Armature.transform.Find("Smoke").GetComponent<Animator>().SetBool("IsStay", GameMgr.Get<IGameTimer>().IsStop);
        Armature.transform.Find("Smoke").GetComponent<Animator>().SetBool("IsCamp", GameMgr.Get<IStateSceneManager>().GetCommandState() == "CampState");
        // The exhaust moves to the pivot child named after the engine level, e.g. SmokePivot/3.
        Armature.transform.Find("Smoke").position = Armature.transform.Find("SmokePivot/" + Data.Instance.Get<LevelUpData>("Default").EngineLvl.ToString()).position; //推进器

        var whiteSmoke = Armature.transform.Find("Smoke_white").GetComponent<ParticleSystem>().main;
        // White smoke starts above the burden threshold, six particles per point over it: burden
        // 95 gives (95 - 80) * 6 = 90; 80 or less gives 0.
        whiteSmoke.maxParticles = Data.Instance.Get<AutoData>("Default")._autoMain.Burden < WarnValue ? 0 : (Data.Instance.Get<AutoData>("Default")._autoMain.Burden - WarnValue) * 6; //白
        var blackSmoke = Armature.transform.Find("Smoke_black").GetComponent<ParticleSystem>().main;
        // Black smoke grows with lost durability: max 100 and current 70 give 30 particles.
        blackSmoke.maxParticles = Data.Instance.Get<AutoData>("Default")._autoMain.MaxDurable - Data.Instance.Get<AutoData>("Default")._autoMain.Durable; //黑
        var forceOverLifetimeOnlyWhiteSmoke = Armature.transform.Find("Smoke").GetComponent<ParticleSystem>().forceOverLifetime;
        // Exhaust drifts along x at a tenth of the car speed (speed 40 gives force 4) and stands
        // still while the timer is stopped.
        forceOverLifetimeOnlyWhiteSmoke.x = GameMgr.Get<IGameTimer>().IsStop ? 0 : Data.Instance.Get<AutoData>("Default")._autoMain.Speed / 10f;
        var forceOverLifetimeWhiteSmoke = Armature.transform.Find("Smoke_white").GetComponent<ParticleSystem>().forceOverLifetime;
        forceOverLifetimeWhiteSmoke.x = GameMgr.Get<IGameTimer>().IsStop ? 0 : Data.Instance.Get<AutoData>("Default")._autoMain.Speed / 10f;
        var forceOverLifetimeBlackSmoke = Armature.transform.Find("Smoke_black").GetComponent<ParticleSystem>().forceOverLifetime;
        forceOverLifetimeBlackSmoke.x = GameMgr.Get<IGameTimer>().IsStop ? 0 : Data.Instance.Get<AutoData>("Default")._autoMain.Speed / 10f;
    }

    /// <summary>
    /// Tints the Lens overlay red in proportion to danger: DangerValue 15 gives red 0.5, 30 gives
    /// full red, with green and blue at zero.
    /// </summary>
    private void SetLens()
    {
        float value = 0;

        value = Data.Instance.Get<BattleData>("Default").DangerValue / 30f;

        transform.Find("Lens").GetComponent<SpriteRenderer>().color = new Color(value, 0, 0, 1);
    }

    /// <summary>
    /// Allows spawning only in the group for the current area, OGtypes[area - 1]; e.g. area 7
    /// enables group 6, and an area past the array's end enables none.
    /// </summary>
    private void SetSmallObj()
    {
        int type = AreaNowType;
        for (int i = 0; i < OGtypes.Length; i++)
        {
            foreach (Transform t in OGtypes[i].transform)
            {
                t.GetComponent<SmallObjsMono>().CanCreate = i == (type - 1);
            }
        }
    }

    /// <summary>
    /// Places sun and moon on a horizontal track two units per game hour around SkyPivoy, and puts
    /// the light-source dummy under whichever one lights the scene.
    /// </summary>
    private void MoonController()
    {
        // Sun is at the pivot at 13:00; e.g. 7:30 gives (7.5 - 13) * 2 = -11 units.
        Utils.SetPositionX(_gos["Sun"].transform, _gos["SkyPivoy"].transform.position.x + (GameMgr.Get<IGameTimer>().GetEffectNow().Hours - 13 + (GameMgr.Get<IGameTimer>().GetEffectNow().Minutes / 60.0f)) * 2);
        // Moon is at the pivot at 01:00: before 7 the offset is hours minus 1, otherwise hours
        // minus 25, so 19:00 gives -12 and 06:00 gives +10.
        Utils.SetPositionX(_gos["Moon"].transform, _gos["SkyPivoy"].transform.position.x + ((GameMgr.Get<IGameTimer>().GetEffectNow().Hours - (GameMgr.Get<IGameTimer>().GetEffectNow().Hours < 7 ? 1 : 25)
                                                                                             + (GameMgr.Get<IGameTimer>().GetEffectNow().Minutes / 60.0f))) * 2);
        // Hours 7 to 17 follow the sun, hours before 6 or after 18 follow the moon, and hours 6
        // and 18 fall to the blend below.
        if (GameMgr.Get<IGameTimer>().GetEffectNow().Hours > 6 && GameMgr.Get<IGameTimer>().GetEffectNow().Hours < 18)
        {
            Utils.SetPositionX(_gos["LightsourceDummy"].transform, _gos["Sun"].transform.position.x);
        }
        else if (GameMgr.Get<IGameTimer>().GetEffectNow().Hours < 6 || GameMgr.Get<IGameTimer>().GetEffectNow().Hours > 18)
        {
            Utils.SetPositionX(_gos["LightsourceDummy"].transform, _gos["Moon"].transform.position.x);
        }
        else
        {
            // At 18 the dummy slides from the sun to the moon across the hour; at 6 it slides from
            // the moon to the sun, e.g. 06:30 puts it halfway.
            if (GameMgr.Get<IGameTimer>().GetEffectNow().Hours > 12)
                Utils.SetPositionX(_gos["LightsourceDummy"].transform, _gos["Moon"].transform.position.x +
                                                                       (_gos["Sun"].transform.position.x - _gos["Moon"].transform.position.x) *
                                                                       (1 - (GameMgr.Get<IGameTimer>().GetEffectNow().Minutes / 60f)));
            else
                Utils.SetPositionX(_gos["LightsourceDummy"].transform, _gos["Moon"].transform.position.x +
                                                                       (_gos["Sun"].transform.position.x - _gos["Moon"].transform.position.x) *
                                                                       (GameMgr.Get<IGameTimer>().GetEffectNow().Minutes / 60f));
        }

        // All three share the pivot's height.
        Utils.SetPositionY(_gos["Sun"].transform, _gos["SkyPivoy"].transform.position.y);
        Utils.SetPositionY(_gos["Moon"].transform, _gos["SkyPivoy"].transform.position.y);
        Utils.SetPositionY(_gos["LightsourceDummy"].transform, _gos["SkyPivoy"].transform.position.y);
    }

    /// <summary>
    /// Sets non-smoke animators to car speed / 40 (speed 40 plays at normal rate) or 0 while the
    /// timer is stopped.
    /// </summary>
    private void SetAniSpeed()
    {
        List<string> removeList = new List<string>();
        var _autoMain = Data.Instance.Get<AutoData>("Default")._autoMain;
        IGameTimer gameTimer = GameMgr.Get<IGameTimer>();
        // Destroyed animators are collected during the loop and removed afterward, since the
        // dictionary cannot change while it is enumerated.
        foreach (var k in _Animator)
        {
            if (k.Value == null)
            {
                removeList.Add(k.Key);
            }
            else if (!k.Value.gameObject.name.Contains("Smoke"))
            {
                float speed = _autoMain.Speed;
                k.Value.speed = gameTimer.IsStop ? 0 : speed / 40f;
            }
        }

        for (int i = 0; i < removeList.Count; i++)
        {
            _Animator.Remove(removeList[i]);
        }
    }

    /// <summary>
    /// Fades animation groups: the group whose name suffix after _ equals type + 1 gains 0.1 alpha
    /// per call, every other active group loses 0.1, so a switch completes in about ten frames.
    /// </summary>
    private void AnimeControl(string _aniName, int _typeID)
    {
        foreach (KeyValuePair<string, GameObject> k in _gos)
        {
            if (k.Key.Contains(_aniName) && k.Value.activeSelf)
            {
                // The group object name must contain _ followed by an integer, e.g. AnimGroup_20
                // is the target for type 19; anything else throws.
                float alpha = int.Parse(k.Value.name.Split('_')[1]) == _typeID + 1 ? 0.1f : -0.1f;
                foreach (SpriteRenderer s in k.Value.transform.GetComponentsInChildren<SpriteRenderer>())
                {
                    s.color = s.color + new Color(0, 0, 0, alpha);
                    if (s.color.a > 1)
                    {
                        // Once alpha passes 1 the color is reset to opaque white, discarding any
                        // earlier tint.
                        s.color = new Color(1, 1, 1, 1);
                    }

                    // A sprite that faded below zero deactivates its parent when that parent is an
                    // animation group, which stops further fading of that group.
                    if (s.color.a < 0)
                    {
                        if (s.transform.parent.name.Contains(_aniName))
                        {
                            s.transform.parent.gameObject.SetActive(false);
                        }
                    }
                }
            }
        }
    }

    /// <summary>
    /// Rebuilds the animator cache from _gos, skipping objects whose parent is named Mono, and
    /// prunes destroyed entries from _gos.
    /// </summary>
    private void CollectAnimator()
    {
        List<string> removeList = new List<string>();
        _Animator.Clear();
        foreach (KeyValuePair<string, GameObject> k in _gos)
        {
            if (k.Value == null)
            {
                removeList.Add(k.Key);
            }
            else if (k.Value.GetComponent<Animator>() != null && k.Value.transform.parent.name != "Mono")
            {
                Animator _ani = k.Value.GetComponent<Animator>();
                _Animator[k.Key] = _ani;
            }
        }

        // Removal happens after the loop because _gos is being enumerated above.
        for (int i = 0; i < removeList.Count; i++)
        {
            _gos.Remove(removeList[i]);
        }
    }

    /// <summary>
    /// Shows the background for the current AniType, starts its night lights dim and tweens the
    /// car's tint toward the day color.
    /// </summary>
    private void ChangeAniType()
    {
        if (Armature == null)
        {
            return;
        }

        // Only a background that is not already active is reinitialised, so its lights restart at
        // alpha 0.1 for AnimeControl to raise.
        if (!BGtypes[AniType].activeSelf)
        {
            BGtypes[AniType].SetActive(true);
            foreach (var s in BGtypes[AniType].transform.GetComponentsInChildren<SpriteRenderer>())
            {
                if (s.gameObject.name.Contains("Light"))
                {
                    //夜晚灯光
                    s.color = new UnityEngine.Color(1, 1, 1, 0.1f);
                }
            }

            // Car sprites except shadows and lights fade to CarCol[DayNowType] over half a second
            // through DOTween.
            foreach (var s in Armature.GetComponentsInChildren<SpriteRenderer>())
            {
                if (!s.gameObject.name.Contains("Shadow") && !s.gameObject.name.Contains("Light"))
                {
                    s.DOColor(CarCol[DayNowType], 0.5f);
                }
            }
        }
        // The sky pivot, carrying sun and moon, is shown only above ground; this runs even when
        // the background was already active.
        transform.Find("SkyPivoy").gameObject.SetActive(!GameMgr.Get<IStateSceneManager>().ParamsResult.GetIsUnderground());
    }

    /// <summary>
    /// 激活建筑的人物
    /// </summary>
    private void ActiveBuildingPeople(Transform T, List<int> ActiveIDList, int level)
    {
        // At most three people per group are shown; a zero or negative level shows none.
        if (level > 3)
        {
            level = 3;
        }

        // Everyone is hidden first so people from the previous frame or city do not linger.
        foreach (Transform t in T)
        {
            t.gameObject.SetActive(false);
        }

        // The first level entries of the seed list are child indices; entries past the list end or
        // past the child count are skipped.
        for (int i = 0; i < level; i++)
        {
            if ((i < ActiveIDList.Count) && ActiveIDList[i] < T.childCount)
            {
                T.GetChild(ActiveIDList[i]).gameObject.SetActive(true);
                // People take the same day or overcast tint as the car.
                T.GetChild(ActiveIDList[i]).GetComponent<SpriteRenderer>().color = CarCol[DayNowType];
            }
        }
    }

    /// <summary>
    /// Rain-effect heights for one car type, five entries each, indexed by cargo or engine level
    /// minus one.
    /// </summary>
    [Serializable]
    public class EffectPos
    {
        public float[] RainEffectCargoPosY = new float[] { 0f, 0.64f, 1.55f, 1.8f, 2.57f };
        public float[] RainEffectEnginePosY = new float[] { 0f, 0.64f, 1.55f, 1.8f, 2.57f };
    }

    /// <summary>
    /// One entry per car type, indexed by TypeID.
    /// </summary>
    [SerializeField]
    public EffectPos[] EffectPosition;
}
