/*
 * Event action that passes the string in parameter 0 to the archivement manager's TryUnlockArchive
 * and returns its result. The description shows that ID after a fixed prefix.
 */
using System.Collections.Generic;
using System.Text;
using IxraTor.Utilities;
using UnityEngine;

namespace EventLogicSystem
{
    public class UnlockArchive : BaseFunc
    {
        public override string GetItemName()
        {
            return "特殊/解锁成就";
        }

        protected override int GetParams(out List<ParamDefinition> list)
        {
            list = new List<ParamDefinition>
            {
            new ParamDefinition("成就id", typeof(string), "Event102"),//0
            };
            return 0;
        }

        public override bool Run(EventContext context, List<ParamInfo> list)
        {
            // The value is converted with ToString, so any parameter type yields an id string.
            string id = list[0].Value.ToString();
            return GameMgr.Get<IArchivementManager>().TryUnlockArchive(id);
        }

        public override string GetDescription(EventContext context, List<ParamInfo> list)
        {

            string id = list[0].Value.ToString();
            var str = new StringBuilder();
            str.Append("解锁" + id);
            return str.ToString();
        }
    }
}
