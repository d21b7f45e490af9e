/*
 * Bundles what event functions read while one template runs: the template and its id, the template
 * library, the table agent and an integer parameter list.
 */
using System.Collections.Generic;
using App.Common;

namespace EventLogicSystem
{
    /// <summary>
    /// 一次事件运行的上下文：事件模板、模板库、表格与运行参数
    /// </summary>
    public class EventContext
    {
        public int TemplateId { get; }

        public ConditionEventTemplate Template { get; }

        public EventCreator EventCreator { get; }

        public TableAgent Table { get; }

        /// <summary>
        /// 运行参数（触发时传入，可由功能修改）
        /// </summary>
        public List<int> Params { get; }

        public EventContext(ConditionEventTemplate template, EventCreator eventCreator, TableAgent table, List<int> ps)
        {
            Template = template;
            TemplateId = template.TemplateId;
            EventCreator = eventCreator;
            Table = table;
            // Copied so that functions changing Params leave the caller's list untouched; null
            // becomes an empty list.
            Params = ps != null ? new List<int>(ps) : new List<int>();
        }
    }
}
