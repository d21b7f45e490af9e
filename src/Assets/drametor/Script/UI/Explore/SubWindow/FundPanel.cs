/*
 * Moves gears, item 1006, between the caravan's goods and a player-owned city's store. OnDisplay
 * parses the argument and resolves the city and map. If that city has no self-city data or store,
 * the panel closes itself and shows a notice; otherwise it sizes the slider to the gears available
 * on the giving side. Update refreshes the labels each frame once the slider exists, and Confirm
 * moves the chosen amount in the direction set by toCity.
 */
using App.Common;
using IxraTor.Core;
using IxraTor.Utilities;
using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// 资金面板：在车队与自建城的金库之间搬运齿轮。
/// 参数"类型_城市ID[_地图ID]"：类型0从城里取出到车队，1从车队存入城里；城市ID为0时是当前所在的城市，没有地图ID时是当前地图
/// </summary>
public class FundPanel : UIBase
{
    /// <summary>
    /// Same value as ItemType.金币.
    /// </summary>
    private const int Gear = 1006;

    /// <summary>
    /// 存入城里（否则为取出）
    /// </summary>
    private bool toCity;

    private int cityId;

    private int mapId;

    private GoodsStore store;

    private Slider slider;

    public override void OnDisplay(object args)
    {
        base.OnDisplay(args);
        string[] par = args.ToString().Split('_');
        // Any first part other than 1 means withdraw: 1_0 deposits into the current city on the
        // current map, and 0_12_3 withdraws from city 12 on map 3.
        toCity = par[0] == "1";
        cityId = int.Parse(par[1]);
        mapId = par.Length > 2 ? int.Parse(par[2]) : MonoSingleton<Data>.Instance.CurrentMap;
        // If there is no current city, cityId stays 0 and the check below decides.
        if (cityId == 0 && GameMgr.Get<ICityManager>().TryGetCurrent(out CityData current))
        {
            cityId = current.CityId;
        }
        // The || stops at the first failure, so store is assigned only when the self-city data
        // exists; returning early leaves slider null.
        if (GameMgr.Get<ISelfCityManager>().GetCityData(cityId, mapId) == null || !GameMgr.Get<ICityManager>().TryGetCityModule(cityId, mapId, out store))
        {
            MonoSingleton<UIManager>.Instance.Close(this);
            MonoSingleton<UIManager>.Instance.Open("DialogWindowUI", 0, "", new DialogWindowUI.DialogWindowUIArg("Common_Inform", "FundPanel_NotSelfCity", null, "Common_Confirm", () => { }));
            return;
        }
        slider = Get<Slider>("Slider");
        slider.wholeNumbers = true;
        slider.minValue = 0;
        // The maximum is set once, on open, from the giving side's count and does not follow later
        // changes.
        slider.maxValue = toCity ? GameMgr.Get<IItemManager>().GetGoodsCout(Gear) : store.storeData.GetItemCount(Gear);
        slider.value = 0;
        Get<Text>("Title").text = Singleton<Localization>.Instance.GetText(toCity ? "FundPanel_Deposit" : "FundPanel_Withdraw");
        Utils.SetListener(Get<Button>("Confirm").onClick, Confirm);
        Utils.SetListener(Get<Button>("Cancel").onClick, () => MonoSingleton<UIManager>.Instance.Close(this));
        UpdateText();
    }

    private void Update()
    {
        // Until OnDisplay gets past its checks, slider is null and store may be unset, so
        // UpdateText is skipped.
        if (slider != null)
        {
            UpdateText();
        }
    }

    private void UpdateText()
    {
        // The found flag is ignored; a missing city shows an empty name.
        GameMgr.Get<ICityManager>().FindCity(cityId, mapId, out CityData city);
        Get<Text>("CityMoney").text = Singleton<Localization>.Instance.Format("FundPanel_CityMoney", city != null ? city.CityName : "", store.storeData.GetItemCount(Gear).ToString());
        Get<Text>("CaravanMoney").text = Singleton<Localization>.Instance.Format("FundPanel_CaravanMoney", GameMgr.Get<IItemManager>().GetGoodsCout(Gear).ToString());
        Get<Text>("Amount").text = Mathf.RoundToInt(slider.value).ToString();
    }

    /// <summary>
    /// 按选的数量搬运齿轮
    /// </summary>
    private void Confirm()
    {
        int amount = Mathf.RoundToInt(slider.value);
        if (amount > 0)
        {
            // Depositing 50 adds 50 to the store and subtracts 50 from the caravan; withdrawing
            // reverses both signs.
            int sign = toCity ? 1 : -1;
            store.storeData.Add(Gear, sign * amount);
            GameMgr.Get<IItemManager>().GetGoods(Gear).GoodsCout -= sign * amount;
            // The counts were changed directly, so the packages are refreshed afterwards.
            GameMgr.Get<IItemManager>().RefreshPackages();
        }
        // The panel closes even when the amount is 0.
        MonoSingleton<UIManager>.Instance.Close(this);
    }
}
