/*
 * Trade panel that works out which city to show from its display argument, loads that city's
 * SelfCity record for the map, generates trade partner cities and then fills the panel. The
 * argument is either a city id or id_map, and id 0 means the current city. A failed lookup or a
 * city without people opens an inform dialog and closes the panel before anything is drawn.
 * InitPannel writes the production text, rebuilds one item per partner that needs goods, and wires
 * sign and cancel buttons that change the contract and rebuild the panel.
 */
using IxraTor.Core;
using IxraTor.Utilities;
using UnityEngine;
using UnityEngine.UI;
using static DialogWindowUI;

/// <summary>
/// 交易面板
/// </summary>
public class TradePanel : UIBase
{

    /// <summary>
    /// OnDisplay replaces this with the record returned by ISelfCityManager for the chosen city and
    /// map.
    /// </summary>
    private SelfCity selfCity = new SelfCity();

    /// <summary>
    /// 地图位置
    /// </summary>
    private int map;

    /// <summary>
    /// 打开Ui时调用
    /// </summary>
    /// <param name="args">传入参数</param>
    public override void OnDisplay(object args)
    {
        base.OnDisplay(args);
        // The current map is the default and is overridden only when the argument carries a map
        // part.
        map = MonoSingleton<App.Common.Data>.Instance.CurrentMap; //初始位置的地图位置

        // Splitting on underscore: "12_3" gives two parts, so Type becomes "12" and map becomes 3.
        // "12" alone keeps the current map, and any other part count, such as "1_2_3", uses the
        // whole string as Type.
        if (args.ToString().Split('_').Length == 2)//是否有地图数据
        {
            Type = args.ToString().Split('_')[0];//城市id
            map = int.Parse(args.ToString().Split('_')[1]);//地图位置
        }
        else Type = args.ToString();

        CityData initCityData;
        // Type "0" takes the current city from TryGetCurrent, which does not use the map value.
        if (Type == "0")//打开的是自己的面板
        {
            GameMgr.Get<ICityManager>().TryGetCurrent(out initCityData);

        }
        else//打开的是交易城市的面板
        {
            GameMgr.Get<ICityManager>().FindCity(int.Parse(Type), map, out initCityData);
            // The return keeps the rest of setup from running when the city is missing.
            if (initCityData == null)//在该城市找不到
            {
                MonoSingleton<UIManager>.Instance.Open("DialogWindowUI", 0, "", new DialogWindowUIArg("Common_Inform", Singleton<Localization>.Instance.GetText("TradePanel_CityNotFound"), null, "Common_Confirm", "Common_Cancel", () => { }));
                // 查找不到相应城市
                MonoSingleton<UIManager>.Instance.Close(this);
                return;
            }
        }
        // The SelfCity record is keyed by both city id and map, so the same city on another map
        // can give a different record or none.
        selfCity = GameMgr.Get<ISelfCityManager>().GetCityData(initCityData.CityId, map);

        if (selfCity == null)
        {
            MonoSingleton<UIManager>.Instance.Open("DialogWindowUI", 0, "", new DialogWindowUIArg("Common_Inform", Singleton<Localization>.Instance.GetText("TradePanel_CityNotInTheMap"), null, "Common_Confirm", "Common_Cancel", () => { }));
            // selfCity不存在与该地图，拒绝交易
            MonoSingleton<UIManager>.Instance.Close(this);
            return;
        }

        // A people count of zero or less rejects trading with a dialog.
        if (selfCity.GetCityPeople("").Count <= 0)//当前城市无人
        {
            MonoSingleton<UIManager>.Instance.Open("DialogWindowUI", 0, "", new DialogWindowUIArg("Common_Inform", Singleton<Localization>.Instance.GetText("TradePanel_NoPeopleInCity"), null, "Common_Confirm", "Common_Cancel", () => { }));
            MonoSingleton<UIManager>.Instance.Close(this);
            return;
        }

        // Partners are generated before InitPannel because it reads selfCity.TradeCityDatas to
        // build the item list.
        GameMgr.Get<ISelfCityManager>().GenerateTradeCities(initCityData, selfCity, map);

        InitPannel(initCityData);
    }

    /// <summary>
    /// 定义面板类型 0 代表自己， 其余的代表城市Id
    /// </summary>
    private string Type = "0";

    /// <summary>
    /// 初始化面板数据
    /// </summary>
    /// <param name="cityData"></param>
    private void InitPannel(CityData cityData)
    {
        //初始化面板数据
        OutputText(cityData);
        // TraderDatas rebuilds the partner list from scratch, so InitPannel can be called again
        // after a sign or cancel to refresh the whole panel.
        TraderDatas(cityData);

        // Listeners are removed before adding because InitPannel runs again after each sign or
        // cancel. Without the removal, every refresh would stack another close handler.
        _gos["Close"].GetComponent<Button>().onClick.RemoveAllListeners();
        _gos["Close"].GetComponent<Button>().onClick.AddListener(() =>
        {
            MonoSingleton<UIManager>.Instance.Close(this);
        });

        //交易时金钱交涉
        Get<Toggle>("TradeMoney").isOn = selfCity.TradeByMoney;
        // isOn is set before the handlers are replaced, so any change event reaches only the old
        // handler, which writes the same value back. The single new handler is added afterwards.
        Get<Toggle>("TradeMoney").onValueChanged.RemoveAllListeners();
        Get<Toggle>("TradeMoney").onValueChanged.AddListener(ToggleChange);
    }

    /// <summary>
    /// 交易时是否要金钱
    /// </summary>
    /// <param name="value"></param>
    private void ToggleChange(bool value)//开关变化时
    {
        // Stores the toggle state in the selfCity record loaded in OnDisplay.
        selfCity.TradeByMoney = value;
    }

    /// <summary>
    /// 设置当前城市的输出
    /// </summary>
    /// <param name="cityData"></param>
    void OutputText(CityData cityData)//设置当前城市的输出
    {
        // Looks the SelfCity record up again by city id and map instead of using the selfCity
        // field, so both must resolve to the same record.
        _gos["OutputDes"].GetComponent<Text>().text = Singleton<Localization>.Instance.GetText("TradePanel_CityProduction") +
            GameMgr.Get<ISelfCityManager>().GetCityData(cityData.CityId, map).GetOutputText("Objects");
    }

    /// <summary>
    /// 设置相临城市的需求
    /// </summary>
    /// <param name="cityData"></param>

    void TraderDatas(CityData cityData)//设置相临城市的需求
    {
        // Old items are destroyed first so a refresh does not duplicate them. Unity defers Destroy
        // until the end of the frame, so old items still exist while new ones are added.
        foreach (Transform item in _gos["TradeCityBG"].transform.Find("Viewport/Content"))
        {
            Destroy(item.gameObject);
        }
        for (int i = 0; i < selfCity.TradeCityDatas.Count; i++)
        {
            // The button closures below capture TD, so each button acts on its own partner entry.
            TradeCityData TD = selfCity.TradeCityDatas[i];

            string CityWeekNeedTitle = Singleton<Localization>.Instance.GetText("TradePanel_WeekNeedProduction");//根据CityId查询当前cityDatta中的需求城市 设置需求城市的名字
            string CityWeekNeedText = "";
            // Stays true unless some needed good has a nonzero amount. Partners that need nothing
            // get no item.
            bool isLikedNothing = true;//标示城市啥也不需要

            foreach (int item in selfCity.TradeCityDatas[i].NeedGoods.Keys)
            {
                //城市需对方需求物品
                if (selfCity.TradeCityDatas[i].NeedGoods[item] != 0)
                {
                    isLikedNothing = false;
                    // The NeedGoods key is a Shop id: its Object_ID column gives the Objects row
                    // whose Name is shown.
                    CityWeekNeedText += MonoSingleton<App.Common.Data>.Instance.TableAgent.GetString("Objects", MonoSingleton<App.Common.Data>.Instance.TableAgent.GetString("Shop", item.ToString(), "Object_ID"), "Name");
                    // The shown range is the need plus or minus 20 percent, rounded, with an
                    // offset of at least 1 and a lower end floored at 0. A need of 10 gives 8~12;
                    // a need of 2 rounds 0.4 to 0, so the offset becomes 1 and the range shows
                    // 1~3.
                    float offsetValue = selfCity.TradeCityDatas[i].NeedGoods[item] * 0.2f;
                    if (Mathf.RoundToInt(offsetValue) == 0)
                    {
                        offsetValue = 1;
                    }
                    CityWeekNeedText += ":" + (selfCity.TradeCityDatas[i].NeedGoods[item] - Mathf.RoundToInt(offsetValue) < 0 ? 0 : selfCity.TradeCityDatas[i].NeedGoods[item] - Mathf.RoundToInt(offsetValue)) + "~" + (selfCity.TradeCityDatas[i].NeedGoods[item] + Mathf.RoundToInt(offsetValue));
                    CityWeekNeedText += "   ";
                    // The low price depends on the good and on this partner's distance.
                    CityWeekNeedText += Singleton<Localization>.Instance.GetText("TradePanel_LowPrice") + GameMgr.Get<ISelfCityManager>().GetTradePrice(item.ToString(), selfCity.TradeCityDatas[i].Distance) + "\n";
                }
            }
            if (!isLikedNothing)
            {
                GameObject go = Singleton<ResourceManager>.Instance.Instantiate("Prefabs/UI/TraderItem", _gos["TradeCityBG"].transform.Find("Viewport/Content"));
                // Partners that need nothing are skipped, so item positions in the list need not
                // match TradeCityDatas indices.
                CityData TradeCityData = selfCity.TradeCityDatas[i].TradeCity;//通过数据找到相应的城市
                go.transform.Find("Title").GetComponent<Text>().text = TradeCityData.CityName;
                go.transform.Find("Scroll View/Viewport/Content/Info/Title").GetComponent<Text>().text = CityWeekNeedTitle;
                go.transform.Find("Scroll View/Viewport/Content/Info/Text").GetComponent<Text>().text = CityWeekNeedText;
                string text = "";
                text += Singleton<Localization>.Instance.GetText("Common_CityController") + selfCity.TradeCityDatas[i].CityOwner + "\n";
                text += Singleton<Localization>.Instance.GetText("TradePanel_PartyFriendly") + selfCity.TradeCityDatas[i].CityOwnerFriendShip + "\n";
                // The "0" format shows the distance rounded to no decimals.
                text += Singleton<Localization>.Instance.GetText("TradePanel_CityDistance") + selfCity.TradeCityDatas[i].Distance.ToString("0") + "\n";

                go.transform.Find("Main/Text").GetComponentInChildren<Text>().text = text;
                // The label reflects Signed when the item is built and stays current because every
                // change calls InitPannel.
                go.transform.Find("Button").GetComponentInChildren<Text>().text = selfCity.TradeCityDatas[i].Signed ? Singleton<Localization>.Instance.GetText("TradePanel_CancelTrade") : Singleton<Localization>.Instance.GetText("TradePanel_SignTrade");

                //是否已经签订合约
                go.transform.Find("Button").GetComponent<Button>().onClick.RemoveAllListeners();
                go.transform.Find("Button").GetComponent<Button>().onClick.AddListener(() =>
                {
                    // If the entry is unsigned, confirming signs it through SignCity. If it is
                    // signed, confirming only clears TD.Signed on this entry. Both paths rebuild
                    // the panel so the labels match.
                    if (!TD.Signed)
                    {
                        MonoSingleton<UIManager>.Instance.Open("DialogWindowUI", 0, "", new DialogWindowUIArg("Common_Inform", Singleton<Localization>.Instance.GetText("TradePanel_SignConfirm"), null, "Common_Confirm", "Common_Cancel", () =>
                        {
                            GameMgr.Get<ISelfCityManager>().SignCity(cityData, TradeCityData, map, false);//自己签订的都是自动更新的
                            InitPannel(cityData);
                        }));
                        return;
                    }
                    MonoSingleton<UIManager>.Instance.Open("DialogWindowUI", 0, "", new DialogWindowUIArg("Common_Inform", Singleton<Localization>.Instance.GetText("TradePanel_CancelConfirm"), null, "Common_Confirm", "Common_Cancel", () =>
                    {
                        TD.Signed = false;
                        InitPannel(cityData);
                    }));
                });

                go.transform.Find("CheckDetail").GetComponent<Button>().onClick.RemoveAllListeners();
                go.transform.Find("CheckDetail").GetComponent<Button>().onClick.AddListener(() =>
                {
                    // CityWeekNeedTitle and CityWeekNeedText are declared inside the loop, so each
                    // detail button shows its own partner's needs.
                    MonoSingleton<UIManager>.Instance.Open("DialogWindowUI", 0, "", new DialogWindowUIArg(CityWeekNeedTitle, CityWeekNeedText, null, "Common_Confirm", (System.Action)null));
                });
            }

        }
    }
}
