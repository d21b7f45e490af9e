/*
 * Event function used only for description: Run does nothing and returns true, while
 * GetDescription turns the minute parameter into localized duration text.
 */
using IxraTor.Core;
using IxraTor.Utilities;
using System.Collections.Generic;

namespace EventLogicSystem
{
    /// <summary>
    /// 花费时间
    /// </summary>
    public class SpendTimeDescription : BaseFunc
    {
        protected override int GetParams(out List<ParamDefinition> list)
        {
            List<ParamDefinition> ps = new List<ParamDefinition>();

            ps.Add(new ParamDefinition("时间（分）", typeof(int), 60));

            list = ps;
            return 0;
        }

        public override bool Run(EventContext context, List<ParamInfo> list)
        {
            return true;
        }

        public override string GetItemName()
        {
            return "描述/花费时间";
        }

        public override string GetDescription(EventContext context, List<ParamInfo> list)
        {

            // The int minute count is wrapped in a GameDateTime so that ToDurationString can
            // format it. That text fills the EventFunc_SpendTime localized format.
            GameDateTime dateTime = GameDateTime.ByMinutes((int)list[0].Value);
            return Singleton<Localization>.Instance.Format("EventFunc_SpendTime", dateTime.ToDurationString());

        }
    }
}
