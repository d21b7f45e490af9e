/*
 * Debug event function that asks the self-city manager to log its stored maps and self-built city
 * count; it takes no parameters and always returns true, so it never blocks the event flow.
 */
using System.Collections.Generic;

namespace EventLogicSystem
{
    public class LogSelfCities : BaseFunc
    {
        /// <summary>
        /// 获得条目名
        /// </summary>
        /// <returns></returns>
        public override string GetItemName()
        {
            return "测试功能/打印当前储存的地图和自建城数量";
        }

        /// <summary>
        /// 获得参数定义
        /// </summary>
        /// <param name="list"></param>
        /// <returns></returns>
        protected override int GetParams(out List<ParamDefinition> list)
        {
            list = new List<ParamDefinition>();
            return ERROR_NONE;
        }

        /// <summary>
        /// 功能具体处理部分
        /// </summary>
        /// <param name="list"></param>
        /// <returns>是否运行结果为真</returns>
        public override bool Run(EventContext context, List<ParamInfo> list)
        {
            // What is printed and where is decided inside the manager's LogSelfCities_Debug; this
            // function only triggers it.
            GameMgr.Get<ISelfCityManager>().LogSelfCities_Debug();
            return true;
        }

        /// <summary>
        /// 获得描述
        /// </summary>
        /// <param name="list"></param>
        /// <returns></returns>
        public override string GetDescription(EventContext context, List<ParamInfo> list)
        {
            return "打印当前储存的地图和自建城数量，主要用于查看数据是否与实际相匹配";
        }
    }
}
