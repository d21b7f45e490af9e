/*
 * Each frame maps the current weather's table id to a visual type, or to Normal outside gameplay
 * or underground. It dispatches WeatherMsg.ChangeWeather with WeatherArgs only when that type
 * differs from the one shown last.
 */
using App.Common;
using IxraTor.Core;
using IxraTor.Utilities;
using UnityEngine;

/// <summary>
/// 场景中的天气表现：跟随当前天气（WeatherData.NowWeather）切换天气类型，
/// 变化时发送WeatherMsg.ChangeWeather，由各天气特效（WeatherEffectMono）与音效响应
/// </summary>
public class WeatherMono : MonoBehaviour
{
    /// <summary>
    /// 画面上的天气类型
    /// </summary>
    public enum WeatherType
    {
        Normal,
        Rain,
        HeavyRain,
        Fog,
        Snow
    }

    /// <summary>
    /// 当前表现的天气
    /// </summary>
    public WeatherType CurrentType { get; private set; } = WeatherType.Normal;

    /// <summary>
    /// 当前表现的天气（音效按其名字选择）
    /// </summary>
    public WeatherType WeatherTypes
    {
        get { return CurrentType; }
    }

    void Update()
    {
        // Defaults to Normal, so leaving gameplay or going underground also sends a change back to
        // Normal.
        WeatherType type = WeatherType.Normal;
        //游戏中且不在地下时才表现天气
        if (GameMgr.Enable && !GameMgr.Get<IStateSceneManager>().ParamsResult.GetIsUnderground())
        {
            type = ToWeatherType(MonoSingleton<Data>.Instance.Get<WeatherData>().NowWeather.allweather.id);
        }
        // Comparing with CurrentType sends one message per change instead of one every frame.
        if (type != CurrentType)
        {
            CurrentType = type;
            Singleton<MessageManager>.Instance.Get<WeatherMsg>().DispatchMessage(WeatherMsg.ChangeWeather, this, new WeatherArgs(type));
        }
    }

    /// <summary>
    /// 天气表（Weather）的ID对应的表现：0晴 1阴 2小雨 3暴雨 4沙暴 5雪
    /// </summary>
    private static WeatherType ToWeatherType(int weatherId)
    {
        switch (weatherId)
        {
            case 2:
                return WeatherType.Rain;
            case 3:
                return WeatherType.HeavyRain;
            case 4:
                return WeatherType.Fog;
            case 5:
                return WeatherType.Snow;
            default:
                // Ids 0 and 1, and any other id not listed, show as Normal.
                return WeatherType.Normal;
        }
    }
}
