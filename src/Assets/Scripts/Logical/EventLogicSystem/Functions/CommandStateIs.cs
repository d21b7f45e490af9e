/*
 * Event condition that is true when the current command state equals the name parameter. String ==
 * is an ordinal, case-sensitive comparison.
 */
using System.Collections.Generic;

namespace EventLogicSystem
{
   public class CommandStateIs : BaseFunc
    {
        protected override int GetParams(out List<ParamDefinition> list)
        {
            List<ParamDefinition> ps = new List<ParamDefinition>();

            ps.Add(new ParamDefinition("名称", typeof(string), ""));

            list = ps;
            return 0;
        }

        public override bool Run(EventContext context, List<ParamInfo> list)
        {
            // Unlike the action functions, Run returns the comparison itself, so a mismatch makes
            // the condition false.
            return GameMgr.Get<IStateSceneManager>().GetCommandState()== list[0].Value.ToString();
        }

        public override string GetItemName()
        {
            return "判断/状态为";
        }

        public override string GetDescription(EventContext context, List<ParamInfo> list)
        {
            return "状态为：" + list[0].Value;
        }
    }
}
