/*
 * Event function that advances game time by the travel time for a distance, computed from the
 * speed held in AutoData's _autoMain, and returns whatever the game timer's StepMinute reports.
 */
using System.Collections.Generic;

namespace EventLogicSystem
{
    public class TimeCostByDistance : BaseFunc
    {
        /// <summary>
        /// 获得条目名
        /// </summary>
        /// <returns></returns>
        public override string GetItemName()
        {
            return "次要功能/根据移动的距离消耗时间";
        }

        /// <summary>
        /// 获得参数定义
        /// </summary>
        /// <param name="list"></param>
        /// <returns></returns>
        protected override int GetParams(out List<ParamDefinition> list)
        {
            list = new List<ParamDefinition>();
            list.Add(new ParamDefinition("数值", typeof(int), 10));
            return ERROR_NONE;
        }

        /// <summary>
        /// 功能具体处理部分
        /// </summary>
        /// <param name="list"></param>
        /// <returns>是否运行结果为真</returns>
        public override bool Run(EventContext context, List<ParamInfo> list)
        {
            // Ceiling rounds the hours up before the multiply by 60, so the time is always whole
            // hours expressed in minutes: distance 10 at speed 4 is 2.5, rounded to 3, giving 180
            // minutes.
            int time = (int)System.Math.Ceiling((int)list[0].Value / (double)App.Common.Data.Instance.Get<AutoData>(DataName.Default)._autoMain.Speed) * 60;
            // The time is stepped with the OnlyNoDrive tag and a true flag, and the timer's result
            // becomes this function's result.
            return GameMgr.Get<IGameTimer>().StepMinute(time, GameTimerFuncTag.OnlyNoDrive, true);
        }

        /// <summary>
        /// 获得描述
        /// </summary>
        /// <param name="list"></param>
        /// <returns></returns>
        public override string GetDescription(EventContext context, List<ParamInfo> list)
        {
            System.Text.StringBuilder builder = new System.Text.StringBuilder();
            int value = (int)list[0].Value;
            builder.Append(string.Format("花费{0}km时耗", value));
            return builder.ToString();
        }
    }
}
