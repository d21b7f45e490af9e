/// <summary>
/// 场景状态参数名称常量
/// </summary>
public class StateParamsString
{
    /// <summary>无状态</summary>
    public const string Non = "";

    /// <summary>行进状态</summary>
    public const string RunState = "RunState";

    /// <summary>停止状态</summary>
    public const string StopState = "StopState";

    /// <summary>营地指令状态</summary>
    public const string CampState = "CampState";

    /// <summary>城市指令状态</summary>
    public const string CityState = "CityState";

    /// <summary>感染值</summary>
    public const string InfectionValue = "IV";

    /// <summary>城市感染值偏移</summary>
    public const string CityInfectionValue = "CityIV";

    /// <summary>感染值全局偏移</summary>
    public const string InfectionValueBias = "IVBias";

    /// <summary>危险值</summary>
    public const string DangerValue = "DV";
}
