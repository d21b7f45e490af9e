/*
 * Retreat panel with three options: common, fast and emergency. Each option has a success rate
 * from IBattleManager.FallBackRate(infection, power) and a cost in one item. OnDisplay works out
 * the infection value and assigns the click actions to fields that ChildValueBind ties to child
 * buttons. Update recomputes the rate and cost strings every frame and calls CommitValue. A click
 * runs FallBack, which checks stock, spends the cost, rolls the escape and then either continues
 * the battle or closes it.
 */
using IxraTor.Core;
using System;
using UnityEngine;
using UnityEngine.UI;
using IxraTor.Utilities;
using GUtility;

public class FallBackUI : UIBase
{
#pragma warning disable CS0414

    #region Member field
    /// <summary>
    /// Each attribute names a child object and a member of it, onClick or text, that this field is
    /// bound to.
    /// </summary>
    [ChildValueBind("CommonFallBack", "onClick")]
    private Action _onButtonCommonFallBackClick;

    [ChildValueBind("_commonRateText", "text")]
    private string _commonRateString;

    [ChildValueBind("_commonCostText", "text")]
    private string _commonCostString;
    //快速撤退
    [ChildValueBind("FastFallBack", "onClick")]
    private Action _onButtonFastFallBackClick;

    [ChildValueBind("_fastRateText", "text")]
    private string _fastRateString;

    [ChildValueBind("_fastCostText", "text")]
    private string _fastCostString;
    //紧急撤退
    [ChildValueBind("FireFallBack", "onClick")]
    private Action _onButtonFireFallBackClick;

    [ChildValueBind("_fireRateText", "text")]
    private string _fireRateString;

    [ChildValueBind("_fireCostText", "text")]
    private string _fireCostString;

    /// <summary>
    /// Infection value that drives every rate and cost on this panel.
    /// </summary>
    private int _tempInfection;
    /// <summary>
    /// The raw args are kept so a failed escape outside battle can open BattleWindow with the same
    /// argument.
    /// </summary>
    private object _tempArgs;

#pragma warning restore CS0414
    #endregion

    #region Properties
    public override int UILayer
    {
        get { return 0; }
    }
    #endregion 

    #region UI lifecycle
    void Start()
    {

    }

    /// <summary>
    /// 界面打开时回调，可以做初始化数据操作
    /// </summary>
    /// <param name="args"></param>
    public override void OnDisplay(object args)
    {
        _tempArgs = args;
        //如果args传进来的不是-1 则正在战斗节点 用传进来的参数代替
        if (int.Parse(args.ToString().Split('_')[0]) != -1)
        {
            _tempInfection = int.Parse(args.ToString().Split('_')[0]);
        }
        //否则正在闯关战斗节点 从战斗结果获取感染值
        else
        {
            _tempInfection = GameMgr.Get<IStateSceneManager>().ParamsResult.GetInfectionValueResult();
        }
        CommitValue();

        _onButtonCommonFallBackClick = () =>
        {
            // Power 30 with a cost of 0 of item 1006, so the stock check passes whenever that
            // count is not negative.
            FallBack(30, 0, 1006);
        };
        _onButtonFastFallBackClick = () =>
        {
            // Power 100. The cost is NeedMeat() of item 1071.
            FallBack(100, NeedMeat(), 1071);
        };
        _onButtonFireFallBackClick = () =>
        {
            // Power 120. The cost is five times infection in item 1002; for example, infection 12
            // costs 60.
            FallBack(120, _tempInfection * 5, 1002);
        };
        Get<Button>("Close").onClick.RemoveAllListeners();
        Get<Button>("Close").onClick.AddListener(() => { UIManager.Instance.Close(this); });
        // The close button shows only while FindUI finds BattleWindow.
        Get<Button>("Close").gameObject.SetActive(UIManager.Instance.FindUI("BattleWindow"));

      
    }
    void Update()
    {
        // Strings are rebuilt each frame, so rates and costs track _tempInfection without further
        // calls.
        RateAndCostTextShow();
        CommitValue();
    }
    /// <summary>
    /// 撤退需要的肉数量
    /// </summary>
    /// <returns>返回所需肉的数量</returns>
    private int NeedMeat()
    {
        int NeedMeatCount;
        // Integer division with a floor of 1. For example, infection 29 gives 0, raised to 1; 45
        // gives 1; 95 gives 3.
        NeedMeatCount = _tempInfection / 30;
        if (NeedMeatCount < 1)
            NeedMeatCount = 1;
        return NeedMeatCount;
    }
    /// <summary>
    /// 撤退几率和代价Text的显示
    /// </summary>
    private void RateAndCostTextShow()
    {
        // Each option calls FallBackRate with the same power that its click passes to FallBack, so
        // the shown rate is the threshold used in the roll.
        _commonRateString = GameMgr.Get<IBattleManager>().FallBackRate(_tempInfection, 30) + "%";
        _commonCostString = Localization.Instance.GetText("FallBackUIScript_NoCost"); 
        _fastRateString = GameMgr.Get<IBattleManager>().FallBackRate(_tempInfection, 100) + "%";
        _fastCostString = Localization.Instance.GetText("FallBackUIScript_ZombieMeat") + NeedMeat().ToString() + " \n" ;
        _fireRateString = GameMgr.Get<IBattleManager>().FallBackRate(_tempInfection, 120) + "%";
        _fireCostString = Localization.Instance.GetText("FallBackUIScript_Gas") + (_tempInfection * 5).ToString() + " ";

    }
    /// <summary>
    /// 不同撤退选项的方法
    /// </summary>
    /// <param name="Possibility">几率</param>
    /// <param name="UseCount">消耗数量</param>
    /// <param name="UseID"></param>
    private void FallBack(int Possibility, int UseCount, int UseID)
    {
        // With too little stock, only a failure dialog opens. Nothing is spent, and the panel
        // stays open.
        if (GameMgr.Get<IItemManager>().GetGoodsCout(UseID) < UseCount)
        {
            UIManager.Instance.Open("DialogWindowUI", new DialogWindowUI.DialogWindowUIArg("Common_Failure", Localization.Instance.GetText("FallBackUIScript_NeedResource") , null, "Common_Confirm"));
            return;
        }
        // The panel closes and the cost is spent before the roll, so the items are used whether or
        // not the escape works.
        UIManager.Instance.Close(this);
        GameMgr.Get<IItemManager>().GetGoods(UseID).GoodsCout -= UseCount;
        // Range(0, 100) on ints returns 0 to 99, and the escape fails when the roll is at least
        // the rate. For example, rate 70 lets rolls 0 to 69 succeed, a 70% chance. A rate of 100
        // or more always succeeds.
        if (UnityEngine.Random.Range(0, 100) >= GameMgr.Get<IBattleManager>().FallBackRate(_tempInfection, Possibility))
        {
            // A failed escape goes one of two ways: inside an open battle the fight continues, and
            // otherwise a battle starts.
            if (UIManager.Instance.FindUI("BattleWindow"))
            {
                UIManager.Instance.Open("DialogWindowUI", new DialogWindowUI.DialogWindowUIArg(Localization.Instance.GetText("BattleWindow_Escape"), Localization.Instance.GetText("FallBackUIScript_FailEscape"), null, "Common_Confirm", () =>
                {
                    //撤退失败直接跳过战
                    if (GameMgr.Get<IBattleManager>().GetCurrentBattle().CurDistance > 1)
                    {
                        // When the current battle's distance is above 1, the fight moves on a
                        // round with NextRound(false, 1). At distance 1 or less, Fight runs
                        // instead.
                        UIManager.Instance.GetUI("BattleWindow").gameObject.GetComponent<BattleWindowNew>().NextRound(false, 1);
                    }
                    else
                    {
                        UIManager.Instance.GetUI("BattleWindow").gameObject.GetComponent<BattleWindowNew>().Fight();
                    }
                }));
            }
            else
            {
                // No battle is open, so confirming opens BattleWindow with the panel's original
                // args.
                UIManager.Instance.Open("DialogWindowUI", new DialogWindowUI.DialogWindowUIArg(Localization.Instance.GetText("BattleWindow_Escape"), Localization.Instance.GetText("FallBackUIScript_FailandBattle"), null, "Common_Confirm", () =>
                {
                    //打开战斗框
                    UIManager.Instance.Open("BattleWindow", _tempArgs);

                }));
            }
        }
        else
        {
            // On success, confirming closes any open battle window and then calls
            // CheckDieOfZombie.
            UIManager.Instance.Open("DialogWindowUI", new DialogWindowUI.DialogWindowUIArg(Localization.Instance.GetText("BattleWindow_Escape"), Localization.Instance.GetText("FallBackUIScript_SucceedEscape"), null, "Common_Confirm", () => {
                if (UIManager.Instance.FindUI("BattleWindow"))
                {
                    UIManager.Instance.Close("BattleWindow");
                }
                GameMgr.Get<IBattleManager>().CheckDieOfZombie();
            }));
        }
    }
    #endregion
}
