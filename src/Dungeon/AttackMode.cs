/// <summary>
/// 队员在地牢战斗中的攻击方式
/// </summary>
public enum AttackMode
{
    /// <summary>
    /// 未选择
    /// </summary>
    None,
    /// <summary>
    /// 近战攻击（格斗武器）
    /// </summary>
    Hit,
    /// <summary>
    /// 射击（枪械）
    /// </summary>
    Shoot,
    /// <summary>
    /// 重击（格斗武器）
    /// </summary>
    Strike,
    /// <summary>
    /// 投掷
    /// </summary>
    Throw
}
