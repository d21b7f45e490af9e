/*
 * Changes a person's RPG stat through the people manager, forwarding a single-or-all flag, a stat
 * type id and an amount unchanged. GetDescription labels true as a random member and false as all
 * members. It then maps type ids 0 to 9 to fixed stat labels and appends the amount.
 */
using System.Collections.Generic;
using UnityEngine;
using System.Text;
using App.Common;

namespace EventLogicSystem
{
    public class ChangeHeroStatus : BaseFunc
    {
        public override string GetItemName()
        {
            return "常用功能/改变人物RPG数值";
        }

        protected override int GetParams(out List<ParamDefinition> list)
        {
            list = new List<ParamDefinition>();

            list.Add(new ParamDefinition("是否是单人", typeof(bool), true));
            list.Add(new ParamDefinition("属性id类型", typeof(int), 0));
            list.Add(new ParamDefinition("数值", typeof(int), 0));

            return list.Count;
        }

        public override bool Run(EventContext context, List<ParamInfo> list)
        {
            // Run performs no checks of its own and returns true after the call.
            GameMgr.Get<IPeopleManager>().ChageStatus((bool)list[0].Value, (int)list[1].Value, (int)list[2].Value);
            return true;
        }

        public override string GetDescription(EventContext context, List<ParamInfo> list)
        {
            StringBuilder sb = new StringBuilder();

            if ((bool)list[0].Value)
            {
                sb.Append("随机成员 ");
            }
            else
            {
                sb.Append("所有成员 ");
            }

            // Ids outside 0 to 9 do not stop the description. They append a placeholder label, and
            // the amount is still appended after it.
            switch ((int)list[1].Value)
            {
                case 0:
                    sb.Append("战斗力 ");
                    break;
                case 1:
                    sb.Append("身体素质 ");
                    break;
                case 2:
                    sb.Append("注意力 ");
                    break;
                case 3:
                    sb.Append("口才 ");
                    break;
                case 4:
                    sb.Append("制作 ");
                    break;
                case 5:
                    sb.Append("智力 ");
                    break;
                case 6:
                    sb.Append("道德 ");
                    break;
                case 7:
                    sb.Append("耕作 ");
                    break;
                case 8:
                    sb.Append("魅力 ");
                    break;
                case 9:
                    sb.Append("打猎 ");
                    break;
                default:
                    sb.Append("改变？？？属性");
                    break;
            }
            // The amount is printed raw, so a negative value keeps its minus sign, as in -3.
            sb.Append(string.Format("{0}", (int)list[2].Value));

            return sb.ToString();
        }

    }
}
