/// <summary>
/// 人物特殊状态（SpecialEffect.status中的编号）：性格
/// </summary>
public static class CharacterStatus
{
    /// <summary>
    /// 幸运：钓鱼等鱼上钩的时间减半
    /// </summary>
    public const int Lucky = 4;
}
