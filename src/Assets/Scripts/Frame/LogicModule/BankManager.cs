/*
 * Runs an in-game bank with three products: a running deposit that earns interest daily, a single
 * fixed-term loan and a single fixed-term investment, all stored in one BankData object registered
 * at Init. Each public operation checks its preconditions first, then opens a DialogWindowUI, and
 * the state change happens inside that dialog's onConfirm callback, so cancelling leaves
 * everything unchanged. The player's holdings move through IItemManager using goods id 1006, while
 * the order fields record what the bank owes or is owed. Loans and investments schedule delayed
 * events 9198 and 9203 when created, and PayLoan cancels the loan event. Init must run before any
 * other method, since they all read _bankData.
 */
using System;
using UnityEngine;
using XLua;
using IxraTor.Core;
using IxraTor.Utilities;

/// <summary>
/// Implements IBankManager on top of LogicModuleBase; the only instance state is _bankData, so
/// every operation here communicates through that one object.
/// </summary>
public class BankManager : LogicModuleBase, IBankManager
{
    /// <summary>
    /// Holds _depositOrder, _loanOrder and _financeOrder under AllOrders, plus the BreakContract
    /// flag read by CheckBreak, PayLoan and GetInfo; it is filled by RegisterData in Init.
    /// </summary>
    public BankData _bankData;

   


  #region 初始化
    public override void Init()
    {
        base.Init();
        // RegisterData hands the data object back through the out parameter, and the timer below
        // is registered after this so its callback reads the registered object.
        if (!RegisterData(out _bankData))
        {
        }
        // Calls CreateDepositeInterest every 24 game hours with the Default tag; this is the only
        // code here that adds to deposit interest.
        GameMgr.Get<IGameTimer>().RegisterTimeRepeat(this.CreateDepositeInterest, GameDateTime.ByHours(24), GameTimerFuncTag.Default);
    }
    #endregion

    #region 违约标记



    /// <summary>
    /// Returns true while the breach flag is clear, so a true result means the player is in good
    /// standing.
    /// </summary>
    public bool CheckBreak()
    {
        return !_bankData.BreakContract;
    }




    #endregion
    #region 各种存款相关的操作
    /// <summary>
    /// 创建存款
    /// </summary>
    /// <param name="principalGear"></param>
    public void CreateAnDeposite(int principalGear)
    {
        // The request is compared with the current count of goods 1006, so depositing exactly the
        // held amount is allowed; the deduction itself waits for the confirm callback.
        if (principalGear > GameMgr.Get<IItemManager>().GetGoodsCout(1006))
        {
            UIManager.Instance.Open("DialogWindowUI", 0, "", new DialogWindowUI.DialogWindowUIArg
            (
              title: "Common_Inform",
              info: Singleton<Localization>.Instance.GetText("BankManagerScript_NoMoneyForDeposit"),
              confirmText: "Common_Confirm",
              onConfirm: () => {
                  return;
              }
              ));
            return;
        }
        else
        {
            UIManager.Instance.Open("DialogWindowUI", 0, "", new DialogWindowUI.DialogWindowUIArg
              (
              title: "Common_Inform",
              info:
              string.Format(Singleton<Localization>.Instance.GetText("BankManagerScript_Deposit"), principalGear, _bankData.AllOrders._depositOrder.PrincipalGear),
              confirmText: "Common_Confirm",
              cancelText: "Common_Cancel",
              onConfirm: () => {
                  // Principal is increased before the preview is computed, so the daily interest
                  // shown is based on the new total. Example: 500 already deposited plus 500 more
                  // at a rate of 0.01 gives his = 10.
                  _bankData.AllOrders._depositOrder.PrincipalGear += principalGear;
                  GameMgr.Get<IItemManager>().AddGoods(1006, -principalGear);
                  int his = (int)(_bankData.AllOrders._depositOrder.PrincipalGear * HardCodeBank.DayDepositeInterest);
                  UIManager.Instance.Open("DialogWindowUI", 0, "", new DialogWindowUI.DialogWindowUIArg
                  (
                  title: "Common_Inform",
                  info: 
                  string.Format(Singleton<Localization>.Instance.GetText("BankManagerScript_AfterDeposit"),(_bankData.AllOrders._depositOrder.PrincipalGear),his, _bankData.AllOrders._depositOrder.InterestGear),
                  confirmText: "Common_Confirm",
                  onConfirm: () => {
                      return;
                  
                  
                  }
                  ));
                  return;
              }
              ));
        }
    }
 
    /// <summary>
    /// 取出存款
    /// </summary>
    /// <param name="principalGear"></param>
    public void TakeDeposite(int principalGear)
    {
        // Compares the request with the deposit order's TotalGear; asking for exactly that amount
        // is allowed.
        if ( _bankData.AllOrders._depositOrder.TotalGear < principalGear)
        {

            UIManager.Instance.Open("DialogWindowUI", 0, "", new DialogWindowUI.DialogWindowUIArg
               (
               title: "Common_Inform",
               info: string.Format(Singleton<Localization>.Instance.GetText("BankManagerScript_CantWithdraw"), _bankData.AllOrders._depositOrder.TotalGear,principalGear),
               confirmText: "Common_Confirm",
               onConfirm: () => {
                   return;
               }
               ));
            return;
        }
        else
        {
            UIManager.Instance.Open("DialogWindowUI", 0, "", new DialogWindowUI.DialogWindowUIArg
            (
            title: "Common_Inform",
            info:
                string.Format(Singleton<Localization>.Instance.GetText("BankManagerScript_WithdrawConfirm"),_bankData.AllOrders._depositOrder.PrincipalGear, _bankData.AllOrders._depositOrder.InterestGear, principalGear),
            confirmText: "Common_Confirm",
             cancelText: "Common_Cancel",
            onConfirm: () => {
                // Withdrawals come out of interest first. The amount is subtracted from
                // InterestGear, any shortfall (a negative InterestGear) is taken from principal
                // through Math.Min(0, …), and then interest is clamped back to zero. Example:
                // principal 500, interest 30, withdraw 100 gives interest -70, then principal 430
                // and interest 0, and the player receives 100.
                _bankData.AllOrders._depositOrder.InterestGear -= principalGear;//利息 
                _bankData.AllOrders._depositOrder.PrincipalGear += Math.Min(0, _bankData.AllOrders._depositOrder.InterestGear);
                if (_bankData.AllOrders._depositOrder.InterestGear < 0)
                {
                    _bankData.AllOrders._depositOrder.InterestGear = 0;
                }
                // The player receives exactly the requested amount, however it was split between
                // interest and principal.
                GameMgr.Get<IItemManager>().AddGoods(1006, principalGear);
                UIManager.Instance.Open("DialogWindowUI", 0, "", new DialogWindowUI.DialogWindowUIArg
                (
                title: "Common_Inform",
                info:
                string.Format(Singleton<Localization>.Instance.GetText("BankManagerScript_AfterWithDraw"), _bankData.AllOrders._depositOrder.PrincipalGear, _bankData.AllOrders._depositOrder.InterestGear),
                confirmText: "Common_Confirm",
                onConfirm: () => {
                    GameMgr.Get<IItemManager>().AddGoods(1006, -40);
                    return;
                }
                ));
                return;
            }
            ));
        }
    }
    /// <summary>
    /// Returns the _bankData field that every operation here reads and writes.
    /// </summary>
    public BankData GetBankData() {
        return _bankData;
    }
    #endregion

    #region 存款利息计算
    /// <summary>
    /// 存款利息计算
    /// </summary>
    /// <param name="gameDateTime"></param>
    /// <returns></returns>
    private bool CreateDepositeInterest(GameDateTime gameDateTime)
    {
        // Daily interest is principal times DayDepositeInterest, truncated by the int cast and
        // added to InterestGear. It is based only on PrincipalGear, so interest never compounds.
        // Example: principal 1234 at 0.01 gives 12.34, which becomes 12; a principal too small to
        // reach 1 earns nothing.
        int _his = (int)(_bankData.AllOrders._depositOrder.PrincipalGear * HardCodeBank.DayDepositeInterest);
        _bankData.AllOrders._depositOrder.InterestGear +=_his;
        return true;
    }
   #endregion
    #region 各种借款相关的操作

    /// <summary>
    /// 创建借款
    /// </summary>
    /// <param name="principalGear"></param>
    public void CreateAnLoan(int principalGear, int TimeMinutes)
    {
        // Only one loan at a time: any positive TotalGear on the loan order blocks a new one.
        if (_bankData.AllOrders._loanOrder.TotalGear > 0)
        {
            UIManager.Instance.Open("DialogWindowUI", 0, "", new DialogWindowUI.DialogWindowUIArg
            (
              title: "Common_Inform",
              info: Singleton<Localization>.Instance.GetText("BankManagerScript_CantLoan"),
              confirmText: "Common_Confirm",
              onConfirm: () => {
                  return;
              }
              ));
            return;
        }
        else
        {
            // Interest for the whole term is fixed here as principal × term days ×
            // DayLoanInterest, truncated. Example: 1000 over a term whose Days is 3 at 0.05 gives
            // 150. The lambda captures his, so the confirmed loan uses the same figure the dialog
            // showed.
            int his = 
           (int)((float)principalGear *(float)  GameDateTime.ByMinutes(TimeMinutes).Days * HardCodeBank.DayLoanInterest);
            UIManager.Instance.Open("DialogWindowUI", 0, "", new DialogWindowUI.DialogWindowUIArg
            (
               title: "Common_Inform",
               info:
               string.Format(Singleton<Localization>.Instance.GetText("BankManagerScript_LoanConfirm"), principalGear, GameDateTime.ByMinutes(TimeMinutes).Days) +
               his,
               confirmText: "Confirm_Good",
               cancelText: "Deny_BuLe",
               onConfirm: () => {
                   GameMgr.Get<IItemManager>().AddGoods(1006, principalGear);//获得金钱
                   _bankData.AllOrders._loanOrder.PrincipalGear += principalGear;//借款金额
                   // Interest is assigned rather than added, while principal uses +=; creating a
                   // loan requires no outstanding total, so both fields start from that state.
                   _bankData.AllOrders._loanOrder.InterestGear = his;
                   // Schedules delayed event 9198 for the end of the term; PayLoan cancels the
                   // same id when the loan is repaid.
                   GameMgr.Get<IEventManager>().DelayEvent(9198, GameDateTime.ByMinutes(TimeMinutes), true);
                   // ExpireDay is the time GetInfo subtracts the current time from to show the
                   // days remaining.
                   _bankData.AllOrders._loanOrder.ExpireDay = GameMgr.Get<IGameTimer>().GetNow() + GameDateTime.ByMinutes(TimeMinutes);

                   return;
               }
               ));
        }
    }
    /// <summary>
    /// 偿还贷款
    /// </summary>
    public void PayLoan()
    {
        // A breach adds a flat 2000 to the amount due. Example: a loan total of 1150 with the flag
        // set gives 3150. With no loan left but the flag still set, the total is 2000, so
        // repayment is still offered and is the way to clear the flag.
        int TotalGear = _bankData.AllOrders._loanOrder.TotalGear + (_bankData.BreakContract ? 2000 : 0);
        if (TotalGear<=0)
        {
            UIManager.Instance.Open("DialogWindowUI", 0, "", new DialogWindowUI.DialogWindowUIArg
            (
              title: "Common_Inform",
              info: Singleton<Localization>.Instance.GetText("BankManagerScript_NoLoan"),
              confirmText: "Common_Confirm",
              onConfirm: () => {
                  return;
              }
              ));
            return;
        }
        else
        {
            UIManager.Instance.Open("DialogWindowUI", 0, "", new DialogWindowUI.DialogWindowUIArg
               (
               title: "Common_Inform",
               info:
               string.Format(Singleton<Localization>.Instance.GetText("BankManagerScript_LoanInfo"), TotalGear)+ (_bankData.BreakContract ? Singleton<Localization>.Instance.GetText("BankManagerScript_LoanInfoDefault") : ""),
               confirmText: "Confirm_Good",
               cancelText: "Deny_BuLe",
               onConfirm: () => {
                   // Affordability is checked only at confirm time, against the TotalGear captured
                   // when PayLoan was called; if the player is short, nothing is deducted and the
                   // loan stays as it was.
                   if (TotalGear> GameMgr.Get<IItemManager>().GetGoodsCout(1006))
                   {
                       UIManager.Instance.Open("DialogWindowUI", 0, "", new DialogWindowUI.DialogWindowUIArg
                       (
                       title: "Common_Inform",
                       info: Singleton<Localization>.Instance.GetText("BankManagerScript_NotEnoghToPayLoan"),
                       confirmText: "Common_Confirm",
                       onConfirm: () => {
                           return;
                       }
                       ));
                           return;
                   }
                   // Repayment is all or nothing: the whole total is deducted, then principal and
                   // interest are both zeroed.
                   GameMgr.Get<IItemManager>().AddGoods(1006, -TotalGear);
                  //贷款还清
                   _bankData.AllOrders._loanOrder.PrincipalGear = 0;
                    _bankData.AllOrders._loanOrder.InterestGear = 0;
                   // Cancels the 9198 delay scheduled in CreateAnLoan.
                   GameMgr.Get<IEventManager>().CancleDelay(9198);
                   if (_bankData.BreakContract)
                   {
                        UIManager.Instance.Open("DialogWindowUI", 0, "", new DialogWindowUI.DialogWindowUIArg
                       (
                        title: "Common_Inform",
                        info: Singleton<Localization>.Instance.GetText("BankManagerScript_EliminateDefaultRecords"),
                        confirmText: "Common_Confirm",
                        onConfirm: () => {
                            return;
                        }
                       ));
                       // The flag is cleared straight after the dialog opens, not inside its
                       // confirm callback.
                       _bankData.BreakContract = false;
                   }
                   else
                   {
                       UIManager.Instance.Open("DialogWindowUI", 0, "", new DialogWindowUI.DialogWindowUIArg
                       (
                       title: "Common_Inform",
                       info: Singleton<Localization>.Instance.GetText("BankManagerScript_PayLoanInTime"),
                       confirmText: "Common_Confirm",
                       onConfirm: () => {
                           return;
                       }
                       ));
                       // This status change happens only on an on-time repayment; a repayment that
                       // clears a breach skips it.
                       GameMgr.Get<IPeopleManager>().ChageStatus(true, 6, 1);
                   }
                    return;
               }
               ));
        }
    }
    /// <summary>
    /// 过期处理
    /// </summary>
    public void LoanExpired()
    {
        // Does nothing when no loan is outstanding, for example when it was repaid before expiry.
        if (_bankData.AllOrders._loanOrder.TotalGear > 0)
        {

            UIManager.Instance.Open("DialogWindowUI", 0, "", new DialogWindowUI.DialogWindowUIArg
            (
               title: "Common_Inform",
               info: Singleton<Localization>.Instance.GetText("BankManagerScript_PayLoanOutofTime"),
               confirmText: "Common_Confirm",
               onConfirm: () => {
                   // The status penalty and the breach flag both apply only once the player
                   // confirms this notice.
                   GameMgr.Get<IPeopleManager>().ChageStatus(false, 6, -10);
                   _bankData.BreakContract = true;
                   return;
               }
               ));
        }
    }

    #endregion
    #region 各种理财相关的操作
    /// <summary>
    /// 创建理财
    /// </summary>
    /// <param name="principalGear"></param>
    /// <param name="TimeMinutes"></param>
    /// <param name="HighProfit"></param>
    /// <param name="LowProfit"></param>
    public void CreateAnFinance(int principalGear, int TimeMinutes, float HighProfit, float LowProfit)
    {
        // Funds are checked first, then the one-investment rule; either failure shows a notice and
        // returns before any prompt.
        if (principalGear> GameMgr.Get<IItemManager>().GetGoodsCout(1006))
        {
            UIManager.Instance.Open("DialogWindowUI", 0, "", new DialogWindowUI.DialogWindowUIArg
            (
              title: "Common_Inform",
              info: Singleton<Localization>.Instance.GetText("BankManagerScript_NoMoneyForManageMoney"),
              confirmText: "Common_Confirm",
              onConfirm: () => {
                  return;
              }
              ));
            return;
        }
        if (_bankData.AllOrders._financeOrder.PrincipalGear>0)
        {
            UIManager.Instance.Open("DialogWindowUI", 0, "", new DialogWindowUI.DialogWindowUIArg
            (
              title: "Common_Inform",
              info: Singleton<Localization>.Instance.GetText("BankManagerScript_CanManageMoney"),
              confirmText: "Common_Confirm",
              onConfirm: () => {
                  return;
              }
              ));
            return;
        }
        UIManager.Instance.Open("DialogWindowUI", 0, "", new DialogWindowUI.DialogWindowUIArg
   (
                  title: "Common_Inform",
                  info: string.Format(Singleton<Localization>.Instance.GetText("BankManagerScript_ManagerMoneyConfirm"), principalGear, (HighProfit * 100).ToString("0.0"), (LowProfit * 100).ToString("0.0"), GameDateTime.ByMinutes(TimeMinutes).Days),
       confirmText: "Confirm_Good",
       cancelText: "Deny_BuLe",
       onConfirm: () => {
           // Clearing IsExpired makes GetProfit refuse a payout until FinaceExpired sets it again.
           _bankData.AllOrders._financeOrder.IsExpired = false;
           float Profit = 0.0f;
           // The rate is drawn once at confirm time; for floats, UnityEngine.Random.Range can
           // return either end of the range. Profit is principal × term days × rate, truncated.
           // Example: 1000 for 7 days at 0.02 gives 140, fixed in ProfitGear from now on.
           Profit = UnityEngine.Random.Range(LowProfit, HighProfit);
           int his = (int)((float)principalGear * (float)GameDateTime.ByMinutes(TimeMinutes).Days * Profit);
           _bankData.AllOrders._financeOrder.ProfitGear = his;
           GameMgr.Get<IItemManager>().AddGoods(1006, -principalGear);
           _bankData.AllOrders._financeOrder.PrincipalGear += principalGear;
           // Schedules event 9203 for the end of the term; the ExpireDay below feeds the countdown
           // in GetInfo.
           GameMgr.Get<IEventManager>().DelayEvent(9203, GameDateTime.ByMinutes(TimeMinutes), true);
           _bankData.AllOrders._financeOrder.ExpireDay = GameMgr.Get<IGameTimer>().GetNow()+ GameDateTime.ByMinutes(TimeMinutes);

           return;
       }
       ));
    }
    /// <summary>
    /// 获得理财
    /// </summary>
    public void GetProfit()
    {
        // A payout needs both an existing investment and IsExpired to be set; each check shows its
        // own notice.
        if (_bankData.AllOrders._financeOrder.PrincipalGear <= 0)
        {
            UIManager.Instance.Open("DialogWindowUI", 0, "", new DialogWindowUI.DialogWindowUIArg
            (
              title: "Common_Inform",
              info: Singleton<Localization>.Instance.GetText("BankManagerScript_NoManageMoney"),
              confirmText: "Common_Confirm",
              onConfirm: () => {
                  return;
              }
              ));
            return;
        }
        if (!_bankData.AllOrders._financeOrder.IsExpired)
        {
            UIManager.Instance.Open("DialogWindowUI", 0, "", new DialogWindowUI.DialogWindowUIArg
            (
              title: "Common_Inform",
              info: Singleton<Localization>.Instance.GetText("BankManagerScript_CantTakeManageMoney"),
              confirmText: "Common_Confirm",
              onConfirm: () => {
                  return;
              }
              ));
            return;
        }
        else
        {
            UIManager.Instance.Open("DialogWindowUI", 0, "", new DialogWindowUI.DialogWindowUIArg
            (
            title: "Common_Inform",
            info: string.Format(Singleton<Localization>.Instance.GetText("BankManagerScript_TakeManageMoney"), _bankData.AllOrders._financeOrder.TotalGear),
            confirmText: "Common_Confirm",
            onConfirm: () => {
                return;
            }
            ));
            // The payout and reset run right after the dialog is opened, not in its callback.
            // TotalGear is read before PrincipalGear and ProfitGear are zeroed, so it uses the
            // values the investment still held.
            GameMgr.Get<IItemManager>().AddGoods(1006, _bankData.AllOrders._financeOrder.TotalGear);
            _bankData.AllOrders._financeOrder.IsExpired = false;
            _bankData.AllOrders._financeOrder.PrincipalGear = 0;
            _bankData.AllOrders._financeOrder.ProfitGear =0;
            return;
        }
    }
    /// <summary>
    /// 理财过期
    /// </summary>
    public void FinaceExpired()
    {
        // Shows ProfitGear and marks the investment expired only when the notice is confirmed, so
        // GetProfit stays locked until then.
        UIManager.Instance.Open("DialogWindowUI", 0, "", new DialogWindowUI.DialogWindowUIArg
            (
           title: "Common_Inform",
           info: string.Format(Singleton<Localization>.Instance.GetText("BankManagerScript_ManageMonyOutDate"), _bankData.AllOrders._financeOrder.ProfitGear),
           confirmText: "Common_Confirm",
           onConfirm: () => {
               _bankData.AllOrders._financeOrder.IsExpired = true;
               return;
           }
           ));
    }
    #endregion





    public void GetInfo()
    {
        // Builds one summary by joining localized pieces: deposit principal and interest, then
        // loan principal and interest. A loan status line follows only when loan principal is
        // positive, showing either the days left until ExpireDay or the breach text. The finance
        // principal is appended as a raw number after Property7, followed by the days left or the
        // ready profit when an investment exists.
        UIManager.Instance.Open("DialogWindowUI", 0, "", new DialogWindowUI.DialogWindowUIArg
        (
              title: "Common_Inform",
              info:
              Singleton<Localization>.Instance.GetText("BankManagerScript_Property1")+
              Singleton<Localization>.Instance.Format("BankManagerScript_Property2", _bankData.AllOrders._depositOrder.PrincipalGear.ToString()) +
               Singleton<Localization>.Instance.Format("BankManagerScript_Property3", _bankData.AllOrders._depositOrder.InterestGear.ToString()) +
               Singleton<Localization>.Instance.Format("BankManagerScript_Property11", _bankData.AllOrders._loanOrder.PrincipalGear.ToString()) +
               Singleton<Localization>.Instance.Format("BankManagerScript_Property12", _bankData.AllOrders._loanOrder.InterestGear.ToString()) +
               (_bankData.AllOrders._loanOrder.PrincipalGear > 0 ? (!_bankData.BreakContract ? Singleton<Localization>.Instance.Format("BankManagerScript_Property5", (_bankData.AllOrders._loanOrder.ExpireDay - GameMgr.Get<IGameTimer>().GetNow()).Days.ToString()) : Singleton<Localization>.Instance.GetText("BankManagerScript_Property4")) : "") +
               Singleton<Localization>.Instance.GetText("BankManagerScript_Property7") +
               _bankData.AllOrders._financeOrder.PrincipalGear + 
              (_bankData.AllOrders._financeOrder.PrincipalGear > 0 ? (!_bankData.AllOrders._financeOrder.IsExpired ? Singleton<Localization>.Instance.Format("BankManagerScript_Property9", (_bankData.AllOrders._financeOrder.ExpireDay - GameMgr.Get<IGameTimer>().GetNow()).Days.ToString()) : Singleton<Localization>.Instance.Format("BankManagerScript_Property8", _bankData.AllOrders._financeOrder.ProfitGear.ToString())) : ""),
                confirmText: "Common_Confirm",
              onConfirm: () => {
                  return;
              }
              ));
    }
}
