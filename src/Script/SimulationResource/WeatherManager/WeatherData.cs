using System;
using System.Collections.Generic;

/// <summary>
/// 天气存档数据
/// </summary>
[Serializable]
public class WeatherData : GameDataBase
{
    /// <summary>
    /// 当前天气
    /// </summary>
    public Weather NowWeather = new Weather();

    /// <summary>
    /// 天气预报：按开始时间排列的天气，覆盖当前及之后的一段时间
    /// </summary>
    public List<Weather> Weathers = new List<Weather>();

    /// <summary>
    /// 当前季节对引擎温度（负重）的影响
    /// </summary>
    public int CurSeasonBurden;
}
