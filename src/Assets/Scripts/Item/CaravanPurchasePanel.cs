/*
 * Runs the dialog for buying from or selling to another city's market for a caravan, with a slider
 * that sets the quantity. OnDisplay decodes the item key, finds the market goods, sets the slider
 * range and binds Confirm, and OnClose unbinds it. Update then redraws the price, profit and
 * overweight hints every frame from the current count. Unit prices come from the market manager
 * and depend on the count. The success rate comes from the eloquence of the city's workshop staff,
 * and Confirm passes it to the trade together with the count and unit price.
 */
using App.Common;
using App.Core;

using System;
using System.Collections.Generic;
using System.Linq;
using System.Text;
using UnityEngine;
using UnityEngine.UI;
using IxraTor.Core;
using App.Common.Enum;
using IxraTor.Utilities;

public class CaravanPurchasePanel : SliderUI
{
    Goods goods;
    int goodId;
    CaravanTradeArgs Args;

    // Single price.
    protected override float SinglePiece
    {
        get 
        {
            if (Args != null)
            {
                return GameMgr.Get<IMarketManager>().GetPrice(Args.tradeCity.CityId, Args.mapID, goods.Id, goods.Count, (isBuy ? 1 : -1) * CurrentCount, isBuy);
            } 
            return 0;
        }
    }

    #region Override
    /// <summary>
    /// The step buttons are bound once here rather than in OnDisplay, so reopening the panel does
    /// not stack them. Steps are 1 and 10 in each direction.
    /// </summary>
    void Awake()
    {
        CollectObject();
        Get<Button>("Plus").onClick.AddListener(() =>
        {
            ChangeCount(1);
        });
        Get<Button>("PlusMuch").onClick.AddListener(() =>
        {
            ChangeCount(10);
        });
        Get<Button>("Minus").onClick.AddListener(() =>
        {
            ChangeCount(-1);
        });
        Get<Button>("MinusMuch").onClick.AddListener(() =>
        {
            ChangeCount(-10);
        });
    }
    
    public override void OnDisplay(object args)
    {
        base.OnDisplay(args);
        Args = args as CaravanTradeArgs;
        // itemID has the form "<row>_<mode>". The row is both the Shop table key and the market
        // goods id. Mode "0" means buy and anything else means sell, so "12_1" sells row 12.
        int Num = int.Parse(Args.itemID.Split('_')[0]);

        goodId = Data.Instance.TableAgent.GetInt(nameof(Shop), Num.ToString(), "Object_ID");
        foreach (var item in GameMgr.Get<IMarketManager>().GetMarket(Args.tradeCity.CityId, Args.mapID).GoodsList)
        {
            if (Num == item.Id)
            {
                goods = item;
            }
        }

        isBuy = ((string)(object)Args.itemID).ToString().Split('_')[1] == "0" ? true : false;
        // The slider maximum is the market stock when buying, and the caravan city's own count of
        // the item when selling.
        Init(Get<Slider>("Slider"), isBuy, isBuy == true ? goods.Count : GameMgr.Get<ISelfCityManager>().TryGetItemCount(Args.selfCity.CityId, Args.mapID, Data.Instance.TableAgent.GetInt(nameof(Shop), Num.ToString(), "Object_ID")));
        Get<Text>("TitleText").text = (isBuy == true ? Singleton<Localization>.Instance.GetText("Key_Buy") : Singleton<Localization>.Instance.GetText("Key_Sell")) + " " + Data.Instance.TableAgent.GetString(nameof(Objects), goodId.ToString(), "Name");
        Get<Text>("Attention").text = isBuy == true ? Singleton<Localization>.Instance.GetText("CaravanPurchasePanelScript_Note1") : Singleton<Localization>.Instance.GetText("CaravanPurchasePanelScript_Note2");
        Get<Text>("OverweightAttention").text = string.Format("{0}{1}{2}", "<color=#FF4F4A>", Singleton<Localization>.Instance.GetText("CaravanPurchasePanelScript_Note3"), "</color>");
        Get<Text>("OverweightAttention").transform.gameObject.SetActive(false);

        string PS;
        Get<Text>("BarginRate").text = (isBuy == true ? Singleton<Localization>.Instance.GetText("Key_Bargain") : Singleton<Localization>.Instance.GetText("Key_RaisePrice")) + Singleton<Localization>.Instance.GetText("Key_SuccRate") + GetFinalSuccess(Args, out PS).ToString() + "%" + PS;
        // The rate line is hidden when the current map id is 0.
        bool isWorld = Data.Instance.CurrentMap == 0 ? true : false;
        _gos["BarginRate"].SetActive(!isWorld);
        // The rate is computed again when the button is clicked instead of reusing the label's
        // value.
        Get<Button>("Confrim").onClick.AddListener(() =>
        {
            Confrim(GetFinalSuccess(Args, out _), Args);
        });
        Get<Button>("Cancle").onClick.AddListener(Cancel);
    }



    /// <summary>
    /// OnDisplay adds Confirm and Cancel listeners each time the panel opens, so they are cleared
    /// here. Otherwise a second opening would run the trade twice per click.
    /// </summary>
    protected override void OnClose()
    {
        base.OnClose();
        this.Get<Button>("Confrim").onClick.RemoveAllListeners();
        this.Get<Button>("Cancle").onClick.RemoveAllListeners();
    }

    ///<summary> 获取交易成功率 </summary>
    public float GetFinalSuccess(CaravanTradeArgs args, out string PS)
    {
        PS = string.Empty;
        SelfCity students = null;
        int Eloquence = 0;
        foreach (var student in GameMgr.Get<ISelfCityManager>().GetAllSelfcity().SelfCities)
        {
            if (int.Parse(student.Key.Split('_')[1]) == args.selfCity.CityId)
            {
                students = student.Value;
                break;
            }
        }
        if (students != null)
        {
            foreach (var item in students.CityJobs.Keys)
            {
                if (item.Split('_')[0] == "PartsWorkshop")
                {
                    List<CityJob> datas;
                    if (students.CityJobs.TryGetValue(item, out datas))
                    {
                        List<Personal> personals = new List<Personal>();
                        foreach (var cityjob in datas)
                        {
                            if (cityjob.personal != null)
                                personals.Add(cityjob.personal);
                        }
                        if (personals.Count > 0)
                        {
                            foreach (var personal in personals)
                            {
                                Eloquence += personal.Eloquence;
                            }

                            Eloquence = Eloquence / personals.Count;
                        }
                        else
                        {
                            Eloquence = 0;
                        }
                    }
                    break;
                }
            }
        }
        PS = "<color=#00FF29>" + (isBuy == true ? Singleton<Localization>.Instance.GetText("CaravanPurchasePanelScript_BargainPS") : Singleton<Localization>.Instance.GetText("CaravanPurchasePanelScript_RaisePricePS")) + "</color>";
        Eloquence = Mathf.Min(60, Eloquence);
        return Eloquence;
    }

    void Update()
    {
        UpdatePannel(Args);
    }

    void UpdatePannel(CaravanTradeArgs args)
    {
        SetProfitText();

        // With no quantity chosen, only the reference price is shown and the weight check is
        // skipped.
        if (CurrentCount < 1)
        {
            Get<Text>("PriceSingle").text = Singleton<Localization>.Instance.GetText("Common_ReferencePrice") + goods.Price.ToString("0.0");
            Get<Text>("Price").text = "";
            return;
        }

        Get<Text>("PriceSingle").text = string.Format("{0}{1} | {2}{3}", Singleton<Localization>.Instance.GetText("PurchasePanelScript_Unit"), SinglePiece.ToString("0.0"), Singleton<Localization>.Instance.GetText("Common_ReferencePrice"), goods.Price.ToString("0.0"));
        CityData cityData;
        // Buying compares the total price with the caravan city's holding of item 1006, and
        // selling compares it with the partner market's CityBank. A total above that limit is
        // shown in red.
        if (Price > (isBuy ? GameMgr.Get<ISelfCityManager>().TryGetItemCount(Args.selfCity.CityId, args.mapID, 1006) : GameMgr.Get<IMarketManager>().GetMarket(args.tradeCity.CityId, args.mapID).CityBank))
        {
            string s = string.Format("{0}{1}", Singleton<Localization>.Instance.GetText("Common_Quantity"), CurrentCount);
            s += "  ";
            s += string.Format("{0}{1}{2} {3}{4}", Singleton<Localization>.Instance.GetText("PurchasePanelScript_Price"), "<color=#FF4F4A>", Price, Singleton<Localization>.Instance.GetText("Key_Gear"), "</color>");
            Get<Text>("Price").text = s;
        }
        else
        {
            string s = string.Format("{0}{1}", Singleton<Localization>.Instance.GetText("Common_Quantity"), CurrentCount);
            s += string.Format("{0}{1} {2}", Singleton<Localization>.Instance.GetText("PurchasePanelScript_Price"), Price, Singleton<Localization>.Instance.GetText("Key_Gear"));
            Get<Text>("Price").text = s;
        }
        if (GameMgr.Get<ICityManager>().FindCity(args.selfCity.CityId, args.mapID, out cityData) == true)
        {
            // When buying, the projected weight adds the goods' weight times the count and
            // subtracts item 1006's weight times Price; selling does the reverse. For example,
            // buying 3 goods of weight 2 when item 1006 weighs 0 adds 6 to the current total.
            if (GameMgr.Get<ICityManager>().GetWeightLimit(args.selfCity.CityId, args.mapID) < GameMgr.Get<ICityManager>().CountTotalWeight(args.selfCity.CityId, args.mapID) + Data.Instance.TableAgent.GetInt(nameof(Objects), 1006.ToString(), "Weight") * Price * (isBuy ? -1 : 1) + Data.Instance.TableAgent.GetInt(nameof(Objects), goodId.ToString(), "Weight") * CurrentCount * (isBuy ? 1 : -1))
            {
                Get<Text>("OverweightAttention").transform.gameObject.SetActive(true);
            }
            else
            {
                Get<Text>("OverweightAttention").transform.gameObject.SetActive(false);
            }
        }
    }
    #endregion

    /// <summary>
    /// Profit is measured against the market's reference price: buying below it or selling above it
    /// is a gain and shows in green. For example, selling 3 at 12.5 against 10.0 gives 2.5 × 3 =
    /// 7.5, which is truncated to 7.
    /// </summary>
    private void SetProfitText()
    {
        if (CurrentCount > 0)
        {
            float profit = 0;

            if(isBuy)
            {
                profit = goods.Price - SinglePiece;
            }
            else
            {
                profit = SinglePiece - goods.Price;
            }
            
            string Col;
            if (profit >= 0)
            {
                Col = "<color=#00FF29>";
            }
            else
            {
                Col = "<color=#FF4F4A>";
            }
            int total = (int)(profit * CurrentCount);
            Get<Text>("PriceHint").gameObject.SetActive(true);
            Get<Text>("PriceHint").text = Singleton<Localization>.Instance.Format("PurchasePanelScript_ProfitHint", string.Format("{0}{1}</color>", Col, total));
        }
        else
        {
            Get<Text>("PriceHint").gameObject.SetActive(false);
        }
    }

    /// <summary> 存在砍价率函数 </summary>
    void Confrim(float BarginRate, CaravanTradeArgs args)
    {
        // The panel closes first, so a zero count dismisses it without trading.
        MonoSingleton<UIManager>.Instance.Close(this, "");
        if (CurrentCount < 1)
        {
            return;
        }
        // The unit price is taken from SinglePiece at this moment, using the same count the panel
        // displayed.
        GameMgr.Get<IMarketManager>().SelfCityPay(args.selfCity.CityId, args.tradeCity.CityId, args.mapID, goods.Id, CurrentCount, SinglePiece, isBuy, BarginRate);
    }

    void Cancel()
    {
        MonoSingleton<UIManager>.Instance.Close(this, "");
    }
}
