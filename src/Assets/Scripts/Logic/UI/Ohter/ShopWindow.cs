/*
 * Town shop window over ShopWindowBase for the city the player is in. On display it registers
 * buttons, fills the goods list with the "All" filter and sets the buyer and seller labels. Every
 * frame it refreshes the amount shown.
 */
using IxraTor.Core;
using IxraTor.Utilities;
using UnityEngine.UI;

/// <summary>
/// 城镇商店：当前城市的市场，车队在这里买卖（买卖数量在PurchasePanel里选）
/// </summary>
public class ShopWindow : ShopWindowBase
{
    private int CityId
    {
        // Read on each use, so the list follows whichever city is current at click time.
        get { return GameMgr.Get<ICityManager>().GetCityId(); }
    }

    #region Override
    public override void OnDisplay(object args)
    {
        base.OnDisplay(args);
        RgstBtn();
        SetChooseList(CityId, App.Common.Data.Instance.CurrentMap, "All");
        this.purchaserTxt = Singleton<Localization>.Instance.GetText("CaravanShopWindow_Caravan");
        this.sellerTxt = Singleton<Localization>.Instance.GetText("Key_City");
    }

    protected override void Update()
    {
        base.Update();
        this.UpdateAmount();
    }

    protected override void RgstBtn()
    {
        base.RgstBtn();
        // Each filter button rebuilds the list for the same city and map with a different filter
        // name: All, Special or Lack.
        Utils.SetListener(this.Get<Button>("AllBtn").onClick, () => SetChooseList(CityId, App.Common.Data.Instance.CurrentMap, "All"));
        Utils.SetListener(this.Get<Button>("SpecialBtn").onClick, () => SetChooseList(CityId, App.Common.Data.Instance.CurrentMap, "Special"));
        Utils.SetListener(this.Get<Button>("LackBtn").onClick, () => SetChooseList(CityId, App.Common.Data.Instance.CurrentMap, "Lack"));
    }
    #endregion
}
