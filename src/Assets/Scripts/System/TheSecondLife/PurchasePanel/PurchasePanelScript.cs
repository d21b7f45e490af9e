/*
 * Drives a buy-or-sell panel for one market good, in which a slider picks the quantity and the
 * unit price is recomputed from the market on every read of SinglePiece. OnDisplay parses
 * "shopId_mode" arguments, finds the good in the current city's market and sets the slider's
 * range. Update then redraws the unit price, total and profit hint each frame. Confirm and Bargin
 * both end in Confrim, which closes the panel and hands the total plus two payment callbacks to
 * the faction manager; the two buttons differ only in the bargain rate they pass.
 */
using System;
using System.Linq;
using System.Text;
using TMPro;
using IxraTor.Utilities;
using UnityEngine;
using UnityEngine.UI;
using Coffee.UIEffects;
using App.Common;
using IxraTor.Core;
using App.Event;

public class PurchasePanel : SliderUI
{
    Goods goods;

    int goodId;
    /// <summary>
    /// The quantity is signed, positive when buying and negative when selling, so the market can
    /// price a purchase or a sale of CurrentCount units against the current stock goods.Count.
    /// </summary>
    protected override float SinglePiece { get => GameMgr.Get<IMarketManager>().GetPrice(goods.Id, goods.Count, (isBuy ? 1 : -1) * CurrentCount, isBuy); }

    private void Awake()
    {
        CollectObject();

        Get<Button>("Confrim").onClick.AddListener(() =>
        {
            // A plain confirm passes a bargain rate of 0; the Bargin button below passes the
            // computed success rate instead.
            Confrim(0);
            
        });
        Get<Button>("Bargin").onClick.AddListener(() =>
        {
            Confrim(GetFinalSuccess(out _));
        });
        Get<Button>("Cancle").onClick.AddListener(Cancel);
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
        // Arguments look like "12_0": the part before '_' is the shop row id, and a second part of
        // "0" means buy while any other value means sell.
        int id = int.Parse(args.ToString().Split('_')[0]);
        goodId = Data.Instance.TableAgent.GetInt("Shop", id.ToString(), "Object_ID");
        // Scans the current city's market for the good with this shop id; if several match, the
        // last one wins.
        foreach(var item in GameMgr.Get<IMarketManager>().GetMarket(GameMgr.Get<ICityManager>().GetCityId()).GoodsList)
        {
            if(id == item.Id)
            {
                goods = item;
            }
        }
        isBuy = args.ToString().Split('_')[1] == "0"; 
        // The slider's upper bound is the market stock when buying and the player's own held count
        // of the object when selling.
        Init(Get<Slider>("Slider"), isBuy, isBuy ?goods.Count:GameMgr.Get<IItemManager>().GetGoods(goodId).GoodsCout);
        Get<Text>("TitleText").text = (isBuy ? Localization.Instance.GetText("Key_Buy") : Localization.Instance.GetText("Key_Sell"))+" "+ Data.Instance.TableAgent.GetString("Objects", goodId.ToString(), "Name");
        _gos["Bargin"].GetComponentInChildren<Text>().text= (isBuy ? Localization.Instance.GetText("Key_Bargain") : Localization.Instance.GetText("Key_RaisePrice"));
        Get<Text>("Attention").text = isBuy ? Localization.Instance.GetText("CaravanPurchasePanelScript_Note1") : Localization.Instance.GetText("CaravanPurchasePanelScript_Note2");
        Get<Text>("BarginRate").text = Localization.Instance.GetText("Key_SuccRate") + GetFinalSuccess(out var Fraction).ToString() + "%" + Fraction;
        // Bargaining is hidden when CurrentMap is 0.
        var showButton = Data.Instance.CurrentMap != 0;
        _gos["Bargin"].SetActive(showButton);
        _gos["BarginRate"].SetActive(showButton);

    }
    /// <summary>
    /// Success rate is team eloquence plus team bargain bonus plus a faction bonus, capped at 60.
    /// Plus returns a coloured note when the faction bonus applies.
    /// </summary>
    public float GetFinalSuccess(out string Plus)
    {
        Plus = "";
        var city = null as CityData;
        GameMgr.Get<CityManager>().TryGetCurrent(out city);
        var FractionA = GameMgr.Get<IFractionManager>().GetCurrentCityController(city);
        var FractionB = 0;
        // The bonus applies only when the city has a controller (the string is not "null") and
        // attitude exceeds 30; for example, attitude 45 gives (45 - 30) / 2 = 7 with integer
        // division.
        if(FractionA != "null" && GameMgr.Get<IFractionManager>().GetFractionAttitude(FractionA) > 30)
        {
            FractionB = (GameMgr.Get<IFractionManager>().GetFractionAttitude(FractionA) - 30) / 2;
            Plus = ("<color=#00FF29>" + Localization.Instance.GetText("PurchasePanelScript_GoodRelationship") + "</color>");
        }

        int successrate = GameMgr.Get<ITeamManager>().GetTeamEloquence() + GameMgr.Get<ITeamManager>().GetTeamBarginAdd() + FractionB;
        successrate = Mathf.Min(60, successrate); 
        return successrate;
    }
    private void Update()
    {
        UpdatePannel();
    }

    void UpdatePannel()
    {
        // With no units chosen, only the reference price is shown and the total line is blanked.
        if(CurrentCount < 1 )
        {
            Get<Text>("PriceSingle").text = Localization.Instance.GetText("Common_ReferencePrice")+ goods.Price.ToString("0.0");
            Get<Text>("Price").text = "" ;
        }
        else
        {
            Get<Text>("PriceSingle").text = Localization.Instance.GetText("PurchasePanelScript_Unit") + SinglePiece.ToString("0.0") + " | " + Localization.Instance.GetText("Common_ReferencePrice") + goods.Price.ToString("0.0");
            // The total turns red when it exceeds what the other side can cover: the player's
            // count of item 1006 when buying, or the city bank when selling.
            if (Price > (isBuy ? GameMgr.Get<IItemManager>().GetGoods(1006).GoodsCout : GameMgr.Get<IMarketManager>().GetMarket(GameMgr.Get<ICityManager>().GetCityId()).CityBank))
            {              
                Get<Text>("Price").text = string.Format("{0}{1}  {2}<color=#FF4F4A>{3} {4}</color>", Localization.Instance.GetText("Common_Quantity"),CurrentCount, Localization.Instance.GetText("PurchasePanelScript_Price"), Price, Localization.Instance.GetText("Key_Gear"));
            }
            else
            {
                Get<Text>("Price").text = string.Format("{0}{1}  {2}{3} {4}", Localization.Instance.GetText("Common_Quantity"), CurrentCount, Localization.Instance.GetText("PurchasePanelScript_Price"), Price, Localization.Instance.GetText("Key_Gear"));
            }
        }
        SetProfitText();
    }

    void SetProfitText()
    {
        if (CurrentCount > 0)
        {
            var profit = 0f;
            // Profit per unit is measured against the reference price, with the sign flipped for
            // selling. For example, buying 5 units at 8 against a reference of 10 gives (10 - 8) *
            // 5 = 10, shown in green; the total is truncated to an int.
            if (isBuy)
            {
                profit = goods.Price - SinglePiece;
            }
            else
            {
                profit = SinglePiece - goods.Price;
            }
            var profitColor = (profit >= 0) ? "<color=#00FF29>" : "<color=#FF4F4A>";
            var PriceHint = (int)(profit * CurrentCount);
            Get<Text>("PriceHint").gameObject.SetActive(true);
            Get<Text>("PriceHint").text = Localization.Instance.Format(
                "PurchasePanelScript_ProfitHint",
                $"{profitColor}{PriceHint}</color>"
            );
        }
        else
        {
            Get<Text>("PriceHint").gameObject.SetActive(false);
        }
    }
    void Confrim(float BarginRate)
    {
        // The panel closes before the count check, so confirming with zero units simply closes it.
        MonoSingleton<UIManager>.Instance.Close("PurchasePanel");
        if (CurrentCount < 1)
        {
            return;
        }
        // BuyStop receives the rounded absolute total and two callbacks, one that records the deal
        // through PaidByOthers and one through Pay with the bargain rate. The callbacks read
        // CurrentCount and SinglePiece when they run, not at this call.
        GameMgr.Get<IFractionManager>().BuyStop(Mathf.RoundToInt(Mathf.Abs(SinglePiece * CurrentCount)), isBuy, ()=>
        {
            GameMgr.Get<IMarketManager>().PaidByOthers(GameMgr.Get<ICityManager>().GetCityId(), goods.Id, CurrentCount, SinglePiece, isBuy);
        }, ()=>
        {
            GameMgr.Get<IMarketManager>().Pay(GameMgr.Get<ICityManager>().GetCityId(), goods.Id, CurrentCount, SinglePiece, isBuy, BarginRate);
        });

    }

    void Cancel()
    {
        MonoSingleton<UIManager>.Instance.Close("PurchasePanel");
    }
    
}
