/*
 * Passes an amount and a type value to the people event service's RecoverMood, with -1 as the
 * middle argument. The description always says all members and shows only the amount.
 */
using System.Collections.Generic;
using UnityEngine;
using System.Text;
using App.Common;

namespace EventLogicSystem
{
    public class ChangePeopleMood : BaseFunc
    {
        public override string GetItemName()
        {
            return "常用功能/改变人物压力值";
        }

        protected override int GetParams(out List<ParamDefinition> list)
        {
            list = new List<ParamDefinition>();

            list.Add(new ParamDefinition("数值", typeof(int), 0));
            // The type parameter defaults to -1, and its value is forwarded as the third
            // RecoverMood argument.
            list.Add(new ParamDefinition("类型", typeof(int), -1));

            return list.Count;
        }

        public override bool Run(EventContext context, List<ParamInfo> list)
        {
            GameMgr.Get<IPeopleEvent>().RecoverMood((int)list[0].Value, -1, (int)list[1].Value);

            return true;
        }

        public override string GetDescription(EventContext context, List<ParamInfo> list)
        {
            StringBuilder sb = new StringBuilder();

            sb.Append("所有成员 ");
            sb.Append("压力值 ");
            sb.Append(string.Format("{0}", (int)list[0].Value));

            return sb.ToString();
        }

    }
}
