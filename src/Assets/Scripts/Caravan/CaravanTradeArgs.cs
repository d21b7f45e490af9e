/*
 * Bundles the trading city, the partner city, a map id and an item key so trade panels can receive
 * them as one display argument.
 */
using App.Common;

using App.Core;


/// <summary> 商队交易参数（交易方，被交易方，商品ID，地图ID） </summary>
public class CaravanTradeArgs
{
    public CityData selfCity;
    public CityData tradeCity;
    public int mapID;
    public string itemID;
    public CaravanTradeArgs(CityData self, CityData trade, string id = "", int _mapID = 0)
    {
        this.selfCity = self;
        this.tradeCity = trade;
        this.itemID = id;
        this.mapID = _mapID;
    }
}
