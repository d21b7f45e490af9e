using System;
using System.Collections.Generic;

/// <summary>
/// 市场模块数据存档
/// </summary>
[Serializable]
public class MarketData : GameDataBase
{
    /// <summary>
    /// 各城市的市场，键为“地图ID_城市ID”
    /// </summary>
    public Dictionary<string, Market> Markets = new Dictionary<string, Market>();
}
