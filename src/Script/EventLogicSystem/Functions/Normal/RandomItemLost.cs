/*
 * Event function that makes random owned goods disappear. Run snapshots every item with a positive
 * count, then for each round picks one at random and subtracts a random amount, clamped at zero.
 * Each round opens a dialog naming the loss. The round count comes from the multiplier parameter
 * and is one when no parameter is given.
 */
using System.Collections.Generic;
using UnityEngine;

namespace EventLogicSystem
{
    public class RandomItemLost : BaseFunc
    {
        /// <summary>
        /// 获得条目名
        /// </summary>
        /// <returns></returns>
        public override string GetItemName()
        {
            return "次要功能/随机物资丢失";
        }

        /// <summary>
        /// 获得参数定义
        /// </summary>
        /// <param name="list"></param>
        /// <returns></returns>
        protected override int GetParams(out List<ParamDefinition> list)
        {
            list = new List<ParamDefinition>();
            list.Add(new ParamDefinition("倍率", typeof(int), 1));
            return ERROR_NONE;
        }

        /// <summary>
        /// 功能具体处理部分
        /// </summary>
        /// <param name="list"></param>
        /// <returns>是否运行结果为真</returns>
        public override bool Run(EventContext context, List<ParamInfo> list)
        {
            List<Items> hasItems = new List<Items>();
            //找出拥有的物品
            foreach (var item in App.Common.Data.Instance.Get<ItemData>(DataName.Default).items)
            {
                if (item.GoodsCout > 0)
                    hasItems.Add(item);
            }

            // The snapshot is not rebuilt between rounds, so the same item can be picked again,
            // and the loop stops early only when nothing was owned at the start.
            for (int i = 0; i < (list.Count > 0 ? (int)list[0].Value : 1); i++)
            {
                if (hasItems.Count == 0)
                    break;
                int lostNum = 0;
                int lostIndex = UnityEngine.Random.Range(0, hasItems.Count);
                // Unity's int Range excludes its upper bound, so the loss stays below a tenth of
                // the stock: 55 units gives (int)5.5 = 5 and a loss of 1 to 4.
                lostNum = UnityEngine.Random.Range(1, (int)((float)hasItems[lostIndex].GoodsCout / 10f));
                GameMgr.Get<IItemManager>().GetGoods(hasItems[lostIndex].ID).GoodsCout -= lostNum;
                // Clamps the stock so the subtraction can never leave a negative count.
                GameMgr.Get<IItemManager>().GetGoods(hasItems[lostIndex].ID).GoodsCout = GameMgr.Get<IItemManager>().GetGoods(hasItems[lostIndex].ID).GoodsCout < 0 ? 0 :
                    GameMgr.Get<IItemManager>().GetGoods(hasItems[lostIndex].ID).GoodsCout;
                IxraTor.Core.UIManager.Instance.Open<DialogWindowUI>(args: new DialogWindowUI.DialogWindowUIArg("Common_Inform",
                    Localization.Instance.Format("SystemEvent_RandomMaterialLost", lostNum.ToString(), hasItems[lostIndex].Name)));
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
            builder.Append("随机物资丢失");
            return builder.ToString();
        }
    }
}
