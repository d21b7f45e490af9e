/// <summary>
/// 人物状态（Personal.PeopleState的值）
/// </summary>
public static class PeopleState
{
    /// <summary>
    /// 受伤
    /// </summary>
    public const int GetHurt = 1;
}
