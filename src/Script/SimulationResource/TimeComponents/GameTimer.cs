/*
 * Keeps the game clock and runs registered callbacks as minutes pass. Update advances time
 * continuously only after DoStart, turning real seconds into game minutes at the rate read in
 * Init. StepMinute instead jumps a fixed number of minutes at once. Both routes go through
 * PassMinute, which adds one minute and runs each callback whose interval divides the new total
 * and whose tag fits the current drive and battle conditions. A callback returning false
 * interrupts: the map system stops driving if the clock was running, and the clock pauses.
 */
using System.Collections.Generic;
using App.Common;
using IxraTor.Core;
using IxraTor.Utilities;
using UnityEngine;

/// <summary>
/// 游戏计时器（ModuleEnum.GameTimer，最先创建）。
/// 行驶时（DoStart之后）游戏时间随真实时间流逝，流速与等待动画相同：每秒 60×Base.TimeSpendRate 分钟；
/// 其余时候由StepMinute按分钟跳过。每过一分钟，执行到期且标签相符的定时函数
/// </summary>
public class GameTimer : LogicModuleBase, IGameTimer
{
    /// <summary>
    /// 注册的定时函数
    /// </summary>
    private class TimeRepeat
    {
        public TimeUpdate Func;
        /// <summary>
        /// Period in whole minutes, at least 1; the callback fires whenever the total minute count
        /// is a multiple of it.
        /// </summary>
        public int Interval;
        public GameTimerFuncTag Tag;
    }

    private GameTimerData _timerData;
    private readonly List<TimeRepeat> _repeats = new List<TimeRepeat>();
    /// <summary>
    /// Starts stopped; only DoStart lets Update advance time.
    /// </summary>
    private bool _isStop = true;
    private float _minutesPerSecond;
    /// <summary>
    /// Fractional minutes carried between frames: at 2 minutes per second, a 0.3 s frame adds 0.6
    /// and no minute passes until the counter reaches 1.
    /// </summary>
    private float _minuteCounter;

    public bool IsStop
    {
        get { return _isStop; }
    }

    public override void Init()
    {
        base.Init();
        RegisterData(out _timerData);
        // A TimeSpendRate of 0.5 gives 30 game minutes per real second.
        _minutesPerSecond = 60f * MonoSingleton<Data>.Instance.TableAgent.GetFloat("Base", "TimeSpendRate", "Value");
    }

    /// <summary>
    /// 行驶中：按真实时间累计分钟，逐分钟流逝
    /// </summary>
    public override void Update()
    {
        base.Update();
        if (_isStop)
        {
            return;
        }
        _minuteCounter += Time.deltaTime * _minutesPerSecond;
        // _isStop is checked again because Interrupt inside the loop pauses the clock and zeroes
        // the counter, which ends the catch-up for this frame.
        while (!_isStop && _minuteCounter >= 1f)
        {
            _minuteCounter -= 1f;
            if (!PassMinute(true, true))
            {
                Interrupt();
            }
        }
    }

    #region 时间

    public GameDateTime GetNow()
    {
        return _timerData.Now;
    }

    public GameDateTime GetEffectNow()
    {
        if (WaitTime.TimeStreaming && MonoSingleton<UIManager>.Instance.GetUI("WaitTime") is WaitTime waitTime)
        {
            GameDateTime shown = waitTime.GetNowTime();
            // Takes the earlier of the animated time and the true time, because the wait animation
            // shows time catching up.
            return shown < _timerData.Now ? shown : _timerData.Now;
        }
        return _timerData.Now;
    }

    public void DoStart()
    {
        _isStop = false;
    }

    public void Pause()
    {
        _isStop = true;
        // Discards any partial minute, so a restart counts from zero.
        _minuteCounter = 0;
    }

    public bool StepMinute(float minutes, GameTimerFuncTag tag, bool showAnimation = false)
    {
        // Rounds to whole minutes (2.4 becomes 2); zero or negative returns true and no time
        // passes.
        int count = Mathf.RoundToInt(minutes);
        if (count <= 0)
        {
            return true;
        }
        //动画从画面上已显示的时间接着播放
        GameDateTime start = GetEffectNow();
        GameDateTime end = _timerData.Now + count;
        // The tag fixes the conditions for the whole step: Drive forces driving, the two no-drive
        // tags force not driving, and other tags follow whether the clock is running.
        bool drive = IsDriveTime(tag);
        bool battle = CanMeetBattle(tag);
        bool finished = true;
        // On interruption the loop stops short of end, leaving Now at the minute whose callback
        // failed.
        while (_timerData.Now < end)
        {
            if (!PassMinute(drive, battle))
            {
                finished = false;
                Interrupt();
                break;
            }
        }
        if (showAnimation)
        {
            // The animation opens after time has already advanced and plays from the earlier shown
            // time.
            MonoSingleton<UIManager>.Instance.Open("WaitTime", 0, "", start);
        }
        return finished;
    }

    /// <summary>
    /// 时间流逝被打断（如遭遇战斗）：行驶中则停车
    /// </summary>
    private void Interrupt()
    {
        if (!_isStop)
        {
            GameMgr.Get<IMapSystem>().StopDriveAndTime();
        }
        Pause();
    }

    #endregion

    #region 定时函数

    public void RegisterTimeRepeat(TimeUpdate func, GameDateTime interval, GameTimerFuncTag tag = GameTimerFuncTag.Default)
    {
        _repeats.Add(new TimeRepeat { Func = func, Interval = Mathf.Max(1, interval.TotalMinutes), Tag = tag });
    }

    /// <summary>
    /// 过一分钟：执行到期（当前时间是间隔的整数倍）且标签相符的函数；有函数返回false时返回false
    /// </summary>
    private bool PassMinute(bool drive, bool battle)
    {
        _timerData.Now += 1;
        GameDateTime now = _timerData.Now;
        bool goOn = true;
        // Iterates over a copy, so callbacks can register new repeats without breaking the loop;
        // every due callback still runs after one returns false.
        foreach (TimeRepeat repeat in _repeats.ToArray())
        {
            // An interval of 60 fires at total minutes 60, 120 and so on, not 60 minutes after
            // registration.
            if (now.TotalMinutes % repeat.Interval == 0 && CanRun(repeat.Tag, drive, battle))
            {
                if (!repeat.Func(now))
                {
                    goOn = false;
                }
            }
        }
        return goOn;
    }

    /// <summary>
    /// 这段时间是否算行驶
    /// </summary>
    private bool IsDriveTime(GameTimerFuncTag stepTag)
    {
        switch (stepTag)
        {
            case GameTimerFuncTag.Drive:
                return true;
            case GameTimerFuncTag.OnlyNoDrive:
            case GameTimerFuncTag.NoDriveNoBattle:
                return false;
            default:
                // Other tags count as driving only while the clock runs on its own.
                return !_isStop;
        }
    }

    /// <summary>
    /// 这段时间能否遭遇战斗
    /// </summary>
    private static bool CanMeetBattle(GameTimerFuncTag stepTag)
    {
        return stepTag != GameTimerFuncTag.NoDriveNoBattle && stepTag != GameTimerFuncTag.NoBattleDefType;
    }

    /// <summary>
    /// 注册时带该标签的函数在这样的时间里是否执行
    /// </summary>
    private static bool CanRun(GameTimerFuncTag funcTag, bool drive, bool battle)
    {
        switch (funcTag)
        {
            case GameTimerFuncTag.Drive:
                return drive;
            case GameTimerFuncTag.OnlyNoDrive:
                return !drive;
            case GameTimerFuncTag.NoDriveNoBattle:
                return !drive && !battle;
            case GameTimerFuncTag.NoBattleDefType:
                return !battle;
            case GameTimerFuncTag.Battle:
                return battle;
            default:
                return true;
        }
    }

    #endregion
}
