/*
 * Declares trader queries and trades built from sell and buy dictionaries.
 */
using System.Collections.Generic;
using UnityEngine;
public interface ITradeManager
{
    List<Items> GetCurrentTraderData(int ID);
    /// <summary>
    /// The same two int-to-int dictionaries are passed to both CheckValueRate and TradeAction,
    /// along with the trader id.
    /// </summary>
    float CheckValueRate(Dictionary<int, int> TradeSellContent, Dictionary<int, int> TradeBuyContent, int CurrentTrader);
    void TradeAction(Dictionary<int, int> TradeSellContent, Dictionary<int, int> TradeBuyContent, int CurrentTraderID);
    bool IsWant(int ID, int CurrentTrader);
}
