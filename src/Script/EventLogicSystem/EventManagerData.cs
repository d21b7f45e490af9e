using System;
using System.Collections.Generic;

/// <summary>
/// 事件管理的存档数据：事件历史与延时事件
/// </summary>
[Serializable]
public class EventManagerData : GameDataBase
{
    /// <summary>
    /// 一个事件的发生记录
    /// </summary>
    [Serializable]
    public class History
    {
        public int TemplateId;

        /// <summary>
        /// 发生次数
        /// </summary>
        public int Count;

        /// <summary>
        /// 选项索引→被选次数
        /// </summary>
        public Dictionary<int, int> Selections = new Dictionary<int, int>();
    }

    /// <summary>
    /// 一个等待触发的延时事件
    /// </summary>
    [Serializable]
    public class Delay
    {
        public int TemplateId;

        /// <summary>
        /// 到期的游戏时间（总分钟）
        /// </summary>
        public int DueMinutes;

        /// <summary>
        /// 到期时忽视条件直接触发
        /// </summary>
        public bool IgnoreCondition;

        public List<int> Params = new List<int>();
    }

    public List<History> Histories = new List<History>();

    public List<Delay> Delays = new List<Delay>();
}
