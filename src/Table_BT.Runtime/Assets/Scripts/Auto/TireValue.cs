/// <summary>
/// 轮胎耐久（新车初始化时清空）
/// </summary>
public static class TireValue
{
    public static int _tireValue;
}
