/// <summary>
/// 人物特殊状态（SpecialEffect.status中的编号）：效果
/// </summary>
public static class EffectStatus
{
    /// <summary>
    /// 用齿轮修理代替用药治疗（机械人）
    /// </summary>
    public const int cure = Game.Enum.Status.Machine;
}
