/// <summary>
/// 性取向（Personal.Aptitude的值）
/// </summary>
public enum Orientation
{
    异性恋 = 0,
    同性恋 = 1,
    双性恋 = 2
}
