/*
 * Gives one team member a trait (buff) for each five-value parameter group and shows a dialog when
 * it is added. Run picks the member as the player character, a random seat or a fixed seat, checks
 * the buff ID against the PeopleBuff table keys, and calls AddBuff on the people manager.
 * GetDescription walks the same groups to build editor text. Person-ID selection is not handled in
 * either method, and both stop at that point.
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
    /// 常用功能/获取人物特性
    /// </summary>
    public class GetPeopleBuff : BaseFunc
    {
        public override string GetItemName()
        {
            return "常用功能/人物获取buff";
        }
        /// <summary>
        /// The five entries make one group read at offsets i to i+4; the returned count equals the
        /// group size used as the loop stride.
        /// </summary>
        protected override int GetParams(out List<ParamDefinition> list)
        {
            list = new List<ParamDefinition>();
            list.Add(new ParamDefinition("真:座位号索引/假:人物ID索引", typeof(bool), true));
            list.Add(new ParamDefinition("真:随机/假:固定", typeof(bool), true));
            list.Add(new ParamDefinition("座位号/人物ID", typeof(int), 0));
            list.Add(new ParamDefinition("BuffId", typeof(int), 0));
            list.Add(new ParamDefinition("主角", typeof(bool), false));
            return list.Count;
        }

        public override bool Run(EventContext context, List<ParamInfo> list)
        {
            
            // Unlike a loop break, the return true statements below end Run for all remaining
            // groups at once.
            for (int i = 0; i < list.Count; i += 5)
            {
                
                bool bySeatIndex = (bool)list[i].Value;
                bool isRand = (bool)list[i + 1].Value;
                int seatOrID = (int)list[i + 2].Value;
                // -1 becomes the current event person's ID, which is then used as a seat number in
                // fixed seat mode.
                if (seatOrID == -1)
                {
                    seatOrID = GameMgr.Get<ITeamManager>().GetCurrentEventPeopleID();
                }
                int _buffIndex = (int)list[i + 3].Value;
                bool _isHero = (bool)list[i + 4].Value;
                Personal people = new Personal();
                int rand = 0;

                // The player flag overrides both selection flags; the first member with IsYou set
                // is used, and if none exists the newly constructed Personal stays selected.
                if (_isHero)
                {
                    foreach (Personal w in MonoSingleton<Data>.Instance.Get<PeopleData>().NowPeople)
                    {
                        if (w.IsYou == true)
                        {
                            people = w;
                            break;
                        }
                    }
                }
                else
                {
                    if (bySeatIndex)
                    {
                        if (isRand)
                        {
                            rand = UnityEngine.Random.Range(0, MonoSingleton<Data>.Instance.Get<PeopleData>().NowPeople.Count);
                            people = MonoSingleton<Data>.Instance.Get<PeopleData>().NowPeople[rand];
                        }
                        else
                        {
                            // An out-of-range seat logs a one-based position and ends Run without
                            // adding a buff.
                            if (seatOrID >= MonoSingleton<Data>.Instance.Get<PeopleData>().NowPeople.Count)
                            {
                                Debug.Log($"第{seatOrID + 1}个人是多的");
                                return true;
                            }
                            people = MonoSingleton<Data>.Instance.Get<PeopleData>().NowPeople[seatOrID];
                        }
                    }
                    else
                    {
                        {
                            // ID mode ends Run right after logging, for this and all later groups.
                            Debug.Log($"暂不开放，有时间再做。");
                            return true;
                        }
                    }
                }

                // The buff ID must be a key in the PeopleBuff table; unknown IDs are skipped
                // without a message and the loop moves on.
                if (MonoSingleton<Data>.Instance.TableAgent.CollectKey1("PeopleBuff").Contains(_buffIndex.ToString()))
                {
                    // The dialog opens only when AddBuff reports success, and reads the trait name
                    // from the member's PeopleBuff entry keyed by the ID string.
                    if (GameMgr.Get<IPeopleManager>().AddBuff(people, _buffIndex))
                    {
                        MonoSingleton<UIManager>.Instance.Open("DialogWindowUI", 0, "", new DialogWindowUI.DialogWindowUIArg(
                            "Common_Inform",
                            Singleton<Localization>.Instance.Format("EventFunc_GetTrait", new string[] { people.Name, people.PeopleBuff[_buffIndex.ToString()].Name }),
                            null,
                            "Confirm_WoZhiDaoLe",
                            () => { }
                            ));
                    }
                }
            }
            return true;
        }

        /// <summary>
        /// Mirrors Run's selection branches as text; it also resolves -1 through the team manager,
        /// though the result only shows up in fixed-seat text.
        /// </summary>
        public override string GetDescription(EventContext context, List<ParamInfo> list)
        {
            StringBuilder str = new StringBuilder();
            for (int i = 0; i < list.Count; i += 5)
            {
                
                bool bySeatIndex = (bool)list[i].Value;
                bool isRand = (bool)list[i + 1].Value;
                int seatOrID = (int)list[i + 2].Value;
                if (seatOrID == -1)
                {
                    seatOrID = GameMgr.Get<ITeamManager>().GetCurrentEventPeopleID();
                }
                int _buffIndex = (int)list[i + 3].Value;
                bool _isHero = (bool)list[i + 4].Value;
                if (_isHero)
                {
                    str.Append("主角 ");
                }
                else
                {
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
                        // Reaching ID mode appends a notice and leaves the loop, so later groups
                        // are not described.
                        str.Append("暂不开放根据人物Id添加特质");
                        break;
                    }
                }
                // Known buff IDs show their table name; unknown ones show the raw ID, even though
                // Run would skip them.
                if (context.Table.CollectKey1("PeopleBuff").Contains(_buffIndex.ToString()))
                {
                    str.Append("获得特质：" + context.Table.GetString("PeopleBuff", _buffIndex.ToString(), "Name"));
                }
                else
                {
                    str.Append($"获得Id为{_buffIndex}的特质");
                }
            }
            return str.ToString();
        }
        
    }
}
