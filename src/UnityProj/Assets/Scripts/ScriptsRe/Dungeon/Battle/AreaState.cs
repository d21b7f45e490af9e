/// <summary>
/// 地牢战场中一排区域的占领情况
/// </summary>
public enum AreaState
{
    /// <summary>
    /// 无人
    /// </summary>
    None,
    /// <summary>
    /// 我方人多
    /// </summary>
    Friendly,
    /// <summary>
    /// 敌方人多
    /// </summary>
    Enemy,
    /// <summary>
    /// 双方人数相同
    /// </summary>
    Conflict
}
