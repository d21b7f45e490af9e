using System;

/// <summary>
/// 计时器存档数据
/// </summary>
[Serializable]
public class GameTimerData : GameDataBase
{
    /// <summary>
    /// 当前游戏时间（新游戏从第1天0:00开始）
    /// </summary>
    public GameDateTime Now;
}
