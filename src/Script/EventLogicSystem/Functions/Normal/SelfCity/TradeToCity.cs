/*
 * Debug event function that makes a caravan arrive at a self-built city by calling the self-city
 * manager's CavaranToCity_Debug; it has no parameters and always returns true.
 */
using System.Collections.Generic;

namespace EventLogicSystem
{
    public class TradeToCity : BaseFunc
    {
        /// <summary>
        /// 获得条目名
        /// </summary>
        /// <returns></returns>
        public override string GetItemName()
        {
            return "测试功能/商队到达自建城市";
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
            // Neither condition named in the description, the prosperity threshold or an already
            // received caravan, is checked here; the call goes straight to the manager and the
            // result is true regardless.
            GameMgr.Get<ISelfCityManager>().CavaranToCity_Debug();
            return true;
        }

        /// <summary>
        /// 获得描述
        /// </summary>
        /// <param name="list"></param>
        /// <returns></returns>
        public override string GetDescription(EventContext context, List<ParamInfo> list)
        {
            return "使已经记录的地图中，一座繁荣度高于10的自建城接收一次商队（不能在已经接收到商队时使用）";
        }
    }
}
