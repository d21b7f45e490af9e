/// <summary>
/// 引擎
/// </summary>
public class Engine
{
    /// <summary>
    /// 引擎是否故障（过热后）
    /// </summary>
    public bool EngineBreakDown;

    /// <summary>
    /// 引擎马力
    /// </summary>
    public int EnginePower;

    /// <summary>
    /// 引擎损坏等级：0完好，越大越严重（维修项LevelUP 1000+等级）
    /// </summary>
    public int EngineDurable;

    /// <summary>
    /// 引擎超重
    /// </summary>
    public int EngineOverweight;

    /// <summary>
    /// 引擎油耗（初始值加上升级）
    /// </summary>
    public int _oilConsumptio;

    /// <summary>
    /// 每小时油耗；Buff的油耗加成OilEffect由使用处另加
    /// </summary>
    public int OilConsumptio
    {
        get { return _oilConsumptio; }
    }
}
