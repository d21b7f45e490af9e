/*
 * Keeps a game time as one integer count of minutes, which serves both as a moment since the start
 * and as a duration. Day, hour and minute parts are derived from that count. Fractional inputs
 * round to the nearest minute, arithmetic and comparisons work on the raw count, and text output
 * goes through the localization singleton. Only the count is serialized by Json.
 */
using UnityEngine;
using XLua;
using System;
using IxraTor.Utilities;
using Newtonsoft.Json;

/// <summary>
/// XLua can bind a Lua function to this delegate; it receives a GameDateTime and returns a bool.
/// </summary>
[CSharpCallLua]
public delegate bool TimeUpdate(GameDateTime time);

/// <summary>
/// 游戏时间：以分钟计。既表示时刻（开局起经过的时间，第Days天Hours:Minutes），也表示时长
/// </summary>
[Serializable]
public struct GameDateTime
{
    public const int MinutesPerHour = 60;
    public const int HoursPerDay = 24;
    public const int MinutesPerDay = MinutesPerHour * HoursPerDay;

    /// <summary>
    /// 白天的开始与结束（小时）
    /// </summary>
    public const int DayStartHour = 6;
    public const int DayEndHour = 18;

    [JsonProperty]
    private int _totalMinutes;

    public GameDateTime(int days, int hours, int minutes)
    {
        // Parts are not range-checked: days 0, hours 25, minutes 70 gives 1500 + 70 = 1570
        // minutes, the same as day 1 at 02:10.
        _totalMinutes = days * MinutesPerDay + hours * MinutesPerHour + minutes;
    }

    #region 构造

    public static GameDateTime ByMinutes(double minutes)
    {
        // Math.Round defaults to banker's rounding, so 2.5 becomes 2 and 3.5 becomes 4.
        return new GameDateTime { _totalMinutes = (int)Math.Round(minutes) };
    }

    public static GameDateTime ByHours(double hours)
    {
        // For example, 1.25 hours becomes 75 minutes.
        return ByMinutes(hours * MinutesPerHour);
    }

    #endregion

    #region 分量

    /// <summary>
    /// 总分钟数
    /// </summary>
    [JsonIgnore]
    public int TotalMinutes
    {
        get { return _totalMinutes; }
    }

    /// <summary>
    /// 天
    /// </summary>
    [JsonIgnore]
    public int Days
    {
        // Integer division truncates toward zero, so -90 minutes gives Days 0, Hours -1 and
        // Minutes -30.
        get { return _totalMinutes / MinutesPerDay; }
        // Replaces only the day count and keeps the time of day: 1570 minutes with Days set to 3
        // becomes 4320 + 130 = 4450.
        set { _totalMinutes = value * MinutesPerDay + Hours * MinutesPerHour + Minutes; }
    }

    /// <summary>
    /// 小时（一天之内）
    /// </summary>
    [JsonIgnore]
    public int Hours
    {
        // For 1570 minutes: 1570 % 1440 = 130, and 130 / 60 = 2.
        get { return _totalMinutes % MinutesPerDay / MinutesPerHour; }
    }

    /// <summary>
    /// 分钟（一小时之内）
    /// </summary>
    [JsonIgnore]
    public int Minutes
    {
        // For 1570 minutes, 1570 % 60 = 10.
        get { return _totalMinutes % MinutesPerHour; }
    }

    #endregion

    /// <summary>
    /// 是否白天（6点到18点）
    /// </summary>
    public bool IsDayTime()
    {
        // 18:00 already counts as night, so day runs from 06:00 through 17:59.
        return Hours >= DayStartHour && Hours < DayEndHour;
    }

    #region 文字

    /// <summary>
    /// 时长：如“2天 3小时 15分钟”，为零的部分省略；负的时长前加“-”
    /// </summary>
    public string ToDurationString()
    {
        Localization localization = Singleton<Localization>.Instance;
        // Parts are taken from the absolute value so they are never negative; the sign is restored
        // only at the end.
        GameDateTime abs = ByMinutes(Math.Abs(_totalMinutes));
        string text = "";
        if (abs.Days > 0)
        {
            text += localization.Format("GameDateTime_Day", abs.Days.ToString()) + " ";
        }
        if (abs.Hours > 0)
        {
            text += localization.Format("GameDateTime_Hour", abs.Hours.ToString()) + " ";
        }
        // The empty-text check makes a zero duration still print a minute part showing 0.
        if (abs.Minutes > 0 || text.Length == 0)
        {
            text += localization.Format("GameDateTime_Minute", abs.Minutes.ToString()) + " ";
        }
        // For -75 minutes, abs gives 1 hour and 15 minutes, so the text gets a leading minus;
        // TrimEnd drops the trailing space.
        return (_totalMinutes < 0 ? "-" : "") + text.TrimEnd();
    }

    /// <summary>
    /// 时刻：如“第3天 07:05”（第1天从开局算起）
    /// </summary>
    public string ToMomentString()
    {
        // Days + 1 shows the first day as 1; hours and minutes are padded to two digits, so 1570
        // minutes gives day 2 with 02:10.
        return Singleton<Localization>.Instance.Format("GameDateTime_Moment", (Days + 1).ToString(), string.Format("{0:00}:{1:00}", Hours, Minutes));
    }

    public override string ToString()
    {
        // Plain ToString gives the duration form, not the moment form.
        return ToDurationString();
    }

    #endregion

    #region 运算

    public static GameDateTime operator +(GameDateTime a, GameDateTime b)
    {
        // Results go back through ByMinutes, so they hold a plain minute count.
        return ByMinutes(a._totalMinutes + b._totalMinutes);
    }

    public static GameDateTime operator -(GameDateTime a, GameDateTime b)
    {
        return ByMinutes(a._totalMinutes - b._totalMinutes);
    }

    /// <summary>
    /// 加上若干分钟
    /// </summary>
    public static GameDateTime operator +(GameDateTime a, int minutes)
    {
        return ByMinutes(a._totalMinutes + minutes);
    }

    public static bool operator >(GameDateTime a, GameDateTime b)
    {
        return a._totalMinutes > b._totalMinutes;
    }

    public static bool operator <(GameDateTime a, GameDateTime b)
    {
        return a._totalMinutes < b._totalMinutes;
    }

    public static bool operator >=(GameDateTime a, GameDateTime b)
    {
        return a._totalMinutes >= b._totalMinutes;
    }

    public static bool operator <=(GameDateTime a, GameDateTime b)
    {
        return a._totalMinutes <= b._totalMinutes;
    }

    public static bool operator ==(GameDateTime a, GameDateTime b)
    {
        return a._totalMinutes == b._totalMinutes;
    }

    public static bool operator !=(GameDateTime a, GameDateTime b)
    {
        return a._totalMinutes != b._totalMinutes;
    }

    public override bool Equals(object obj)
    {
        // Agrees with ==; using the count itself as the hash keeps equal values hashing equally.
        return obj is GameDateTime other && other._totalMinutes == _totalMinutes;
    }

    public override int GetHashCode()
    {
        return _totalMinutes;
    }

    #endregion
}
