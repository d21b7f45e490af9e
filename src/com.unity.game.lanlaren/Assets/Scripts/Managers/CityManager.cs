/*
 * Keeps the id of the city the party is in and answers city questions by scanning map triggers
 * whose controller is a TriggerCity, which supplies the city's id, CityData, collider position and
 * distance. Entering a city runs gate checks in order (morale, faction attitude, faction traps); a
 * failing check shows a dialog, forces an event and stops entry, otherwise arrival screens run and
 * the command state switches to the city. Warehouse methods combine a city's GoodsStore module
 * with the CargoUpgrade table to get capacity, weight and upgrade cost. Init must run first,
 * because it fills the shared current-city record.
 */
using System;
using System.Collections.Generic;
using App.Common;
using App.WindowInterface.PanelHUD;
using IxraTor.Core;
using IxraTor.Utilities;
using UnityEngine;
using XLua;

/// <summary>
///     城市管理器。
/// </summary>
public class CityManager : LogicModuleBase, ICityManager
{
    /// <summary>
    /// Shared current-city record; the exit methods reset its CityId to 0, so 0 stands for "not in
    /// a city" as far as this class goes.
    /// </summary>
    private CurrentCityData _currentCityData;

    /// <summary>
    ///     初始化。
    /// </summary>
    public override void Init()
    {
        base.Init();

        // RegisterData hands back the record through the out parameter; every method that reads
        // _currentCityData relies on this having run.
        RegisterData(out _currentCityData);
    }

    /// <summary>
    ///     获取当前城市ID。
    /// </summary>
    public int GetCityId()
    {
        return _currentCityData.CityId;
    }

    /// <summary>
    ///     设置城市模块内容。
    /// </summary>
    public void SetCityModule(int cityId, CityModule cityModule)
    {
        CityData city = null;

        // The module is attached only if the city is found on the current map; otherwise it is
        // logged and dropped, not queued.
        if (FindCity(cityId, out city))
        {
            city.Modules.Add(cityModule);
        }
        else
        {
            Debug.Log(string.Format("[CityManager] 未知的城市ID {0}", cityId));
        }
    }

    /// <summary>
    ///     查找对应城市。
    /// </summary>
    public bool FindCity(int cityId, out CityData city)
    {
        // Searches only the current map, and the first TriggerCity with a matching id wins, so a
        // duplicate id later in the list is never reached.
        foreach (var trigger in GameMgr.Get<IMapSystem>().GetCurrentMap().TriggerList)
        {
            var controller = trigger.TriggerController as TriggerCity;

            if (controller != null && controller.CityId == cityId)
            {
                city = controller.City;
                return true;
            }
        }

        city = null;
        return false;
    }

    public bool FindCity(int cityId, int mapId, out CityData city)
    {
        // Checks the map id first so an unknown map returns false instead of indexing a missing
        // key; unlike the other overload, this one can search any loaded map.
        if (!GameMgr.Get<IMapSystem>().AllMapDatas().ContainsKey(mapId))
        {
            city = null;
            return false;
        }

        foreach (var trigger in GameMgr.Get<IMapSystem>().AllMapDatas()[mapId].TriggerList)
        {
            var controller = trigger.TriggerController as TriggerCity;

            if (controller != null && controller.CityId == cityId)
            {
                city = controller.City;
                return true;
            }
        }

        city = null;
        return false;
    }

    /// <summary>
    ///     查找对应城市的位置。
    /// </summary>
    public bool GetCityPosition(int cityId, out Vector2 pos)
    {
        foreach (var trigger in GameMgr.Get<IMapSystem>().GetCurrentMap().TriggerList)
        {
            var controller = trigger.TriggerController as TriggerCity;

            if (controller != null && controller.CityId == cityId)
            {
                // The position comes from the trigger's collider, not from CityData.
                pos = trigger.Collide.Position;
                return true;
            }
        }

        pos = Vector2.zero;
        return false;
    }

    /// <summary>
    ///     查找对应城市距离。
    /// </summary>
    public bool GetCityDistance(int cityId, out float dis)
    {
        foreach (var trigger in GameMgr.Get<IMapSystem>().GetCurrentMap().TriggerList)
        {
            var controller = trigger.TriggerController as TriggerCity;

            if (controller != null && controller.CityId == cityId)
            {
                // Distance is asked of the map system by trigger id, so it is relative to whatever
                // that system measures from.
                dis = GameMgr.Get<IMapSystem>().GetDisance(trigger.Id);
                return true;
            }
        }

        dis = 0f;
        return false;
    }

    /// <summary>
    ///     根据距离所在队伍现在位置的位置区间随机获取地点.
    /// </summary>
    /// <returns>The city by distance sort.</returns>
    /// <param name="closeIndex">Close index.</param>
    /// <param name="farIndex">Far index.</param>
    /// <param name="cityId">City identifier.</param>
    public bool GetCityByDistanceSort(int closeIndex, int farIndex, out int cityId)
    {
        cityId = -1;
        // Collects (city id, distance) pairs for cities whose appearance name contains "Safe" or
        // "Self"; other cities are never candidates.
        List<KeyValuePair<int, float>> tempList = new List<KeyValuePair<int, float>>();
        var _list = GameMgr.Get<IMapSystem>().GetCurrentMap().TriggerList;
        foreach (var trigger in _list)
        {
            var controller = trigger.TriggerController as TriggerCity;

            if (controller != null && (controller.City.AppearanceName.Contains("Safe") || controller.City.AppearanceName.Contains("Self")))
            {
                tempList.Add(new KeyValuePair<int, float>(controller.CityId, GameMgr.Get<IMapSystem>().GetDisance(trigger.Id)));
            }
        }

        // Indices are clamped to the list bounds, e.g. 5 cities with closeIndex 1 and farIndex 10
        // gives farIndex 4.
        closeIndex = Mathf.Clamp(closeIndex, 0, tempList.Count - 1);
        farIndex = Mathf.Clamp(farIndex, 0, tempList.Count - 1);
        // Ascending sort, so index 0 is the nearest city and the clamped indices select a band of
        // the distance ranking.
        tempList.Sort((p1, p2) => p1.Value.CompareTo(p2.Value));

        if (tempList.Count > 0)
        {
            // The int overload of Random.Range excludes its upper bound, hence farIndex + 1; in
            // the example above it picks index 1 to 4 inclusive.
            cityId = tempList[UnityEngine.Random.Range(closeIndex, farIndex + 1)].Key;
            return true;
        }
        return false;
    }

    public bool GetRandomCityByDisance(Predicate<CityData> func, float dis, out int cityId)
    {
        List<MapTrigger> list = new List<MapTrigger>();
        cityId = 0;
        // The map system applies both the TriggerCity test and the caller's predicate while
        // gathering triggers within dis into list; a false result ends the search with cityId left
        // at 0.
        if (!GameMgr.Get<IMapSystem>().FindTrigger(t => (t.TriggerController as TriggerCity) != null && func((t.TriggerController as TriggerCity).City), dis, list))
        {
            return false;
        }

        // One matching trigger is picked at random, so repeated calls can return different cities.
        MapTrigger _randomPt = MathUtil.RandomGet(list);
        cityId = (_randomPt.TriggerController as TriggerCity).CityId;
        return true;        
    }

    /// <summary>
    ///		根据当前位置指定距离，获取范围内的城市。
    /// </summary>
    public bool GetCityByDistanceToPos(int mapId, Predicate<CityData> func, Vector2 originPos, float dis, out int cityId)
    {
        List<MapTrigger> list = new List<MapTrigger>();
        List<MapTrigger> cityList = new List<MapTrigger>();
        cityId = 0;
        // Here the map search only keeps city triggers near originPos on mapId; the caller's
        // predicate is applied afterwards in the loop below.
        if (!GameMgr.Get<IMapSystem>().FindTrigger(originPos, mapId, t => (t.TriggerController as TriggerCity) != null, dis, list))
        {
            return false;
        }

        foreach (var i in list)
        {
            if (func((i.TriggerController as TriggerCity).City))
            {
                cityList.Add(i);
            }
        }

        // Cities can be in range yet all rejected by func, which is why emptiness is checked again
        // after filtering.
        if (cityList.Count == 0)
        {
            return false;
        }

        MapTrigger _randomPt = MathUtil.RandomGet(cityList);
        cityId = (_randomPt.TriggerController as TriggerCity).CityId;
        return true;
    }

    /// <summary>
    /// 根据当前位置指定距离，获取范围内的传送城市。
    /// </summary>
    public bool GetAllTransferCityByDistance(float dis, out int cityId, out MapTransferModule transfer)
    {
        List<MapTrigger> list = new List<MapTrigger>();
        List<MapTrigger> cityList = new List<MapTrigger>();
        // A fresh module is assigned so transfer is never left unassigned on the false paths.
        transfer = new MapTransferModule();
        cityId = 0;
        if (!GameMgr.Get<IMapSystem>().FindTrigger(t => (t.TriggerController as TriggerCity) != null, dis, list))
        {
            return false;
        }

        foreach (var i in list)
        {
            MapTransferModule module;
            // Keeps only cities that own a MapTransferModule; the module found here is discarded
            // and fetched again once the random city is chosen.
            if (TryGetCityModule((i.TriggerController as TriggerCity).CityId, out module))
            {
                cityList.Add(i);
            }
        }

        if (cityList.Count == 0)
        {
            return false;
        }

        MapTrigger _randomPt = MathUtil.RandomGet(cityList);
        cityId = (_randomPt.TriggerController as TriggerCity).CityId;
        // The chosen city passed the module test above, so this overwrites the placeholder with
        // that city's actual transfer module.
        TryGetCityModule(cityId, out transfer);

        return true;
    }

    /// <summary>
    ///     获取当前城市。
    /// </summary>
    public bool TryGetCurrent(out CityData city)
    {
        // Uses the stored id, so after an exit (id 0) this succeeds only if some city on the
        // current map has id 0.
        return FindCity(_currentCityData.CityId, out city);
    }

    /// <summary>
    ///     获取指定城市的相应模块。
    /// </summary>
    public bool TryGetCityModule<T>(int cityId, out T cityModule) where T : CityModule
    {
        cityModule = default(T);
        CityData city = null;
        if (FindCity(cityId, out city))
        {
            // Takes the first module that is a T, including subclasses of T; the cast cannot fail
            // because Find returns either such a module or null.
            CityModule module = city.Modules.Find(m => m is T);
            cityModule = (T)module;
            return cityModule != null;
        }
        
        return false;
    }

    public bool TryGetCityModule<T>(int cityId, int MapID, out T cityModule) where T : CityModule
    {
        cityModule = null;
        CityData city = null;
        if (FindCity(cityId, MapID, out city))
        {
            CityModule module = city.Modules.Find(m => m is T);
            cityModule = (T)module;
            return cityModule != null;
        }

        return false;
    }

    /// <summary>
    ///     显示进入城市。
    /// </summary>
    public void ShowEnterCity(int id, bool ignore)
    {
        CityData city = null;
        // The id is stored before any check, so it stays set even when the city is not found or a
        // later gate stops entry.
        _currentCityData.CityId = id;

        if (!FindCity(id, out city))
        {
            return;
        }
        //进入城市关闭地图
        NewMapUI.Close();

        // 立即暂停移动时间
        GameMgr.Get<IMapSystem>().StopDriveAndTime();

        int moralNeed = 0;
        MoralNeed moralData;
        if (GameMgr.Get<ICityManager>().TryGetCityModule<MoralNeed>(id, out moralData))
        {
            // Only the first entry of moralNeed is used. Entry is blocked when morale is below it,
            // ignore is false and the controlling fraction's attitude is under 75; e.g. need 30,
            // morale 20, attitude 60 blocks, while attitude 80 lets the party in.
            moralNeed = moralData.moralNeed[0];
            if (GameMgr.Get<ITeamManager>().GetTeamMorality() < moralNeed && !ignore
                && GameMgr.Get<IFractionManager>().GetFractionAttitude(GameMgr.Get<IFractionManager>().GetCurrentCityController(city)) < 75)
            {
                UIManager.Instance.Open("DialogWindowUI", 0, "", new DialogWindowUI.DialogWindowUIArg(
                    "Common_Inform",
                    string.Format(Localization.Instance.GetText("CityManager_MoralLow"), moralNeed, GameMgr.Get<ITeamManager>().GetTeamMorality()),
                null,
                "Confirm_WoZhiDaoLe",
                () => { return; }));
                // Every blocking branch forces this same event and returns before any arrival
                // screen or state change.
                GameMgr.Get<IEventManager>().ForceEvent(9163);
                return;
            }
        }

        CityFractionData fractionData;
        if (GameMgr.Get<ICityManager>().TryGetCityModule<CityFractionData>(id, out fractionData))
        {
            // An attitude of 0 or below toward the city's controller blocks entry unless ignore is
            // set.
            if (GameMgr.Get<IFractionManager>().GetFractionAttitude(GameMgr.Get<IFractionManager>().GetCurrentCityController(city)) <= 0 && !ignore)//敌对陷阱
            {
                UIManager.Instance.Open("DialogWindowUI", 0, "", new DialogWindowUI.DialogWindowUIArg(
                    "Common_Inform",
                    Localization.Instance.Format("CityManager_FractionForbid", GameMgr.Get<IFractionManager>().GetFractionName(GameMgr.Get<IFractionManager>().GetCurrentCityController(city)),
                    GameMgr.Get<IFractionManager>().GetFractionAttitude(GameMgr.Get<IFractionManager>().GetCurrentCityController(city)).ToString()),
                    null,
                    "Confirm_WoZhiDaoLe",
                    () => { return; }));
                GameMgr.Get<IEventManager>().ForceEvent(9163);
                return;
            }
            // Blocks entry when the current fraction is 5 and the city's controller is anything
            // other than "5"; note the controller is a string while the current fraction is an
            // int.
            if (GameMgr.Get<IFractionManager>().GetCurrentCityController(city) != "5" && GameMgr.Get<IFractionManager>().GetCurrentFraction() == 5 && !ignore)//疫宗陷阱
            {
                UIManager.Instance.Open("DialogWindowUI", 0, "", new DialogWindowUI.DialogWindowUIArg(
                    "Common_Inform",
                    Localization.Instance.Format("CityManager_BadFaction", GameMgr.Get<IFractionManager>().GetFractionName("5")),
                    null,
                    "Confirm_WoZhiDaoLe",
                    () => { return; }));
                GameMgr.Get<IEventManager>().ForceEvent(9163);
                return;
            }
            Dictionary<string, float> InfluenceData;
            // Fills a per-fraction influence map for the city; the lookup below assumes it
            // contains the key "5".
            GameMgr.Get<IFractionManager>().GetFractionInfectionPercentage(city, out InfluenceData);

            // This branch does not return, so entry continues; confirming the dialog opens
            // UnderAttackUI, e.g. influence 0.25 gives (int)(0.25 * 300) = 75 and the argument
            // "75_2".
            if (GameMgr.Get<IFractionManager>().GetCurrentFraction() == 3 && InfluenceData["5"] > 0.1f)//异人会影响陷阱
            {
                UIManager.Instance.Open("DialogWindowUI", 0, "", new DialogWindowUI.DialogWindowUIArg(
                    "Common_Inform",
                    Localization.Instance.Format("CityManager_BeHunt", GameMgr.Get<IFractionManager>().GetFractionName("3"), GameMgr.Get<IFractionManager>().GetFractionName("5")),
                    null,
                    "Confirm_WoZhiDaoLe",
                    () =>
                    {
                        UIManager.Instance.Open("UnderAttackUI", 2, "", ((int)(InfluenceData["5"] * 300)) + "_2");
                        return;
                    }));
            }
        }

        // The arrival dialog is skipped while Data reports IsStart; its confirm callback runs the
        // arrival check for CheckArrivedCity.
        if (!MonoSingleton<Data>.Instance.IsStart())
        {
            UIManager.Instance.Open("DialogWindowUI", 0, "", new DialogWindowUI.DialogWindowUIArg(
            "Common_Inform", 
            Localization.Instance.Format("CityManager_Arrive", city.CityName, city.CityDescrition), 
            null, 
            "Confirm_WoZhiDaoLe", 
            () => {
                
                GameMgr.Get<IPeopleUpgradeManager>().CheckArrivedCity(city,false);
                return; 
            }));
        }

        UIManager.Instance.Open("SplashScript", 0, "SplashScript");

        if (city.AppearanceName.Contains("Safe") || city.AppearanceName.Contains("Self"))
        {
            // Safe and Self cities clear the battle danger value on entry.
            Data.Instance.Get<BattleData>().DangerValue = 0;
        }

        // Ending missions for this city, then switching to the city command state, then marking
        // the command UI dirty is the order the entry finishes in.
        GameMgr.Get<IMissionManager>().MissionEnd(id);
        GameMgr.Get<IStateSceneManager>().ChangeCommandState("CityState");
        CommandUI.SetDirty();
    }

    /// <summary>
    ///     购买物品。
    /// </summary>
    public void ExchangeItems(int cityid, int ItemID, int Count, out bool IsFull,string type = "Objects", object args = null)
    {
        IsFull = false;
        CityData c;
        GameMgr.Get<ICityManager>().FindCity(cityid, out c);
        // A positive Count removes items from the warehouse and lowers its weight, while a
        // negative Count adds weight. For equipment the table row is ItemID minus Level times 100,
        // e.g. ItemID 2305 at level 3 reads row "2005"; with total 100, Count -5 and weight 4 the
        // new total 120 is refused if the limit is 110.
        if (CountTotalWeight(cityid) - Count * MonoSingleton<Data>.Instance.TableAgent.GetInt(type, args is Equip ?  ItemID - (args as Equip).Level * 100 + "" : ItemID + "", "Weight") > GetWeightLimit(cityid))
        {
            IsFull = true;
            UIManager.Instance.Open("DialogWindowUI", 0, "", new DialogWindowUI.DialogWindowUIArg(
            "Common_Inform",
            Localization.Instance.Format("CityManager_WarehouseFull", c.CityName),
            null,
            "Confirm_WoZhiDaoLe",
            () => { return; }));
            return;
        }
        
        GoodsStore goodsStore;
        if (GameMgr.Get<ICityManager>().TryGetCityModule<GoodsStore>(cityid, out goodsStore))
        {
            // The store receives -Count while the player receives Count below, so the two sides
            // mirror each other.
            goodsStore.storeData.Add(ItemID, -Count, type, args);
        }

        if (args is Equip)
        {
            // Equipment and food are added as new copies built from the passed instance with the
            // given count; anything else is added by id alone.
            Equip goods = new Equip((Equip)args,Count);
            GameMgr.Get<IItemManager>().AddEquip(goods, Count);
        }
        else if (args is Food)
        {
            Food goods = new Food((Food)args, Count);
            GameMgr.Get<IItemManager>().AddFood(goods, Count);
        }
        else
        {
            GameMgr.Get<IItemManager>().AddGoods(ItemID, Count);
        }

        // Closing and reopening the exchange window refreshes its contents after the transfer.
        UIManager.Instance.Close("StoreExchangeWindow", "");
        UIManager.Instance.Open("StoreExchangeWindow", 2);
    }

    bool CheckFull(int cityID)
    {
        // Uses a strict comparison, so a warehouse exactly at its limit is not full.
        return CountTotalWeight(cityID) > GetWeightLimit(cityID);
    }

    /// <summary>
    /// 返回指定ID城市中的仓库最大重量
    /// </summary>
    /// <param name="cityID"></param>
    /// <param name="mapID"></param>
    /// <returns></returns>
    public int GetWeightLimit(int cityID, int mapID = -1)
    {
        GoodsStore _goodsStore;
        // With mapID -1 the store is found on the current map through the map system; otherwise
        // the given map is searched. Either way capacity comes from the CargoUpgrade row for the
        // store level.
        if (mapID == -1)
        {
            GameMgr.Get<ICityManager>().TryGetCityModule(cityID, out _goodsStore);
            return MonoSingleton<Data>.Instance.TableAgent.GetInt("CargoUpgrade", _goodsStore.StoreLvl.ToString(), "Capacity");
        }
        else
        {
            GameMgr.Get<ICityManager>().TryGetCityModule(cityID, mapID, out _goodsStore);
            return MonoSingleton<Data>.Instance.TableAgent.GetInt("CargoUpgrade", _goodsStore.StoreLvl.ToString(), "Capacity");
        }
    }

    /// <summary>
    /// 返回指定ID城市中仓库的总物品重量
    /// </summary>
    /// <returns></returns>
    public int CountTotalWeight(int cityID, int mapID = -1)
    {
        if (mapID == -1)
            mapID = MonoSingleton<Data>.Instance.CurrentMap;
        GoodsStore _goodsStore;
        TryGetCityModule(cityID, mapID, out _goodsStore);
        return _goodsStore.storeData.Weight();
    }

    public void UpdateCityStore(int cityID)
    {
        GoodsStore _goodsStore;
        GameMgr.Get<ICityManager>().TryGetCityModule<GoodsStore>(cityID, out _goodsStore);
        // The Need column for the current level is the upgrade cost; 0 is treated as "no further
        // upgrade".
        int cost = MonoSingleton<Data>.Instance.TableAgent.GetInt("CargoUpgrade", _goodsStore.StoreLvl.ToString(), "Need");
        if (cost == 0)
        {
            UIManager.Instance.Open("DialogWindowUI", 0, "", new DialogWindowUI.DialogWindowUIArg(
            "Common_Inform",
            "CityManager_CanotUpgrade",
            null,
            "Common_Confirm",
            () => { return; }));
        }
        else
        {
            UIManager.Instance.Open("DialogWindowUI", 0, "", new DialogWindowUI.DialogWindowUIArg(
            "Common_Inform",
            Localization.Instance.Format("CityManager_UpgradeCost", cost.ToString()),
            null,
            "Common_Confirm", "Deny_BuLe",
            () =>
            {
                // The cost was read when the dialog opened and is checked against goods id 1006
                // only when the player confirms.
                if (GameMgr.Get<IItemManager>().GetGoodsCout(1006) < cost)
                {
                    UIManager.Instance.Open("DialogWindowUI", 0, "", new DialogWindowUI.DialogWindowUIArg(
    "Common_Inform",
    "CityManager_LackResource",
    null,
    "Confirm_WoZhiDaoLe",
    () => { return; }));
                }
                else
                {
                    // The captured store's level rises and the cost is taken from goods 1006
                    // together, then the exchange window is reopened to show the new capacity.
                    _goodsStore.StoreLvl++;
                    GameMgr.Get<IItemManager>().GetGoods(1006).GoodsCout -= cost;
                    UIManager.Instance.Open("DialogWindowUI", 0, "", new DialogWindowUI.DialogWindowUIArg(
    "Common_Inform",
    "CityManager_UpgradeSucceed",
    null,
    "Confirm_WoZhiDaoLe",
    () => { return; }));
                    UIManager.Instance.Close("StoreExchangeWindow", "");
                    UIManager.Instance.Open("StoreExchangeWindow", 2);
                }
                return;
            }));
        }
    }

    /// <summary>
    ///     显示退出城市。
    /// </summary>
    public void ShowExitCity()
    {
        UIManager.Instance.Open("SplashScript", 0, "SplashScript");
        // Autosave runs when the EnableAutoSave preference is 1; GetInt returns the default 1 when
        // the key was never written.
        if (PlayerPrefs.GetInt("EnableAutoSave", 1) == 1)
        {
            Data.Instance.SaveAuto();
        }

        // Resetting the id after saving means the autosave still records the city the party was
        // in.
        _currentCityData.CityId = 0;
        CommandUI.SetDirty();
    }

    /// <summary>
    ///		直接离开城市。
    /// </summary>
    public void ExitCityDirectly()
    {
        // Clears only the current city id: no splash, save or command UI refresh, unlike
        // ShowExitCity.
        _currentCityData.CityId = 0;
    }

    /// <summary>
    ///		该城市基础命令是否包含指定名称命令。
    /// </summary>
    public bool CityContainsBaseCommand(int cityId, string commandName)
    {
        CityData data;
        if (FindCity(cityId, out data))
        {
            // An unknown city id yields false rather than an error.
            return data.BaseCommand.Contains(commandName);
        }

        return false;
    }
}
