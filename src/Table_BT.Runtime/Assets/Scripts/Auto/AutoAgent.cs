/// <summary>
/// 车上人员的状态与身份
/// </summary>
public class AutoAgent
{
    /// <summary>
    /// 人员状态（Personal.PeopleState的取值）
    /// </summary>
    public static class PeopleStateEnum
    {
        public const int Normal = 0;
        public const int Injure = 1;
    }

    /// <summary>
    /// 人员身份（Personal.Identity的取值）
    /// </summary>
    public enum Controller
    {
        Driver = 1
    }
}
