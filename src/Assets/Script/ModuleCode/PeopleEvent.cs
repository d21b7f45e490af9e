/*
 * Drives the hour-by-hour condition of the party members: hunger, thirst, mood, fatigue,
 * drunkenness, death from injury or deprivation, wages and driver handover, plus the recomputation
 * of each member's derived bonuses. Init registers repeating game-timer callbacks (hourly
 * PeopleUpdate, PeopleDrive, DriverUpdate and CalPeopleDeath, daily PeoplePay) and fills the DciC
 * and DciE handler maps that CalcChara and CalcEquip look up by effect names read from table
 * strings. Most methods read and write the shared NowPeople list by index, so an index from
 * FindHungryPeople, FindThirstyPeople or FindCanDrivePeople is only good while that list is
 * unchanged. Outcomes that need the player, such as deaths, are shown as dialogs whose confirm
 * callbacks do the actual removal later.
 */
using System;
using System.Collections.Generic;
using IxraTor.Core;
using IxraTor.Utilities;
using UnityEngine;

/// <summary>
/// Runs as a LogicModuleBase and serves IPeopleEvent; other code reaches it through
/// GameMgr.Get&lt;IPeopleEvent&gt;(), which PeopleEat itself uses to call RecoverMood.
/// </summary>
public class PeopleEvent : LogicModuleBase, IPeopleEvent
{
    /// <summary>
    /// Cleared by SetDriver before each handover attempt.
    /// </summary>
    private bool _tempswitch;

    /// <summary>
    /// Must run before any CalcChara or CalcEquip call, because InitDics fills the maps those
    /// methods index with no fallback. Four callbacks repeat every game hour and PeoplePay every 24
    /// hours; PeopleDrive and DriverUpdate carry the Drive tag, PeopleUpdate the Default tag, and
    /// CalPeopleDeath uses the overload without a tag.
    /// </summary>
    public override void Init()
    {
        base.Init();
        InitDics();
        GameMgr.Get<IGameTimer>().RegisterTimeRepeat(PeopleUpdate, GameDateTime.ByHours(1), GameTimerFuncTag.Default);
        GameMgr.Get<IGameTimer>().RegisterTimeRepeat(PeopleDrive, GameDateTime.ByHours(1), GameTimerFuncTag.Drive);
        // DriverUpdate takes no time argument and returns nothing, so the lambda adapts it to the
        // callback shape and returns true like the other callbacks.
        GameMgr.Get<IGameTimer>().RegisterTimeRepeat(time => { DriverUpdate(); return true; }, GameDateTime.ByHours(1), GameTimerFuncTag.Drive);
        GameMgr.Get<IGameTimer>().RegisterTimeRepeat(CalPeopleDeath, GameDateTime.ByHours(1));
        GameMgr.Get<IGameTimer>().RegisterTimeRepeat(PeoplePay, GameDateTime.ByHours(24));
    }
    /// <summary>
    /// Buff effect handlers keyed by effect name, filled by InitDics and called by CalcChara; each
    /// receives a list whose first element is the number parsed from the table string.
    /// </summary>
    public Dictionary<string, Func<List<int>, Personal, int>> DciC = new Dictionary<string, Func<List<int>, Personal, int>>();
    /// <summary>
    /// Equipment effect handlers keyed by effect name, filled by InitDics and called by CalcEquip
    /// with the same one-number list convention.
    /// </summary>
    public Dictionary<string, Func<List<int>, Personal, int>> DciE = new Dictionary<string, Func<List<int>, Personal, int>>();
    /// <summary>
    /// Makes two backward passes over NowPeople: the first rolls death from injury, the second runs
    /// auto eating and drinking and checks death from hunger or thirst. A death only opens a
    /// dialog; the member stays in NowPeople until the confirm callback removes them by the
    /// captured id. Returns 1 on every path.
    /// </summary>
    public int PeopleDeath()   //成员的死亡系统
    {
        if (MonoSingleton<App.Common.Data>.Instance.Get<PeopleData>().NowPeople.Count > 0)
        {
            for (int i = MonoSingleton<App.Common.Data>.Instance.Get<PeopleData>().NowPeople.Count - 1; i >= 0; i--)
            {
                // PeopleState 1 marks an injured member; CurePeople, FixPeople and
                // SelfCityCurePeople set it back to 0, and the raw-food path in PeopleEat sets it
                // to 1.
                if (MonoSingleton<App.Common.Data>.Instance.Get<PeopleData>().NowPeople[i].PeopleState == 1)
                {
                    // Protection window: DeathTime is treated as hours (times 60 against
                    // TotalMinutes), so with DeathTime 48 a member hurt 30 hours ago is skipped
                    // this tick and no roll is made.
                    if ((GameMgr.Get<IGameTimer>().GetNow() - MonoSingleton<App.Common.Data>.Instance.Get<PeopleData>().NowPeople[i].HurtTime).TotalMinutes < (Logic.SurfaceParameter.DeathTime * 60))
                    {
                        Debug.Log("受伤保护时间");
                        continue;
                    }
                    // Holds the number of hours since the injury as a double; it grows every hour
                    // while the roll below stays in a fixed band, so the chance of death rises the
                    // longer the injury lasts.
                    var SurvivalRate = (GameMgr.Get<IGameTimer>().GetNow() - MonoSingleton<App.Common.Data>.Instance.Get<PeopleData>().NowPeople[i].HurtTime).TotalMinutes / 60;
                    // Unity's integer Random.Range excludes the upper bound, so the roll is 96 to
                    // 191. Worked case: injured 120 hours, a roll of 110 kills and a roll of 150
                    // spares the member this hour; past 191 hours every roll kills unless a
                    // tranquilizer is equipped.
                    int DeathRate = UnityEngine.Random.Range(96, 192);
                    Debug.Log($"死亡概率{DeathRate}死亡概率{SurvivalRate}受伤的时间{MonoSingleton<App.Common.Data>.Instance.Get<PeopleData>().NowPeople[i].HurtTime}是否有镇定剂{MonoSingleton<App.Common.Data>.Instance.Get<PeopleData>().NowPeople[i].equipEffect.Tranquilizer}");
                    // Equipment with a Tranquilizer effect raises equipEffect.Tranquilizer in
                    // CalcEquip, and any count above 0 skips the death entirely no matter how many
                    // hours have passed.
                    if (SurvivalRate > DeathRate && MonoSingleton<App.Common.Data>.Instance.Get<PeopleData>().NowPeople[i].equipEffect.Tranquilizer == 0)
                    {
                        // Id and name are copied before the dialog opens so the callback does not
                        // depend on index i still pointing at this member when the player
                        // confirms.
                        int deadPersonId = MonoSingleton<App.Common.Data>.Instance.Get<PeopleData>().NowPeople[i].PeopleID;
                        string deadPersonName = MonoSingleton<App.Common.Data>.Instance.Get<PeopleData>().NowPeople[i].Name;
                        MonoSingleton<UIManager>.Instance.Open("DialogWindowUI", 0, "", new DialogWindowUI.DialogWindowUIArg(Singleton<Localization>.Instance.GetText("Key_SadStory"), String.Format(Singleton<Localization>.Instance.GetText("PeopleEvent_MemberDied"), deadPersonName), null, "Common_Confirm", () =>
                        {
                            // During a dungeon run the member is also taken out of the dungeon
                            // party and the dungeon UI is told to refresh; the people-manager
                            // deletion below runs whether or not a dungeon is active.
                            if (GameMgr.Get<IDungeonCityManager>().CheckInDungeon())
                            {
                                if (GameMgr.Get<IDungeonCityManager>().TryRemoveMemberById(deadPersonId, out _, out _))
                                {
                                    Singleton<MessageManager>.Instance.Get<DungeonMsg>().DispatchMessage(DungeonMsg.UpdateUI, this);
                                }
                            }
                            GameMgr.Get<IPeopleManager>().TryDeletePeople(deadPersonId);
                        }));
                    }
                }
            }

        }
        // Second pass, again from the end of the list; it feeds, waters or kills each member
        // according to the auto flags and how long they have been at their maximum.
        if (MonoSingleton<App.Common.Data>.Instance.Get<PeopleData>().NowPeople.Count > 0)
        {
            for (int i = MonoSingleton<App.Common.Data>.Instance.Get<PeopleData>().NowPeople.Count - 1; i >= 0; i--)
            {
                // Auto eating starts at 70% of the member's hunger maximum, before the starvation
                // clock starts at 100%; continue skips this member's starvation and thirst checks
                // for this hour.
                if (MonoSingleton<App.Common.Data>.Instance.Get<PeopleData>().NowPeople[i].Hungry >= HardCode.Get_People_Hungry_Max(MonoSingleton<App.Common.Data>.Instance.Get<PeopleData>().NowPeople[i]) * 0.7f && MainUI.AutoEat)
                {
                    PeopleEat(i);
                    continue;
                }
                // HungryTime is stamped by PeopleUpdate when hunger first reaches the maximum, so
                // the elapsed time here is how long the member has stayed at full hunger.
                if (MonoSingleton<App.Common.Data>.Instance.Get<PeopleData>().NowPeople[i].Hungry >= HardCode.Get_People_Hungry_Max(MonoSingleton<App.Common.Data>.Instance.Get<PeopleData>().NowPeople[i]))
                {
                    var time = GameMgr.Get<IGameTimer>().GetNow() - MonoSingleton<App.Common.Data>.Instance.Get<PeopleData>().NowPeople[i].HungryTime;
                    // HungerDeath is read as days: a value of 3 gives 3 * 60 * 24 = 4320 minutes,
                    // three full game days at maximum hunger before the starvation dialog.
                    int hungerrate = MonoSingleton<App.Common.Data>.Instance.TableAgent.GetInt("Base", "HungerDeath", "Value");
                    if (time.TotalMinutes > hungerrate * 60 * 24)
                    {
                        int deadPersonId = MonoSingleton<App.Common.Data>.Instance.Get<PeopleData>().NowPeople[i].PeopleID;
                        string deadPersonName = MonoSingleton<App.Common.Data>.Instance.Get<PeopleData>().NowPeople[i].Name;
                        MonoSingleton<UIManager>.Instance.Open("DialogWindowUI", 2, "", new DialogWindowUI.DialogWindowUIArg(Singleton<Localization>.Instance.GetText("Key_SadStory"), String.Format(Singleton<Localization>.Instance.GetText("PeopleEvent_MemberStarve"), deadPersonName), null, "Common_Confirm", () =>
                        {
                            if (GameMgr.Get<IDungeonCityManager>().CheckInDungeon())
                            {
                                if (GameMgr.Get<IDungeonCityManager>().TryRemoveMemberById(deadPersonId, out _, out _))
                                {
                                    Singleton<MessageManager>.Instance.Get<DungeonMsg>().DispatchMessage(DungeonMsg.UpdateUI, this);
                                }
                            }
                            GameMgr.Get<IPeopleManager>().TryDeletePeople(deadPersonId);
                        }));
                        // Ends this member's checks for the hour so the thirst check below is not
                        // reached after a starvation death has been raised.
                        continue;
                    }
                }
                // Thirst has no early 70% threshold: auto drinking only fires at the maximum, and
                // while auto drinking is on the thirst death timer is not checked.
                if (MonoSingleton<App.Common.Data>.Instance.Get<PeopleData>().NowPeople[i].Thirsty >= HardCode.Get_People_Thirsty_Max(MonoSingleton<App.Common.Data>.Instance.Get<PeopleData>().NowPeople[i]))
                {
                    if (MainUI.AutoDrink)
                    {
                        PeopleDrinkWater(i);
                        continue;
                    }
                    else
                    {
                        var time = GameMgr.Get<IGameTimer>().GetNow() - MonoSingleton<App.Common.Data>.Instance.Get<PeopleData>().NowPeople[i].ThirstyTime;
                        // Thirst death reuses the HungerDeath table value, measured from
                        // ThirstyTime, which PeopleUpdate stamps when thirst reaches its maximum.
                        int hungerrate = MonoSingleton<App.Common.Data>.Instance.TableAgent.GetInt("Base", "HungerDeath", "Value");
                        if (time.TotalMinutes > hungerrate * 60 * 24)
                        {
                            int deadPersonId = MonoSingleton<App.Common.Data>.Instance.Get<PeopleData>().NowPeople[i].PeopleID;
                            string deadPersonName = MonoSingleton<App.Common.Data>.Instance.Get<PeopleData>().NowPeople[i].Name;
                            MonoSingleton<UIManager>.Instance.Open("DialogWindowUI", 2, "", new DialogWindowUI.DialogWindowUIArg(Singleton<Localization>.Instance.GetText("Key_SadStory"), String.Format(Singleton<Localization>.Instance.GetText("PeopleEvent_MemberThirsty"), deadPersonName), null, "Common_Confirm", () =>
                            {
                                if (GameMgr.Get<IDungeonCityManager>().CheckInDungeon())
                                {
                                    if (GameMgr.Get<IDungeonCityManager>().TryRemoveMemberById(deadPersonId, out _, out _))
                                    {
                                        Singleton<MessageManager>.Instance.Get<DungeonMsg>().DispatchMessage(DungeonMsg.UpdateUI, this);
                                    }
                                }
                                GameMgr.Get<IPeopleManager>().TryDeletePeople(deadPersonId);
                            }));
                        }
                    }

                }
            }

        }

        return 1;
    }

    /// <summary>
    /// Timer callback registered in Init; ignores the time argument and the result of PeopleDeath
    /// and returns true.
    /// </summary>
    public bool CalPeopleDeath(GameDateTime time)
    {
        PeopleDeath();
        return true;
    }
    /// <summary>
    /// Resolves dismissing a car member: par[1] is the NowPeople index and par[0] enables the
    /// injury outcome, while Pro0, Pro1 and Pro2 are percentages compared against random rolls. The
    /// first passing check picks the outcome. The own-character refusal, the injury outcome and the
    /// infection outcome leave the member in NowPeople; every other outcome moves the member to
    /// AllPeople at once, before its dialog is confirmed.
    /// </summary>
    public void GetOffTheCar(int Pro0, int Pro1, int Pro2, int Pro3, List<int> par)
    {
        int i = par[1];
        Debug.Log(MonoSingleton<App.Common.Data>.Instance.Get<PeopleData>().NowPeople[i].PeopleID + "  " + i);
        var firedPerson = GameMgr.Get<IPeopleManager>().GetPeopleByID(MonoSingleton<App.Common.Data>.Instance.Get<PeopleData>().NowPeople[i].PeopleID);
        // The player's own character cannot be dismissed; only a notice is shown and nothing else
        // changes.
        if (firedPerson.IsYou)
        {
            MonoSingleton<UIManager>.Instance.Open("DialogWindowUI", 0, "", new DialogWindowUI.DialogWindowUIArg("Common_Inform",
                    Singleton<Localization>.Instance.GetText("PeopleEvent_FireLastGuy"), null, "Confirm_WoZhiDaoLe", () =>
                    {

                    }));
            return;
        }
        // Pro0 acts as the injury chance here: with Pro0 30 the roll of 0 to 99 passes 30 times in
        // 100.
        if (par[0] == 1 && Pro0 > UnityEngine.Random.Range(0, 100))
        {

            MonoSingleton<UIManager>.Instance.Open("DialogWindowUI", 2, "", new DialogWindowUI.DialogWindowUIArg("Common_Inform",
                                           $"{String.Format(Singleton<Localization>.Instance.GetText("PeopleEvent_FireInjury"), firedPerson.Name)}", null, "Confirm_WoZhiDaoLe", () =>
                                           {
                                           }));

        }
        else if (GameMgr.Get<IStateSceneManager>().TryGetParams("IVBias", out int bias) && bias > 0)
        {
            // Only reached when the scene state carries an IVBias parameter greater than 0; this
            // roll is compared with Pro1 for the infection outcome.
            var PIVBias = UnityEngine.Random.Range(0, 100);
            // The second roll is drawn from 0 to 99 - Pro0, narrowing its range: with Pro0 30 and
            // Pro2 50, a roll of 0 to 69 falls below 50 about 71% of the time.
            var PAddLoyalty = UnityEngine.Random.Range(0, (int)(100 - Pro0));
            Debug.Log($"{Pro1}   {PAddLoyalty}  {Pro0}");
            // Infection is tested first, so it takes precedence over the argue and take outcomes
            // whenever Pro1 beats its roll.
            if (Pro1 > PIVBias)
            {
                Debug.Log($"{Pro0}   {PIVBias}");
                MonoSingleton<UIManager>.Instance.Open("DialogWindowUI", 2, "", new DialogWindowUI.DialogWindowUIArg("Common_Inform",
            Singleton<Localization>.Instance.GetText("PeopleEvent_FireInInfection"), null, "Confirm_WoZhiDaoLe", () =>
            {
            }));
            }
            else if (Pro2 > PAddLoyalty)
            {
                MonoSingleton<UIManager>.Instance.Open("DialogWindowUI", 2, "", new DialogWindowUI.DialogWindowUIArg("Common_Inform",
                String.Format(Singleton<Localization>.Instance.GetText("PeopleEvent_FireArgue"), firedPerson.Name), null, Singleton<Localization>.Instance.GetText("PeopleEvent_FireSucceed"), () =>
                {
                    // The random injury only happens when the player confirms the dialog; the move
                    // out of NowPeople below runs immediately.
                    MonoSingleton<SystemEvent>.Instance.RandomPeopleInjurd();
                }));
                // The member is kept in AllPeople rather than deleted: it is appended there first,
                // then removed from NowPeople at index i.
                MonoSingleton<App.Common.Data>.Instance.Get<PeopleData>().AllPeople.Add(MonoSingleton<App.Common.Data>.Instance.Get<PeopleData>().NowPeople[i]);
                MonoSingleton<App.Common.Data>.Instance.Get<PeopleData>().NowPeople.RemoveAt(i);
            }
            else
            {

                MonoSingleton<UIManager>.Instance.Open("DialogWindowUI", 2, "", new DialogWindowUI.DialogWindowUIArg("Common_Inform",
                String.Format(Singleton<Localization>.Instance.GetText("PeopleEvent_FireTake"), firedPerson.Name), null, "Confirm_WoZhiDaoLe", () =>
                {
                    MonoSingleton<SystemEvent>.Instance.RandomMaterialLost();
                }));
                MonoSingleton<App.Common.Data>.Instance.Get<PeopleData>().AllPeople.Add(MonoSingleton<App.Common.Data>.Instance.Get<PeopleData>().NowPeople[i]);
                MonoSingleton<App.Common.Data>.Instance.Get<PeopleData>().NowPeople.RemoveAt(i);
            }


        }
        else
        {
            // Without an IVBias parameter, Pro0 becomes the chance that the member leaves taking
            // materials.
            if (Pro0 > UnityEngine.Random.Range(0, 100))
            {
                MonoSingleton<UIManager>.Instance.Open("DialogWindowUI", 2, "", new DialogWindowUI.DialogWindowUIArg("Common_Inform",
                String.Format(Singleton<Localization>.Instance.GetText("PeopleEvent_FireTake2"), firedPerson.Name), null, "Confirm_WoZhiDaoLe", () =>
                {
                    MonoSingleton<SystemEvent>.Instance.RandomMaterialLost();
                }));
            }
            else if (Pro2 > UnityEngine.Random.Range(0, (int)(100 - Pro0)))
            {
                Debug.Log($"概率{Pro1}  {Pro0}");
                // Reached when the Pro0 roll failed and Pro2 beats a roll of 0 to 99 - Pro0; the
                // money loss is applied only when this dialog is confirmed.
                MonoSingleton<UIManager>.Instance.Open("DialogWindowUI", 2, "", new DialogWindowUI.DialogWindowUIArg("Common_Inform",
                String.Format(Singleton<Localization>.Instance.GetText("PeopleEvent_FireMoney"), firedPerson.Name), null, "Confirm_WoZhiDaoLe", () =>
                {
                    int MoneyLoss = 0;
                    // The loss is the smaller of 100 and the current count of item 1006, so that
                    // count does not drop below zero here; the second dialog reports the amount
                    // actually taken.
                    if (GameMgr.Get<IItemManager>().GetGoods(1006).GoodsCout >= 100)
                    {
                        MoneyLoss = 100;
                    }
                    else
                    {
                        MoneyLoss = GameMgr.Get<IItemManager>().GetGoods(1006).GoodsCout;
                    }
                    GameMgr.Get<IItemManager>().GetGoods(1006).GoodsCout -= MoneyLoss;
                    MonoSingleton<UIManager>.Instance.Open("DialogWindowUI", 2, "", new DialogWindowUI.DialogWindowUIArg("Common_Inform",
                $"{String.Format(Singleton<Localization>.Instance.GetText("PeopleEvent_FireGiveMoney"), MoneyLoss)}", null, "Confirm_WoZhiDaoLe", () =>
                {

                }));
                }));
            }
            else
            {

                MonoSingleton<UIManager>.Instance.Open("DialogWindowUI", 2, "", new DialogWindowUI.DialogWindowUIArg("Common_Inform",
                String.Format(Singleton<Localization>.Instance.GetText("PeopleEvent_FireFinally"), firedPerson.Name), null, "Confirm_WoZhiDaoLe", () =>
                {
                }));

            }
            // All three outcomes of the branch without IVBias end with the member moved from
            // NowPeople to AllPeople.
            MonoSingleton<App.Common.Data>.Instance.Get<PeopleData>().AllPeople.Add(MonoSingleton<App.Common.Data>.Instance.Get<PeopleData>().NowPeople[i]);
            MonoSingleton<App.Common.Data>.Instance.Get<PeopleData>().NowPeople.RemoveAt(i);
        }
    }
    #region 成员相关待修整

    /// <summary>
    /// Daily callback that only acts in pay mode. Each paid member in the car and in every self
    /// city gets one more day in leftPayDays, and at 30 days PayPeople settles a month; car members
    /// are passed with isCar true and city members with false, which decides how an unpaid member
    /// leaves.
    /// </summary>
    private bool PeoplePay(GameDateTime time)
    {
        if (MonoSingleton<App.Common.Data>.Instance.Get<MapDatas>().GameModes.PayMode)
        {
            foreach (var item in MonoSingleton<App.Common.Data>.Instance.Get<PeopleData>().NowPeople)
            {
                if (item.payData.needPay)
                {
                    // PayPeople resets leftPayDays to 0 only when Pay is above 0; with a Pay of 0
                    // the counter stays at 30 or more and PayPeople is reached every following day
                    // but returns at once.
                    item.payData.leftPayDays++;
                    if (item.payData.leftPayDays >= 30)
                    {
                        PayPeople(item, true);
                    }
                }
            }
            // Walks the city objects in SelfCities.Values and settles the members that
            // GetCityPeople returns for each.
            foreach (var cityId in MonoSingleton<App.Common.Data>.Instance.Get<CurrentSelfCityData>().SelfCities.Values)
            {
                foreach (var item in cityId.GetCityPeople())
                {
                    if (item.payData.needPay)
                    {
                        item.payData.leftPayDays++;
                        if (item.payData.leftPayDays >= 30)
                        {
                            PayPeople(item, false);
                        }
                    }
                }
            }
        }



        return true;
    }

    /// <summary>
    /// Settles one pay period. prePayMonth is a balance of months paid ahead and is decremented
    /// first: 0 or more means the month was covered and only a hint is shown, below 0 means wages
    /// are owed. When owed, CheckPay prices the debt; with autoPay the request runs at once,
    /// otherwise the player is asked, and on failure a dialog leads to ownMoney, where the member
    /// demands a lump sum or leaves.
    /// </summary>
    public void PayPeople(Personal p, bool isCar)
    {
        // Members without pay or with a Pay of 0 or less return here, which also keeps the money /
        // Pay division in CheckPay from dividing by zero.
        if (!p.payData.needPay || p.Pay <= 0)
            return;

        // Example: prePayMonth 2 drops to 1 and only the paid-in-advance hint appears; prePayMonth
        // 0 drops to -1 and the owed path below runs.
        p.payData.leftPayDays = 0;
        p.payData.prePayMonth--;
        if (p.payData.prePayMonth < 0)
        {
            // checkMinus true lets CheckPay cover several owed months in one payment when money
            // allows; cost feeds the dialog text below.
            var req = CheckPay(p, out var cost, out var mood, true);
            // Runs after the request's failure callback and the player's confirm. It locates the
            // self city and job that hold this member, then rolls whether the member demands a
            // lump sum or only complains.
            System.Action ownMoney = () =>
            {
                string selfcity = null;
                CityJob job = null;
                // Finds the city key and job whose personal is this member; break only ends the
                // innermost loop, so scanning continues and a later match would replace an earlier
                // one. For car members nothing matches and both stay null; the car paths below
                // never read them.
                foreach (var city in MonoSingleton<App.Common.Data>.Instance.Get<CurrentSelfCityData>().SelfCities)
                {
                    foreach (var jobs in city.Value.CityJobs.Values)
                    {
                        foreach (var j in jobs)
                        {
                            if (p == j.personal)
                            {
                                selfcity = city.Key;
                                job = j;
                                break;
                            }
                        }
                    }

                }
                // The chance grows with the debt: prePayMonth -1 gives a threshold of 0, so the
                // demand never happens; -2 gives 50%; -3 or lower is certain.
                if (UnityEngine.Random.Range(0, 100) < -(p.payData.prePayMonth + 1) * 50)
                {
                    // The demand is 15 months of pay per month owed: Pay 10 with prePayMonth -2
                    // gives 2 * 10 * 15 = 300.
                    int specialCost = -p.payData.prePayMonth * p.Pay * 15;
                    // The leaving outcome, shared by the refuse button and by both
                    // not-enough-money paths. Car members split 40/40/20 between taking materials,
                    // taking money and simply leaving, then move from NowPeople to AllPeople; city
                    // members may take goods from their city store, then their job slot is
                    // emptied.
                    Action run = () =>
                        {
                            if (isCar)//属于汽车
                            {
                                int pro1 = UnityEngine.Random.Range(0, 100);
                                if (pro1 < 40)
                                {

                                    MonoSingleton<UIManager>.Instance.Open("DialogWindowUI", 2, "", new DialogWindowUI.DialogWindowUIArg("Common_Inform",
                                    string.Format(Singleton<Localization>.Instance.GetText("PeopleEvent_WageFire"), p.Name), null, "Confirm_WoZhiDaoLe", () =>
                                    {
                                        MonoSingleton<SystemEvent>.Instance.RandomMaterialLost();
                                    }));
                                }
                                else if (pro1 < 80)
                                {

                                    MonoSingleton<UIManager>.Instance.Open("DialogWindowUI", 2, "", new DialogWindowUI.DialogWindowUIArg("Common_Inform",
                                    string.Format(Singleton<Localization>.Instance.GetText("PeopleEvent_WageFire"), p.Name), null, "Confirm_WoZhiDaoLe", () =>
                                    {
                                        int MoneyLoss = 0;
                                        // The money taken is a roll of 500 to 999, capped at what
                                        // is held, and is only applied when the first dialog is
                                        // confirmed.
                                        var ran = UnityEngine.Random.Range(500, 1000);
                                        var mon = GameMgr.Get<IItemManager>().GetGoods(1006);
                                        if (mon.GoodsCout >= ran)
                                        {
                                            MoneyLoss = ran;
                                        }
                                        else
                                        {
                                            MoneyLoss = mon.GoodsCout;
                                        }
                                        mon.GoodsCout -= MoneyLoss;
                                        MonoSingleton<UIManager>.Instance.Open("DialogWindowUI", 2, "", new DialogWindowUI.DialogWindowUIArg("Common_Inform",
                                        $"{String.Format(Singleton<Localization>.Instance.GetText("PeopleEvent_WageMoneyLost"), MoneyLoss)}", null, "Confirm_WoZhiDaoLe", () =>
                                        {

                                        }));
                                    }));

                                }
                                else
                                {

                                    MonoSingleton<UIManager>.Instance.Open("DialogWindowUI", 2, "", new DialogWindowUI.DialogWindowUIArg("Common_Inform",
                                    String.Format(Singleton<Localization>.Instance.GetText("PeopleEvent_FireFinally"), p.Name), null, "Confirm_WoZhiDaoLe", () =>
                                    {

                                    }));

                                }
                                // The move happens as soon as run executes, regardless of when the
                                // dialogs are confirmed.
                                MonoSingleton<App.Common.Data>.Instance.Get<PeopleData>().NowPeople.Remove(p);
                                MonoSingleton<App.Common.Data>.Instance.Get<PeopleData>().AllPeople.Add(p);
                            }
                            else//属于城市
                            {
                                // The city key is split on '_': its second part goes where
                                // SelfCityCurePeople passes cityId and its first where it passes
                                // mapId. Goods are taken only on a 50% roll with a found store
                                // holding at least one item stack; otherwise only the run-away
                                // message is shown.
                                if (UnityEngine.Random.Range(0, 100) < 50 && GameMgr.Get<ICityManager>().TryGetCityModule(int.Parse(selfcity.Split('_')[1]), int.Parse(selfcity.Split('_')[0]), out GoodsStore goodsStore) && goodsStore.storeData.items.Count > 0)
                                {
                                    StockInfo dropStock = new StockInfo();
                                    Items item = goodsStore.storeData.items[UnityEngine.Random.Range(0, goodsStore.storeData.items.Count)];
                                    // One random stack loses 100 / Weight units, at least 1 and at
                                    // most the whole stack: weight 20 loses 5, weight 300 loses 1.
                                    var loss = UnityEngine.Mathf.Clamp(100 / item.Weight, 1, item.GoodsCout);
                                    item.GoodsCout -= loss;
                                    // dropStock only records the loss for the second dialog's
                                    // text; the store data is changed directly and then refreshed.
                                    dropStock.Add(item.ID, loss);
                                    goodsStore.storeData.Refresh();
                                    MonoSingleton<UIManager>.Instance.Open("DialogWindowUI", 2, "", new DialogWindowUI.DialogWindowUIArg("Common_Inform",
                                    string.Format(Singleton<Localization>.Instance.GetText("PeopleEvent_WageFire"), p.Name), null, "Confirm_WoZhiDaoLe", () =>
                                    {
                                        MonoSingleton<UIManager>.Instance.Open("DialogWindowUI", 0, "", new DialogWindowUI.DialogWindowUIArg("Common_Inform",
                                                       string.Format(Singleton<Localization>.Instance.GetText("BattleManager_LostThing"), dropStock.ToString("Objects")), null, "Common_Confirm", () =>
                                                       {

                                                       }));

                                    }));

                                }
                                else
                                {
                                    MonoSingleton<UIManager>.Instance.Open("DialogWindowUI", 2, "", new DialogWindowUI.DialogWindowUIArg("Common_Inform",
                                        String.Format(Singleton<Localization>.Instance.GetText("PeopleEvent_WageRun"), p.Name), null));
                                }
                                // City members are appended to AllPeople but, unlike car members,
                                // not removed from NowPeople here; the job slot is emptied
                                // instead.
                                MonoSingleton<App.Common.Data>.Instance.Get<PeopleData>().AllPeople.Add(p);
                                // The chained assignment sets both PeopleDrunk and PeopleState to
                                // 0 before the job drops its reference, so the member leaves
                                // uninjured and sober.
                                job.personal.PeopleState = job.personal.PeopleDrunk = 0;
                                job.personal = null;
                                // Jobs with a craft restart their output timer from now using the
                                // craft's Time column in minutes; jobs with craftId -1 keep
                                // theirs.
                                if (job.craftId != -1)
                                {
                                    job.nextOutputTime = GameMgr.Get<IGameTimer>().GetNow() +
                             GameDateTime.ByMinutes(MonoSingleton<App.Common.Data>.Instance.TableAgent.GetInt("SelfCityCraft", job.craftId.ToString(), "Time"));
                                }
                                Singleton<MessageManager>.Instance.Get<UIMsg>().DispatchMessage(UIMsg.UpdateCityInfo, this);
                            }
                        };
                    // Two buttons: the first tries to pay specialCost, the second runs the leaving
                    // outcome straight away.
                    MonoSingleton<UIManager>.Instance.Open("DialogWindowUI", 0, "", new DialogWindowUI.DialogWindowUIArg("Common_Inform",
                    string.Format(Singleton<Localization>.Instance.GetText("PeopleEvent_WageHold"), p.Name, -p.payData.prePayMonth, specialCost), null, new List<string> { Singleton<Localization>.Instance.GetText("Confirm_HaoBa"), Singleton<Localization>.Instance.GetText("Confirm_ZaiJian") }, new List<Action> {
                        ()=>{
                                if(isCar)
                                {
                                    // Car members pay from the count of item 1006 with >=, and
                                    // success sets prePayMonth to 0, clearing every owed month at
                                    // once.
                                    if (GameMgr.Get<IItemManager>().GetGoodsCout(1006)>= specialCost)
                                    {
                                        MonoSingleton<UIManager>.Instance.Open("DialogWindowUI", 0, "", new DialogWindowUI.DialogWindowUIArg("Common_Inform",
                        string.Format(Singleton<Localization>.Instance.GetText("PeopleEvent_WageMoneyLost"), specialCost), null));
                                        p.payData.prePayMonth = 0;
                                        GameMgr.Get<IItemManager>().AddGoods(1006,-specialCost);
                                    }
                                    else
                                    {
                                        MonoSingleton<UIManager>.Instance.Open("DialogWindowUI", 0, "", new DialogWindowUI.DialogWindowUIArg("Common_Inform",
                                        Singleton<Localization>.Instance.GetText("PeopleEvent_NoWage"), null, "Common_Confirm", run));
                                    }
                                }
                                else
                                {
                                    // City members pay from item 1006 in that city's store and
                                    // need strictly more than specialCost; if the store lookup
                                    // fails, this button changes nothing.
                                    if (GameMgr.Get<ICityManager>().TryGetCityModule(int.Parse(selfcity.Split('_')[1]), int.Parse(selfcity.Split('_')[0]), out GoodsStore goodsStore))
                                    {
                                        var money = goodsStore.storeData.items.Find((Items i) => i.ID == 1006);
                                        if (money !=null && money.GoodsCout > specialCost)
                                        {
                                            money.GoodsCout -= specialCost;
                                            goodsStore.storeData.Refresh();
                                            p.payData.prePayMonth = 0;
                                            MonoSingleton<UIManager>.Instance.Open("DialogWindowUI", 0, "", new DialogWindowUI.DialogWindowUIArg("Common_Inform",
                        string.Format(Singleton<Localization>.Instance.GetText("PeopleEvent_GearCityLost"), specialCost), null));
                                        }
                                        else
                                        {
                                            MonoSingleton<UIManager>.Instance.Open("DialogWindowUI", 0, "", new DialogWindowUI.DialogWindowUIArg("Common_Inform",
                                            Singleton<Localization>.Instance.GetText("PeopleEvent_GearCityLack"), null, "Common_Confirm", run));
                                        }
                                    }



                                }
                        },run}));
                }
                else
                {
                    // The demand roll failed: only the months held back are reported, the debt
                    // stays, and the next cycle lowers prePayMonth again, raising the demand
                    // chance.
                    MonoSingleton<UIManager>.Instance.Open("DialogWindowUI", 0, "", new DialogWindowUI.DialogWindowUIArg("Common_Inform",
                        String.Format(Singleton<Localization>.Instance.GetText("PeopleEvent_HoldTime"), p.Name, -p.payData.prePayMonth), null));

                }
            };
            // With autoPay, Confirm is given a success and a failure callback and the action it
            // returns is invoked at once, so the outcome is decided inside this call.
            if (p.payData.autoPay)
            {
                req.Confirm(() =>
                {
                    Singleton<MessageManager>.Instance.Get<HintType>().DispatchMessage(HintType.CommonHint, this, new HintMessage(string.Format(Singleton<Localization>.Instance.GetText("PeopleEvent_WagePaidCredit"), p.Name, cost)));
                }, () =>
                {
                    MonoSingleton<UIManager>.Instance.Open("DialogWindowUI", 0, "", new DialogWindowUI.DialogWindowUIArg("Common_Inform",
                        string.Format(Singleton<Localization>.Instance.GetText("PeopleEvent_WageCreditLack"), p.Name), null, "Common_Confirm", ownMoney));


                })();
            }
            else
            {
                // Without autoPay, the action returned by Confirm is the dialog's confirm action,
                // so payment is only attempted after the player confirms.
                MonoSingleton<UIManager>.Instance.Open("DialogWindowUI", 0, "", new DialogWindowUI.DialogWindowUIArg("Common_Inform",
                    string.Format(Singleton<Localization>.Instance.GetText("PeopleEvent_WageCreditNeed"), cost, p.Name), null, "Common_Confirm", "Common_Cancel",

                    req.Confirm(() =>
                    {
                        Singleton<MessageManager>.Instance.Get<HintType>().DispatchMessage(HintType.CommonHint, this, new HintMessage(Singleton<Localization>.Instance.Format("PeopleEvent_WagePaidCredit", new[] { p.Name, cost.ToString() })));
                    }, () =>
                    {
                        MonoSingleton<UIManager>.Instance.Open("DialogWindowUI", 0, "", new DialogWindowUI.DialogWindowUIArg("Common_Inform",
                        Singleton<Localization>.Instance.GetText("PeopleEvent_CreditLack"), null, "Common_Confirm", ownMoney));

                    })));
            }
        }
        else
        {
            // Month already prepaid: nothing is charged and only a hint is dispatched.
            Singleton<MessageManager>.Instance.Get<HintType>().DispatchMessage(HintType.CommonHint, this, new HintMessage(String.Format(Singleton<Localization>.Instance.GetText("PeopleEvent_PayAdvance"), p.Name)));
        }

    }
    /// <summary>
    /// Hourly tick for each car member: hunger and thirst rise toward their maxima, mood drifts
    /// with driving, weather, map state and company, drunkenness decays, and reaching the mood
    /// maximum triggers a stress burst. Mood climbs toward that burst, so the reductions from
    /// RecoverMood with negative values are what hold it off.
    /// </summary>
    private bool PeopleUpdate(GameDateTime time)
    {
        foreach (var a in MonoSingleton<App.Common.Data>.Instance.Get<PeopleData>().NowPeople)
        {
            // Members with status 12 never get hungrier or thirstier here; FoodLastDays leaves
            // them out of food use as well.
            if (a.Hungry < HardCode.Get_People_Hungry_Max(a) && !a.characterEffect.SpecialEffect.status.Contains(12))
            {
                a.Hungry += MonoSingleton<App.Common.Data>.Instance.TableAgent.GetInt("Base", "HungerUp" + (MonoSingleton<App.Common.Data>.Instance.Get<MapDatas>().GameModes.EasyMode ? "Easy" : ""), "Value");
                // Easy mode reads the HungerUpEasy row instead of HungerUp. HungryTime is stamped
                // only on reaching the cap, starting the starvation clock PeopleDeath reads; later
                // hours skip this block since hunger is no longer below the maximum, so the stamp
                // is not refreshed.
                if (a.Hungry >= HardCode.Get_People_Hungry_Max(a))
                {
                    a.Hungry = HardCode.Get_People_Hungry_Max(a);
                    a.HungryTime = GameMgr.Get<IGameTimer>().GetNow();
                }
                // Floors hunger at 0 in case the table value is negative.
                if (a.Hungry <= 0)
                {
                    a.Hungry = 0;
                }
            }

            // Same scheme for thirst with the ThirstyUp or ThirstyUpEasy row, stamping ThirstyTime
            // for the thirst death clock.
            if (a.Thirsty < HardCode.Get_People_Thirsty_Max(a) && !a.characterEffect.SpecialEffect.status.Contains(12))
            {
                a.Thirsty += MonoSingleton<App.Common.Data>.Instance.TableAgent.GetInt("Base", "ThirstyUp" + (MonoSingleton<App.Common.Data>.Instance.Get<MapDatas>().GameModes.EasyMode ? "Easy" : ""), "Value");
                if (a.Thirsty >= HardCode.Get_People_Thirsty_Max(a))
                {
                    a.Thirsty = HardCode.Get_People_Thirsty_Max(a);
                    a.ThirstyTime = GameMgr.Get<IGameTimer>().GetNow();
                }
                if (a.Thirsty <= 0)
                {
                    a.Thirsty = 0;
                }
            }

            // Mood only drifts while sober and not above the maximum; drunk members get the flat
            // DrunkDown reduction below instead.
            if (a.Mood <= HardCode.Get_People_Mood_Max(a) && a.PeopleDrunk <= 0)
            {

                if (a.Identity == 1 && !GameMgr.Get<IGameTimer>().IsStop)
                {
                    a.Mood += Logic.SurfaceParameter.DriverMood;
                }

                a.Mood += Logic.SurfaceParameter.PeopleMood;
                // Weather ids 2 and 3 add the member's RainEffect, except on underground maps.
                a.Mood += (MonoSingleton<App.Common.Data>.Instance.Get<WeatherData>().NowWeather.allweather.id == 2 ||
                            MonoSingleton<App.Common.Data>.Instance.Get<WeatherData>().NowWeather.allweather.id == 3) &&
                            GameMgr.Get<IMapSystem>().GetCurrentMap().mapType != MapTypeEnum.Underground ? a.characterEffect.MoodEffect.RainEffect : 0;

                // PlainEffect is added outside CityState and subtracted inside it.
                a.Mood += (GameMgr.Get<IStateSceneManager>().GetCommandState() != "CityState" ? 1 : -1) * a.characterEffect.MoodEffect.PlainEffect;
                // These Contains calls take a predicate, so each effect is added once if at least
                // one other member of the same or a different gender is present, not once per such
                // member.
                if (MonoSingleton<App.Common.Data>.Instance.Get<PeopleData>().NowPeople.Contains(person => person.PeopleID != a.PeopleID && person.Gender == a.Gender))
                {
                    a.Mood += a.characterEffect.MoodEffect.SameGenderEffect;
                }
                if (MonoSingleton<App.Common.Data>.Instance.Get<PeopleData>().NowPeople.Contains(person => person.PeopleID != a.PeopleID && person.Gender != a.Gender))
                {
                    a.Mood += a.characterEffect.MoodEffect.DifferentGenderEffect;
                }
            }

            if (a.PeopleDrunk > 0)
            {
                a.Mood -= MonoSingleton<App.Common.Data>.Instance.TableAgent.GetInt("Base", "DrunkDown", "Value");

            }
            // The vehicle buff applies each hour to every member, drunk or not, before mood is
            // floored at 0.
            a.Mood += MonoSingleton<App.Common.Data>.Instance.Get<AutoData>()._autoMain._buffEffect.Mood;
            if (a.Mood < 0)
            {
                a.Mood = 0;
            }
            // At the maximum, a dungeon run hands the member to TryMemberBreakDown; elsewhere mood
            // drops by a third of the maximum (maximum 90 drops by 30) and confirming the dialog
            // tries event 9208.
            if (a.Mood >= HardCode.Get_People_Mood_Max(a))
            {
                if (GameMgr.Get<IDungeonCityManager>().CheckInDungeon())
                {
                    if (GameMgr.Get<IDungeonCityManager>().TryMemberBreakDown(a.PeopleID))
                    {
                        Singleton<MessageManager>.Instance.Get<DungeonMsg>().DispatchMessage(DungeonMsg.UpdateUI, this);
                    }
                }
                else
                {
                    a.Mood -= HardCode.Get_People_Mood_Max(a) / 3;
                    MonoSingleton<UIManager>.Instance.Open("DialogWindowUI", 0, "", new DialogWindowUI.DialogWindowUIArg("Common_Inform",
                        string.Format(Singleton<Localization>.Instance.GetText("PeopleEvent_StressBurst"), a.Name), null, "Confirm_WoZhiDaoLe", () =>
                        {
                            GameMgr.Get<IEventManager>().TryEvent(9208);
                        }));
                }

            }
            if (a.Mood <= 0)
            {
                a.Mood = 0;
            }
            // Only the vehicle buff changes fatigue here; driving fatigue comes from PeopleDrive.
            a.Fatigue += MonoSingleton<App.Common.Data>.Instance.Get<AutoData>()._autoMain._buffEffect.Fatigue;
            if (a.Fatigue < 0)
            {
                a.Fatigue = 0;
            }


            if (a.PeopleDrunk > 0)
            {
                // Sobering is DrunkDown scaled up by DisDrinkSpeed percent: DrunkDown 10 with
                // DisDrinkSpeed 50 removes round(10 * 1.5) = 15 per hour, floored at 0.
                a.PeopleDrunk -= Mathf.RoundToInt(MonoSingleton<App.Common.Data>.Instance.TableAgent.GetInt("Base", "DrunkDown", "Value") * ((a.characterEffect.SpecialEffect.DisDrinkSpeed / 100f) + 1f));
                Debug.Log("DDDDDDD    " + a.PeopleDrunk);

                if (a.PeopleDrunk < 0)
                {
                    a.PeopleDrunk = 0;

                }
            }
            else
            {
                a.PeopleDrunk = 0;
            }
        }




        return true;
    }
    /// <summary>
    /// Hourly Drive-tagged tick: the driver (Identity 1) gains at least 1 fatigue per hour and may
    /// get the night-driving mood effect, every other member gains 0 or 1, and everyone is capped
    /// at their fatigue maximum.
    /// </summary>
    private bool PeopleDrive(GameDateTime time)
    {

        foreach (var a in MonoSingleton<App.Common.Data>.Instance.Get<PeopleData>().NowPeople)
        {
            if (a.Identity == 1)
            {
                // Example: DriverFatigue 5, Body 3 and buff 0 give 2; a Body of 8 would give -3,
                // raised to the floor of 1.
                int driveFatigue = Logic.SurfaceParameter.DriverFatigue - a.Body + MonoSingleton<App.Common.Data>.Instance.Get<AutoData>()._autoMain._buffEffect.DriverFatigueEffect;
                driveFatigue = driveFatigue < 1 ? 1 : driveFatigue;
                a.Fatigue += driveFatigue;
                // The night-driving effect applies when NowEnvironmental is 2 and the current map
                // is not underground.
                a.Mood += MonoSingleton<App.Common.Data>.Instance.GetSomethingData().NowEnvironmental == 2 && GameMgr.Get<IMapSystem>().GetCurrentMap().mapType != MapTypeEnum.Underground ? a.characterEffect.MoodEffect.DriveNightEffect : 0;
            }
            else
            {
                // Clamped to 0..1: passengers whose Body is at least PeopleFatigue gain nothing,
                // all others gain exactly 1.
                int peopleFatigue = Logic.SurfaceParameter.PeopleFatigue - a.Body;
                if (peopleFatigue <= 0)
                {
                    peopleFatigue = 0;
                }
                if (peopleFatigue >= 1)
                {
                    peopleFatigue = 1;
                }
                a.Fatigue += peopleFatigue;
            }

            if (a.Fatigue >= HardCode.Get_People_Fatigue_Max(a))
            {
                a.Fatigue = HardCode.Get_People_Fatigue_Max(a);
            }
        }



        return true;
    }

    /// <summary>
    /// 司机状态变化迭代
    /// 方便人物状态变化事件触发响应
    /// </summary>
    public void DriverUpdate()
    {

        // The first pass keeps only the first member with Identity 1 as driver and demotes any
        // others to 0, so at most one driver remains. With none, animation mode is turned off and
        // driving and time stop.
        bool hasDriver = false;

        foreach (var item in MonoSingleton<App.Common.Data>.Instance.Get<PeopleData>().NowPeople)
        {
            if (item.Identity == 1)
            {
                if (!hasDriver)
                {
                    hasDriver = true;
                }
                else
                {
                    item.Identity = 0;
                    continue;
                }
            }
        }

        if (!hasDriver)
        {
            MonoSingleton<App.Common.Data>.Instance.AniMode = false;
            GameMgr.Get<IMapSystem>().StopDriveAndTime();

        }

        if (hasDriver)
        {
            // The second pass checks the driver's condition in priority order: injured, drunk,
            // tired past 70%, fully tired, then hunger and thirst. Most branches end with break,
            // so at most one handover is handled per call.
            foreach (var item in MonoSingleton<App.Common.Data>.Instance.Get<PeopleData>().NowPeople)
            {
                if (item.Identity == 1 && item.PeopleState == 1)
                {
                    // With auto change and a candidate, SetDriver hands over and the loop ends;
                    // otherwise the hurt notice appears and the driver steps down. This branch
                    // does not stop driving; the next DriverUpdate finds no driver and stops it.
                    if (MainUI.AutoChange)
                    {
                        SetDriver(FindCanDrivePeople());
                        if (FindCanDrivePeople() != -1)
                        {
                            break;
                        }
                    }
                    MonoSingleton<UIManager>.Instance.Open("DialogWindowUI", 0, "", new DialogWindowUI.DialogWindowUIArg("Common_Inform",
                        Singleton<Localization>.Instance.GetText("PeopleEvent_DriverHurt"), null, "Confirm_WoZhiDaoLe", () =>
                        {

                        }));
                    item.Identity = 0;
                    break;
                }
                else if (item.Identity == 1 && item.PeopleDrunk > 0)
                {
                    // Same handling for a drunk driver; any PeopleDrunk above 0 counts as drunk.
                    if (MainUI.AutoChange)
                    {
                        SetDriver(FindCanDrivePeople());
                        if (FindCanDrivePeople() != -1)
                        {
                            break;
                        }
                    }
                    MonoSingleton<UIManager>.Instance.Open("DialogWindowUI", 0, "", new DialogWindowUI.DialogWindowUIArg("Common_Inform",
                        Singleton<Localization>.Instance.GetText("PeopleEvent_DriverDrunk"), null, "Confirm_WoZhiDaoLe", () =>
                        {

                        }));
                    item.Identity = 0;
                    break;
                }
                else if (item.Identity == 1 && item.Fatigue >= HardCode.Get_People_Fatigue_Max(item) * 0.7 && MainUI.AutoChange && FindCanDrivePeople() != -1)
                {
                    // The early swap at 70% fatigue happens only with auto change on and a
                    // candidate available; otherwise the driver keeps going until the full-fatigue
                    // branch.
                    SetDriver(FindCanDrivePeople());
                    break;
                }
                else if (item.Identity == 1 && item.Fatigue >= HardCode.Get_People_Fatigue_Max(item))
                {
                    // Full fatigue: auto change tries a swap and ends here without stopping when a
                    // candidate exists or AutoRest is on. Without auto change but with auto eat,
                    // the first status 12 member at full fatigue gets 50 of item 1002 through
                    // DrinkOil and the method returns.
                    if (MainUI.AutoChange)
                    {
                        SetDriver(FindCanDrivePeople());
                        if (FindCanDrivePeople() != -1 || MainUI.AutoRest)
                        {
                            break;
                        }
                    }
                    else if (MainUI.AutoEat)
                    {
                        for (int i = 0; i < MonoSingleton<App.Common.Data>.Instance.Get<PeopleData>().NowPeople.Count; i++)
                        {
                            if (MonoSingleton<App.Common.Data>.Instance.Get<PeopleData>().NowPeople[i].characterEffect.SpecialEffect.status.Contains(12) && MonoSingleton<App.Common.Data>.Instance.Get<PeopleData>().NowPeople[i].Fatigue >= HardCode.Get_People_Fatigue_Max(MonoSingleton<App.Common.Data>.Instance.Get<PeopleData>().NowPeople[i]))
                            {
                                DrinkOil(i, 50);
                                return;
                            }
                        }

                    }
                    // Reached when no handover happened: the driver steps down, driving and time
                    // stop and the map window closes.
                    item.Identity = 0;
                    MonoSingleton<UIManager>.Instance.Open("DialogWindowUI", 0, "", new DialogWindowUI.DialogWindowUIArg("Common_Inform",
                        MainUI.AutoChange ? Singleton<Localization>.Instance.GetText("PeopleEvent_AllTired") : Singleton<Localization>.Instance.GetText("PeopleEvent_DriverTired"),
                        null, "Confirm_WoZhiDaoLe", () =>
                        {

                        }));
                    GameMgr.Get<IMapSystem>().StopDriveAndTime();
                    NewMapUI.Close();
                    break;
                }
                else if (item.Hungry >= HardCode.Get_People_Hungry_Max(item))
                {
                    // This branch is taken for any member at maximum hunger, not only the driver.
                    // A hungry driver with auto eat triggers PeopleEat(-1), which feeds the first
                    // member at half hunger or more, not necessarily this one.
                    if (item.Identity == 1)
                    {
                        if (MainUI.AutoEat)
                        {
                            PeopleEat(-1);
                            break;
                        }
                        item.Identity = 0;
                        MonoSingleton<UIManager>.Instance.Open("DialogWindowUI", 0, "", new DialogWindowUI.DialogWindowUIArg("Common_Inform",
                            Singleton<Localization>.Instance.GetText("PeopleEvent_DriverHungry"), null, "Confirm_WoZhiDaoLe", () =>
                            {

                            }));
                        GameMgr.Get<IMapSystem>().StopDriveAndTime();
                        NewMapUI.Close();
                        break;
                    }
                    else if (MainUI.AutoEat)
                    {
                        // A hungry passenger with auto eat is fed without ending the loop, so
                        // later members are still checked.
                        PeopleEat(-1);
                    }
                }
                // A separate if rather than part of the chain above, so thirst is checked for
                // every member the chain did not break on.
                if (item.Thirsty >= HardCode.Get_People_Thirsty_Max(item))
                {
                    if (item.Identity == 1)
                    {
                        if (MainUI.AutoDrink)
                        {
                            PeopleDrinkWater(-1);
                            break;
                        }
                        item.Identity = 0;
                        MonoSingleton<UIManager>.Instance.Open("DialogWindowUI", 0, "", new DialogWindowUI.DialogWindowUIArg("Common_Inform",
                            Singleton<Localization>.Instance.GetText("PeopleEvent_DriverThirsty"), null, "Confirm_WoZhiDaoLe", () =>
                            {

                            }));
                        GameMgr.Get<IMapSystem>().StopDriveAndTime();
                        NewMapUI.Close();
                        break;
                    }
                    else if (MainUI.AutoDrink)
                    {
                        PeopleDrinkWater(-1);
                    }

                }
            }
        }



    }

    /// <summary>
    /// Tries to cure the injured member at index i with one unit of item. Returns true when a hook
    /// took over, the member was not injured, or the cure succeeded; returns false when the cure
    /// roll fails or the time step is refused, and in that last case nothing is used up.
    /// </summary>
    public bool CurePeople(int i, Items item)
    {
        // 确保物品特性存在，以便展示UI的时候，治疗有 0%  0s  100% 概率
        if (!item.Characteristic.ContainsKey("CureSuccess"))
            item.Characteristic["CureSuccess"] = 0;
        if (!item.Characteristic.ContainsKey("CureTime"))
            item.Characteristic["CureTime"] = 0;


        var people = MonoSingleton<App.Common.Data>.Instance.Get<PeopleData>().NowPeople[i];

        // Hook listeners can set willReturn to take over the action; FixPeople, DrinkPeople,
        // PeopleDrinkWater, DrinkOil and PeopleEat use the same guard.
        var arg = new HookArg(HookType.Cure, people, item);
        Singleton<MessageManager>.Instance.Get<HookType>().DispatchMessage(HookType.Hook, this, arg);
        if (arg.willReturn)
        {
            return true;
        }

        if (people.PeopleState == 0)//说明这个人没有受伤
        {
            MonoSingleton<UIManager>.Instance.Open("DialogWindowUI", 0, "", new DialogWindowUI.DialogWindowUIArg("Common_Inform",
                                              $"{String.Format(Singleton<Localization>.Instance.GetText("PeopleEvent_NotInjured"), people.Name)}", null, "Common_Confirm", () =>
                                              {

                                              }));
            return true;
        }
        // A CureTime of 0 cures at once; otherwise StepMinute advances the clock by CureTime
        // minutes with the OnlyNoDrive tag and the cure proceeds only when it returns true.
        if (Mathf.RoundToInt(item.Characteristic["CureTime"]) == 0 || GameMgr.Get<IGameTimer>().StepMinute(Mathf.RoundToInt(item.Characteristic["CureTime"]), GameTimerFuncTag.OnlyNoDrive, true))
        {
            AudioControl.Instance.PlaySound("Event/Cure", 1f);
            GameMgr.Get<IItemManager>().AddGoods(item.ID, -1);
            // CureSuccess is a percentage: 60 succeeds about 60 times in 100. The item is used up
            // whether the roll succeeds or fails.
            if (UnityEngine.Random.Range(0f, 100f) < item.Characteristic["CureSuccess"])
            {
                people.PeopleState = 0;
                MonoSingleton<UIManager>.Instance.Open("DialogWindowUI", 0, "", new DialogWindowUI.DialogWindowUIArg("Common_Inform",
                                                  $"{String.Format(Singleton<Localization>.Instance.GetText("PeopleEvent_InjuryTreat"), people.Name)}", null, "Common_Confirm", () =>
                                           {

                                           }));
                return true;
            }
            else
            {
                MonoSingleton<UIManager>.Instance.Open("DialogWindowUI", 0, "", new DialogWindowUI.DialogWindowUIArg("Common_Inform",
                                                 $"{String.Format(Singleton<Localization>.Instance.GetText("PeopleEvent_InjuryStill"), people.Name)}", null, "Common_Confirm", () =>
                                          { }));
            }
        }
        return false;
    }
    /// <summary>
    /// 建设配置页面的治疗
    /// </summary>
    /// <returns></returns>
    public bool SelfCityCurePeople(int cityId, int mapId, Personal personal, bool money)
    {
        // Cures a member from a city's resources without checking whether they are injured: with
        // money true the price is the SelfCityCureMoney table value from the shared money,
        // otherwise a status 12 member costs 500 of item 1006 from the city store and anyone else
        // one unit of item 1012. Returns false with no change when the store is missing or the
        // price cannot be met.
        if (GameMgr.Get<ICityManager>().TryGetCityModule(cityId, mapId, out GoodsStore store))
        {
            if (money)
            {
                if (MonoSingleton<App.Common.Data>.Instance.Get<ItemData>().Money >= MonoSingleton<App.Common.Data>.Instance.TableAgent.GetInt("Base", "SelfCityCureMoney", "Value"))
                {
                    personal.PeopleState = 0;
                    MonoSingleton<App.Common.Data>.Instance.Get<ItemData>().Money -= MonoSingleton<App.Common.Data>.Instance.TableAgent.GetInt("Base", "SelfCityCureMoney", "Value");
                    return true;
                }
            }
            else
            {
                if (personal.characterEffect.SpecialEffect.status.Contains(12))
                {
                    if (store.storeData.GetItemCount(1006) >= 500)
                    {
                        personal.PeopleState = 0;

                        store.storeData.Add(1006, -500);
                        store.storeData.Refresh();
                        return true;
                    }
                }
                else
                {
                    if (store.storeData.GetItemCount(1012) > 0)
                    {

                        personal.PeopleState = 0;
                        store.storeData.Add(1012, -1);
                        store.storeData.Refresh();
                        return true;
                    }
                }
            }

        }


        return false;
    }

    /// <summary>
    /// 修理血量
    /// </summary>
    /// <param name="value"></param>
    /// <param name="hero"></param>
    public void FixPeople(int value, int hero)
    {
        // Heals the member at index hero by paying value units of item 1006; a hook can take over
        // first, and with too little of the item only a failure dialog appears. Unlike CurePeople
        // there is no roll and no check that the member was injured.
        var people = MonoSingleton<App.Common.Data>.Instance.Get<PeopleData>().NowPeople[hero];

        var arg = new HookArg(HookType.FixPeople, people, value);
        Singleton<MessageManager>.Instance.Get<HookType>().DispatchMessage(HookType.Hook, this, arg);
        if (arg.willReturn)
        {
            return;
        }

        if (GameMgr.Get<IItemManager>().GetGoodsCout(1006) < value)
        {
            MonoSingleton<UIManager>.Instance.Open("DialogWindowUI", 0, "", new DialogWindowUI.DialogWindowUIArg("Common_Failure",
                                             $"{Singleton<Localization>.Instance.GetText("PeopleEvent_LackGear")}", null, "Common_Confirm", () =>
                                             {

                                             }));
            return;
        }
        GameMgr.Get<IItemManager>().GetGoods(1006).GoodsCout -= value;
        people.PeopleState = 0;//说明这个人没有受伤
    }

    /// <summary>
    /// 成员饮酒回复饥饿和精神值
    /// </summary>
    /// <param name="i"></param>
    /// <param name="item"></param>
    public void DrinkPeople(int i, Items item)
    {
        // Gives the drink item to member i. It refuses while the member is already drunk, passes
        // Food items to PeopleEat, and refuses members with buff 7080; otherwise mood changes by
        // the item's MoodReduce and the member's PresentEffect, the drunk counter is set from
        // DrinkTime and one unit is used.
        var people = MonoSingleton<App.Common.Data>.Instance.Get<PeopleData>().NowPeople[i];

        var arg = new HookArg(HookType.Drink, people, item);
        Singleton<MessageManager>.Instance.Get<HookType>().DispatchMessage(HookType.Hook, this, arg);
        if (arg.willReturn)
        {
            return;
        }

        if (people.PeopleDrunk > 0)
        {
            MonoSingleton<UIManager>.Instance.Open("DialogWindowUI", 0, "", new DialogWindowUI.DialogWindowUIArg("Common_Inform",
                                              $"{String.Format(Singleton<Localization>.Instance.GetText("PeopleEvent_NoMoreDrink"), people.Name)}", null, "Common_Confirm", () =>
                                              {

                                              }));
            return;
        }
        if (item is Food)
        {
            PeopleEat(i, item);
            return;
        }

        if (people.PeopleBuff.Contains(pair => pair.Value.Buffid == 7080))
        {
            MonoSingleton<UIManager>.Instance.Open("DialogWindowUI", 0, "", new DialogWindowUI.DialogWindowUIArg("Common_Inform",
                                             $"{Singleton<Localization>.Instance.GetText("PeopleEvent_MinorsDrink")}", null, "Common_Confirm", () =>
                                             {

                                             }));
            return;
        }

        // 防止报错
        if (!item.Characteristic.ContainsKey("MoodReduce"))
            item.Characteristic["MoodReduce"] = 0;
        if (!item.Characteristic.ContainsKey("DrinkTime"))
            item.Characteristic["DrinkTime"] = 0;

        AudioControl.Instance.PlaySound("Event/Eat", 1f);
        // MoodReduce 15 and PresentEffect 5 give round(-15 + 5) = -10, after which mood is floored
        // at 0.
        people.Mood += Mathf.RoundToInt(-item.Characteristic["MoodReduce"] + people.characterEffect.MoodEffect.PresentEffect);
        if (people.Mood < 0)
        {
            people.Mood = 0;
        }
        Singleton<MessageManager>.Instance.Get<HintType>().DispatchMessage(HintType.CommonHint, this, new HintMessage(string.Format(Singleton<Localization>.Instance.GetText("PeopleEvent_Drink"), people.Name,
                                                                                                                            item.Name)));
        // DrinkTime becomes the drunk counter that PeopleUpdate decays each hour and that
        // FindCanDrive and DriverUpdate treat as unfit to drive.
        MonoSingleton<App.Common.Data>.Instance.Get<PeopleData>().NowPeople[i].PeopleDrunk = Mathf.RoundToInt(item.Characteristic["DrinkTime"]);
        GameMgr.Get<IItemManager>().AddGoods(item.ID, -1);
    }


    /// <summary>
    /// 成员吃食物语音条
    /// </summary>
    public void PeopleEat(int hero)
    {


        // -1 means feed the first member whose hunger is at least half the maximum, found by
        // FindHungryPeople.
        if (hero == -1)
        {
            hero = FindHungryPeople();
        }
        Personal people = MonoSingleton<App.Common.Data>.Instance.Get<PeopleData>().NowPeople[hero];

        // Candidates are every item in foods plus every ordinary item tagged Food; the list is a
        // copy, so the removals below leave the inventory lists alone.
        List<Items> foodsHave = new List<Items>(MonoSingleton<App.Common.Data>.Instance.Get<ItemData>().foods);
        // 加入非食物类的食物，从而被热食先吃掉
        foreach (var item in MonoSingleton<App.Common.Data>.Instance.Get<ItemData>().items)
        {
            if (item.tags.Contains("Food"))
            {
                foodsHave.Add(item);
            }
        }

        // 排除不被自动吃的食物
        for (int i = 0; i < foodsHave.Count; i++)
        {
            // Drops item 16000 and items marked ItemBuff_DontAutoEat from automatic eating; --i
            // re-checks the index the next element has just moved into.
            if (foodsHave[i].ID == 16000 || foodsHave[i].Characteristic.ContainsKey("ItemBuff_DontAutoEat"))
            {
                foodsHave.RemoveAt(i);
                --i;
            }
        }

        // 排序食物，优先食用没有负面影响的食物
        if (foodsHave.Count > 0)
        {
            // Order: Food instances first, then item 1007, then by MoodReduce, with non-negative
            // values before negative ones, non-negative ascending and negative from nearest zero
            // downward; equal MoodReduce falls back to smaller HungryReduce first. Example:
            // MoodReduce 5, 0, -3, -10 sorts to 0, 5, -3, -10.
            foodsHave.Sort((Items a, Items b) =>
            {
                float aHungryReduce, bHungryReduce, aMoodReduce, bMoodReduce;

                Food foodA = a as Food, foodB = b as Food;

                if (foodA == null)
                {
                    // Missing keys are added to the item's own Characteristic with 0, so sorting
                    // changes the non-Food items permanently.
                    if (!a.Characteristic.ContainsKey("HungryReduce"))
                        a.Characteristic.Add("HungryReduce", 0);
                    if (!a.Characteristic.ContainsKey("MoodReduce"))
                        a.Characteristic.Add("MoodReduce", 0);
                    aHungryReduce = a.Characteristic["HungryReduce"];
                    aMoodReduce = a.Characteristic["MoodReduce"];
                }
                else
                {
                    aHungryReduce = foodA.HungryReduce;
                    aMoodReduce = foodA.MoodReduce;
                }

                if (foodB == null)
                {
                    if (!b.Characteristic.ContainsKey("HungryReduce"))
                        b.Characteristic.Add("HungryReduce", 0);
                    if (!b.Characteristic.ContainsKey("MoodReduce"))
                        b.Characteristic.Add("MoodReduce", 0);
                    bHungryReduce = b.Characteristic["HungryReduce"];
                    bMoodReduce = b.Characteristic["MoodReduce"];
                }
                else
                {
                    bHungryReduce = foodB.HungryReduce;
                    bMoodReduce = foodB.MoodReduce;
                }

                // 优先食用 Food 类的食物
                if (foodA == null != (foodB == null))
                    return (foodA == null).CompareTo(foodB == null);

                // 优先食用稀粥  稀粥必须被最先吃掉
                if ((a.ID == 1007) != (b.ID == 1007))
                    return -(a.ID == 1007).CompareTo(b.ID == 1007);

                if (aMoodReduce == bMoodReduce)
                {
                    return aHungryReduce.CompareTo(bHungryReduce);
                }

                if (aMoodReduce >= 0 && bMoodReduce >= 0)
                {
                    return aMoodReduce.CompareTo(bMoodReduce);
                }

                if (aMoodReduce < 0 && bMoodReduce < 0)
                {
                    return -aMoodReduce.CompareTo(bMoodReduce);
                }

                // Mixed signs: false sorts before true, so the item with non-negative MoodReduce
                // goes first.
                return (aMoodReduce < 0).CompareTo((bMoodReduce < 0));
            });
            // Only the first item after sorting is eaten, one unit per call.
            PeopleEat(hero, foodsHave[0]);
        }
        else
        {
            MonoSingleton<UIManager>.Instance.Open("DialogWindowUI", 0, "", new DialogWindowUI.DialogWindowUIArg("Common_Warning",
                                                $"{Singleton<Localization>.Instance.GetText("PeopleEvent_NoFood")}", null, "Common_Confirm", () =>
                                                {

                                                }));
            // Running out turns auto eat off, so later hourly ticks stop feeding until the player
            // turns it back on.
            MainUI.AutoEat = false;
        }
    }
    /// <summary>
    /// 成员饮用水
    /// </summary>
    /// <param name="hero"></param>
    public void PeopleDrinkWater(int hero)
    {

        // -1 means water the first member at maximum thirst, found by FindThirstyPeople.
        if (hero == -1)
        {
            hero = FindThirstyPeople();
        }
        Personal people = MonoSingleton<App.Common.Data>.Instance.Get<PeopleData>().NowPeople[hero];

        var arg = new HookArg(HookType.DrinkWater, people);
        Singleton<MessageManager>.Instance.Get<HookType>().DispatchMessage(HookType.Hook, this, arg);
        if (arg.willReturn)
        {
            return;
        }

        // One unit of item 1000 resets thirst fully to 0 however thirsty the member was; with none
        // left, auto drinking is switched off.
        if (GameMgr.Get<IItemManager>().GetGoodsCout(1000) > 0)
        {
            GameMgr.Get<IItemManager>().GetGoods(1000).GoodsCout--;
            people.Thirsty = 0;
            Singleton<MessageManager>.Instance.Get<HintType>().DispatchMessage(HintType.CommonHint, this, new HintMessage(string.Format(Singleton<Localization>.Instance.GetText("PeopleEvent_DrinkWater"), people.Name)));
            AudioControl.Instance.PlaySound("Event/Eat", 1f);
        }
        else
        {

            //没有水的提示
            MonoSingleton<UIManager>.Instance.Open("DialogWindowUI", 0, "", new DialogWindowUI.DialogWindowUIArg("Common_Warning",
                                               $"{Singleton<Localization>.Instance.GetText("PeopleEvent_NoWater")}", null, "Common_Confirm", () =>
                                        {

                                        }));
            MainUI.AutoDrink = false;
        }


    }


    /// <summary>
    /// 成员补充油
    /// </summary>
    /// <param name="hero"></param>
    public void DrinkOil(int hero, int value)
    {
        // Refuels member hero with value units of item 1002; each unit removes 2 fatigue, so the
        // 50 used by DriverUpdate, FindCanDrivePeople and PeopleEat removes 100.
        var people = MonoSingleton<App.Common.Data>.Instance.Get<PeopleData>().NowPeople[hero];
        var arg = new HookArg(HookType.DrinkOil, people, value);
        Singleton<MessageManager>.Instance.Get<HookType>().DispatchMessage(HookType.Hook, this, arg);
        if (arg.willReturn)
        {
            return;
        }

        if (GameMgr.Get<IItemManager>().GetGoodsCout(1002) < value)
        {
            // Short of item 1002: confirming the dialog turns off both auto eat and auto change.
            MonoSingleton<UIManager>.Instance.Open("DialogWindowUI", 0, "", new DialogWindowUI.DialogWindowUIArg("Common_Failure",
                                               $"{Singleton<Localization>.Instance.GetText("PeopleEvent_LackGas")}", null, "Common_Confirm", () =>
                                               {
                                                   MainUI.AutoEat = false;
                                                   MainUI.AutoChange = false;
                                               }));
            return;
        }
        GameMgr.Get<IItemManager>().GetGoods(1002).GoodsCout -= value;

        people.Fatigue -= value * 2;
        Singleton<MessageManager>.Instance.Get<HintType>().DispatchMessage(HintType.CommonHint, this, new HintMessage(string.Format(Singleton<Localization>.Instance.GetText("PeopleEvent_DrinkGas"), people.Name)));
    }
    /// <summary>
    /// 成员吃东西
    /// </summary>
    /// <param name="hero"></param>
    /// <param name="item"></param>
    public void PeopleEat(int hero, Items item)
    {

        // Feeds one unit of item to member hero and applies hunger, thirst, fatigue and mood
        // changes. Status 12 members are refuelled through DrinkOil instead and keep the item.
        // Food instances use their own fields and the cases for item 16000, wine, human meat,
        // coffee, water and salty taste; other items read HungryReduce and MoodReduce from
        // Characteristic. The EatFood event fires only when a unit was eaten.
        Personal people = MonoSingleton<App.Common.Data>.Instance.Get<PeopleData>().NowPeople[hero];

        if (people.characterEffect.SpecialEffect.status.Contains(12))
        {
            DrinkOil(hero, 50);
            Singleton<MessageManager>.Instance.Get<HintType>().DispatchMessage(HintType.CommonHint, this, new HintMessage(string.Format(Singleton<Localization>.Instance.GetText("PeopleEvent_DoNotEat"),
                                                                                                                                people.Name)));
            return;
        }

        // 事件兼容
        var arg = new HookArg(HookType.Eat, people, item);
        Singleton<MessageManager>.Instance.Get<HookType>().DispatchMessage(HookType.Hook, this, arg);
        if (arg.willReturn)
        {
            return;
        }

        if (item is Food food)
        {
            // crazy is rolled 0 to 99 for every Food but only read for item 16000, where 0 and 99
            // are the two 1-in-100 special outcomes.
            int crazy = UnityEngine.Random.Range(0, 100);
            if (food.ID == 16000)  //是否是黑暗料理
            {
                // Members with buff 7005 or 7006 refuse item 16000 and nothing is consumed.
                if (people.PeopleBuff.Contains(pair => pair.Value.Buffid == 7006 || pair.Value.Buffid == 7005))// 老兵的判定
                {
                    MonoSingleton<UIManager>.Instance.Open("DialogWindowUI", 0, "", new DialogWindowUI.DialogWindowUIArg("Common_Inform",
                                                                       $"{String.Format(Singleton<Localization>.Instance.GetText("PeopleEvent_RefuseEat"), people.Name)}", null, "Common_Confirm", () =>
                                                                       {

                                                                       }));
                    return;
                }
            }

            int loss = 0;

            // Wine is refused while drunk or with buff 7080; otherwise the member's PresentEffect
            // is added to loss and the drunk counter jumps to the DrunkMax table value.
            if (food.tags.Contains("Wine"))//成员是否会喝酒
            {
                if (people.PeopleDrunk > 0)
                {
                    MonoSingleton<UIManager>.Instance.Open("DialogWindowUI", 0, "", new DialogWindowUI.DialogWindowUIArg("Common_Inform",
                                                      $"{String.Format(Singleton<Localization>.Instance.GetText("PeopleEvent_NoMoreDrink"), people.Name)}", null, "Common_Confirm", () =>
                                                      {

                                                      }));
                    return;
                }
                if (people.PeopleBuff.Contains(pair => pair.Value.Buffid == 7080))
                {
                    MonoSingleton<UIManager>.Instance.Open("DialogWindowUI", 0, "", new DialogWindowUI.DialogWindowUIArg("Common_Inform",
                                                 $"{Singleton<Localization>.Instance.GetText("PeopleEvent_MinorsDrink")}", null, "Common_Confirm", () =>
                                                 {

                                                 }));
                    return;
                }

                loss += people.characterEffect.MoodEffect.PresentEffect;
                people.PeopleDrunk = MonoSingleton<App.Common.Data>.Instance.TableAgent.GetInt("Base", "DrunkMax", "Value");
            }

            AudioControl.Instance.PlaySound("Event/Eat", 1f);
            string Value = "";
            if (food.ID == 16000)   //黑暗料理特殊情况
            {
                Value = String.Format(Singleton<Localization>.Instance.GetText("PeopleEvent_Eat"), people.Name, food.FullName);
                // crazy 0 clears hunger, mood and fatigue and sets HungryTime to a default
                // GameDateTime.
                if (crazy == 0)
                {
                    people.Hungry = 0;
                    people.HungryTime = new GameDateTime();
                    people.Mood = 0;
                    people.Fatigue = 0;
                    MonoSingleton<UIManager>.Instance.Open("DialogWindowUI", 2, "", new DialogWindowUI.DialogWindowUIArg("Common_Inform",
                                                      $"{String.Format(Singleton<Localization>.Instance.GetText("PeopleEvent_EatWow"), people.Name, food.FullName)}", null, "Common_Confirm", () =>
                                                      {

                                                      }));
                }
                else if (crazy == 99)
                {

                    // crazy 99 adds 30 hunger; RecoverMood(-10) caps its change at 0 and the
                    // direct +10 follows, so the net mood change is min(EatEffect, 10): EatEffect
                    // 4 gives +4, EatEffect 15 gives +10.
                    people.Hungry += 30;
                    MonoSingleton<UIManager>.Instance.Open("DialogWindowUI", 2, "", new DialogWindowUI.DialogWindowUIArg("Common_Inform",
                                                      $"{String.Format(Singleton<Localization>.Instance.GetText("PeopleEvent_EatEww"), people.Name, food.FullName)}", null, "Common_Confirm", () =>
                                                      {

                                                      }));
                    GameMgr.Get<IPeopleEvent>().RecoverMood(-10, people.PeopleID, 2);
                    people.Mood += 10;
                }
                else
                {
                    // Hunger falls by HungryReduce times the member's GetHungryRate, rounded.
                    people.Hungry -= Mathf.RoundToInt(food.HungryReduce * people.GetHungryRate());
                    people.HungryTime = new GameDateTime();
                    // （仅对食肉者特判：食用人类会斩断任何回复）
                    if (!people.characterEffect.SpecialEffect.status.Contains(11))
                    {
                        // 喜欢这个口味，回复心情提升 20%，不喜欢则直接叠加心情值
                        if (food.taste == people.Taste)
                        {
                            // A liked taste raises the relief by 20% and loss is subtracted:
                            // MoodReduce 10 with loss 0 gives RecoverMood(-12). Status 11 members
                            // get no mood change from this item.
                            GameMgr.Get<IPeopleEvent>().RecoverMood(Mathf.RoundToInt(-food.MoodReduce * 1.2f - loss), people.PeopleID, 2);
                        }
                        else
                        {
                            GameMgr.Get<IPeopleEvent>().RecoverMood(Mathf.RoundToInt(-food.MoodReduce - loss), people.PeopleID, 2);
                        }
                    }

                }
            }
            else
            {
                Value = String.Format(Singleton<Localization>.Instance.GetText("PeopleEvent_Eat"), people.Name, food.FullName);
                people.Hungry -= Mathf.RoundToInt(food.HungryReduce * people.GetHungryRate());
                people.HungryTime = new GameDateTime();
                // 动物特判，如果是人类肉类
                int moodReduce = food.MoodReduce;
                if (food.taste == people.Taste)
                {
                    moodReduce = Mathf.RoundToInt(food.MoodReduce * 1.2f);
                }
                // For human meat, status 10 members get no mood change, status 11 members get the
                // sign flipped, and others the normal value plus the bad-meal line; status 11
                // members also get no mood change from any other food.
                if (food.tags.Contains("HumanMeat"))
                {
                    if (people.characterEffect.SpecialEffect.status.Contains(10)) // 对食魂者
                    {
                        Value += Singleton<Localization>.Instance.GetText("PeopleEvent_HumanGood");
                        moodReduce = 0;
                    }
                    else if (people.characterEffect.SpecialEffect.status.Contains(11))// 对食肉者：改善心情
                    {
                        Value += Singleton<Localization>.Instance.GetText("PeopleEvent_HumanAmazing");
                        moodReduce = -moodReduce;
                    }
                    else
                    {
                        Value += Singleton<Localization>.Instance.GetText("PeopleEvent_HumanBad");
                    }
                }
                else if (people.characterEffect.SpecialEffect.status.Contains(11))// 对食肉者
                {
                    Value += Singleton<Localization>.Instance.GetText("PeopleEvent_FoodNoTaste");
                    moodReduce = 0;
                }

                // Coffee resets fatigue to 0 and water resets thirst to 0; a salty food without
                // the Water tag adds 20 thirst.
                if (food.tags.Contains("Coffee"))
                {
                    MonoSingleton<App.Common.Data>.Instance.Get<PeopleData>().NowPeople[hero].Fatigue = 0;
                    Value += Singleton<Localization>.Instance.GetText("PeopleEvent_FoodRefreshing");
                }
                if (food.tags.Contains("Water"))
                {
                    MonoSingleton<App.Common.Data>.Instance.Get<PeopleData>().NowPeople[hero].Thirsty = 0;
                    Value += Singleton<Localization>.Instance.GetText("PeopleEvent_FoodThirst");
                }
                else if (food.taste == "Salty")
                {
                    MonoSingleton<App.Common.Data>.Instance.Get<PeopleData>().NowPeople[hero].Thirsty += 20;
                }
                // Example: MoodReduce 10 with the liked taste gives moodReduce 12 and
                // RecoverMood(-12), before RecoverMood adds the member's EatEffect.
                GameMgr.Get<IPeopleEvent>().RecoverMood(Mathf.RoundToInt(-moodReduce), people.PeopleID, 2);
            }

            // The vehicle's EatFatigueEffect is passed negated, so a positive value lowers fatigue
            // through Logic.ChangeFatigue; the extra text is added whenever it is not 0.
            Logic.ChangeFatigue(ref people.Fatigue, -MonoSingleton<App.Common.Data>.Instance.Get<AutoData>()._autoMain._buffEffect.EatFatigueEffect, people);
            if (MonoSingleton<App.Common.Data>.Instance.Get<AutoData>()._autoMain._buffEffect.EatFatigueEffect != 0)
            {
                Value += Singleton<Localization>.Instance.GetText("PeopleEvent_FoodTable");
            }
            // Floors applied after all changes, since RecoverMood and the hunger subtraction above
            // do not clamp at 0.
            if (people.Fatigue < 0)
            {
                people.Fatigue = 0;
            }
            if (people.Mood < 0)
            {
                people.Mood = 0;
            }
            if (people.Hungry < 0)
            {
                people.Hungry = 0;
            }
            Singleton<MessageManager>.Instance.Get<HintType>().DispatchMessage(HintType.CommonHint, this, new HintMessage(Value));
            // The unit is taken from this Food object's count, then RefreshPackages is called.
            food.GoodsCout--;
            GameMgr.Get<IItemManager>().RefreshPackages();
            Debug.Log($"{people.Name}吃了{food.FullName}");
            if (food.ID == 16000)
            {
                Debug.Log($"黑暗料理奇效判定1d100 = {crazy}（为0过），{(crazy == 0 ? "奇迹发生了！" : "没有发生奇迹")}");
            }
            else
            {
                Debug.Log(food.taste == people.Taste ? "是喜欢的口味" : "不是喜欢的口味");
            }
        }
        else
        {
            AudioControl.Instance.PlaySound("Event/Eat", 1f);
            string Value = String.Format(Singleton<Localization>.Instance.GetText("PeopleEvent_Eat"), people.Name, item.Name);
            float moodReduce;
            // For non-Food items the mood rules only run when a MoodReduce entry exists, so a
            // Water tag on an item without one does not reset thirst.
            if (item.Characteristic.TryGetValue("MoodReduce", out moodReduce))
            {
                if (item.tags.Contains("Water"))
                {
                    MonoSingleton<App.Common.Data>.Instance.Get<PeopleData>().NowPeople[hero].Thirsty = 0;
                    Value += Singleton<Localization>.Instance.GetText("PeopleEvent_FoodThirst");
                }
                if (item.tags.Contains("HumanMeat"))
                {
                    if (people.characterEffect.SpecialEffect.status.Contains(10))
                    {
                        Value += Singleton<Localization>.Instance.GetText("PeopleEvent_HumanGood");
                        moodReduce = 0;
                    }
                    else if (people.characterEffect.SpecialEffect.status.Contains(11))// 对食肉者：改善心情
                    {
                        Value += Singleton<Localization>.Instance.GetText("PeopleEvent_HumanAmazing");
                        moodReduce = -moodReduce;
                    }
                    else
                    {
                        Value += Singleton<Localization>.Instance.GetText("PeopleEvent_HumanBad");
                    }
                }
                else if (people.characterEffect.SpecialEffect.status.Contains(11))// 对食肉者判定
                {
                    Value += Singleton<Localization>.Instance.GetText("PeopleEvent_HumanWant");
                    moodReduce = 0;
                }

                else if (moodReduce < 0f)
                {
                    // A negative MoodReduce marks a harmful item: status 9 members ignore its mood
                    // effect, others risk a raw-food injury with a chance of about |MoodReduce| in
                    // 89.
                    if (people.characterEffect.SpecialEffect.status.Contains(9))
                    {
                        moodReduce = 0;
                    }
                    else if (UnityEngine.Random.Range(1, 90) < Mathf.Abs(moodReduce)) //吃到生的食物概率
                    {
                        // Example: MoodReduce -30 triggers when Random.Range(1, 90), yielding 1 to
                        // 89, is below 30, which is 29 times in 89. The eating windows are closed
                        // before the dialog opens.
                        MonoSingleton<UIManager>.Instance.Close("EatFoodUI", "");
                        MonoSingleton<UIManager>.Instance.Close("HeroWindow", "");
                        MonoSingleton<UIManager>.Instance.Open("DialogWindowUI", 2, "", new DialogWindowUI.DialogWindowUIArg("Common_Inform",
                                                          $"{String.Format(Singleton<Localization>.Instance.GetText("PeopleEvent_RawFoodEat"), people.Name)}", null, "Common_Confirm", () =>
                                                          {
                                                              // The injury is set only on confirm and only if the
                                                              // member is not already injured, so an existing
                                                              // HurtTime and its protection window in PeopleDeath
                                                              // stay as they were.
                                                              if (people.PeopleState != 1)
                                                              {
                                                                  people.PeopleState = 1;//食用生食物同事吃了道具的效果还会受伤
                                                                  people.HurtTime = GameMgr.Get<IGameTimer>().GetNow();
                                                              }

                                                          }));
                    }
                }
                // Rounded, negated and passed as the mood change: MoodReduce -30 left unchanged
                // gives RecoverMood(30), while status 10 and status 11 members reach here with 0
                // or the flipped value.
                GameMgr.Get<IPeopleEvent>().RecoverMood(Mathf.RoundToInt(-Mathf.RoundToInt(moodReduce)), people.PeopleID, 2);
            }

            float hungryReduce;
            // HungryReduce works as for Food; items without it leave hunger and HungryTime
            // unchanged.
            if (item.Characteristic.TryGetValue("HungryReduce", out hungryReduce))
            {
                people.Hungry -= Mathf.RoundToInt(hungryReduce * people.GetHungryRate());
                people.HungryTime = new GameDateTime();
            }

            Logic.ChangeFatigue(ref people.Fatigue, -MonoSingleton<App.Common.Data>.Instance.Get<AutoData>()._autoMain._buffEffect.EatFatigueEffect, people);
            if (MonoSingleton<App.Common.Data>.Instance.Get<AutoData>()._autoMain._buffEffect.EatFatigueEffect != 0)
            {
                Value += Singleton<Localization>.Instance.GetText("PeopleEvent_FoodTable");
            }
            if (people.Fatigue < 0)
            {
                people.Fatigue = 0;
            }
            if (people.Mood < 0)
            {
                people.Mood = 0;
            }
            if (people.Hungry < 0)
            {
                people.Hungry = 0;
            }
            item.GoodsCout--;
            GameMgr.Get<IItemManager>().RefreshPackages();
            Singleton<MessageManager>.Instance.Get<HintType>().DispatchMessage(HintType.CommonHint, this, new HintMessage(Value));
        }
        Singleton<MessageManager>.Instance.Get<GlobleEvent>().DispatchMessage(GlobleEvent.EatFood, this, new EventArgs<Tuple<Personal, Items>>(new Tuple<Personal, Items>(people, item)));
        return;
    }



    /// <summary>
    /// 成员吃咖啡提精神项目
    /// </summary>
    /// <param name="hero"></param>
    public void PeopleCoffee(int hero)
    {
        // Uses one unit of item 1011 to reset the member's fatigue and thirst to 0; with none held
        // only a warning appears.
        int id = MonoSingleton<App.Common.Data>.Instance.Get<PeopleData>().NowPeople[hero].PeopleID;
        int value;
        value = 1;
        if (GameMgr.Get<IItemManager>().GetGoods(1011).GoodsCout < value)
        {
            MonoSingleton<UIManager>.Instance.Open("DialogWindowUI", 0, "", new DialogWindowUI.DialogWindowUIArg("Common_Warning",
                                     $"{Singleton<Localization>.Instance.GetText("PeopleEvent_NoCoffee")}", null, "Common_Confirm", () =>
                                     {
                                     }));
            return;
        }
        MonoSingleton<App.Common.Data>.Instance.Get<PeopleData>().NowPeople[hero].Fatigue = 0;
        MonoSingleton<App.Common.Data>.Instance.Get<PeopleData>().NowPeople[hero].Thirsty = 0;
        GameMgr.Get<IItemManager>().GetGoods(1011).GoodsCout -= value;
        Singleton<MessageManager>.Instance.Get<HintType>().DispatchMessage(HintType.CommonHint, this, new HintMessage(string.Format(Singleton<Localization>.Instance.GetText("PeopleEvent_DrinkCoffee"), MonoSingleton<App.Common.Data>.Instance.Get<PeopleData>().NowPeople[hero].Name)));
    }

    #endregion
    #region 车上等待修整

    public void AutoWait()
    {
        // Acts only with auto wait on and while WaitTime is not streaming time: a sandstorm with
        // the clock running above ground stops driving and time.
        if (!MainUI.AutoWait)
        {
            return;
        }
        if (WaitTime.TimeStreaming)
        {

            return;
        }
        if (MonoSingleton<App.Common.Data>.Instance.Get<WeatherData>().NowWeather.allweather.Name == "SandStorm" && !GameMgr.Get<IGameTimer>().IsStop && !GameMgr.Get<IStateSceneManager>().ParamsResult.GetIsUnderground())
        {
            GameMgr.Get<IMapSystem>().StopDriveAndTime();
        }

    }
    /// <summary>
    /// 手动换司机
    /// </summary>
    /// <param name="hero"></param>
    public void SetDriver(int hero)
    {
        // -1 means no candidate: both branches return without any change.
        if (hero == -1)
        {
            if (MainUI.AutoRest)
            {
                return;
            }
            else
            {
                return;
            }

        }
        // Cleared before the fatigue check, so it is cleared even when the handover is refused.
        _tempswitch = false;
        // A member at or above the fatigue maximum is refused with a dialog; otherwise
        // Logic.SetDriver makes the change.
        if (MonoSingleton<App.Common.Data>.Instance.Get<PeopleData>().NowPeople[hero].Fatigue >= HardCode.Get_People_Fatigue_Max(MonoSingleton<App.Common.Data>.Instance.Get<PeopleData>().NowPeople[hero]))
        {
            MonoSingleton<UIManager>.Instance.Open("DialogWindowUI", 0, "", new DialogWindowUI.DialogWindowUIArg("Common_Inform",
                $"{Singleton<Localization>.Instance.GetText("PeopleEvent_TiredToDrive")}", null, "Common_Confirm", () =>
                {
                }));
            return;
        }
        Logic.SetDriver(hero);
        hero = 0;
    }
    /// <summary>
    /// 在营地等待的方法   食物  主角  状态
    /// </summary>
    public void Sleep(int time)
    {
        // rate converts minutes of rest to hours: time 90 gives 1.5.
        float rate = time / 60f;
        foreach (var item in MonoSingleton<App.Common.Data>.Instance.Get<PeopleData>().NowPeople)
        {
            // Status 12 members recover no fatigue from rest and instead get RecoverMood(-10) with
            // their SleepEffect, capped so the change is at most 0.
            if (item.characterEffect.SpecialEffect.status.Contains(12))  // 对食油者：不会被回复疲劳
            {
                RecoverMood(-10, item.PeopleID, 1);
            }
            else
            {
                if (GameMgr.Get<IStateSceneManager>().GetCommandState().Equals("CampState"))
                {
                    // Camp rest removes three times (SleepRecoveryPeople + SleepReduce) per hour
                    // on top of the steps below. Example per hour in camp with SleepRecoveryPeople
                    // 10, SleepReduce 0, Comfort 5, ToCamp 1 and SleepCoverEffect 50: 30, then 5,
                    // then 5, 40 fatigue in total.
                    item.Fatigue -= (int)((Logic.SurfaceParameter.SleepRecoveryPeople + item.characterEffect.SpecialEffect.SleepReduce) * rate * 3);  // 车和营地疲劳减少的不一样 且考虑定数疲劳
                }
                item.Fatigue -= (int)(MonoSingleton<App.Common.Data>.Instance.Get<AutoData>()._autoMain.Comfort * rate);
                // The whole product is negated and scaled by SleepCoverEffect percent before
                // truncation, so it is added to fatigue below as a reduction.
                int recoverFatigue = (int)(-(((Logic.SurfaceParameter.SleepRecoveryPeople + item.characterEffect.SpecialEffect.SleepReduce) * MonoSingleton<App.Common.Data>.Instance.GetSomethingData().ToCamp * rate)) * MonoSingleton<App.Common.Data>.Instance.Get<AutoData>()._autoMain._buffEffect.SleepCoverEffect / 100);

                // Value 0 with type 1 adds only the member's SleepEffect, positive or negative,
                // since the cap at 0 applies only to negative values.
                RecoverMood(0, item.PeopleID, 1);

                item.Fatigue += recoverFatigue;
                // Fatigue is floored at 0 after all three reductions.
                item.Fatigue = Mathf.Max(0, item.Fatigue);
            }
        }



    }
    /// <summary>
    /// 成员睡觉恢复精神
    /// </summary>
    /// <param name="value"></param>
    public void RecoverMood(int value, int peopleID, int type)
    {

        // Applies a mood change to one member by PeopleID, or to every car member when peopleID is
        // -1, adding the member's character effect chosen by type 0 to 10; any other type, such as
        // the -1 CheckPay passes, adds nothing.
        foreach (var item in MonoSingleton<App.Common.Data>.Instance.Get<PeopleData>().NowPeople)
        {
            // Every member, targeted or not, is first capped at its mood maximum.
            item.Mood = Mathf.Min(item.Mood, HardCode.Get_People_Mood_Max(item));
            if (item.PeopleID == peopleID || peopleID == -1)
            {
                int totalEffect = 0;
                switch (type)
                {
                    case 0: totalEffect += item.characterEffect.MoodEffect.PlayEffect; break;
                    case 1: totalEffect += item.characterEffect.MoodEffect.SleepEffect; break;
                    case 2: totalEffect += item.characterEffect.MoodEffect.EatEffect; break;
                    case 3: totalEffect += item.characterEffect.MoodEffect.PresentEffect; break;
                    case 4: totalEffect += item.characterEffect.MoodEffect.HappyEffect; break;
                    case 5: totalEffect += item.characterEffect.MoodEffect.BattleEffect; break;
                    case 6: totalEffect += item.characterEffect.MoodEffect.RainEffect; break;
                    case 7: totalEffect += item.characterEffect.MoodEffect.DriveNightEffect; break;
                    case 8: totalEffect += item.characterEffect.MoodEffect.PlainEffect; break;
                    case 9: totalEffect += item.characterEffect.MoodEffect.SameGenderEffect; break;
                    case 10: totalEffect += item.characterEffect.MoodEffect.DifferentGenderEffect; break;
                }
                int recoverMood = totalEffect + value;
                // A negative value can be softened by the effect but not turned into an increase:
                // value -10 with effect +4 gives -6, value -2 with effect +5 gives 0. There is no
                // floor at 0 here; callers such as PeopleEat and DrinkPeople apply it.
                if (value < 0)
                    recoverMood = Mathf.Min(recoverMood, 0);
                item.Mood += recoverMood;
                item.Mood = Mathf.Min(item.Mood, HardCode.Get_People_Mood_Max(item));
            }


        }

    }

    /// <summary>
    /// 寻找还能开车的人用来自动换人
    /// </summary>
    /// <returns></returns>
    public int FindCanDrivePeople()
    {
        // 两档 一级是 也不累，没伤，不饿未喝酒
        if (FindCanDrive(0.7f) != -1)
        {

            // First tier: fit and below 70% fatigue. Each tier is searched once to test and again
            // to return, giving the same index because FindCanDrive changes nothing.
            return FindCanDrive(0.7f);

        }
        if (FindCanDrive(1f) != -1)
        {
            return FindCanDrive(1f);
        }

        // Last resort: the first status 12 member at full fatigue is refuelled with 50 of item
        // 1002 and the 100% tier is searched again, which may still return -1. Each call can use
        // up fuel this way, and DriverUpdate often calls this method twice in a row.
        for (int i = 0; i < MonoSingleton<App.Common.Data>.Instance.Get<PeopleData>().NowPeople.Count; i++)
        {
            if (MonoSingleton<App.Common.Data>.Instance.Get<PeopleData>().NowPeople[i].characterEffect.SpecialEffect.status.Contains(12) && MonoSingleton<App.Common.Data>.Instance.Get<PeopleData>().NowPeople[i].Fatigue >= HardCode.Get_People_Fatigue_Max(MonoSingleton<App.Common.Data>.Instance.Get<PeopleData>().NowPeople[i]))
            {
                // 对食油者：补充 50 油值后疲劳值小于上限 ，在能够补充油的情况下 ，优先补充油
                DrinkOil(i, 50);

                return FindCanDrive(1f);
            }
        }
        return -1;//一个都没找到

    }
    private int FindCanDrive(float Rate)
    {
        // Returns the first index whose fatigue is below Rate times the maximum, not injured,
        // sober, and either below full hunger or with auto eat on; -1 if none. The current driver
        // can be returned too.
        for (int i = 0; i < MonoSingleton<App.Common.Data>.Instance.Get<PeopleData>().NowPeople.Count; i++)
        {
            if (MonoSingleton<App.Common.Data>.Instance.Get<PeopleData>().NowPeople[i].Fatigue < HardCode.Get_People_Fatigue_Max(MonoSingleton<App.Common.Data>.Instance.Get<PeopleData>().NowPeople[i]) * Rate &&
                MonoSingleton<App.Common.Data>.Instance.Get<PeopleData>().NowPeople[i].PeopleState != 1 &&
                MonoSingleton<App.Common.Data>.Instance.Get<PeopleData>().NowPeople[i].PeopleDrunk == 0)
            {
                if (MainUI.AutoEat || MonoSingleton<App.Common.Data>.Instance.Get<PeopleData>().NowPeople[i].Hungry < HardCode.Get_People_Hungry_Max(MonoSingleton<App.Common.Data>.Instance.Get<PeopleData>().NowPeople[i]))
                {
                    return i;

                }


            }

        }
        return -1;
    }

    //自动修整用来切换司机
    /// <summary>
    /// 寻找还不累的人用来自动修整
    /// </summary>
    /// <returns></returns>
    private int FindNotTiredPeople()
    {

        // First member below 70% fatigue and not injured, ignoring drunkenness and hunger; -1 if
        // none.
        for (int i = 0; i < MonoSingleton<App.Common.Data>.Instance.Get<PeopleData>().NowPeople.Count; i++)
        {
            if (MonoSingleton<App.Common.Data>.Instance.Get<PeopleData>().NowPeople[i].Fatigue < HardCode.Get_People_Fatigue_Max(MonoSingleton<App.Common.Data>.Instance.Get<PeopleData>().NowPeople[i]) * 0.7 &&
                     MonoSingleton<App.Common.Data>.Instance.Get<PeopleData>().NowPeople[i].PeopleState != 1)
            {
                return i;
            }

        }
        return -1;
    }
    /// <summary>
    /// 寻找饥饿度超过一半的人
    /// </summary>
    /// <returns></returns>
    private int FindHungryPeople()
    {

        // First member at half the hunger maximum or more, not necessarily the hungriest; -1 if
        // none.
        for (int i = 0; i < MonoSingleton<App.Common.Data>.Instance.Get<PeopleData>().NowPeople.Count; i++)
        {
            if (MonoSingleton<App.Common.Data>.Instance.Get<PeopleData>().NowPeople[i].Hungry >= HardCode.Get_People_Hungry_Max(MonoSingleton<App.Common.Data>.Instance.Get<PeopleData>().NowPeople[i]) / 2)
            {
                return i;
            }

        }
        return -1;
    }
    /// <summary>
    /// 寻找口渴度满了的人
    /// </summary>
    /// <returns></returns>
    private int FindThirstyPeople()
    {

        for (int i = 0; i < MonoSingleton<App.Common.Data>.Instance.Get<PeopleData>().NowPeople.Count; i++)
        {
            // First member at the thirst maximum; -1 if none.
            if (MonoSingleton<App.Common.Data>.Instance.Get<PeopleData>().NowPeople[i].Thirsty >= HardCode.Get_People_Thirsty_Max(MonoSingleton<App.Common.Data>.Instance.Get<PeopleData>().NowPeople[i]))
            {
                return i;
            }

        }
        return -1;
    }
    #endregion

    #region 角色属性信息处理

    /// <summary>
    /// Maps effect names from table strings to handlers: DciC holds the buff handlers used by
    /// CalcChara, DciE the equipment handlers used by CalcEquip, and a name missing from the
    /// matching map throws when looked up. Clearing first lets this run again without
    /// Dictionary.Add throwing on duplicate keys.
    /// </summary>
    public void InitDics()
    {
        //  持续体状态的处理函数：
        DciC.Clear();
        DciC.Add("MoodPlayEffect", MoodPlayEffect);
        DciC.Add("MoodSleepEffect", MoodSleepEffect);
        DciC.Add("MoodEatEffect", MoodEatEffect);
        DciC.Add("MoodPresentEffect", MoodPresentEffect);
        DciC.Add("MoodHappyEffect", MoodHappyEffect);
        DciC.Add("MoodBattleEffect", MoodBattleEffect);
        DciC.Add("MoodRainEffect", MoodRainEffect);
        DciC.Add("MaxFatiguePlus", MaxFatiguePlus);
        DciC.Add("MaxHungerPlus", MaxHungerPlus);
        DciC.Add("MaxMoodPlus", MaxMoodPlus);
        DciC.Add("DriveSpeed", DriveSpeed);
        DciC.Add("DisDrinkSpeed", DisDrinkSpeed);
        DciC.Add("BarginRate", BarginRate);
        DciC.Add("SleepReduce", SleepReduce);
        DciC.Add("AptitudeType", AptitudeType);
        DciC.Add("MoodSameGenderEffect", MoodSameGenderEffect);
        DciC.Add("MoodDifferentGenderEffect", MoodDifferentGenderEffect);
        // SelfWolf is looked up as a buff but writes into equipEffect, as MutiplyDelighted does.
        DciC.Add("SelfWolf", SelfWolf);
        DciC.Add("MoodDriveNightEffect", MoodDriveNightEffect);
        DciC.Add("DriveNightSpeed", DriveNightSpeed);
        DciC.Add("MoodPlainEffect", MoodPlainEffect);
        DciC.Add("AddLoveOthers", AddLoveOthers);
        DciC.Add("AddLoveSelf", AddLoveSelf);
        DciC.Add("AddLoyalty", AddLoyalty);
        DciC.Add("AddCharmPlus", AddCharmPlus);
        DciC.Add("AddCityLike", AddCityLike);
        DciC.Add("AddStatus", AddStatus);
        DciC.Add("MutiplyDelighted", MutiplyDelighted);
        DciC.Add("MaxThirstPlus", MaxThirstPlus);
        DciC.Add("BuffAddAttention", BuffAddAttention);


        DciE.Clear();

        DciE.Add("AddBattle", AddBattle);
        DciE.Add("AddBody", AddBody);
        DciE.Add("AddAttention", AddAttention);
        DciE.Add("AddEloquence", AddEloquence);
        DciE.Add("AddIntelligence", AddIntelligence);
        DciE.Add("AddCraft", AddCraft);
        DciE.Add("AddMorality", AddMorality);
        DciE.Add("AddDefend", AddDefend);
        DciE.Add("MutiplyBattle", MutiplyBattle);
        DciE.Add("MutiplyEloquence", MutiplyEloquence);
        DciE.Add("MutiplyCraft", MutiplyCraft);
        DciE.Add("Tranquilizer", Tranquilizer);
        DciE.Add("AddShoot", AddShoot);
        DciE.Add("AddDamage", AddDamage);
        DciE.Add("AddAccuracy", AddAccuracy);
        DciE.Add("AddThrow", AddThrow);
        DciE.Add("AddCharm", AddCharm);
        DciE.Add("AddEat", AddEat);
        DciE.Add("AddBattleByCultivation", AddBattleByCultivation);
        DciE.Add("AddHuntByCultivation", AddHuntByCultivation);
        DciE.Add("AddAttentionByCultivation", AddAttentionByCultivation);
        DciE.Add("AddEloquenceByCultivation", AddEloquenceByCultivation);
        DciE.Add("AddMoodByCultivation", AddMoodByCultivation);
        DciE.Add("AddFarm", AddFarm);
        DciE.Add("AddCultivation", AddCultivation);
        DciE.Add("AddHunt", AddHunt);
        DciE.Add("AddCook", AddCook);
        DciE.Add("AddCollect", AddCollect);
        DciE.Add("AddFish", AddFish);
        // The table name AddCapacity is bound to the CapacityEffect handler.
        DciE.Add("AddCapacity", CapacityEffect);
        DciE.Add("DungeonMultiAttack", DungeonMultiAttack);
        DciE.Add("DungeonAttackRepel", DungeonAttackRepel);
        DciE.Add("DungeonThrowVertigo", DungeonThrowVertigo);
        DciE.Add("DungeonColdProofClothing", DungeonColdProofClothing);
        DciE.Add("DungeonHotProofClothing", DungeonHotProofClothing);
        DciE.Add("DungeonLight", DungeonLight);
        DciE.Add("DungeonWindMask", DungeonWindMask);

    }
    public void CalAllPeople()
    {
        // Recomputes derived effects for the car members and every self city's members. Order
        // matters: CalcEquip replaces equipEffect, then CalcChara (through SelfWolf) and
        // SpecialBuffEffect add to it, so running CalcEquip last would wipe those additions.
        foreach (var item in MonoSingleton<App.Common.Data>.Instance.Get<PeopleData>().NowPeople)
        {
            CalcEquip(item);
            CalcChara(item);
            SpecialBuffEffect(item);
        }
        foreach (var city in MonoSingleton<App.Common.Data>.Instance.Get<CurrentSelfCityData>().SelfCities)
        {
            foreach (var people in city.Value.GetCityPeople())
            {
                CalcEquip(people);
                CalcChara(people);
                SpecialBuffEffect(people);
            }
        }
    }
    //个人的状态计算
    public void CalPeople(Personal a)
    {
        // Same three steps in the same order for one member.
        CalcEquip(a);
        CalcChara(a);
        SpecialBuffEffect(a);
    }

    // 目前整理思路是除了由于持续时间影响，不应该修改和增加任何连接到游戏数值的事件
    // 装备和buff的效果取决于被装备的人

    // 角色属性信息 加上他们识别状态的字典的function
    public bool CalcChara(Personal people)
    {
        // characterEffect is rebuilt from a new object on each call, so effects only accumulate
        // within one call.
        people.characterEffect = new CharacterEffect();
        foreach (var item in people.PeopleBuff.Values)
        {
            // The buff's Func column holds effects as Name:number joined by '|', such as
            // MoodSleepEffect:5|MaxMoodPlus:10; each part calls its DciC handler with a
            // one-element list holding the number.
            string Value = MonoSingleton<App.Common.Data>.Instance.TableAgent.GetString("PeopleBuff", item.ID.ToString(), "Func");
            MonoSingleton<App.Common.Data>.Instance.TableAgent.GetString("PeopleBuff", item.ID.ToString(), "BuffID");//添加额外buff的id
            if (Value == "")
            {
                Debug.Log("没有效果");
                continue;
            }

            // 如果持有多个效果，分隔开分别计算
            string[] effects = Value.Split('|');

            foreach (var e in effects)
            {
                String[] temp1 = e.Split(':');
                List<int> ips = new List<int>();
                // int.Parse needs each part to contain ':' followed by an integer; a malformed
                // part or unknown name throws and stops the recomputation for this member.
                ips.Add(int.Parse(temp1[1]));
                DciC[temp1[0]](ips, people);
            }

        }
        return true;
    }

    private void SpecialBuffEffect(Personal people)
    {
        // MutiplyDelighted reads nothing from its list, so an empty list is passed.
        DciC["MutiplyDelighted"](new List<int>(), people);
    }
    // 角色装备信息 加上他们识别状态的字典的function
    public bool CalcEquip(Personal people)
    {
        // equipEffect is rebuilt from a new object on each call, so repeated recomputation does
        // not double equipment bonuses.
        people.equipEffect = new EquipEffect();
        foreach (var item in people.Equip.Values)
        {
            // 装备装备的等级加成
            string Value = item.Func;
            // The first effect's number is raised by FuncPlus times Level: AddBattle:5|AddBody:2
            // with FuncPlus 2 and Level 3 becomes AddBattle:11|AddBody:2. string.Replace changes
            // every occurrence of that first segment's text.
            string s1 = Value.Split('|')[0];
            // 如果这个装备没有效果的话跳出循环
            if (Value != "")
            {
                string plus = s1.Split(':')[0] + ":" + (int.Parse(s1.Split(':')[1]) + item.FuncPlus * item.Level);
                Value = Value.Replace(s1, plus);
                string[] effects = Value.Split('|');
                foreach (var e in effects)
                {
                    String[] temp = e.Split(':');
                    List<int> ips = new List<int>();
                    ips.Add(int.Parse(temp[1]));
                    // An unknown effect name throws KeyNotFoundException from the DciE lookup.
                    DciE[temp[0]](ips, people);
                }
            }
        }
        return true;
    }


    #endregion
    // 食物价值函数（饱腹度）
    /// <summary>
    /// 食物价值，计算我们手上的食物还能坚持几天
    /// </summary>
    /// <returns></returns>
    public int FoodLastDays(out bool isNobodyEat)
    {
        // 食物总价值
        float foodvalue = 0;
        // Total hunger relief of all food (HungryReduce times count) divided by the party's daily
        // hunger gain, rounded. Example: relief 480 and two eaters with HungerUp 2 and rate 1
        // costing 96 a day give 5 days.
        isNobodyEat = false;
        foreach (var item in GameMgr.Get<IItemManager>().GetAllFood())
        {
            Food food = item as Food;
            if (food != null)
            {
                foodvalue += food.HungryReduce * food.GoodsCout;

            }
            else
            {
                float value;
                if (item.Characteristic.TryGetValue("HungryReduce", out value))
                {
                    foodvalue += value * item.GoodsCout;
                }

            }

        }
        float dayCost = 0;
        foreach (var item in MonoSingleton<App.Common.Data>.Instance.Get<PeopleData>().NowPeople)
        {
            if (!item.characterEffect.SpecialEffect.status.Contains(12))
            {
                // Each eater gains HungerUp per hour for 24 hours, divided by GetHungryRate
                // because PeopleEat multiplies relief by that rate. Status 12 members are left
                // out; with no eaters left, isNobodyEat is set and 0 returned.
                dayCost += MonoSingleton<App.Common.Data>.Instance.TableAgent.GetInt("Base", "HungerUp", "Value") * 24 / item.GetHungryRate();
            }

        }

        if (dayCost == 0)
        {
            isNobodyEat = true;
            return 0;
        }

        return Mathf.RoundToInt(foodvalue / dayCost);
    }
    /// <summary>
    /// 补给水，计算存量水剩余枯竭时间
    /// </summary>
    /// <returns></returns>
    public int WaterLastDays()
    {
        // One unit of item 1000 resets a member's thirst, so each member uses ThirstyUp / thirst
        // maximum units per hour; the held count divided by that hourly use and by 24 gives days.
        // Example: ThirstyUp 5, maximum 100 and three members use 0.15 per hour, so 36 units last
        // 240 hours, 10 days.
        float watervalue = 0;
        foreach (var item in MonoSingleton<App.Common.Data>.Instance.Get<PeopleData>().NowPeople)
        {
            watervalue += MonoSingleton<App.Common.Data>.Instance.TableAgent.GetFloat("Base", "ThirstyUp", "Value") / HardCode.Get_People_Thirsty_Max(item);

        }

        return Mathf.RoundToInt(GameMgr.Get<IItemManager>().GetGoodsCout(1000) / watervalue / 24);
    }

    public Request CheckPay(Personal person, out int cost, out int mood, bool checkMinus = false)
    {
        // Prices a payment without applying it. With wages owed mood is 0, and checkMinus covers
        // as many owed months as money allows, at least 1 and at most the debt; otherwise one
        // month. With nothing owed, one month is charged ahead and mood is the relief from Func.
        // The Request re-reads Money when its condition is evaluated; its action adds the months,
        // takes the money and lowers the member's mood.
        int money = MonoSingleton<App.Common.Data>.Instance.Get<ItemData>().Money;
        int payMonth = 1;
        if (person.payData.prePayMonth < 0)
        {
            mood = 0;
            if (checkMinus)
            {
                // Example: 3 months owed, Pay 100, money 250: 250 / 100 = 2 months, cost 200,
                // prePayMonth goes from -3 to -1. With money 50 the count is raised to 1 and cost
                // 100, which the request's condition then fails.
                var payM = Mathf.Clamp(money / person.Pay, 1, -person.payData.prePayMonth);
                cost = person.Pay * payM;
                payMonth = payM;
            }
            else
            {
                cost = person.Pay;
            }
        }
        else
        {
            mood = Func(person.payData.prePayMonth);
            cost = person.Pay;
        }
        // Copies are taken because C# lambdas cannot capture out parameters; the request keeps
        // these fixed amounts.
        var needMoney = cost;
        var ChangeMood = mood;
        return new Request(() => MonoSingleton<App.Common.Data>.Instance.Get<ItemData>().Money >= needMoney, () =>
        {
            person.payData.prePayMonth += payMonth;
            MonoSingleton<App.Common.Data>.Instance.Get<ItemData>().Money -= needMoney;
            RecoverMood(-ChangeMood, person.PeopleID, -1);
        });
        // Gives round(20 * sqrt(4 - x)) for x up to 4 and 0 above: 40 at 0 months ahead, 28 at 2,
        // 20 at 3, 0 at 4 or more.
        int Func(int x)
        {
            if (x > 4)
                return 0;
            return Mathf.RoundToInt(20 * Mathf.Sqrt(-x + 4));
        }
    }
    public Request CheckOwnMoney(Personal person, out int cost)
    {
        // Prices the full debt as Pay times months owed, or 0 when nothing is owed or no pay is
        // needed. The action clears the debt to 0 months; with cost 0 the condition holds whenever
        // Money is at least 0.
        if (person.payData.needPay && person.payData.prePayMonth < 0)
        {
            cost = -person.Pay * person.payData.prePayMonth;
        }
        else
        {
            cost = 0;
        }
        int need = cost;

        return new Request(() => MonoSingleton<App.Common.Data>.Instance.Get<ItemData>().Money >= need, () =>
        {
            person.payData.prePayMonth = 0;
            MonoSingleton<App.Common.Data>.Instance.Get<ItemData>().Money -= need;
        });

    }

    #region 装备的函数
    /// <summary>
    /// Equipment handlers registered in DciE: each adds the first parsed number to one equipEffect
    /// field and returns 0.
    /// </summary>
    private int AddBattle(List<int> Par, Personal people)
    {
        people.equipEffect.BattleEffect += Par[0];
        return 0;
    }
    private int AddBody(List<int> Par, Personal people)
    {
        people.equipEffect.BodyEffect += Par[0];
        return 0;
    }
    private int AddAttention(List<int> Par, Personal people)
    {
        people.equipEffect.AttentionEffect += Par[0];
        return 0;
    }
    private int AddEloquence(List<int> Par, Personal people)
    {
        people.equipEffect.EloquenceEffect += Par[0];
        return 0;
    }
    private int AddIntelligence(List<int> Par, Personal people)
    {
        people.equipEffect.IntelligenceEffect += Par[0];
        return 0;
    }
    private int AddCraft(List<int> Par, Personal people)
    {
        people.equipEffect.CraftEffect += Par[0];
        return 0;
    }
    private int AddMorality(List<int> Par, Personal people)
    {
        people.equipEffect.MoralityEffect += Par[0];
        return 0;
    }
    private int AddFarm(List<int> Par, Personal people)
    {
        people.equipEffect.FarmEffect += Par[0];
        return 0;
    }
    private int AddCultivation(List<int> Par, Personal people)
    {
        people.equipEffect.CultivationEffect += Par[0];
        return 0;
    }
    private int AddHunt(List<int> Par, Personal people)
    {
        people.equipEffect.HuntEffect += Par[0];
        return 0;
    }
    private int AddCollect(List<int> Par, Personal people)
    {
        people.equipEffect.CollectEffect += Par[0];
        return 0;
    }
    private int AddFish(List<int> Par, Personal people)
    {
        people.equipEffect.FisingEffect += Par[0];
        return 0;
    }
    private int AddDefend(List<int> Par, Personal people)
    {
        people.equipEffect.DefendEffect += Par[0];
        return 0;
    }

    private int AddShoot(List<int> Par, Personal people)
    {
        people.equipEffect.ShootEffect += Par[0];
        return 0;
    }
    private int AddDamage(List<int> Par, Personal people)
    {
        people.equipEffect.ShootDamage += Par[0];
        return 0;
    }
    private int AddAccuracy(List<int> Par, Personal people)
    {
        people.equipEffect.AccuracyEffect += Par[0];
        return 0;
    }
    private int AddThrow(List<int> Par, Personal people)
    {
        people.equipEffect.ThrowEffect += Par[0];
        return 0;
    }
    private int AddCharm(List<int> Par, Personal people)
    {
        people.equipEffect.CharmEffect += Par[0];
        return 0;
    }
    /// <summary>
    /// Registered as AddEat and adds to Body2Effect.
    /// </summary>
    private int AddEat(List<int> Par, Personal people)
    {
        people.equipEffect.Body2Effect += Par[0];
        return 0;
    }
    private int AddCook(List<int> Par, Personal people)
    {
        people.equipEffect.CookEffect += Par[0];
        return 0;
    }
    /// <summary>
    /// The ByCultivation handlers ignore the parsed number and add the member's Cultivation, except
    /// AddMoodByCultivation, which multiplies Cultivation by it.
    /// </summary>
    private int AddBattleByCultivation(List<int> Par, Personal people)
    {
        people.equipEffect.BattleEffect += people.Cultivation;
        return 0;
    }
    private int AddHuntByCultivation(List<int> Par, Personal people)
    {
        people.equipEffect.HuntEffect += people.Cultivation;
        return 0;
    }
    private int AddAttentionByCultivation(List<int> Par, Personal people)
    {
        people.equipEffect.AttentionEffect += people.Cultivation;
        return 0;
    }
    private int AddEloquenceByCultivation(List<int> Par, Personal people)
    {
        people.equipEffect.EloquenceEffect += people.Cultivation;
        return 0;
    }
    private int AddMoodByCultivation(List<int> Par, Personal people)
    {
        people.equipEffect.MoodEffect += people.Cultivation * Par[0];
        return 0;
    }
    /// <summary>
    /// Adds a percentage of the base stat, truncated: Par 20 with Battle 55 adds 11; with Battle 4
    /// it adds 0.
    /// </summary>
    private int MutiplyBattle(List<int> Par, Personal people)
    {
        people.equipEffect.BattleEffect += (int)(Par[0] * (people.Battle / 100f));
        return 0;
    }
    private int MutiplyEloquence(List<int> Par, Personal people)
    {
        people.equipEffect.EloquenceEffect += (int)(Par[0] * (people.Eloquence / 100f));
        return 0;
    }
    private int MutiplyCraft(List<int> Par, Personal people)
    {
        people.equipEffect.CraftEffect += (int)(Par[0] * (people.Craft / 100f));
        return 0;
    }
    /// <summary>
    /// Counts tranquilizer pieces and ignores the number; PeopleDeath only checks whether the count
    /// is 0.
    /// </summary>
    private int Tranquilizer(List<int> Par, Personal people)
    {
        people.equipEffect.Tranquilizer += 1;
        return 0;
    }
    private int CapacityEffect(List<int> Par, Personal people)
    {
        people.equipEffect.CapacityEffect += Par[0];
        return 0;
    }
    #endregion

    #region 角色状态的处理函数

    // 心情相关
    // 心情持续提函数（工作，睡觉，吃饭，探亲，开心，战斗心情）和相关增减的函数
    private int MoodPlayEffect(List<int> Par, Personal people)
    {
        // Buff handlers registered in DciC; they add into characterEffect.MoodEffect fields that
        // RecoverMood and PeopleUpdate read.
        people.characterEffect.MoodEffect.PlayEffect += Par[0];
        return 0;
    }

    private int MoodSleepEffect(List<int> Par, Personal people)
    {
        people.characterEffect.MoodEffect.SleepEffect += Par[0];
        return 0;
    }

    private int MoodEatEffect(List<int> Par, Personal people)
    {
        people.characterEffect.MoodEffect.EatEffect += Par[0];
        return 0;
    }


    private int MoodPresentEffect(List<int> Par, Personal people)
    {
        people.characterEffect.MoodEffect.PresentEffect += Par[0];
        return 0;
    }


    private int MoodHappyEffect(List<int> Par, Personal people)
    {
        people.characterEffect.MoodEffect.HappyEffect += Par[0];
        return 0;
    }


    private int MoodBattleEffect(List<int> Par, Personal people)
    {
        people.characterEffect.MoodEffect.BattleEffect += Par[0];
        return 0;
    }
    private int MoodRainEffect(List<int> Par, Personal people)
    {
        people.characterEffect.MoodEffect.RainEffect += Par[0];
        return 0;
    }

    // 属性上限

    private int MaxFatiguePlus(List<int> Par, Personal people)
    {
        people.characterEffect.SpecialEffect.MaxFatiguePlus += Par[0];
        return 0;
    }

    private int MaxHungerPlus(List<int> Par, Personal people)
    {
        people.characterEffect.SpecialEffect.MaxHungerPlus += Par[0];
        return 0;
    }


    private int MaxThirstPlus(List<int> Par, Personal people)
    {
        // Registered as MaxThirstPlus and adds to SpecialEffect.MaxThirstyPlus.
        people.characterEffect.SpecialEffect.MaxThirstyPlus += Par[0];
        return 0;
    }

    private int MaxMoodPlus(List<int> Par, Personal people)
    {
        people.characterEffect.SpecialEffect.MaxMoodPlus += Par[0];
        return 0;
    }

    // 砍价 开车速度 防止口渴速度
    private int DriveSpeed(List<int> Par, Personal people)
    {
        people.characterEffect.SpecialEffect.DriveSpeed += Par[0];
        return 0;
    }

    private int DisDrinkSpeed(List<int> Par, Personal people)
    {
        // PeopleUpdate reads this as a percentage speed-up of sobering.
        people.characterEffect.SpecialEffect.DisDrinkSpeed += Par[0];
        return 0;
    }
    private int BarginRate(List<int> Par, Personal people)
    {
        people.characterEffect.SpecialEffect.BarginRate += Par[0];
        return 0;
    }

    //减少睡眠恢复的函数
    private int SleepReduce(List<int> Par, Personal people)
    {
        // Added to SleepRecoveryPeople in Sleep, so positive values make rest remove more fatigue.
        people.characterEffect.SpecialEffect.SleepReduce += Par[0];
        return 0;
    }

    private int AptitudeType(List<int> Par, Personal people)
    {
        // Assigns rather than adds, so with several such buffs the last one processed sets
        // Aptitude.
        people.Aptitude = Par[0];
        return 0;
    }

    // 性别带来的心情影响
    private int MoodSameGenderEffect(List<int> Par, Personal people)
    {
        people.characterEffect.MoodEffect.SameGenderEffect += Par[0];
        return 0;
    }
    private int MoodDifferentGenderEffect(List<int> Par, Personal people)
    {
        people.characterEffect.MoodEffect.DifferentGenderEffect += Par[0];
        return 0;
    }
    private int SelfWolf(List<int> Par, Personal people)
    {
        // Only when exactly one member is in the car does it add the number to battle, attention
        // and eloquence in equipEffect.
        if (GameMgr.Get<IPeopleManager>().Getpeople().NowPeople.Count == 1)
        {
            people.equipEffect.BattleEffect += Par[0];
            people.equipEffect.AttentionEffect += Par[0];
            people.equipEffect.EloquenceEffect += Par[0];
        }
        return 0;
    }
    // 地理带来的心情影响
    private int MoodDriveNightEffect(List<int> Par, Personal people)
    {
        people.characterEffect.MoodEffect.DriveNightEffect += Par[0];
        return 0;
    }

    private int MoodPlainEffect(List<int> Par, Personal people)
    {
        people.characterEffect.MoodEffect.PlainEffect += Par[0];
        return 0;
    }
    private int DriveNightSpeed(List<int> Par, Personal people)
    {
        people.characterEffect.SpecialEffect.DriveNightSpeed += Par[0];
        return 0;
    }

    private int AddLoveSelf(List<int> Par, Personal people)
    {
        people.characterEffect.SpecialEffect.LoveSelf += Par[0];
        return 0;
    }
    private int AddLoveOthers(List<int> Par, Personal people)
    {
        people.characterEffect.SpecialEffect.LoveOthers += Par[0];
        return 0;
    }
    private int AddLoyalty(List<int> Par, Personal people)
    {
        people.characterEffect.SpecialEffect.Loyalty += Par[0];
        return 0;
    }
    private int AddCharmPlus(List<int> Par, Personal people)
    {
        people.characterEffect.SpecialEffect.CharmPlus += Par[0];
        return 0;
    }
    private int AddCityLike(List<int> Par, Personal people)
    {
        people.characterEffect.SpecialEffect.CityLike += Par[0];
        return 0;
    }

    private int AddStatus(List<int> Par, Personal people)
    {
        // Adds a status code to the list other methods test with Contains, such as 9, 10, 11 and
        // 12.
        people.characterEffect.SpecialEffect.status.Add(Par[0]);
        return 0;
    }

    private int BuffAddAttention(List<int> Par, Personal people)
    {
        people.characterEffect.SpecialEffect.AddAttention += Par[0];
        return 0;
    }

    // 好战值起效果
    private int MutiplyDelighted(List<int> Par, Personal people)
    {
        // Adds DelightedPlus percent of each base stat, truncated: DelightedPlus 10 with Battle 80
        // adds 8 battle.
        people.equipEffect.BattleEffect += (int)(people.DelightedPlus * (people.Battle / 100f));
        people.equipEffect.AttentionEffect += (int)(people.DelightedPlus * (people.Attention / 100f));
        people.equipEffect.EloquenceEffect += (int)(people.DelightedPlus * (people.Eloquence / 100f));
        people.equipEffect.DefendEffect += (int)(people.DelightedPlus * (people.Defence / 100f));

        return 0;
    }

    #endregion
    #region 地下城的人物处理

    private int DungeonMultiAttack(List<int> Par, Personal people)
    {
        // Dungeon handlers in DciE; each accumulates its parsed number into the matching
        // equipEffect field.
        people.equipEffect.DungeonMultiAttack += Par[0];
        return 0;
    }
    private int DungeonAttackRepel(List<int> Par, Personal people)
    {
        people.equipEffect.DungeonAttackRepel += Par[0];
        return 0;
    }
    private int DungeonThrowVertigo(List<int> Par, Personal people)
    {
        people.equipEffect.DungeonThrowVertigo += Par[0];
        return 0;
    }

    private int DungeonColdProofClothing(List<int> Par, Personal peoole)
    {
        peoole.equipEffect.DungeonColdProofClothing += Par[0];
        return 0;
    }
    private int DungeonHotProofClothing(List<int> Par, Personal peoole)
    {
        peoole.equipEffect.DungeonHotProofClothing += Par[0];
        return 0;
    }
    private int DungeonLight(List<int> Par, Personal people)
    {
        people.equipEffect.DungeonLight += Par[0];
        return 0;
    }
    private int DungeonWindMask(List<int> Par, Personal people)
    {
        people.equipEffect.DungeonWindMask += Par[0];
        return 0;
    }
    #endregion
}
