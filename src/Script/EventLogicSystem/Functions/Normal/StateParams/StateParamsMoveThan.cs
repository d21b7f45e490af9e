/*
 * Condition function that compares a named state-scene parameter with a threshold and is true only
 * when the parameter exists and is strictly greater.
 */
using System.Collections.Generic;

namespace EventLogicSystem
{
    public class StateParamsMoveThan : BaseFunc
    {
        /// <summary>
        /// 获得参数定义
        /// </summary>
        /// <param name="list"></param>
        /// <returns></returns>
        protected override int GetParams(out List<ParamDefinition> list)
        {
            list = new List<ParamDefinition>();
            list.Add(new ParamDefinition("状态参数名", typeof(string), "IV"));
            list.Add(new ParamDefinition("值", typeof(int), 0));

            return ERROR_NONE;
        }

        /// <summary>
        /// 功能具体处理部分
        /// </summary>
        /// <param name="list"></param>
        /// <returns>是否运行结果为真</returns>
        public override bool Run(EventContext context, List<ParamInfo> list)
        {
            // A parameter the state-scene manager does not hold makes the condition false rather
            // than comparing against a default.
            if (!GameMgr.Get<IStateSceneManager>().TryGetParams(list[0].Value.ToString(), out int pvalu))
            {
                // 这个时候时没这个参数的，返回为false
                return false;
            }
            // Strict comparison: with the threshold at 5, a value of 5 gives false and 6 gives
            // true.
            return pvalu > (int)list[1].Value;
        }

        public override string GetItemName()
        {
            return "判断/状态参数大于";
        }

        public override string GetDescription(EventContext context, List<ParamInfo> list)
        {
            return list[0].Value.ToString() + "大于" + list[1].Value.ToString();
        }
    }
}
