/*
 * Event function that passes its minute parameter, 60 by default, to the people event system's
 * Sleep call and always reports success.
 */
using System.Collections.Generic;

namespace EventLogicSystem
{
    /// <summary>
    /// 休息
    /// </summary>
    public class Rest : BaseFunc
    {
        protected override int GetParams(out List<ParamDefinition> list)
        {
            List<ParamDefinition> ps = new List<ParamDefinition>();

            ps.Add(new ParamDefinition("时间(分)", typeof(int), 60));

            list = ps;
            return 0;
        }

        public override bool Run(EventContext context, List<ParamInfo> list)
        {
            GameMgr.Get<IPeopleEvent>().Sleep((int)list[0].Value);
            return true;
        }

        public override string GetItemName()
        {
            return "常用功能/休息";
        }

        public override string GetDescription(EventContext context, List<ParamInfo> list)
        {
            // The description ignores the duration, so it reads the same for any minute value.
            return "休息";
        }
    }
}
