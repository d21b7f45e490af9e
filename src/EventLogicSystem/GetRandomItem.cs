/*
 * Rolls random amounts of a set of goods for an area, adds them to the inventory and reports them
 * in dialogs. Run takes the goods IDs from the AreTypeGetGoodsType table and rolls each amount
 * from a min_max range in the area's AreaType row. It scales each amount by the multiplier, adds
 * the goods and joins the nonzero ones into a comma-separated message. With the special flag it
 * repeats this for a second goods list and shows a separate dialog. GetDescription only names the
 * area and multiplier.
 */
using IxraTor.Core;
using System;
using System.Collections.Generic;
using System.Data;
using System.Linq;
using System.Text;
using UnityEngine;
using UnityEngine.UI;
using App.Common;
using IxraTor.Core;
using IxraTor.Utilities;
using Node = IxraTor.Core.Node;
namespace EventLogicSystem
{
    /// <summary>
    /// 随机获得物品
    /// </summary>
    public class GetRandomItem : BaseFunc
    {
        public override string GetItemName()
        {
            return "次要功能/随机获得物品";
        }
        protected override int GetParams(out List<ParamDefinition> list)
        {
            list = new List<ParamDefinition>();
            list.Add(new ParamDefinition("区域", typeof(int), 0));
            list.Add(new ParamDefinition("倍数", typeof(int), 1));
            list.Add(new ParamDefinition("能否获得特殊物品?",typeof(bool),false));
            return 0;
        }

        public override bool Run(EventContext context, List<ParamInfo> list)
        {
            int age = (int)list[0].Value;
            int amplify = (int)list[1].Value;
            bool isSpeaical = (bool)list[2].Value;
            Dictionary<int, int> getGoodsDic = new Dictionary<int, int>();
            // Row "1" holds the regular goods IDs separated by '-'; each ID is also the AreaType
            // column read for its range.
            string[] GetGoodsType = MonoSingleton<Data>.Instance.TableAgent.GetString("AreTypeGetGoodsType", "1", "Value").Split('-');
            foreach (string value in GetGoodsType)
            {
                int rand = 0;
                // The cell has to read "min_max"; Range gets max+1 because its int upper bound is
                // exclusive. With "2_5" and multiplier 3 the result is 6, 9, 12 or 15.
                rand = UnityEngine.Random.Range(int.Parse(MonoSingleton<Data>.Instance.TableAgent.GetString("AreaType", age.ToString(), value).Split('_')[0]), int.Parse(MonoSingleton<Data>.Instance.TableAgent.GetString("AreaType", age.ToString(), value).Split('_')[1]) + 1) * amplify;
                // Add throws if the same ID appears twice in the list.
                getGoodsDic.Add(int.Parse(value), rand);
            }
            foreach (var v in getGoodsDic)
            {
                // Every rolled entry is added, including zero amounts.
                GameMgr.Get<IItemManager>().AddGoods(v.Key, v.Value);
            }
            string get = "";
            // count ends as the number of nonzero entries minus one, which is the number of
            // separators: three nonzero goods give two commas and none trailing.
            int count = getGoodsDic.Count;
            foreach (var v in getGoodsDic)
            {
                if (v.Value == 0)
                {
                    count--;
                }
            }
            count--;
            foreach (var v in getGoodsDic)
            {
                if (v.Value != 0)
                {
                    get += GameMgr.Get<IItemManager>().GetGoodsFromCsv(int.Parse(v.Key.ToString())).Name + " x " + v.Value;
                    if (count > 0)
                    {
                        get += Singleton<Localization>.Instance.GetText("Common_Comma");
                        count--;
                    }
                }
            }
           
          
            if (isSpeaical == true)
            {
                Dictionary<int, int> getGoodsDic1 = new Dictionary<int, int>();
                //特殊物资输这里
                GetGoodsType = MonoSingleton<Data>.Instance.TableAgent.GetString("AreTypeGetGoodsType", "0", "Value").Split('-');
                foreach (string value in GetGoodsType)
                {
                    int rand = 0;
                    rand = UnityEngine.Random.Range(int.Parse(MonoSingleton<Data>.Instance.TableAgent.GetString("AreaType", age.ToString(), value).Split('_')[0]), int.Parse(MonoSingleton<Data>.Instance.TableAgent.GetString("AreaType", age.ToString(), value).Split('_')[1]) + 1) * amplify;
                
                    getGoodsDic1.Add(int.Parse(value), rand);
                }
                // Starting at null lets the check below detect that every special amount was zero.
                string get1 = null;
                {
                    count = getGoodsDic1.Count;
                    foreach (var v in getGoodsDic1)
                    {
                        if (v.Value == 0)
                        {
                            count--;
                        }
                    }
                    count--;
                    foreach (var v in getGoodsDic1)
                    {
                        if (v.Value != 0)
                        {
                            get1 += GameMgr.Get<IItemManager>().GetGoodsFromCsv(int.Parse(v.Key.ToString())).Name + " x " + v.Value;
                            if (count > 0)
                            {
                                get1 += Singleton<Localization>.Instance.GetText("Common_Comma");
                                count--;
                            }
                        }
                    }

                }
                if (get1 == null)
                {
                    get1 = "你没有获取到物资";
                }
                foreach (var v in getGoodsDic1)
                {
                    // Coins in the special list are named in the message but never added to the
                    // inventory.
                    if (v.Key != (int)ItemType.金币)
                    {
                        GameMgr.Get<IItemManager>().AddGoods(v.Key, v.Value);
                    }
                }
                // The special dialog is opened before the regular one.
                MonoSingleton<UIManager>.Instance.Open("DialogWindowUI", (int)UIDepth.Bg, "", new DialogWindowUI.DialogWindowUIArg(
                      "Common_Inform",
                      Singleton<Localization>.Instance.Format("SearchCityManager_FoundSomething", new string[] { get1 }),
                      null,
                      "Common_Confirm",
                      () => { }
                      ));
            }
            // The regular dialog only opens when at least one regular amount was nonzero.
            if (get != "")
            {
                MonoSingleton<UIManager>.Instance.Open("DialogWindowUI", (int)UIDepth.Bg, "", new DialogWindowUI.DialogWindowUIArg(
                    "Common_Inform",
                    Singleton<Localization>.Instance.Format("SearchCityManager_FoundSomething", new string[] { get }),
                    null,
                    "Common_Confirm",
                     () => { }
                    ));
            }
            return true;
        }

        /// <summary>
        /// Describes only the area's name and multiplier; no rolls are made.
        /// </summary>
        public override string GetDescription(EventContext context, List<ParamInfo> list)
        {
            StringBuilder str = new StringBuilder();
            int age = (int)list[0].Value;
            int amplify = (int)list[1].Value;
            if ((bool)list[2].Value)
            {
                str.Append($"随机获得{context.Table.GetString("AreaType",age.ToString(),"Name")} * {amplify}倍的物资 (可以获得特殊物品) ");
            }
            else
            {
                str.Append($"随机获得{context.Table.GetString("AreaType", age.ToString(), "Name")} * {amplify}倍的物资 (不可以获得特殊物品)");
            }
            
            return str.ToString();
        }


    }
}
