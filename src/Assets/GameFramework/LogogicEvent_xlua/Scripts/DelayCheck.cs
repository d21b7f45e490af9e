/*
 * Editor-listed event function that cancels a pending delayed trigger of another event template.
 * Run passes the configured template id to the event manager's CancleDelay and always reports
 * success. GetDescription looks the same id up in the creator's templates to build a readable
 * label.
 */
using System.Collections.Generic;
using IxraTor.Core;
using IxraTor.Utilities;
using UnityEngine;
using UnityEngine.Events;

namespace EventLogicSystem
{
    /// <summary>
    /// 取消执行某事件
    /// </summary>
    public class CancelRunEvent : BaseFunc
    {
        protected override int GetParams(out List<ParamDefinition> list)
        {
            var l = new List<ParamDefinition>();
            l.Add(new ParamDefinition("事件", typeof(int), 100));
            list = l;
            
            return 0;
        }

        public override bool Run(EventContext context, List<ParamInfo> list)
        {
            GameMgr.Get<IEventManager>().CancleDelay((int) list[0].Value);
            return true;
        }

        public override string GetItemName()
        {
            return "常用功能/取消延时触发事件";
        }

        public override string GetDescription(EventContext context, List<ParamInfo> list)
        {
            // Expects the id to match a template; Find returns null when none matches.
            var id = (int) list[0].Value;
            var item = context.EventCreator.GetAllEventTemplate().Find(e => e.TemplateId == id);
            return "取消延时触发事件[" + item.Name + "]";
        }
    }
}
