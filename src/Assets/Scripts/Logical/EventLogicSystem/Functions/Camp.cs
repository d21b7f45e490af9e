/*
 * Event function that moves the game timer forward by a camping duration in minutes, with 60 as
 * the default. The duration is lengthened by a percentage bonus read from the Default AutoData
 * buff effects.
 */
using IxraTor.Utilities;
using System.Collections.Generic;

namespace EventLogicSystem
{
    /// <summary>
    /// 扎营
    /// </summary>
    public class Camp : BaseFunc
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
            var value = (int)list[0].Value;
            // The bonus is a percent of the base value, and the int cast truncates it. For
            // example, 60 minutes with CampToolsEffect 50 gives 60 + 30 = 90.
            value += (int)(value * (MonoSingleton<App.Common.Data>.Instance.Get<AutoData>("Default")._autoMain._buffEffect.CampToolsEffect / 100f));
            GameMgr.Get<IGameTimer>().StepMinute(value, GameTimerFuncTag.OnlyNoDrive);
            return true;
        }

        public override string GetItemName()
        {
            return "次要功能/扎营时间";
        }

        public override string GetDescription(EventContext context, List<ParamInfo> list)
        {
            return $"扎营时间" + list[0].Value;
        }
    }
}
