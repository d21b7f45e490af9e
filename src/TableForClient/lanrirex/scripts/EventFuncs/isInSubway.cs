/*
 * Acts as a parameterless event condition that asks the state scene manager's current parameters
 * whether the player is underground.
 */
using System.Collections.Generic;
using System.Text;

namespace EventLogicSystem
{
    public class isInSubway : BaseFunc
    {
        public override string GetItemName()
        {
            return "判断/判断是否在地下";
        }

        protected override int GetParams(out List<ParamDefinition> list)
        {
            list = new List<ParamDefinition>
            {
            };
            return list.Count;
        }

        public override bool Run(EventContext context, List<ParamInfo> list)
        {
            return GameMgr.Get<IStateSceneManager>().ParamsResult.GetIsUnderground();
        }

        public override string GetDescription(EventContext context, List<ParamInfo> list)
        {
            // The text is fixed and does not reflect the actual state, so it reads as the
            // requirement rather than a live report.
            var str = new StringBuilder();
            str.Append("当前在地下");
            return str.ToString();
        }
    }
}
