using System;

/// <summary>
/// 车辆存档数据
/// </summary>
[Serializable]
public class AutoData : GameDataBase
{
    /// <summary>
    /// 车辆属性
    /// </summary>
    public AutoMain _autoMain = new AutoMain();

    /// <summary>
    /// 车型：Auto表的列名后缀（""为初始车型，"2"、"3"为其余车型）
    /// </summary>
    public string CarType = "";
}
