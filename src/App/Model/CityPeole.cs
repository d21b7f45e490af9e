using System;
using System.Collections.Generic;

/// <summary>
/// 一座城市里的人物
/// </summary>
[Serializable]
public class CityPeole
{
    /// <summary>
    /// 人物ID与人物在城里的类型
    /// </summary>
    public Dictionary<int, int> CityPeoplePair = new Dictionary<int, int>();

    /// <summary>
    /// 城里的人物上一次换新的那一天
    /// </summary>
    public int RefreshDay;
}
