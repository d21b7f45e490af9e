/*
 * Acts as an event condition like a plain item check, except that the required quantity scales
 * with how many people are currently on the team, as reported by the people manager. Parameters
 * are item-id and per-person quantity pairs, read two at a time.
 */
using System.Collections.Generic;
using System.Text;
using App.Common;
using IxraTor.Utilities;
using UnityEngine;

namespace EventLogicSystem
{
    public class ExistItemByPeople : BaseFunc
    {
        public override string GetItemName()
        {
            return "判断/若有物品（按人头）";
        }

        protected override int GetParams(out List<ParamDefinition> list)
        {
            list = new List<ParamDefinition>
            {
                new ParamDefinition("物品", typeof(int), 0),//0
                new ParamDefinition("数量", typeof(int), 1),//1
            };
            return list.Count;
        }

        public override bool Run(EventContext context, List<ParamInfo> list)
        {
            for (int y = 0; y < list.Count; y += 2)
            {
                //从参数中得到物品，数量
                int item = (int)list[y].Value;
                int num = (int)list[y + 1].Value;
                //得到物品管理器当前储存数量
                if (GameMgr.Get<IItemManager>().GetGoodsCout(item) < num * GameMgr.Get<IPeopleManager>().Getpeople().NowPeople.Count)
                {
                    return false;
                }
            }
            return true;
        }


        public override string GetDescription(EventContext context, List<ParamInfo> list)
        {
            // At play time only the first pair is described, and both the per-person amount and
            // the computed total go to the localized template.
            if (Application.isPlaying)
            {
                int item = (int)list[0].Value;
                int num = (int)list[1].Value;
                return Localization.Instance.Format("EventFunc_ExistItemByPeople",
                    context.Table.GetString("Objects", item.ToString(), "Name"),
                    num.ToString(), $"{GameMgr.Get<IPeopleManager>().Getpeople().NowPeople.Count * num}");
            }
            var str = new StringBuilder();
            str.Append("有");
            for (int y = 0; y < list.Count; y += 2)
            {
                //绘制参数详细信息
                int item = (int)list[y].Value;
                int num = (int)list[y + 1].Value;
                // Outside play mode each pair shows its name, the per-person amount and the
                // current team size as separate factors rather than their product.
                str.Append($" {context.Table.GetString("Objects", item.ToString(), "Name")}×{num}×{GameMgr.Get<IPeopleManager>().Getpeople().NowPeople.Count} ");
            }

            return str.ToString();
        }
    }
}
