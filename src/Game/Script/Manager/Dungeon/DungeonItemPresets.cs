/*
 * Serializable pair of a preset name and the stock a member carries.
 */
using System;

/// <summary>
/// 进入地牢时队员携带物品的预设
/// </summary>
[Serializable]
public class DungeonItemPresets
{
    public string name = "";

    public StockInfo stockInfo = new StockInfo();
}
