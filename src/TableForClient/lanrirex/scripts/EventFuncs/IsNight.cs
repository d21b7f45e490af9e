/*
 * Acts as a parameterless event condition that reads the current environment value from the shared
 * game data; the value 2 is the one the description labels as night.
 */
using System.Collections.Generic;
using System.Text;
using IxraTor.Utilities;

namespace EventLogicSystem
{
    public class IsNight : BaseFunc
    {
        public override string GetItemName()
        {
            return "判断/当前是白天还是晚上";
        }

        protected override int GetParams(out List<ParamDefinition> list)
        {
            list = new List<ParamDefinition>
            {
                
            };
            return list.Count;
        }

        public override bool Run(EventContext context, List<ParamInfo> list)
        {
            // Only the exact value 2 returns true, and every other value returns false.
            if(App.Common.Data.Instance.GetSomethingData().NowEnvironmental == 2)
                return true;
            return false;
        }

        public override string GetDescription(EventContext context, List<ParamInfo> list)
        {
            var str = new StringBuilder();
            // GameMgr.Enable guards the read so the editor shows a fixed message when no game is
            // running; Run has no such guard.
            if (GameMgr.Enable)
            {
                str.Append("当前为");
                if(App.Common.Data.Instance.GetSomethingData().NowEnvironmental == 2)
                    str.Append("夜晚");
                else
                    str.Append("白天");
            }
            else
            {
                str.Append("未进入游戏无法判断日夜");
            }
            
            return str.ToString();
        }
    }
}
