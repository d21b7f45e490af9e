/// <summary>
/// 全局消息：物品变化、治疗、喝水、吃东西
/// </summary>
public enum GlobleEvent
{
    /// <summary>
    /// These values are global message names for item changes, curing, drinking and eating.
    /// </summary>
    ItemChange,
    CurePeople,
    DrinkPeople,
    EatFood
}
