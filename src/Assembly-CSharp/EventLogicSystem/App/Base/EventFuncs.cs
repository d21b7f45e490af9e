/*
 * Defines a set of event-graph actions. Each one is a BaseFunc subclass that supplies an editor
 * menu path (GetItemName), typed parameter definitions with defaults (GetParams), a readable
 * summary (GetDescription) and the effect itself (Run). At run time the parameters arrive as a
 * List<ParamInfo> in the same order as the definitions, and the methods read them by index and
 * cast them to the defined type. Effects go through services fetched with GameMgr.Get<T>(): maps,
 * cities, people, items, cooking, synthesis and cart upgrades. Several actions then open a
 * DialogWindowUI confirmation, often with text built by their own GetDescription. Run returns true
 * when the action took effect or its condition held.
 */
using System;
using System.Collections.Generic;
using System.Text;
using App.Common;
using BehaviorDesigner.Runtime.Tasks;
using IxraTor.Core;
using IxraTor.Core.AudioSystem;
using IxraTor.Core.EventSystem;
using IxraTor.Core.Graph;
using IxraTor.Core.SaveSystem;
using IxraTor.Core.SerializeSystem;
using IxraTor.Utilities;
using UnityEngine;
using System.Linq;
using App.Interface;
using static EventLogicSystem.BaseFunc;
using VectorGraph;
using static DialogWindowUI;

namespace EventLogicSystem
{
    /// <summary>
    /// Renames a city on a given map, writing the new name both to the map trigger that stands for
    /// the city and to the city's data.
    /// </summary>
    public class ChangeCityName : BaseFunc
    {
        public override string GetItemName()
        {
            return "常用功能/城市/改变城市名称";
        }
        /// <summary>
        /// Uses the most specific wording it can. With GameMgr enabled and the map id known, it
        /// shows the map name, and also the city's current name if the city is found. Otherwise it
        /// falls back to raw ids, which is also the editor's view when GameMgr is not enabled.
        /// </summary>
        public override string GetDescription(EventContext context, List<ParamInfo> list)
        {
            if (GameMgr.Enable && GameMgr.Get<IMapSystem>().AllMapDatas().ContainsKey((int)list[0].Value))
            {
                if (GameMgr.Get<ICityManager>().FindCity((int)list[1].Value, (int)list[0].Value, out var target_city))
                {
                    return $"将 {GameMgr.Get<IMapSystem>().AllMapDatas()[(int)list[0].Value].mapName} 的 {target_city.CityName} 更名为 {(string)list[2].Value}";
                }
                else
                {
                    return string.Format("将 {0} ID为{1}的城市 更名为 {2}", GameMgr.Get<IMapSystem>().AllMapDatas()[(int)list[0].Value].mapName, (int)list[1].Value, (string)list[2].Value);
                }
            }
            else
            {
                return string.Format("将 ID为{0}的地图中 ID为{1}的城市 更名为 {2} ", (int)list[0].Value, (int)list[1].Value, (string)list[2].Value);
            }
        }
        /// <summary>
        /// Parameters are defined in the order Run reads them: map id at index 0, city id at 1, new
        /// name at 2.
        /// </summary>
        protected override int GetParams(out List<ParamDefinition> list)
        {
            list = new List<ParamDefinition>()
            {
                new ParamDefinition("地图Id", typeof(int), 0),
                new ParamDefinition("城市Id", typeof(int), 0),
                new ParamDefinition("城市新名称", typeof(string), "新名字"),
            };
            return 0;
        }

        /// <summary>
        /// Succeeds only when the map id exists, the city manager finds the city on that map, and
        /// the map's TriggerList holds a TriggerCity with the same CityId. If any step fails,
        /// nothing is renamed and false is returned. Unlike GetDescription, no GameMgr.Enable check
        /// is made here.
        /// </summary>
        public override bool Run(EventContext context, List<ParamInfo> list)
        {
            CityData target_city;

            //改当前地图中该城市名字
            if (GameMgr.Get<IMapSystem>().AllMapDatas().ContainsKey((int)list[0].Value) && GameMgr.Get<ICityManager>().FindCity((int)list[1].Value, (int)list[0].Value, out target_city))
            {
                // Only the first matching trigger is handled, because the method returns inside
                // the loop.
                foreach (var t in GameMgr.Get<IMapSystem>().AllMapDatas()[(int)list[0].Value].TriggerList)
                {
                    if (t.TriggerController is TriggerCity triggerCity && triggerCity.CityId == target_city.CityId)
                    {
                        // Trigger name and CityData.CityName are set together so the map label and
                        // the city record carry the same name.
                        t.Name = (string)list[2].Value;
                        target_city.CityName = (string)list[2].Value;

                        return true;
                    }
                }
            }
            return false;
        }
    }

    /// <summary>
    /// Uses the same map, city and trigger lookup as ChangeCityName, but only the city's
    /// description changes.
    /// </summary>
    public class ChangeCityDes : BaseFunc
    {
        public override string GetItemName()
        {
            return "常用功能/城市/改变城市描述";
        }
        public override string GetDescription(EventContext context, List<ParamInfo> list)
        {
            if (GameMgr.Enable && GameMgr.Get<IMapSystem>().AllMapDatas().ContainsKey((int)list[0].Value))
            {
                if (GameMgr.Get<ICityManager>().FindCity((int)list[1].Value, (int)list[0].Value, out var target_city))
                {
                    return $"将 {GameMgr.Get<IMapSystem>().AllMapDatas()[(int)list[0].Value].mapName} 的 {target_city.CityName} 描述变更为 {(string)list[2].Value}";
                }
                else
                {
                    return string.Format("将 {0} ID为{1}的城市 描述变更为 {2}", GameMgr.Get<IMapSystem>().AllMapDatas()[(int)list[0].Value].mapName, (int)list[1].Value, (string)list[2].Value);
                }
            }
            else
            {
                return string.Format("将 ID为{0}的地图中 ID为{1}的城市 描述变更为 {2} ", (int)list[0].Value, (int)list[1].Value, (string)list[2].Value);
            }
        }
        protected override int GetParams(out List<ParamDefinition> list)
        {
            list = new List<ParamDefinition>()
            {
                new ParamDefinition("地图Id", typeof(int), 0),
                new ParamDefinition("城市Id", typeof(int), 0),
                new ParamDefinition("城市新描述", typeof(string), "新描述"),
            };
            return 0;
        }

        public override bool Run(EventContext context, List<ParamInfo> list)
        {
            CityData target_city;
            //改当前地图中该城市描述
            if (GameMgr.Get<IMapSystem>().AllMapDatas().ContainsKey((int)list[0].Value) && GameMgr.Get<ICityManager>().FindCity((int)list[1].Value, (int)list[0].Value, out target_city))
            {
                // The trigger search here only confirms that the city has a TriggerCity on the
                // map; the trigger itself is left unchanged. A city with no matching trigger keeps
                // its old description and Run returns false.
                foreach (var t in GameMgr.Get<IMapSystem>().AllMapDatas()[(int)list[0].Value].TriggerList)
                {
                    if (t.TriggerController is TriggerCity triggerCity && triggerCity.CityId == target_city.CityId)
                    {
                        target_city.CityDescrition = (string)list[2].Value;
                        return true;
                    }
                }
            }
            return false;
        }
    }
    /// <summary>
    /// Acts as a condition rather than an effect: Run compares the parameter with the city
    /// manager's current city id and changes nothing.
    /// </summary>
    public class CityId : BaseFunc
    {
        public override string GetItemName()
        {
            return "常用功能/城市/设置城市Id";
        }
        public override string GetDescription(EventContext context, List<ParamInfo> list)
        {
            return "设置城市Id" + (int)list[0].Value;
        }
        protected override int GetParams(out List<ParamDefinition> list)
        {
            list = new List<ParamDefinition>()
            {
                new ParamDefinition("城市Id", typeof(int), 0),
            };
            return 0;
        }

        public override bool Run(EventContext context, List<ParamInfo> list)
        {
            // With a parameter of 3, Run returns true only while GetCityId() reports 3.
            if ((int)list[0].Value == GameMgr.Get<ICityManager>().GetCityId())
                return true;

            return false;
        }
    }
    /// <summary>
    /// Heals at most one person per run. The first entry in NowPeople with PeopleState 1 is set to
    /// 0 and announced in a dialog; Run returns false when nobody has state 1.
    /// </summary>
    public class HealPeople : BaseFunc
    {
        public override string GetItemName()
        {
            return "次要功能/治疗人员";
        }
        protected override int GetParams(out List<ParamDefinition> list)
        {
            list = new List<ParamDefinition>()
            {
            };
            return 0;
        }

        public override bool Run(EventContext context, List<ParamInfo> list)
        {
            foreach (Personal people in GameMgr.Get<IPeopleManager>().Getpeople().NowPeople)
            {
                if (people.PeopleState == 1)
                {
                    people.PeopleState = 0;
                    UIManager.Instance.Open("DialogWindowUI", 0, "",
                        new DialogWindowUIArg("Common_Inform", Localization.Instance.Format("EventFunc_HealPeople",people.Name), null, "Common_Confirm",
                            () =>
                            {
                            }));
                    // Returning here ends the loop, so any further people with state 1 stay as
                    // they are until the action runs again.
                    return true;
                }
            }

            return false;
        }

        public override string GetDescription(EventContext context, List<ParamInfo> list)
        {
            return "治疗人员";
        }
    }


    /// <summary>
    /// Hands the work to the synthesis controller and always reports success.
    /// </summary>
    public class GetRandomMenu : BaseFunc
    {
        public override string GetItemName()
        {
            return "次要功能/获得随即配方";
        }
        protected override int GetParams(out List<ParamDefinition> list)
        {
            list = new List<ParamDefinition>()
            {
            };
            return 0;
        }

        public override bool Run(EventContext context, List<ParamInfo> list)
        {

            GameMgr.Get<ISynthesisController>().GetRandomMenu();

            return true;
        }

        public override string GetDescription(EventContext context, List<ParamInfo> list)
        {
            return "获得随即配方";
        }
    }
    /// <summary>
    /// Delegates to the cook manager; Run always returns true.
    /// </summary>
    public class GetRandomRecipe : BaseFunc
    {
        public override string GetItemName()
        {
            return "次要功能/获得随机菜谱";
        }
        protected override int GetParams(out List<ParamDefinition> list)
        {
            list = new List<ParamDefinition>()
            {
            };
            return 0;
        }

        public override bool Run(EventContext context, List<ParamInfo> list)
        {

            GameMgr.Get<ICookManager>().GetRandomRecipe();

            return true;
        }

        public override string GetDescription(EventContext context, List<ParamInfo> list)
        {
            return "获得随机菜谱";
        }
    }
    /// <summary>
    /// Adds one randomly chosen item whose id lies in an inclusive range, then names it in a
    /// dialog.
    /// </summary>
    public class GetItemByIDRange : BaseFunc
    {
        public override string GetItemName()
        {
            return "次要功能/获得随机装备";
        }
        protected override int GetParams(out List<ParamDefinition> list)
        {
            list = new List<ParamDefinition>()
            {
                new ParamDefinition("起始ID", typeof(int), 9000),
                new ParamDefinition("结束ID", typeof(int), 9008),
            };
            return list.Count;
        }

        public override bool Run(EventContext context, List<ParamInfo> list)
        {
            int id = 0;
            // Parameters are read as (start, end) pairs, so the list is expected to hold an even
            // number of entries. Each pair adds one item.
            for (int i = 0; i < list.Count; i += 2)
            {
                // Unity's integer Random.Range excludes its upper bound, hence the +1. With the
                // defaults 9000 and 9008, any of the nine ids from 9000 to 9008 can come out.
                id = UnityEngine.Random.Range((int)list[i].Value, (int)list[i + 1].Value+1);
                GameMgr.Get<IItemManager>().AddGoods(id,1);
            }
            // The dialog names only the id picked by the last pair, always with a count of 1, and
            // looks it up in the Equip table. With an empty list, id would still be 0 here.
            StringBuilder sb = new StringBuilder();
            sb.Append(string.Format(" {0} × {1}", context.Table.GetString("Equip", id.ToString(), "Name"), 1));
            UIManager.Instance.Open("DialogWindowUI", 0, "",
            new DialogWindowUIArg("Common_Inform", Localization.Instance.Format("GetItem", sb.ToString()), null, "Common_Confirm",
                () =>
                {
                }));
            return true;
        }

        public override string GetDescription(EventContext context, List<ParamInfo> list)
        {
            StringBuilder sb = new StringBuilder();
            sb.Append("获得随机装备");
            return sb.ToString();
        }
    }

    /// <summary>
    /// Adds or removes items by (id, count) pairs and shows the result in a dialog. The dialog text
    /// comes from GetDescription, which also plays the matching gain or loss sound.
    /// </summary>
    public class GetItem : BaseFunc
    {
        public override string GetItemName()
        {
            return "常用功能/获得物品";
        }
        protected override int GetParams(out List<ParamDefinition> list)
        {
            list = new List<ParamDefinition>()
            {
                new ParamDefinition("物品", typeof(int), 1000),
                new ParamDefinition("数量", typeof(int), 1),
            };
            return list.Count;
        }

        public override bool Run(EventContext context, List<ParamInfo> list)
        {
            // A negative count is passed straight to AddGoods; its sign decides whether
            // GetDescription words the entry as a gain or a loss.
            for (int i = 0; i < list.Count; i += 2)
            {
                int id = (int)list[i].Value;
                int value = (int)list[i + 1].Value;
                GameMgr.Get<IItemManager>().AddGoods(id, value);
            }
            // GetDescription runs after the goods are added, so its sound plays as the dialog
            // opens.
            UIManager.Instance.Open("DialogWindowUI", 0, "",
            new DialogWindowUIArg("Common_Inform", GetDescription(context,list), null, "Common_Confirm",
                () =>
                {
                }));
            return true;
        }

        public override string GetDescription(EventContext context, List<ParamInfo> list)
        {
            // In play mode only the first pair is described, using the localized GetItem or
            // LoseItem format, and a count of 0 gives an empty string and no sound. For (1000,
            // -3), it plays EffectLose and formats the item name with × 3.
            if (Application.isPlaying)
            {
                int id = (int)list[0].Value;
                int value = (int)list[1].Value;
                if (value > 0)
                {
                    AudioControl.Instance.PlaySound("Event/EffectEarn");
                    return Localization.Instance.Format("GetItem", string.Format(" {0} × {1} ", context.Table.GetString("Objects", (((int)list[0].Value).ToString()), "Name"), value));
                }
                else if (value < 0)
                {
                    AudioControl.Instance.PlaySound("Event/EffectLose");
                    return Localization.Instance.Format("LoseItem", string.Format(" {0} × {1} ", context.Table.GetString("Objects", (((int)list[0].Value).ToString()), "Name"), -value));
                }
                return "";
            }
            // Outside play mode, all pairs are listed: gains first, then losses. The isGet and
            // isLose flags make sure each group's prefix is written once.
            StringBuilder sb = new StringBuilder();
            bool isGet = false, isLose = false;
            for (int i = 0; i < list.Count; i += 2)
            {
                int id = (int)list[i].Value;
                int value = (int)list[i + 1].Value;
                if (value > 0)
                {
                    if (!isGet)
                    {
                        isGet = true;
                        sb.Append("获得");
                    }
                    sb.Append($@" {context.Table.GetString("Objects", id.ToString(), "Name") + 
                        "×" + value} ");
                    // The sound is played once for each listed entry, in this path as well.
                    AudioControl.Instance.PlaySound("Event/EffectEarn");
                }
            }
            for (int i = 0; i < list.Count; i += 2)
            {
                int id = (int)list[i].Value;
                int value = (int)list[i + 1].Value;
                if (value < 0)
                {
                    if (!isLose)
                    {
                        isLose = true;
                        sb.Append("失去");
                    }
                    sb.Append($@" {context.Table.GetString("Objects", id.ToString(), "Name") +
                        "×" + (-value)} ");
                    AudioControl.Instance.PlaySound("Event/EffectLose");
                }
            }
            return sb.ToString();
        }
    }

    /// <summary>
    /// Works like GetItem, but every count is multiplied by the number of people currently in
    /// NowPeople.
    /// </summary>
    public class GetItemByNowPeople : BaseFunc
    {
        public override string GetItemName()
        {
            return "常用功能/获得物品（按人头）";
        }
        protected override int GetParams(out List<ParamDefinition> list)
        {
            list = new List<ParamDefinition>()
            {
                new ParamDefinition("物品", typeof(int), 1000),
                new ParamDefinition("数量", typeof(int), 1),
            };
            return list.Count;
        }

        public override bool Run(EventContext context, List<ParamInfo> list)
        {
            for (int i = 0; i < list.Count; i += 2)
            {
                int id = (int)list[i].Value;
                int value = (int)list[i + 1].Value;
                // With a count of 2 and four people, AddGoods receives 8; with nobody present it
                // receives 0.
                GameMgr.Get<IItemManager>().AddGoods(id, value * GameMgr.Get<IPeopleManager>().Getpeople().NowPeople.Count);
            }
            UIManager.Instance.Open("DialogWindowUI", 0, "",
            new DialogWindowUIArg("Common_Inform", GetDescription(context, list), null, "Common_Confirm",
                () =>
                {
                }));
            return true;
        }

        public override string GetDescription(EventContext context, List<ParamInfo> list)
        {
            // Play-mode text shows the total and its factors, for example 8 (2 × 4). Names come
            // from Data.Instance.TableAgent here, while the path below uses context.Table.
            if (Application.isPlaying)
            {
                int id = (int)list[0].Value;
                int value = (int)list[1].Value;
                if (value > 0)
                {
                    AudioControl.Instance.PlaySound("Event/EffectEarn");
                    return Localization.Instance.Format("GetItem", string.Format(" {0} × {1} ({2} × {3})", Data.Instance.TableAgent.GetString("Objects", ((int)list[0].Value).ToString(), "Name"), 
                        value * GameMgr.Get<IPeopleManager>().Getpeople().NowPeople.Count, value, GameMgr.Get<IPeopleManager>().Getpeople().NowPeople.Count));
                }
                else if (value < 0)
                {
                    AudioControl.Instance.PlaySound("Event/EffectLose");
                    return Localization.Instance.Format("LoseItem", string.Format("{0} × {1} ({2} × {3})", Data.Instance.TableAgent.GetString("Objects", ((int)list[0].Value).ToString(), "Name"),
                            -value * GameMgr.Get<IPeopleManager>().Getpeople().NowPeople.Count, -value, GameMgr.Get<IPeopleManager>().Getpeople().NowPeople.Count));
                }
                return "";

            }
            // Mirrors GetItem's grouping of gains, then losses, with each count already multiplied
            // by the head count.
            StringBuilder sb = new StringBuilder();
            bool isGet = false, isLose = false;
            for (int i = 0; i < list.Count; i += 2)
            {
                int id = (int)list[i].Value;
                int value = (int)list[i + 1].Value;
                if (value > 0)
                {
                    if (!isGet)
                    {
                        isGet = true;
                        sb.Append("获得");
                    }
                    sb.Append($@" {context.Table.GetString("Objects", id.ToString(), "Name") +
                        "×" + value* GameMgr.Get<IPeopleManager>().Getpeople().NowPeople.Count} ");
                    AudioControl.Instance.PlaySound("Event/EffectEarn");
                }
            }
            for (int i = 0; i < list.Count; i += 2)
            {
                int id = (int)list[i].Value;
                int value = (int)list[i + 1].Value;
                if (value < 0)
                {
                    if (!isLose)
                    {
                        isLose = true;
                        sb.Append("失去");
                    }
                    sb.Append($@" {context.Table.GetString("Objects", id.ToString(), "Name") +
                        "×" + (-value) * GameMgr.Get<IPeopleManager>().Getpeople().NowPeople.Count} ");
                    AudioControl.Instance.PlaySound("Event/EffectLose");
                }
            }
            return sb.ToString();
        }
    }

    /// <summary>
    /// Pays a per-person amount of item 1006 to everyone who is not drunk and raises their mood. It
    /// reports how many were skipped and then makes a TryLikeCurCity roll.
    /// </summary>
    public class GetItemBypeople : BaseFunc
    {
        public override string GetItemName()
        {
            return "常用功能/按人数发工资";
        }
        protected override int GetParams(out List<ParamDefinition> list)
        {
            list = new List<ParamDefinition>()
            {
                new ParamDefinition("数量", typeof(int), 1),
            };
            return list.Count;
        }

        public override bool Run(EventContext context, List<ParamInfo> list)
        {
            // count starts at the head count and drops by one for each person with PeopleDrunk
            // above 0; those people also get no mood change.
            int count = GameMgr.Get<IPeopleManager>().Getpeople().NowPeople.Count;
            for (int i = 0; i < GameMgr.Get<IPeopleManager>().Getpeople().NowPeople.Count; i++)
            {
                if (GameMgr.Get<IPeopleManager>().Getpeople().NowPeople[i].PeopleDrunk>0)
                {
                    count--;
                    continue;
                }
                // Mood rises by the amount divided by 6 in integer arithmetic, so 12 gives 2 and
                // anything below 6 gives 0.
                GameMgr.Get<IPeopleManager>().Getpeople().NowPeople[i].Mood += (int)list[0].Value/6;
            }
            string noworkText = "";
            // The extra text with the number of skipped people is added only when at least one
            // person was drunk.
            if (count < GameMgr.Get<IPeopleManager>().Getpeople().NowPeople.Count)
            {
                noworkText = Localization.Instance.Format("EventFunc_GetWorkMoneyBut", (GameMgr.Get<IPeopleManager>().Getpeople().NowPeople.Count - count).ToString());
            }
            // Worked example: amount 12, five people, two of them drunk. The three sober people
            // get +2 mood, AddGoods(1006, 36) is called, and the message mentions 2 skipped
            // people.
            GameMgr.Get<IItemManager>().AddGoods(1006, (int)list[0].Value* count);
            UIManager.Instance.Open("DialogWindowUI", 0, "",
            new DialogWindowUIArg("Common_Inform", Localization.Instance.Format("EventFunc_GetWorkMoney", list[0].Value.ToString()) + noworkText, null, "Common_Confirm",
                () =>
                {
                }));
            // This roll runs on every payout, however many were paid, with chance 20, isLike false
            // and a localized reason.
            GameMgr.Get<IPeopleManager>().TryLikeCurCity(20, false, Localization.Instance.GetText("EventFunc_WorkTooMuch"));
            return true;
        }

        public override string GetDescription(EventContext context, List<ParamInfo> list)
        {
            StringBuilder sb = new StringBuilder();
            sb.Append("按人数获得" + (int)list[0].Value);
            return sb.ToString();
        }
    }

    /// <summary>
    /// Adds (id, count) pairs like GetItem, but names them from the Parts, Equip or GameMaterials
    /// table depending on the item's kind.
    /// </summary>
    public class GetItemByID : BaseFunc
    {
        public override string GetItemName()
        {
            return "次要功能/按id获得物品";
        }
        protected override int GetParams(out List<ParamDefinition> list)
        {
            list = new List<ParamDefinition>()
            {
                new ParamDefinition("ID", typeof(int), 0),
                new ParamDefinition("数量", typeof(int), 1),
            };
            return list.Count;
        }

        public override bool Run(EventContext context, List<ParamInfo> list)
        {

            for (int i = 0; i < list.Count; i += 2)
            {
                int id = (int)list[i].Value;
                int value = (int)list[i + 1].Value;
                GameMgr.Get<IItemManager>().AddGoods(id, value);
            }
            UIManager.Instance.Open("DialogWindowUI", 0, "",
            new DialogWindowUIArg("Common_Inform", GetDescription(context, list), null, "Common_Confirm",
                () =>
                {
                }));
            return true;
        }

        public override string GetDescription(EventContext context, List<ParamInfo> list)
        {
            StringBuilder sb = new StringBuilder();
            for (int i = 0; i < list.Count; i += 2)
            {
                // The table is Parts when GoodsIsParts is true, otherwise Equip. A source item
                // then replaces that name with its GameMaterials name plus the count, so only
                // sources show a count.
                string baseName = Data.Instance.TableAgent.GetString(GameMgr.Get<IItemManager>().GoodsIsParts((int)list[i].Value) ? "Parts" : "Equip", list[i].Value.ToString(), "Name");
                if (GameMgr.Get<IItemManager>().GoodsIsSource((int)list[i].Value))
                {
                    baseName = string.Format("{0} x {1}", Data.Instance.TableAgent.GetString("GameMaterials", list[i].Value.ToString(), "Name"), list[i+1].Value);
                }
                // Play mode uses the localized GetItem format, while the other path writes a plain
                // prefix. Entries are appended with no separator between pairs.
                if (Application.isPlaying)
                    sb.Append(Localization.Instance.Format("GetItem", baseName));
                else
                    sb.Append("获得" + baseName);
            }
            return sb.ToString();
        }
    }
    /// <summary>
    /// Marks a cart id as unlocked and then switches to it.
    /// </summary>
    public class UnlockCart : BaseFunc
    {
        public override string GetItemName()
        {
            return "次要功能/解锁拖车";
        }
        protected override int GetParams(out List<ParamDefinition> list)
        {
            list = new List<ParamDefinition>()
            {
                new ParamDefinition("ID", typeof(int), 1),
            };
            return list.Count;
        }

        public override bool Run(EventContext context, List<ParamInfo> list)
        {
            // The id is added to UnlockedCart before SwitchCart is called, so the cart is already
            // in the unlocked collection when the switch runs.
            GameMgr.Get<ISystemLevelUp>().GetLevelUpData().UnlockedCart.Add((int)list[0].Value);
            GameMgr.Get<ISystemLevelUp>().SwitchCart((int)list[0].Value);
            return true;
        }

        public override string GetDescription(EventContext context, List<ParamInfo> list)
        {
            StringBuilder sb = new StringBuilder();
            sb.Append("解锁拖车");
            return sb.ToString();
        }
    }

    /// <summary>
    /// Works like UnlockCart, but its bool parameter is forwarded to SwitchCart, and the
    /// description wording follows that flag.
    /// </summary>
    public class UnlockCartWithoutConsume : BaseFunc
    {
        public override string GetItemName()
        {
            return "次要功能/不消耗零件解锁拖车";
        }
        protected override int GetParams(out List<ParamDefinition> list)
        {
            list = new List<ParamDefinition>()
            {
                new ParamDefinition("ID", typeof(int), 1),
                new ParamDefinition("是否消耗零件", typeof(bool), false)
            };
            return list.Count;
        }

        public override bool Run(EventContext context, List<ParamInfo> list)
        {
            GameMgr.Get<ISystemLevelUp>().GetLevelUpData().UnlockedCart.Add((int)list[0].Value);
            GameMgr.Get<ISystemLevelUp>().SwitchCart((int)list[0].Value, (bool)list[1].Value);
            return true;
        }

        public override string GetDescription(EventContext context, List<ParamInfo> list)
        {
            StringBuilder sb = new StringBuilder();
            sb.Append("解锁拖车");
            // true is worded as consuming parts, false as not consuming them.
            if ((bool)list[1].Value)
            {
                sb.Append("，消耗零件");
            }
            else
            {
                sb.Append("，不消耗零件");
            }
            return sb.ToString();
        }
    }

    /// <summary>
    /// Asks the people manager for a chance-based change of attitude toward the current city; Run
    /// always returns true.
    /// </summary>
    public class TryLikeCity : BaseFunc
    {
        public override string GetItemName()
        {
            return "常用功能/尝试爱上当前城市";
        }
        protected override int GetParams(out List<ParamDefinition> list)
        {
            list = new List<ParamDefinition>()
            {
                new ParamDefinition("概率", typeof(int), 100),
                new ParamDefinition("喜欢", typeof(bool), false),
                new ParamDefinition("原因", typeof(string),"倒霉的经历"),
            };
            return list.Count;
        }

        public override bool Run(EventContext context, List<ParamInfo> list)
        {
            int chance = (int)list[0].Value;
            bool isLike = (bool)list[1].Value;
            // reason is used as a key for Localization.GetText, so it is expected to name an entry
            // in the localization data.
            string reason= list[2].Value.ToString();
            GameMgr.Get<IPeopleManager>().TryLikeCurCity(chance, isLike, Localization.Instance.GetText(reason));
            return true;
        }

        public override string GetDescription(EventContext context, List<ParamInfo> list)
        {
            StringBuilder sb = new StringBuilder();
            sb.Append(((bool)list[1].Value ? "爱上" : "讨厌") + "当前城市 概率" + (int)list[0].Value);
            return sb.ToString();
        }
    }
    /// <summary>
    /// Rolls attitude toward the current event instead of a city. The event's TemplateId is taken
    /// from the event manager's current context, not from the context passed to Run.
    /// </summary>
    public class TryLikeEvent : BaseFunc
    {
        public override string GetItemName()
        {
            return "常用功能/尝试爱上当前城市";
        }
        protected override int GetParams(out List<ParamDefinition> list)
        {
            list = new List<ParamDefinition>()
            {
                new ParamDefinition("概率", typeof(int), 100),
                new ParamDefinition("喜欢", typeof(bool), false),
            };
            return list.Count;
        }

        public override bool Run(EventContext context, List<ParamInfo> list)
        {
            // Reads (chance, like) pairs. The arguments go to TryLikeEvent in the order template
            // id, like flag, chance.
            for (int i = 0; i < list.Count; i += 2)
            {
                int chance = (int)list[i].Value;
                bool isLike = (bool)list[i + 1].Value;
                GameMgr.Get<IPeopleManager>().TryLikeEvent(GameMgr.Get<IEventManager>().GetEventContext().TemplateId, isLike, chance);
            }
            return true;
        }

        /// <summary>
        /// Describes only the first pair.
        /// </summary>
        public override string GetDescription(EventContext context, List<ParamInfo> list)
        {
            StringBuilder sb = new StringBuilder();
            sb.Append(((bool)list[1].Value ? "爱上" : "讨厌") + "当前事件 概率" + (int)list[0].Value);
            return sb.ToString();
        }
    }
    /// <summary>
    /// Makes one randomly chosen person speak, either in camp or on the road, depending on the
    /// flag.
    /// </summary>
    public class RamPeopleTalk : BaseFunc
    {
        public override string GetItemName()
        {
            return "常用功能/随机角色说话";
        }
        protected override int GetParams(out List<ParamDefinition> list)
        {
            list = new List<ParamDefinition>()
            {
                new ParamDefinition("营地", typeof(bool), false),
            };
            return list.Count;
        }

        public override bool Run(EventContext context, List<ParamInfo> list)
        {
            for (int i = 0; i < list.Count; i += 2)
            {
                bool inCamp = (bool)list[i].Value;

                // With one person or none, Run returns false and nobody speaks.
                if (GameMgr.Get<IPeopleManager>().Getpeople().NowPeople.Count <= 1)
                    return false;
                // Range with an int upper bound excludes that bound, so the index runs from 0 to
                // Count - 1, a valid position in NowPeople.
                int count = UnityEngine.Random.Range(0, GameMgr.Get<IPeopleManager>().Getpeople().NowPeople.Count);
                GameMgr.Get<IPeopleManager>().PeopleTalk(count, inCamp);
            }
            return true;
        }

        public override string GetDescription(EventContext context, List<ParamInfo> list)
        {
            StringBuilder sb = new StringBuilder();

            sb.Append(((bool)list[0].Value ? "在营地" : "在路上") + "随机角色说话");
            return sb.ToString();
        }
    }

    /// <summary>
    /// Enables or disables a map region by name; Run returns whatever EnableRegion reports.
    /// </summary>
    public class EnableRegion : BaseFunc
    {
        public override string GetItemName()
        {
            return "次要功能/启用或禁用区域";
        }
        protected override int GetParams(out List<ParamDefinition> list)
        {
            list = new List<ParamDefinition>()
            {
                new ParamDefinition("区域名称", typeof(string), ""),
                new ParamDefinition("是否启用", typeof(bool), true),
            };
            return list.Count;
        }

        public override bool Run(EventContext context, List<ParamInfo> list)
        {
            return GameMgr.Get<IMapSystem>().EnableRegion((string)list[0].Value, (bool)list[1].Value);
        }

        public override string GetDescription(EventContext context, List<ParamInfo> list)
        {
            StringBuilder sb = new StringBuilder();
            sb.Append(((bool)list[1].Value ? "启用" : "禁用") + "区域" + (string)list[0].Value);
            return sb.ToString();
        }
    }

    /// <summary>
    /// Takes no parameters; Run returns the result of the people manager's TryMakeLove.
    /// </summary>
    public class MakeLove : BaseFunc
    {
        public override string GetItemName()
        {
            return "次要功能/鱼水之欢";
        }
        protected override int GetParams(out List<ParamDefinition> list)
        {
            list = new List<ParamDefinition>()
            {
            };
            return list.Count;
        }

        public override bool Run(EventContext context, List<ParamInfo> list)
        {
            return GameMgr.Get<IPeopleManager>().TryMakeLove();
        }

        public override string GetDescription(EventContext context, List<ParamInfo> list)
        {
            StringBuilder sb = new StringBuilder();
            sb.Append("鱼水之欢");

            return sb.ToString();
        }
    }
}
