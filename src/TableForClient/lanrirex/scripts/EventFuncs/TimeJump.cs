/*
 * Acts as an event action that advances game time by a configured number of minutes through the
 * game timer and describes the cost as a duration.
 */
using System.Collections.Generic;
using System.Text;
using IxraTor.Utilities;

namespace EventLogicSystem
{
    public class TimeJump : BaseFunc
    {
        public override string GetItemName()
        {
            return "常用功能/时间跃迁";
        }

        protected override int GetParams(out List<ParamDefinition> list)
        {
            list = new List<ParamDefinition>
            {
                new ParamDefinition("时间（分）", typeof(int), 60),//0
                new ParamDefinition("感染度不增加", typeof(bool), false),//1
                new ParamDefinition("跳过动画", typeof(bool), false),//2
            };
            return 0;
        }

        public override bool Run(EventContext context, List<ParamInfo> list)
        {
            GameDateTime dt = GameDateTime.ByMinutes((int)list[0].Value);
            // Minutes pass through GameDateTime and come back out via TotalMinutes. The first flag
            // picks the timer tag, and the skip flag is negated, so StepMinute receives true when
            // the animation should play; its return value becomes the action's result.
            return GameMgr.Get<IGameTimer>().StepMinute(dt.TotalMinutes, (bool)list[1].Value? GameTimerFuncTag.NoDriveNoBattle : GameTimerFuncTag.NoBattleDefType, !(bool)list[2].Value);
        }

        public override string GetDescription(EventContext context, List<ParamInfo> list)
        {
            var str = new StringBuilder();
            str.Append("消耗" + GameDateTime.ByMinutes((int)list[0].Value).ToDurationString());
            return str.ToString();
        }
    }
}
