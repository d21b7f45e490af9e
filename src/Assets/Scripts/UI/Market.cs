using System.Collections.Generic;

/// <summary>
/// 城市市场：在售商品与城市银行的钱
/// </summary>
public class Market
{
    public List<Goods> GoodsList = new List<Goods>();

    public int CityBank;

    /// <summary>
    /// 城市银行平时的存款，进货时银行的钱向它恢复
    /// </summary>
    public int BankBase;
}
