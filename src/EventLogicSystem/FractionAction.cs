/*
 * Event functions here test party and faction state, or change the party. Every class derives from
 * BaseFunc and overrides four members: an item name, a parameter list from GetParams, Run and
 * GetDescription. Run reads the parameters by position in the order GetParams declares them, so
 * reordering a definition changes how existing parameter lists are read. The conditions query the
 * people, faction and city managers. GetPeople, RemoveCharaBuff and LostPeopleWithParmas change
 * people data and may open a DialogWindowUI. Most descriptions switch on Application.isPlaying,
 * giving localized text at runtime and plain text in the editor.
 */
using System.Collections.Generic;
using System.Linq;
using System.Text;
using App.Common;
using IxraTor.Core;
using IxraTor.Utilities;
using UnityEngine;

namespace EventLogicSystem
{
    public class FractionAction :BaseFunc
    {
        public override string GetItemName()
        {
            return "判断/可否执行派系行为";
        }

        protected override int GetParams(out List<ParamDefinition> list)
        {
            list = new List<ParamDefinition>()
            {
                new ParamDefinition("派系ID", typeof(string), "0")
            };
            return list.Count;
        }
        public override bool Run(EventContext context, List<ParamInfo> list)
        {
            
            // The parameter is passed on as a string, and the result is whatever the fraction
            // manager reports for the current city.
            return GameMgr.Get<IFractionManager>().CheckCurrentCityFractionOrder(list[0].Value.ToString());
        }

        public override string GetDescription(EventContext context, List<ParamInfo> list)
        {
            var str = new StringBuilder();
            str.Append("可否执行派系行为");
            return str.ToString();
        }
    }

    public class CurFractionFriendly : BaseFunc
    {
        public override string GetItemName()
        {
            return "判断/当前城市派系好感大于";
        }

        protected override int GetParams(out List<ParamDefinition> list)
        {
            list = new List<ParamDefinition>()
            {
                new ParamDefinition("好感度", typeof(int),40)
            };
            return list.Count;
        }
        public override bool Run(EventContext context, List<ParamInfo> list)
        {
            CityData cityData;
            GameMgr.Get<ICityManager>().TryGetCurrent(out cityData);
            // The comparison is strict. With the default threshold of 40, an attitude of 40 gives
            // false and 41 gives true.
            return GameMgr.Get<IFractionManager>().GetFractionAttitude(GameMgr.Get<IFractionManager>().GetCurrentCityController(cityData)) > (int)list[0].Value;
        }

        public override string GetDescription(EventContext context, List<ParamInfo> list)
        {
            var str = new StringBuilder();
            str.Append("当前城市派系好感大于");
            str.Append(list[0].Value.ToString());
            return str.ToString();
        }
    }

    public class PeopleCountThan : BaseFunc
    {
        public override string GetItemName()
        {
            return "判断/人员少于或多于";
        }

        protected override int GetParams(out List<ParamDefinition> list)
        {
            // The order matters to Run: index 0 is the direction flag and index 1 is the count.
            list = new List<ParamDefinition>()
            {
                new ParamDefinition("少于/多于", typeof(bool), true),
                new ParamDefinition("人员数量", typeof(int), 0)
            };
            return list.Count;
        }

        public override bool Run(EventContext context, List<ParamInfo> list)
        {
            var isthan = (bool)list[0].Value;
            var count = (int)list[1].Value;
            // A true flag means fewer than and a false flag means more than, and both tests are
            // strict. For example, with a count of 3 and 3 people in NowPeople, both modes return
            // false; with 2 people, only the true mode returns true.
            if (isthan == false)
            {
                return GameMgr.Get<IPeopleManager>().Getpeople().NowPeople.Count > count;
            }
            else
            {
                return GameMgr.Get<IPeopleManager>().Getpeople().NowPeople.Count < count;
            }
        }
        public override string GetDescription(EventContext context, List<ParamInfo> list)
        {
            var str = new StringBuilder();
            var count = (int)list[1].Value;
            var thanstring = (bool)list[0].Value;

            if (Application.isPlaying)
            {
                // The localization key follows the same flag meaning as Run: true selects the
                // less-than text.
                if (thanstring)
                {
                    return Singleton<Localization>.Instance.Format("EventFunc_PeopleCountLessThan", count.ToString());
                }
                else
                {
                    return Singleton<Localization>.Instance.Format("EventFunc_PeopleCountMoreThan", count.ToString());
                }
            }
            else
            {
                // The editor text reads the flag again from the list rather than using thanstring,
                // but gives the same result.
                string text = (bool)list[0].Value == true ? "少于" : "多于";
                str.Append("当车辆乘员人员" + text);
                str.Append(string.Format("{0}", count));
            }

            return str.ToString();
        }
    }

    public class TeamHasStatus : BaseFunc
    {
        public override string GetItemName()
        {
            return "判断/队伍有特性";
        }

        protected override int GetParams(out List<ParamDefinition> list)
        {
            list = new List<ParamDefinition>()
            {
                new ParamDefinition("特性id", typeof(int), 1)
            };
            return list.Count;
        }

        public override bool Run(EventContext context, List<ParamInfo> list)
        {
            // The trait code is matched against each person's SpecialEffect.status collection. The
            // first member who has it makes the result true, and an empty NowPeople list gives
            // false.
            var status = (int)list[0].Value;
            foreach (var people in GameMgr.Get<IPeopleManager>().Getpeople().NowPeople)
            {
                if (people.characterEffect.SpecialEffect.status.Contains(status))
                {
                    return true;
                }
            }

            return false;
        }

        public override string GetDescription(EventContext context, List<ParamInfo> list)
        {
            var str = new StringBuilder();
            if (Application.isPlaying)
            {
                var table = context.Table;
                var status = "";
                // Each handled trait code maps to a row key in the PeopleBuff table. Codes 9, 10
                // and any value outside the listed cases leave status as an empty string, which is
                // still passed to Format.
                switch ((int)list[0].Value)
                {
                    case 1:
                        status = table.GetString("PeopleBuff", "55", "Name");
                        break;
                    case 2:
                        status = table.GetString("PeopleBuff", "56", "Name");
                        break;
                    case 3:
                        status = table.GetString("PeopleBuff", "57", "Name");
                        break;
                    case 4:
                        status = table.GetString("PeopleBuff", "61", "Name");
                        break;
                    case 5:
                        status = table.GetString("PeopleBuff", "62", "Name");
                        break;
                    case 6:
                        status = table.GetString("PeopleBuff", "63", "Name");
                        break;
                    case 7:
                        status = table.GetString("PeopleBuff", "69", "Name");
                        break;
                    case 8:
                        status = table.GetString("PeopleBuff", "70", "Name");
                        break;
                    case 11:
                        status = table.GetString("PeopleBuff", "85", "Name");
                        break;
                    case 12:
                        status = table.GetString("PeopleBuff", "86", "Name");
                        break;
                    case 13:
                        status = table.GetString("PeopleBuff", "79", "Name");
                        break;
                    case 14:
                        status = table.GetString("PeopleBuff", "92", "Name");
                        break;
                    case 15:
                        status = table.GetString("PeopleBuff", "93", "Name");
                        break;
                    case 16:
                        status = table.GetString("PeopleBuff", "91", "Name");
                        break;
                }
                return Singleton<Localization>.Instance.Format("EventFunc_TeamHasStatus", status);
            }
            else
            {
                var tag = "";
                // The editor branch handles the same set of codes as the runtime switch, using
                // fixed text. Codes it does not handle produce an empty tag.
                switch ((int)list[0].Value)
                {
                    case 1:
                        tag = "臭气熏天";
                        break;
                    case 2:
                        tag = "惹是生非";
                        break;
                    case 3:
                        tag = "毛手毛脚";
                        break;
                    case 4:
                        tag = "小丑";
                        break;
                    case 5:
                        tag = "动物密友";
                        break;
                    case 6:
                        tag = "表演者";
                        break;
                    case 7:
                        tag = "聒噪";
                        break;
                    case 8:
                        tag = "冷场";
                        break;
                    case 11:
                        tag = "丧尸";
                        break;
                    case 12:
                        tag = "机器人";
                        break;
                    case 13:
                        tag = "未成年";
                        break;
                    case 14:
                        tag = "屈服";
                        break;
                    case 15:
                        tag = "复仇";
                        break;
                    case 16:
                        tag = "瞎眼";
                        break;
                }

                str.Append("队伍有特性  " + tag);

            }

            return str.ToString();
        }
    }

    public class RemoveCharaBuff :BaseFunc
    {
        public override string GetItemName()
        {
            return "常用功能/移除角色Buff";
        }

        protected override int GetParams(out List<ParamDefinition> list)
        {
            list = new List<ParamDefinition>()
            {
                new ParamDefinition("人物Id",typeof(int),0),
                new ParamDefinition("BuffId(表格内)",typeof(string),0)
            };
            return list.Count;
        }

        public override bool Run(EventContext context, List<ParamInfo> list)
        {
            // Only the first NowPeople entry whose ID matches and whose PeopleBuff has the key
            // loses the buff. The result is false when no person or no buff matches.
            foreach (var people in GameMgr.Get<IPeopleManager>().Getpeople().NowPeople)
            {
                // Both parameters are cast on each loop step. Parameter 1 must hold a string at
                // runtime for the ContainsKey lookup to work.
                if (people.PeopleID == (int)list[0].Value &&
                    people.PeopleBuff.ContainsKey((string)list[1].Value))
                {
                    people.PeopleBuff.Remove((string)list[1].Value);
                    return true;
                }
            }

            return false;
        }

        public override string GetDescription(EventContext context, List<ParamInfo> list)
        {
            var str = new StringBuilder();
            str.Append("尝试删除车上" + context.Table.GetString("People",list[0].Value.ToString(),"PeopleName") + " 的Id为" + (string)list[1].Value + "的buff");
            return str.ToString();
        }
    }

    public class CheckTeamFull : BaseFunc
    {
        public override string GetItemName()
        {
            return "判断/检查车辆未满员";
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
            // There is room when the count is below MaxPeople plus PeoplePlus from the Default
            // AutoData. For example, with 4 + 1 = 5, four people give true and five give false.
            // GetPeople repeats the same test before adding a person.
            if (MonoSingleton<Data>.Instance.Get<PeopleData>("Default").NowPeople.Count < MonoSingleton<Data>.Instance.Get<AutoData>("Default")._autoMain.MaxPeople + MonoSingleton<Data>.Instance.Get<AutoData>("Default")._autoMain.PeoplePlus)
            {
                return true;
            }

            return false;
        }

        public override string GetDescription(EventContext context, List<ParamInfo> list)
        {
            return "检查车辆未满员";
            
        }
    }

    public class GetPeople : BaseFunc
    {
        public override string GetItemName()
        {
            return "常用功能/添加或者删除人物";
        }
        /// <summary>
        /// The parameters form one triple of add flag, random flag and ID. Run and GetDescription
        /// step through the list three entries at a time, so a longer list whose length is a
        /// multiple of three carries out several operations in order.
        /// </summary>
        protected override int GetParams(out List<ParamDefinition> list)
        {
            list = new List<ParamDefinition>()
            {
                new ParamDefinition("添加/删除", typeof(bool), true),
                new ParamDefinition("随机/固定", typeof(bool), true),
                new ParamDefinition("人物ID", typeof(int), 0)
            };
            return list.Count;
        }

        public override bool Run(EventContext context, List<ParamInfo> list)
        {
            for (int i = 0, lmt = list.Count; i < lmt; i+=3)
            {
                var add = (bool)list[i].Value;
                var random = (bool)list[i + 1].Value;
                var peopleId = (int)list[i + 2].Value;
                // An ID of -1 is replaced by the team manager's current event person ID before
                // either branch uses it.
                if (peopleId == -1)
                {
                    peopleId = GameMgr.Get<ITeamManager>().GetCurrentEventPeopleID();
                }

                if (add)
                {
                    if (random)
                    {
                        // Run stops with false if AllPeople is empty or every entry has Rarity 0.
                        // This check also guarantees that the reroll loop below can end. Returning
                        // here skips the dialog and any later triples.
                        if (MonoSingleton<Data>.Instance.Get<PeopleData>("Default").AllPeople.Count<= 0 || !MonoSingleton<Data>.Instance.Get<PeopleData>("Default").AllPeople.Any(x => x.Rarity != 0))
                        {
                            return false;
                        }
                        // Random.Range with int arguments excludes the maximum, so the index is
                        // always valid. The loop rerolls until it lands on an entry with non-zero
                        // rarity.
                        var index = UnityEngine.Random.Range(0,MonoSingleton<Data>.Instance.Get<PeopleData>("Default").AllPeople.Count);
                        while (MonoSingleton<Data>.Instance.Get<PeopleData>("Default").AllPeople[index].Rarity == 0)
                        {
                            index =UnityEngine.Random.Range(0,MonoSingleton<Data>.Instance.Get<PeopleData>("Default").AllPeople.Count);
                        }

                        if (MonoSingleton<Data>.Instance.Get<PeopleData>("Default").NowPeople.Count < MonoSingleton<Data>.Instance.Get<AutoData>("Default")._autoMain.MaxPeople + MonoSingleton<Data>.Instance.Get<AutoData>("Default")._autoMain.PeoplePlus)
                        {
                            var p = MonoSingleton<Data>.Instance.Get<PeopleData>("Default").AllPeople[index];
                            // payData is created on demand so that needPay can be set to false on
                            // the chosen person.
                            if (p.payData == null)
                            {
                                p.payData = new PayData();
                            }
                            p.payData.needPay = false;
                            // The person is held in p, then added to NowPeople and removed from
                            // AllPeople by index. CheckPeopleInCar runs after both lists have been
                            // updated.
                            MonoSingleton<Data>.Instance.Get<PeopleData>("Default").NowPeople.Add(p);
                            MonoSingleton<Data>.Instance.Get<PeopleData>("Default").AllPeople.RemoveAt(index);
                            GameMgr.Get<IPeopleUpgradeManager>().CheckPeopleInCar();
                        }
                        else
                        {
                            // When there is no room, the chosen entry is handed to
                            // PutPeopleToClosetCity and is not removed from AllPeople here.
                            GameMgr.Get<ICityPeopleManager>().PutPeopleToClosetCity(MonoSingleton<Data>.Instance.Get<PeopleData>("Default").AllPeople[index]);
                        }
                        
                    }
                    else//固定加人
                    {
                        var index = -1;
                        // The search has no break, so if several entries share the ID, the last
                        // one is used.
                        for (int j = 0; j < MonoSingleton<Data>.Instance.Get<PeopleData>("Default").AllPeople.Count; j++)
                        {
                            if (MonoSingleton<Data>.Instance.Get<PeopleData>("Default").AllPeople[j].PeopleID ==
                                peopleId)
                            {
                                index = j;
                            }
                        }

                        // An ID that is not in AllPeople ends Run with false, which skips the
                        // dialog and any later triples.
                        if (index == -1)
                        {
                            return false;
                        }
                        
                        if (MonoSingleton<Data>.Instance.Get<PeopleData>("Default").NowPeople.Count < MonoSingleton<Data>.Instance.Get<AutoData>("Default")._autoMain.MaxPeople + MonoSingleton<Data>.Instance.Get<AutoData>("Default")._autoMain.PeoplePlus)
                        {
                            var p = MonoSingleton<Data>.Instance.Get<PeopleData>("Default").AllPeople[index];
                            if (p.payData == null)
                            {
                                p.payData = new PayData();
                            }
                            
                            p.payData.needPay = false;
                            MonoSingleton<Data>.Instance.Get<PeopleData>("Default").NowPeople.Add(p);
                            MonoSingleton<Data>.Instance.Get<PeopleData>("Default").AllPeople.RemoveAt(index);
                            GameMgr.Get<IPeopleUpgradeManager>().CheckPeopleInCar();
                        }
                        else
                        {
                            GameMgr.Get<ICityPeopleManager>().PutPeopleToClosetCity(MonoSingleton<Data>.Instance.Get<PeopleData>("Default").AllPeople[index]);
                        }
                    }
                    // This dialog opens after either add branch, including when the person went to
                    // a city instead of NowPeople.
                    MonoSingleton<UIManager>.Instance.Open("DialogWindowUI", UIOpenMode.OpenOnly,"",
                        new DialogWindowUI.DialogWindowUIArg("Common_Inform", "EventFunc_GetPeople",
                            null,
                            "Common_Confirm", () => { }));
                }
                else
                {
                    string name = "";
                    if (random)
                    {
                        // If NowPeople is empty, nobody is removed, but the loss dialog below
                        // still opens with an empty name.
                        if (MonoSingleton<Data>.Instance.Get<PeopleData>("Default").NowPeople.Count > 0)
                        {
                            var removeIndex = UnityEngine.Random.Range(0, MonoSingleton<Data>.Instance.Get<PeopleData>("Default").NowPeople.Count);
                            // A person marked IsYou is rerolled unless they are the only one left,
                            // in which case that person can be removed.
                            while (MonoSingleton<Data>.Instance.Get<PeopleData>("Default").NowPeople[removeIndex].IsYou && MonoSingleton<Data>.Instance.Get<PeopleData>("Default").NowPeople.Count > 1)
                            {
                                removeIndex = UnityEngine.Random.Range(0, MonoSingleton<Data>.Instance.Get<PeopleData>("Default").NowPeople.Count);
                            }

                            // Every other person gets GetExp with 2000 and a localized message.
                            // The comparison is by PeopleID, so anyone sharing the removed
                            // person's ID gets nothing.
                            foreach (var people in GameMgr.Get<IPeopleManager>().Getpeople().NowPeople)
                            {
                                if (people.PeopleID != MonoSingleton<Data>.Instance.Get<PeopleData>("Default").NowPeople[removeIndex].PeopleID)
                                {
                                    GameMgr.Get<IPeopleUpgradeManager>().GetExp(people,2000,true,Singleton<Localization>.Instance.Format("EventFunc_GetHurtPlus0",people.Name) + "\n");
                                }
                            }
                                
                            // The name is captured before Deletepeople is called with the index,
                            // so the dialog can show it.
                            name = MonoSingleton<Data>.Instance.Get<PeopleData>("Default").NowPeople[removeIndex].Name;
                            GameMgr.Get<IPeopleManager>().Deletepeople(removeIndex);
                        }
                    }
                    else
                    {
                        // Fixed removal calls Deletepeople for each NowPeople entry with the ID.
                        // Unlike the random branch, it gives no experience to the others.
                        for (int j = 0; j < MonoSingleton<Data>.Instance.Get<PeopleData>("Default").NowPeople.Count; j++)
                        {
                            if (MonoSingleton<Data>.Instance.Get<PeopleData>("Default").NowPeople[j].PeopleID == peopleId)
                            {
                                var index = j;
                                name = MonoSingleton<Data>.Instance.Get<PeopleData>("Default").NowPeople[index].Name;
                                GameMgr.Get<IPeopleManager>().Deletepeople(index);
                            }
                        }
                    }
                    MonoSingleton<UIManager>.Instance.Open("DialogWindowUI", UIOpenMode.OpenOnly,"",
                        new DialogWindowUI.DialogWindowUIArg("Common_Inform", Singleton<Localization>.Instance.Format("EventFunc_LosePeople",name),
                            null,
                            "Common_Confirm", () => { }));
                }
                
            }

            // Run returns true once all triples have run, including removals that found nobody.
            return true;
        }

        public override string GetDescription(EventContext context, List<ParamInfo> list)
        {
            var str = new StringBuilder();
            // The description only joins words for each triple and never puts the person ID into
            // the text.
            for (int i = 0, lmt = list.Count; i < lmt; i+=3)
            {
                var add = (bool)list[i].Value;
                var random = (bool)list[i + 1].Value;
                var peopleId = (int)list[i + 2].Value;
                if (peopleId == -1)
                {
                    GameMgr.Get<ITeamManager>().GetCurrentEventPeopleID();
                }
                if (random)
                {
                    str.Append("随机");
                }
                if (add)
                {
                    str.Append("添加");
                }
                else
                {
                    str.Append("失去");
                }
            }

            return str.ToString();
        }
    }

    public class LostPeopleWithParmas : BaseFunc
    {
        public override string GetItemName()
        {
            return "常用功能/删除带某项参数的人物";
        }
        protected override int GetParams(out List<ParamDefinition> list)
        {
            list = new List<ParamDefinition>()
            {
                new ParamDefinition("特质", typeof(int), 0)
            };
            return list.Count;
        }
        public override bool Run(EventContext context, List<ParamInfo> list)
        {
            // hasp collects the NowPeople indexes of people who are not IsYou and who have the
            // trait, so the IsYou person is never a candidate.
            var hasp = new List<int>();
            for (int i = 0; i < GameMgr.Get<IPeopleManager>().Getpeople().NowPeople.Count; i++)
            {
                if (!GameMgr.Get<IPeopleManager>().Getpeople().NowPeople[i].IsYou &&
                    GameMgr.Get<IPeopleManager>().Getpeople().NowPeople[i].characterEffect.SpecialEffect.status
                        .Contains((int)list[0].Value))
                {
                    hasp.Add(i);
                }
            }

            if (hasp.Count > 0)
            {
                // One candidate is picked uniformly. For example, hasp = [1, 4] gives Range(0, 2),
                // so roster index 1 or 4 is chosen.
                var i = UnityEngine.Random.Range(0, hasp.Count);
                foreach (var people in GameMgr.Get<IPeopleManager>().Getpeople().NowPeople)
                {
                    // The other people get the same 2000 experience reward as in GetPeople's
                    // random removal.
                    if (people.PeopleID != MonoSingleton<Data>.Instance.Get<PeopleData>("Default").NowPeople[hasp[i]].PeopleID)
                    {
                        GameMgr.Get<IPeopleUpgradeManager>().GetExp(people,2000,true,Singleton<Localization>.Instance.Format("EventFunc_GetHurtPlus0",people.Name) + "\n");
                    }
                }
                var name = MonoSingleton<Data>.Instance.Get<PeopleData>("Default").NowPeople[hasp[i]].Name;
                GameMgr.Get<IPeopleManager>().Deletepeople(hasp[i]);
                MonoSingleton<UIManager>.Instance.Open("DialogWindowUI", UIOpenMode.OpenOnly,"",
                    new DialogWindowUI.DialogWindowUIArg("Common_Inform", Singleton<Localization>.Instance.Format("EventFunc_LosePeople",name),
                        null,
                        "Common_Confirm", () => { }));
                return true;
            }
            else
            {
                // When no one is eligible, nothing changes, no dialog opens and the result is
                // false.
                return false;
            }
        }

        public override string GetDescription(EventContext context, List<ParamInfo> list)
        {
            var str = new StringBuilder();
            var tag = "";
            // This uses the same code-to-text table as the editor branch of TeamHasStatus, and
            // unlisted codes give an empty tag.
            switch ((int)list[0].Value)
            {
                case 1:
                    tag = "臭气熏天";
                    break;
                case 2:
                    tag = "惹是生非";
                    break;
                case 3:
                    tag = "毛手毛脚";
                    break;
                case 4:
                    tag = "小丑";
                    break;
                case 5:
                    tag = "动物密友";
                    break;
                case 6:
                    tag = "表演者";
                    break;
                case 7:
                    tag = "聒噪";
                    break;
                case 8:
                    tag = "冷场";
                    break;
                case 11:
                    tag = "丧尸";
                    break;
                case 12:
                    tag = "机器人";
                    break;
                case 13:
                    tag = "未成年";
                    break;
                case 14:
                    tag = "屈服";
                    break;
                case 15:
                    tag = "复仇";
                    break;
                case 16:
                    tag = "瞎眼";
                    break;
            }
            str.Append("随机删除车上带 " + tag + " 特性的角色");
            return str.ToString();
        }
    }
}
