/*
 * Serializable bank save data with one deposit, one loan and one finance order slot, plus a
 * contract-break flag. Each order's TotalGear adds its principal to its interest or profit.
 */
using XLua;

[System.Serializable, LuaCallCSharp(GenFlag.No)]
public class BankData :GameDataBase
{
    [UnityEngine.SerializeField]
    public Orderment AllOrders = new Orderment();
    [UnityEngine.SerializeField]
    public bool BreakContract;

}
public class Orderment {
    public DepositOrder _depositOrder = new DepositOrder();//存款
    public LoanOrder _loanOrder = new LoanOrder();//贷款订单
    public FinanceOrder _financeOrder = new FinanceOrder();//理财订单
}
//存款订单
public class DepositOrder {
    public int PrincipalGear;//存款本金
    public int InterestGear;//存款利息
    /// <summary>
    /// Computed on every read rather than stored, so it always follows the two fields.
    /// </summary>
    public int TotalGear
    {
        get { return PrincipalGear + InterestGear; }
    }
}
//贷款订单
public class LoanOrder
{
    public int PrincipalGear;//贷款本金
    public int InterestGear;//贷款利息
    public GameDateTime ExpireDay;//到期时间
    public int TotalGear
    {
        get { return PrincipalGear + InterestGear; }
    }
}
//理财订单
public class FinanceOrder {
    /// <summary>
    /// A finance order carries an expiry flag as well as its expiry day.
    /// </summary>
    public bool IsExpired;//是否过期
    public int PrincipalGear;//理财本金
    public int ProfitGear;//理财收益
    public GameDateTime ExpireDay;//到期时间
    public int TotalGear
    {
        get { return PrincipalGear + ProfitGear; }
    }
}
