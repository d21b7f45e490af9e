/*
 * Test action that asks the people manager to make people fall in love and returns the manager's
 * result. When the manager returns false, a notice dialog says that no characters can fall in
 * love.
 */
using System.Collections.Generic;
using IxraTor.Core;
using IxraTor.Utilities;
using UnityEngine;

namespace EventLogicSystem
{
    public class PeopleLove : BaseFunc
    {
        public override string GetItemName()
        {
            return "测试功能/车上人员相爱";
        }

        protected override int GetParams(out List<ParamDefinition> list)
        {
            list = new List<ParamDefinition>
            {
            };
            return 0;
        }

        public override string GetDescription(EventContext context, List<ParamInfo> list)
        {
            return "车上人员相爱";
        }

        public override bool Run(EventContext context, List<ParamInfo> list)
        {
            if (GameMgr.Get<IPeopleManager>().PeopleLove_Debug())
            {
                return true;
            }

            // The dialog opens before Run returns false. Its confirm callback does nothing.
            MonoSingleton<UIManager>.Instance.Open("DialogWindowUI", 0, "",
                new DialogWindowUI.DialogWindowUIArg("Common_Inform", "没有可以相爱的角色", null, "Confirm_ZhiDaoLe", () => { }, -1));
            return false;
        }
    }
}
