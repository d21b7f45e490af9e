/*
 * Condition function that checks the player holds enough of given items. Parameters are read in
 * (item ID, amount) pairs, and Run fails on the first item that falls short. GetDescription lists
 * each item's name with its held and needed count.
 */
using System.Collections.Generic;

namespace EventLogicSystem
{
    public class NeedItem : BaseFunc
    {
        /// <summary>
        /// 获得条目名
        /// </summary>
        /// <returns></returns>
        public override string GetItemName()
        {
            return "判断/需要物品   带数量";
        }

        /// <summary>
        /// 获得参数定义
        /// </summary>
        /// <param name="list"></param>
        /// <returns></returns>
        protected override int GetParams(out List<ParamDefinition> list)
        {
            list = new List<ParamDefinition>();
            list.Add(new ParamDefinition("物品", typeof(int), 0));
            // The amount defaults to 1, so an item added without a count only needs to be owned
            // once.
            list.Add(new ParamDefinition("数量", typeof(int), 1));
            return list.Count;
        }

        /// <summary>
        /// 功能具体处理部分
        /// </summary>
        /// <param name="list"></param>
        /// <returns>是否运行结果为真</returns>
        public override bool Run(EventContext context, List<ParamInfo> list)
        {
            // Steps by two so list[count] is an item ID and list[count + 1] its required amount;
            // the list is expected to hold whole pairs.
            for (int count = 0; count < list.Count; count += 2)
            {
                int itemID = (int)list[count].Value;
                int itemCout = (int)list[count + 1].Value;

                // A shortfall ends the check at once: holding 2 of an item that needs 3 gives 2 <
                // 3 and returns false, while holding exactly the amount passes.
                if (GameMgr.Get<IItemManager>().GetGoodsCout(itemID) < itemCout)
                {
                    // 不满足条件
                    return false;
                }
            }

            return true;
        }

        /// <summary>
        /// 获得描述
        /// </summary>
        /// <param name="list"></param>
        /// <returns></returns>
        public override string GetDescription(EventContext context, List<ParamInfo> list)
        {
            System.Text.StringBuilder builder = new System.Text.StringBuilder();
            builder.Append("需");
            for (int count = 0; count < list.Count; count += 2)
            {
                int itemID = (int)list[count].Value;
                int itemCout = (int)list[count + 1].Value;
                builder.Append(string.Format(" {0} {1}/{2} ",
                    context.Table.GetString("Objects", itemID.ToString(), "Name"),
                    GameMgr.Get<IItemManager>().GetGoodsCout(itemID),
                    itemCout
                    ));
            }
            return builder.ToString();
        }
    }
}
