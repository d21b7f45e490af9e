using System.Collections.Generic;

/// <summary>
/// 城市市场：在售商品与城市银行的钱
/// </summary>
public class Market
{
    public List<Goods> GoodsList = new List<Goods>();

    public int CityBank;
}
