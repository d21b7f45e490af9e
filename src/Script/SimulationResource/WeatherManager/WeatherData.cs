using System;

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
    /// 当前季节对引擎温度（负重）的影响
    /// </summary>
    public int CurSeasonBurden;
}
