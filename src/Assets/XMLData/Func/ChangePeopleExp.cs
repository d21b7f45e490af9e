/*
 * Grants experience-type points either to one randomly chosen current member or to every member
 * through the upgrade manager. The description reflects the same flag.
 */
using System.Collections.Generic;
using UnityEngine;
using System.Text;
using App.Common;

namespace EventLogicSystem
{
    public class ChangePeopleExp : BaseFunc
    {
        public override string GetItemName()
        {
            return "常用功能/改变人物见闻值";
        }

        protected override int GetParams(out List<ParamDefinition> list)
        {
            list = new List<ParamDefinition>();

            list.Add(new ParamDefinition("是否是单人", typeof(bool), true));
            list.Add(new ParamDefinition("数值", typeof(int), 0));

            return list.Count;
        }

        public override bool Run(EventContext context, List<ParamInfo> list)
        {
            if ((bool)list[0].Value)
            {
                // This path repeatedly sweeps the current party, giving each member in turn a roll
                // where Range(0, 10) <= 5, which is 6 of the 10 integer outcomes. The first member
                // to pass gets the points, and that ends both loops, so members earlier in the
                // list are favoured. An empty party skips the loop entirely, so nothing is
                // granted, yet true is still returned.
                bool tmpExpFlag = false;
                while (!tmpExpFlag && GameMgr.Get<IPeopleManager>().Getpeople().NowPeople.Count > 0)
                {
                    foreach (var item in GameMgr.Get<IPeopleManager>().Getpeople().NowPeople)
                    {
                        if (UnityEngine.Random.Range(0, 10) <= 5)
                        {
                            GameMgr.Get<IPeopleUpgradeManager>().GetExp(item, (int)list[1].Value);
                            tmpExpFlag = true;
                            break;
                        }
                    }
                }
            }
            else
            {
                GameMgr.Get<IPeopleUpgradeManager>().GetExpAll((int)list[1].Value);
            }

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
            sb.Append("获得见闻值");
            sb.Append(string.Format("{0}", (int)list[1].Value));

            return sb.ToString();
        }
    }
}
