using System.Collections.Generic;

/// <summary>
/// 派系数据：玩家与各派系的友好度
/// </summary>
public class FractionData : GameDataBase
{
    public List<int> AllFractionFriendly = new List<int>();

    /// <summary>
    /// 玩家所属派系，-1为无
    /// </summary>
    public int CurrentFraction = -1;

    /// <summary>
    /// 势力城市中各派系的影响力点数：键为“地图ID_城市ID”，值按派系ID排列
    /// </summary>
    public Dictionary<string, List<int>> CityInfluence = new Dictionary<string, List<int>>();
}
