/// <summary>
/// 地牢探索界面当前的操作状态
/// </summary>
public enum CommandStateType
{
    /// <summary>
    /// 未选择队伍
    /// </summary>
    None,
    /// <summary>
    /// 选择移动路线
    /// </summary>
    Movement,
    /// <summary>
    /// 交换物品
    /// </summary>
    Exchange,
    /// <summary>
    /// 查看队员
    /// </summary>
    Member,
    /// <summary>
    /// 分出新队伍
    /// </summary>
    NewTeam,
    /// <summary>
    /// 合并队伍
    /// </summary>
    ReformTeam
}
