/*
 * Event function that takes out a bank loan: Run hands the amount and duration parameters straight
 * to the bank manager and always reports success, while GetDescription shows the same two values,
 * rendering the duration through GameDateTime.ByMinutes.
 */
using System.Collections.Generic;
using UnityEngine;

namespace EventLogicSystem
{
    public class CreateLoan : BaseFunc
    {
        /// <summary>
        /// 获得条目名
        /// </summary>
        /// <returns></returns>
        public override string GetItemName()
        {
            return "次要功能/银行/贷款";
        }

        /// <summary>
        /// 获得参数定义
        /// </summary>
        /// <param name="list"></param>
        /// <returns></returns>
        protected override int GetParams(out List<ParamDefinition> list)
        {
            list = new List<ParamDefinition>();
            list.Add(new ParamDefinition("数额", typeof(int), 0));
            // The duration is read as a count of minutes, since the description formats it with
            // GameDateTime.ByMinutes.
            list.Add(new ParamDefinition("时间", typeof(int), 0));
            return ERROR_NONE;
        }

        /// <summary>
        /// 功能具体处理部分
        /// </summary>
        /// <param name="list"></param>
        /// <returns>是否运行结果为真</returns>
        public override bool Run(EventContext context, List<ParamInfo> list)
        {
            // Parameters are read by position: index 0 is the amount and index 1 the duration,
            // matching the order in GetParams.
            GameMgr.Get<IBankManager>().CreateAnLoan((int)list[0].Value, (int)list[1].Value);
            return true;
        }

        /// <summary>
        /// 获得描述
        /// </summary>
        /// <param name="list"></param>
        /// <returns></returns>
        public override string GetDescription(EventContext context, List<ParamInfo> list)
        {
            System.Text.StringBuilder builder = new System.Text.StringBuilder();
            builder.Append(string.Format("贷款{0}零件，时长{1}", (int)list[0].Value, GameDateTime.ByMinutes((int)list[1].Value)));
            return builder.ToString();
        }
    }
}
