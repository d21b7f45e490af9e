/*
 * Event action that sells a random selection of items of one type through the item manager. When
 * the sale goes through, it shows a dialog listing the sold items and the gold earned. The type
 * string and the rate integer go straight to SellRandomItems. GetDescription maps only three known
 * type strings to a label and leaves any other type with the bare prefix.
 */
using System.Collections.Generic;
using System.Text;
using IxraTor.Core;
using IxraTor.Utilities;
using UnityEngine;

namespace EventLogicSystem
{
    public class SellItemInCity : BaseFunc
    {
        public override string GetItemName()
        {
            return "次要功能/摆摊出售";
        }

        protected override int GetParams(out List<ParamDefinition> list)
        {
            list = new List<ParamDefinition>
            {
                new ParamDefinition("物品类型", typeof(string), "Food"),//0
                new ParamDefinition("倍率", typeof(int), -1),//1
            };
            return list.Count;
        }

        public override bool Run(EventContext context, List<ParamInfo> list)
        {
            string itemType = list[0].Value.ToString();
            int maxRate = (int)list[1].Value;
            // The result of SellRandomItems is also the result of Run. items and goldValue are
            // only used when it is true.
            bool result = GameMgr.Get<IItemManager>().SellRandomItems(itemType, maxRate, out var items, out var goldValue);
            if (result)
            {
                string itemString = "";
                for (int i = 0; i < items.Count; i++)
                {
                    // Each item is wrapped in spaces, so two items a and b give " a  b ", with a
                    // double space between them.
                    itemString += " " + items[i] + " ";
                }
                // The message comes from a localized format key, with the item list and the gold
                // value as its arguments. The confirm callback does nothing.
                MonoSingleton<UIManager>.Instance.Open("DialogWindowUI", 0, "",
                    new DialogWindowUI.DialogWindowUIArg("Common_Inform", Localization.Instance.Format("EventFunc_SellItem", itemString, goldValue.ToString()),
                        null, "Common_Confirm", () => { }, -1));
            }
            return result;
        }


        public override string GetDescription(EventContext context, List<ParamInfo> list)
        {
            string itemType = list[0].Value.ToString();
            var str = new StringBuilder();
            str.Append("摆摊出售");
            // An unrecognised type appends no label, so the description is just the prefix.
            switch (itemType)
            {
                case "Food":
                    str.Append("菜品");
                    break;
                case "Materials":
                    str.Append("废品");
                    break;
                case "PartsAnd":
                    str.Append("装备配件");
                    break;
                default:
                    break;
            }
            
            return str.ToString();
        }
    }
}
