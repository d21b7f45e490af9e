/*
 * Event condition that passes when the in-game hour falls inside a window given by integer start
 * and end parameters. Run and GetDescription both read the parameter list two entries at a time as
 * start/end pairs, so more than one window can be checked or listed.
 */
using System.Collections.Generic;
using System.Text;
using EventLogicSystem;
using IxraTor.Core;
using IxraTor.Utilities;

namespace EventLogicSystem
{
    public class CurrentTime: BaseFunc
    {
        public override string GetItemName()
        {
            return "判断/判断当前时间";
        }

        protected override int GetParams(out List<ParamDefinition> list)
        {
            list = new List<ParamDefinition>
            {
                new ParamDefinition("起始时间", typeof(int), 0),//0
                new ParamDefinition("结束时间", typeof(int), 1),//1
            };
            return list.Count;
        }

        public override bool Run(EventContext context, List<ParamInfo> list)
        {
            // Pairs are checked in order, and the first window that contains the hour ends the
            // loop. The list must hold an even count because list[i + 1] is read.
            for (int i = 0;i < list.Count;i+= 2)
            {
                int start = (int)list[i].Value;
                int end = (int)list[i + 1].Value;
                //得到当前游戏内时间
                var nowDateTime = GameMgr.Get<IGameTimer>().GetNow();
                // Both bounds are exclusive. With start 8 and end 18, hours 8 and 18 fail and
                // hours 9 through 17 pass.
                if (nowDateTime.Hours > start && nowDateTime.Hours < end)
                    return true;
            }
            return false;
        }

        public override string GetDescription(EventContext context, List<ParamInfo> list)
        {
            var str = new StringBuilder();
            str.Append("时间在");
            for (int y = 0; y < list.Count; y += 2)
            {
                //绘制参数详细信息
                str.Append($"{(int)list[y].Value}点和{(int)list[y + 1].Value}点");
            }
            str.Append("之间");
            return str.ToString();
        }
    }
}
