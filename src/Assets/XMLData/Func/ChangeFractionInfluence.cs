/*
 * Changes a faction's influence in the city the player is currently in. Run acts only when the
 * city manager reports a current city and returns false otherwise. GetDescription builds its text
 * from the faction name in the context table and the absolute amount.
 */
using System.Collections.Generic;
using UnityEngine;
using System.Text;
using App.Common;

namespace EventLogicSystem
{
    public class ChangeFractionInfluence : BaseFunc
    {
        public override string GetItemName()
        {
            return "常用功能/改变派系影响力";
        }

        protected override int GetParams(out List<ParamDefinition> list)
        {
            list = new List<ParamDefinition>();

            list.Add(new ParamDefinition("派系id", typeof(int), true));
            list.Add(new ParamDefinition("数值", typeof(int), 0));

            return list.Count;
        }

        public override bool Run(EventContext context, List<ParamInfo> list)
        {
            // Without a current city nothing is changed, and the false result is passed back to
            // the caller.
            if (GameMgr.Get<ICityManager>().TryGetCurrent(out CityData cityData))
            {
                GameMgr.Get<IFractionManager>().ChangeFractionInfection(cityData, list[0].Value.ToString(), (int)list[1].Value);
                return true;
            }

            return false;
        }

        public override string GetDescription(EventContext context, List<ParamInfo> list)
        {
            StringBuilder sb = new StringBuilder();

            sb.Append(context.Table.GetString("Fraction", list[0].Value.ToString(), "Name"));
            sb.Append("在城市的影响力");
            // As with friendliness, zero is described as lowered and only the magnitude of the
            // amount is printed.
            sb.Append((int)list[1].Value > 0 ? "提高了" : "降低了");
            sb.Append(Mathf.Abs((int)list[1].Value));

            return sb.ToString();
        }

    }
}
