/*
 * Holds one event's data as deserialised from JSON: conditions that gate the event, actions that
 * run when it fires, and selections with their own conditions and actions. It also carries text,
 * tags and a draw weight. AllFuncs flattens every function in the template for bulk work such as
 * releasing cached instances.
 */
using System.Collections.Generic;

namespace EventLogicSystem
{
    /// <summary>
    /// 条件事件模板：条件全部为真时事件可发生，发生时运行行为，有文本或选项时弹出事件窗口
    /// </summary>
    public class ConditionEventTemplate
    {
        public int TemplateId;

        public string Name = string.Empty;

        /// <summary>
        /// 事件窗口中的正文，为空且没有选项时不弹窗
        /// </summary>
        public string Text = string.Empty;

        /// <summary>
        /// 随机事件分类（如“行驶”）
        /// </summary>
        public List<string> Tags = new List<string>();

        /// <summary>
        /// 随机抽取时的权重
        /// </summary>
        public int Weight = 1;

        public List<EventFuncItem> Conditions = new List<EventFuncItem>();

        public List<EventFuncItem> Actions = new List<EventFuncItem>();

        public List<EventSelection> Selections = new List<EventSelection>();

        /// <summary>
        /// 是否弹出事件窗口
        /// </summary>
        public bool HasWindow
        {
            // A selection list alone is enough to show the window, even with empty text.
            get { return !string.IsNullOrEmpty(Text) || Selections.Count > 0; }
        }

        /// <summary>
        /// 模板中的所有功能
        /// </summary>
        public IEnumerable<EventFuncItem> AllFuncs()
        {
            // The order is template conditions, template actions, then each selection's conditions
            // followed by its actions.
            foreach (EventFuncItem item in Conditions)
            {
                yield return item;
            }
            foreach (EventFuncItem item in Actions)
            {
                yield return item;
            }
            foreach (EventSelection selection in Selections)
            {
                foreach (EventFuncItem item in selection.Conditions)
                {
                    yield return item;
                }
                foreach (EventFuncItem item in selection.Actions)
                {
                    yield return item;
                }
            }
        }
    }
}
