/*
 * Applies one property change to a batch of randomly chosen team members at once and describes it
 * for the editor. Run reads four fixed parameters (count, property type, direction, amount) and
 * asks GetRandomHero for a flag array marking which NowPeople positions are chosen. It then loops
 * over that array and edits each flagged member in place. GetDescription formats the same four
 * values without touching state. Unlike the single-member variant, injuries here take effect
 * immediately and only a blocked hit opens a dialog.
 */
using IxraTor.Core;
using System;
using System.Collections.Generic;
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
    public class ChangeSomeHeroProperty : BaseFunc
    {
        public override string GetItemName()
        {
            return "常用功能/批量改变人物属性值";
        }
        /// <summary>
        /// The four parameters form one fixed set read by index 0 to 3 in Run and GetDescription;
        /// this override returns 0 rather than the list size.
        /// </summary>
        protected override int GetParams(out List<ParamDefinition> list)
        {
            list = new List<ParamDefinition>();
            list.Add(new ParamDefinition("数量", typeof(int), 4));
            list.Add(new ParamDefinition("改变属性", typeof(int), 0));
            list.Add(new ParamDefinition("增加/减少", typeof(bool), true));
            list.Add(new ParamDefinition("数值", typeof(int), 10));
            return 0;
        }

        public override bool Run(EventContext context, List<ParamInfo> list)
        {
            // count is the number of distinct members to change; any value at or above the team
            // size selects the whole team.
            int count = (int)list[0].Value;
            int type = (int)list[1].Value;
            bool up = (bool)list[2].Value;
            int num = (int)list[3].Value;
            int[] s = new int[4];
            // The returned array has eight slots; slot j set to 1 means NowPeople[j] is chosen,
            // and slots past the team size stay 0, so the loops below only index existing members.
            s = GetRandomHero(count);
            switch (type)
            {
                    //饥饿
                case 0:
                    if (up == true)
                    {
                        // Each branch repeats the same scan over all slots and edits only
                        // positions flagged 1.
                        for (int j = 0; j < s.Length; j++)
                        {
                            if (s[j] == 1)
                            {
                                // With status 12 in the member's special-effect list, hunger is
                                // untouched and Fatigue moves by num/2 instead, using integer
                                // division: num 9 changes it by 4.
                                if (MonoSingleton<Data>.Instance.Get<PeopleData>().NowPeople[j].characterEffect.SpecialEffect.status.Contains(12))
                                {
                                    MonoSingleton<Data>.Instance.Get<PeopleData>().NowPeople[j].Fatigue += num/2;
                                }
                                else
                                {
                                    MonoSingleton<Data>.Instance.Get<PeopleData>().NowPeople[j].Hungry += num;
                                }
                            }
                        }
                    }
                    else
                    {
                        for (int j = 0; j < s.Length; j++)
                        {
                            if (s[j] == 1)
                            {
                                if (MonoSingleton<Data>.Instance.Get<PeopleData>().NowPeople[j].characterEffect.SpecialEffect.status.Contains(12))
                                {
                                    MonoSingleton<Data>.Instance.Get<PeopleData>().NowPeople[j].Fatigue -= num/2;
                                }
                                else
                                {
                                    MonoSingleton<Data>.Instance.Get<PeopleData>().NowPeople[j].Hungry -= num;
                                }
                            }
                        }
                    }
                    break;
                    //疲劳
                case 1:
                    if (up == true)
                    {
                        for (int j = 0; j < s.Length; j++)
                        {
                            if (s[j] == 1)
                            {
                                MonoSingleton<Data>.Instance.Get<PeopleData>().NowPeople[j].Fatigue += num;
                            }
                        }
                    }
                    else
                    {
                        for (int j = 0; j < s.Length; j++)
                        {
                            if (s[j] == 1)
                            {
                                MonoSingleton<Data>.Instance.Get<PeopleData>().NowPeople[j].Fatigue -= num;
                            }
                        }
                    }
                    break;
                //受伤
                case 2:
                    // For injury, num only acts as a switch: zero or negative does nothing in
                    // either direction.
                    if (up == true)
                    {
                        if(num>0)
                        {
                            for (int j = 0; j < s.Length; j++)
                            {
                                // Each chosen member in state 0 rolls separately, so one batch can
                                // end with some members hurt and others blocking.
                                if(s[j] == 1&&MonoSingleton<Data>.Instance.Get<PeopleData>().NowPeople[j].PeopleState == 0)
                                {
                                    // The roll of 0 to 99 must exceed Defence; with Defence 50 the
                                    // hit lands on 51 to 99, about a 49 percent chance.
                                    if (UnityEngine.Random.Range(0, 100) > MonoSingleton<Data>.Instance.Get<PeopleData>().NowPeople[j].Defence)
                                    {
                                        // Applied at once: state 1, hurt time from GameTimer, 300
                                        // experience with the localized note, and TryLikeEvent
                                        // with the member's NowPeople index j.
                                        MonoSingleton<Data>.Instance.Get<PeopleData>().NowPeople[j].PeopleState = 1;
                                        MonoSingleton<Data>.Instance.Get<PeopleData>().NowPeople[j].HurtTime = GameMgr.Get<GameTimer>().GetNow();
                                        GameMgr.Get<IPeopleUpgradeManager>().GetExp(MonoSingleton<Data>.Instance.Get<PeopleData>().NowPeople[j], 300, true, Singleton<Localization>.Instance.Format("EventFunc_GetHurtPlus1", new string[] { MonoSingleton<Data>.Instance.Get<PeopleData>().NowPeople[j].Name }) + "\n");
                                        GameMgr.Get<IPeopleManager>().TryLikeEvent(context.TemplateId, j, false, 100);
                                    }
                                    else
                                    {
                                        // One dialog opens per member who blocks the hit;
                                        // successful hits open none here.
                                        MonoSingleton<UIManager>.Instance.Open("DialogWindowUI", 0, "", new DialogWindowUI.DialogWindowUIArg(
                                            "Common_Inform", 
                                            Singleton<Localization>.Instance.Format("EventFunc_GetHurtDefend", new string[] { MonoSingleton<Data>.Instance.Get<PeopleData>().NowPeople[j].Name }),
                                            null,
                                            "Confirm_WoZhiDaoLe",
                                            () => { }
                                            ));
                                    }
                                }
                            }
                        }
                    }
                    else
                    {
                        if (num > 0)
                        {
                            for (int j = 0; j < s.Length; j++)
                            {
                                if (s[j] == 1)
                                {
                                   // Healing sets state 0 for every chosen member whatever their
                                   // current state.
                                   MonoSingleton<Data>.Instance.Get<PeopleData>().NowPeople[j].PeopleState = 0;
                                }
                            }
                        }
                    }
                    break;
                //醉酒
                case 3:
                    // Drunkenness is handled only in this batch function; lowering adds -num, so a
                    // negative num raises it instead.
                    if (up == true)
                    {
                        for (int j = 0; j < s.Length; j++)
                        {
                            if (s[j] == 1)
                            {
                                MonoSingleton<Data>.Instance.Get<PeopleData>().NowPeople[j].PeopleDrunk += num;
                            }
                        }
                    }
                    else
                    {
                        for (int j = 0; j < s.Length; j++)
                        {
                            if (s[j] == 1)
                            {
                                MonoSingleton<Data>.Instance.Get<PeopleData>().NowPeople[j].PeopleDrunk += -num;
                            }
                        }
                    }
                    break;
                // Types 4 to 6 and unlisted values change nothing.
                case 4:
                    break;
                case 5:
                    break;
                case 6:
                    break;
            }
            return true;
        }
        /// <summary>
        /// Builds one line from the four parameters; the count is printed as given even when it
        /// exceeds the team size, where Run affects everyone.
        /// </summary>
        public override string GetDescription(EventContext context, List<ParamInfo> list)
        {
            StringBuilder str = new StringBuilder();
            int count = (int)list[0].Value;
            int type = (int)list[1].Value;
            bool up = (bool)list[2].Value;
            int num = (int)list[3].Value;
            //第一个数表示人数
            //第二个数表示属性
            //第三个数表示增加或者减少
            //第四个数表示数值
            switch (type)
            {
                    //饥饿
                case 0:
                    if (up)
                    {
                        str.Append($"{count}个人的饥饿值增加{num} ");
                    }
                    else
                    {
                        str.Append($"{count}个人的饥饿值减少{num} ");
                    }
                    break;
                    //疲劳
                case 1:
                    if (up)
                    {
                        str.Append($"{count}个人的疲劳值增加{num} ");
                    }
                    else
                    {
                        str.Append($"{count}个人的疲劳值减少{num} ");
                    }
                    break;
                    //受伤
                case 2:
                    if (up)
                    {
                        if (num > 0)
                        {
                            str.Append($"{count}个人受到伤害 ");
                        }
                        else
                        {
                            str.Append($"{count}个人无效果 ");
                        }
                    }
                    else
                    {
                        if (num > 0)
                        {
                            str.Append($"{count}个人获得治疗 ");
                        }
                        else
                        {
                            str.Append($"{count}个人无效果 ");
                        }
                    }
                    break;
                //醉酒
                case 3:
                    // For drunkenness with num of zero or less nothing is appended, so the result
                    // is an empty string.
                    if (up)
                    {
                        if (num > 0)
                        {
                            str.Append($"{count}个人醉酒{num} ");
                        }
                    }
                    else
                    {
                        if (num > 0)
                        {
                            str.Append($"{count}个人醒酒{num} ");
                        }
                    }
                    break;
                // Types 4 and above, and any value without a case, get the generic
                // unknown-property text.
                default:
                    str.Append($"{count}个人改变？？？属性");
                    break;
            }
            return str.ToString();
        }

        /// <summary>
        /// Returns a flag array of eight slots where 1 marks a chosen NowPeople index. When count
        /// reaches the team size every present member is flagged; otherwise count distinct indices
        /// are drawn. A count of zero or less leaves all slots 0.
        /// </summary>
        private int[] GetRandomHero(int count)
        {
            int[] s = new int[8];
            if (count >= MonoSingleton<Data>.Instance.Get<PeopleData>().NowPeople.Count)
            {
                for (int i = 0; i < MonoSingleton<Data>.Instance.Get<PeopleData>().NowPeople.Count; i++)
                {
                    s[i] = 1;
                }
            }
            else
            {
                // i only advances when a new index is flagged, and the inner while rerolls on
                // repeats; with five members and count 2, a roll of 3 flags slot 3, a second 3 is
                // discarded, and a roll of 0 flags slot 0 and ends the loop.
                for (int i = 0; i < count; )
                {
                    int j = i;
                    while (i == j)
                    {
                        // Draws from 0 to Count-1, so only existing member positions can be
                        // flagged.
                        int rand = UnityEngine.Random.Range(0, MonoSingleton<Data>.Instance.Get<PeopleData>().NowPeople.Count);
                        if (s[rand] != 1)
                        {
                            s[rand] = 1;
                            i++;
                        }

                    }

                }
            }
            return s;
        }

    }
}
