/// <summary>
/// 性别（Personal.Gender的值）
/// </summary>
public enum Gender
{
    女 = 0,
    男 = 1
}
