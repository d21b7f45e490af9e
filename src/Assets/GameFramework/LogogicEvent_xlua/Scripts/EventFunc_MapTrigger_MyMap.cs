/*
 * Action that widens every infected area on the map by one amount. Run hands the single float
 * parameter to the map system's ExpandAllInffectedAreas and always reports success. GetDescription
 * appends that amount to a fixed label.
 */
using System.Collections.Generic;
using IxraTor.Core;
using UnityEngine;
using UnityEngine.Events;

namespace EventLogicSystem
{
    public class ExpandAllInffectedAreas : BaseFunc
    {
        protected override int GetParams(out List<ParamDefinition> list)
        {
            var l = new List<ParamDefinition>();
            l.Add(new ParamDefinition("增长大小", typeof(float), 40));
            list = l;
            return 0;
        }

        public override bool Run(EventContext context, List<ParamInfo> list)
        {
            GameMgr.Get<IMapSystem>().ExpandAllInffectedAreas((float) list[0].Value);
            return true;
        }

        public override string GetItemName()
        {
            return "特殊/扩大感染区";
        }

        public override string GetDescription(EventContext context, List<ParamInfo> list)
        {
            return "扩大感染区" + (float) list[0].Value;
        }
    }
}
