using System;

/// <summary>
/// 天气变化消息（WeatherMsg.ChangeWeather）的参数
/// </summary>
public class WeatherArgs : EventArgs
{
    /// <summary>
    /// 变化后的天气
    /// </summary>
    public WeatherMono.WeatherType New;

    public WeatherArgs(WeatherMono.WeatherType newType)
    {
        New = newType;
    }
}
