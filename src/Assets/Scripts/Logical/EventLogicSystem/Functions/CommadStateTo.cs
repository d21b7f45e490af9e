/*
 * Event function that switches the state scene manager's command state to the name given as its
 * single string parameter, which defaults to empty.
 */
using System.Collections.Generic;

namespace EventLogicSystem
{
   public class CommandStateTo : BaseFunc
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
            // Run always reports success, so a name the manager does not accept is not reported
            // back to the event flow.
            GameMgr.Get<IStateSceneManager>().ChangeCommandState(list[0].Value.ToString());
            return true;
        }

        public override string GetItemName()
        {
            return "次要功能/切换状态";
        }

        public override string GetDescription(EventContext context, List<ParamInfo> list)
        {
            return "切换为："+list[0].Value;
        }
    }
}
