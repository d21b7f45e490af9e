/*
 * Shifts a faction's friendliness by a signed amount. It passes the faction id as a string and the
 * amount as an int to the fraction manager. The description uses the faction's name, looked up in
 * the context table.
 */
using System.Collections.Generic;
using UnityEngine;
using System.Text;
using App.Common;

namespace EventLogicSystem
{
    public class ChangeFractionFriendly : BaseFunc
    {
        public override string GetItemName()
        {
            return "常用功能/改变派系好感";
        }

        protected override int GetParams(out List<ParamDefinition> list)
        {
            list = new List<ParamDefinition>();

            list.Add(new ParamDefinition("派系id", typeof(int), 0));
            list.Add(new ParamDefinition("数值", typeof(int), 0));

            return list.Count;
        }

        public override bool Run(EventContext context, List<ParamInfo> list)
        {
            // The id parameter is declared as an int but converted with ToString, so the manager
            // receives its decimal text; for example, 3 becomes "3".
            GameMgr.Get<IFractionManager>().ChangeFractionFriendly(list[0].Value.ToString(), (int)list[1].Value);

            return true;
        }

        public override string GetDescription(EventContext context, List<ParamInfo> list)
        {
            StringBuilder sb = new StringBuilder();

            sb.Append(context.Table.GetString("Fraction", list[0].Value.ToString(), "Name"));
            sb.Append("的好感度");
            // Zero falls into the lowered branch, and Mathf.Abs drops the sign, so -5 reads as
            // lowered by 5.
            sb.Append((int)list[1].Value > 0 ? "提高了" : "降低了");
            sb.Append(Mathf.Abs((int)list[1].Value));

            return sb.ToString();
        }

    }
}
