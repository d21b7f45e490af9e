using System;
using System.Collections.Generic;

/// <summary>
/// 任务存档数据：任务即事件模板，按地图保存，另记任务的目标城市或目标区域
/// </summary>
[Serializable]
public class TaskData : GameDataBase
{
    /// <summary>
    /// 地图ID → 该地图的任务（事件模板ID，按获得的顺序）
    /// </summary>
    public Dictionary<int, List<int>> Tasks = new Dictionary<int, List<int>>();

    /// <summary>
    /// 地图ID → (任务ID → 目标城市ID)
    /// </summary>
    public Dictionary<int, Dictionary<int, int>> TargetCities = new Dictionary<int, Dictionary<int, int>>();

    /// <summary>
    /// 地图ID → (任务ID → 目标区域的触发器ID)
    /// </summary>
    public Dictionary<int, Dictionary<int, int>> TargetTriggers = new Dictionary<int, Dictionary<int, int>>();
}
