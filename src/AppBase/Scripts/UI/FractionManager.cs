/*
 * Tracks which faction the player belongs to and a friendliness value for each faction. For cities
 * that carry a CityFractionData module, it also tracks influence points per faction. All of this
 * lives in FractionData, so it is saved with the game. Friendliness is a list indexed by faction
 * number, padded in Awake to the Fraction table size, and that list's length decides which faction
 * IDs count as valid everywhere else. Influence lists are created on first lookup with random
 * values, and a city's controller is the faction holding the most points. Joining, leaving, bar
 * news and faction-paid purchases combine these values and report through hints or a confirm
 * dialog.
 */
using System;
using System.Collections.Generic;
using App.Common;
using IxraTor.Core;
using IxraTor.Utilities;
using UnityEngine;

/// <summary>
/// 派系管理：派系（Fraction表）、玩家与各派系的友好度、加入与退出派系、势力城市中各派系的影响力与城市的控制者
/// </summary>
public class FractionManager : LogicModuleBase, IFractionManager
{
    /// <summary>
    /// 没有派系（城市无控制者、人物不属于任何派系）
    /// </summary>
    private const string NoFraction = "-1";

    /// <summary>
    /// Bounds that ChangeFractionFriendly clamps every friendliness change to.
    /// </summary>
    private const int MinFriendly = -100;
    private const int MaxFriendly = 100;

    /// <summary>
    /// 加入派系需要的友好度（关系良好）
    /// </summary>
    private const int JoinNeedFriendly = 30;

    /// <summary>
    /// 加入派系时该派系友好度的增加
    /// </summary>
    private const int JoinFriendlyAdd = 20;

    /// <summary>
    /// 退出派系时该派系友好度的减少
    /// </summary>
    private const int LeaveFriendlyCost = 30;

    /// <summary>
    /// 势力城市初见时各派系影响力点数的上限（0到该值随机）
    /// </summary>
    private const int InitInfluenceMax = 100;

    /// <summary>
    /// 派系代付时每多少钱消耗1点友好度
    /// </summary>
    private const int PricePerFriendly = 100;

    /// <summary>
    /// Registered in Awake; every method below reads and writes this shared saved state.
    /// </summary>
    private FractionData _fractionData;

    /// <summary>
    /// 派系数据是否读自存档
    /// </summary>
    private bool _fromSave;

    #region 初始化

    public override void Awake()
    {
        base.Awake();
        // The result of RegisterData is kept so Init can tell a loaded save from a new game.
        _fromSave = RegisterData(out _fractionData);
        int count = FractionIds.Count;
        // Padding with zeros lets a save made when the table had fewer factions gain entries for
        // new ones; the list is never shortened here.
        while (_fractionData.AllFractionFriendly.Count < count)
        {
            _fractionData.AllFractionFriendly.Add(0);
        }
    }

    public override void Init()
    {
        base.Init();
        // 新游戏直接带着固定人物出发时（不经过选人界面），按该人物的派系友好度开始
        if (!_fromSave)
        {
            List<Personal> team = GameMgr.Get<IPeopleManager>().Getpeople().NowPeople;
            if (team != null && team.Count > 0)
            {
                // Only the first team member's People row is used; FractionFriendly is a
                // '|'-separated list by faction index, e.g. "10|-20|0" gives factions 0, 1 and 2
                // the values 10, -20 and 0.
                string friendly = MonoSingleton<Data>.Instance.TableAgent.GetString("People", team[0].PeopleID.ToString(), "FractionFriendly");
                string[] values = friendly.Split('|');
                for (int i = 0; i < values.Length && i < _fractionData.AllFractionFriendly.Count; i++)
                {
                    // Entries that don't parse keep the zero set in Awake, and values beyond the
                    // list's length are ignored.
                    if (int.TryParse(values[i], out int value))
                    {
                        _fractionData.AllFractionFriendly[i] = value;
                    }
                }
            }
        }
    }

    #endregion

    #region 派系

    /// <summary>
    /// 所有派系ID（Fraction表的主键，从0开始连续）
    /// </summary>
    private List<string> FractionIds
    {
        // Only its count is used, in Awake, to size the friendliness list.
        get { return MonoSingleton<Data>.Instance.TableAgent.CollectKey1("Fraction"); }
    }

    /// <summary>
    /// 派系ID对应的序号，不是派系时返回false
    /// </summary>
    private bool TryGetIndex(string fractionId, out int index)
    {
        // Valid IDs are decimal integers within the friendliness list's length; with 3 factions
        // "2" passes while "3", "-1" and "abc" fail, so NoFraction never passes.
        return int.TryParse(fractionId, out index) && index >= 0 && index < _fractionData.AllFractionFriendly.Count;
    }

    public FractionData fractionData()
    {
        return _fractionData;
    }

    public int GetCurrentFraction()
    {
        return _fractionData.CurrentFraction;
    }

    public string GetFractionName(string fractionId)
    {
        // Invalid IDs, including "-1" for a city with no controller, get the localized none text
        // instead of a table lookup.
        if (!TryGetIndex(fractionId, out _))
        {
            return Localization.Instance.GetText("Key_None");
        }
        return MonoSingleton<Data>.Instance.TableAgent.GetString("Fraction", fractionId, "Name");
    }

    /// <summary>
    /// 派系对玩家的态度（友好度），不是派系时为0
    /// </summary>
    public int GetFractionAttitude(string fractionId)
    {
        return TryGetIndex(fractionId, out int index) ? _fractionData.AllFractionFriendly[index] : 0;
    }

    public void ChangeFractionFriendly(string fractionId, int value, bool hint = true)
    {
        if (!TryGetIndex(fractionId, out int index) || value == 0)
        {
            return;
        }
        int before = _fractionData.AllFractionFriendly[index];
        // Example: before 90 and value +20 clamps to 100, so change is 10 and the hint shows
        // "+10"; at a bound a further push changes nothing and no hint appears.
        _fractionData.AllFractionFriendly[index] = Mathf.Clamp(before + value, MinFriendly, MaxFriendly);
        int change = _fractionData.AllFractionFriendly[index] - before;
        if (hint && change != 0)
        {
            Singleton<MessageManager>.Instance.Get<HintType>(true).DispatchMessage(HintType.CommonHint, this,
                new HintMessage(Localization.Instance.Format("FractionManager_FriendlyChange", GetFractionName(fractionId), Signed(change))), true);
        }
    }

    /// <summary>
    /// 加入派系：需要该派系友好度达到关系良好，加入后友好度上升
    /// </summary>
    public void ParticipantFraction(string fractionId)
    {
        // Does nothing for an invalid ID or while the player already has a faction, so switching
        // requires LeaveFraction first.
        if (!TryGetIndex(fractionId, out int index) || _fractionData.CurrentFraction != -1)
        {
            return;
        }
        if (GetFractionAttitude(fractionId) < JoinNeedFriendly)
        {
            ShowInform(Localization.Instance.Format("FractionManager_JoinRefused", GetFractionName(fractionId), JoinNeedFriendly.ToString()));
            return;
        }
        // The stored index equals the faction ID, since valid IDs parse directly to indices.
        _fractionData.CurrentFraction = index;
        // Passes false so the bonus raises no separate hint; only the joined dialog is shown.
        ChangeFractionFriendly(fractionId, JoinFriendlyAdd, false);
        ShowInform(Localization.Instance.Format("FractionManager_Joined", GetFractionName(fractionId)));
        RefreshFractionPanel();
    }

    /// <summary>
    /// 退出所属派系：该派系友好度下降
    /// </summary>
    public void LeaveFraction()
    {
        if (_fractionData.CurrentFraction == -1)
        {
            return;
        }
        // The ID is captured before CurrentFraction is reset, since afterwards only -1 remains.
        string fractionId = _fractionData.CurrentFraction.ToString();
        _fractionData.CurrentFraction = -1;
        ChangeFractionFriendly(fractionId, -LeaveFriendlyCost, false);
        ShowInform(Localization.Instance.Format("FractionManager_Left", GetFractionName(fractionId)));
        RefreshFractionPanel();
    }

    /// <summary>
    /// 派系界面开着时按新的数据重新显示
    /// </summary>
    private void RefreshFractionPanel()
    {
        // Only an open panel is redrawn; OnDisplay is called with null args.
        UIBase panel = MonoSingleton<UIManager>.Instance.GetUI("FractionPanel");
        if (panel != null)
        {
            panel.OnDisplay(null);
        }
    }

    #endregion

    #region 城市控制与影响力

    /// <summary>
    /// 城市中各派系的影响力点数；不是势力城市时为null。初次查看时随机生成并存档
    /// </summary>
    private List<int> GetInfluence(CityData city, int mapId)
    {
        // Cities without a CityFractionData module get no influence entry, and callers treat null
        // as no controller.
        if (city == null || !city.Modules.Exists(m => m is CityFractionData))
        {
            return null;
        }
        // Combines map and city, e.g. map 2 city 15 gives "2_15", so equal city IDs on different
        // maps stay separate.
        string key = mapId + "_" + city.CityId;
        if (!_fractionData.CityInfluence.TryGetValue(key, out List<int> influence))
        {
            influence = new List<int>();
            _fractionData.CityInfluence[key] = influence;
        }
        // Also pads lists made before more factions existed; the integer Random.Range excludes its
        // max, hence +1 for values 0 to 100 inclusive.
        while (influence.Count < _fractionData.AllFractionFriendly.Count)
        {
            influence.Add(UnityEngine.Random.Range(0, InitInfluenceMax + 1));
        }
        return influence;
    }

    private List<int> GetInfluence(CityData city)
    {
        return GetInfluence(city, MonoSingleton<Data>.Instance.CurrentMap);
    }

    /// <summary>
    /// 城市的控制派系：影响力最大的派系；不是势力城市时为"-1"
    /// </summary>
    private string GetController(List<int> influence)
    {
        if (influence == null)
        {
            return NoFraction;
        }
        // Strict greater-than gives ties to the lowest index, e.g. [40, 70, 70] yields "1"; an
        // empty list leaves -1 and returns "-1".
        int controller = -1;
        for (int i = 0; i < influence.Count; i++)
        {
            if (controller == -1 || influence[i] > influence[controller])
            {
                controller = i;
            }
        }
        return controller.ToString();
    }

    public string GetCurrentCityController(CityData city)
    {
        return GetController(GetInfluence(city));
    }

    public string GetCurrentCityController(int cityId, int mapId = -1)
    {
        // -1 stands for the current map.
        if (mapId == -1)
        {
            mapId = MonoSingleton<Data>.Instance.CurrentMap;
        }
        // If the lookup leaves city null, GetInfluence returns null and the result is "-1".
        GameMgr.Get<ICityManager>().FindCity(cityId, mapId, out CityData city);
        return GetController(GetInfluence(city, mapId));
    }

    /// <summary>
    /// 可否执行派系行为：玩家属于该派系，且当前城市由该派系控制
    /// </summary>
    public bool CheckCurrentCityFractionOrder(string order)
    {
        // Compared as strings, so order must be a faction index in decimal form.
        if (_fractionData.CurrentFraction.ToString() != order)
        {
            return false;
        }
        GameMgr.Get<ICityManager>().TryGetCurrent(out CityData city);
        return GetCurrentCityController(city) == order;
    }

    /// <summary>
    /// 各派系影响力所占比例（键为派系ID），不是势力城市时都为0
    /// </summary>
    public void GetFractionInfectionPercentage(CityData city, out Dictionary<string, float> percentages)
    {
        percentages = new Dictionary<string, float>();
        List<int> influence = GetInfluence(city);
        int total = 0;
        if (influence != null)
        {
            foreach (int point in influence)
            {
                total += point;
            }
        }
        // Example: influence [20, 30, 50] gives total 100 and shares 0.2, 0.3 and 0.5 under keys
        // "0", "1" and "2". With no influence or a zero total, every faction maps to 0 and
        // influence is never indexed.
        for (int i = 0; i < _fractionData.AllFractionFriendly.Count; i++)
        {
            percentages[i.ToString()] = total > 0 ? (float)influence[i] / total : 0f;
        }
    }

    public void ChangeFractionInfection(CityData city, string fractionId, int value, bool hint = true)
    {
        List<int> influence = GetInfluence(city);
        if (influence == null || !TryGetIndex(fractionId, out int index))
        {
            return;
        }
        int before = influence[index];
        // Points floor at 0 with no upper bound, and the hint shows the applied change; e.g. 10
        // lowered by 25 ends at 0 and shows "-10".
        influence[index] = Mathf.Max(0, before + value);
        if (hint && influence[index] != before)
        {
            Singleton<MessageManager>.Instance.Get<HintType>(true).DispatchMessage(HintType.CommonHint, this,
                new HintMessage(Localization.Instance.Format("FractionManager_InfluenceChange", city.CityName, GetFractionName(fractionId), Signed(influence[index] - before))), true);
        }
    }

    public int GetInfluencePoint(CityData city, int fractionId)
    {
        List<int> influence = GetInfluence(city);
        // Takes the index as an int and checks it against the influence list, returning 0 outside
        // it or for cities with no influence.
        return influence != null && fractionId >= 0 && fractionId < influence.Count ? influence[fractionId] : 0;
    }

    #endregion

    #region 消息与交易

    /// <summary>
    /// 在酒吧打听派系消息：随机一个本地图的势力城市，说出其控制派系与影响力
    /// </summary>
    public void GetFractionNews()
    {
        var cities = new List<CityData>();
        foreach (MapTrigger trigger in GameMgr.Get<IMapSystem>().GetCurrentMap().TriggerList)
        {
            // Looking up influence here also creates and stores random influence for faction
            // cities not seen before.
            if (trigger.TriggerController is TriggerCity triggerCity && GetInfluence(triggerCity.City) != null)
            {
                cities.Add(triggerCity.City);
            }
        }
        if (cities.Count == 0)
        {
            ShowInform(Localization.Instance.GetText("FractionManager_NoNews"));
            return;
        }
        CityData city = cities[UnityEngine.Random.Range(0, cities.Count)];
        string controller = GetCurrentCityController(city);
        GetFractionInfectionPercentage(city, out Dictionary<string, float> percentages);
        // The share is printed as a percentage with one decimal, e.g. 0.345 becomes "34.5".
        ShowInform(Localization.Instance.Format("FractionManager_News", city.CityName, GetFractionName(controller), (percentages[controller] * 100f).ToString("0.0")));
    }

    /// <summary>
    /// 交易前：在所属派系控制的城市买东西时，可以让派系代付（消耗友好度），否则自己付钱
    /// </summary>
    public void BuyStop(int price, bool isBuy, Action paidByOthers, Action pay)
    {
        GameMgr.Get<ICityManager>().TryGetCurrent(out CityData city);
        string controller = GetCurrentCityController(city);
        // Integer division with a floor of 1: price 250 costs 2 friendliness, and price 50 still
        // costs 1.
        int cost = Mathf.Max(1, price / PricePerFriendly);
        // Goes straight to paying oneself in any of these cases: when selling, in a city with no
        // controller, when the player is not in the controlling faction, or when friendliness
        // can't cover the cost.
        if (!isBuy || controller == NoFraction || _fractionData.CurrentFraction.ToString() != controller || GetFractionAttitude(controller) < cost)
        {
            pay?.Invoke();
            return;
        }
        // The first button deducts the friendliness with a hint and then runs paidByOthers; the
        // second runs pay and changes nothing.
        MonoSingleton<UIManager>.Instance.Open("DialogWindowUI", 0, "", new DialogWindowUI.DialogWindowUIArg("Common_Inform",
            Localization.Instance.Format("FractionManager_PaidByFraction", GetFractionName(controller), price.ToString(), cost.ToString()), null,
            "FractionManager_LetFractionPay", "FractionManager_PayMyself", () =>
            {
                ChangeFractionFriendly(controller, -cost);
                paidByOthers?.Invoke();
            }, () =>
            {
                pay?.Invoke();
            }));
    }

    #endregion

    /// <summary>
    /// Prefixes '+' only for positive values: 5 gives "+5", -3 gives "-3", 0 gives "0".
    /// </summary>
    private static string Signed(int value)
    {
        return (value > 0 ? "+" : "") + value;
    }

    private static void ShowInform(string text)
    {
        // Opens the common dialog with the given text and a single confirm button.
        MonoSingleton<UIManager>.Instance.Open("DialogWindowUI", 0, "", new DialogWindowUI.DialogWindowUIArg("Common_Inform", text, null, "Common_Confirm"));
    }
}
