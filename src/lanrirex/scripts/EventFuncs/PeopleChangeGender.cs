/*
 * Test action that takes the first person in the Default PeopleData's NowPeople list and passes it
 * to the people manager to change gender. It takes no parameters and always reports success.
 */
using System.Collections.Generic;
using App.Common;
using IxraTor.Core;
using IxraTor.Utilities;
using UnityEngine;

namespace EventLogicSystem
{
    public class PeopleChangeGender : BaseFunc
    {
        public override string GetItemName()
        {
            return "测试功能/人物改变性别";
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
            return "车上的第一个人改变性别";
        }

        public override bool Run(EventContext context, List<ParamInfo> list)
        {
            // Index 0 is read directly, so the list must hold at least one person when this runs.
            var target = Data.Instance.Get<PeopleData>("Default").NowPeople[0];
            GameMgr.Get<IPeopleManager>().PeopleChangeGender_Debug(target);
            return true;
        }
    }
}
