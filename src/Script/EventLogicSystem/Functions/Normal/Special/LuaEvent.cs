/*
 * Event function that runs a Lua script through the xLua manager with a path and one string
 * argument. It uses the script's result as the function's outcome only when that result is a
 * single bool.
 */
using IxraTor.Utilities;
using System.Collections.Generic;

namespace EventLogicSystem
{
    public class LuaEvent : BaseFunc
    {
        /// <summary>
        /// 获得条目名
        /// </summary>
        /// <returns></returns>
        public override string GetItemName()
        {
            return "特殊/执行Lua脚本";
        }

        /// <summary>
        /// 获得参数定义
        /// </summary>
        /// <param name="list"></param>
        /// <returns></returns>
        protected override int GetParams(out List<ParamDefinition> list)
        {
            list = new List<ParamDefinition>();
            list.Add(new ParamDefinition("路径", typeof(string), "ModName/Script/LuaEvent.lua"));
            list.Add(new ParamDefinition("参数", typeof(string), ""));
            return ERROR_NONE;
        }

        /// <summary>
        /// 获得条目描述
        /// </summary>
        /// <param name="list"></param>
        /// <returns></returns>
        public override string GetDescription(EventContext context, List<ParamInfo> list)
        {
            // The description shows only the script path, appended without a space.
            return "执行Lua脚本" + list[0].Value.ToString();
        }

        /// <summary>
        /// 功能具体处理部分
        /// </summary>
        /// <param name="list"></param>
        /// <returns>是否运行结果为真</returns>
        public override bool Run(EventContext context, List<ParamInfo> list)
        {
            object[] os = GameMgr.Get<IXluaManager>().RunScript(list[0].Value.ToString(), list[1].Value.ToString());
            // Only exactly one bool result decides the outcome: a script returning false gives
            // false, while no result, a number or two values all fall through to true.
            if (os != null && os.Length == 1 && os[0] is bool tmp)
            {
                return tmp;
            }
            // 没有返回结果时效果设为true
            return true;
        }
    }
}
