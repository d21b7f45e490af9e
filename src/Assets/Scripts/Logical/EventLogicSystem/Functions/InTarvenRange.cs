/*
 * Event condition with no parameters that is true when the current city's BaseCommand contains
 * Tavern.
 */
using System.Collections.Generic;

namespace EventLogicSystem
{
    public class InTarvenRange : BaseFunc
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
            //检测玩家是否处于酒馆区域
            CityData data;
            // The && chain short-circuits: an id of 0 stops before FindCity runs, and data is read
            // only after FindCity returns true.
            return GameMgr.Get<IStateSceneManager>().GetCityId() != 0 && GameMgr.Get<ICityManager>().FindCity(GameMgr.Get<IStateSceneManager>().GetCityId(), out data) && data.BaseCommand.Contains("Tavern");
        }

        public override string GetItemName()
        {
            return "判断/城市/在酒馆区域";
        }

        public override string GetDescription(EventContext context, List<ParamInfo> list)
        {
            //获取描述，会将返回结果打到EventDesLabel
            return "在酒馆区域";
        }
    }
}
