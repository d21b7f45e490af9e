/*
 * Holds a selection's display name, the conditions checked by CanChoose, and the actions run when
 * it is chosen.
 */
using System.Collections.Generic;

namespace EventLogicSystem
{
    /// <summary>
    /// 事件的一个选项：条件满足时可选，选中后运行其行为
    /// </summary>
    public class EventSelection
    {
        public string Name;

        public List<EventFuncItem> Conditions = new List<EventFuncItem>();

        public List<EventFuncItem> Actions = new List<EventFuncItem>();
    }
}
