/*
 * Test action that advances game time to one minute past the start of the next weather entry. Run
 * takes the first entry, in list order, whose start lies after the current time and steps by the
 * gap. Parameter 1 picks the timer tag and parameter 2 turns off the animation.
 */
using System.Collections.Generic;
using IxraTor.Utilities;

namespace EventLogicSystem
{
    public class TimeJumpToNextWeather : BaseFunc
    {
        public override string GetItemName()
        {
            return "测试功能/时间跃迁至下一个天气";
        }

        protected override int GetParams(out List<ParamDefinition> list)
        {
            list = new List<ParamDefinition>
            {
                new ParamDefinition("时间（分）吗，此处无效", typeof(int), 60),//0
                new ParamDefinition("感染度不增加", typeof(bool), false),//1
                new ParamDefinition("跳过动画", typeof(bool), false),//2
            };
            return 0;
        }

        public override bool Run(EventContext context, List<ParamInfo> list)
        {
            // If no entry starts later, dt stays at zero hours and the step is zero minutes.
            GameDateTime dt = GameDateTime.ByHours(0);
            foreach (var item in GameMgr.Get<IWeatherManager>().GetWeathers())
            {
                if (item.allweather.Start > GameMgr.Get<IGameTimer>().GetNow())
                {
                    // For example, a current time of 10:00 and a start at 12:30 give 150 + 1 = 151
                    // minutes.
                    dt = item.allweather.Start - GameMgr.Get<IGameTimer>().GetNow() + GameDateTime.ByMinutes(1);
                    break;
                }
            } 
            // A skip-animation value of true passes false as the third argument, and the result of
            // StepMinute becomes the result of Run.
            return GameMgr.Get<IGameTimer>().StepMinute(dt.TotalMinutes, (bool)list[1].Value? GameTimerFuncTag.NoDriveNoBattle : GameTimerFuncTag.NoBattleDefType, !(bool)list[2].Value);
        }

        public override string GetDescription(EventContext context, List<ParamInfo> list)
        {
            return "跳过当前天气";
        }
    }
}
