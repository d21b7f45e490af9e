/*
 * Condition function that is true when the team's current political points are at least the given
 * value.
 */
using System.Collections.Generic;
using UnityEngine;
using App.Common;
using IxraTor.Core;
using IxraTor.Utilities;

namespace EventLogicSystem
{
    public class HasPoliticalPoint : BaseFunc
    {
        public override string GetItemName()
        {
            return "常用功能/拥有政治点数";
        }

        protected override int GetParams(out List<ParamDefinition> list)
        {
            list = new List<ParamDefinition>();

            list.Add(new ParamDefinition("数值", typeof(int), 0));

            return list.Count;
        }

        public override bool Run(EventContext context, List<ParamInfo> list)
        {

            // The comparison is inclusive, so holding 5 points with a requirement of 5 passes.
            return GameMgr.Get<ITeamManager>().GetPoliticPoint().CurrentPoliticPoint >= (int)list[0].Value;
        }

        public override string GetDescription(EventContext context, List<ParamInfo> list)
        {
            // During play the description comes from the localization service. Outside play mode
            // it is built from a fixed format string instead.
            if (Application.isPlaying)
            {
                return Localization.Instance.Format("EventFunc_HasPoliticalPoint", list[0].Value.ToString());
            }
            else
            {
                return string.Format("拥有{0}政治点数", (int)list[0].Value);
            }
            
        }

    }
}
