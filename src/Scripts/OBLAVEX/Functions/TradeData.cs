using System;
using System.Collections.Generic;

/// <summary>
/// 以物易物的商人数据存档
/// </summary>
[Serializable]
public class TradeData : GameDataBase
{
    /// <summary>
    /// 各商人，键为商人（人物）的ID
    /// </summary>
    public Dictionary<int, TraderData> Traders = new Dictionary<int, TraderData>();
}

/// <summary>
/// 一个商人：他的交易包和他想要的物品种类
/// </summary>
[Serializable]
public class TraderData
{
    public List<Items> Goods = new List<Items>();

    /// <summary>
    /// 想要的物品所在的表（Parts、Equip、GameMaterials）
    /// </summary>
    public List<string> WantTables = new List<string>();
}
