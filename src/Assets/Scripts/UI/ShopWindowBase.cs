/*
 * Base for shop windows that list one market's goods and open a buy or sell panel for each.
 * OnDisplay resets the row list, stores the display args and collects the UI objects.
 * SetChooseList must run before UpdateInfo: it builds the rows and names each one after its goods
 * id, and UpdateInfo uses that name to fill stock, holdings and icon. Null args mean the current
 * city and the player's own items. Otherwise args are read as CaravanTradeArgs, which supply the
 * trade city, the player's own city and the map.
 */
using System;
using System.Collections.Generic;
using IxraTor.Core;
using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// 商店窗口通用脚本
/// </summary>
public class ShopWindowBase : UIBase
{
    /// <summary>
    /// Rows built by SetChooseList. Each row's GameObject name is its goods id as text, which
    /// UpdateInfo parses back to match rows to goods.
    /// </summary>
    protected List<GameObject> Items;      //物品列表
    /// <summary>
    /// Label put into the localized text for the buyer's count; sellerTxt is used for the market's
    /// stock and bank.
    /// </summary>
    public string purchaserTxt = "";        //买入者txt
    public string sellerTxt = "";       //卖出者txt
    /// <summary>
    /// Kept so row button callbacks can read the display args when clicked and pass them to
    /// OpenPurchaseUI.
    /// </summary>
    public object argsTemp;
    public override void OnDisplay(object args)
    {
        base.OnDisplay(args);
        Items = new List<GameObject>();
        argsTemp = args;
        CollectObject();
    }

    #region 更新逻辑
    /// <summary>
    /// 执行商品列表的更新
    /// </summary>
    protected virtual void Update()
    {
        
    }

    /// <summary>
    /// 更新库存数量
    /// </summary>
    protected void UpdateAmount(object args = null)
    {
        //参数为空情况
        if (args == null)
        {
            // With no args, the market shown is the city manager's current city on the current
            // map.
            UpdateInfo(GameMgr.Get<ICityManager>().GetCityId(), App.Common.Data.Instance.CurrentMap);
        }
        else
        {
            // Otherwise args are read as CaravanTradeArgs: the market is the trade city's, and the
            // args are forwarded so holdings come from the player's own city.
            CaravanTradeArgs x1 = args as CaravanTradeArgs;
            UpdateInfo(x1.tradeCity.CityId, x1.mapID, args);
        }
    }

    /// <summary>
    /// 实际上的更新逻辑
    /// </summary>
    /// <param name="_cityID">城镇ID</param>
    /// <param name="_mapID">地图ID</param>
    protected virtual void UpdateInfo(int _cityID, int _mapID, object args = null)
    {
        Get<Text>("MainText").text = GetCityDescription(_cityID, _mapID);
        Get<Text>("Bank").text = Localization.Instance.Format("CaravanShopWindow_Money", new[] { sellerTxt, GameMgr.Get<IMarketManager>().GetMarket(_cityID, _mapID).CityBank.ToString() });
        // Every row is checked against every goods entry. Only a row whose parsed name equals a
        // goods id gets new texts and an icon; other rows keep their old values.
        foreach (GameObject item in Items)
        {
            foreach(Goods i in GameMgr.Get<IMarketManager>().GetMarket(_cityID, _mapID).GoodsList)
            {
                if(int.Parse(item.name) == i.Id)
                {
                    item.transform.Find("Amount (1)").GetComponent<Text>().text = Localization.Instance.Format("ShopWindowItem_Inventory", new[] { sellerTxt, i.Count.ToString() });
                    int y;
                    if (args == null)
                    {
                        // Shop table maps the goods id to an Object_ID. If the item manager has no
                        // goods for that id, the player's count is 0.
                        y = GameMgr.Get<IItemManager>().GetGoods(App.Common.Data.Instance.TableAgent.GetInt("Shop", i.Id.ToString(), "Object_ID")) != null ?
                        GameMgr.Get<IItemManager>().GetGoods(App.Common.Data.Instance.TableAgent.GetInt("Shop", i.Id.ToString(), "Object_ID")).GoodsCout : 0;
                    }
                    else
                    {
                        // In caravan mode the count is the player's own city's stock of that
                        // object on the caravan map.
                        y = GameMgr.Get<ISelfCityManager>().TryGetItemCount((args as CaravanTradeArgs).selfCity.CityId, (args as CaravanTradeArgs).mapID, App.Common.Data.Instance.TableAgent.GetInt("Shop", i.Id.ToString(), "Object_ID"));
                    }
                    item.transform.Find("Amount (2)").GetComponent<Text>().text = Localization.Instance.Format("ShopWindowItem_Inventory", new[] { purchaserTxt, y.ToString() });
                    // Icon path is "Pic/property/" plus the Object_ID, so Object_ID 12 loads
                    // "Pic/property/12".
                    item.transform.Find("Image").GetComponent<Image>().sprite = ResourceManager.Instance.Load<Sprite>("Pic/property/" + App.Common.Data.Instance.TableAgent.GetInt("Shop", i.Id.ToString(), "Object_ID"));
                }
            }
        }
        
    }
    #endregion

    #region 初始化逻辑
    /// <summary>
    /// 注册所有按钮的回调函数
    /// </summary>
    protected virtual void RgstBtn()
    {
        // Clearing first leaves exactly one Close handler, even if this is registered again.
        Get<Button>("Close").onClick.RemoveAllListeners();
        Get<Button>("Close").onClick.AddListener(Close);
    }

    /// <summary>
    /// 根据输入进行初始化清单
    /// </summary>
    /// <param name="CityID">城镇ID</param>
    protected void SetChooseList(int CityID, int mapID, string type = "All")
    {
        // Empties the row list and destroys the old children of Content_1 before new rows are
        // built.
        Items.Clear();
        foreach (Transform T in _gos["Content_1"].transform)
        {
            Destroy(T.gameObject);
        }
        foreach (Goods g in GameMgr.Get<IMarketManager>().GetMarket(CityID, mapID).GoodsList)
        {
            // "Lack" keeps only lacking goods and "Special" only special ones. Any other value,
            // including the default "All", keeps every goods.
            if (type == "Lack" && !g.IsLack)
                continue;
            if (type == "Special" && !g.IsSpecial)
                continue;
            GameObject obj = Instantiate(ResourceManager.Instance.Load<GameObject>("Prefabs/UI/ShopWindowItem"), _gos["Content_1"].transform);
            bool b = (g.IsLack || g.IsSpecial);
            // Goods that are both lacking and special get the lacking colour (#FF4F4A);
            // special-only goods get #00FF29, all others plain text.
            obj.transform.Find("Amount").GetComponent<Text>().text = (b ? (g.IsLack? "<color=#FF4F4A>" : "<color=#00FF29>" ): "") + g.Object.Name + (b ? "</color>" : "");
            // Each delegate captures this iteration's g and reads argsTemp when clicked, not when
            // the row is built.
            obj.transform.Find("ButtonBuy").GetComponent<Button>().onClick.AddListener(delegate { OpenPurchaseUI(true, g.Id, argsTemp); });
            obj.transform.Find("ButtonSell").GetComponent<Button>().onClick.AddListener(delegate { OpenPurchaseUI(false, g.Id, argsTemp); });
            obj.name = g.Id.ToString();
            Items.Add(obj);
        }
    }

    /// <summary>
    /// 返回对应城市所对应的商品情况
    /// </summary>
    /// <param name="CityID">城镇ID</param>
    /// <returns>信息描述</returns>
    public string GetCityDescription(int CityID, int mapID)
    {
        string description = "";
        // Gives the lack module's description plus a newline, then the special module's. The
        // result is empty when the city has neither module.
        if ( GameMgr.Get<ICityManager>().TryGetCityModule(CityID, mapID, out LackGoods lk) )
        {
            description += lk.GetDescription() + "\n";
        }
        if ( GameMgr.Get<ICityManager>().TryGetCityModule(CityID, mapID,out SpecialGoods sc) )
        {
            description += sc.GetDescription();
        }
        return description;
    }
    #endregion

    #region 其他功能(通用)

    /// <summary>
    /// Direction is coded as a suffix, "_0" for buy and "_1" for sell: goods 7 sold gives "7_1".
    /// Null args send that string to PurchasePanel. Otherwise a new CaravanTradeArgs, copying the
    /// own city, trade city and map, goes to CaravanPurchasePanel.
    /// </summary>
    protected void OpenPurchaseUI(bool isBuy, int goodID, object _args = null)
    {
        if (_args == null)
        {
            if (isBuy)
            {
                UIManager.Instance.Open("PurchasePanel", 0, "PurchasePanel", goodID + "_0");
            }
            else
            {
                UIManager.Instance.Open("PurchasePanel", 0, "PurchasePanel", goodID + "_1");
            }
        }
        else
        {
            CaravanTradeArgs x = _args as CaravanTradeArgs;
            if (isBuy)
            {
                UIManager.Instance.Open("CaravanPurchasePanel", 0, "CaravanPurchasePanel", new CaravanTradeArgs(x.selfCity, x.tradeCity, goodID + "_0", x.mapID));
            }
            else
            {
                UIManager.Instance.Open("CaravanPurchasePanel", 0, "CaravanPurchasePanel", new CaravanTradeArgs(x.selfCity, x.tradeCity, goodID + "_1", x.mapID));
            }
        }
    }

    /// <summary>
    /// 关闭窗口
    /// </summary>
    protected void Close()
    {
        UIManager.Instance.Close(this);
    }

    #endregion
}
