/*
 * Runs the player-built cities on every loaded map. Each city has one SelfCity record under the
 * key "mapID_cityID", holding job slots and trade partners, while its building commands
 * ("Type_Level") sit in its CityData. Init loads or creates the saved data, syncs every city
 * trigger into it and registers three repeating timers. A per-minute craft tick turns raw
 * materials into goods under the store's weight limit, a shop-interval tick sells stock to signed
 * partners, and a 12-hour tick may start one raid or caravan. Public methods serve the UI for
 * upgrades, crew placement, job and craft changes, signing and item transfers.
 */
using System;
using System.Collections.Generic;
using App.Common;
using Core;
using DG.Tweening;
using static Logic;
using IxraTor.Core;
using IxraTor.Utilities;
using UnityEngine;
using Random = UnityEngine.Random;

public class SelfCityManager:LogicModuleBase,ISelfCityManager
{
    /// <summary>
    /// Saved state for all self cities: SelfCities maps "mapID_cityID" to its SelfCity, ArrivedMap
    /// lists maps already entered, and NextOutputTime is when the next trade tick is due. Almost
    /// every method re-splits these keys on '_' and parses both parts as integers, so each key must
    /// keep that form.
    /// </summary>
    public CurrentSelfCityData _selfcities;

    /// <summary>
    /// Returns the live container rather than a copy of it, so callers read and change the same
    /// dictionaries the timers tick.
    /// </summary>
    public CurrentSelfCityData GetAllSelfcity()
    {
        return _selfcities;
    }
    
    /// <summary>
    /// Order matters: the data must exist and be synced before the timers are registered, because
    /// every timer callback reads _selfcities.
    /// </summary>
    public override void Init()
    {
        base.Init();
        
        // RegisterData yields false when there is no saved data, and only then are fresh, empty
        // containers built; a loaded save keeps its SelfCities.
        if (!RegisterData(out _selfcities))
            InitCitysData();
        //如果是系统没有储存而出来的新地图，会自动赋值一次数据
        UpdateAllSelfCities();
        
        // The current map is recorded once; the Contains check keeps ArrivedMap free of duplicates
        // when Init runs again on a loaded save.
        if(!_selfcities.ArrivedMap.Contains(MonoSingleton<Data>.Instance.CurrentMap))
            _selfcities.ArrivedMap.Add(MonoSingleton<Data>.Instance.CurrentMap);
        
        // The trade tick repeats every Base/UpdateShop/Value minutes, the same interval used for
        // NextOutputTime, so the countdown shown to the player matches the timer.
        GameMgr.Get<IGameTimer>().RegisterTimeRepeat(UpdateAllCityByTime,
            GameDateTime.ByMinutes(MonoSingleton<Data>.Instance.TableAgent.GetInt("Base","UpdateShop","Value")),GameTimerFuncTag.Default);
        // Craft production is checked every game minute; each slot keeps its own nextOutputTime,
        // so this tick only decides whether a cycle has come due.
        GameMgr.Get<IGameTimer>().RegisterTimeRepeat(UpdateJobs, GameDateTime.ByMinutes(1),GameTimerFuncTag.Default);
        // Raid and caravan chances are rolled every 12 game hours.
        GameMgr.Get<IGameTimer>().RegisterTimeRepeat(UpdataCityEvent,GameDateTime.ByHours(12),GameTimerFuncTag.Default);
    }
    
    #region 初始化当前地图城市数据

    /// <summary>
    /// 第一次初始化数据
    /// </summary>
    private void InitCitysData()
    {
        // An existing container is kept and only its SelfCities dictionary is replaced, which
        // drops any city records it held.
        if (_selfcities == null)
        {
            _selfcities = new CurrentSelfCityData();
        }
        _selfcities.SelfCities = new Dictionary<string, SelfCity>();
        // The first trade tick is due one shop interval after now.
        _selfcities.NextOutputTime = GameMgr.Get<IGameTimer>().GetNow() +
                                     GameDateTime.ByMinutes(MonoSingleton<Data>.Instance.TableAgent.GetInt("Base", "UpdateShop", "Value"));

    }

    /// <summary>
    /// Passes the CityData of every city trigger on every loaded map to UpdateCityData, which
    /// itself ignores cities whose appearance name lacks "Self". CityCout therefore counts all city
    /// triggers, not only self cities.
    /// </summary>
    private void UpdateAllSelfCities()
    {
        int CityCout = 0;
        foreach (int id in GameMgr.Get<IMapSystem>().AllMapDatas().Keys)
        {
            foreach (var trigger in GameMgr.Get<IMapSystem>().AllMapDatas()[id].TriggerList)
            {
                var city = trigger.TriggerController as TriggerCity;
                if(city != null)
                {
                    UpdateCityData(city.City,id);
                    CityCout += 1;
                }
            }
        }
        Debug.Log($"已刷新自建城，当前已储存{GameMgr.Get<IMapSystem>().AllMapDatas().Count}张地图共{CityCout}个城市的数据");
    }

    #endregion

    #region 每分钟更新的数据

    /// <summary>
    /// Trade tick. It runs OutputCurrentCityTrade for every self city the city manager can still
    /// find and gathers the report lines into a single dialog. It then refreshes the city records,
    /// adds politic growth and reschedules NextOutputTime. It returns true on every path.
    /// </summary>
    private bool UpdateAllCityByTime(GameDateTime gameDateTime)
    {
        // Pairs are gathered first and traded afterwards, so the SelfCities enumeration has ended
        // before OutputCurrentCityTrade reaches UpdateCityData through GetCityData, which can
        // write to that dictionary.
        List<KeyValuePair<int,CityData>> selfCitys = new List<KeyValuePair<int, CityData>>();
        foreach (var selfcity in _selfcities.SelfCities)
        {
            // A key "3_12" splits into map 3 (index 0) and city 12 (index 1); FindCity takes the
            // city first, then the map. Records whose city is not found are skipped without
            // notice.
            if (GameMgr.Get<ICityManager>().FindCity(int.Parse(selfcity.Key.Split('_')[1]),int.Parse(selfcity.Key.Split('_')[0]),out var cityData))
            {
                var map = int.Parse(selfcity.Key.Split('_')[0]);
                var output = new KeyValuePair<int, CityData>(map, cityData);
                selfCitys.Add(output);
            }
        }
        var HintText = "";
        for (var i = 0; i < selfCitys.Count; i++)
        {
            OutputCurrentCityTrade(selfCitys[i].Value, selfCitys[i].Key, out var textmain);
            // Cities without signed deals give an empty string and add no line, so if nothing
            // traded, no dialog opens.
            if (textmain != "")
            {
                HintText += textmain + "\n";
            }
        }

        if (HintText != "")
        {
            MonoSingleton<UIManager>.Instance.Open("DialogWindowUI",0, "", new DialogWindowUI.DialogWindowUIArg("Common_Inform",HintText, null,
                    "Common_Confirm", () => { }));
        }
        UpdateAllSelfCities();
        // Politic growth is added once per tick, however many cities traded.
        GameMgr.Get<ITeamManager>().GetPoliticPoint().CurrentPoliticPoint += GameMgr.Get<ITeamManager>().GetPoliticPoint().PoliticPointGrowth;

        _selfcities.NextOutputTime = GameMgr.Get<IGameTimer>().GetNow() +
                                     GameDateTime.ByMinutes(MonoSingleton<Data>.Instance.TableAgent.GetInt("Base", "UpdateShop", "Value"));

        return true;
    }

    /// <summary>
    /// Per-minute job tick. For each filled slot of each found self city, an injured holder may
    /// die, or else the slot's craft cycle is run. Afterwards one hint is posted for each item that
    /// city produced in this tick.
    /// </summary>
    private bool UpdateJobs(GameDateTime gameDateTime)
    {
        foreach (var selfcity in _selfcities.SelfCities)
        {
            if (GameMgr.Get<ICityManager>().FindCity(int.Parse(selfcity.Key.Split('_')[1]), int.Parse(selfcity.Key.Split('_')[0]),out var city))
            {
                // Collects the city's output from all of its slots, so hints are given per item
                // and not per slot.
                StockInfo addList = new StockInfo();
                foreach (var job in selfcity.Value.CityJobs)
                {
                    foreach (var work in job.Value)
                    {
                        if (work.personal != null)
                        {
                            //假如有队员处于非正常状态，超过一定时间就会死亡
                            if (work.personal.PeopleState != 0)
                            {
                                // A holder with non-zero PeopleState dies once more than
                                // SurfaceParameter.DeathTime hours have passed since HurtTime,
                                // unless equipEffect.Tranquilizer is non-zero. With DeathTime 48,
                                // someone hurt at the start of day 1 dies on the first tick after
                                // the start of day 3.
                                if (gameDateTime - work.personal.HurtTime>GameDateTime.ByHours(SurfaceParameter.DeathTime)
                                    &&work.personal.equipEffect.Tranquilizer==0)
                                {
                                    MonoSingleton<UIManager>.Instance.Open("DialogWindowUI",2, "", new DialogWindowUI.DialogWindowUIArg("Key_SadStory",Singleton<Localization>.Instance.Format("SelfCityManger_PeopleDie",city.CityName, work.personal.Name), null,
                                    "Common_Confirm", () => { }));
                                    // The state is reset before the person goes to AllPeople, and
                                    // the slot is emptied so later ticks and capacity counts treat
                                    // it as free.
                                    work.personal.PeopleState = 0;
                                    MonoSingleton<Data>.Instance.Get<PeopleData>().AllPeople.Add(work.personal);
                                    work.personal = null;
                                }
                            }
                            else
                            {
                                //通过检查该城原料库存，检测是否允许产出
                                if (work.craftId != -1)
                                {
                                    // Slots with craftId -1 produce nothing; any other craft needs
                                    // the city's GoodsStore on this map.
                                    if (GameMgr.Get<ICityManager>().TryGetCityModule<GoodsStore>(city.CityId, int.Parse(selfcity.Key.Split('_')[0]),out var cityStore))
                                    {
                                        // While the store compares short of the craft's raw
                                        // material, the due time keeps being pushed to a full
                                        // craft time from now. Production therefore resumes one
                                        // whole cycle after stock returns, not at once.
                                        if (cityStore.storeData < work.GetRawMaterial())
                                        {
                                            work.nextOutputTime = GameMgr.Get<IGameTimer>().GetNow() + GameDateTime.ByMinutes(MonoSingleton<Data>.Instance.TableAgent.GetInt("SelfCityCraft",
                                                                      work.craftId.ToString(), "Time"));
                                        }
                                        else if (gameDateTime >= work.nextOutputTime)
                                        {
                                            // Experience scales with craft time in days: minutes /
                                            // 1440 × Base/JobExpMul, rounded. A 720-minute craft
                                            // with JobExpMul 10 gives round(0.5 × 10) = 5.
                                            GameMgr.Get<IPeopleUpgradeManager>().GetExp(work.personal,
                                                Mathf.RoundToInt(MonoSingleton<Data>.Instance.TableAgent.GetInt("SelfCityCraft",
                                                                     work.craftId.ToString(), "Time") / 1440f *
                                                                 MonoSingleton<Data>.Instance.TableAgent.GetFloat("Base", "JobExpMul", "Value")),
                                                false);
                                            // The next due time advances from the old due time,
                                            // not from now, so missed cycles are caught up at one
                                            // per minute tick. The timer and the experience
                                            // advance even when OutputResources then refuses the
                                            // goods because the store is over its weight limit.
                                            work.nextOutputTime += GameDateTime.ByMinutes(MonoSingleton<Data>.Instance.TableAgent.GetInt("SelfCityCraft",
                                                work.craftId.ToString(), "Time"));
                                            // Raw material is only taken inside OutputResources,
                                            // after its weight check passes.
                                            addList += OutputResources(city, int.Parse(selfcity.Key.Split('_')[0]), work);

                                        }
                                    }
                                }
                            }
                        }
                    }
                }

                foreach (var t in addList.items)
                {
                    // Only items that yield a non-empty "Objects" string produce a hint.
                    if (!string.IsNullOrEmpty(t.ToString("Objects")))
                    {
                        Singleton<MessageManager>.Instance.Get<HintType>(true).DispatchMessage(
                            HintType.CommonHint, this,
                            new HintMessage(Singleton<Localization>.Instance.Format("SelfCityManger_ProduceSomething", city.CityName, t.ToString("Objects")))
                            , true);
                    }
                }
            }
        }
        return true;
    }

    /// <summary>
    /// 12-hour event tick. Each self city may qualify for a raid and, separately, for a caravan.
    /// Qualifying events are queued as actions, and only one of them, picked at random across all
    /// cities, runs in this tick.
    /// </summary>
    private bool UpdataCityEvent(GameDateTime gameDateTime)
    {
        // Events are rolled only when the total game minutes are not a multiple of the
        // Base/UpdateShop/Value interval.
        if (gameDateTime.TotalMinutes % MonoSingleton<Data>.Instance.TableAgent.GetInt("Base", "UpdateShop", "Value") != 0)
        {

            List<Action> acts = new List<Action>();
            foreach (var selfCity in _selfcities.SelfCities)
            {
                var SC = selfCity.Value;
                var city = GetCityBySelf(SC);
                // Prosperity is the sum of the Prosperity column over the city's building
                // commands, read on this key's map.
                var Prosperity = GetCityProsperity(city.CityId,int.Parse(selfCity.Key.Split('_')[0]));
                //尝试发起一次外来袭击
                if (gameDateTime - SC.LastAttackTime>GameDateTime.ByHours( 24* MonoSingleton<Data>.Instance.TableAgent.GetInt("Base", "SelfCityAttackCD", "Value"))
                    &&Prosperity>=MonoSingleton<Data>.Instance.TableAgent.GetInt("Base", "SelfCityAttackThreshold", "Value")
                    && Random.Range(0f, 100f)<GetAttackRate(SC,int.Parse(selfCity.Key.Split('_')[0])))
                {
                    // A raid is queued only after more than 24 × SelfCityAttackCD hours since
                    // LastAttackTime, with prosperity at least the threshold and a roll in [0,100)
                    // below GetAttackRate. GetAttackRate is 0 at exactly the threshold, so such a
                    // city never passes the roll. At prosperity 50 with SelfCityAttackRateMul 0.2,
                    // the chance is 10 percent per check.
                    acts.Add(()=>
                    {
                        // LastAttackTime is only set when this action is the one picked, so cities
                        // whose event lost the draw stay eligible on the next tick.
                        SC.LastAttackTime=gameDateTime;
                        // A city with nobody in Defence slots is lost once the player confirms.
                        // Otherwise driving and time stop, and a battle window opens on confirm.
                        if (SC.GetCityPeople("Defence").Count == 0)
                        {
                            MonoSingleton<UIManager>.Instance.Open("DialogWindowUI",2, "", new DialogWindowUI.DialogWindowUIArg("Common_Inform",Singleton<Localization>.Instance.Format("SelfCityManger_CityNoDef",city.CityName), null,
                                "Common_Confirm", () =>
                                {
                                    GameMgr.Get<IBattleManager>().SelfCityLose(selfCity.Key);
                                }));
                        }
                        else
                        {
                            GameMgr.Get<IMapSystem>().StopDriveAndTime();
                            MonoSingleton<UIManager>.Instance.Open("DialogWindowUI",2, "", new DialogWindowUI.DialogWindowUIArg("Common_Inform",
                                Singleton<Localization>.Instance.Format("SelfCityManger_CityAttacked",city.CityName), null,
                                    "Common_Confirm", () =>
                                    {
                                        // Infection is prosperity × SelfCityAttackMul × a random
                                        // factor in [1 − F, 1 + F] with F = SelfCityAttackFloat,
                                        // rounded and capped at 160. Prosperity 100, multiplier 1
                                        // and F 0.2 give 80 to 120. Only a city at twice the
                                        // attack threshold or more can face a human enemy, on a 50
                                        // percent roll.
                                        MonoSingleton<UIManager>.Instance.Open("SCBattleWindow",2,"",new BattleArg()
                                        {
                                            selfCity = selfCity.Key,
                                            infection = Mathf.Min(Mathf.RoundToInt(Prosperity *
                                                                                                       MonoSingleton<Data>.Instance.TableAgent.GetFloat("Base", "SelfCityAttackMul", "Value") *
                                                                                                       Random.Range(1-MonoSingleton<Data>.Instance.TableAgent.GetFloat("Base", "SelfCityAttackFloat", "Value"),1+ MonoSingleton<Data>.Instance.TableAgent.GetFloat("Base", "SelfCityAttackFloat", "Value"))),160),
                                            isHuman = Prosperity>=MonoSingleton<Data>.Instance.TableAgent.GetInt("Base", "SelfCityAttackThreshold", "Value")*2?Random.Range(0,2)==0:false,
                                            battleType = 4,
                                            specialArg = -1,
                                        });
                                    }));
                        }
                    });
                }

                //自建城发起贸易的进度，每半天会增长事件概率
                if (gameDateTime - SC.LastTradeTime>GameDateTime.ByHours( 24* MonoSingleton<Data>.Instance.TableAgent.GetInt("Base", "SelfCityTradeCD", "Value"))
                    &&Prosperity>=MonoSingleton<Data>.Instance.TableAgent.GetInt("Base", "SelfCityTradeThreshold", "Value")
                    && Random.Range(0f, 100f)<GetTradeRate(SC,int.Parse(selfCity.Key.Split('_')[0]))
                    && SC.TradeCityDatas.Count>0)
                {
                    // A caravan is queued only after the trade cooldown, with prosperity at the
                    // trade threshold, a roll below GetTradeRate and at least one partner, and
                    // only while no CaravanShopWindow is open.
                    if (!MonoSingleton<UIManager>.Instance.OpenUICheck("CaravanShopWindow"))
                    {
                        acts.Add(()=>
                        {
                            // LastTradeTime is set even if no partner has goods and nothing is
                            // shown.
                            SC.LastTradeTime = gameDateTime;
                            List<TradeCityData> datas = new List<TradeCityData>();
                            foreach (var data in SC.TradeCityDatas)
                            {
                                // Only partners whose market currently lists goods can send the
                                // caravan.
                                if (GameMgr.Get<IMarketManager>().TryGetMarket(data.TradeCity.CityId,int.Parse(selfCity.Key.Split('_')[0]),out var market))
                                {
                                    if (market.GoodsList.Count> 0)
                                    {
                                        datas.Add(data);
                                    }
                                }
                            }
                            if (datas.Count > 0)
                            {   
                                // One stocked partner is picked at random; its shop window opens
                                // only after the player accepts the arrival dialog.
                                TradeCityData selectedTradeCity = MathUtil.GetRandom(datas);
                                MonoSingleton<UIManager>.Instance.Open("DialogWindowUI",0, "", new DialogWindowUI.DialogWindowUIArg("Common_Inform",Singleton<Localization>.Instance.Format("SelfCityManger_CaravanArrive",
                                    selectedTradeCity.TradeCity.CityName,city.CityName), null,
                                    "Key_FriendAfar", () =>
                                    {
                                        MonoSingleton<UIManager>.Instance.Open("CaravanShopWindow", 2,
                                            arg: new CaravanTradeArgs(city,
                                                selectedTradeCity.TradeCity
                                                , "",int.Parse(selfCity.Key.Split('_')[0])));
                                    }));
                            }
                        });
                    }
                }
            }

            // One queued action runs, chosen uniformly: with a raid and two caravans queued, each
            // has a one-in-three chance.
            if(acts.Count>0)
                acts[Random.Range(0,acts.Count)]();
        }
        
        return true;
    }

    /// <summary>
    /// 每次检测时遭受袭击的概率
    /// </summary>
    /// <param name="SC"></param>
    /// <returns></returns>
    public float GetAttackRate(SelfCity SC)
    {
        // This overload finds the city without a map ID; the event tick uses the two-argument one.
        // The result is a percentage compared against Random.Range(0f, 100f), so any rate of 100
        // or more always passes.
        var city = GetCityBySelf(SC);
        var Prosperity = GetCityProsperity(city.CityId);
        if (Prosperity <= MonoSingleton<Data>.Instance.TableAgent.GetInt("Base", "SelfCityAttackThreshold", "Value"))
        {
            return 0;
        }
        else
        {
            return Prosperity * MonoSingleton<Data>.Instance.TableAgent.GetFloat("Base", "SelfCityAttackRateMul", "Value");
        }
    }

    /// <summary>
    /// Prosperity at or below SelfCityAttackThreshold gives 0; above it the rate is prosperity ×
    /// SelfCityAttackRateMul.
    /// </summary>
    public float GetAttackRate(SelfCity SC,int mapID)
    {
        var city = GetCityBySelf(SC);
        var Prosperity = GetCityProsperity(city.CityId,mapID);
        if (Prosperity <= MonoSingleton<Data>.Instance.TableAgent.GetInt("Base", "SelfCityAttackThreshold", "Value"))
        {
            return 0;
        }
        else
        {
            return Prosperity * MonoSingleton<Data>.Instance.TableAgent.GetFloat("Base", "SelfCityAttackRateMul", "Value");
        }
    }

    /// <summary>
    /// 每半天贸易发起的概率
    /// </summary>
    /// <param name="SC"></param>
    /// <returns></returns>
    public float GetTradeRate(SelfCity SC)
    {
        // No threshold cut-off applies here; the trade threshold is checked separately in
        // UpdataCityEvent. Prosperity 40 with SelfCityTradeMul 0.5 gives 20 percent.
        var city = GetCityBySelf(SC);
        var Prosperity = GetCityProsperity(city.CityId);
        return Prosperity * MonoSingleton<Data>.Instance.TableAgent.GetFloat("Base", "SelfCityTradeMul", "Value");
    }

    public float GetTradeRate(SelfCity SC, int mapID)
    {
        // Map-aware version used by the event tick.
        var city = GetCityBySelf(SC);
        var Prosperity = GetCityProsperity(city.CityId,mapID);
        return Prosperity * MonoSingleton<Data>.Instance.TableAgent.GetFloat("Base", "SelfCityTradeMul", "Value");
    }

    /// <summary>
    /// 工作产出物料
    /// </summary>
    /// <param name="citydata"></param>
    /// <param name="job"></param>
    private StockInfo OutputResources(CityData citydata, int MapID, CityJob job)
    {
        // Returns the goods actually added to the store, or an empty StockInfo when the store is
        // missing or the goods would exceed the weight limit.
        if (GameMgr.Get<ICityManager>().TryGetCityModule<GoodsStore>(citydata.CityId,MapID,out var cityStore))
        {
            //通过自建城岗位情况计算产出物，是否超过重量上限，超过则不产出并提示
            var addGoods = job.GetOutput();
            // The new goods' weight is added to the current total before comparing. With 95
            // carried and a limit of 100, output of weight 5 is accepted because 100 is not over
            // the limit, while weight 6 is refused with a hint.
            if (CountTotalWeight(citydata.CityId,MapID) + addGoods.Weight() > GetWeightLimit(citydata.CityId,MapID))
            {
                Singleton<MessageManager>.Instance.Get<HintType>(true).DispatchMessage(HintType.CommonHint, this,
                    new HintMessage(Singleton<Localization>.Instance.Format("SelfCityManger_SelfCityFull",citydata.CityName)), true);
            }
            else
            {
                //增加产出的物销毁原料
                cityStore.storeData -= job.GetRawMaterial();
                // Raw material comes out before the output goes in, and both happen only on this
                // path.
                cityStore.storeData += addGoods;
                
                return addGoods;
            }
        }
        return new StockInfo();
    }

    #endregion

    #region 处理自建城数据

    /// <summary>
    /// 如果更新过后该城ID不在其中，则会新增一个自建城数据/使用于一开始刷新和全局定时刷新
    /// </summary>
    /// <param name="t">那个城市</param>
    public void UpdateCityData(CityData t,int mapID)
    {
        // Only cities whose AppearanceName contains "Self" get a record; any other city passes
        // through unchanged.
        if (t.AppearanceName.Contains("Self"))
        {
            //添加新的城市
            if (_selfcities.SelfCities == null)
            {
                _selfcities.SelfCities = new Dictionary<string, SelfCity>();
            }
            // A missing record is created empty, so this is also how new self cities enter the
            // dictionary.
            if (!_selfcities.SelfCities.ContainsKey(mapID + "_" + t.CityId))
            {
                _selfcities.SelfCities.Add(mapID + "_" + t.CityId, new SelfCity());    
            }
            if (_selfcities.SelfCities[mapID + "_" + t.CityId].CityJobs == null)
            {
                _selfcities.SelfCities[mapID + "_" + t.CityId].CityJobs = new Dictionary<string, List<CityJob>>();    
            }

            var city = _selfcities.SelfCities[mapID + "_" + t.CityId];
            
            //更新原有岗位内容
            List<string> BackUpCommand = new List<string>();
            // Rebuilds BaseCommand from the SelfCity table keys, each "Type_Level". Commands that
            // exactly match a key are kept. For each type the city lacks, the first key of that
            // type in table order is added, and commands matching no key are dropped. For example,
            // ["Farm_2"] with keys Farm_1, Farm_2, Warehouse_1 and Warehouse_2 becomes ["Farm_2",
            // "Warehouse_1"].
            var keys = MonoSingleton<Data>.Instance.TableAgent.CollectKey1("SelfCity");
            foreach (var key in keys)
            {
                bool addNewCommand = true;
                foreach (var command in t.BaseCommand)
                {
                    if (command.Split('_')[0] == key.Split('_')[0])
                    {
                        addNewCommand = false;
                    }

                    if (command == key)
                    {
                        BackUpCommand.Add(command);
                    }

                }

                if (addNewCommand)
                {
                    bool CheckHasCommmand = true;
                    // Scanning the list built so far stops a second level of the same missing type
                    // being added, such as Warehouse_2 after Warehouse_1.
                    foreach (var command in BackUpCommand)
                    {
                        if (command.Split('_')[0] == key.Split('_')[0])
                        {
                            CheckHasCommmand = false;
                        }
                    }

                    if (CheckHasCommmand)
                    {
                        BackUpCommand.Add(key);
                    }
                }
            }

            // The city's commands are replaced by the rebuilt list, in table key order.
            t.BaseCommand = BackUpCommand;
            
            // Every command gets a job list; lists under commands no longer present stay in
            // CityJobs.
            foreach (var command in t.BaseCommand)
            {
                if (!city.CityJobs.ContainsKey(command))
                {
                    city.CityJobs[command] = new List<CityJob>();
                }
            }
        }
    }
    

    /// <summary>
    /// 获取某一个自建城数据，如果没有会自动新建一个/主要用于更新镇长，也可用于银行数量变化。但是只有自建城市会返回
    /// </summary>
    /// <param name="cityID">自建城市化ID</param>
    public SelfCity GetCityData(int cityID,int MapID)
    { 
        // The record is refreshed before it is read, so a self city without one gets one here. A
        // city that is not a self city gets no record, and null is returned.
        GameMgr.Get<ICityManager>().FindCity(cityID, MapID, out var cityData);
        UpdateCityData(cityData,MapID);
        var cityStr = MapID + "_" + cityID;
        if (!_selfcities.SelfCities.ContainsKey(cityStr))
        {
            return null;
        }
        return _selfcities.SelfCities[cityStr];
    }

    /// <summary>
    /// 通过自建城数据获取所属的城市（如果你懒得存所在的城ID，用这个，减少改动）
    /// </summary>
    /// <param name="selfCity">自建城数据类</param>
    /// <param name="cityID">对应的城市ID</param>
    /// <returns></returns>
    public CityData GetCityBySelf(SelfCity selfCity)
    {
        return GetCityBySelf(selfCity, out var cityID);
    }

    /// <summary>
    /// Finds the key by reference equality over the records of the registered ISelfCityManager,
    /// then resolves the city from the key's map and city parts. An unknown record gives null and
    /// an empty key; the search is linear in the number of self cities.
    /// </summary>
    public CityData GetCityBySelf(SelfCity selfCity, out string cityID)
    {
        foreach (var key in GameMgr.Get<ISelfCityManager>().GetAllSelfcity().SelfCities.Keys)
        {
            if (GameMgr.Get<ISelfCityManager>().GetAllSelfcity().SelfCities[key] == selfCity)
            {
                cityID = key;
                GameMgr.Get<ICityManager>().FindCity(int.Parse(key.Split('_')[1]),int.Parse(key.Split('_')[0]),out var citydata);
                return citydata;
            }
        }
        cityID = "";
        return null;
    }

    #endregion

    #region 城市物资系统（金钱/食物什么的）

    //为方便贸易直接获取资源
    public void ChangeCityResource(CityData cityData, int Cost,int Type)
    {
        // Always uses the current map. A positive Cost removes that many units of item Type from
        // the store; a negative Cost adds them.
        if (GameMgr.Get<ICityManager>().TryGetCityModule<GoodsStore>(cityData.CityId,MonoSingleton<Data>.Instance.CurrentMap,out var cityStore))
        {
            cityStore.storeData.Add(Type,-Cost);
        }
    }
    #endregion 

    #region 功能性方法

    /// <summary>
    /// Upgrades the command equal to BuildingName, such as "Farm_2" to "Farm_3". Its checks run in
    /// order: prosperity at least the level's UpgradeProsperityNeed, then UpGradeNeed not 0 (0 is
    /// treated as the top level), then enough item 1009 across the city store and inventory. It
    /// then pays, steps time by 300 minutes, adds the level's job slots and renames the key.
    /// </summary>
    public void UpgradeBuilding(int cityID,int mapID,string BuildingName)
    {
        // FindCity takes no map ID here, while the store lookups use CurrentMap and the prosperity
        // check uses mapID.
        if (GameMgr.Get<ICityManager>().FindCity(cityID, out var city))
        {
            for (var i = 0; i < city.BaseCommand.Count; i++)
            {
                if (city.BaseCommand[i] == BuildingName)
                {
                    //如果繁荣度数值过低，不允许升级
                    if (MonoSingleton<Data>.Instance.TableAgent.GetInt("SelfCity", city.BaseCommand[i],"UpgradeProsperityNeed")>GetCityProsperity(cityID,mapID))
                    {
                        MonoSingleton<UIManager>.Instance.Open("DialogWindowUI",0, "", new DialogWindowUI.DialogWindowUIArg("Common_Inform","SelfCityManger_LackPros", null,
                                "Confirm_WoZhiDaoLe", () => { }));
                        return;
                    }
                    var needCost = 0;
                    needCost = MonoSingleton<Data>.Instance.TableAgent.GetInt("SelfCity", city.BaseCommand[i], "UpGradeNeed");
                    GameMgr.Get<ICityManager>().TryGetCityModule<GoodsStore>(cityID, MonoSingleton<Data>.Instance.CurrentMap,
                        out var citystore);
                    var itemHave = GameMgr.Get<IItemManager>().GetGoodsCout(1009);
                    var cityHave=citystore.storeData.GetItemCount(1009);
                    if (needCost == 0)
                    {
                        MonoSingleton<UIManager>.Instance.Open("DialogWindowUI",0, "", new DialogWindowUI.DialogWindowUIArg("Common_Inform","SelfCityManger_BuildingMax", null,
                            "Confirm_WoZhiDaoLe", () => { }));
                        return;
                    }
                    else if (needCost> itemHave+cityHave)
                    {
                        MonoSingleton<UIManager>.Instance.Open("DialogWindowUI",0, "", new DialogWindowUI.DialogWindowUIArg("Common_Inform","SelfCityManger_LackMeterial", null,
                                "Confirm_WoZhiDaoLe", () => { }));
                        return;

                    }
                    // The confirmation names the current level and the table entry Type_(Level+1).
                    MonoSingleton<UIManager>.Instance.Open("DialogWindowUI",0, "", new DialogWindowUI.DialogWindowUIArg("Common_Inform",Singleton<Localization>.Instance.Format("SelfCityManger_UpgradeBuilding",MonoSingleton<Data>.Instance.TableAgent.GetString("SelfCity", city.BaseCommand[i],"Name"),MonoSingleton<Data>.Instance.TableAgent.GetString("SelfCity", city.BaseCommand[i].Split('_')[0]+"_"+(int.Parse(city.BaseCommand[i].Split('_')[1])+1),"Name")), null,
                            "Confirm_WoZhiDaoLe", () => { }));
                    // Payment comes from the city store first and from inventory for the rest. A
                    // need of 50 with 20 stored empties the store and takes 30 from inventory; a
                    // need of 15 with 20 stored leaves 5 in the store.
                    if (needCost > cityHave)
                    {
                        citystore.storeData.Add(1009, -cityHave);
                        GameMgr.Get<IItemManager>().AddGoods(1009, -(needCost - cityHave));
                    }
                    else
                    {
                        citystore.storeData.Add(1009, -needCost);
                    }
                    GameMgr.Get<IGameTimer>().StepMinute(300, GameTimerFuncTag.OnlyNoDrive);
                    
                    var selfcity = GetCityData(cityID, MonoSingleton<Data>.Instance.CurrentMap);
                    var jobs = selfcity.CityJobs[city.BaseCommand[i]];
                    // Each Jobs entry is "Job" for one slot or "Job_N" for N slots, so "Guard_3"
                    // adds three; empty entries and other forms are skipped. Slots come from the
                    // pre-upgrade level's row and are appended to the existing list, so occupied
                    // slots survive the upgrade.
                    foreach (var j in MonoSingleton<Data>.Instance.TableAgent.GetStrings("SelfCity", city.BaseCommand[i],
                        "Jobs"))
                    {
                        if (!string.IsNullOrEmpty(j))
                        {
                            var cja = j.Split('_');
                            if (cja.Length == 1)
                            {
                                jobs.Add(new CityJob(cja[0]));
                            }
                            else if(cja.Length == 2)
                            {
                                for (int n = 0; n < int.Parse(cja[1]); n++)
                                {
                                    jobs.Add(new CityJob(cja[0]));
                                }
                            }
                        }
                    }
                    //应用新岗位
                    selfcity.CityJobs.Remove(city.BaseCommand[i]);
                    // The list moves from "Type_L" to "Type_(L+1)": it is removed under the old
                    // key, the command is renamed, and the list is stored under the new key.
                    // Because the renamed command no longer equals BuildingName, the loop cannot
                    // upgrade it twice.
                    city.BaseCommand[i] = city.BaseCommand[i].Split(new char[] { '_' })[0] + "_" +
                                         (int.Parse(city.BaseCommand[i].Split(new char[] { '_' })[1]) + 1);
                    selfcity.CityJobs[city.BaseCommand[i]] = jobs;
                    // A Warehouse upgrade also sets the store's StoreLvl to the new level.
                    if (city.BaseCommand[i].Split('_')[0] == "Warehouse")
                    {
                        citystore.StoreLvl= int.Parse(city.BaseCommand[i].Split('_')[1]);
                    }
                    AudioControl.Instance.PlaySound("Build", 1);
                }
            }
            // Runs for any found city, even when no command matched BuildingName.
            UpdateCityData(city,MonoSingleton<Data>.Instance.CurrentMap);
        }
    }

    /// <summary>
    /// Returns the level part of the first command whose type equals BuildingName ("Farm_3" gives 3
    /// for "Farm"), or 0 when the city or the building is absent.
    /// </summary>
    public int GetBuildingLevel(int cityID,string BuildingName)
    {
        if (GameMgr.Get<ICityManager>().FindCity(cityID, out var city))
        {
            for (var i = 0; i < city.BaseCommand.Count; i++)
            {
                if (city.BaseCommand[i].Split('_')[0] == BuildingName)
                {
                    return int.Parse(city.BaseCommand[i].Split('_')[1]);
                }
            }
        }
        return 0;
    }
    
    /// <summary>
    /// 计算繁荣度
    /// </summary>
    /// <param name="cityID"></param>
    /// <returns></returns>
    public int GetCityProsperity(int cityID)
    {
        // Sums the Prosperity column over each building command; if Farm_2 is worth 5 and
        // Warehouse_1 is worth 3, the total is 8. An unknown city gives 0. This overload finds the
        // city without a map ID.
        var ProsperityCout = 0;
        if (GameMgr.Get<ICityManager>().FindCity(cityID, out var city))
        {
            //计算自建城繁荣度
            foreach (var command in city.BaseCommand)
            {
                ProsperityCout += MonoSingleton<Data>.Instance.TableAgent.GetInt("SelfCity", command,"Prosperity");
            }
        }

        return ProsperityCout;
    }

    /// <summary>
    /// Map-aware version used by the timers and the rate methods.
    /// </summary>
    public int GetCityProsperity(int cityID, int mapID)
    {
        var ProsperityCout = 0;
        if (GameMgr.Get<ICityManager>().FindCity(cityID, mapID, out var city))
        {
            //计算自建城繁荣度
            foreach (var command in city.BaseCommand)
            {
                ProsperityCout += MonoSingleton<Data>.Instance.TableAgent.GetInt("SelfCity", command,"Prosperity");
            }
        }

        return ProsperityCout;
    }

    //计算城内最大可容纳的人数
    public int GetCityMaxPeople(int cityID, int mapID)
    {
        // Capacity is the sum of the People column over the city's commands; the FindCity result
        // is not checked before use.
        GameMgr.Get<ICityManager>().FindCity(cityID, mapID, out var city);
        var PeoleCout = 0;
        foreach (var command in city.BaseCommand)
        {
            PeoleCout += MonoSingleton<Data>.Instance.TableAgent.GetInt("SelfCity", command,"People");
        }
        return PeoleCout;
    }

    /// <summary>
    /// Counts filled slots across all job lists. The "mapID_cityID" record must exist, or the
    /// dictionary lookup throws.
    /// </summary>
    public int GetCityPeopleCurrentCount(int cityID, int mapID)
    {
        var count = 0;
        foreach (var job in _selfcities.SelfCities[mapID + "_" + cityID].CityJobs)
        {
            foreach (var j in job.Value)
            {
                if (j.personal != null)
                {
                    count++;
                }
            }
        }
        return count;
    }
    
    //计算城内物资情况
    public string CargoSituation(int cityID)
    {
        // Formats "carried/limit" for the current map, for example "80/120".
        return CountTotalWeight(cityID,MonoSingleton<Data>.Instance.CurrentMap)+"/"+GetWeightLimit(cityID,MonoSingleton<Data>.Instance.CurrentMap);
    }
    
    private int CountTotalWeight(int cityID, int mapID)
    {
        return GameMgr.Get<ICityManager>().CountTotalWeight(cityID, mapID);
    }

    private int GetWeightLimit(int cityID,int mapID)
    {
        return GameMgr.Get<ICityManager>().GetWeightLimit(cityID,mapID);
    }
    
    //移交物资，负数时执行检测
    public void ExchangeItems(int cityid, int ItemID, int Count, out bool IsFull, string type = "Objects",object args=null)
    {
        // Moves Count units of ItemID from the city store to the player; a negative Count moves
        // them from the player into the city. The check is total − Count × unit weight against the
        // limit. Moving 5 units of weight 4 into a city carrying 90 of 100 gives 110, which sets
        // IsFull and refuses the move.
        IsFull = false;
        GameMgr.Get<ICityManager>().FindCity(cityid, out var city);
        // For an Equip, the weight row is ItemID − Level × 100, so item 2305 at level 3 reads row
        // 2005.
        if (CountTotalWeight(cityid,MonoSingleton<Data>.Instance.CurrentMap) -
            Count * MonoSingleton<Data>.Instance.TableAgent.GetInt(type, ((args is Equip)?ItemID - (args as Equip).Level*100:ItemID).ToString(),"Weight") >
            GetWeightLimit(cityid,MonoSingleton<Data>.Instance.CurrentMap))
        {
            IsFull = true;
            // With a positive Count, IsFull is only reported and the transfer still goes ahead.
            if (Count < 0)
            {
                MonoSingleton<UIManager>.Instance.Open("DialogWindowUI",0, "", new DialogWindowUI.DialogWindowUIArg("Common_Inform",Singleton<Localization>.Instance.Format("SelfCityManger_SelfCityFull",city.CityName), null,
                            "Confirm_WoZhiDaoLe", () => { }));
                return;
            }
        }
        if (GameMgr.Get<ICityManager>().TryGetCityModule<GoodsStore>(cityid,out var cityStore))
        {
            // The store changes by −Count and the player by +Count, so the two sides balance;
            // equipment and food are built from args with the new count.
            cityStore.storeData.Add(ItemID, -Count, type, args);
        }

        if (args is Equip)
        {
            Equip temp = new Equip(args as Equip,Count);
            GameMgr.Get<IItemManager>().AddEquip(temp, Count);
        }
        else if (args is Food)
        {
            Food temp = new Food(args as Food,Count);
            GameMgr.Get<IItemManager>().AddFood(temp, Count);
        }
        else
        {
            GameMgr.Get<IItemManager>().AddGoods(ItemID, Count);
        }
        // FindCity and the store lookup here take no map ID, while the weight functions use
        // CurrentMap.
        UpdateCityData(city,MonoSingleton<Data>.Instance.CurrentMap);
    }

    //求下一次刷新商店数据的时间
    public string NextOutputTime()
    {
        GameDateTime timeOut = new GameDateTime();
        // Difference between the stored due time and now, formatted as a duration.
        timeOut = _selfcities.NextOutputTime - GameMgr.Get<IGameTimer>().GetNow();
        return timeOut.ToDurationString();
    }

    #endregion

    #region 人员安置

    //将人物安置到某个岗位

    public void ChangePeople(int cityID, CityJob job, Personal p)
    {
        if(p==null)
            return;
        // The player's own character can never be posted to a city.
        if (p.IsYou)
        {
            MonoSingleton<UIManager>.Instance.Open("DialogWindowUI",0, "", new DialogWindowUI.DialogWindowUIArg("Common_Inform","SelfCityManger_CanotLeave", null,
                "Common_Confirm", () => { }));
            return;
        }
        
        var flag = false;
        // The slot must be one of the current map city's slots, matched by reference; otherwise an
        // error is logged and nothing changes.
        foreach (var pair in _selfcities.SelfCities[MonoSingleton<Data>.Instance.CurrentMap + "_" + cityID].CityJobs)
        {
            foreach (var t in pair.Value)
            {
                if (job == t)
                {
                    flag = true;
                }
            }
        }

        if (flag)
        {
            //如果岗位上有人，将其返回队伍，但是这步不检查操作合理性

            if (job.personal != null)
            {
                // Swapping into an occupied slot sends the previous holder back to the crew. It
                // skips the crew-size and capacity checks and keeps the slot's nextOutputTime.
                GameMgr.Get<IPeopleManager>().Getpeople().NowPeople.Add(job.personal);
                job.personal = p;
            }
            else
            {
                //如果没人，查找队伍人数是否为1，且安置后无人驾驶的情况
                if (MonoSingleton<Data>.Instance.Get<PeopleData>().NowPeople.Count <= 1)
                {
                    MonoSingleton<UIManager>.Instance.Open("DialogWindowUI",0, "", new DialogWindowUI.DialogWindowUIArg("Common_Inform","SelfCityManger_OnlyCrew", null,
                        "Common_Confirm", () => { }));
                    return;
                }
                
                //查找该城人数空位
                if (GetCityPeopleCurrentCount(cityID, MonoSingleton<Data>.Instance.CurrentMap) >=GetCityMaxPeople(cityID, MonoSingleton<Data>.Instance.CurrentMap))
                {
                    MonoSingleton<UIManager>.Instance.Open("DialogWindowUI",0, "", new DialogWindowUI.DialogWindowUIArg("Common_Inform","SelfCityManger_NeedPeople", null,
                        "Common_Confirm", () => { }));
                    return;
                }
                // Filling an empty slot starts its craft timer from now, so a 600-minute craft is
                // first due 600 minutes later.
                job.personal = p;
                job.nextOutputTime = GameMgr.Get<IGameTimer>().GetNow() + GameDateTime.ByMinutes(MonoSingleton<Data>.Instance.TableAgent.GetInt("SelfCityCraft",
                job.craftId.ToString(), "Time"));
            }

            // The person leaves the crew list on every successful path; if they were not in it, an
            // error is logged but the slot stays assigned.
            if (GameMgr.Get<IPeopleManager>().Getpeople().NowPeople.Contains(p))
            {
                GameMgr.Get<IPeopleManager>().Getpeople().NowPeople.Remove(p);
            }
            else
            {
                UnityEngine.Debug.LogError("没有" + p.Name);
            }
        }
        else
        {
            UnityEngine.Debug.LogError(cityID + "没有" + job.jobName);
        }
    }

    public void FirePeople(int cityID,int mapId, CityJob job,bool toCar = true)
    {
        // Returning someone to the crew is refused when the crew already holds MaxPeople +
        // PeoplePlus members; releasing with toCar false skips this limit.
        if (MonoSingleton<Data>.Instance.Get<PeopleData>().NowPeople.Count >= MonoSingleton<Data>.Instance.Get<AutoData>()._autoMain.MaxPeople+MonoSingleton<Data>.Instance.Get<AutoData>()._autoMain.PeoplePlus
            &&toCar)
        {
            MonoSingleton<UIManager>.Instance.Open("DialogWindowUI",0, "", new DialogWindowUI.DialogWindowUIArg("Common_Inform","SelfCityManger_CrewFull", null,
                "Common_Confirm", () => { }));
            return;
        }
        
        var flag = false;
        // The slot must belong to this city, matched by reference, and must be occupied.
        foreach (var pair in _selfcities.SelfCities[mapId+"_"+cityID].CityJobs)
        {
            foreach (var t in pair.Value)
            {
                if (job == t && job.personal!=null)
                {
                    flag = true;
                }
            }
        }

        if (flag)
        {
            if (toCar)
            {
                GameMgr.Get<IPeopleManager>().Getpeople().NowPeople.Add(job.personal);
            }
            else
            {
                job.personal.PeopleState = 0;
                GameMgr.Get<IPeopleManager>().Getpeople().AllPeople.Add(job.personal);
            }
            job.personal = null;
            // A freed craft slot restarts its timer from now.
            if(job.craftId!=-1)
                job.nextOutputTime = GameMgr.Get<IGameTimer>().GetNow() + GameDateTime.ByMinutes(MonoSingleton<Data>.Instance.TableAgent.GetInt("SelfCityCraft",
                job.craftId.ToString(), "Time"));
        }
        else
        {
            UnityEngine.Debug.LogError(cityID + "没有" + job.jobName+"或岗位压根没有人");
            
        }
    }

    #endregion
    #region 商贸

    /// <summary>
    /// 根据给定数量的城市，调整其贸易城市的数组，生成出来的顺序必然是距离由低到高
    /// </summary>
    /// <param name="cityData"></param>
    /// <param name="selfCity"></param>
    public void GenerateTradeCities(CityData cityData,SelfCity selfCity, int mapID)
    {
        // The partner list is built only while it is empty; later calls only refresh owner data.
        if (selfCity.TradeCityDatas.Count == 0)
        {

            List<KeyValuePair<int, float>> Task = new List<KeyValuePair<int, float>>();
            
            // Distances are measured from the trigger whose city matches, with the last match
            // winning; if none matches, a new MapTrigger's Id is used.
            MapTrigger selfcity = new MapTrigger();
            foreach (var trigger in GameMgr.Get<IMapSystem>().AllMapDatas()[mapID].TriggerList)
            {
                var city = trigger.TriggerController as TriggerCity;
                if(city!=null && city.City.CityId == cityData.CityId)
                {
                    selfcity = trigger;
                }
            }
            // Candidate partners are all cities on the same map whose appearance name contains
            // "Safe".
            foreach (var trigger in GameMgr.Get<IMapSystem>().AllMapDatas()[mapID].TriggerList)
            {
                var city = trigger.TriggerController as TriggerCity;
                if (city != null && city.City.AppearanceName.Contains("Safe"))
                {
                    var output = new KeyValuePair<int, float>(city.CityId,
                        GameMgr.Get<IMapSystem>().GetDisance(selfcity.Id, trigger.Id));
                    Task.Add(output);
                }
            }
            // Sorted by distance ascending and capped at 7, so the nearest seven are kept. Because
            // List.Sort is not stable, equal distances keep no fixed order.
            Task.Sort((p1, p2) => p1.Value.CompareTo(p2.Value));
            
            for (var i = 0; i < Task.Count; i++)
            {
                if (selfCity.TradeCityDatas.Count >= 7)
                {
                    break;
                }

                var cityData2 = new TradeCityData();
                GameMgr.Get<ICityManager>().FindCity(Task[i].Key,mapID, out var tradeCity);
                cityData2.TradeCity = tradeCity;
                // Each lacking good is wanted at its Shop TradeBaseValue quantity; a partner
                // without a LackGoods module wants nothing.
                if (GameMgr.Get<ICityManager>().TryGetCityModule<LackGoods>(tradeCity.CityId,mapID,out var goods))
                {
                    foreach (var go in goods.LackGoodsType)
                    {
                        cityData2.NeedGoods.Add(go,
                            MonoSingleton<Data>.Instance.TableAgent.GetInt("Shop", go.ToString(), "TradeBaseValue"));
                    }
                }

                cityData2.Distance = Task[i].Value;
                cityData2.Signed = false;
                selfCity.TradeCityDatas.Add(cityData2);
            }
        }
        // Owner faction, name and attitude are re-read on every call, so signing checks use
        // current relations.
        foreach (var tempCity in selfCity.TradeCityDatas)
        {
            var group = GameMgr.Get<IFractionManager>().GetCurrentCityController(tempCity.TradeCity.CityId, mapID);
            tempCity.CityOwnerID = group;
            tempCity.CityOwner = GameMgr.Get<IFractionManager>().GetFractionName(group);
            tempCity.CityOwnerFriendShip = GameMgr.Get<IFractionManager>().GetFractionAttitude(group);
        }
    }

    /// <summary>
    /// 申请与某个贸易城市签订交易
    /// </summary>
    public bool SignCity(CityData selfCityData,CityData TradeCityData,int MapID,bool IsCheck,bool Hint = true)
    {
        var cityData = GetCityData(selfCityData.CityId, MapID);
        foreach (var city in cityData.TradeCityDatas)
        {
            if (city.TradeCity.CityId == TradeCityData.CityId)
            {
                var friendship = city.CityOwnerFriendShip;
                // An unowned partner ("-1") counts as friendship 999, which passes any distance
                // below 39,960.
                if(city.CityOwnerID=="-1")
                {
                    friendship =999;//如果没有挂靠，默认好感度高
                }
                if (CheckCanSign(friendship,city.Distance,MapID,selfCityData,city, out var Reason))
                {
                    if (Hint)
                    {
                        MonoSingleton<UIManager>.Instance.Open("DialogWindowUI",0, "", new DialogWindowUI.DialogWindowUIArg("Common_Inform",Singleton<Localization>.Instance.Format("SelfCityManger_Sign",TradeCityData.CityName), null,
                            "Common_Confirm", () => { }));
                    }

                    city.Signed = true;
                    return true;
                }
                
                
                
                // A refusal always opens a dialog, even when Hint is false, and unsigns the deal;
                // IsCheck picks the renewal wording.
                MonoSingleton<UIManager>.Instance.Open("DialogWindowUI",0, "", new DialogWindowUI.DialogWindowUIArg("Common_Inform",IsCheck? Singleton<Localization>.Instance.Format("SelfCityManger_CanotRenew",Reason,selfCityData.CityName,TradeCityData.CityName):Singleton<Localization>.Instance.Format("SelfCityManger_CanotSign",Reason,selfCityData.CityName,TradeCityData.CityName), null,
                    "Common_Confirm", "Common_Cancel", () => { }));
                
                city.Signed = false;
                return false;
            }
        }

        // Also false when the trade city is not among this city's partners.
        return false;
    }
    
    //检测贸易情况
    private bool CheckCanSign(int Friendly,float Distance,int mapID,CityData cityData,TradeCityData tradeCityData,out string Reason)
    {
        // This default reason is kept when nothing the city's jobs produce is wanted by the
        // partner.
        Reason = "SelfCityManger_NoNeedResource";
        //如果商品没东西，不允许签订 还要算上距离
        if (GameMgr.Get<ICityManager>().TryGetCityModule<GoodsStore>(cityData.CityId,mapID,out var goods))
        {
            foreach (var key in tradeCityData.NeedGoods.Keys)
            {
                // The first wanted good that any job in the city outputs decides the result; stock
                // on hand is not checked here.
                foreach (var pair in GetCityData(cityData.CityId,mapID).CityJobs)
                {
                    foreach (var job in pair.Value)
                    {
                        if (job.GetOutput().HasItem(MonoSingleton<Data>.Instance.TableAgent.GetInt("Shop", key.ToString(), "Object_ID")))
                        {
                            //可以倒推最低友好度
                            Reason= Singleton<Localization>.Instance.Format("SelfCityManger_FavorNeed",(Distance / 40f).ToString("0"));
                            // Signing needs friendship × 40 above the distance. At distance 400,
                            // friendship 10 fails because 400 is not above 400, while 11 passes.
                            // The reason shows distance / 40 as the favor needed.
                            return Friendly * 40 > Distance;
                        }
                    }
                }
            }
        }

        return false;
    }
    
    /// <summary>
    /// 查询该城市与其他的城市交易情况，每次经过该城市触发/到达时间（一天）触发，每次必定会刷新城市投机循环（如果城市数量达到上限下次出现就不更新，效果就是优先次数不会超前刷新）
    /// </summary>
    /// <param name="cityData"></param>
    private void OutputCurrentCityTrade(CityData cityData,int MapID,out string TextMain)
    {
        // Trade for one self city. Each signed partner is re-checked, wanted goods are sold from
        // stock, and the takings become store credit or money, politic points and favor. The
        // partner list is refreshed at the end, and TextMain collects the report.
        var selfCity = GetCityData(cityData.CityId, MapID);
        TextMain = "";

        if (selfCity == null)
        {
            return;
        }
        foreach (var city in selfCity.TradeCityDatas)
        {
            if (city.Signed)
            {
                // Re-checking with IsCheck and no hint unsigns a partner that no longer qualifies,
                // and only the refusal dialog appears.
                if (SignCity(cityData,city.TradeCity, MapID, true,false))
                {
                    var output = 0; //交易出去药物数量
                    if (GameMgr.Get<ICityManager>().TryGetCityModule<GoodsStore>(cityData.CityId, MapID, out var cityStore))
                    {
                        foreach (var key in city.NeedGoods.Keys)
                        {
                            int itemCount = cityStore.storeData.GetItemCount(
                                MonoSingleton<Data>.Instance.TableAgent.GetInt("Shop", key.ToString(), "Object_ID"));
                            // Only goods the store actually holds are sold.
                            if (itemCount != 0)//需要出去的药物的数量
                            {
                                // The quantity is the wanted amount ±20 percent, never changed by
                                // zero. Wanted 3 allows up to ±0.6; a change of 0.4 rounds to 0,
                                // so it becomes +1, giving 4 units. The result is floored at 0 and
                                // capped at stock.
                                var addCount = Random.Range(-0.2f, 0.2f) * city.NeedGoods[key];
                                if (Mathf.RoundToInt(addCount) == 0)
                                {
                                    if (addCount >= 0)
                                        addCount = 1;
                                    else
                                        addCount = -1;
                                }
                                
                                var finalCount =
                                    city.NeedGoods[key] +
                                    Mathf.RoundToInt(addCount);
                                finalCount = Mathf.RoundToInt(Mathf.Clamp((float) finalCount, 0, float.MaxValue));
                                if (finalCount > itemCount)
                                {
                                    finalCount = itemCount;//计算最终数量
                                }

                                cityStore.storeData.Add(
                                    MonoSingleton<Data>.Instance.TableAgent.GetInt("Shop", key.ToString(),
                                        "Object_ID"), -finalCount);
                                // Takings add quantity × GetTradePrice at this partner's distance.
                                output += finalCount * GetTradePrice(key.ToString(),city.Distance);
                            }
                        }
                    }

                    //获得物质
                    var politic = 0;
                    if (output > 0)
                    {
                        // A store at or over its weight limit switches the city to money, and
                        // TradeByMoney stays set on later ticks.
                        if (CountTotalWeight(cityData.CityId, MapID) >= GetWeightLimit(cityData.CityId, MapID))
                        {
                            MonoSingleton<UIManager>.Instance.Open("DialogWindowUI",0, "", new DialogWindowUI.DialogWindowUIArg("Common_Inform",Singleton<Localization>.Instance.Format("SelfCityManger_ToCredit",cityData.CityName), null,
                                "Common_Confirm", "Common_Cancel", () => { }));
                            selfCity.TradeByMoney = true;
                        }

                        if (selfCity.TradeByMoney)//将交易赚到的物品转换为货币
                        {
                            // Money is takings / (BaseMoney × (1 + max(fundtrans, 0))), truncated,
                            // with fundtrans = FundRate − prosperity × ProsperityDownFund. Takings
                            // 300 with BaseMoney 10 and fundtrans 0.5 give 20.
                            var fundtrans = MonoSingleton<Data>.Instance.TableAgent.GetFloat("Base","FundRate","Value") -
                                            GameMgr.Get<ISelfCityManager>().GetCityProsperity(cityData.CityId,MapID)*MonoSingleton<Data>.Instance.TableAgent.GetFloat("Base","ProsperityDownFund","Value");
                            var moneyChange = (int)(output /(MonoSingleton<Data>.Instance.TableAgent.GetFloat("Base","BaseMoney","Value") *(1+(fundtrans>0?fundtrans:0))));
                            MonoSingleton<Data>.Instance.Get<ItemData>().Money += moneyChange;
                            TextMain += Singleton<Localization>.Instance.Format("SelfCityManger_TradePoint",cityData.CityName,city.TradeCity.CityName,moneyChange.ToString());
                        }
                        else
                        {
                            // Otherwise the takings go into the store as item 1006.
                            cityStore.storeData.Add(1006, output);
                            TextMain += Singleton<Localization>.Instance.Format("SelfCityManger_Gear",cityData.CityName,city.TradeCity.CityName,output.ToString());
                        }
                        // Politic points are takings / 100 rounded, with a minimum of 1: takings
                        // of 40 give 1 and 260 give 3.
                        var politicValue = Mathf.RoundToInt(output / 100f); //100金钱额度
                        politicValue = politicValue > 1 ? politicValue: 1;
                        GameMgr.Get<ITeamManager>().GetPoliticPoint().CurrentPoliticPoint += politicValue;
                        politic += politicValue;
                        // Favor with an owning faction rises by 1 per trade while its attitude is
                        // below 75; CityOwnerID must parse as an integer.
                        if (int.Parse(city.CityOwnerID) >= 0 &&
                            GameMgr.Get<IFractionManager>().GetFractionAttitude(city.CityOwnerID) <
                            75)
                        {
                            TextMain += Singleton<Localization>.Instance.Format("SelfCityManger_AddFavor",GameMgr.Get<IFractionManager>().GetFractionName(city.CityOwnerID),1.ToString());
                            GameMgr.Get<IFractionManager>().ChangeFractionFriendly(city.CityOwnerID,1);
                        }
                    }
                    else
                    {
                        // A signed deal that sold nothing is cancelled, and an owning faction
                        // loses 1 favor.
                        MonoSingleton<UIManager>.Instance.Open("DialogWindowUI",0, "", new DialogWindowUI.DialogWindowUIArg("Common_Inform",Singleton<Localization>.Instance.Format("SelfCityManger_CancelTrade",city.TradeCity.CityName,cityData.CityName), null,
                            "Common_Confirm", "Common_Cancel", () => { }));
                        city.Signed = false;
                        if (int.Parse(city.CityOwnerID) >= 0)
                        {
                            GameMgr.Get<IFractionManager>().ChangeFractionFriendly(city.CityOwnerID, -1, true);
                        }
                    }

                    // politic only grows from 0, so the gained-points line is appended, reading 0
                    // when nothing sold.
                    TextMain += politic >= 0
                        ? Singleton<Localization>.Instance.Format("SelfCityManger_ObtainPolitic",(politic >= 0 ? politic : -politic).ToString()) : Singleton<Localization>.Instance.Format("SelfCityManger_LosePolitic",(politic >= 0 ? politic : -politic).ToString());
                }
            }
        }
        
        // Runs even without signed partners, so owner data stays current.
        GenerateTradeCities(cityData,selfCity, MapID);
    }

    //用距离掌握每个物质的价格，
    public int GetTradePrice(string ID,float Distance)
    {
        int MaxPrice = MonoSingleton<Data>.Instance.TableAgent.GetInt("Shop", (ID).ToString(), "MaxPrice");
        int BasePrice = MonoSingleton<Data>.Instance.TableAgent.GetInt("Shop", (ID).ToString(), "Price");
        // Price rises linearly from Price at distance 200 to MaxPrice at 2000 and stays flat
        // outside that range. With Price 10 and MaxPrice 30, distance 1100 gives 10 + 20 × 900 /
        // 1800 = 20.
        if(Distance < 200)
            return BasePrice;
        else if (Distance > 2000)
            return MaxPrice;
        else
        {
            return (int)(BasePrice+(MaxPrice-BasePrice)*((Distance-200)/1800));
        }
    }

    #endregion 
    
    #region 改变岗位

    public void ChangeJobCraft(CityJob job,int id,Action callback)
    {
        // Picking the current craft only runs the callback.
        if (job.craftId == id)
        {
            callback?.Invoke();
            return;
        }

        // With someone working, the change waits for the player's confirm and then restarts the
        // cycle timer; declining keeps the old craft and skips the callback.
        if (job.personal != null)
        {
            MonoSingleton<UIManager>.Instance.Open("DialogWindowUI",0, "", new DialogWindowUI.DialogWindowUIArg("Common_Inform","SelfCityManger_Reset", null,
                "Common_Confirm", "Deny_SuanLe", () =>
                {
                    job.craftId = id;
                    job.nextOutputTime = GameMgr.Get<IGameTimer>().GetNow() + GameDateTime.ByMinutes(MonoSingleton<Data>.Instance.TableAgent.GetInt("SelfCityCraft",
                        job.craftId.ToString(), "Time"));
                    callback?.Invoke();
                }));
        }
        else
        {
            job.craftId = id;
            job.nextOutputTime = GameMgr.Get<IGameTimer>().GetNow() + GameDateTime.ByMinutes(MonoSingleton<Data>.Instance.TableAgent.GetInt("SelfCityCraft",
                job.craftId.ToString(), "Time"));
            callback?.Invoke();
        }
    }

    public void ChangeJob(CityJob job,string data,Action callback)
    {
        // A job change costs 500 of item 1006 from the inventory; the amount is checked when the
        // dialog opens and deducted on confirm.
        if (GameMgr.Get<IItemManager>().GetGoodsCout(1006) >= 500)
        {
            MonoSingleton<UIManager>.Instance.Open("DialogWindowUI",0, "", new DialogWindowUI.DialogWindowUIArg("Common_Inform","SelfCityManger_Reorganize", null,
                "Common_Confirm", "Deny_SuanLe", () =>
                {
                    GameMgr.Get<IItemManager>().AddGoods(1006, -500);
                    job.jobName = data;
                    // The new craft is the first entry of the job's Craft column, or -1 (no
                    // production) when that entry is not an integer.
                    if(int.TryParse(MonoSingleton<Data>.Instance.TableAgent.GetStrings("Jobs", job.jobName, "Craft")[0],out var outCome))
                    {
                        job.craftId = outCome;
                    }
                    else
                    {
                        job.craftId = -1;
                    }
                    job.nextOutputTime = GameMgr.Get<IGameTimer>().GetNow() + GameDateTime.ByMinutes(MonoSingleton<Data>.Instance.TableAgent.GetInt("SelfCityCraft",
                        job.craftId.ToString(), "Time"));
                    callback?.Invoke();
                }));
        }
        else
        {
            MonoSingleton<UIManager>.Instance.Open("DialogWindowUI",0, "", new DialogWindowUI.DialogWindowUIArg("Common_Inform","SelfCityManger_NoMoney", null,
                "Common_Confirm", () => { }));
        }
    }
    #endregion

    #region 自建城库存

    /// <summary>
    /// 获取自建城市内的某个商品(项），如果目标城市不为自建城，获取失败
    /// </summary>
    /// <param name="cityID"></param>
    /// <param name="ID"></param>
    /// <returns></returns>
    public Items GetItemsInSelfCity(int cityID, int ID)
    {
        // Returns the first stored item with that ID, or null; a missing store logs an error. This
        // overload uses no map ID.
        if (GameMgr.Get<ICityManager>().TryGetCityModule<GoodsStore>(cityID,out var cityStore))
        { 
            for (var i = 0; i < cityStore.storeData.items.Count; i++)
            {
                if (cityStore.storeData.items[i].ID == ID)
                {
                    return cityStore.storeData.items[i];
                }
            }
        }
        else
        {
            Debug.LogError("查找自建城库存商品时，ID对应城市不为自建城");
        }

        return null;
    }

    /// <summary>
    /// Map-aware version of the lookup above.
    /// </summary>
    public Items GetItemsInSelfCity(int cityID, int mapID, int ID)
    {
        if (GameMgr.Get<ICityManager>().TryGetCityModule<GoodsStore>(cityID,mapID,out var cityStore))
        { 
            for (var i = 0; i < cityStore.storeData.items.Count; i++)
            {
                if (cityStore.storeData.items[i].ID == ID)
                {
                    return cityStore.storeData.items[i];
                }
            }
        }
        else
        {
            Debug.LogError("查找自建城库存商品时，ID对应城市不为自建城");
        }

        return null;
    }

    /// <summary>
    /// 获得某物品在自建城内的数量，若物品不存在，返回0
    /// </summary>
    /// <param name="cityID"></param>
    /// <param name="ID"></param>
    /// <returns></returns>
    public int TryGetItemCount(int cityID, int ID)
    {
        // A missing item counts as 0; found items are looked up a second time for the count.
        if (GetItemsInSelfCity(cityID, ID) == null)
        {
            return 0;
        }
        return GetItemsInSelfCity(cityID, ID).GoodsCout;
    }

    public int TryGetItemCount(int cityID, int mapID, int ID)
    {
        if (GetItemsInSelfCity(cityID, mapID, ID) == null)
        {
            return 0;
        }
        return GetItemsInSelfCity(cityID, mapID, ID).GoodsCout;
    }

    #endregion

    #region Debug专用
    public void LogSelfCities_Debug()
    {
        string LogText = "";
        // Logs the record count, then each record's city name, ID, matching trigger ID and map.
        LogText += string.Format("已记录{0}张地图，共{1}个自建城市.", _selfcities.ArrivedMap.Count,
            _selfcities.SelfCities.Count);
        foreach (var city in _selfcities.SelfCities)
        {
            var trigger = 0;
            foreach (var trig in GameMgr.Get<IMapSystem>().AllMapDatas()[int.Parse(city.Key.Split('_')[0])].TriggerList)
            {
                var tri = trig.TriggerController as TriggerCity;
                if (tri!=null && tri.CityId == GetCityBySelf(city.Value).CityId)
                {
                    trigger = trig.Id;
                }
            }
            LogText += string.Format("\n城市:{0}(城市ID:{1}，triggerID:{2})，位于地图{3}上",
                GetCityBySelf(city.Value).CityName, GetCityBySelf(city.Value).CityId,trigger, city.Key.Split('_')[0]);
        }
        Debug.Log(LogText);
    }

    public void AttackOnCity_Debug()
    {
        // Forces a raid on a random self city with prosperity above 10, following the event tick's
        // flow but without the 160 infection cap and without setting LastAttackTime. Nothing
        // happens while a battle window is open.
        if (!MonoSingleton<UIManager>.Instance.OpenUICheck("SCBattleWindow"))
        {
            var tempDic = new Dictionary<string, SelfCity>();
            List<string> tempList = new List<string>();
            foreach (var selfCity in _selfcities.SelfCities)
            {
                var city = GetCityBySelf(selfCity.Value);
                if (GetCityProsperity(city.CityId, int.Parse(selfCity.Key.Split('_')[0])) > 10)
                {
                    tempDic.Add(selfCity.Key, selfCity.Value);
                    tempList.Add(selfCity.Key);
                }
            }
            if (tempDic.Count > 0)
            {
                var city = MathUtil.GetRandom(tempList);
                KeyValuePair<string, SelfCity> SC = new KeyValuePair<string, SelfCity>(city, tempDic[city]);
                var C = GetCityBySelf(SC.Value);
                if (SC.Value.GetCityPeople("Defence").Count == 0)
                {
                    MonoSingleton<UIManager>.Instance.Open("DialogWindowUI",2, "", new DialogWindowUI.DialogWindowUIArg("Common_Inform",Singleton<Localization>.Instance.Format("SelfCityManger_CityNoDef",C.CityName), null,
                        "Common_Confirm", () => { GameMgr.Get<IBattleManager>().SelfCityLose(SC.Key); }));
                }
                else
                {
                    GameMgr.Get<IMapSystem>().StopDriveAndTime();
                    MonoSingleton<UIManager>.Instance.Open("DialogWindowUI",2, "", new DialogWindowUI.DialogWindowUIArg("Common_Inform",Singleton<Localization>.Instance.Format("SelfCityManger_CityAttacked",C.CityName), null,
                        "Common_Confirm", () =>
                        {
                            MonoSingleton<UIManager>.Instance.Open("SCBattleWindow", 2, "", new BattleArg()
                            {
                                selfCity = SC.Key,
                                infection = Mathf.RoundToInt
                                (
                                    GetCityProsperity(C.CityId,int.Parse(SC.Key.Split('_')[0])) *
                                    MonoSingleton<Data>.Instance.TableAgent.GetFloat("Base",
                                        "SelfCityAttackMul", "Value") *
                                    Random.Range(
                                            1 - MonoSingleton<Data>.Instance.TableAgent.GetFloat("Base",
                                                "SelfCityAttackFloat",
                                                "Value")
                                        , 1 + MonoSingleton<Data>.Instance.TableAgent.GetFloat("Base",
                                                                                               "SelfCityAttackFloat",
                                                                                               "Value"))
                                ),
                                isHuman = GetCityProsperity(C.CityId,int.Parse(SC.Key.Split('_')[0])) >=
                                          MonoSingleton<Data>.Instance.TableAgent.GetInt("Base",
                                                                                         "SelfCityAttackThreshold",
                                                                                         "Value") *
                                          2
                                              ? Random.Range(0, 2) == 0
                                              : false,
                                battleType = 4,
                                specialArg = -1,
                            });
                        }));
                }
            }
            else
            {
                MonoSingleton<UIManager>.Instance.Open("DialogWindowUI",0, "", new DialogWindowUI.DialogWindowUIArg("Common_Inform","SelfCityManger_NoCityPro", null,
                    "Common_Confirm", () => { }));
            }
        }
        else
        {
            Debug.Log("已经打起来力");
        }
    }

    public void CavaranToCity_Debug()
    {
        // Forces a caravan to a random self city with prosperity above 10, as the event tick does,
        // but with no cooldown, roll or LastTradeTime update.
        if (!MonoSingleton<UIManager>.Instance.OpenUICheck("CaravanShopWindow"))
        {
            Dictionary<string, SelfCity> tempDic = new Dictionary<string, SelfCity>();
            List<string> tempList = new List<string>();
            foreach (var selfCity in GetAllSelfcity().SelfCities)
            {
                var city = GetCityBySelf(selfCity.Value);
                if (GetCityProsperity(city.CityId,int.Parse(selfCity.Key.Split('_')[0])) >10)
                {
                    tempDic.Add(selfCity.Key, selfCity.Value);
                    tempList.Add(selfCity.Key);
                }
            }
            if (tempDic.Count > 0)
            {
                var getCity = MathUtil.GetRandom(tempList);
                KeyValuePair<string, SelfCity> Temp = new KeyValuePair<string, SelfCity>(getCity, tempDic[getCity]);
                var cityData = GetCityBySelf(Temp.Value);
                List<TradeCityData> datas = new List<TradeCityData>();
                foreach (var data in Temp.Value.TradeCityDatas)
                {
                    if (GameMgr.Get<IMarketManager>().TryGetMarket(data.TradeCity.CityId,int.Parse(getCity.Split('_')[0]),out var market))
                    {
                        if (market.GoodsList.Count> 0)
                        {
                            datas.Add(data);
                        }
                    }
                }

                // If no partner market has goods, an error is logged instead.
                if (datas.Count > 0)
                {
                    TradeCityData selectedTradeCity = MathUtil.GetRandom(datas);
                    MonoSingleton<UIManager>.Instance.Open("DialogWindowUI",0, "", new DialogWindowUI.DialogWindowUIArg("Common_Inform",Singleton<Localization>.Instance.Format("SelfCityManger_CaravanArrive",
                        selectedTradeCity.TradeCity.CityName,cityData.CityName), null,
                        "Key_FriendAfar", () =>
                        {
                            MonoSingleton<UIManager>.Instance.Open("CaravanShopWindow", 2,
                                arg: new CaravanTradeArgs(cityData, selectedTradeCity.TradeCity, "",int.Parse(getCity.Split('_')[0])));
                        }));
                }
                else
                {
                    UnityEngine.Debug.LogError("怎么没有找到合适的商店呢？可能是没有去过的原因吧");
                }
            }
        }
        else
        {
            Debug.Log("来了来了，不用再呼叫商队了");
        }
    }
    #endregion
}
