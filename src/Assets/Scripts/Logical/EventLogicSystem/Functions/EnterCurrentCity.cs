/*
 * Event function that opens city entry for the city that the state scene manager reports as
 * current, passing its boolean parameter along.
 */
using System.Collections.Generic;

namespace EventLogicSystem
{
    public class EnterCurrentCity : BaseFunc
    {
        protected override int GetParams(out List<ParamDefinition> list)
        {
            List<ParamDefinition> ps = new List<ParamDefinition>();

            //传入参数类型 类型必须为基础类型
            ps.Add(new ParamDefinition("忽视道德", typeof(bool), false));
            list = ps;
            return 0;
        }
        public override bool Run(EventContext context, List<ParamInfo> list)
        {
            // The boolean parameter, false by default, is passed to ShowEnterCity unchanged.
            bool needMorale = (bool)list[0].Value;
            int id = GameMgr.Get<IStateSceneManager>().GetCityId();
            // An id of 0 is skipped, so no city entry opens, but Run still returns true.
            if (id != 0)
            {
                GameMgr.Get<ICityManager>().ShowEnterCity(id, needMorale);
            }
            return true;
        }

        public override string GetItemName()
        {
            return "次要功能/进入当前城市";
        }

        public override string GetDescription(EventContext context, List<ParamInfo> list)
        {
            //获取描述，会将返回结果打到EventDesLabel
            return "进入当前城市";
        }
    }
}
