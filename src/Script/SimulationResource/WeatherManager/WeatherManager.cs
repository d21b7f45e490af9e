/*
 * Keeps a weather forecast: a list of consecutive spells, each starting where the previous one
 * ends. Init starts a fresh forecast when no saved one exists, refreshes it, and registers
 * OnMinute with the game timer as a one-minute repeat. Each minute, UpdateWeather appends spells
 * until the forecast reaches 48 hours ahead and drops spells that ended more than 24 hours ago. It
 * then sets the current spell and the season burden. Each next spell comes from the previous
 * spell's ChangeTo list, filtered by season, with a randomized duration.
 */
using System.Collections.Generic;
using App.Common;
using IxraTor.Utilities;
using UnityEngine;
using Random = UnityEngine.Random;

/// <summary>
/// 天气管理（ModuleEnum.WeatherManager）。
/// 季节按游戏天数轮换（每季HardCode.SeasonDays天），季节对引擎温度的影响读Season表；
/// 天气按天气表（Weather）排成预报：一个天气结束时，从它的ChangeTo中挑当季能出现的天气随机接上，
/// 持续时间在表中Last（小时）的0.5到1.5倍之间。每过一分钟更新当前天气，场景中的WeatherMono随之表现
/// </summary>
public class WeatherManager : LogicModuleBase, IWeatherManager
{
    /// <summary>
    /// 季节（Description表中有其名字），一年中依次轮换
    /// </summary>
    private static readonly string[] Seasons = { "Spring", "Summer", "Fall", "Winter" };

    /// <summary>
    /// 预报覆盖到当前时间之后多久（行驶事件的推算要看到之后的天气）
    /// </summary>
    private static readonly GameDateTime ForecastLength = GameDateTime.ByHours(48);

    /// <summary>
    /// 已结束的天气保留多久（画面上的时间可能落后于当前时间）
    /// </summary>
    private static readonly GameDateTime KeepPassed = GameDateTime.ByHours(24);

    private WeatherData _data;

    public override void Init()
    {
        base.Init();
        // A fresh forecast starts when RegisterData returns false or the saved list is empty.
        if (!RegisterData(out _data) || _data.Weathers.Count == 0)
        {
            InitWeather(GameMgr.Get<IGameTimer>().GetNow());
        }
        UpdateWeather(GameMgr.Get<IGameTimer>().GetNow());
        SwitchWeatherMono();
        // Registered with the default tag, which CanRun lets through in every drive and battle
        // state.
        GameMgr.Get<IGameTimer>().RegisterTimeRepeat(OnMinute, GameDateTime.ByMinutes(1));
    }

    #region 季节

    public string GetCurSeason()
    {
        return GetSeason(GameMgr.Get<IGameTimer>().GetNow());
    }

    private static string GetSeason(GameDateTime time)
    {
        // The season cycles by day count: with SeasonDays 30, day 95 gives 95/30 = 3 and 3 % 4 =
        // 3, which is Winter.
        return Seasons[time.Days / HardCode.SeasonDays % Seasons.Length];
    }

    #endregion

    #region 天气

    public List<Weather> GetWeathers()
    {
        return _data.Weathers;
    }

    /// <summary>
    /// 让当前天气指向预报中此刻的天气（预报中的天气被改动或读档之后），并确保场景中有表现天气的WeatherMono
    /// </summary>
    public void SwitchWeatherMono()
    {
        _data.NowWeather = FindWeather(GameMgr.Get<IGameTimer>().GetNow());
        // The scene object is created only when none exists, and it survives scene loads.
        if (Object.FindObjectOfType<WeatherMono>() == null)
        {
            var go = new GameObject("WeatherMono");
            Object.DontDestroyOnLoad(go);
            go.AddComponent<WeatherMono>();
        }
    }

    /// <summary>
    /// 新游戏：从晴天开始排预报
    /// </summary>
    private void InitWeather(GameDateTime start)
    {
        _data.Weathers.Clear();
        // Id 0 is also the weather NextWeather falls back to.
        _data.Weathers.Add(NewWeather(0, start));
    }

    private bool OnMinute(GameDateTime now)
    {
        UpdateWeather(now);
        return true;
    }

    /// <summary>
    /// 延长预报、去掉早已结束的天气、更新当前天气与季节影响
    /// </summary>
    private void UpdateWeather(GameDateTime now)
    {
        Weather last = _data.Weathers[_data.Weathers.Count - 1];
        // Extends the forecast until the last spell ends no earlier than now plus 48 hours; each
        // spell lasts at least one hour, so the loop ends.
        while (last.allweather.Start + last.allweather.Last < now + ForecastLength)
        {
            last = NextWeather(last);
            _data.Weathers.Add(last);
        }
        // Removes spells that ended more than 24 hours before now; the last spell ends after now
        // plus 48 hours, so the list never empties.
        _data.Weathers.RemoveAll(w => w.allweather.Start + w.allweather.Last + KeepPassed < now);
        _data.NowWeather = FindWeather(now);
        _data.CurSeasonBurden = MonoSingleton<Data>.Instance.TableAgent.GetInt("Season", GetSeason(now), "EffectBurden");
    }

    /// <summary>
    /// 预报中time时的天气
    /// </summary>
    private Weather FindWeather(GameDateTime time)
    {
        // Starts from the first spell, so a time before every spell still returns a result.
        Weather found = _data.Weathers[0];
        foreach (Weather weather in _data.Weathers)
        {
            // Spells are appended in start order, so the last one starting at or before time is
            // the spell covering it.
            if (weather.allweather.Start <= time)
            {
                found = weather;
            }
        }
        return found;
    }

    /// <summary>
    /// 接在previous之后的天气：从previous的ChangeTo中随机挑一个开始时的季节能出现的天气，没有则为晴天
    /// </summary>
    private Weather NextWeather(Weather previous)
    {
        GameDateTime start = previous.allweather.Start + previous.allweather.Last;
        string season = GetSeason(start);
        var candidates = new List<int>();
        // ChangeTo holds ids joined by underscores, such as "2_3_5"; null counts as empty and
        // parts that fail to parse are skipped.
        foreach (string id in (previous.allweather.ChangeTo ?? "").Split('_'))
        {
            if (int.TryParse(id, out int weatherId) && CanAppear(weatherId, season))
            {
                candidates.Add(weatherId);
            }
        }
        // The integer Random.Range excludes its upper bound, so each candidate is equally likely.
        int next = candidates.Count > 0 ? candidates[Random.Range(0, candidates.Count)] : 0;
        return NewWeather(next, start);
    }

    /// <summary>
    /// 天气能否在该季节出现（Season列为空则四季都能出现）
    /// </summary>
    private static bool CanAppear(int weatherId, string season)
    {
        string seasons = MonoSingleton<Data>.Instance.TableAgent.GetString("Weather", weatherId.ToString(), "Season");
        // The Season column holds names joined by underscores, such as "Spring_Fall".
        return seasons.Length == 0 || System.Array.IndexOf(seasons.Split('_'), season) >= 0;
    }

    private static Weather NewWeather(int weatherId, GameDateTime start)
    {
        TableAgent table = MonoSingleton<Data>.Instance.TableAgent;
        string key = weatherId.ToString();
        var weather = new Weather();
        weather.allweather.id = weatherId;
        weather.allweather.Name = table.GetString("Weather", key, "Name");
        weather.allweather.EffectPower = table.GetInt("Weather", key, "EffectPower");
        weather.allweather.EffectBurden = table.GetInt("Weather", key, "EffectBurden");
        weather.allweather.ChangeTo = table.GetString("Weather", key, "ChangeTo");
        weather.allweather.Start = start;
        // A Last of 10 hours gives between 5 and 15 hours, and never less than 1 hour.
        weather.allweather.Last = GameDateTime.ByHours(Mathf.Max(1f, table.GetFloat("Weather", key, "Last") * Random.Range(0.5f, 1.5f)));
        return weather;
    }

    #endregion
}
