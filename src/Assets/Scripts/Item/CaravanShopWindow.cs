/*
 * Shows the partner city's market to a caravan, reusing the shared shop window with the filters
 * All, Special and Lack. OnDisplay reads its CaravanTradeArgs from the base's argsTemp, binds the
 * buttons and lists every item. Update then refreshes the amounts every frame from the same
 * arguments.
 */
using App.Common;
using App.Core;

using UnityEngine;
using UnityEngine.UI;
using IxraTor.Core;
using IxraTor.Utilities;

/// <summary> 商队商店界面 </summary>
public class CaravanShopWindow : ShopWindowBase
{
    CaravanTradeArgs Args = null;

    #region Override
    public override void OnDisplay(object args)
    {
        base.OnDisplay(args);
        Args = null;
        Args = argsTemp as CaravanTradeArgs;
        RgstBtn();
        SetChooseList(Args.tradeCity.CityId, Args.mapID, "All");
        this.purchaserTxt = Singleton<Localization>.Instance.GetText("Key_City");
        this.sellerTxt = Singleton<Localization>.Instance.GetText("CaravanShopWindow_Caravan");
    }

    protected override void Update()
    {
        base.Update();
        this.UpdateAmount(Args);
    }
    #endregion

    #region Override

    /// <summary>
    /// Each button is cleared before it is bound, because RgstBtn runs each time the window is
    /// displayed.
    /// </summary>
    protected override void RgstBtn()
    {
        base.RgstBtn();
        this.Get<Button>("AllBtn").onClick.RemoveAllListeners();
        this.Get<Button>("AllBtn").onClick.AddListener(() =>
        {
            SetChooseList(Args.tradeCity.CityId, Args.mapID, "All");
        });

        this.Get<Button>("SpecialBtn").onClick.RemoveAllListeners();
        this.Get<Button>("SpecialBtn").onClick.AddListener(() =>
        {
            SetChooseList(Args.tradeCity.CityId, Args.mapID, "Special");
        });

        this.Get<Button>("LackBtn").onClick.RemoveAllListeners();
        this.Get<Button>("LackBtn").onClick.AddListener(() =>
        {
            SetChooseList(Args.tradeCity.CityId, Args.mapID, "Lack");
        });

        this.Get<Button>("Exchange").onClick.RemoveAllListeners();
        this.Get<Button>("Exchange").onClick.AddListener(() =>
        {
            // The argument has the form "1_<city>_<map>", so city 7 on map 2 gives "1_7_2".
            MonoSingleton<UIManager>.Instance.Open("FundPanel", 2, "", string.Format("{0}_{1}_{2}", 1, Args.selfCity.CityId, Args.mapID));
        });
    }

    protected override void UpdateInfo(int _cityID, int _mapId, object args)
    {
        base.UpdateInfo(_cityID, _mapId, args);

        // Set the coin info.
        if(Args != null)
            this.Get<Text>("SelfCityBank").text = Singleton<Localization>.Instance.Format("CaravanShopWindow_Money", this.purchaserTxt, GameMgr.Get<ISelfCityManager>().TryGetItemCount(Args.selfCity.CityId, Args.mapID, 1006).ToString());
    }
    #endregion
}
