/*
 * Runs a barter screen with one trader. OnDisplay takes the trader ID and resets two dictionaries
 * that map item ID to chosen count: one for what the player sells, taken from the "Default" item
 * data, and one for what they buy, taken from the trader's stock. It then builds a row list for
 * each side. Clicking a row opens an amount panel. On Confirm, the slider fraction times that
 * item's stock is stored as the count, and that side's list is rebuilt. Every frame, Update asks
 * the trade manager for a value rate and shows it as a percentage and a line of dialogue. The buy
 * button spends game time and rolls the rate against a random number: on success the trade manager
 * performs the exchange and the window closes; otherwise a refusal dialog opens.
 */
using System;
using System.Collections.Generic;
using IxraTor.Core;
using IxraTor.Utilities;
using UnityEngine;
using UnityEngine.UI;
using Object = UnityEngine.Object;

/// <summary>
/// 交易界面
/// </summary>
public class BargainWindow : UIBase
{

    #region 属性 成员 和方法

    /// <summary>
    /// Sell-side picks, as item ID to count; recreated on every OnDisplay, so picks never carry
    /// over between openings.
    /// </summary>
    private Dictionary<int, int> TradeSellContent;
    private Dictionary<int, int> TradeBuyContent;
    /// <summary>
    /// Set from OnDisplay's argument; chooses the trader's stock and portrait and is passed to
    /// every rate and trade call.
    /// </summary>
    public int CurrentTraderID;
    private Slider slider;
    /// <summary>
    /// Stock of the item whose amount panel is open; the slider value times this gives the chosen
    /// count in ChangeCount, Update and the panel's Confirm.
    /// </summary>
    private int _totalCount;

    #endregion


    #region 生命周期

    private void Awake()
    {
        // The slider is cached once; its value is read as a 0 to 1 fraction of _totalCount.
        slider = Get<Slider>("Slider");
    }

    #endregion

    #region 公开函数

    public override void OnDisplay(object args)
    {
        // args must be a boxed int; any other type throws on unboxing.
        CurrentTraderID = (int)args;
        TradeSellContent = new Dictionary<int, int>();
        TradeBuyContent = new Dictionary<int, int>();
        CollectObject();
        // Both lists are built after the dictionaries are emptied, so every dealing-quantity label
        // starts at 0.
        SetChooseList(true);
        SetChooseList(false);
        _gos["ChooseAmountPanel"].SetActive(false);
        _gos["HeroImage"].GetComponent<Image>().sprite = Singleton<ResourceManager>.Instance.Load<Sprite>("Pic/Hero/" + GameMgr.Get<IPeopleManager>().GetPeopleByID(CurrentTraderID).ImageId);
        // The window is reused, so old listeners are removed first; otherwise each display would
        // stack another Close or Trade handler.
        _gos["Buttons"].transform.Find("ButtonCancle").GetComponent<Button>().onClick.RemoveAllListeners();
        _gos["Buttons"].transform.Find("ButtonCancle").GetComponent<Button>().onClick.AddListener(() => { Close(); });
        _gos["Buttons"].transform.Find("ButtonBuy").GetComponent<Button>().onClick.RemoveAllListeners();
        _gos["Buttons"].transform.Find("ButtonBuy").GetComponent<Button>().onClick
            .AddListener(() => { Trade(TradeSellContent, TradeBuyContent, CurrentTraderID); });
        base.OnDisplay(args);
    }

    #endregion

    #region 事件处理（主要是按钮等控件上关联的事件）

    /// <summary>
    /// 关闭
    /// </summary>
    void Close()
    {
        MonoSingleton<UIManager>.Instance.Close(this);
    }

    /// <summary>
    /// 刷新交易包(包括购买的和出售的)
    /// </summary>
    /// <param name="TradeContent">交易物品和数量的字典,表示物品ID和数量</param>
    /// <param name="ID">物品的ID</param>
    /// <param name="Count">物品的数量</param>
    private void UpdateTrade(Dictionary<int,int> TradeContent , int ID , int Count)
    {
        // The count is replaced, not added to: picking 3 and then 5 of an item leaves 5. A count
        // of 0 stays as an entry.
        if (TradeContent.ContainsKey(ID))
        {
            TradeContent[ID] = Count;
        }
        else
        {
            TradeContent.Add(ID,Count);
        }
    }

    /// <summary>
    /// 获取物品
    /// </summary>
    /// <param name="IsSell">是不是出售包裹</param>
    private List<Items> ObjectsIds(bool IsSell)
    {
        // Sell rows come in this order: item 1006, then all equipment, parts and materials. Buy
        // rows are the trader's data. Items with no stock are filtered out later, in
        // SetChooseList.
        List<Items> Objects_ =new List<Items>();   //获取物品
        if (IsSell)
        {
            //读取道具
            foreach (var item in MonoSingleton<App.Common.Data>.Instance.Get<ItemData>("Default").items)
            {
                if (item.ID == 1006)//配方
                    Objects_.Add(item);
                
            }
            //读取装备
            foreach (var item in MonoSingleton<App.Common.Data>.Instance.Get<ItemData>("Default").sparesequips)
            {
                Objects_.Add(item);
            }
            //读取零件
            foreach (var item in MonoSingleton<App.Common.Data>.Instance.Get<ItemData>("Default").sparesparts)
            {
                Objects_.Add(item);
            }
            //读取材料
            foreach (var item in MonoSingleton<App.Common.Data>.Instance.Get<ItemData>("Default").sources)
            {
                Objects_.Add(item);
            }
        }
        else
        {
            //读取商人交易包
            foreach (var item in GameMgr.Get<ITradeManager>().GetCurrentTraderData(CurrentTraderID))
            {
                Objects_.Add(item);
            }
        }

        return Objects_;
    }

    /// <summary>
    /// 查询当前交易货物是否被添加到交易包里(Trade)
    /// </summary>
    /// <param name="IsSell">是否是出售包</param>
    /// <param name="ID">物品 ID</param>
    public int TradeAmount(bool IsSell, int ID)
    {
        // An item with no entry reads as 0.
        return (IsSell ? TradeSellContent : TradeBuyContent).ContainsKey(ID)
            ? (IsSell ? TradeSellContent : TradeBuyContent)[ID]
            : 0;
    }

    /// <summary>
    /// 设置右边可玩家挑选的物品lists
    /// </summary>
    /// <param name="IsSell">是否是出售包</param>
    public void SetChooseList(bool IsSell)//显示背包中可用的物品
    {
        // Existing rows are destroyed before rebuilding; Object.Destroy takes effect at the end of
        // the frame, so the old rows disappear after the new ones are added.
        foreach (Transform child in _gos[IsSell ? "Content_1" : "Content_2"].transform)
        {
            Object.Destroy(child.gameObject);
        }

        foreach (var item in ObjectsIds(IsSell))
        {
            // Items with no stock get no row.
            if (item.GoodsCout > 0)
            {
                GameObject item_ = Object.Instantiate(Singleton<ResourceManager>.Instance.Load<GameObject>("Prefabs/UI/BarginWindowItem"), _gos[IsSell ? "Content_1" : "Content_2"].transform);
                item_.transform.Find("Amount").GetComponent<Text>().text = item.Name;
                // The price comes from the table GetPrice names, at the row FinalID gives. Sell
                // rows show it as is; buy rows multiply it by Level/3 rounded, e.g. Level 7 gives
                // 2.33, which rounds to 2, so a price of 100 shows 200.
                item_.transform.Find("Amount (1)").GetComponent<Text>().text = Singleton<Localization>.Instance.GetText("Common_ReferencePrice") +
                    (MonoSingleton<App.Common.Data>.Instance.TableAgent.GetInt(GetPrice(item.ID), FinalID(item.ID), "Price") *
                    (IsSell ? 1 : Mathf.RoundToInt(MonoSingleton<App.Common.Data>.Instance.TableAgent.GetFloat(GetPrice(item.ID), FinalID(item.ID), "Level") / 3))).ToString();
                item_.transform.Find("Amount (2)").GetComponent<Text>().text = Singleton<Localization>.Instance.GetText("Common_ItemRemain") + item.GoodsCout.ToString() + "\n\n" + Singleton<Localization>.Instance.GetText("BargainWindowScript_DealingQuantity") + TradeAmount(IsSell, item.ID).ToString();
                // Marker shown only on sell rows for items the trader's IsWant check rejects.
                item_.transform.Find("Amount (3)").gameObject.SetActive(IsSell && !GameMgr.Get<ITradeManager>().IsWant(item.ID,CurrentTraderID));
                // The icon index defaults to the item ID; for equipment it becomes the ImgID of
                // the matching equipment entry, and the last match wins.
                int len = item.ID;
                bool isequip = GameMgr.Get<IItemManager>().GoodsIsEquip(item.ID);
                if (isequip)
                {
                    foreach (var this_ in MonoSingleton<App.Common.Data>.Instance.Get<ItemData>("Default").sparesequips)
                    {
                        if (item.ID == this_.ID)
                            len = this_.ImgID;
                    }
                }
                item_.transform.Find("Image").GetComponent<Image>().sprite = Singleton<ResourceManager>.Instance.Load<Sprite>("Pic/property/" + len);
                item_.transform.Find("Image").GetComponent<Button>().onClick.RemoveAllListeners();
                // Clicking the icon shows the item description in a dialog whose Confirm does
                // nothing.
                item_.transform.Find("Image").GetComponent<Button>().onClick.AddListener(() => { MonoSingleton<UIManager>.Instance.Open("DialogWindowUI", Layer.Layer0, "", new DialogWindowUI.DialogWindowUIArg("Common_Inform", item.Description, null, "Common_Confirm", () => { }, -1)); });
                item_.GetComponentInChildren<Button>().onClick.RemoveAllListeners();
                // Each closure captures its own item and IsSell; the item's full stock is passed
                // as the panel's maximum.
                item_.GetComponentInChildren<Button>().onClick.AddListener(() =>
                {
                    int count = 0;  //所选的物品数量
                    count = item.GoodsCout;
                    OpenChooseAmountPanel(IsSell, item.ID, count);
                });
            }
        }
    }


    /// <summary>
    /// Equipment IDs 9000 to 10000 map to 9000 plus their last two digits, e.g. 9412 becomes 9012
    /// and 10000 becomes 9000; other IDs pass through unchanged.
    /// </summary>
    private string FinalID(int ID)
    {
        if (ID >= 9000 && ID <= 10000)  //装备的更换
            ID = ID % 100 + 9000;
        return ID.ToString();
    }

    /// <summary>
    /// 价格表名
    /// </summary>
    /// <param name="ID">物品ID</param>
    string GetPrice(int ID)
    {
        // Picks the price table by ID range: below 2000, 5000 to 6000, 9000 to 10000 and 11000 to
        // 12000, with both ends inclusive.
        string a = "";
        if (ID < 2000) //道具
            a = "Objects";
        if (ID >= 5000 && ID <= 6000)//零件
            a = "Parts";
        if (ID >= 9000 && ID <= 10000)//装备
            a = "Equip";
        if (ID >= 11000 && ID <= 12000)//材料
            a = "GameMaterials";
        return a;
    }

    /// <summary>
    /// 打开数量选择面板
    /// </summary>
    /// <param name="IsSell">是否是出售界面  否则则是购买界面</param>
    /// <param name="ID">物品ID</param>
    /// <param name="TotalCount">物品总数</param>
    private void OpenChooseAmountPanel(bool IsSell, int ID, int TotalCount)
    {
        Get<Button>("Plus").onClick.RemoveAllListeners();
        Get<Button>("Plus").onClick.AddListener(() => { ChangeCount(1); });
        Get<Button>("PlusMuch").onClick.RemoveAllListeners();
        Get<Button>("PlusMuch").onClick.AddListener(() => { ChangeCount(10); });
        Get<Button>("Minus").onClick.RemoveAllListeners();
        Get<Button>("Minus").onClick.AddListener(() => { ChangeCount(-1); });
        Get<Button>("MinusMuch").onClick.RemoveAllListeners();
        Get<Button>("MinusMuch").onClick.AddListener(() => { ChangeCount(-10); });
        // _totalCount is updated before the panel shows, so ChangeCount and Update work on this
        // item's stock; the slider always restarts at 0, not at the earlier pick.
        _totalCount = TotalCount;
        _gos["ChooseAmountPanel"].SetActive(true);
        slider.value = 0;
        _gos["ChooseAmountPanel"].transform.Find("Panel/Confirm").GetComponent<Button>().onClick.RemoveAllListeners();
        _gos["ChooseAmountPanel"].transform.Find("Panel/Confirm").GetComponent<Button>().onClick.AddListener(() =>
        {
            // Uses the captured TotalCount, e.g. slider 0.37 with stock 20 gives 7.4, stored as 7.
            // Only this side's list is rebuilt to refresh its labels.
            UpdateTrade(IsSell ? TradeSellContent : TradeBuyContent, ID, Mathf.RoundToInt(slider.value * TotalCount));
            SetChooseList(IsSell);
            _gos["ChooseAmountPanel"].SetActive(false);
        });
        _gos["ChooseAmountPanel"].transform.Find("Panel/Cancle").GetComponent<Button>().onClick.RemoveAllListeners();
        _gos["ChooseAmountPanel"].transform.Find("Panel/Cancle").GetComponent<Button>().onClick.AddListener(() =>
        {
            _gos["ChooseAmountPanel"].SetActive(false);
        });
    }

    /// <summary>
    /// 改变交易数量
    /// </summary>
    /// <param name="value"> 要改变的值</param>
    protected void ChangeCount(int value)
    {
        // Guards the division below when the stock is 0.
        if (_totalCount == 0)
            return;
        // Turns the slider back into a whole count and clamps the step to 0..stock, e.g. stock 15
        // and count 8 plus 10 gives 15; count 3 minus 10 gives 0.
        var count = Mathf.RoundToInt(slider.value * _totalCount);
        if (count + value > _totalCount)
            count = _totalCount;
        else if (count + value < 0)
            count = 0;
        else
            count += value;
        // Writing back a whole-count fraction snaps the slider to exact counts.
        slider.value = count * 1f / _totalCount;
    }

    private void Trade(Dictionary<int,int> TradeSellContent, Dictionary<int,int> TradeBuyContent, int CurrentTraderID)
    {
        // Every attempt costs 45 game minutes, whether or not the deal succeeds.
        GameMgr.Get<IGameTimer>().StepMinute(45, GameTimerFuncTag.OnlyNoDrive, true);
        // After a failed roll, a second independent roll is made; only if that also fails does the
        // relationship penalty apply.
        if (!CheckPercent())    //交易失败
        {
            MonoSingleton<UIManager>.Instance.Open("DialogWindowUI", Layer.Layer0, "",
                new DialogWindowUI.DialogWindowUIArg("Common_Inform",
                    Singleton<Localization>.Instance.GetText("BargainWindowScript_RefuseToDeal"), null,
                    Singleton<Localization>.Instance.GetText("Common_Confirm"), () => { }, -1));
            if (!CheckPercent())
            {
                GameMgr.Get<IPeopleManager>().ChageStatus(true, 3, -1); //与NPC关系-1
                
            }
            return;
        }
        //交易成功
        MonoSingleton<UIManager>.Instance.Open("DialogWindowUI", Layer.Layer0, "",
            new DialogWindowUI.DialogWindowUIArg("Common_Inform",
                Singleton<Localization>.Instance.GetText("BargainWindowScript_Done"), null,
                Singleton<Localization>.Instance.GetText("Common_Confirm"), () => { }, -1));
        // The exchange happens only after the success dialog opens; the window then closes.
        GameMgr.Get<ITradeManager>().TradeAction(TradeSellContent, TradeBuyContent, CurrentTraderID);
        Close();
    }

    /// <summary>
    /// 计算交易成功率
    /// </summary>
    bool CheckPercent()
    {
        float ValueRate;
        // Random.Range returns a value from 0.1 to 0.9, so a rate of 0.1 or less always fails and
        // a rate above 0.9 always succeeds. Between these, success chance is about (rate −
        // 0.1)/0.8, e.g. 0.5 gives 50%.
        ValueRate = GameMgr.Get<ITradeManager>().CheckValueRate(TradeSellContent, TradeBuyContent, CurrentTraderID);
        float BargainValue = 0;   //生成一个随机数
        BargainValue = UnityEngine.Random.Range(0.1f, 0.9f);
        return ValueRate > BargainValue;
    }

    private void Update()
    {
        // Recomputed every frame: the rate shown times 100 and rounded, the matching dialogue
        // line, and the panel's current count.
        _gos["TextPercent"].GetComponent<Text>().text = Mathf.RoundToInt(GameMgr.Get<ITradeManager>().CheckValueRate(TradeSellContent, TradeBuyContent, CurrentTraderID) * 100).ToString() + "%";
        _gos["TradeDialog"].GetComponent<Text>().text = GetString(GameMgr.Get<ITradeManager>().CheckValueRate(TradeSellContent, TradeBuyContent, CurrentTraderID), TradeSellContent, TradeBuyContent);
        _gos["ChooseAmountPanel"].transform.Find("Panel/TotalAmount").GetComponent<Text>().text = (Mathf.RoundToInt(slider.value * _totalCount)).ToString();
    }



    /// <summary>
    /// 根据交易成功率翻译成文本
    /// </summary>
    /// <param name="rate">交易成功率</param>
    string GetString(float rate, Dictionary<int, int> TradeSellContent, Dictionary<int, int> TradeBuyContent)
    {
        // Empty buy is checked before empty sell, so when both are empty HisBargain0 is shown. An
        // entry with count 0 still makes a side non-empty.
        if (TradeBuyContent.Count == 0)//0件购买
        {
            return Singleton<Localization>.Instance.GetText("BargainWindowScript_HisBargain0");
        }
        if (TradeSellContent.Count == 0)//0件出售
        {
            return Singleton<Localization>.Instance.GetText("BargainWindowScript_HisBargain1");
        }

        // Bands are [0, 0.25), [0.25, 0.5), [0.5, 0.8), [0.8, 1) and 1 or more. A negative rate
        // fails the first test and falls into the HisBargain3 band.
        if (rate >= 0 && rate < 0.25f)
        {
            return Singleton<Localization>.Instance.GetText("BargainWindowScript_HisBargain2");
        }
        else if (rate < 0.5f)
        {
            return Singleton<Localization>.Instance.GetText("BargainWindowScript_HisBargain3");
        }
        else if (rate < 0.8f)
        {
            return Singleton<Localization>.Instance.GetText("BargainWindowScript_HisBargain4");
        }
        else if (rate < 1f)
        {
            return Singleton<Localization>.Instance.GetText("BargainWindowScript_HisBargain5");
        }
        else return Singleton<Localization>.Instance.GetText("BargainWindowScript_HisBargain6");
    }

    #endregion
}
