/// <summary>
/// 地牢界面的消息
/// </summary>
public enum DungeonMsg
{
    /// <summary>
    /// 刷新地牢探索界面
    /// </summary>
    UpdateUI,
    /// <summary>
    /// 刷新地牢战斗界面
    /// </summary>
    UpdateBattleUI,
    /// <summary>
    /// 开始播放动画（期间不刷新界面、不响应操作）
    /// </summary>
    AnimateOn,
    /// <summary>
    /// 动画播放完毕
    /// </summary>
    AnimateOff
}
