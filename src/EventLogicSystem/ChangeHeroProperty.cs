/*
 * Defines an event function that changes a stat of one team member for each six-parameter group in
 * its list. GetParams declares the group, and Run and GetDescription both read it in strides of
 * six, in the same order: selection mode, random flag, seat or person ID, stat type, increase flag
 * and amount. Run picks a person from PeopleData.NowPeople by seat, by a random roll or by
 * matching PeopleID, then edits hunger, fatigue or injury state. Injury goes through a dialog
 * whose callback applies it. GetDescription renders the same groups as text without touching game
 * state.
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
    /// 常用功能/改变人物属性值
    /// </summary>
    public class ChangeHeroProperty : BaseFunc
    {
        public override string GetItemName()
        {
            return "常用功能/改变人物属性值";
        }
        /// <summary>
        /// The order here fixes the offsets i to i+5 that Run and GetDescription cast, so
        /// reordering entries or changing a type breaks those casts. Defaults are seat mode, random
        /// pick, seat 0, stat 0, increase and amount 10. The returned count is 6.
        /// </summary>
        protected override int GetParams(out List<ParamDefinition> list)
        {
            list = new List<ParamDefinition>();
            list.Add(new ParamDefinition("座位号索引/人物ID索引", typeof(bool), true));
            list.Add(new ParamDefinition("随机/固定", typeof(bool), true));
            list.Add(new ParamDefinition("座位号/人物ID", typeof(int), 0));
            list.Add(new ParamDefinition("改变属性", typeof(int), 0));
            list.Add(new ParamDefinition("增加/减少", typeof(bool), true));
            list.Add(new ParamDefinition("数值", typeof(int), 10));
            return list.Count;
        }

        public override bool Run(EventContext context, List<ParamInfo> list)
        {
            // Each pass handles one group, so the list length must be a multiple of six or list[i
            // + k] indexes past the end.
            for(int i = 0; i < list.Count; i += 6)
            {
                bool bySeatIndex = (bool)list[i].Value;
                bool isRand = (bool)list[i + 1].Value;
                int seatOrID = (int)list[i + 2].Value;
                // -1 is replaced by the current event person's ID before the mode is checked, so
                // in seat mode that ID is then used as a seat index.
                if(seatOrID == -1)
                {
                    seatOrID = GameMgr.Get<ITeamManager>().GetCurrentEventPeopleID();
                }
                int type = (int)list[i + 3].Value;
                bool up = (bool)list[i + 4].Value;
                int num = (int)list[i + 5].Value;
                // rand ends as the chosen person's index in NowPeople and is passed to
                // TryLikeEvent in the injury case.
                int rand = 0;
                Personal tmpPeople = new Personal();

                if (bySeatIndex)
                {
                    if (isRand)
                    {
                        // Random.Range with int arguments excludes the maximum, so with 4 people
                        // rand is 0 to 3.
                        rand = UnityEngine.Random.Range(0, MonoSingleton<Data>.Instance.Get<PeopleData>().NowPeople.Count);
                        tmpPeople = MonoSingleton<Data>.Instance.Get<PeopleData>().NowPeople[rand];
                    }
                    else
                    {
                        // An out-of-range seat logs and breaks, which ends the whole loop, so
                        // later groups are not applied either.
                        if (seatOrID >= MonoSingleton<Data>.Instance.Get<PeopleData>().NowPeople.Count)
                        {
                            Debug.Log($"第{seatOrID + 1}个人是多的");
                            break;
                        }
                        tmpPeople = MonoSingleton<Data>.Instance.Get<PeopleData>().NowPeople[seatOrID];
                        rand = seatOrID;
                    }
                }
                else
                {
                    if (isRand)
                    {
                        // The roll spans MaxPeople + PeoplePlus slots, not the current team size.
                        // For example, 6 + 2 with 5 people present gives rolls 0 to 7, and rolls 5
                        // to 7 log and stop the loop with no change.
                        rand = UnityEngine.Random.Range(0, MonoSingleton<Data>.Instance.Get<AutoData>()._autoMain.MaxPeople + MonoSingleton<Data>.Instance.Get<AutoData>()._autoMain.PeoplePlus);
                        if (rand >= MonoSingleton<Data>.Instance.Get<PeopleData>().NowPeople.Count)
                        {
                            Debug.Log($"第{rand + 1}个人是多的");
                            break;
                        }
                        tmpPeople = MonoSingleton<Data>.Instance.Get<PeopleData>().NowPeople[rand];
                    }
                    else
                    {
                        // Linear search by PeopleID. j grows only after a non-matching entry, so a
                        // match leaves j at that entry's index and no match leaves j equal to the
                        // count.
                        int j = 0;
                        foreach (Personal p in MonoSingleton<Data>.Instance.Get<PeopleData>().NowPeople)
                        {
                            if (p.PeopleID == seatOrID)
                            {
                                tmpPeople = p;
                                rand = j;
                                break;
                            }
                            j++;
                        }
                        // j equal to the count means no match. The person's name is looked up in
                        // the People table for the log, and the loop ends.
                        if (j >= MonoSingleton<Data>.Instance.Get<PeopleData>().NowPeople.Count)
                        {
                            Debug.Log("团队中没有" + context.Table.GetString("People", seatOrID.ToString(), "PeopleName"));
                            break;
                        }
                    }
                }
                switch (type)
                {
                    //饥饿
                    case 0:
                        if(up)
                        {
                            // With status 12 present, a hunger change goes to Fatigue at half
                            // strength instead. Integer division truncates, so an amount of 15
                            // becomes 7.
                            if (tmpPeople.characterEffect.SpecialEffect.status.Contains(12))
                            {
                                tmpPeople.Fatigue += num/2;
                            }
                            else
                            {
                                tmpPeople.Hungry += num;
                            }
                        }
                        else
                        {
                            if (tmpPeople.characterEffect.SpecialEffect.status.Contains(12))
                            {
                                tmpPeople.Fatigue -= num/2;
                            }
                            else
                            {
                                tmpPeople.Hungry -= num;
                            }
                        }
                        break;
                    //疲劳
                    case 1:
                        if (up)
                        {
                            tmpPeople.Fatigue += num;
                        }
                        else
                        {
                            tmpPeople.Fatigue -= num;
                        }
                        break;
                    //受伤
                    case 2:
                        if (up)
                        {
                            // Injury applies only to someone in state 0 with a positive amount.
                            // The decrease branch only resets state 1 to 0, so beyond being
                            // positive the size of num has no effect here.
                            if(tmpPeople.PeopleState == 0&&num > 0)
                            {
                                // Range(0, 100) yields 0 to 99, and the hit lands only when the
                                // roll exceeds Defence. With Defence 30, rolls 31 to 99 hit, 69
                                // chances in 100. Defence of 99 or more blocks every roll.
                                if (UnityEngine.Random.Range(0, 100) > tmpPeople.Defence)
                                {
                                    MonoSingleton<UIManager>.Instance.Open("DialogWindowUI", 0, "", new DialogWindowUI.DialogWindowUIArg(
                                        "Common_Inform",
                                        Singleton<Localization>.Instance.Format("EventFunc_GetHurt", new string[] { tmpPeople.Name }),
                                        null,
                                        "Confirm_WoZhiDaoLe",
                                        () =>
                                        {
                                            // These changes run from the dialog's callback rather
                                            // than at once, so they take effect when the dialog
                                            // invokes it, after Run has returned. The lambda
                                            // captures this iteration's tmpPeople and rand.
                                            tmpPeople.PeopleState = 1;
                                            tmpPeople.HurtTime = GameMgr.Get<GameTimer>().GetNow();
                                            GameMgr.Get<IPeopleUpgradeManager>().GetExp(tmpPeople, 300, true, Singleton<Localization>.Instance.Format("EventFunc_GetHurtPlus1", new string[] { tmpPeople.Name }) + "\n");
                                            GameMgr.Get<IPeopleManager>().TryLikeEvent(context.TemplateId, rand, false, 100);
                                        }
                                        ));
                                }
                                else
                                {
                                    // When the roll does not exceed Defence, the dialog reports
                                    // the blocked hit and its callback does nothing.
                                    MonoSingleton<UIManager>.Instance.Open("DialogWindowUI", 0, "", new DialogWindowUI.DialogWindowUIArg(
                                        "Common_Inform",
                                        Singleton<Localization>.Instance.Format("EventFunc_GetHurtDefend", new string[] { tmpPeople.Name }),
                                        null,
                                        "Confirm_WoZhiDaoLe",
                                        () => { }
                                        ));
                                }
                            }
                        }
                        else
                        {
                            // Healing only clears state 1, and only for a positive amount.
                            if(tmpPeople.PeopleState == 1&&num > 0)
                            {
                                tmpPeople.PeopleState = 0;
                            }
                        }
                        break;
                    //醉酒
                    case 3:
                        break;
                    case 4:
                        break;
                    case 5:
                        break;
                    case 6:
                        break;
                }
            }
            // Returns true however many groups were applied, including when a break ended the loop
            // early.
            return true;
        }

        /// <summary>
        /// Builds the summary from the same groups without choosing anyone, so random picks and the
        /// defence roll are not shown. Seat numbers are printed one-based, so seat 0 reads as the
        /// first.
        /// </summary>
        public override string GetDescription(EventContext context, List<ParamInfo> list)
        {
            StringBuilder str = new StringBuilder();
            for (int i = 0; i < list.Count; i += 6)
            {
                bool bySeatIndex = (bool)list[i].Value;
                bool isRand = (bool)list[i + 1].Value;
                int seatOrID = (int)list[i + 2].Value;
                int type = (int)list[i + 3].Value;
                bool up = (bool)list[i + 4].Value;
                int num = (int)list[i + 5].Value;
                if (bySeatIndex)
                {
                    if (isRand)
                    {
                        str.Append("车位上随机一个人 ");
                    }
                    else
                    {
                        str.Append($"车位上第{seatOrID + 1}个人 ");
                    }
                }
                else
                {
                    // The random wording reflects Run's roll over MaxPeople + PeoplePlus slots,
                    // which can land past the current team.
                    if (isRand)
                    {
                        str.Append("随机一个人(不一定在队伍里) ");
                    }
                    else
                    {
                        str.Append(context.Table.GetString("People", seatOrID.ToString(), "PeopleName") + " ");
                    }
                }
                switch (type)
                {
                    //饥饿
                    case 0:
                        if (up)
                        {
                            str.Append($"饥饿值增加{num} ");
                        }
                        else
                        {
                            str.Append($"饥饿值减少{num} ");
                        }
                        // continue skips the trailing append after the switch, so the three
                        // handled stat types end their text here.
                        continue;
                    //疲劳
                    case 1:
                        if (up)
                        {
                            str.Append($"疲劳值增加{num} ");
                        }
                        else
                        {
                            str.Append($"疲劳值减少{num} ");
                        }
                        continue;
                    //受伤
                    case 2:
                        if (up)
                        {
                            // The injury text depends only on whether the amount is positive,
                            // matching Run, where a non-positive amount changes nothing.
                            if(num>0)
                            {
                                str.Append("受到伤害 ");
                            }
                            else
                            {
                                str.Append("无效果 ");
                            }
                        }
                        else
                        {
                            if (num > 0)
                            {
                                str.Append("获得治疗 ");
                            }
                            else
                            {
                                str.Append("无效果 ");
                            }
                        }
                        continue;
                    //醉酒
                    case 3:
                        break;
                    case 4:
                        break;
                    case 5:
                        break;
                    case 6:
                        break;
                }
                str.Append($"改变？？？属性");
            }
            return str.ToString();
        }

    }
}
