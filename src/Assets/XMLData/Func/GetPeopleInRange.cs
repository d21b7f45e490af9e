/*
 * Recruits one random person into the active roster from a range of person IDs, as an event-logic
 * function. Run collects the indices of stored people whose ID is in the range, picks one at
 * random and checks roster capacity. It then moves that person from the stored list into the
 * current list. Under pay mode, owed wages must first be paid through a confirmation dialog.
 * Shared game state is read and changed through the Data singleton, the UI manager and GameMgr
 * services.
 */
using System.Collections.Generic;
using UnityEngine;
using System.Text;
using App.Common;
using System;
using IxraTor.Core;
using IxraTor.Utilities;
using Newtonsoft.Json;

namespace EventLogicSystem
{
    public class GetPeopleInRange : BaseFunc
    {
        public override string GetItemName()
        {
            return "常用功能/添加范围人物";
        }

        /// <summary>
        /// Declares two integer parameters, a start ID defaulting to 81 and an end ID defaulting to
        /// 150, and returns the count, 2.
        /// </summary>
        protected override int GetParams(out List<ParamDefinition> list)
        {
            list = new List<ParamDefinition>();

            list.Add(new ParamDefinition("人物ID起始", typeof(int), 81));
            list.Add(new ParamDefinition("人物ID结束", typeof(int), 150));
            

            return list.Count;
        }

        public override bool Run(EventContext context, List<ParamInfo> list)
        {
            // Parameters are read in start/end pairs; a failing pair returns false at once and
            // skips any later pairs.
            for (int i = 0, cnt = list.Count; i < cnt; i += 2)
            {
                int tmpInt1 = (int)list[i].Value;
                int tmpInt2 = (int)list[i + 1].Value;

                List<int> tmpPeople = new List<int>();

                // The range is inclusive. If start is greater than end, no candidates are found
                // and the no-worker dialog below is shown.
                for (int i2 = tmpInt1; i2 <= tmpInt2; i2++)
                {
                    for (int i3 = 0; i3 < MonoSingleton < Data>.Instance.Get<PeopleData>("Default").AllPeople.Count; i3++)
                    {
                        if (GameMgr.Get<IPeopleManager>().Getpeople().AllPeople[i3].PeopleID == i2)
                        {
                            // Indices into AllPeople are stored rather than IDs, so the chosen
                            // person can later be removed by position.
                            tmpPeople.Add(i3);
                        }
                    }
                }

                if (tmpPeople.Count == 0)
                {
                    MonoSingleton<UIManager>.Instance.Open("DialogWindowUI", 0, "", new DialogWindowUI.DialogWindowUIArg("Common_Inform", "EventFunc_NoWorker", null, "Common_Confirm", (Action)(() => { return; })));
                    return false;
                }

                // Range with integer bounds excludes the upper bound, so the result is always a
                // valid index into tmpPeople.
                int tmpRandom = tmpPeople[UnityEngine.Random.Range(0, tmpPeople.Count)];

                // Capacity is the base maximum plus the bonus. For example, with 10 plus 2, a
                // roster of 11 may still recruit but a roster of 12 may not.
                if (MonoSingleton<Data>.Instance.Get<PeopleData>("Default").NowPeople.Count <
                    MonoSingleton<Data>.Instance.Get<AutoData>("Default")._autoMain.MaxPeople + MonoSingleton<Data>.Instance.Get<AutoData>("Default")._autoMain.PeoplePlus
                    )
                {
                    Personal tmpPeopleInfo = MonoSingleton<Data>.Instance.Get<PeopleData>("Default").AllPeople[tmpRandom];
                    if (tmpPeopleInfo.payData == null)
                    {
                        tmpPeopleInfo.payData = new PayData();
                    }

                    tmpPeopleInfo.payData.needPay = true;
                    // Adds the person to NowPeople before removing them from AllPeople, so the
                    // reference is kept while the stored entry is dropped.
                    Action tmpAction = () =>
                    {
                        MonoSingleton<Data>.Instance.Get<PeopleData>("Default").NowPeople.Add(tmpPeopleInfo);
                        MonoSingleton<Data>.Instance.Get<PeopleData>("Default").AllPeople.RemoveAt(tmpRandom);
                        GameMgr.Get<IPeopleUpgradeManager>().CheckPeopleInCar();
                        MonoSingleton<UIManager>.Instance.Open("DialogWindowUI", 0, "", new DialogWindowUI.DialogWindowUIArg("Common_Inform", "EventFunc_GetPeople", null, "Common_Confirm", (Action)(() => { return; })));
                    };

                    if (MonoSingleton<Data>.Instance.Get<MapDatas>("Default").GameModes.PayMode)
                    {
                        // A negative prePayMonth counts unpaid months. With prePayMonth -2 and Pay
                        // 300, the bill is 600.
                        if (tmpPeopleInfo.payData.prePayMonth < 0)
                        {
                            int tmpMoney = -tmpPeopleInfo.payData.prePayMonth * tmpPeopleInfo.Pay;
                            MonoSingleton<UIManager>.Instance.Open("DialogWindowUI", 0, "", new DialogWindowUI.DialogWindowUIArg("Common_Inform", Localization.Instance.Format("BarWindowScript_NeedToPayBill", tmpMoney.ToString()), null, "Confirm_HaoBa", "Confirm_ZaiJian", (Action)(() =>
                            {
                                // The money check happens inside the dialog callback. Run does not
                                // wait on its outcome, so the true returned below does not mean
                                // the person was added.
                                if (MonoSingleton<Data>.Instance.Get<ItemData>("Default").Money < tmpMoney)
                                {
                                    MonoSingleton<UIManager>.Instance.Open("DialogWindowUI", 0, "", new DialogWindowUI.DialogWindowUIArg("Common_Inform", "PeopleEvent_NoWage", null, "Confirm_WoZhiDaoLe", (Action)(() => { return; })));
                                    return;
                                }
                                else
                                {
                                    // Money is deducted only after recruitment, and only when the
                                    // balance covers the whole bill.
                                    tmpAction();
                                    MonoSingleton<Data>.Instance.Get<ItemData>("Default").Money -= tmpMoney;
                                    MonoSingleton<UIManager>.Instance.Open("DialogWindowUI", 0, "", new DialogWindowUI.DialogWindowUIArg("Common_Inform", Localization.Instance.Format("Common_LoseMoney", tmpMoney.ToString()), null, "Confirm_WoZhiDaoLe", (Action)(() => { return; })));
                                }
                            })));
                        }
                        else
                        {
                            tmpAction();
                        }
                    }
                    else
                    {
                        tmpAction();
                    }
                }
                else
                {
                    MonoSingleton<UIManager>.Instance.Open("DialogWindowUI", 0, "", new DialogWindowUI.DialogWindowUIArg("Common_Inform", "EventFunc_MaxPeople", null, "Common_Confirm", (Action)(() => { return; })));
                    return false;
                }
            }

            return true;
        }
        /// <summary>
        /// Returns fixed text, whatever the range parameters are.
        /// </summary>
        public override string GetDescription(EventContext context, List<ParamInfo> list)
        {
            StringBuilder sb = new StringBuilder();

            sb.Append("随机添加一名新人物  ");

            return sb.ToString();
        }

    }
}
