/*
 * Describes a task step of running some event in the task city. Run always returns false, so as a
 * condition it never passes and the function only supplies a label. During play the label comes
 * from the localized EventFunc_CityComand format, filled with the template name from the event
 * manager; in the editor it comes from the creator's template list.
 */
using System.Collections.Generic;
using DG.Tweening;
using IxraTor.Core;
using IxraTor.Utilities;
using UnityEngine;
using UnityEngine.Events;

namespace EventLogicSystem
{
    public class CityCommandTaskTaskDescrition : BaseFunc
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
            return false;
        }

        public override string GetItemName()
        {
            return "描述/到任务城市执行某命令";
        }

        public override string GetDescription(EventContext context, List<ParamInfo> list)
        {
            var id = (int) list[0].Value;
            if (Application.isPlaying) {return Localization.Instance.Format("EventFunc_CityComand", GameMgr.Get<IEventManager>().GetTemplateName(id));}
            var item = context.EventCreator.GetAllEventTemplate().Find(e => e.TemplateId == (int) list[0].Value);
            return "在该城市进行 " + item.Name;
        }
    }
}
