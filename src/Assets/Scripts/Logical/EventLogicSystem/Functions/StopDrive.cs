/*
 * Event function with no parameters that stops driving and time through the map system, then
 * clears MainUI's static AutoRest flag.
 */
using System.Collections.Generic;

namespace EventLogicSystem
{
    /// <summary>
    /// 停车
    /// </summary>
    public class StopDrive : BaseFunc
    {
        protected override int GetParams(out List<ParamDefinition> list)
        {
            List<ParamDefinition> ps = new List<ParamDefinition>();
            //传入参数类型 类型必须为基础类型

            list = ps;
            return 0;
        }

        public override bool Run(EventContext context, List<ParamInfo> list)
        {
            GameMgr.Get<IMapSystem>().StopDriveAndTime();
            // The flag is cleared on every run, whatever value it held before.
            MainUI.AutoRest = false;
            return true;
        }

        public override string GetItemName()
        {
            return "次要功能/停车";
        }

        public override string GetDescription(EventContext context, List<ParamInfo> list)
        {
            //获取描述，会将返回结果打到EventDesLabel
            return "停车";
        }
    }
}
