/// <summary>
/// 游戏计时器：游戏时间的流逝（行驶时随真实时间流逝，其余时候按分钟跳过）与定时函数
/// </summary>
public interface IGameTimer
{
    /// <summary>
    /// 时间是否停止（未在行驶）
    /// </summary>
    bool IsStop { get; }

    /// <summary>
    /// 当前游戏时间
    /// </summary>
    GameDateTime GetNow();

    /// <summary>
    /// 画面上表现的时间：等待动画播放时为动画中的时间，否则为当前时间
    /// </summary>
    GameDateTime GetEffectNow();

    /// <summary>
    /// 开始走时（行驶）
    /// </summary>
    void DoStart();

    /// <summary>
    /// 停止走时
    /// </summary>
    void Pause();

    /// <summary>
    /// 跳过若干分钟，逐分钟执行符合标签的定时函数；有函数返回false（如遭遇战斗）时中断并返回false
    /// </summary>
    /// <param name="minutes">分钟数</param>
    /// <param name="tag">这段时间怎样度过</param>
    /// <param name="showAnimation">是否播放等待动画（WaitTime）</param>
    bool StepMinute(float minutes, GameTimerFuncTag tag, bool showAnimation = false);

    /// <summary>
    /// 注册定时函数：游戏时间每经过interval的整数倍时执行；返回false表示中断时间的流逝
    /// </summary>
    void RegisterTimeRepeat(TimeUpdate func, GameDateTime interval, GameTimerFuncTag tag = GameTimerFuncTag.Default);
}
