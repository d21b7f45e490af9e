/*
 * Runs table-driven game events. ImplementEvent reads an Event row by id, advances game time and
 * charges fuel from its Time and OilConsumption columns, then splits the Func column into handler
 * names with numeric arguments and calls each handler from the Dci dictionary in order. Every
 * handler has the shape int(List<int> a, List<int> par): a holds the numbers parsed from the table
 * entry, and par is passed through unchanged from the caller. Handlers change party members, goods
 * counts, vehicle durability and burden, open dialogs or panels, and can chain into another event
 * through NextEvent. Counters written by TimesUp steer which options GetPanel offers, and
 * NeedInfor carries the event id and option list to the choose panel.
 */
using System;
using System.Collections.Generic;
using DG.Tweening;
using IxraTor.Core;
using IxraTor.Utilities;
using UnityEngine;
using UnityEngine.Serialization;
using Random = UnityEngine.Random;

/// <summary>
/// 系统事件
/// </summary>
public class SystemEvent : MonoSingleton<SystemEvent>
{
    #region 成员变量 Member Variables

    private string material;
    private int amount;
    private int Protect;
    private int Recruiter;

    /// <summary>
    /// Both search handlers append text lines to this list, and nothing in this class removes them,
    /// so it only grows.
    /// </summary>
    public List<string> DebugSearchInformation = new List<string>();
    public List<string> DebugAttackInformation = new List<string>();
    /// <summary>
    /// Per-id counters written only by TimesUp and read by GetPanel. SearchEventCity, SearchEvent,
    /// Rest, SafeRest and ToCamp each declare a local named Times, which hides this field inside
    /// those methods.
    /// </summary>
    private Dictionary<int, int> Times = new Dictionary<int, int>();

    #endregion


    #region 方法 Methods
    /// <summary>
    /// 消磨时间
    /// </summary>
    /// <param name="SpeedTime"></param>
    public void TimeSpend(int SpeedTime,List<AAEvent> EventList=null)
    {
        // Advances the game timer by SpeedTime minutes with the OnlyNoDrive tag. Calls that pass a
        // list bind to this overload. One-argument calls bind to the overload below, because C#
        // prefers the candidate that needs no default parameter.
        GameMgr.Get<IGameTimer>().StepMinute(SpeedTime, GameTimerFuncTag.OnlyNoDrive, true);
    }
    public void TimeSpend(int SpeedTime)
    {
        // Same minute step with the NoDriveNoBattle tag; TimeToNight and the non-attack path of
        // ImplementEvent reach it.
        GameMgr.Get<IGameTimer>().StepMinute(SpeedTime, GameTimerFuncTag.NoDriveNoBattle, true);
    }
    /// <summary>
    /// 驱动事件的函数，使用这个的时候，会把剩余的时间归零
    /// </summary>
    /// <param name="EventID"></param>
    public bool ImplementEvent(int EventID, List<int> Par = null)
    {
        // Runs one Event row in a fixed order. It rebuilds the handler map, turns the row's time
        // and fuel cost into elapsed minutes, and fills NeedInfor.NeedOption from the Option
        // column. It then calls each handler named in Func. Returns false only when Func is empty.
        // Otherwise it returns true, including when it stops early to create an event from
        // EventList.
        Debug.Log("触发事件" + EventID);
        // Dci is cleared before it is refilled because Dictionary.Add throws on a key that already
        // exists. Each call, including a nested one from NextEvent, rebuilds the same
        // name-to-handler table.
        Dci.Clear();
        //时间结束后，代入事件,到时间后，睡觉，投掷，加气体,换轮胎（第一种手段）,随机时间（）
        Dci.Add("DBUG", DBUG);
        Dci.Add("EngineFailureEvent", EngineFailureEvent);
        Dci.Add("TireEvent", TireEvent);
        Dci.Add("FailureDrivingEvent", FailureDrivingEvent);
        Dci.Add("SearchEvent", SearchEvent);
        Dci.Add("GetPanel", GetPanel);
        Dci.Add("RecruiterEvent", RecruiterEvent);
        Dci.Add("SearchEventCity", SearchEventCity);

        Dci.Add("Go", Go);
        Dci.Add("Rest", Rest);
        Dci.Add("BattlePanel", BattlePanel);

        Dci.Add("ChangeDurableValue", ChangeDurableValue);

        Dci.Add("Cost", Cost);
        Dci.Add("Lost", Lost);
        Dci.Add("RandomPeopleDead", RandomPeopleDead);
        Dci.Add("RandomPeopleInjurd", RandomPeopleInjurd);
        Dci.Add("getGear", getGear);
        Dci.Add("RandomMaterialLost", RandomMaterialLost);
        Dci.Add("SafeRest", SafeRest);
        Dci.Add("CitySleep", CitySleep);
        Dci.Add("CityGetMission", CityGetMission);
        Dci.Add("getNewPeople", getNewPeople);
        Dci.Add("SpecialBattle", SpecialBattle);
        Dci.Add("ToCamp", ToCamp);
        Dci.Add("NothingHappen", NothingHappen);
        Dci.Add("PersonnelFatigueEvents", PersonnelFatigueEvents);
        Dci.Add("Cooling", Cooling);
        Dci.Add("GetWater", GetWater);
        Dci.Add("NextEvent", NextEvent);
        Dci.Add("Reward", Reward);
        Dci.Add("AllPeopleHungry", AllPeopleHungry);//全员感到饥饿
        Dci.Add("AllPeopleEat", AllPeopleEat);//全员吃饱
        Dci.Add("TimesUp", TimesUp);
        Dci.Add("AllPeopleRest", AllPeopleRest);
        Dci.Add("AllPeopleHeal", AllPeopleHeal);
        Dci.Add("TimeToNight", TimeToNight);
        Dci.Add("GameOver", GameOver);
        Dci.Add("GetPeople", GetPeople);
        Dci.Add("GetTempMission", GetTempMission);
        Dci.Add("CertainPeopleLeave", CertainPeopleLeave);
        Dci.Add("AllPeopleDie", AllPeopleDie);
        Dci.Add("ChangePeopleAttribute", ChangePeopleAttribute);
        Dci.Add("GetOffTheCar", GetOffTheCar);
        Dci.Add("CityHealAllPeople", CityHealAllPeople);
        Dci.Add("Newplace", Newplace);
        // The table key FirePeople maps to CityGetOffTheCar, so a Func entry must use the key
        // string, not the method name.
        Dci.Add("FirePeople", CityGetOffTheCar);
        Dci.Add("RandomPeopleLeave", RandomPeopleLeave);

        //把剩余时间清零，变成时间触发
        int speedTime = 0;
        // The Time column is in hours and is multiplied by 60 later. -1 and -2 select the Search_1
        // and Search_2 values from the Base table. Any other negative value leaves speedTime at 0,
        // and zero or positive values are used directly.
        if (App.Common.Data.Instance.TableAgent.GetInt("Event", EventID.ToString(), "Time") < 0)
        {
            //搜寻物资的时候固定事件发生时间
            if (App.Common.Data.Instance.TableAgent.GetInt("Event", EventID.ToString(), "Time") == -1)
            {
                speedTime = App.Common.Data.Instance.TableAgent.GetInt("Base", "Search_1", "Value");
            }
            //搜寻物资的时候固定事件发生时间
            if (App.Common.Data.Instance.TableAgent.GetInt("Event", EventID.ToString(), "Time") == -2)
            {
                speedTime = App.Common.Data.Instance.TableAgent.GetInt("Base", "Search_2", "Value");
            }
        }
        else
        {
            speedTime = App.Common.Data.Instance.TableAgent.GetInt("Event", EventID.ToString(), "Time");
        }
        // A CanAttack value of 1 routes the time step through the overload that takes an event
        // list. OilConsumption is the cost that is turned into fuel and travel hours below.
        int Attack = App.Common.Data.Instance.TableAgent.GetInt("Event", EventID.ToString(), "CanAttack");
        int consumption = App.Common.Data.Instance.TableAgent.GetInt("Event", EventID.ToString(), "OilConsumption");

        // NeedInfor is shared with the choose panel, so clearing it here drops options left by a
        // previous event. EventID stays -1 until the handlers are about to run.
        NeedInfor.NeedOption.Clear();
        NeedInfor.EventID = -1;
        string StrInt;
        //获得目前的行为和行为列表并准备推到对应的函数中执行
        StrInt = App.Common.Data.Instance.TableAgent.GetString("Event", EventID.ToString(), "Func");
        if (StrInt == "")
        {
            Debug.Log("这个事件没有函数行为可执行");
            return false;
        }
        else
        {
            string[] index = StrInt.Split('|');
            // Example: for Func = "Cost:1000_5|Go:0", index is ["Cost:1000_5", "Go:0"] and Array
            // is ["Cost", "1000_5", "Go", "0"]. Handler names sit at the even positions of Array,
            // which the handler loop walks with k += 2. This pairing holds only when every entry
            // contains exactly one ':'.
            string[] Array = StrInt.Split(':', '|');

            string[] OptionArray = App.Common.Data.Instance.TableAgent.GetString("Event", EventID.ToString(), "Option").Split('_');
            // The Option string is split before this check, but it is parsed only when the column
            // is non-empty. Splitting an empty string yields one empty element, which int.Parse
            // would reject.
            if (App.Common.Data.Instance.TableAgent.GetString("Event", EventID.ToString(), "Option") != "")
            {
                for (int i = 0; i < OptionArray.Length; i++)
                {
                    NeedInfor.NeedOption.Add(int.Parse(OptionArray[i]));
                }
            }

            //时间换算成汽油消耗，汽油换算成时间消耗//事件发生完毕，立即获得要执行的时间

            if (App.Common.Data.Instance.Get<AutoData>("Default")._autoMain.Speed != 0)
            {
                // Fuel (goods 1002) drops by the travel hours, which are consumption over Speed
                // rounded up, times the engine's OilConsumptio. Example: consumption 120, Speed 40
                // and OilConsumptio 2 remove 3 × 2 = 6. The Speed check keeps the division from
                // using a zero divisor.
                GameMgr.Get<IItemManager>().GetGoods(1002).GoodsCout -= (int)Math.Ceiling(consumption / App.Common.Data.Instance.Get<AutoData>("Default")._autoMain.Speed) * App.Common.Data.Instance.Get<AutoData>("Default")._autoMain.engine.OilConsumptio;
            }

            // The notice repeats the deduction formula and is skipped when the row has no
            // consumption.
            if (consumption != 0)
            {
                UIManager.Instance.Open(UIType.DialogWindowUI, 2, "", new DialogWindowUI.DialogWindowUIArg("Common_Inform", "消耗了" + (int)Math.Ceiling(consumption / App.Common.Data.Instance.Get<AutoData>("Default")._autoMain.Speed) * App.Common.Data.Instance.Get<AutoData>("Default")._autoMain.engine.OilConsumptio + "汽油", null, "Common_Confirm", () =>
                {
                    return;
                }));
            }
            int NowSpeedTime;
            if (App.Common.Data.Instance.Get<AutoData>("Default")._autoMain.Speed != 0)
            {
                // Travel hours are the rounded-up quotient of consumption over Speed, with at
                // least 1 hour when consumption is nonzero and the quotient comes out zero or
                // below. With consumption 120 and Speed 40 this adds 3 hours. With Speed 0 no
                // travel time is added.
                NowSpeedTime = consumption / App.Common.Data.Instance.Get<AutoData>("Default")._autoMain.Speed <= 0 && consumption != 0 ? 1 : (int)Math.Ceiling(consumption / App.Common.Data.Instance.Get<AutoData>("Default")._autoMain.Speed);
            }
            else
            {
                NowSpeedTime = 0;
            }

            // Total hours are the row's Time plus the travel hours, and both become minutes (×60)
            // for the timer. Example: Time 2 plus 3 travel hours steps 300 minutes.
            speedTime += NowSpeedTime;

            List<AAEvent> EventList = new List<AAEvent>();
            // Only attack-capable rows pass a list. The call without a list uses the
            // NoDriveNoBattle tag instead.
            if (Attack == 1)
            {
                TimeSpend(speedTime * 60, EventList);
            }
            else
            {
                TimeSpend(speedTime * 60);
            }

            bool IsBreak = false;
            // If the list holds any event, only the first one is created and the method returns
            // true at once. In that case none of the Func handlers run for this row.
            foreach (var item in EventList)
            {

                Logic.CreatEvent(item);
                Debug.Log("目前是执行怪物袭击事件");
                IsBreak = true;
                break;
            }
            if (IsBreak)
            {
                return IsBreak;
            }


            //执行对应的函数
            int k = 0;
            // EventID is set before the handlers run, so the choose panel opened by GetPanel
            // receives the id of the event that opened it.
            NeedInfor.EventID = EventID;
            for (int i = 0; i < index.Length; i++)//对应于存在的函数数量
            {
                Debug.Log(index[i]);
                List<string> TempIndex;
                // Logic.GetNumbs yields the numeric strings for this entry. Each string is parsed
                // with int.Parse into the handler's a argument, so a non-numeric token throws
                // FormatException.
                TempIndex = Logic.GetNumbs(index[i]);
                //将string类型的数字放入到List<int>中，为了方便调用
                List<int> TempIndex2 = new List<int>();
                foreach (var item in TempIndex)
                {
                    TempIndex2.Add(int.Parse(item));
                }
                // Handlers run in Func order and their int results are ignored. par from the
                // caller is forwarded unchanged. A name that is not in Dci throws
                // KeyNotFoundException.
                Dci[Array[k]](TempIndex2, Par);
                k += 2;

            }

        }
        // After the handlers run, a nonzero Window column shows the row's Title and Description
        // from the Description table, keyed "Event-<id>". An empty Title suppresses the dialog.
        if (App.Common.Data.Instance.TableAgent.GetInt("Event", EventID.ToString(), "Window") != 0)
        {
            string Title = App.Common.Data.Instance.TableAgent.GetString("Description", "Event-" + EventID.ToString(), "Title");
            Debug.Log(Title + "   Event-" + EventID.ToString());
            if (Title != "")
            {
                string Description = App.Common.Data.Instance.TableAgent.GetString("Description", "Event-" + EventID.ToString(), "Description");
                UIManager.Instance.Open(UIType.DialogWindowUI, 2, "", new DialogWindowUI.DialogWindowUIArg(Title, Description, null, "Common_Confirm", () =>
                            {
                                return;
                            }));
            }
        }

        return true;
    }

    #region 所有调用事件方法
    /// <summary>
    /// 测试事件
    /// </summary>
    /// <param name="a"></param>
    /// <returns></returns>
    public int DBUG(List<int> a,List<int> par)
    {
        // Test handler: a[0] of 999 only logs, 998 opens a placeholder dialog, and any other value
        // does nothing. a must hold at least one number.
        if (a[0] == 999)
        {
            Debug.Log("交易事件触发");
        }
        else if (a[0] == 998)
        {
            Debug.Log("空事件:没有事情发生");
            UIManager.Instance.Open(UIType.DialogWindowUI, 0, "", new DialogWindowUI.DialogWindowUIArg("Common_Inform", "神秘事件,敬请期待", null, "Common_Confirm", () =>
                {
                    return;
                }));

        }
        return 1;
    }
    /// <summary>
    /// 触发下一个事件，只支持string到int转换
    /// </summary>
    /// <param name="a"></param>
    /// <returns></returns>
    public int NextEvent(List<int> a, List<int> par)
    {
        // Chains into another event with the same par. The nested ImplementEvent clears and
        // refills Dci and NeedInfor before control returns to the caller's handler loop. Any
        // options already collected for the outer event are replaced by the inner event's options.
        Debug.Log("下一个事件:  " + a[0]);
        ImplementEvent(a[0], par);
        return 1;
    }
    /// <summary>
    /// 时间推进到夜晚
    /// </summary>
    /// <param name="a"></param>
    /// <param name="par"></param>
    /// <returns></returns>
    public int TimeToNight(List<int> a, List<int> par)
    {
        // Outside daytime the clock moves a full 1440 minutes, and in daytime it moves 720. Both
        // steps use the one-argument TimeSpend, so the NoDriveNoBattle tag applies.
        if (!GameMgr.Get<IGameTimer>().GetNow().IsDayTime())
        {
            TimeSpend(1440);
        }
        else
        {
            TimeSpend(720);
        }
        return 1;
    }

    /// <summary>
    /// 返回值为1代表不为1代表失败或其他含义
    /// 奖励获得物品
    /// </summary>
    /// <param name="a"></param>
    /// <returns></returns>
    public int Reward(List<int> a,List<int> par)
    {
        int ItemID;
        int ItemNum;
        // a is [item id, count]. The dialog takes the item's name from the Objects table row for
        // that id.
        ItemID = a[0];
        ItemNum = a[1];
        GameMgr.Get<IItemManager>().AddGoods(ItemID, ItemNum);
        UIManager.Instance.Open(UIType.DialogWindowUI, 0, "", new DialogWindowUI.DialogWindowUIArg("Common_Inform", "获得" + ItemNum + "  " + App.Common.Data.Instance.TableAgent.GetString("Objects", ItemID.ToString(), "Name"), null, "Common_Confirm", () =>
            {
                return;
            }));

        return 1;
    }
    /// <summary>
    /// 返回值为1代表不为1代表失败或其他含义
    /// 全员饥饿值上升
    /// </summary>
    /// <param name="a"></param>
    /// <returns></returns>
    public int AllPeopleHungry(List<int> a, List<int> par)
    {
        int Hungry;
        // a[0] is added to every current member's Hungry, so a negative value lowers it. With no
        // members, only the dialog appears.
        Hungry = a[0];
        foreach (var item in App.Common.Data.Instance.Get<PeopleData>("Default").NowPeople)
        {
            item.Hungry += Hungry;
        }
        UIManager.Instance.Open(UIType.DialogWindowUI, 0, "", new DialogWindowUI.DialogWindowUIArg("Common_Inform", "所有成员饥饿值上升了 " + Hungry, null, "Common_Confirm", () =>
            {
                return;
            }));

        return 1;
    }
    /// <summary>
    /// 返回值为1代表不为1代表失败或其他含义
    /// 全员吃饱
    /// </summary>
    /// <param name="a"></param>
    /// <returns></returns>
    public int AllPeopleEat(List<int> a, List<int> par)
    {
        // Sets Hungry to 0 for every current member and plays the Event/Eat sound before the
        // notice opens.
        foreach (var item in App.Common.Data.Instance.Get<PeopleData>("Default").NowPeople)
        {
            item.Hungry = 0;
        }
        AudioControl.Instance.PlaySound("Event/Eat", 1f);
        UIManager.Instance.Open(UIType.DialogWindowUI, 0, "", new DialogWindowUI.DialogWindowUIArg("Common_Inform", "所有成员吃饱了", null, "Common_Confirm", () =>
            {
                return;
            }));

        return 1;
    }

    public int AllPeopleRest(List<int> a, List<int> par)
    {
        // Sets Fatigue to 0 by direct assignment. It does not go through Logic.ChangeFatigue,
        // which Rest, SafeRest and CitySleep use.
        foreach (var item in App.Common.Data.Instance.Get<PeopleData>("Default").NowPeople)
        {
            item.Fatigue = 0;
        }
        UIManager.Instance.Open(UIType.DialogWindowUI, 0, "", new DialogWindowUI.DialogWindowUIArg("Common_Inform", "所有人的疲劳恢复了", null, "Common_Confirm", () =>
            {
                return;
            }));

        return 1;
    }

    public int AllPeopleHeal(List<int> a, List<int> par)
    {
        foreach (var item in App.Common.Data.Instance.Get<PeopleData>("Default").NowPeople)
        {
            // RandomPeopleInjurd checks PeopleState 0 before injuring. Resetting it here means the
            // next RandomPeopleInjurd roll on a member injures them instead of removing them.
            item.PeopleState = 0;
        }
        UIManager.Instance.Open(UIType.DialogWindowUI, 0, "", new DialogWindowUI.DialogWindowUIArg("Common_Inform", "所有伤者恢复了", null, "Common_Confirm", () =>
            {
                return;
            }));

        return 1;
    }

    public int TimesUp(List<int> a, List<int> par)
    {
        // Counts how often each id has been reached. The first call stores 0 and then increments,
        // so a fresh counter reads 1. GetPanel reads these counters (81, 94, 99, 407, 842,
        // 924–926) to change the options it offers.
        int ID = a[0];
        if (!Times.ContainsKey(ID))
        {
            Times.Add(ID, 0);
        }
        Times[ID] += 1;
        return 1;
    }


    public int EngineFailureEvent(List<int> a, List<int> par)
    {
        // Opens the notice, raises the engine's EngineDurable by 1, and passes
        // Logic.ChangeTime_Distance to Logic.ChangeTime.
        UIManager.Instance.Open(UIType.DialogWindowUI, 0, "", new DialogWindowUI.DialogWindowUIArg("Common_Inform", "引擎过热损坏", null, "Common_Confirm", () =>
            {
                return;
            })
        );

        App.Common.Data.Instance.Get<AutoData>("Default")._autoMain.engine.EngineDurable += 1;
        Debug.Log("引擎故障事件");
        Logic.ChangeTime(Logic.ChangeTime_Distance);
        return 1;
    }
    /// <summary>
    /// 轮胎故障事件的，可以从物品栏中获取到一个换轮胎的工具
    /// </summary>
    /// <param name="a"></param>
    /// <returns></returns>
    public int TireEvent(List<int> a, List<int> par)
    {
        Debug.Log("轮胎故障事件");
        // A null par means a random trigger. Otherwise par[0] is the index of the tire to drop.
        if (par == null)//随机触发的轮胎故障
        {
            //失去最后一个轮胎
            for (int i = App.Common.Data.Instance.Get<AutoData>("Default")._autoMain.AutoTires.Count - 1; i >= 0; i--)
            {
                // The loop body runs at most once. It removes the tire at the last index and
                // breaks, and with no tires nothing is removed.
                LoseTire(i);
                break;
            }
            // With MainUI.AutoTire set, driving and time stop and IAutoManager.Tire is called
            // instead of showing a dialog. LoseTire also skips its own notice in this mode.
            if (MainUI.AutoTire)
            {
                Singleton<MessageManager>.Instance.Get<HintType>(true).DispatchMessage(HintType.CommonHint, this, new HintMessage("引擎过热导致轮胎损坏"), true);
                GameMgr.Get<IMapSystem>().StopDriveAndTime();
                GameMgr.Get<IAutoManager>().Tire();
            }
            else
            {
                UIManager.Instance.Open(UIType.DialogWindowUI, 0, "", new DialogWindowUI.DialogWindowUIArg("Common_Inform", "引擎过热导致轮胎损坏", null, "Common_Confirm", () =>
                    {
                        return;
                    })
                );
            }
            Debug.Log("随机触的");
        }
        else//轮胎到路程触发的事件
        {
            // par[0] must be a valid index into AutoTires, because RemoveAt throws
            // ArgumentOutOfRangeException otherwise.
            LoseTire(par[0]);

            if (MainUI.AutoTire)
            {
                GameMgr.Get<IMapSystem>().StopDriveAndTime();
                GameMgr.Get<IAutoManager>().Tire();
            }
            else
            {
                UIManager.Instance.Open(UIType.DialogWindowUI, 0, "", new DialogWindowUI.DialogWindowUIArg("Common_Inform", Localization.Instance.GetText("SystemEvent_TireEvent"),  null, "Common_Confirm", () =>
                    {
                        return;
                    })
                 );
            }
            Debug.Log("到路程触发的");
        }
        // Both trigger paths end with the same ChangeTime call after the tire has been removed.
        Logic.ChangeTime(Logic.ChangeTime_Distance);
        return 1;
    }
    public void LoseTire(int ID)
    {
        // Adds the buff's TireToolEffect to goods 1006 before removing the tire at ID. TireEvent
        // passes either the last index or par[0].
        GameMgr.Get<IItemManager>().GetGoods(1006).GoodsCout += App.Common.Data.Instance.Get<AutoData>("Default")._autoMain._buffEffect.TireToolEffect;
        if (!MainUI.AutoTire)
        {
            UIManager.Instance.Open(UIType.DialogWindowUI, 0, "", new DialogWindowUI.DialogWindowUIArg("Common_Inform", "拆除轮胎的时候获得了" + App.Common.Data.Instance.Get<AutoData>("Default")._autoMain._buffEffect.TireToolEffect + "Key_Gear",  null, "Common_Confirm", () =>
                {
                    return;
                })
            );
        }
        App.Common.Data.Instance.Get<AutoData>("Default")._autoMain.AutoTires.RemoveAt(ID);
    }

    public int FailureDrivingEvent(List<int> a, List<int> par)
    {
        UIManager.Instance.Open(UIType.DialogWindowUI, 0, "", new DialogWindowUI.DialogWindowUIArg("Common_Inform", "疲劳驾驶事件故障事件", null, "Common_Confirm", () =>
            {
                return;
            })
        );

        Debug.Log("疲劳驾驶事件故障事件");
        return 1;
    }
    /// <summary>
    /// 城市中搜索物资
    /// </summary>
    /// <param name="a"></param>
    /// <returns></returns>
    public int SearchEventCity(List<int> a, List<int> par)
    {
        // a[0] is only logged, and a[1] multiplies every amount. The local Times hides the class's
        // Times counter field inside this method.
        int Times = a[0];
        //物资等级，来自于定居点
        int MaterialGrade = App.Common.Data.Instance.GetNowData().NowRegion.MaterialGrade;
        App.Common.Data.Instance.TableAgent.CollectKey1("AreaType");
        int AreaKey = App.Common.Data.Instance.GetNowData().NowRegion.AreaType;

        Debug.Log(Times);

        Debug.Log("获取到物资");
        //获取的物资
        Dictionary<int, int> GoodsAmount_1 = new Dictionary<int, int>();
        Dictionary<int, int> GoodsAmount = new Dictionary<int, int>();


        //生活物资1通常
        string[] GoodsType_1 = App.Common.Data.Instance.TableAgent.GetString("AreTypeGetGoodsType", "0", "Value").Split('-');
        //拷贝不同物资种类的数量数组，方便在随机获取物资中生成相应的物资,同时初始化数值，数量的乘数为a[1]
        foreach (var item in GoodsType_1)
        {
            int tmep = 0;
            // Row "0" of AreTypeGetGoodsType lists common goods ids separated by '-'. Each id
            // names a column in the AreaType row for AreaKey, which holds "min_max". Random.Range
            // with an int max excludes the max, so +1 makes both ends reachable. Example: cell
            // "2_5" with a[1] = 2 gives 2..5 × 2 = 4..10. A repeated id makes Dictionary.Add
            // throw.
            tmep = Random.Range(int.Parse(App.Common.Data.Instance.TableAgent.GetString("AreaType", AreaKey.ToString(), item).Split('_')[0]), int.Parse(App.Common.Data.Instance.TableAgent.GetString("AreaType", AreaKey.ToString(), item).Split('_')[1]) + 1) * a[1];
            GoodsAmount_1.Add(int.Parse(item), tmep);
        }
        //生活物资2稀有
        string[] GoodsType_2 = App.Common.Data.Instance.TableAgent.GetString("AreTypeGetGoodsType", "1", "Value").Split('-');

        foreach (var item in GoodsType_2)
        {
            int tmep = 0;
            Debug.Log(AreaKey + "  " + item);
            Debug.Log(int.Parse(App.Common.Data.Instance.TableAgent.GetString("AreaType", AreaKey.ToString(), item).Split('_')[0]));
            Debug.Log(int.Parse(App.Common.Data.Instance.TableAgent.GetString("AreaType", AreaKey.ToString(), item).Split('_')[1]));
            // Rare goods come from row "1" and are also multiplied by MaterialGrade. Example: cell
            // "1_3", grade 2 and a[1] = 2 give 4..12. A grade of 0 yields nothing.
            tmep = Random.Range(int.Parse(App.Common.Data.Instance.TableAgent.GetString("AreaType", AreaKey.ToString(), item).Split('_')[0]), int.Parse(App.Common.Data.Instance.TableAgent.GetString("AreaType", AreaKey.ToString(), item).Split('_')[1]) + 1) * MaterialGrade * a[1];
            GoodsAmount.Add(int.Parse(item), tmep);
        }




        //以下是物资发放，并且视觉化,
        string sumptom = "";
        DebugSearchInformation.Add("城市里面的搜索");
        // The first message lists every nonzero common amount, built before any goods are added.
        foreach (var item in GoodsAmount_1)
        {
            if (item.Value != 0)
            {
                string tempstr = GameMgr.Get<IItemManager>().GetGoodsFromCsv(int.Parse(item.Key.ToString())).Name;
                sumptom = sumptom + tempstr + ":" + item.Value + " ";
            }
        }
        sumptom = sumptom ?? "";
        DebugSearchInformation.Add(sumptom + " 乘了物资等级的" + MaterialGrade);
        foreach (var item in GoodsAmount_1)
        {
            // Every common type except id 1001 is granted. All rare amounts below are granted,
            // including zeros.
            if (item.Key != 1001)
            {
                GameMgr.Get<IItemManager>().AddGoods(item.Key, item.Value);
            }
        }
        foreach (var item in GoodsAmount)
        {
            GameMgr.Get<IItemManager>().AddGoods(item.Key, item.Value);
        }

        //替换掉上次字符出，不然会进行累加
        string sumptom_1 = "";
        foreach (var  item in GoodsAmount)
        {
            if (item.Value != 0)
            {
                string tempstr = GameMgr.Get<IItemManager>().GetGoodsFromCsv(int.Parse(item.Key.ToString())).Name;
                sumptom_1 = sumptom_1 + tempstr + ":" + item.Value + " ";
            }
        }
        // A negative grade is clamped to 0 before MapCalculation lowers the grade of the current
        // city.
        if (App.Common.Data.Instance.GetNowData().NowRegion.MaterialGrade < 0)
        {
            App.Common.Data.Instance.GetNowData().NowRegion.MaterialGrade = 0;
        }
        //物资等级下降
        MapCalculation.Instance.ReducdeMAterialGrad(GameMgr.Get<ICityManager>().GetCityId());

        // An empty common summary is replaced by a not-found text. The rare summary has no such
        // fallback, so its dialog can show only the prefix.
        if (sumptom =="")
        {
            sumptom = "你没有获取到物资";
        }
        UIManager.Instance.Open(UIType.DialogWindowUI, 0, "", new DialogWindowUI.DialogWindowUIArg("Common_Inform", "找到了:" + sumptom,  null, "Common_Confirm", () =>
            {
                return;
            })
        );
        UIManager.Instance.Open(UIType.DialogWindowUI, 0, "", new DialogWindowUI.DialogWindowUIArg("Common_Inform", "找到了:" + sumptom_1,  null, "Common_Confirm", () =>
            {
                return;
            })
        );
        return 1;
    }
    /// <summary>
    /// 普通搜索物资事件
    /// </summary>
    /// <param name="a"></param>
    /// <returns></returns>
    public int SearchEvent(List<int> a, List<int> par)
    {

        //消耗时间，和信号强度成正比
        var Time = a[0];
        //物资类别
        var WzType = a[1];
        //数量的乘数
        var Times = a[2];
        // a is [time, AreaType row, multiplier], and all three must be present. Only the rare list
        // (row "1") is rolled, against the AreaType row given by a[1] rather than the current
        // region. MaterialGrade does not scale the result here.
        Debug.Log("获取到物资");

        //获取的物资
        Dictionary<int, int> GoodsAmount = new Dictionary<int, int>();

        //生活物资2稀有
        string[] GoodsType_2 = App.Common.Data.Instance.TableAgent.GetString("AreTypeGetGoodsType", "1", "Value").Split('-');

        foreach (var item in GoodsType_2)
        {
            int tmep = 0;
            // Example: cell "3_6" with multiplier 2 adds 6..12 of that item.
            tmep = Random.Range(int.Parse(App.Common.Data.Instance.TableAgent.GetString("AreaType", WzType.ToString(), item).Split('_')[0]), int.Parse(App.Common.Data.Instance.TableAgent.GetString("AreaType", WzType.ToString(), item).Split('_')[1]) + 1) * Times;
            GoodsAmount.Add(int.Parse(item), tmep);
        }

        DebugSearchInformation.Add("城市里面的搜索");
        foreach (var item in GoodsAmount)
        {
            GameMgr.Get<IItemManager>().AddGoods(item.Key, item.Value);
        }

        //生成对应的物资名称
        string sumptom = "";
        foreach (var item in GoodsAmount)
        {
            if (item.Value != 0)
            {
                string tempstr = GameMgr.Get<IItemManager>().GetGoodsFromCsv(int.Parse(item.Key.ToString())).Name;
                sumptom = sumptom + tempstr + ":" + item.Value + " ";
            }
        }

        // This search only clamps a negative region grade and does not lower it.
        if (App.Common.Data.Instance.GetNowData().NowRegion.MaterialGrade < 0)
        {
            App.Common.Data.Instance.GetNowData().NowRegion.MaterialGrade = 0;
        }

        UIManager.Instance.Open(UIType.DialogWindowUI, 3, "", new DialogWindowUI.DialogWindowUIArg("Common_Inform", "找到了:" + sumptom,  null, "Common_Confirm", () =>
            {
                return;
            })
            );

        return 1;
    }
    /// <summary>
    /// 打开一个选择面板
    /// </summary>
    /// <param name="a"></param>
    /// <returns></returns>
    public int GetPanel(List<int> a, List<int> par)
    {
        //做特定的判断，如果10次以上，就保留它四味一体
        if (a.Count == 4 && Times.ContainsKey(81))
        {
            // The branches are tested top to bottom, and the first whose shape and counter test
            // passes wins. Here a four-option panel ending in 286 is cut down to that single
            // option once TimesUp has counted id 81 ten times.
            if (Times[81] >= 10 && a[3] == 286)
            {
                NeedInfor.NeedOption.Add(a[3]);
            }
            else
            {
                // Otherwise all four options are offered. Options from ImplementEvent's Option
                // column stay in front of them.
                NeedInfor.NeedOption.AddRange(a);
            }
        }
        else if (a.Count == 3 && Times.ContainsKey(94))
        {
            // A three-option panel starting with 316 loses that first option after id 94 has been
            // counted once. RemoveAt changes a, which is the list ImplementEvent built for this
            // call.
            if (Times[94] >= 1 && a[0] == 316)
            {
                a.RemoveAt(0);
                NeedInfor.NeedOption.AddRange(a);
            }
            else
            {
                NeedInfor.NeedOption.AddRange(a);
            }
        }
        else if (a.Count == 3 && Times.ContainsKey(99))
        {
            // A three-option panel ending in 333 collapses to that option once id 99 reaches 10.
            // If id 94 has a counter, a three-option panel stops at the branch above even when its
            // inner check fails, so this branch is never reached.
            if (Times[99] >= 10 && a[2] == 333)
            {
                NeedInfor.NeedOption.Add(a[2]);
            }
            else
            {
                NeedInfor.NeedOption.AddRange(a);
            }
        }
        else if (a.Count == 3 && a[0] == 571)
        {
            // For the panel led by 571, the first counter found among 924, 925 and 926, checked in
            // that order, picks one option. If none is found, all three are offered.
            if (Times.ContainsKey(924))
            {
                NeedInfor.NeedOption.Add(a[0]);
            }
            else if (Times.ContainsKey(925))
            {
                NeedInfor.NeedOption.Add(a[1]);

            }
            else if (Times.ContainsKey(926))
            {
                NeedInfor.NeedOption.Add(a[2]);
            }
            else
            {
                NeedInfor.NeedOption.AddRange(a);
            }

        }
        else if (a.Count == 4 && a[0] == 230)
        {
            // A four-option panel led by 230 drops its second option once id 407 has a counter.
            if (Times.ContainsKey(407))
            {
                a.RemoveAt(1);
            }
            NeedInfor.NeedOption.AddRange(a);
        }
        else if (a.Count == 4 && a[0] == 553)
        {
            // A four-option panel led by 553 drops its first option once id 842 has a counter.
            if (Times.ContainsKey(842))
            {
                a.RemoveAt(0);
            }
            NeedInfor.NeedOption.AddRange(a);
        }
        else
        {
            NeedInfor.NeedOption.AddRange(a);
        }
        // The choose panel receives the shared NeedInfor object, with its EventID already set by
        // ImplementEvent.
        UIManager.Instance.Open(UIType.ChoosePanel, 10, "ChoosePanel", NeedInfor);

        return 1;
    }
    /// <summary>
    /// 打开一个选择面板，激发战斗事件
    /// 参数为怪物ID
    /// </summary>
    /// <param name="a"></param>
    /// <returns></returns>
    public int BattlePanel(List<int> a, List<int> par)
    {
        // Returns 0 without opening anything while UnderAttackUI is already shown, so only one
        // attack screen is open at a time. a[0] is passed to the screen as the monster id.
        Debug.Log("发生战斗");
        //判断当前是否已经在界面中，如果已经在，就不行
        if(UIManager.Instance.FindUI(UIType.UnderAttackUI, ""))
        {
            return 0;
        }
        UIManager.Instance.Open(UIType.UnderAttackUI, 2, "", a[0]);
        return 1;
    }
    public int SpecialBattle(List<int> a, List<int> par)
    {
        Debug.Log("发生战斗");
        //判断当前是否已经在界面中，如果已经在，就不行
        string Str = a[0].ToString() +"_"+ a[1].ToString();
        if (UIManager.Instance.FindUI(UIType.UnderAttackUI, ""))
        {
            return 0;
        }
        UIManager.Instance.Open(UIType.UnderAttackUI, 2, "", Str);
        return 1;
    }
    /// <summary>
    /// 招募新成员
    /// </summary>
    /// <param name="a"></param>
    /// <returns></returns>
    public int RecruiterEvent(List<int> a, List<int> par)
    {
        int SpeedMoney = 0;
        var people = new Personal();


        // The Base GetPeopleMoney fee is taken from goods 1006 before anyone is drawn, whether or
        // not a recruit is drawn or accepted.
        int Tmoney = App.Common.Data.Instance.TableAgent.GetInt("Base", "GetPeopleMoney", "Value");
        GameMgr.Get<IItemManager>().GetGoods(1006).GoodsCout -= Tmoney;

        //最终随机得到的ID
        int Selected = 0;
        int AllNumber = 0;
        List<int> RandomSeed = new List<int>();
        // Weighted draw: each candidate's id is repeated Rarity times. Example: A with Rarity 1
        // and B with Rarity 3 give [A, B, B, B], so B is picked three times in four.
        foreach (var item in GameMgr.Get<IPeopleManager>().Getpeople().AllPeople)
        {
            for (int i = 0; i < item.Rarity; i++)
            {
                RandomSeed.Add(item.PeopleID);
            }
            AllNumber += item.Rarity;
        }
        if (RandomSeed.Count == 0)
        {
            // With an empty pool, the method returns 0 and opens no dialog.
            return Selected;
        }
        //随机得到的稀有度
        int SelectedRarity = Random.Range(0, AllNumber);

        // Random.Range(0, AllNumber) excludes AllNumber, so the index stays within the repeated-id
        // list.
        Selected = RandomSeed[SelectedRarity];
        //得到对应的ID
        string TempV = "mull";

        foreach (var item in GameMgr.Get<IPeopleManager>().Getpeople().AllPeople)
        {
            if (item.PeopleID == Selected)
            {
                TempV = item.Name;
                // The price comes from the candidate's Spend column in the People table.
                SpeedMoney = App.Common.Data.Instance.TableAgent.GetInt("People", item.PeopleID.ToString(), "Spend");
                people = item;
                break;
            }
        }

        UIManager.Instance.Open(UIType.DialogWindowUI, 0, "", new DialogWindowUI.DialogWindowUIArg("Common_Inform", "招募人员" + TempV + "需要花费" + SpeedMoney + "的零件", null, "Common_Confirm", "放弃", () =>
            {
                // When the callback runs, it checks funds again and deducts the price. It then
                // adds the candidate to NowPeople and removes every AllPeople entry with that id.
                // The removal walks backward so that RemoveAt does not shift entries not yet
                // visited.
                if (GameMgr.Get<IItemManager>().GetGoods(1006).GoodsCout < SpeedMoney)
                {
                    UIManager.Instance.Open(UIType.DialogWindowUI, 0, "", new DialogWindowUI.DialogWindowUIArg("Common_Inform", "你没钱了",  null, "我知道了,继续前进", () =>
                {
                    return;
                }));


                    return;
                }
                else
                {
                    GameMgr.Get<IItemManager>().GetGoods(1006).GoodsCout -= SpeedMoney;
                }
                App.Common.Data.Instance.Get<PeopleData>("Default").NowPeople.Add(people);
                //招募成功，需要从招募表格中移除这个人
                for (int i = GameMgr.Get<IPeopleManager>().Getpeople().AllPeople.Count - 1; i >= 0; i--)
                {
                    if (Selected == GameMgr.Get<IPeopleManager>().Getpeople().AllPeople[i].PeopleID)
                    {
                        GameMgr.Get<IPeopleManager>().Getpeople().AllPeople.RemoveAt(i);
                    }
                }
            }
           )
       );

        // Returns the drawn id, not a success flag. ImplementEvent ignores the value.
        return Selected;
    }
    /// <summary>
    /// 这个需要用到参数，故需要传参
    /// </summary>
    /// <param name="a"></param>
    /// <returns></returns>
    public int ChangeDurableValue(List<int> a, List<int> par)
    {
        int var;

        var = a[0];
        App.Common.Data.Instance.Get<AutoData>("Default")._autoMain.Durable += var;

        App.Common.Data.Instance.Get<AutoData>("Default")._autoMain.Durable = App.Common.Data.Instance.Get<AutoData>("Default")._autoMain.Durable > App.Common.Data.Instance.Get<AutoData>("Default")._autoMain.MaxDurable ? App.Common.Data.Instance.Get<AutoData>("Default")._autoMain.MaxDurable : App.Common.Data.Instance.Get<AutoData>("Default")._autoMain.Durable;

        if (var > 0)
        {
            UIManager.Instance.Open(UIType.DialogWindowUI, 0, "", new DialogWindowUI.DialogWindowUIArg("Common_Inform", "车辆耐久增加" + var,  null, "Confirm_WoZhiDaoLe", () =>
                {
                    return;
                })
        );
        }
        else
        {
            UIManager.Instance.Open(UIType.DialogWindowUI, 0, "", new DialogWindowUI.DialogWindowUIArg("Common_Inform", "车辆耐久减少" + -var, null, "Confirm_WoZhiDaoLe", () =>
                {
                    return;
                })
        );
        }

        return 1;
    }
    /// <summary>
    /// 返回值为1代表不为1代表失败或其他含义
    /// 随机队员死亡
    /// </summary>
    /// <param name="a"></param>
    /// <returns></returns>
    public int RandomPeopleDead(List<int> a, List<int> par)
    {
        Debug.Log("随机队员受伤");
        int temp = Random.Range(0, App.Common.Data.Instance.Get<PeopleData>("Default").NowPeople.Count);

        UIManager.Instance.Open(UIType.DialogWindowUI, 2, "", new DialogWindowUI.DialogWindowUIArg("Common_Inform", App.Common.Data.Instance.Get<PeopleData>("Default").NowPeople[temp].Name + "死亡了",  null, "Confirm_WoZhiDaoLe", () =>
            {
                return;
            })
        );
        App.Common.Data.Instance.Get<PeopleData>("Default").NowPeople.RemoveAt(temp);

        //检测是不是现在已经死了，没人来开汽车
        if (App.Common.Data.Instance.Get<PeopleData>("Default").NowPeople.Count != 0)
        {
            Logic.SetDriver();//如果还能活人，就会转移驾驶

        }

        return 1;
    }
    /// <summary>
    /// 返回值为1代表不为1代表失败或其他含义
    /// 随机丢失物资
    /// </summary>
    /// <param name="a"></param>
    /// <returns></returns>
    public int RandomMaterialLost(List<int> a = null, List<int> par = null)
    {
        List<Items> goods = new List<Items>();
        foreach (var item in App.Common.Data.Instance.Get<ItemData>("Default").items)
        {
            if (item.GoodsCout > 0)
            {
                goods.Add(item);
            }
        }

        int PosGoods = Random.Range(0, goods.Count);

        int Amounts = 0;
        Amounts = Random.Range(1, goods[PosGoods].GoodsCout + 1);
        if (Amounts >= 10)
        {
            Amounts = 10;
        }
        GameMgr.Get<IItemManager>().GetGoods(goods[PosGoods].ID).GoodsCout -= Amounts;
        GameMgr.Get<IItemManager>().RefreshPackages();
        Debug.Log("丢失" + PosGoods + "  " + Amounts);
        UIManager.Instance.Open(UIType.DialogWindowUI, 0, "", new DialogWindowUI.DialogWindowUIArg("Common_Inform", string.Format(Localization.Instance.GetText("SystemEvent_RandomMaterialLost"), Amounts, goods[PosGoods].Name), null, "Confirm_WoZhiDaoLe", () =>
            {
                return;
            })
        );

        return 1;
    }
    /// <summary>
    /// 返回值为1代表不为1代表失败或其他含义
    /// 收获零件
    /// </summary>
    /// <param name="a"></param>
    /// <returns></returns>
    public int getGear(List<int> a, List<int> par)
    {
        GameMgr.Get<IItemManager>().GetGoods(1006).GoodsCout += a[0];
        UIManager.Instance.Open(UIType.DialogWindowUI, 0, "", new DialogWindowUI.DialogWindowUIArg("Common_Inform", "得到" + a[0] + "Key_Gear",  null, "Confirm_WoZhiDaoLe", () =>
            {
                return;
            })
        );

        return 1;
    }
    /// <summary>
    /// 返回值为1代表不为1代表失败或其他含义
    /// 随机队员受伤(或许会死亡）
    /// </summary>
    /// <param name="a"></param>
    /// <returns></returns>
    public int RandomPeopleInjurd(List<int> a = null, List<int> par = null)
    {
        int temp = Random.Range(0, App.Common.Data.Instance.Get<PeopleData>("Default").NowPeople.Count);

        if (App.Common.Data.Instance.Get<PeopleData>("Default").NowPeople[temp].PeopleState == 0)
        {
            App.Common.Data.Instance.Get<PeopleData>("Default").NowPeople[temp].PeopleState = 1;
            App.Common.Data.Instance.Get<PeopleData>("Default").NowPeople[temp].HurtTime = GameMgr.Get<IGameTimer>().GetNow();
            UIManager.Instance.Open(UIType.DialogWindowUI, 0, "", new DialogWindowUI.DialogWindowUIArg("Common_Inform", App.Common.Data.Instance.Get<PeopleData>("Default").NowPeople[temp].Name + "受伤了", null, "Confirm_WoZhiDaoLe", () =>
                {
                    return;
                })
        );
        }
        else
        {
            UIManager.Instance.Open(UIType.DialogWindowUI, 0, "", new DialogWindowUI.DialogWindowUIArg("Common_Inform", App.Common.Data.Instance.Get<PeopleData>("Default").NowPeople[temp].Name + "死亡了", null, "Confirm_WoZhiDaoLe", () =>
                {
                    return;
                })
        );
            App.Common.Data.Instance.Get<PeopleData>("Default").NowPeople.RemoveAt(temp);
        }

        return 1;
    }


    /// <summary>
    /// 返回值为1代表不为1代表失败或其他含义
    /// 接收新的队员
    /// </summary>
    /// <param name="a"></param>
    /// <returns></returns>
    public int getNewPeople(List<int> a, List<int> par)
    {
        // The party counts as full only when its size equals MaxPeople plus PeoplePlus. In that
        // case a notice is shown and no draw happens.
        if (App.Common.Data.Instance.Get<PeopleData>("Default").NowPeople.Count == App.Common.Data.Instance.Get<AutoData>("Default")._autoMain.MaxPeople + App.Common.Data.Instance.Get<AutoData>("Default")._autoMain.PeoplePlus)
        {
            UIManager.Instance.Open(UIType.DialogWindowUI, 0, "", new DialogWindowUI.DialogWindowUIArg("Common_Inform", "成员已满，无法加入新成员",  null, "我知道了,继续前进", () =>
            {
                return;
            })
           );
            return 1;
        }

        int SpeedMoney = 0;
        var people = new Personal();

        Debug.Log("招募人员");

        //最终随机得到的ID
        int Selected = 0;
        int AllNumber = 0;
        List<int> RandomSeed = new List<int>();
        // Same weighted draw as RecruiterEvent, but the price is the flat Base NewPeopleCost and
        // nothing is charged before the offer.
        foreach (var item in GameMgr.Get<IPeopleManager>().Getpeople().AllPeople)
        {
            for (int i = 0; i < item.Rarity; i++)
            {
                RandomSeed.Add(item.PeopleID);
            }
            AllNumber += item.Rarity;
        }
        if (RandomSeed.Count == 0)
        {
            return Selected;
        }
        //随机得到的稀有度
        int SelectedRarity = Random.Range(0, AllNumber);

        Selected = RandomSeed[SelectedRarity];
        //得到对应的ID
        string TempV = "mull";

        foreach (var item in GameMgr.Get<IPeopleManager>().Getpeople().AllPeople)
        {
            if (item.PeopleID == Selected)
            {
                TempV = item.Name;
                SpeedMoney = App.Common.Data.Instance.TableAgent.GetInt("Base", "NewPeopleCost", "Value");
                people = item;
                break;
            }
        }

        UIManager.Instance.Open(UIType.DialogWindowUI, 0, "", new DialogWindowUI.DialogWindowUIArg("Common_Inform", "招募新成员：【" + TempV + "】需要花费" + SpeedMoney + "的零件", null, "Common_Confirm", "放弃", () =>
            {
                // As in RecruiterEvent, funds are checked when the callback runs. Success adds the
                // person and clears every pool entry with that id.
                if (GameMgr.Get<IItemManager>().GetGoods(1006).GoodsCout < SpeedMoney)
                {
                    UIManager.Instance.Open(UIType.DialogWindowUI, 0, "", new DialogWindowUI.DialogWindowUIArg("Common_Inform", "你没钱了",  null, "我知道了,继续前进", () =>
                {
                    return;
                }));
                    return;
                }
                else
                {
                    GameMgr.Get<IItemManager>().GetGoods(1006).GoodsCout -= SpeedMoney;
                }
                App.Common.Data.Instance.Get<PeopleData>("Default").NowPeople.Add(people);
                //招募成功，需要从招募表格中移除这个人

                for (int i = GameMgr.Get<IPeopleManager>().Getpeople().AllPeople.Count - 1; i >= 0; i--)
                {
                    if (Selected == GameMgr.Get<IPeopleManager>().Getpeople().AllPeople[i].PeopleID)
                    {
                        GameMgr.Get<IPeopleManager>().Getpeople().AllPeople.RemoveAt(i);
                    }
                }
            }
))
            ;
        return Selected;
    }
    /// <summary>
    /// 返回值为1代表不为1代表失败或其他含义
    /// 无事发生
    /// </summary>
    /// <param name="a"></param>
    /// <returns></returns>
    public int NothingHappen(List<int> a, List<int> par)
    {
        UIManager.Instance.Open(UIType.DialogWindowUI, 0, "", new DialogWindowUI.DialogWindowUIArg("Common_Inform", "无事发生",  null, "Confirm_WoZhiDaoLe", () =>
            {
                return;
            })
        );

        return 1;
    }
    /// <summary>
    /// 返回值为1代表不为1代表失败或其他含义
    /// 战斗事件
    /// </summary>
    /// <param name="a"></param>
    /// <returns></returns>
    public int FightEvent(List<int> a, List<int> par)
    {
        int DamageCar = a[0];
        return 1;

    }


    //以下是几个行为
    /// <summary>
    /// 返回值为1代表不为1代表失败或其他含义
    /// 前进
    /// </summary>
    /// <param name="a"></param>
    /// <returns></returns>
    public int Go(List<int> a, List<int> par)
    {
        // Starts map movement first and then the logic timer.
        MapCalculation.Instance.StartMoving();
        Logic.TimeStart();
        return 1;
    }
    /// <summary>
    /// 取某个范围值的整数
    /// </summary>
    /// <param name="Str"></param>
    /// <returns></returns>
    int GetInt(string Str)
    {
        // Parses "min_max" and returns a random int with both ends included. Example: "3_7" gives
        // 3 to 7.
        string[] k = Str.Split('_');
        return Random.Range(int.Parse(k[0]), int.Parse(k[1]) + 1);
    }
    /// <summary>
    /// 返回值为1代表不为1代表失败或其他含义
    /// 休息
    /// </summary>
    /// <param name="a"></param>
    /// <returns></returns>
    int Rest(List<int> a, List<int> par)
    {
        // a[0] is the number of hours. The time step goes through the list overload first, and
        // fatigue and burden recover afterwards.
        var EventList = new List<AAEvent>();
        int Times = a[0];//有几个小时
        TimeSpend(Times * 60, EventList);



        //只是恢复疲劳
        foreach (var item in App.Common.Data.Instance.Get<PeopleData>("Default").NowPeople)
        {
            // Each member's fatigue drops by SleepRecoveryPeople × ToCamp × hours, by Comfort ×
            // hours, and by a bonus equal to the first amount times SleepCoverEffect percent,
            // truncated toward zero. Example: 5 × 2 × 4 = 40, Comfort 3 gives 12, and effect 25
            // gives 10, so 62 in all. A ToCamp of 0 removes both sleep terms and leaves only
            // Comfort.
            Logic.ChangeFatigue(ref item.Fatigue, -Logic.SurfaceParameter.SleepRecoveryPeople * App.Common.Data.Instance.GetSomethingData().ToCamp * Times, item);
            Logic.ChangeFatigue(ref item.Fatigue, -App.Common.Data.Instance.Get<AutoData>("Default")._autoMain.Comfort * Times, item);
            int tempv = (int)(-(Logic.SurfaceParameter.SleepRecoveryPeople * App.Common.Data.Instance.GetSomethingData().ToCamp * Times * App.Common.Data.Instance.Get<AutoData>("Default")._autoMain._buffEffect.SleepCoverEffect / 100f));
            Logic.ChangeFatigue(ref item.Fatigue, tempv, item);
            // A negative result is brought back to 0 by passing -Fatigue to ChangeFatigue.
            if (item.Fatigue <= 0)
            {
                Logic.ChangeFatigue(ref item.Fatigue, -item.Fatigue, item);

            }
        }
        //恢复耐久

        Logic.ChangeBurden(ref App.Common.Data.Instance.Get<AutoData>("Default")._autoMain.Burden, -Logic.SurfaceParameter.SleepRecoveryAuto * Times);
        // Vehicle burden has already dropped by SleepRecoveryAuto per hour. Here it is clamped at
        // 0.
        if (App.Common.Data.Instance.Get<AutoData>("Default")._autoMain.Burden <= 0)
        {
            App.Common.Data.Instance.Get<AutoData>("Default")._autoMain.Burden = 0;
        }

        //休息时遇到的怪物袭击事件
        if (EventList.Count != 0)
        {
            // Only the first queued event is created, followed by ITravel.GetPeopleEventList(0f).
            // Both exits return 1.
            foreach (var item in EventList)
            {
                Logic.CreatEvent(item);
                GameMgr.Get<ITravel>().GetPeopleEventList(0f);
                break;
            }
            return 1;
        }

        return 1;

    }
    /// <summary>
    /// 返回值为1代表不为1代表失败或其他含义
    /// 花费（不规范，没规定数字最好还是文物体系分开为好
    /// </summary>
    /// <param name="a"></param>
    /// <returns></returns>
    public int Cost(List<int> a, List<int> par)
    {
        // a is [item id, amount]. On a shortfall the method takes what there is: holding 3 against
        // a cost of 5 leaves 0 and reports 3.
        int type = a[0];
        int num = a[1];
        if (GameMgr.Get<IItemManager>().GetGoods(type).GoodsCout < num)
        {
            num = GameMgr.Get<IItemManager>().GetGoods(type).GoodsCout;
            GameMgr.Get<IItemManager>().GetGoods(type).GoodsCout = 0;
        }
        else
        {
            GameMgr.Get<IItemManager>().GetGoods(type).GoodsCout -= num;
        }
        GameMgr.Get<IItemManager>().RefreshPackages();
        UIManager.Instance.Open(UIType.DialogWindowUI, 0, "", new DialogWindowUI.DialogWindowUIArg("Common_Inform", "消耗 " + GameMgr.Get<IItemManager>().GetGoods(type).Name + " " + num, null, "Confirm_WoZhiDaoLe", () =>
            {
                return;
            })
        );

        return 1;
    }
    /// <summary>
    /// 返回值为1代表不为1代表失败或其他含义
    /// 损失物品
    /// </summary>
    /// <param name="a"></param>
    /// <returns></returns>
    public int Lost(List<int> a, List<int> par)
    {
        int type = a[0];
        int num = a[1];

        // A positive amount works like Cost. A zero or negative amount clears the item entirely.
        if (num > 0)
        {

            if (GameMgr.Get<IItemManager>().GetGoods(type).GoodsCout < num)
            {
                num = GameMgr.Get<IItemManager>().GetGoods(type).GoodsCout;
                GameMgr.Get<IItemManager>().GetGoods(type).GoodsCout = 0;
            }
            else
            {
                GameMgr.Get<IItemManager>().GetGoods(type).GoodsCout -= num;
            }
            UIManager.Instance.Open(UIType.DialogWindowUI, 0, "", new DialogWindowUI.DialogWindowUIArg("Common_Inform", "失去了 " + GameMgr.Get<IItemManager>().GetGoods(type).Name + " " + num, null, "Confirm_WoZhiDaoLe", () =>
                {
                    return;
                })
            );
        }
        else
        {
            GameMgr.Get<IItemManager>().GetGoods(type).GoodsCout = 0;
            UIManager.Instance.Open(UIType.DialogWindowUI, 0, "", new DialogWindowUI.DialogWindowUIArg("Common_Inform", "失去了全部的 " + GameMgr.Get<IItemManager>().GetGoods(type).Name, null, "Confirm_WoZhiDaoLe", () =>
                {
                    return;
                })
            );
        }
        GameMgr.Get<IItemManager>().RefreshPackages();
        return 1;
    }
    /// <summary>
    /// 安全的恢复疲劳（没有花费，但是有疲劳要求
    /// </summary>
    /// <param name="a"></param>
    /// <returns></returns>
    public int SafeRest(List<int> a, List<int> par)
    {
        // a[0] is used twice: as the number of recovery rounds, and as the amount subtracted from
        // goods 1006 at the end. No game time passes. Example: a[0] = 3 runs three rounds per
        // member and removes 3 from goods 1006.
        int Times = a[0];//有几个小时
        //只是恢复疲劳

        for (int i = 0; i < Times; i++)
        {
            foreach (var item in App.Common.Data.Instance.Get<PeopleData>("Default").NowPeople)
            {
                // Each round subtracts SleepRecoveryPeople and Comfort once, without the ToCamp
                // factor that Rest uses, and then clamps negatives back to 0.
                Logic.ChangeFatigue(ref item.Fatigue, -Logic.SurfaceParameter.SleepRecoveryPeople, item);
                Logic.ChangeFatigue(ref item.Fatigue, -App.Common.Data.Instance.Get<AutoData>("Default")._autoMain.Comfort, item);
                if (item.Fatigue <= 0)
                {
                    Logic.ChangeFatigue(ref item.Fatigue, -item.Fatigue, item);

                }
            }
        }
        UIManager.Instance.Open(UIType.DialogWindowUI, 0, "", new DialogWindowUI.DialogWindowUIArg("Common_Inform", "大家恢复了大量疲劳 ", null, "Confirm_WoZhiDaoLe", () =>
            {
                return;
            })
        );

        //恢复耐久
        App.Common.Data.Instance.Get<AutoData>("Default")._autoMain.Burden = 0;

        GameMgr.Get<IItemManager>().GetGoods(1006).GoodsCout -= a[0];
        GameMgr.Get<IItemManager>().RefreshPackages();

        return 1;
    }
    public int CitySleep(List<int> a, List<int> par)
    {
        UIManager.Instance.Open(UIType.DialogWindowUI, 0, "", new DialogWindowUI.DialogWindowUIArg("Common_Inform", "城镇的休息事件",  null, "Confirm_WoZhiDaoLe", () =>
            {
                return;
            })
        );
        Debug.Log("我在定居点休息，恢复疲劳和引擎温度");
        // Passing -Fatigue and -Burden through the Logic helpers brings both values to 0 instead
        // of assigning them.
        foreach (var item in App.Common.Data.Instance.Get<PeopleData>("Default").NowPeople)
        {
            Logic.ChangeFatigue(ref item.Fatigue, -item.Fatigue, item);

        }

        Logic.ChangeBurden(ref App.Common.Data.Instance.Get<AutoData>("Default")._autoMain.Burden, -App.Common.Data.Instance.Get<AutoData>("Default")._autoMain.Burden);
        return 1;
    }
    public int CityGetMission(List<int> a, List<int> par)
    {
        // The mission window gets "<id>_0" as its argument string.
        int MissionID = GameMgr.Get<IMissionManager>().PickMissionId();
        UIManager.Instance.Open(UIType.MissionWindow, 0, "MissionWindow", MissionID + "_0");
        return 1;
    }
    /// <summary>
    /// 前往营地，消耗时间并设置营地加成
    /// </summary>
    /// <param name="a"></param>
    /// <param name="par"></param>
    /// <returns></returns>
    public int ToCamp(List<int> a, List<int> par)
    {
        // Minutes are a[0] hours × 60 plus CampToolsEffect percent of that, truncated. Example:
        // a[0] = 2 and effect 50 give 120 + 60 = 180.
        int Times = a[0] * 60;
        Times += (int)(Times * (App.Common.Data.Instance.Get<AutoData>("Default")._autoMain._buffEffect.CampToolsEffect / 100f));
        var EventList = new List<AAEvent>();
        TimeSpend(Times, EventList);
        // If the time step yields an event, the first one is created and the method returns before
        // a[1] is stored as ToCamp. The camp factor that Rest multiplies by is therefore set only
        // after an uninterrupted trip.
        foreach (var item in EventList)
        {
            Logic.CreatEvent(item);
            return 1;
        }
        App.Common.Data.Instance.GetSomethingData().ToCamp = a[1];
        return 1;
    }

    private int PersonnelFatigueEvents(List<int> a, List<int> par)
    {
        // Opens the notice, lowers Durable by a[0], and then passes ChangeTime_Distance to
        // Logic.ChangeTime.
        UIManager.Instance.Open(UIType.DialogWindowUI, 0, "", new DialogWindowUI.DialogWindowUIArg("Common_Inform", "司机太过劳累，车开翻了，降低" + a[0] + "车辆耐久度",  null, "Confirm_WoZhiDaoLe", () =>
            {
                return;
            })
        );
        App.Common.Data.Instance.Get<AutoData>("Default")._autoMain.Durable -= a[0];
        Logic.ChangeTime(Logic.ChangeTime_Distance);

        return 1;
    }

    /// <summary>
    /// 返回值为1代表不为1代表失败或其他含义
    /// 冷却
    /// </summary>
    /// <param name="a"></param>
    /// <returns></returns>
    private protected int Cooling(List<int> a, List<int> par)
    {
        //par[2]是时间，par[0]是温度降低，par[1]是水的花费
        int timeCost = par[2];
        // Reads par, not a: par[0] is the burden drop, par[1] the amount of item to spend, and
        // par[2] the hours. A zero drop returns 0 before any time passes or any items are spent.
        if (par[0] == 0)
        {
            return 0;//不合法，返回0
        }
        // Steps the timer directly with the OnlyNoDrive tag, converting par[2] hours to minutes.
        GameMgr.Get<IGameTimer>().StepMinute(timeCost * 60, GameTimerFuncTag.OnlyNoDrive, true);
        App.Common.Data.Instance.Get<AutoData>("Default")._autoMain.Burden -= par[0];//温度减少
        // Item 1074 is spent first, and any shortfall comes from item 1000. The shortfall is
        // computed before 1074 is zeroed; reversing those two lines would charge the full amount
        // to item 1000. Example: a cost of 5 with 2 of item 1074 takes 3 from item 1000.
        if (par[1] <= GameMgr.Get<IItemManager>().GetGoods(1074).GoodsCout)
        {
            GameMgr.Get<IItemManager>().GetGoods(1074).GoodsCout -= par[1];//物品减少
        }
        else
        {
            GameMgr.Get<IItemManager>().GetGoods(1000).GoodsCout -= par[1] - GameMgr.Get<IItemManager>().GetGoods(1074).GoodsCout;
            GameMgr.Get<IItemManager>().GetGoods(1074).GoodsCout = 0;
        }

        // Burden is clamped at 0 after the drop, and the packages are refreshed afterwards.
        if (App.Common.Data.Instance.Get<AutoData>("Default")._autoMain.Burden <= 0)
        {
            App.Common.Data.Instance.Get<AutoData>("Default")._autoMain.Burden = 0;
        }
        GameMgr.Get<IItemManager>().RefreshPackages();

        return 1;
    }
    /// <summary>
    ///获得水,基础函数
    /// </summary>
    /// <param name="a"></param>
    /// <returns></returns>
    int GetWater(List<int> a, List<int> par)
    {
        // Adds the Base GetWater value to item 1000 and reports the amount.
        int Temp = App.Common.Data.Instance.TableAgent.GetInt("Base", "GetWater", "Value");
        GameMgr.Get<IItemManager>().GetGoods(1000).GoodsCout += Temp;
        UIManager.Instance.Open(UIType.DialogWindowUI, 0, "", new DialogWindowUI.DialogWindowUIArg("Common_Inform", "你收获了" + Temp + "水",  null, "Confirm_WoZhiDaoLe", () =>
            {
                return;
            })
        );
        return 1;
    }
    /// <summary>
    /// 游戏结束的消息框
    /// </summary>
    /// <param name="a"></param>
    /// <param name="par"></param>
    /// <returns></returns>
    int GameOver(List<int> a, List<int> par)
    {
        // FailReLoad(0) is called only from the dialog callback, so the reload happens when the
        // dialog invokes it.
        UIManager.Instance.Open(UIType.DialogWindowUI, 0, "", new DialogWindowUI.DialogWindowUIArg("Common_Inform", "你的故事结束了",  null, "Confirm_WoZhiDaoLe", () =>
            {
                App.Common.Data.Instance.FailReLoad(0);
                return;
            })
        );
        return 1;
    }
    /// <summary>
    /// 收获队伍成员
    /// </summary>
    /// <param name="a"></param>
    /// <param name="par"></param>
    /// <returns></returns>
    int GetPeople(List<int> a, List<int> par)
    {

        // a[0] is the id to look up in the recruit pool. Capacity uses the same MaxPeople +
        // PeoplePlus equality test as getNewPeople.
        if (App.Common.Data.Instance.Get<PeopleData>("Default").NowPeople.Count == App.Common.Data.Instance.Get<AutoData>("Default")._autoMain.MaxPeople + App.Common.Data.Instance.Get<AutoData>("Default")._autoMain.PeoplePlus)
        {
            UIManager.Instance.Open(UIType.DialogWindowUI, 0, "", new DialogWindowUI.DialogWindowUIArg("Common_Inform", "车上成员满了，必须让一名成员下车", null, "Confirm_WoZhiDaoLe", "Deny_SuanLe", () =>
            {
                return;
            })
           );
        }
        var people = new Personal();
        //获得对应人员
        int ID = a[0];
        string TempV = "mull";

        // The member is added inside the dialog callback. If the id is not found, people stays a
        // freshly created Personal and TempV keeps its initial text.
        foreach (var item in GameMgr.Get<IPeopleManager>().Getpeople().AllPeople)
        {
            if (item.PeopleID == ID)
            {
                TempV = item.Name;
                people = item;
                break;
            }
        }
        UIManager.Instance.Open(UIType.DialogWindowUI, 0, "", new DialogWindowUI.DialogWindowUIArg("Common_Inform", "获得新成员" + TempV, null, "Confirm_WoZhiDaoLe", () =>
            {
                App.Common.Data.Instance.Get<PeopleData>("Default").NowPeople.Add(people);
                return;
            }));

        return 1;

    }
    //获得临时任务
    int GetTempMission(List<int> a, List<int> par)
    {
        // Picks a point by rejection sampling. A point passes only if it is at least MissionRange
        // from the current position and outside every mountain's Radius. Otherwise a new point is
        // drawn uniformly in the square of the current position ± TempMissionDistance.
        var range = App.Common.Data.Instance.TableAgent.GetInt("Base", "TempMissionDistance", "Value");

        float XPos = MapCalculation.Instance.getCurrentPos().x;
        float YPos = MapCalculation.Instance.getCurrentPos().y;
        Vector3 TempPosXY = new Vector3(XPos, YPos, 0);
        // The first candidate is the current position itself, which the distance test rejects
        // whenever MissionRange is positive, so at least one random draw follows. The loop has no
        // retry limit, so the square must contain ground that passes both tests.
        bool jundge = false;
        while (!jundge)
        {
            jundge = true;
            //不能在定居点里面产生
            if (Vector3.Distance(TempPosXY, MapCalculation.Instance.getCurrentPos()) < App.Common.Data.Instance.TableAgent.GetInt("Base", "MissionRange", "Value"))
            {
                jundge = false;
            }
            //不能在山里
            for (int i = 1; i <= MapCalculation.Instance.GetAllMountain().Count; i++)
            {
                // Mountain radii come from Mountain table rows 1..Count, matched to GetAllMountain
                // by position in the list.
                if (Vector3.Distance(TempPosXY, MapCalculation.Instance.GetAllMountain()[i - 1].transform.position) < App.Common.Data.Instance.TableAgent.GetInt("Mountain", i.ToString(), "Radius"))
                {
                    jundge = false;
                    break;
                }
            }

            if (!jundge)
            {
                XPos = UnityEngine.Random.Range((MapCalculation.Instance.getCurrentPos().x - range), (MapCalculation.Instance.getCurrentPos().x + range));
                YPos = UnityEngine.Random.Range((MapCalculation.Instance.getCurrentPos().y - range), (MapCalculation.Instance.getCurrentPos().y + range));
                TempPosXY = new Vector3(XPos, YPos, 0);
            }
        }

        // The mission stores a[0], the chosen point and false, and is appended to the current
        // data's TempMissions. Its name is read from Description row "Event-<id>".
        TempMission TempG = new TempMission(a[0], TempPosXY, false);
        App.Common.Data.Instance.GetNowData().TempMissions.Add(TempG);
        UIManager.Instance.Open(UIType.DialogWindowUI, 0, "", new DialogWindowUI.DialogWindowUIArg("Common_Inform", "获得临时任务     " + App.Common.Data.Instance.TableAgent.GetString("Description", "Event-" + TempG.id, "Name"), null, "Confirm_WoZhiDaoLe", () =>
            {
                return;
            }));
        Debug.Log("当前的临时任务" + App.Common.Data.Instance.GetNowData().TempMissions.Count);
        Debug.Log(App.Common.Data.Instance.TableAgent.GetString("Description", "Event-" + 633, "Name"));
        return 1;
    }
    /// <summary>
    /// 2个参数，A是角色ID，B是离开的方式，有生还和死亡两种
    /// </summary>
    /// <param name="a"></param>
    /// <param name="par"></param>
    /// <returns></returns>
    int CertainPeopleLeave(List<int> a, List<int> par)
    {
        // a is [person id, mode]. Mode 0 shows a leaving notice, mode 1 a death notice, and any
        // other value removes the member without a notice.
        for (int i = 0; i < App.Common.Data.Instance.Get<PeopleData>("Default").NowPeople.Count; i++)
        {
            //如果在队员中找到这个
            if (App.Common.Data.Instance.Get<PeopleData>("Default").NowPeople[i].PeopleID == a[0])
            {
                if (a[1] == 0)
                {
                    Debug.Log(App.Common.Data.Instance.Get<PeopleData>("Default").NowPeople[i].Name);
                    UIManager.Instance.Open(UIType.DialogWindowUI, 0, "", new DialogWindowUI.DialogWindowUIArg("Common_Inform", App.Common.Data.Instance.Get<PeopleData>("Default").NowPeople[i].Name + "离开了", null, "Confirm_WoZhiDaoLe", () =>
                        {

                            return;
                        }));
                }
                else if (a[1] == 1)
                {
                    UIManager.Instance.Open(UIType.DialogWindowUI, 0, "", new DialogWindowUI.DialogWindowUIArg("Common_Inform", App.Common.Data.Instance.Get<PeopleData>("Default").NowPeople[i].Name + "死亡了", null, "Confirm_WoZhiDaoLe", () =>
                        {

                            return;
                        }));
                }
                App.Common.Data.Instance.Get<PeopleData>("Default").NowPeople.RemoveAt(i);
            }
        }
        //检测是不是现在已经死了，没人来开汽车
        if (App.Common.Data.Instance.Get<PeopleData>("Default").NowPeople.Count != 0)
        {
            // SetDriver runs only when someone is left to drive.
            Logic.SetDriver();//如果还能活人，就会转移驾驶
        }

        return 1;
    }
    /// <summary>
    /// 随机一名成员离开
    /// </summary>
    /// <param name="a"></param>
    /// <param name="par"></param>
    /// <returns></returns>
    public int RandomPeopleLeave(List<int> a, List<int> par)
    {
        //判断角色
        if (App.Common.Data.Instance.Get<PeopleData>("Default").NowPeople.Count == 1)
        {
            // A sole remaining member refuses to go, and the method returns 1 with no change.
            UIManager.Instance.Open(UIType.DialogWindowUI, 2, "", new DialogWindowUI.DialogWindowUIArg("Common_Inform", "走了就车上就没人了，他想了想还是不走了", null, "Confirm_WoZhiDaoLe", () =>
                {
                    return;
                }));
            return 1;
        }
        int temp = Random.Range(0, App.Common.Data.Instance.Get<PeopleData>("Default").NowPeople.Count);
        UIManager.Instance.Open(UIType.DialogWindowUI, 2, "", new DialogWindowUI.DialogWindowUIArg("Common_Inform", App.Common.Data.Instance.Get<PeopleData>("Default").NowPeople[temp].Name + "离开了", null, "Confirm_WoZhiDaoLe", () =>
            {
                return;
            })
        );
        App.Common.Data.Instance.Get<PeopleData>("Default").NowPeople.RemoveAt(temp);
        if (App.Common.Data.Instance.Get<PeopleData>("Default").NowPeople.Count != 0)
        {
            Logic.SetDriver();//如果还能活人，就会转移驾驶
        }

        return 1;
    }
    /// <summary>
    /// 全员死亡
    /// </summary>
    /// <param name="a"></param>
    /// <param name="par"></param>
    /// <returns></returns>
    int AllPeopleDie(List<int> a, List<int> par)
    {
        Debug.Log("全员死亡");
        Debug.Log("人物数量" + App.Common.Data.Instance.Get<PeopleData>("Default").NowPeople.Count);
        // Removes members from the last index down to 0, which empties NowPeople without any
        // dialog.
        for (int i = App.Common.Data.Instance.Get<PeopleData>("Default").NowPeople.Count - 1; i >= 0; i--)
        {
            App.Common.Data.Instance.Get<PeopleData>("Default").NowPeople.RemoveAt(i);
        }
        return 1;
    }
    /// <summary>
    /// 改变成员数据
    /// </summary>
    /// <param name="a"></param>
    /// <param name="par"></param>
    /// <returns></returns>
    int ChangePeopleAttribute(List<int> a, List<int> par)
    {
        //遍历当前所有人物
        foreach (var item in App.Common.Data.Instance.Get<PeopleData>("Default").NowPeople)
        {
            // a is [person id, Battle delta, Body delta]. Every current member with that id is
            // changed, and an id that is absent changes nothing.
            if (item.PeopleID == a[0])
            {
                item.Battle += a[1];
                item.Body += a[2];
            }
        }

        return 1;
    }
    /// <summary>
    /// 返回值为1代表不为1代表失败或其他含义
    /// 成员下车失去羁绊，非常消耗，尽量最后才做这个行为
    /// </summary>
    /// <param name="a"></param>
    /// <returns></returns>
    int GetOffTheCar(List<int> a, List<int> par)
    {

        // a carries Temppercentage, CarPercentage, PeoplePercentage and BuyBack. par[0] is 1 for a
        // dangerous spot, and par[1] is the member's index in NowPeople.
        int Temppercentage = a[0];//随机数，用来与车辆感染数对比看是不是会受伤
        int CarPercentage = a[1];//车辆感染度，越会受伤
        int PeoplePercentage = a[2];
        int BuyBack = a[3];
        int Selected = par[1];
        Debug.Log(App.Common.Data.Instance.Get<PeopleData>("Default").NowPeople[Selected].PeopleID + "  " + Selected);

        // The record used for IsYou and Name comes from IPeopleManager by id, while the removal
        // below works on NowPeople by index.
        Personal people = GameMgr.Get<IPeopleManager>().GetPeopleByID(App.Common.Data.Instance.Get<PeopleData>("Default").NowPeople[Selected].PeopleID);
        //对是不是你来做出判断

        if (people.IsYou)
        {
            UIManager.Instance.Open(UIType.DialogWindowUI, 0, "", new DialogWindowUI.DialogWindowUIArg("Common_Inform", "孤独的你，下车兜了兜风，笑了笑，想把自己给解雇了", null, "Confirm_WoZhiDaoLe", () =>
                {
                    return;
                })
            );
            return 1;
        }

        //如果是从危险地方走
        if (par[0] == 1 && Temppercentage > UnityEngine.Random.Range(0, 100))
        {
            // Random.Range(0, 100) returns 0..99, so a percentage of 100 always passes and 0 never
            // does. At a dangerous spot, a passing roll only warns and nobody leaves.
            UIManager.Instance.Open(UIType.DialogWindowUI, 2, "", new DialogWindowUI.DialogWindowUIArg("Common_Inform", people.Name + ",已经受伤了，你想让他死在这里吗", null, "Confirm_WoZhiDaoLe", () =>
                {
                    return;
                })
            );
        }
        else
        {
            int tempp;
            // The IVBias scene parameter picks the rule set. Above 0, CarPercentage and then
            // PeoplePercentage decide. Otherwise Temppercentage and then PeoplePercentage decide.
            GameMgr.Get<IStateSceneManager>().TryGetParams("IVBias", out tempp);
            if (tempp > 0)
            {
                int RandomBoom = UnityEngine.Random.Range(0, 100);
                // The second roll's range shrinks by Temppercentage. With Temppercentage 30 and
                // PeoplePercentage 35, the roll is 0..69, so the people branch is taken half the
                // time.
                int RandomGetOut = UnityEngine.Random.Range(0, 100 - Temppercentage);

                Debug.Log(CarPercentage + "   " + RandomGetOut + "  " + Temppercentage);
                //如果车辆感染度高于随机数
                if (CarPercentage > RandomBoom)
                {
                    // A CarPercentage above the roll only warns, and the member stays aboard.
                    Debug.Log(Temppercentage + "   " + RandomBoom);
                    UIManager.Instance.Open(UIType.DialogWindowUI, 2, "", new DialogWindowUI.DialogWindowUIArg("Common_Inform", "在这里让他下车就是让他死", null, "Confirm_WoZhiDaoLe", () =>
                        {
                            return;
                        })
                    );
                }
                else if (PeoplePercentage > RandomGetOut)
                {
                    UIManager.Instance.Open(UIType.DialogWindowUI, 2, "", new DialogWindowUI.DialogWindowUIArg("Common_Inform", people.Name + "说让他在感染度这么高的地方下车就是让他死，和我们发生了激烈的争执",null, "赶人成功", () =>
                        {
                            RandomPeopleInjurd(null, null);
                            return;
                        })
                     );
                    // The member is moved to PeopleData.AllPeople and removed from NowPeople right
                    // after the dialog opens, outside its callback. The callback itself calls
                    // RandomPeopleInjurd on NowPeople.
                    App.Common.Data.Instance.Get<PeopleData>("Default").AllPeople.Add(App.Common.Data.Instance.Get<PeopleData>("Default").NowPeople[Selected]);
                    App.Common.Data.Instance.Get<PeopleData>("Default").NowPeople.RemoveAt(Selected);
                }
                else
                {
                    UIManager.Instance.Open(UIType.DialogWindowUI, 2, "", new DialogWindowUI.DialogWindowUIArg("Common_Inform", "赶人成功，触发一次盗窃事件，“显然" + people.Name + "对我们赶他下车很不满，拿走了我们一些东西", null, "Confirm_WoZhiDaoLe", () =>
                        {
                            RandomMaterialLost(null, null);
                                    return;
                        })
                     );
                    // Same move as above, but this callback calls RandomMaterialLost.
                    App.Common.Data.Instance.Get<PeopleData>("Default").AllPeople.Add(App.Common.Data.Instance.Get<PeopleData>("Default").NowPeople[Selected]);
                    App.Common.Data.Instance.Get<PeopleData>("Default").NowPeople.RemoveAt(Selected);


                }
            }
            else
            {

                // Without IVBias, Temppercentage is the theft chance. Next, PeoplePercentage is
                // tested against the shrunken roll for the fare branch, and otherwise the member
                // simply leaves. In all three outcomes the member is removed below.
                if (Temppercentage > UnityEngine.Random.Range(0, 100))
                {
                    UIManager.Instance.Open(UIType.DialogWindowUI, 2, "", new DialogWindowUI.DialogWindowUIArg("Common_Inform", "显然" + people.Name + "对我们赶他下车很不满，拿走了我们一些东西", null, "Confirm_WoZhiDaoLe", () =>
                        {
                            RandomMaterialLost(null, null);
                            return;
                        })
                    );
                }
                else if (PeoplePercentage > UnityEngine.Random.Range(0, 100 - Temppercentage))
                {
                    Debug.Log("概率" + CarPercentage + "  " + Temppercentage);
                    UIManager.Instance.Open(UIType.DialogWindowUI, 2, "", new DialogWindowUI.DialogWindowUIArg("Common_Inform", "我们让" + people.Name + "下车了，这里离城市不远，我们给他了点路费", null, "Confirm_WoZhiDaoLe", () =>
                        {
                            int TempV = 0;
                            // The fare is 100 of goods 1006, or everything held when that is less.
                            if (GameMgr.Get<IItemManager>().GetGoods(1006).GoodsCout >= 100)
                            {
                                TempV = 100;
                            }
                            else
                            {
                                TempV = GameMgr.Get<IItemManager>().GetGoods(1006).GoodsCout;
                            }
                            GameMgr.Get<IItemManager>().GetGoods(1006).GoodsCout -= TempV;
                            UIManager.Instance.Open(UIType.DialogWindowUI, 2, "", new DialogWindowUI.DialogWindowUIArg("Common_Inform", "损失" + TempV + "Key_Gear", null, "Confirm_WoZhiDaoLe", () =>
                                {
                                    return;
                                })
                            );
                            return;
                        })
                    );
                }
                else
                {
                    UIManager.Instance.Open(UIType.DialogWindowUI, 2, "", new DialogWindowUI.DialogWindowUIArg("Common_Inform", "终于," + people.Name + "走了，所有人都讨厌他", null, "Confirm_WoZhiDaoLe", () =>
                        {
                            return;
                        })
                    );
                }
                App.Common.Data.Instance.Get<PeopleData>("Default").AllPeople.Add(App.Common.Data.Instance.Get<PeopleData>("Default").NowPeople[Selected]);
                App.Common.Data.Instance.Get<PeopleData>("Default").NowPeople.RemoveAt(Selected);
            }
        }

        return 1;
    }


    /// <summary>
    /// 解雇成员，让其离开队伍
    /// </summary>
    /// <param name="a"></param>
    /// <param name="par"></param>
    /// <returns></returns>
    public int CityGetOffTheCar(List<int> a, List<int> par)
    {
        // Registered under the key FirePeople. It refuses when one or no member remains. Otherwise
        // par[0] is the NowPeople index of the member returned to IPeopleManager's recruit pool.
        if (App.Common.Data.Instance.Get<PeopleData>("Default").NowPeople.Count <= 1)
        {
            UIManager.Instance.Open(UIType.DialogWindowUI, 0, "", new DialogWindowUI.DialogWindowUIArg("Common_Inform", "最后一个人还想下车，你是车吗",  null, "Confirm_WoZhiDaoLe", () =>
                {
                    return;
                })
            );
            return 1;
        }
        UIManager.Instance.Open(UIType.DialogWindowUI, 0, "", new DialogWindowUI.DialogWindowUIArg("Common_Inform", "你们的旅途上少了一位伙伴",  null, "Confirm_WoZhiDaoLe", () =>
            {
                return;
            })
        );

        int i = par[0];
        GameMgr.Get<IPeopleManager>().Getpeople().AllPeople.Add(App.Common.Data.Instance.Get<PeopleData>("Default").NowPeople[i]);
        App.Common.Data.Instance.Get<PeopleData>("Default").NowPeople.RemoveAt(i);

        return 1;
    }
    /// <summary>
    /// 返回值为1代表不为1代表失败或其他含义
    /// 在城市中花钱治疗所有成员
    /// </summary>
    /// <param name="a"></param>
    /// <returns></returns>
    int CityHealAllPeople(List<int> a, List<int> par)
    {
        // a[0] is the price in goods 1006. Without enough, nothing is healed and the method still
        // returns 1.
        if (GameMgr.Get<IItemManager>().GetGoods(1006).GoodsCout >= a[0])
        {
            GameMgr.Get<IItemManager>().GetGoods(1006).GoodsCout -= a[0];
        }
        else
        {

            //对话框
            UIManager.Instance.Open(UIType.DialogWindowUI, 0, "", new DialogWindowUI.DialogWindowUIArg("Common_Inform", "你没有足够的钱，所以被赶了出来", null, "Confirm_WoZhiDaoLe", () =>
                {
                    return;
                })
            );
            return 1;
        }
        //修复所有的伤员吧
        foreach (var item in App.Common.Data.Instance.Get<PeopleData>("Default").NowPeople)
        {
            item.PeopleState = 0;
        }
        // Range(0, 3) gives 0, 1 or 2, so one of the three flavor dialogs always opens, and every
        // branch returns 1.
        int tempv = UnityEngine.Random.Range(0, 3);
        if (tempv == 0)
        {
            UIManager.Instance.Open(UIType.DialogWindowUI, 0, "", new DialogWindowUI.DialogWindowUIArg("Common_Inform", "护士小姐姐挺可爱的",  null, "Confirm_WoZhiDaoLe", () =>
                {
                    return;
                })
            );
            return 1;
        }
        else if (tempv == 1)
        {
            UIManager.Instance.Open(UIType.DialogWindowUI, 0, "", new DialogWindowUI.DialogWindowUIArg("Common_Inform", "NM,感觉这老头有问题，而且问题很大",  null, "Confirm_WoZhiDaoLe", () =>
                {
                    return;
                })
            );
            return 1;
        }
        else if (tempv == 2)
        {
            UIManager.Instance.Open(UIType.DialogWindowUI, 0, "", new DialogWindowUI.DialogWindowUIArg("Common_Inform", "啊，好贵啊",  null, "Confirm_WoZhiDaoLe", () =>
                {
                    return;
                })
            );
            return 1;
        }
        return 1;
    }
    /// <summary>
    /// 返回值为1代表不为1代表失败或其他含义
    /// 提示有新的信件需要送达
    /// </summary>
    /// <param name="a"></param>
    /// <returns></returns>
    public int Newplace(List<int> a, List<int> par)
    {
        UIManager.Instance.Open(UIType.DialogWindowUI, 9, "", new DialogWindowUI.DialogWindowUIArg("Common_Inform", "\b你有了新的信件需要送达，点击地图进行查看",  null, "Confirm_WoZhiDaoLe", () =>
            {
                return;
            })
        );

        return 1;
    }

    #endregion



    #region 数据
    public Personal _people = new Personal();
    /// <summary>
    /// 控制的事件
    /// </summary>
    public Dictionary<string, Func<List<int>, List<int>, int>> Dci = new Dictionary<string, Func<List<int>, List<int>, int>>();
    /// <summary>
    /// 传入选择界面的参数
    /// </summary>
    public Infor NeedInfor = new Infor();
    /// <summary>
    /// Payload handed to ChoosePanel. NeedOption holds the option ids to offer: the Option column
    /// entries first, then those GetPanel adds. EventID is -1 while ImplementEvent prepares and
    /// holds the current event id once the handlers run.
    /// </summary>
    public class Infor
    {
        public List<int> NeedOption = new List<int>();
        public int EventID = -1;
    }
    #endregion

    #endregion
}
