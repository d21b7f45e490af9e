/// <summary>
/// 装备每级品质的加成（Equip.FuncPlus，Equip表的FuncPlus列）
/// </summary>
public static class EquipFuncPlus
{
    /// <summary>
    /// 没有加成：品质再高也不是稀有装备
    /// </summary>
    public const int None = 0;
}
