/// <summary>
/// Contract for bank actions: deposits, loans and finance products keyed by principal gear, with
/// repayment, profit collection and expiry handling.
/// </summary>
public interface IBankManager
{
    bool CheckBreak();
    void CreateAnDeposite(int principalGear);
    void TakeDeposite(int principalGear);
    void CreateAnLoan(int principalGear, int TimeMinutes);
    void PayLoan();
    void LoanExpired();
    void CreateAnFinance(int principalGear, int TimeMinutes, float HighProfit, float LowProfit);
    void GetProfit();
    void FinaceExpired();
    void GetInfo();
}
