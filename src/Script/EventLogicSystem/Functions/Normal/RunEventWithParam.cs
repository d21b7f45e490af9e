/*
 * Same event trigger as RunEvent, but with a fourth parameter, a list of ints, which is handed to
 * the event manager in each branch. The delay and ignore-condition rules are the same: zero or
 * less runs now through ForceEvent or TryEvent, and a positive delay schedules the event through
 * DelayEvent.
 */
using System.Collections.Generic;

namespace EventLogicSystem
{
    public class RunEventWithParam : BaseFunc
    {
        /// <summary>
        /// 获得参数定义
        /// </summary>
        /// <param name="list"></param>
        /// <returns></returns>
        protected override int GetParams(out List<ParamDefinition> list)
        {
            list = new List<ParamDefinition>();
            list.Add(new ParamDefinition("事件", typeof(int), 100));
            list.Add(new ParamDefinition("忽视条件结果", typeof(bool), true));
            list.Add(new ParamDefinition("时延（分）", typeof(int), 0));
            // The int list defaults to null, so a function whose list was never filled in passes
            // null to the event manager.
            list.Add(new ParamDefinition("参数", typeof(List<int>), null));

            return ERROR_NONE;
        }

        /// <summary>
        /// 功能具体处理部分
        /// </summary>
        /// <param name="list"></param>
        /// <returns>是否运行结果为真</returns>
        public override bool Run(EventContext context, List<ParamInfo> list)
        {
            bool ignoreCondition = (bool)list[1].Value;
            int time = (int)list[2].Value;
            // The list is cast once and the same reference goes to whichever manager call runs; it
            // is not copied here.
            List<int> ps = (List<int>)list[3].Value;
            // Example: a delay of 15 with conditions ignored calls DelayEvent with
            // GameDateTime.ByMinutes(15), true and the list; a delay of 0 with conditions not
            // ignored calls TryEvent with the id and the list.
            if (time <= 0)
            {
                if (ignoreCondition)
                {
                    GameMgr.Get<IEventManager>().ForceEvent((int)list[0].Value, ps);
                }
                else
                {
                    GameMgr.Get<IEventManager>().TryEvent((int)list[0].Value, ps);
                }
            }
            else
            {
                GameMgr.Get<IEventManager>().DelayEvent((int)list[0].Value, GameDateTime.ByMinutes(time), ignoreCondition, ps);
            }

            return true;
        }

        public override string GetItemName()
        {
            return "次要功能/触发事件带参数";
        }

        public override string GetDescription(EventContext context, List<ParamInfo> list)
        {
            int tmplID = (int)list[0].Value;
            bool isForce = (bool)list[1].Value;
            int time = (int)list[2].Value;
            ConditionEventTemplate cet =
                context.EventCreator.GetAllEventTemplate().Find(e => e.TemplateId == tmplID);
            // The label is built exactly as in RunEvent and does not show the extra ints, so two
            // entries that differ only in their list look the same in the editor.
            return (time > 0 ? GameDateTime.ByMinutes(time).ToDurationString() + "后" : "") + "触发事件[" + (cet != null ? cet.Name : tmplID.ToString()) + "]";
        }
    }
}
