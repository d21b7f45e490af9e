/*
 * Test action that advances game time by 60 minutes and then asks the people manager to break up a
 * couple. If the manager reports that no couple could be broken up, a notice dialog is shown and
 * Run returns false.
 */
using System.Collections.Generic;
using IxraTor.Core;
using IxraTor.Utilities;
using UnityEngine;

namespace EventLogicSystem
{
    public class PeopleBreakUp : BaseFunc
    {
        public override string GetItemName()
        {
            return "测试功能/情侣感情破裂";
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
            return "情侣感情破裂";
        }

        public override bool Run(EventContext context, List<ParamInfo> list)
        {
            // Time is stepped before the break-up attempt, and the step is not undone when the
            // attempt fails.
            GameMgr.Get<IGameTimer>().StepMinute(60, GameTimerFuncTag.NoDriveNoBattle, true);
            if (GameMgr.Get<IPeopleManager>().PeopleBreakUp_Debug())
            {
                return true;
            }

            MonoSingleton<UIManager>.Instance.Open("DialogWindowUI", 0, "",
                new DialogWindowUI.DialogWindowUIArg("Common_Inform", "没有可以分手的情侣", null, "Confirm_ZhiDaoLe", () => { }, -1));
            return false;
        }
    }
}
