/// <summary>
/// 计时函数的标签。
/// 注册时：表示函数在什么样的时间流逝中执行；
/// StepMinute时：表示这段时间是怎样度过的（行驶与否、能否遭遇战斗）
/// </summary>
public enum GameTimerFuncTag
{
    /// <summary>注册：任何时间流逝都执行；跳时：按当前状态（行驶中则算行驶），可遭遇战斗</summary>
    Default,
    /// <summary>注册：只在不行驶时执行；跳时：不行驶（休息、制作等），可遭遇战斗</summary>
    OnlyNoDrive,
    /// <summary>注册：只在不行驶时执行；跳时：不行驶，且不遭遇战斗</summary>
    NoDriveNoBattle,
    /// <summary>注册：只在行驶时执行；跳时：行驶中，可遭遇战斗</summary>
    Drive,
    /// <summary>注册：不遭遇战斗的时间才执行；跳时：按当前状态，不遭遇战斗</summary>
    NoBattleDefType,
    /// <summary>注册：可遭遇战斗的时间才执行（遇敌检查）；跳时：按当前状态，可遭遇战斗</summary>
    Battle
}
