/// <summary>
/// 车辆数据联动（模块AutoEvent）：由引擎、轮胎、载重、人员、天气与地图算出车辆的速度等数据
/// </summary>
public interface IAutoEvent
{
    /// <summary>
    /// 重新计算车辆数据（物品、人员变化后调用）
    /// </summary>
    void DataLinkageFormula();

    /// <summary>
    /// 人员（司机状态）对行驶速度的影响，小于0为减速
    /// </summary>
    float DriveSpeedAffect();
}
