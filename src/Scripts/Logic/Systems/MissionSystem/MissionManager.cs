/*
 * Runs delivery missions: keeps a pool of available missions read from the "Mission" table and a
 * list of active missions, both in _availableMissionData. PickMissionId chooses an id from the
 * pool, GetMission turns it into a mission with a destination city, a deadline and a reward, and
 * AddMission makes it active. A timer calls FinishTime every game minute to fail missions past
 * their deadline. MissionEnd completes missions on arrival at their city, and completed cities go
 * into FinishCity so later missions avoid them. Both failure and completion put the mission back
 * into the pool.
 */
using System;
using System.Collections.Generic;
using App.Common;
using IxraTor.Core;
using IxraTor.Utilities;
using UnityEngine;

/// <summary>
/// 任务管理
/// </summary>
public class MissionManager : LogicModuleBase, IMissionManager
{
    /// <summary>
    /// Lower bound of the candidate city range in GetDifficulty, and its whole result below level
    /// 15.
    /// </summary>
    int MinMission = 4;

    /// <summary>
    /// 已完成过的城市的ID
    /// </summary>
    public List<int> FinishCity { get; private set; } = new List<int>();

    /// <summary>
    /// 初始化任务
    /// 读表,装进容器Missions
    /// </summary>
    AvailableMissionData _availableMissionData;
    /// <summary>
    /// The pool is filled from the table only when RegisterData returns false. The repeating
    /// callback runs FinishTime once per game minute and always returns true.
    /// </summary>
    public override void Init()
    {
        base.Init();

        //读表_初始化可接任务
        if (!RegisterData(out _availableMissionData))
        {
            InitMission();
        }
        GameMgr.Get<IGameTimer>().RegisterTimeRepeat(time => { FinishTime(); return true; }, GameDateTime.ByMinutes(1), GameTimerFuncTag.Default);
    }

    public override void Awake()
    {
        base.Awake();

        // CheckMissionCityHighlight decides which city triggers the map highlights.
        GameMgr.Get<IMapSystem>().RegisterHighLight(CheckMissionCityHighlight);
    }

    /// <summary>
    ///初始化任务列表
    /// </summary>
    public void InitMission()
    {
        // Each key1 becomes one Mission, so every key must parse as an int, or int.Parse in
        // InitMission(string) throws.
        var list = Data.Instance.TableAgent.CollectKey1("Mission"); //得到"Mission"所有的key1
        foreach (string str in list)
        {
            Mission mission = InitMission(str);
            _availableMissionData.Missions.Add(mission);
        }
        // The returned value is not used here.
        MathUtil.GetSeedFromPool(0, _availableMissionData.Missions.Count, _availableMissionData.MissionIDSeed);
    }

    /// <summary>
    /// 初始化一个任务
    /// </summary>
    /// <param name="key"></param>
    /// <returns></returns>
    private Mission InitMission(string key)
    {
        // RewardType is fixed at 1006, and Description comes from the "Description" table row
        // named by the mission's Name column. CityId starts empty and FractionID empty; FinalTime
        // and FinalReward stay default until GetMission sets them.
        return new Mission
        {
            Id = int.Parse(key),
            mapId = Data.Instance.CurrentMap,
            RewardType = 1006,   //货币ID
            RewardCount = int.Parse(Data.Instance.TableAgent.GetString("Mission", key, "Reward")),
            Goods = Data.Instance.TableAgent.GetInt("Mission", key, "Goods"),
            GoodsCount = Data.Instance.TableAgent.GetInt("Mission", key, "GoodsCount"),
            Description = Data.Instance.TableAgent.GetString("Description", Data.Instance.TableAgent.GetString("Mission", key, "Name"), "Description"),
            SelfPrepare = Data.Instance.TableAgent.GetInt("Mission", key, "SelfPrepare") == 1,
            CityId = new List<int>(),
            FractionID = ""
        };
    }

    public List<Mission> GetMissionList()
    {
        return _availableMissionData.NowMissions;
    }

    /// <summary>
    /// 获得一个任务
    /// </summary>
    /// <param name="id"></param>
    /// <param name="fractionID"></param>
    /// <returns></returns>
    public Mission GetMission(int id, string fractionID)
    {
        // A new Mission is returned; if no pool entry has this id, it comes back with only an
        // empty CityId and default fields.
        Mission Mission23333 = new Mission { CityId = new List<int>() };
        for (int i = 0; i < _availableMissionData.Missions.Count; i++)
        {
            if (id == _availableMissionData.Missions[i].Id)
            {
                // The pool entry is first replaced by a fresh table read, so it carries no city or
                // fraction; only the returned copy gets them.
                _availableMissionData.Missions[i] = InitMission(id.ToString());
                Mission23333.Id = _availableMissionData.Missions[i].Id;
                Mission23333.mapId = Data.Instance.CurrentMap;
                Mission23333.Goods = _availableMissionData.Missions[i].Goods;
                Mission23333.GoodsCount = _availableMissionData.Missions[i].GoodsCount;
                Mission23333.RewardType = _availableMissionData.Missions[i].RewardType;
                // RewardCount is per unit of goods; e.g. Reward 20 with GoodsCount 5 gives 100.
                Mission23333.RewardCount = _availableMissionData.Missions[i].RewardCount * Mission23333.GoodsCount;
                Mission23333.Description = _availableMissionData.Missions[i].Description;
                // GetMisssionCity returns 0 when no safe city qualifies.
                Mission23333.CityId.Add(GetMisssionCity(Mission23333.Id));
                Mission23333.FractionID = fractionID;
                Mission23333.SelfPrepare = _availableMissionData.Missions[i].SelfPrepare;
                GameMgr.Get<ICityManager>().GetCityDistance(Mission23333.CityId[Mission23333.CityId.Count - 1], out var dis);
                // Deadline minutes are 60 × distance ÷ (MissionTimeSpeed × 0.75 if SelfPrepare,
                // else 1), truncated, then doubled on an underground map. E.g. distance 1200 at
                // speed 100 gives 720 minutes; self-prepared gives 960; underground makes that
                // 1920.
                Mission23333.FinalTime = GameMgr.Get<IGameTimer>().GetNow() +
                            GameDateTime.ByMinutes((int)(60f * dis / (Data.Instance.TableAgent.GetInt("Base", "MissionTimeSpeed", "Value") * (Mission23333.SelfPrepare ? 0.75f : 1f))) * (GameMgr.Get<IMapSystem>().GetCurrentMap().mapType == MapTypeEnum.Underground ? 2 : 1));
                // E.g. distance 1200 gives 1200 from DistanceReward, plus RewardCount 100, for
                // 1300.
                Mission23333.FinalReward = DistanceReward(dis) + Mission23333.RewardCount;
            }
        }
        // Logs the active missions only; the result is unaffected.
        foreach (var m in _availableMissionData.NowMissions)
        {
            Debug.Log(m.Id + "  " + m.RewardType + " " + m.RewardCount + " " + m.FinalTime + " " + m.Description);
        }
        return Mission23333;
    }

    /// <summary>
    /// 任务奖励与距离的对应关系
    /// </summary>
    /// <param name="distance"></param>
    /// <returns></returns>
    int DistanceReward(float distance)
    {
        // Tiers: below 1000 pays 0.75×, 1000 to below 2000 pays 1×, 2000 and up pays 1.5×. E.g.
        // 999 → 749 but 1000 → 1000, and 2400 → 3600.
        if (distance < 1000)
            return (int)(distance * 0.75f);
        else if (distance < 2000)
            return (int)distance;
        return (int)(distance * 1.5f);
    }

    /// <summary>
    /// 找一个没有任务目标的安全城市作为任务的目的地
    /// </summary>
    /// <returns></returns>
    private int GetMisssionCity(int id)
    {
        List<MapTrigger> cities = new List<MapTrigger>();
        // Candidates are city triggers whose appearance name contains "SafeCity"; the method
        // returns 0 if FindTrigger returns false.
        if (!GameMgr.Get<IMapSystem>().FindTrigger(t => t.TriggerController is TriggerCity && ((TriggerCity)t.TriggerController).City.AppearanceName.Contains("SafeCity"), int.MaxValue, cities))
            return 0;

        //先把完成过的城市剔除出去
        foreach (var fincityid in FinishCity)
        {
            // Cities already completed are dropped from the candidates.
            cities.RemoveAll(t => ((TriggerCity)t.TriggerController).CityId == fincityid);
        }

        if (cities.Count >= 1)
        {
            //随机找一个没有任务目标的城市，设定候选[难度系数范围内]
            bool flag = true;
            int result = 0;
            int times = 0;
            while (flag)
            {
                flag = false;
                // The lower bound is 2 once at least three cities remain, otherwise count − 1. The
                // upper bound is GetDifficulty capped at the number of cities, so higher levels
                // widen the range.
                int seed = MathUtil.GetSeedFromPool(Mathf.Min(2, cities.Count - 1), Mathf.Min(GetDifficulty(cities.Count), cities.Count), _availableMissionData.CitySeed);
                //随机cities中的一个
                result = ((TriggerCity)cities[seed].TriggerController).CityId;

                //一个城市只有一个任务
                foreach (Mission m in _availableMissionData.NowMissions)
                {
                    // A city already targeted by an active mission forces another draw; once 10000
                    // retries are used, the flag stays false and the last pick is kept.
                    if (m.CityId[0] == result)
                        if (times < 10000)
                        {
                            flag = true;
                            times++;
                        }
                }
            }
            return result;
        }
        // Reached when every safe city has been completed, and 0 is returned.
        Debug.Log("[MissionManager] 没有满足条件的城市");
        return 0;
    }

    /// <summary>
    /// 根据等级返回候选城市范围
    /// </summary>
    /// <param name="listmax">这张地图里面有的城市数量</param>
    /// <returns></returns>
    private int GetDifficulty(int listmax)
    {
        // Below level 15 this gives 4. Above 75 it gives listmax, but at least 4. In between it
        // grows linearly: listmax 20 at level 45 gives (15 ÷ 60 × 30) = 7.5 → 7, plus 4 = 11.
        int level = GameMgr.Get<ISystemLevelUp>().GetCurrentLevel();
        if (level < 15)
            return MinMission;
        if (level > 75)
        {
            if (listmax <= MinMission)
            { return MinMission; }
            else
            { return listmax; }
        }
        else
            return (int)((listmax - 5f) / 60f * (level - 15f)) + MinMission;
    }

    /// <summary>
    /// 主动放弃任务
    /// </summary>
    /// <param name="id"></param>
    public void AbortMission(int id)
    {
        // MissionFail uses its argument as a position in NowMissions, so the value passed here is
        // used as that position.
        MissionFail(id);
    }

    /// <summary>
    /// 检查进行中任务是否超时
    /// </summary>
    public void FinishTime()
    {
        // Nothing to check when no mission is active.
        if (_availableMissionData.NowMissions.Count <= 0)
            return;
        GameDateTime gamenow = GameMgr.Get<IGameTimer>().GetNow();
        for (int i = 0; i < _availableMissionData.NowMissions.Count; ++i)
        {
            if (gamenow > _availableMissionData.NowMissions[i].FinalTime)
            {
                // For each expired mission, the map window closes and a timeout notice opens
                // before the mission fails.
                if (NewMapUI.IsOpened())
                    NewMapUI.Close();
                _ = MonoSingleton<UIManager>.Instance.Open("DialogWindowUI", 0, "",
                    new DialogWindowUI.DialogWindowUIArg("Common_Inform", "MissionManager_TaskOutOfTime", null, "Common_Confirm", () => { }));
                MissionFail(i);
                // Stepping back after MissionFail removes the entry keeps the next mission from
                // being skipped.
                i--;
            }
        }
    }
    private void MissionFail(int i)
    {
        // Failure lowers status 6 by 2 and the mission's fraction friendliness by 10, then moves
        // the mission from active back to the pool.
        GameMgr.Get<IPeopleManager>().ChageStatus(false, 6, -2);
        GameMgr.Get<IFractionManager>().ChangeFractionFriendly(_availableMissionData.NowMissions[i].FractionID, -10, true);
        _availableMissionData.Missions.Add(_availableMissionData.NowMissions[i]);
        _availableMissionData.NowMissions.RemoveAt(i);
    }

    /// <summary>
    ///  检查进行中任务的目的地，到达后兑换奖励
    /// </summary>
    public void MissionEnd(int cityid)
    {
        for (int i = 0; i < _availableMissionData.NowMissions.Count; i++)
        {
            // A mission matches only on the current map and when its first CityId is the city
            // reached.
            if (_availableMissionData.NowMissions[i].mapId == Data.Instance.CurrentMap && _availableMissionData.NowMissions[i].CityId[0] == cityid)
            {
                //找到了未完成任务，兑换 打开对话框
                _ = MonoSingleton<UIManager>.Instance.Close("MissionWindow");
                // With too few goods, a dialog shows the needed count, the item name and the held
                // count, and the mission stays active.
                if (GameMgr.Get<IItemManager>().GetGoodsCout(_availableMissionData.NowMissions[i].Goods) < _availableMissionData.NowMissions[i].GoodsCount)
                {
                    // GetTableName's "Table_Column" result is split on '_'; e.g. id 5200 gives
                    // "Parts_Name", so table "Parts" and column "Name".
                    _ = MonoSingleton<UIManager>.Instance.Open("DialogWindowUI", 0, "",
                    new DialogWindowUI.DialogWindowUIArg("Common_Inform", string.Format(Singleton<Localization>.Instance.GetText("MissionManager_NoResource"), _availableMissionData.NowMissions[i].GoodsCount, Data.Instance.TableAgent.GetString(GetTableName(_availableMissionData.NowMissions[i].Goods).Split('_')[0], _availableMissionData.NowMissions[i].Goods.ToString(), GetTableName(_availableMissionData.NowMissions[i].Goods).Split('_')[1]), GameMgr.Get<IItemManager>().GetGoodsCout(_availableMissionData.NowMissions[i].Goods)), null, "Confirm_WoZhiDaoLe", () => { }));
                }
                else
                {
                    // When the fraction check for "2" passes, the payout is 1.2×; e.g. FinalReward
                    // 1300 pays 1560.
                    GameMgr.Get<IItemManager>().AddGoods(_availableMissionData.NowMissions[i].RewardType, (int)(_availableMissionData.NowMissions[i].FinalReward * (GameMgr.Get<IFractionManager>().CheckCurrentCityFractionOrder("2") ? 1.2f : 1f)));
                    GameMgr.Get<IItemManager>().DiscardGoods(_availableMissionData.NowMissions[i].Goods, _availableMissionData.NowMissions[i].GoodsCount);
                    FinishCity.Add(_availableMissionData.NowMissions[i].CityId[0]);
                    // The city is removed before the mission returns to the pool, so the pooled
                    // entry ends with no CityId.
                    _availableMissionData.NowMissions[i].CityId.RemoveAt(0);
                    // FinalReward ÷ 500, clamped to 3..12. E.g. 1300 → 2 → 3 and 7000 → 14 → 12.
                    // These points are added only under the fraction check; the flat 5 below is
                    // always added.
                    int politicPoint = _availableMissionData.NowMissions[i].FinalReward / 500;
                    politicPoint = Mathf.Clamp(politicPoint, 3, 12);
                    _ = MonoSingleton<UIManager>.Instance.Open("DialogWindowUI", 0, "",
                        new DialogWindowUI.DialogWindowUIArg("Common_Inform", 
                        string.Format(Singleton<Localization>.Instance.GetText("MissionManager_TaskComplete"), _availableMissionData.NowMissions[i].FinalReward, politicPoint, GameMgr.Get<IFractionManager>().CheckCurrentCityFractionOrder("2") ? Singleton<Localization>.Instance.GetText("MissionManager_featureOfChamber") : ""), null, "Confirm_WoZhiDaoLe", () => { }));
                    if (GameMgr.Get<IFractionManager>().CheckCurrentCityFractionOrder("2"))
                    {
                        GameMgr.Get<ITeamManager>().GetPoliticPoint().CurrentPoliticPoint += politicPoint;
                    }
                    GameMgr.Get<ITeamManager>().GetPoliticPoint().CurrentPoliticPoint += 5;
                    // Status 6 rises by 1 only while team morale is below 15.
                    if (GameMgr.Get<ITeamManager>().GetTeamMorality() < 15)
                        GameMgr.Get<IPeopleManager>().ChageStatus(true, 6, 1);// 欢欣度+1
                    GameMgr.Get<IFractionManager>().ChangeFractionFriendly(_availableMissionData.NowMissions[i].FractionID, 2, true);
                    _availableMissionData.Missions.Add(_availableMissionData.NowMissions[i]);
                    _availableMissionData.NowMissions.RemoveAt(i);
                    // Stepping back keeps the loop from skipping the next active mission after
                    // removal.
                    i--;
                }
            }
        }
    }
    /// <summary>
    /// 输入一个物品uid 输出物品所在的表名
    /// </summary>
    /// <param name="ID"></param>
    /// <returns></returns>
    public string GetTableName(int ID)
    {
        // The returned name is "Table_Column". Ranges: below 3000 is Objects, 5000–6000 Parts,
        // 9000–10000 Equip, 11000–12000 GameMaterials, all bounds inclusive; any other id gives
        // "".
        string tableName = "";
        if (ID < 3000)
        {
            tableName = "Objects_Name";
        }
        else if (ID >= 5000 && ID <= 6000)
        {
            tableName = "Parts_Name";
        }
        else if (ID >= 9000 && ID <= 10000)
        {
            tableName = "Equip_Name";
        }
        else if (ID >= 11000 && ID <= 12000)
        {
            tableName = "GameMaterials_Name";
        }

        return tableName;
    }

    private bool CheckMissionCityHighlight(MapTrigger trigger)
    {
        // Highlights a city trigger when some active mission on the current map has it as first
        // destination.
        return trigger.TriggerController is TriggerCity && _availableMissionData.NowMissions.Exists(m => m.CityId[0] == (trigger.TriggerController as TriggerCity).CityId && m.mapId == Data.Instance.CurrentMap);
    }

    /// <summary>
    /// 随机一个任务
    /// 读表_配置任务
    /// </summary>
    public int PickMissionId()
    {
        // Candidates are pool missions that are not active and are either not self-prepared or
        // reached once the day count hits SelfPrepareDay.
        List<Mission> cantpickmission = new List<Mission>();
        // The returned value is not used here.
        MathUtil.GetSeedFromPool(0, _availableMissionData.Missions.Count, _availableMissionData.MissionIDSeed);
        foreach (var m in _availableMissionData.Missions)
        {
            if (!_availableMissionData.NowMissions.Contains(m))
            {
                if (!m.SelfPrepare || GameMgr.Get<IGameTimer>().GetNow().Days >= Data.Instance.TableAgent.GetInt("Base", "SelfPrepareDay", "Value"))
                {
                    cantpickmission.Add(m);
                }
            }
        }
        if (cantpickmission.Count == 0)
        {
            // With no candidate, a dialog shows the pool size and -1 is returned.
            _ = MonoSingleton<UIManager>.Instance.Open("DialogWindowUI", 0, "",
                    new DialogWindowUI.DialogWindowUIArg("Common_Inform", "MissionManager_BUG!" + GameMgr.Get<MissionManager>()._availableMissionData.Missions.Count, null, "MissionManager_Hurry", () => { }));
            return -1;
        }
        else
        {
            int uid = MathUtil.GetSeedFromPool(0, cantpickmission.Count, _availableMissionData.MissionIDSeed);
            return cantpickmission[uid].Id;
        }
    }

    public int ClosetMissionID()
    {
        int id = 0;
        // Returns the position, not the Id, of the active mission with the earliest FinalTime. It
        // returns 0 when none is active.
        GameDateTime time = new GameDateTime { Days = 99999 };
        for (int i = 0; i < _availableMissionData.NowMissions.Count; i++)
        {
            if (_availableMissionData.NowMissions[i].FinalTime < time)
            {
                time = _availableMissionData.NowMissions[i].FinalTime;
                id = i;
            }
        }
        return id;
    }

    public bool ExistAvailableMission()
    {
        // True while the pool is non-empty and at most three missions are active, so accepting can
        // make a fourth.
        return _availableMissionData.Missions.Count > 0 && _availableMissionData.NowMissions.Count <= 3;
    }

    public void AddMission(Mission m)
    {
        //提示窗口
        _ = MonoSingleton<UIManager>.Instance.Open("DialogWindowUI", 0, "",
            new DialogWindowUI.DialogWindowUIArg("Common_Inform", "MissionManager_GetTask", null, "Common_Confirm", () =>
            {
                if (!m.SelfPrepare)
                    GameMgr.Get<IItemManager>().AddGoods(m.Goods, m.GoodsCount);
            }));

        _availableMissionData.NowMissions.Add(m);
        // The pool entry is removed only when the pool still holds a mission with this Id.
        if (GameMgr.Get<IMissionManager>().CheckMissionIDLegal(m.Id))
        {
            _availableMissionData.Missions.Remove(m);
        }
    }

    public bool CheckMissionIDLegal(int missionID)
    {
        for (int i = 0; i < _availableMissionData.Missions.Count; i++)
        {
            if (missionID == _availableMissionData.Missions[i].Id)
            {
                return true;
            }
        }
        return false;
    }
}

/// <summary>
/// Event data carrying the id of an accepted mission.
/// </summary>
class PlayerAcceptMissionArg : EventArgs
{
    public int MissionId;
}

/// <summary>
/// 存道具类
/// </summary>
public class TempMission : MonoBehaviour
{
    /// <summary>
    /// All three fields are set together by the constructor below.
    /// </summary>
    public int id;
    public Vector3 position;
    public bool hascompleted;

    public TempMission(int _id, Vector3 pos, bool _hascompleted)
    {
        id = _id;
        position = pos;
        hascompleted = _hascompleted;
    }
}
