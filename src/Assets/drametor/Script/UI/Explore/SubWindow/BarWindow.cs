/*
 * Runs the bar screen of the current city. OnDisplay wires every button and calls UpdateList,
 * which rebuilds one card for each person listed for the city who is not already in the party,
 * left in another city or living in a self city. A card leads through an eloquence roll and, on
 * some paths, a faction-attitude check into MeetPeople, which acts on the person's stored type:
 * hiring, scrap trading, bounty, missions, pleasure or recalling a mate. Other buttons spend time,
 * goods 1000, goods 1006 or political points to leave members behind, sober them up or call
 * merchants. Most steps open a DialogWindowUI and act in its callback, so their effects land after
 * the player answers, and most actions end by calling UpdateList to redraw the cards.
 */
using IxraTor.Core;
using IxraTor.Utilities;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

public class BarWindow : UIBase
{
    /// <summary>
    /// Minimum prosperity a self city needs before PeopleShop opens the labour market; the same
    /// number is formatted into the refusal text.
    /// </summary>
    private int PosNeed = 12;
    /// <summary>
    /// Political points that PutTypePeople(int) requires and then deducts; the selection dialog
    /// also shows this cost.
    /// </summary>
    private int UsePoliticPoint = 50;
    /// <summary>
    /// Cost in goods 1006 of treating someone to a drink. It is passed into DrinkInBar(int, int,
    /// Action), whose parameter has the same name and hides this field inside that method.
    /// </summary>
    private int DrinkMoney = 300;


    public override void OnDisplay(object args)
    {
        // CollectObject runs before base.OnDisplay and before any _gos lookup in this method.
        CollectObject();
        base.OnDisplay(args);

        CityData CurrentCity;
        // CurrentCity is only used further down, to decide whether the PutTypePeople button is
        // shown.
        GameMgr.Get<ICityManager>().TryGetCurrent(out CurrentCity);

        // The card list is rebuilt every time the window is shown, so it reflects party and city
        // changes made while it was closed.
        UpdateList();

        GameMgr.Get<IPeopleUpgradeManager>().UpgradeCityPeopleCityExp();

        // Each button has its listeners cleared before one is added. Without this, every reopening
        // of the window would stack another handler, and one click would run the action several
        // times.
        _gos["Close"].GetComponent<Button>().onClick.RemoveAllListeners();
        _gos["Close"].GetComponent<Button>().onClick.AddListener(() =>
        {
            Close();
        });

        // Shows the team's eloquence, the value CheckEloquence and TalkPercent compare against
        // each person's.
        _gos["TextTeam"].GetComponent<Text>().text = Singleton<Localization>.Instance.GetText("TeamWindow_Team3") + GameMgr.Get<ITeamManager>().GetTeamEloquence();


        // The prosperity label starts hidden. SetSelfCity at the end of this method shows it again
        // only for a self city, so this line has to run before that call.
        _gos["BarWindow"].transform.Find("TextPosper").gameObject.SetActive(false);

        _gos["GetMoney"].GetComponent<Button>().onClick.RemoveAllListeners();
        _gos["GetMoney"].GetComponent<Button>().onClick.AddListener(() =>
        {
            // Both fund buttons open the same FundPanel; only the argument string differs, "0_0"
            // here and "1_0" for SellMoney.
            MonoSingleton<UIManager>.Instance.Open("FundPanel", 2, "", "0_0");
        });

        _gos["SellMoney"].GetComponent<Button>().onClick.RemoveAllListeners();
        _gos["SellMoney"].GetComponent<Button>().onClick.AddListener(() =>
        {
            MonoSingleton<UIManager>.Instance.Open("FundPanel", 2, "", "1_0");
        });

        _gos["PutPeople"].GetComponent<Button>().onClick.RemoveAllListeners();
        _gos["PutPeople"].GetComponent<Button>().onClick.AddListener(() =>
        {
            PutPeople();
        });

        _gos["PeopleShop"].GetComponent<Button>().onClick.RemoveAllListeners();
        _gos["PeopleShop"].GetComponent<Button>().onClick.AddListener(() =>
        {
            PeopleShop();
        });

        _gos["TalkInBar"].GetComponent<Button>().onClick.RemoveAllListeners();
        _gos["TalkInBar"].GetComponent<Button>().onClick.AddListener(() =>
        {
            TalkInBar();
        });

        _gos["DrinkInBar"].GetComponent<Button>().onClick.RemoveAllListeners();
        _gos["DrinkInBar"].GetComponent<Button>().onClick.AddListener(() =>
        {
            DrinkInBar();
        });

        _gos["DisDrinkInBar"].GetComponent<Button>().onClick.RemoveAllListeners();
        _gos["DisDrinkInBar"].GetComponent<Button>().onClick.AddListener(() =>
        {
            DisDrinkInBar();
        });


        // The merchant button appears only where AppearanceName contains "SelfCity", the same test
        // that PeopleShop and SetSelfCity use.
        _gos["PutTypePeople"].SetActive(CurrentCity.AppearanceName.Contains("SelfCity"));

        _gos["PutTypePeople"].GetComponent<Button>().onClick.RemoveAllListeners();
        _gos["PutTypePeople"].GetComponent<Button>().onClick.AddListener(() =>
        {
            PutTypePeople();
        });

        SetSelfCity();
    }

    private void PutPeople()
    {
        // With one member or none, nobody can stay behind, so the DriverLeave notice is shown and
        // no menu opens.
        if (GameMgr.Get<IPeopleManager>().Getpeople().NowPeople.Count <= 1)
        {
            MonoSingleton<UIManager>.Instance.Open("DialogWindowUI", 0, "", new DialogWindowUI.DialogWindowUIArg("Common_Inform", Singleton<Localization>.Instance.GetText("BarWindowScript_DriverLeave") + "\n", null, "Common_Confirm", () =>
            { return; }));
            return;
        }
        CityData data;
        GameMgr.Get<ICityManager>().TryGetCurrent(out data);
        // TextList and Action are filled in step: entry k of one belongs to entry k of the other,
        // and the cancel pair is appended last.
        List<string> TextList = new List<string>();
        List<System.Action> Action = new List<System.Action>();
        for (int i = 0; i < GameMgr.Get<IPeopleManager>().Getpeople().NowPeople.Count; i++)
        {
            // ID copies i so each lambda keeps its own index; capturing the loop variable itself
            // would leave every option with the final value of i. The index is looked up in
            // NowPeople again when the option is clicked.
            int ID = i;
            TextList.Add(GameMgr.Get<IPeopleManager>().Getpeople().NowPeople[ID].Name);
            Action.Add(() =>
            {
                // The player's own character (IsYou) cannot be left behind and gets the
                // DriverLeave notice instead.
                if (GameMgr.Get<IPeopleManager>().Getpeople().NowPeople[ID].IsYou)
                {
                    MonoSingleton<UIManager>.Instance.Open("DialogWindowUI", 0, "", new DialogWindowUI.DialogWindowUIArg("Common_Inform", Singleton<Localization>.Instance.GetText("BarWindowScript_DriverLeave") + "\n", null, "Common_Confirm", () =>
                    { return; }));

                }
                else
                {
                    // Moves the chosen member to the current city by its CityId, then redraws the
                    // cards.
                    GameMgr.Get<ICityPeopleManager>().PutPeopleToCity(GameMgr.Get<IPeopleManager>().Getpeople().NowPeople[ID], data.CityId);
                    UpdateList();
                }
            });
        }
        // Final option closes the menu without doing anything.
        TextList.Add(Singleton<Localization>.Instance.GetText("Deny_SuanLe"));
        Action.Add(() =>
        {
            return;
        });
        MonoSingleton<UIManager>.Instance.Open("DialogPeople2WindowUI", 0, "", new DialogWindowUI.DialogWindowUIArg(Singleton<Localization>.Instance.GetText("BarWindowScript_resettle"), Singleton<Localization>.Instance.GetText("BarWindowScript_LeaveMateInCity"), null, TextList, Action));
    }

    private void PeopleShop()
    {
        // Nothing happens when there is no current city.
        if (GameMgr.Get<ICityManager>().TryGetCurrent(out CityData data))
        {

            // A self city below PosNeed prosperity is refused; with PosNeed 12, a prosperity of 11
            // is turned away and 12 passes.
            if (data.AppearanceName.Contains("SelfCity") && GameMgr.Get<ISelfCityManager>().GetCityProsperity(data.CityId) < PosNeed)
            {
                MonoSingleton<UIManager>.Instance.Open("DialogWindowUI", 0, "", new DialogWindowUI.DialogWindowUIArg("Common_Inform", string.Format(Singleton<Localization>.Instance.GetText("BarWindowScript_SetLabourMarket"), PosNeed)));
                return;
            }
            // The hire cap is enforced only once the city has an entry in HairedCityData; a city
            // with no entry goes straight to the event.
            if (GameMgr.Get<ICityPeopleManager>().GetCityPeopleDatas().HairedCityData.ContainsKey(data.CityId))
            {
                int MaxHaired = 0;
                if (data.AppearanceName.Contains("SelfCity"))
                {
                    // A self city's cap is prosperity / 6 - 1 in integer arithmetic: prosperity 30
                    // gives 4, and prosperity 12 gives 1.
                    MaxHaired = GameMgr.Get<ISelfCityManager>().GetCityProsperity(data.CityId) / 6 - 1;
                }
                else
                {
                    // Other cities use BaseCommand.Count - 1. A count of 2 or fewer gives a cap of
                    // 1 or less, and the NoOneCanHire notice ends the action.
                    MaxHaired = data.BaseCommand.Count - 1;
                    if (MaxHaired <= 1)
                    {
                        MonoSingleton<UIManager>.Instance.Open("DialogWindowUI", 0, "", new DialogWindowUI.DialogWindowUIArg("Common_Inform", Singleton<Localization>.Instance.GetText("BarWindowScript_NoOneCanHire")));
                        return;
                    }
                }
                // Refused once the hired count has reached the cap, for example 4 hired against a
                // cap of 4.
                if (GameMgr.Get<ICityPeopleManager>().GetCityPeopleDatas().HairedCityData[data.CityId] >= MaxHaired)
                {
                    MonoSingleton<UIManager>.Instance.Open("DialogWindowUI", 0, "", new DialogWindowUI.DialogWindowUIArg("Common_Inform", Singleton<Localization>.Instance.GetText("BarWindowScript_NoOneAvailable1")));
                    return;
                }
            }
            // PayMode decides which of the two events is forced to run the hiring.
            if(MonoSingleton<App.Common.Data>.Instance.Get<MapDatas>().GameModes.PayMode)
            {
                GameMgr.Get<IEventManager>().ForceEvent(15239);
            }
            else
            {
                GameMgr.Get<IEventManager>().ForceEvent(9250);
            }
            
        }
    }

    private void TalkInBar()
    {
        // Talking costs 60 in-game minutes before the outcome is rolled.
        GameMgr.Get<IGameTimer>().StepMinute(60f, GameTimerFuncTag.OnlyNoDrive, true);
        // Random.Range with integer arguments excludes the upper bound and returns 0, 1 or 2. Only
        // 0 passes the test, so about one talk in three gives the RamLackEvent and the rest give
        // faction news.
        if (Random.Range(0, 3) % 3 == 0)
        {
            GameMgr.Get<IMarketManager>().GetRamLackEvent();
        }
        else
        {
            GameMgr.Get<IFractionManager>().GetFractionNews();
        }
    }

    private void DrinkInBar()
    {
        // Drinking on the player's own account is handled entirely by the forced event.
        GameMgr.Get<IEventManager>().ForceEvent(9262);
    }

    private void DisDrinkInBar()
    {
        // Stays true until a member with PeopleDrunk above zero is found; if none is found, the
        // NoOneDrunk notice replaces the menu.
        bool ShouldShowNoOne = true;
        List<string> TextList = new List<string>();
        List<System.Action> Action = new List<System.Action>();
        // Sum of every drunk member's cost, used as the price of the sober-everyone option.
        int TotalWater = 0;
        for (int i = 0; i < GameMgr.Get<IPeopleManager>().Getpeople().NowPeople.Count; i++)
        {
            if (GameMgr.Get<IPeopleManager>().Getpeople().NowPeople[i].PeopleDrunk > 0)
            {
                int ID = i;
                Personal people = GameMgr.Get<IPeopleManager>().Getpeople().NowPeople[ID];
                // The cost in goods 1000 is PeopleDrunk divided by the DisDrunkRate table value
                // using integer division. Drunk 25 at a rate of 10 costs 2; drunk 9 at a rate of
                // 10 costs 0.
                int DrinkUse = people.PeopleDrunk / MonoSingleton<App.Common.Data>.Instance.TableAgent.GetInt("Base", "DisDrunkRate", "Value");
                TotalWater += DrinkUse;
                // The option label shows the member's name and, in small text, the goods name from
                // the Objects table with the cost.
                TextList.Add(GameMgr.Get<IPeopleManager>().Getpeople().NowPeople[i].Name + "\n<size=3>" + MonoSingleton<App.Common.Data>.Instance.TableAgent.GetString("Objects", "1000", "Name") + "：" + DrinkUse + "</size>");
                Action.Add(() =>
                {
                    // Stock is checked when the option is clicked, not when the menu is built.
                    if (GameMgr.Get<IItemManager>().GetGoodsCout(1000) < DrinkUse)
                    {
                        MonoSingleton<UIManager>.Instance.Open("DialogWindowUI", 0, "", new DialogWindowUI.DialogWindowUIArg("Common_Inform", Singleton<Localization>.Instance.GetText("BarWindowScript_NoWater"), null, "Common_Confirm", () =>
                        { return; }));
                        return;
                    }
                    // Half an hour passes and the goods are removed before the drunkenness roll.
                    GameMgr.Get<IGameTimer>().StepMinute(30f, GameTimerFuncTag.OnlyNoDrive, true);
                    GameMgr.Get<IItemManager>().AddGoods(1000, -DrinkUse);
                    // The drop is the DrunkDown table value times an integer from 1 to 4, since
                    // Range's upper bound is exclusive. With DrunkDown 10, the drop is 10, 20, 30
                    // or 40.
                    int subtract = MonoSingleton<App.Common.Data>.Instance.TableAgent.GetInt("Base", "DrunkDown", "Value") * Random.Range(1, 5);
                    people.PeopleDrunk -= subtract;
                    // A value still above zero gives the Headache message. Otherwise the member
                    // gets the FeelBetter message and the value is reset to zero, so it does not
                    // stay negative.
                    if (people.PeopleDrunk > 0)
                    {
                        MonoSingleton<UIManager>.Instance.Open("DialogWindowUI", 0, "", new DialogWindowUI.DialogWindowUIArg("Common_Inform", string.Format(Singleton<Localization>.Instance.GetText("BarWindowScript_Headache"), people.Name), null, "Common_Confirm", () =>
                        { return; }));
                    }
                    else
                    {
                        MonoSingleton<UIManager>.Instance.Open("DialogWindowUI", 0, "", new DialogWindowUI.DialogWindowUIArg("Common_Inform", string.Format(Singleton<Localization>.Instance.GetText("BarWindowScript_FeelBetter"), people.Name), null, "Common_Confirm", () =>
                        { return; }));
                        people.PeopleDrunk = 0;
                    }
                });
                ShouldShowNoOne = false;
            }
        }
        if (ShouldShowNoOne)
        {
            MonoSingleton<UIManager>.Instance.Open("DialogWindowUI", 0, "", new DialogWindowUI.DialogWindowUIArg("Common_Inform", Singleton<Localization>.Instance.GetText("BarWindowScript_NoOneDrunk"), null, "Common_Confirm", () =>
            { return; }));
            return;
        }
        // Sober-everyone option, priced at TotalWater, the sum of the single-member costs.
        TextList.Add(Singleton<Localization>.Instance.GetText("BarWindowScript_AllSoberUp") + "\n<size=3>" + MonoSingleton<App.Common.Data>.Instance.TableAgent.GetString("Objects", "1000", "Name") + "：" + TotalWater + "</size>");
        Action.Add(() =>
        {
            // The whole sum must be in stock; otherwise nobody is treated and nothing is spent.
            if (GameMgr.Get<IItemManager>().GetGoodsCout(1000) < TotalWater)
            {
                MonoSingleton<UIManager>.Instance.Open("DialogWindowUI", 0, "", new DialogWindowUI.DialogWindowUIArg("Common_Inform", Singleton<Localization>.Instance.GetText("BarWindowScript_NoWater"), null, "Common_Confirm", () =>
                { return; }));
                return;
            }
            // Costs 60 minutes once, against 30 minutes for a single member.
            GameMgr.Get<IGameTimer>().StepMinute(60f, GameTimerFuncTag.OnlyNoDrive, true);
            GameMgr.Get<IItemManager>().AddGoods(1000, -TotalWater);
            string text = "";
            // Every party member is processed, including members who were not drunk. Their value
            // goes below zero, is reset to zero, and they get a FeelBetter line. Each member has a
            // separate 1 to 4 roll.
            for (int i2 = 0; i2 < GameMgr.Get<IPeopleManager>().Getpeople().NowPeople.Count; i2++)
            {
                Personal people2 = GameMgr.Get<IPeopleManager>().Getpeople().NowPeople[i2];
                int subtract2 = MonoSingleton<App.Common.Data>.Instance.TableAgent.GetInt("Base", "DrunkDown", "Value") * Random.Range(1, 5);
                people2.PeopleDrunk -= subtract2;
                if (people2.PeopleDrunk > 0)
                {
                    text += Singleton<Localization>.Instance.Format("BarWindowScript_Headache", new string[]
                    {
                           people2.Name

                    }) + " ";
                }
                else
                {
                    text += Singleton<Localization>.Instance.Format("BarWindowScript_FeelBetter", new string[]
                    {
                           people2.Name

                    }) + " ";
                    people2.PeopleDrunk = 0;
                }
            }
            // All members' lines are collected into one string and shown in a single dialog.
            MonoSingleton<UIManager>.Instance.Open("DialogWindowUI", 0, "", new DialogWindowUI.DialogWindowUIArg("Common_Inform", text, null, "Common_Confirm", () =>
            { return; }));
        });
        TextList.Add(Singleton<Localization>.Instance.GetText("Deny_SuanLe"));
        Action.Add(() =>
        {
            return;
        });
        MonoSingleton<UIManager>.Instance.Open("DialogPeople2WindowUI", 0, "", new DialogWindowUI.DialogWindowUIArg(Singleton<Localization>.Instance.GetText("BarWindow_Toilet"), Singleton<Localization>.Instance.GetText("BarWindowScript_SoberUp"), null, TextList, Action));
    }

    private void PutTypePeople()
    {
        // Three labels paired by position with the three actions below: the first calls
        // PutTypePeople(1), the second PutTypePeople(3), and the third does nothing.
        List<string> TextList = new List<string>() { Singleton<Localization>.Instance.GetText("BarWindowScript_JunkDealer"),
        Singleton<Localization>.Instance.GetText("BarWindowScript_Consignor"),Singleton<Localization>.Instance.GetText("Common_Cancel")};

        List<System.Action> Action = new List<System.Action>() { () =>
        {
            PutTypePeople(1);
        },() =>
        {
            PutTypePeople(3);
        } ,()=>
        {

        }};

        // The dialog body is formatted with UsePoliticPoint so the player sees the cost before
        // choosing.
        MonoSingleton<UIManager>.Instance.Open("DialogWindowUI", 0, "", new DialogWindowUI.DialogWindowUIArg(Singleton<Localization>.Instance.GetText("BarWindowScript_CallBusinessman"), string.Format(Singleton<Localization>.Instance.GetText("BarWindowScript_CallBusinessmanText"),UsePoliticPoint), null, TextList, Action));
    }

    private void PutTypePeople(int Type)
    {
        GameMgr.Get<ICityManager>().TryGetCurrent(out CityData CityData);

        // Needs at least UsePoliticPoint current political points; with the default of 50, a
        // player holding 49 sees the NoPP notice and nothing is placed.
        if (GameMgr.Get<ITeamManager>().GetPoliticPoint().CurrentPoliticPoint < UsePoliticPoint)
        {
            MonoSingleton<UIManager>.Instance.Open("DialogWindowUI", 0, "", new DialogWindowUI.DialogWindowUIArg("Common_Inform", Singleton<Localization>.Instance.GetText("BarWindowScript_NoPP"), null, "Common_Confirm", () =>
            { return; }));
            return;
        }

        // The third argument is the city's prosperity / 4 in integer arithmetic; prosperity 30
        // passes 7. Points are spent only when the manager reports IsNull as false.
        GameMgr.Get<ICityPeopleManager>().PutTypePeopleToCity(Type, CityData.CityId, GameMgr.Get<ISelfCityManager>().GetCityProsperity(CityData.CityId) / 4, out bool IsNull);
        if (!IsNull)
        {
            GameMgr.Get<ITeamManager>().GetPoliticPoint().CurrentPoliticPoint -= UsePoliticPoint;
        }
        // The cards are redrawn whether or not anyone was placed.
        UpdateList();
    }

    private void SetSelfCity()
    {
        GameMgr.Get<ICityManager>().TryGetCurrent(out CityData CityData);

        // Non-self cities return here, leaving the label hidden as OnDisplay set it.
        if (!CityData.AppearanceName.Contains("SelfCity"))
        {
            return;
        }
        _gos["BarWindow"].transform.Find("TextPosper").gameObject.SetActive(true);

        // Prosperity shown here is the same value PeopleShop compares with PosNeed and divides by
        // 6.
        _gos["BarWindow"].transform.Find("TextPosper").GetComponent<Text>().text = Singleton<Localization>.Instance.GetText("Key_Prosperity") + "：" + GameMgr.Get<ISelfCityManager>().GetCityProsperity(CityData.CityId);

        // The help button's listeners are cleared first, so repeated displays add only one
        // handler.
        _gos["BarWindow"].transform.Find("TextPosper/question").GetComponent<Button>().onClick.RemoveAllListeners();

        _gos["BarWindow"].transform.Find("TextPosper/question").GetComponent<Button>().onClick.AddListener(() =>
        {
            MonoSingleton<UIManager>.Instance.Open("DialogWindowUI", 0, "", new DialogWindowUI.DialogWindowUIArg("Common_Inform", Singleton<Localization>.Instance.GetText("BarWindowScript_ProsperityAndPeople"), null, "Common_Confirm", () =>
            { return; }));
        });
    }

    /// <summary>
    /// Hands this window to UIManager to close.
    /// </summary>
    private void Close()
    {
        MonoSingleton<UIManager>.Instance.Close(this);
    }

    /// <summary>
    /// Eloquence gate for a card's main button. Once past the mission test it spends 60 minutes and
    /// reads the person's Eloquence from the People table, but only when ShouldCheckEloquence is
    /// set. On a pass it hands off to CheckFriendly, which may hold the meeting behind a treat
    /// offer. A type of -1 makes MeetPeople use the type stored for the person in the city.
    /// </summary>
    private void MeetThePeoleCheck(int peopleID, int type, bool ShouldCheckEloquence = true, bool ShouldCheckFriendly = true)
    {
        // A request of type 3 asks for a mission, so it is turned away when the mission manager
        // reports none available.
        if (!GameMgr.Get<IMissionManager>().ExistAvailableMission() && type == 3)
        {
            MonoSingleton<UIManager>.Instance.Open("DialogWindowUI", 0, "", new DialogWindowUI.DialogWindowUIArg("Common_Inform", Singleton<Localization>.Instance.GetText("BarWindowScript_ToManyCommissions"), null, "Common_Confirm", () =>
            { return; }));
            return;
        }
        GameMgr.Get<IGameTimer>().StepMinute(60f, GameTimerFuncTag.OnlyNoDrive, true);
        // When the eloquence check is skipped, elu stays 0 and CheckEloquence is never reached,
        // because the || short-circuits.
        int elu = ShouldCheckEloquence ? MonoSingleton<App.Common.Data>.Instance.TableAgent.GetInt("People", peopleID.ToString(), "Eloquence") : 0;
        if (!ShouldCheckEloquence || CheckEloquence(elu))
        {
            CheckFriendly(peopleID, () =>
            {
                // First tries the liked city reaction with 15. If TryLikeCurCity returns false,
                // the disliked variant with the same value is tried.
                if (!GameMgr.Get<IPeopleManager>().TryLikeCurCity(15, true, Singleton<Localization>.Instance.GetText("BarWindowScript_HappyChatInBar")))
                {
                    GameMgr.Get<IPeopleManager>().TryLikeCurCity(15, false, Singleton<Localization>.Instance.GetText("BarWindowScript_UnhappyChatInBar"));
                }
                // The meeting runs only after the attitude check has passed, been skipped, or been
                // bought with a drink.
                MeetPeople(peopleID, type);
            }, ShouldCheckFriendly);
        }
        else
        {
            MonoSingleton<UIManager>.Instance.Open("DialogWindowUI", 0, "", new DialogWindowUI.DialogWindowUIArg("Common_Inform", Singleton<Localization>.Instance.GetText("BarWindowScript_LowEloquence"), null, "Common_Confirm", () =>
            { return; }));
        }
    }

    /// <summary>
    /// A person counts as met when their own MeetPeople list holds the ID of anyone currently in
    /// the party. A meeting by a member who has since left does not count.
    /// </summary>
    private bool IsPeopleBeMet(int peopleID)
    {
        Personal people = GameMgr.Get<IPeopleManager>().GetPeopleByID(peopleID);
        foreach (Personal HavePeople in GameMgr.Get<IPeopleManager>().Getpeople().NowPeople)
        {
            if (people.Experience.MeetPeople.Contains(HavePeople.PeopleID))
            {
                return true;
            }
        }
        return false;
    }
    /// <summary>
    /// Variant used by the card's second button: 30 minutes, a compulsory eloquence roll and no
    /// faction check. On a pass it records the meeting and runs act; UpdateList runs on both
    /// outcomes.
    /// </summary>
    private void MeetThePeoleCheck(int peopleID, System.Action act)
    {
        GameMgr.Get<IGameTimer>().StepMinute(30f, GameTimerFuncTag.OnlyNoDrive, true);
        if (CheckEloquence(MonoSingleton<App.Common.Data>.Instance.TableAgent.GetInt("People", peopleID.ToString(), "Eloquence")))
        {
            GameMgr.Get<IPeopleUpgradeManager>().CheckFirstMeetPeople(peopleID);
            GameMgr.Get<IPeopleUpgradeManager>().UpdateCityPeopleMeetPeople(peopleID);
            act.Invoke();
        }
        else
        {
            MonoSingleton<UIManager>.Instance.Open("DialogWindowUI", 0, "", new DialogWindowUI.DialogWindowUIArg("Common_Inform", Singleton<Localization>.Instance.GetText("BarWindowScript_LowEloquence"), null, "Common_Confirm", () =>
            { return; }));
        }
        UpdateList();
    }

    /// <summary>
    /// Treat menu. Goods 1006 must cover DrinkMoney before any member is offered. Choosing a member
    /// charges the money, makes that member fully drunk at the DrunkMax table value, raises
    /// attitudes by 10 both ways between the member and the person, tries the city reaction, and
    /// finally runs act, the caller's follow-up.
    /// </summary>
    private void DrinkInBar(int DrinkMoney, int peopleID, System.Action act)
    {
        if (GameMgr.Get<IItemManager>().GetGoodsCout(1006) < DrinkMoney)
        {
            MonoSingleton<UIManager>.Instance.Open("DialogWindowUI", 0, "", new DialogWindowUI.DialogWindowUIArg("Common_Inform", Singleton<Localization>.Instance.GetText("BarWindowScript_NoMoneyToTreat"), null, "Common_Confirm", () =>
            { return; }));
            return;
        }
        else
        {
            bool ShouldShowNoOne = true;
            List<string> TextList = new List<string>();
            List<System.Action> Action = new List<System.Action>();
            for (int i = 0; i < GameMgr.Get<IPeopleManager>().Getpeople().NowPeople.Count; i++)
            {
                // Only sober members (PeopleDrunk at or below zero) who lack special status 13 can
                // be chosen to drink.
                if (GameMgr.Get<IPeopleManager>().Getpeople().NowPeople[i].PeopleDrunk <= 0 && !GameMgr.Get<IPeopleManager>().Getpeople().NowPeople[i].characterEffect.SpecialEffect.status.Contains(13))
                {
                    // The label adds the member's Mood under the pressure caption, in small text.
                    TextList.Add(GameMgr.Get<IPeopleManager>().Getpeople().NowPeople[i].Name + "\n<size=3>" + Singleton<Localization>.Instance.GetText("Key_Pressure") + "：" + GameMgr.Get<IPeopleManager>().Getpeople().NowPeople[i].Mood + "</size>");
                    // Index copy for the closure; it is read from NowPeople again when the option
                    // is clicked.
                    int ID = i;
                    Action.Add(() =>
                    {
                        GameMgr.Get<IItemManager>().AddGoods(1006, -DrinkMoney);
                        Personal people = GameMgr.Get<IPeopleManager>().Getpeople().NowPeople[ID];
                        people.PeopleDrunk = MonoSingleton<App.Common.Data>.Instance.TableAgent.GetInt("Base", "DrunkMax", "Value");
                        GameMgr.Get<IPeopleManager>().ChangePeopleToPeopleAttitute(people, GameMgr.Get<IPeopleManager>().GetPeopleByID(peopleID), 10);
                        GameMgr.Get<IPeopleManager>().ChangePeopleToPeopleAttitute(GameMgr.Get<IPeopleManager>().GetPeopleByID(peopleID), people, 10);
                        // The city reaction uses 35 for the liked case and 25 for the disliked
                        // fallback, passing the member's index ID.
                        if (!GameMgr.Get<IPeopleManager>().TryLikeCurCity(35, true, Singleton<Localization>.Instance.GetText("BarWindowScript_HappyDrinkInBar"), ID))
                        {
                            GameMgr.Get<IPeopleManager>().TryLikeCurCity(25, false, Singleton<Localization>.Instance.GetText("BarWindowScript_UnhappyDrinkInBar"), ID);
                        }
                        act.Invoke();
                    });
                    ShouldShowNoOne = false;
                }
            }
            // With nobody eligible, AllDrunk is shown and nothing is charged.
            if (ShouldShowNoOne)
            {
                MonoSingleton<UIManager>.Instance.Open("DialogWindowUI", 0, "", new DialogWindowUI.DialogWindowUIArg("Common_Inform", Singleton<Localization>.Instance.GetText("BarWindowScript_AllDrunk"), null, "Common_Confirm", () =>
                {
                    return;
                }));
                return;
            }
            TextList.Add(Singleton<Localization>.Instance.GetText("Deny_SuanLe"));
            Action.Add(() =>
            {
                return;
            });
            MonoSingleton<UIManager>.Instance.Open("DialogPeople2WindowUI", 0, "", new DialogWindowUI.DialogWindowUIArg(Singleton<Localization>.Instance.GetText("BarWindowScript_Treat"), Singleton<Localization>.Instance.GetText("BarWindowScript_WhichOneToTreat"), null, TextList, Action));
        }
    }

    /// <summary>
    /// Rebuilds the cards from scratch. Old cards are destroyed; then each person in the current
    /// city's CityPeoplePair is checked against the places they may already be, and only people
    /// found nowhere get a new BarPeopleItem card. Each card's callbacks capture peopleID and type,
    /// and read the rest of the game state when clicked.
    /// </summary>
    public void UpdateList()
    {
        // Destroy is deferred to the end of the frame, so the old children still exist during this
        // call. That is why shownCount, not the child count, decides the NoPeople label at the
        // end.
        foreach (Transform child in _gos["Content"].transform)
        {
            Destroy(child.gameObject);
        }

        bool IsHaved = false;
        int shownCount = 0;

        GameMgr.Get<ICityManager>().TryGetCurrent(out CityData CityData);

        foreach (int peopleID in GetCityPeopleData().CityPeoplePair.Keys)
        {
            // Reset for each person; any of the checks below can set it.
            IsHaved = false;

            // Hidden when the person is already in the party.
            foreach (Personal HaveData in GameMgr.Get<IPeopleManager>().Getpeople().NowPeople)
            {
                if (peopleID == HaveData.PeopleID)
                {
                    IsHaved = true;
                }
            }

            foreach (KeyValuePair<string, List<Personal>> CityPeopleDatas in MonoSingleton<App.Common.Data>.Instance.Get<CityPeopleData>().CityPeopleLeaves)
            {
                // Leave lists are keyed by CurrentMap + "_" + CityId. With map 2 and city 7,
                // people left under "2_7" still show, while people left in any other city are
                // hidden.
                if (CityPeopleDatas.Key != MonoSingleton<App.Common.Data>.Instance.CurrentMap + "_" + CityData.CityId)
                {
                    foreach (Personal HaveData in CityPeopleDatas.Value)
                    {
                        if (peopleID == HaveData.PeopleID)
                        {
                            IsHaved = true;
                        }
                    }
                }
            }

            // Self cities are scanned only when the SelfCities collection exists; anyone living in
            // one is hidden.
            if (GameMgr.Get<ISelfCityManager>().GetAllSelfcity().SelfCities != null)
            {
                foreach (SelfCity data in GameMgr.Get<ISelfCityManager>().GetAllSelfcity().SelfCities.Values)
                {
                    foreach (Personal HaveData in data.GetCityPeople())
                    {
                        if (peopleID == HaveData.PeopleID)
                        {
                            IsHaved = true;
                        }
                    }
                }
            }


            // On map 0, only entries whose stored type is 0 are listed; any non-zero type is
            // hidden.
            if (GetCityPeopleData().CityPeoplePair[peopleID] != 0 && MonoSingleton<App.Common.Data>.Instance.CurrentMap == 0)
            {
                IsHaved = true;
            }

            if (!IsHaved)
            {
                // The type stored for the person picks the card label, the button text and icon,
                // and whether Button2 is shown.
                int type = GetCityPeopleData().CityPeoplePair[peopleID];
                int elu = MonoSingleton<App.Common.Data>.Instance.TableAgent.GetInt("People", peopleID.ToString(), "Eloquence");
                GameObject loadedResource = Singleton<ResourceManager>.Instance.Load<GameObject>("Prefabs/UI/BarPeopleItem");
                GameObject gogo = Instantiate(loadedResource, _gos["Content"].transform);
                shownCount++;
                gogo.transform.Find("Image").GetComponent<Image>().sprite = Singleton<ResourceManager>.Instance.Load<Sprite>("Pic/Hero/" + GameMgr.Get<IPeopleManager>().GetPeopleByID(peopleID).ImageId);
                gogo.transform.Find("Gender").GetComponent<Image>().sprite = Singleton<ResourceManager>.Instance.Load<Sprite>("Pic/item/" + GameMgr.Get<IPeopleManager>().GetPeopleByID(peopleID).Gender);
                gogo.transform.Find("Button/Image").GetComponent<Image>().sprite = Singleton<ResourceManager>.Instance.Load<Sprite>("NewUI/UIicon/" + ButtonPic(peopleID));
                gogo.transform.Find("HeroType").GetComponent<Text>().text = PeopleType(type);

                Button button = gogo.transform.Find("Text/GetInfoButton").GetComponent<Button>();
                // The name is revealed and the info window enabled only for a person the current
                // party has already met; otherwise the card shows a grey question mark and a
                // disabled button.
                if (IsPeopleBeMet(peopleID))
                {
                    button.interactable = true;
                    button.transform.Find("NameText").GetComponent<Text>().text = GameMgr.Get<IPeopleManager>().GetPeopleByID(peopleID).Name;
                    button.transform.Find("NameText").GetComponent<Text>().color = Color.white;
                    gogo.transform.Find("Text/GetInfoButton").GetComponent<Button>().onClick.RemoveAllListeners();
                    gogo.transform.Find("Text/GetInfoButton").GetComponent<Button>().onClick.AddListener(() =>
                    {
                        MonoSingleton<UIManager>.Instance.Open("PeopleInfoWindows", 0, "", new PeopleInfoWindows.EmployeeWindowUIArg(peopleID, null));
                    });
                }
                else
                {
                    button.interactable = false;
                    button.transform.Find("NameText").GetComponent<Text>().text = Singleton<Localization>.Instance.GetText("BarWindow_QuestionMark");
                    button.transform.Find("NameText").GetComponent<Text>().color = Color.gray;
                }

                // The faction is read as a string ID from the People table and turned into a
                // display name.
                gogo.transform.Find("Text/Party").GetComponent<Text>().text = Singleton<Localization>.Instance.GetText("Key_Faction") + "：" + GameMgr.Get<IFractionManager>().GetFractionName(MonoSingleton<App.Common.Data>.Instance.TableAgent.GetString("People", peopleID.ToString(), "Fraction"));
                // The success rate uses the same formula as the eloquence roll, so the shown
                // percentage matches the chance CheckEloquence applies.
                gogo.transform.Find("Text/Rate").GetComponent<Text>().text = Singleton<Localization>.Instance.GetText("BarWindowScript_SuccessRateToChat") + TalkPercent(elu);
                gogo.transform.Find("Button/Text").GetComponent<Text>().text = ButtonType(type);
                gogo.transform.Find("Button").GetComponent<Button>().onClick.RemoveAllListeners();
                gogo.transform.Find("Button").GetComponent<Button>().onClick.AddListener(() =>
                {
                    // Mates (type 5) skip both the eloquence roll and the faction check; every
                    // other type needs both. The icon reset and the redraw run right after the
                    // call, before any dialog it opened is answered.
                    MeetThePeoleCheck(peopleID, -1, type != 5, type != 5);
                    gogo.transform.Find("Button/Image").GetComponent<Image>().sprite = Singleton<ResourceManager>.Instance.Load<Sprite>("NewUI/UIicon/" + ButtonPic(peopleID));
                    UpdateList();
                });

                // Button2, the interaction menu, is hidden for mates.
                gogo.transform.Find("Button2").gameObject.SetActive(type != 5);
                gogo.transform.Find("Button2").GetComponent<Button>().onClick.RemoveAllListeners();
                // The portrait is loaded once per card and reused as the dialog image.
                Sprite PeopleImg = Singleton<ResourceManager>.Instance.Load<Sprite>("Pic/Hero/" + GameMgr.Get<IPeopleManager>().GetPeopleByID(peopleID).ImageId);
                gogo.transform.Find("Button2").GetComponent<Button>().onClick.AddListener(() =>
                {
                    // The interaction menu opens only after the 30-minute eloquence roll of the
                    // two-argument MeetThePeoleCheck passes.
                    MeetThePeoleCheck(peopleID, () =>
                    {
                        // The title is the table PeopleName with RealName in small text. The body
                        // says whether the party knows the person through an old friend, giving
                        // that friend's last name, or is meeting a stranger. The eight labels and
                        // eight actions that follow pair by position: treat, quarrel, blackmail,
                        // sweeten, trade waste, tease, catch up, nothing else.
                        MonoSingleton<UIManager>.Instance.Open("DialogPeopleWindowUI", 2, "",
                        new DialogWindowUI.DialogWindowUIArg(MonoSingleton<App.Common.Data>.Instance.TableAgent.GetString("People",
                        peopleID + "", "PeopleName") + "\n<size=20>" + GameMgr.Get<IPeopleManager>().GetPeopleByID(peopleID).RealName + "</size>",
                        "<size=28>" + (GameMgr.Get<IPeopleManager>().TryGetOldFriend(peopleID, out List<int> ids, out string lastname) ?
                        Singleton<Localization>.Instance.Format("BarWindowScript_KnowHim",
                        new string[]
                        {
                                        lastname
                        }) + "</size>" : Singleton<Localization>.Instance.GetText("BarWindowScript_Stranger") + "</size>") + "\n\n" + Singleton<Localization>.Instance.GetText("BarWindowScript_WhatToDo"), PeopleImg,
                        new List<string>() { Singleton<Localization>.Instance.GetText("BarWindowScript_TreatToDrink"), Singleton<Localization>.Instance.GetText("BarWindowScript_Quarrel"),
                        Singleton<Localization>.Instance.GetText("BarWindowScript_BalckMail") ,Singleton<Localization>.Instance.GetText("BarWindowScript_Sweeten"), Singleton<Localization>.Instance.GetText("BarWindowScript_TradeWaste"),
                        Singleton<Localization>.Instance.GetText("BarWindowScript_Tease"),Singleton<Localization>.Instance.GetText("BarWindowScript_CatchUp"), Singleton<Localization>.Instance.GetText("Key_NothingElse")},
                        new List<System.Action>() {()=>
                        {
                            // Treat: after the price is confirmed, DrinkInBar shows the member
                            // menu. Only if a member is chosen does act raise the person's faction
                            // friendliness by 2, remove the person from the list and redraw.
                            MonoSingleton<UIManager>.Instance.Open("DialogWindowUI", 0, "", new DialogWindowUI.DialogWindowUIArg("Common_Inform",string.Format(Singleton<Localization>.Instance.GetText("BarWindowScript_TreatConfirm"),DrinkMoney),null, "Common_Confirm", "Deny_SuanLe",() =>
                            {
                                System.Action act = () =>
                                {
                                    GameMgr.Get<IFractionManager>().ChangeFractionFriendly(GameMgr.Get<IPeopleManager>().GetPeopleByID(peopleID).FractionID, 2);
                                    GameMgr.Get<ICityPeopleManager>().RemovePeopleFromList(peopleID);
                                    UpdateList();
                                };
                                DrinkInBar(DrinkMoney, peopleID, act);
                            }));} ,()=>
                        {
                            // Quarrel: on confirmation, friendliness with the person's faction
                            // drops by 10, a fight opens with the person's Battle value plus "_2",
                            // the person leaves the list and ChageStatus(true, 6) is applied.
                            MonoSingleton<UIManager>.Instance.Open("DialogWindowUI", 0, "", new DialogWindowUI.DialogWindowUIArg("Common_Inform",Singleton<Localization>.Instance.GetText("BarWindowScript_LowerThePartyOpinion1"), null, "Common_Confirm", "Deny_SuanLe", () =>
                            {
                                GameMgr.Get<IFractionManager>().ChangeFractionFriendly(MonoSingleton<App.Common.Data>.Instance.TableAgent.GetString("People", peopleID.ToString(), "Fraction"), -10);
                                MonoSingleton<UIManager>.Instance.Open("UnderAttackUI", 2, "",
                                    GameMgr.Get<IPeopleManager>().GetPeopleByID(peopleID).Battle + "_2");
                                GameMgr.Get<ICityPeopleManager>().RemovePeopleFromList(peopleID);
                                GameMgr.Get<IPeopleManager>().ChageStatus(true, 6);
                                UpdateList();
                            }));
                        } ,()=>
                        {
                            // Blackmail works only when CheckCurrentCityFractionOrder("1") holds;
                            // otherwise the CantExtort notice is shown.
                            if 	(GameMgr.Get<IFractionManager>().CheckCurrentCityFractionOrder("1"))
                            {
                                MonoSingleton<UIManager>.Instance.Open("DialogWindowUI", 0, "", new DialogWindowUI.DialogWindowUIArg("Common_Inform",Singleton<Localization>.Instance.GetText("BarWindowScript_LowerThePartyOpinion1"), null, "Common_Confirm", "Deny_SuanLe", () =>
                                {
                                    // The person's Spend from the People table is the payout.
                                    int charge = MonoSingleton<App.Common.Data>.Instance.TableAgent.GetInt("People", peopleID.ToString(), "Spend");
                                    // Friendliness falls by charge / 300, truncated toward zero: a
                                    // charge of 900 costs 3, 450 costs 1, and anything under 300
                                    // costs nothing.
                                    GameMgr.Get<IFractionManager>().ChangeFractionFriendly(MonoSingleton<App.Common.Data>.Instance.TableAgent.GetString("People", peopleID.ToString(), "Fraction"),-(int)(charge/300f));
                                    GameMgr.Get<IItemManager>().AddGoods(1006, charge);
                                    GameMgr.Get<ICityPeopleManager>().RemovePeopleFromList(peopleID);
                                    GameMgr.Get<IPeopleManager>().ChageStatus(true, 6);
                                    // Every party member and the victim lose 30 attitude toward
                                    // each other.
                                    for (int i = 0; i < GameMgr.Get<IPeopleManager>().Getpeople().NowPeople.Count; i++)
                                    {
                                        GameMgr.Get<IPeopleManager>().ChangePeopleToPeopleAttitute(GameMgr.Get<IPeopleManager>().Getpeople().NowPeople[i], GameMgr.Get<IPeopleManager>().GetPeopleByID(peopleID), -30);
                                        GameMgr.Get<IPeopleManager>().ChangePeopleToPeopleAttitute(GameMgr.Get<IPeopleManager>().GetPeopleByID(peopleID), GameMgr.Get<IPeopleManager>().Getpeople().NowPeople[i], -30);
                                    }
                                    MonoSingleton<UIManager>.Instance.Open("DialogWindowUI", 0, "", new DialogWindowUI.DialogWindowUIArg("Common_Inform", string.Format(Singleton<Localization>.Instance.GetText("BarWindowScript_SuccessfulExtortion"), charge),null, "Common_Confirm", () =>
                                    {
                                        return;
                                    }));
                                    UpdateList();
                                }));
                                return;
                            }
                            MonoSingleton<UIManager>.Instance.Open("DialogWindowUI", 0, "", new DialogWindowUI.DialogWindowUIArg("Common_Inform", Singleton<Localization>.Instance.GetText("BarWindowScript_CantExtort"), null, "Common_Confirm", () =>
                            {
                                return;
                            }));

                        },()=>
                        {
                            // Sweeten: confirming runs the eloquence-free check with type 0, so a
                            // pass leads to ShowEmployee, but the faction check still applies.
                            MonoSingleton<UIManager>.Instance.Open("DialogWindowUI", 0, "", new DialogWindowUI.DialogWindowUIArg("Common_Inform", Singleton<Localization>.Instance.GetText("BarWindowScript_LowerThePartyOpinion2"), null, "Common_Confirm", "Deny_SuanLe", () =>
                            {
                                MeetThePeoleCheck(peopleID, 0, false);
                                // This drop of 10 runs as soon as the check returns, whether or
                                // not the meeting went ahead.
                                GameMgr.Get<IFractionManager>().ChangeFractionFriendly(MonoSingleton<App.Common.Data>.Instance.TableAgent.GetString("People", peopleID.ToString(), "Fraction"), -10);
                            }));
                        },()=>
                        {
                            // Trade opens BargainWindow with the person's ID; the person stays on
                            // the list.
                            MonoSingleton<UIManager>.Instance.Open("BargainWindow", 2, "", peopleID);

                        }
                        ,()=>
                        {
                            string text = "";
                            // Tease walks the party. A member whose Couple is this person
                            // overwrites any text gathered so far with the mate line, gets
                            // RecoverMood(-200, …, 4) and ends the loop. Other members react only
                            // when CheckHappyEffective holds for them.
                            for (int i = 0; i < GameMgr.Get<IPeopleManager>().Getpeople().NowPeople.Count; i++)
                            {
                                if (GameMgr.Get<IPeopleManager>().Getpeople().NowPeople[i].Couple == peopleID)
                                {
                                    text = string.Format(Singleton<Localization>.Instance.GetText("BarWindowScript_MateMakeLove"), GameMgr.Get<IPeopleManager>().Getpeople().NowPeople[i].Name, GameMgr.Get<IPeopleManager>().GetPeopleByID(peopleID).Name) + "\n";
                                    GameMgr.Get<IPeopleEvent>().RecoverMood(-200, GameMgr.Get<IPeopleManager>().Getpeople().NowPeople[i].PeopleID, 4);
                                    break;
                                }
                                else if (GameMgr.Get<IPeopleManager>().CheckHappyEffective(GameMgr.Get<IPeopleManager>().Getpeople().NowPeople[i], GameMgr.Get<IPeopleManager>().GetPeopleByID(peopleID)))
                                {
                                    // Charm is compared with the person's Charm. With a target
                                    // charm of 5, a member with 3 fails (3 < 4), a member with 6
                                    // succeeds, and a member with 4 or 5 gets the partial result.
                                    if (GameMgr.Get<IPeopleManager>().Getpeople().NowPeople[i].Charm < GameMgr.Get<IPeopleManager>().GetPeopleByID(peopleID).Charm - 1)
                                    {
                                        // Failure raises Mood by 20 and costs 10 attitude each
                                        // way.
                                        GameMgr.Get<IPeopleManager>().Getpeople().NowPeople[i].Mood += 20;
                                        text += string.Format(Singleton<Localization>.Instance.GetText("BarWindowScript_FailTease"),GameMgr.Get<IPeopleManager>().Getpeople().NowPeople[i].Name) + "\n";
                                        GameMgr.Get<IPeopleManager>().ChangePeopleToPeopleAttitute(GameMgr.Get<IPeopleManager>().Getpeople().NowPeople[i], GameMgr.Get<IPeopleManager>().GetPeopleByID(peopleID), -10);
                                        GameMgr.Get<IPeopleManager>().ChangePeopleToPeopleAttitute(GameMgr.Get<IPeopleManager>().GetPeopleByID(peopleID), GameMgr.Get<IPeopleManager>().Getpeople().NowPeople[i], -10);
                                    }
                                    else if (GameMgr.Get<IPeopleManager>().Getpeople().NowPeople[i].Charm > GameMgr.Get<IPeopleManager>().GetPeopleByID(peopleID).Charm)
                                    {
                                        // Success calls RecoverMood with -40 and adds 20 attitude
                                        // each way.
                                        GameMgr.Get<IPeopleEvent>().RecoverMood(-40, GameMgr.Get<IPeopleManager>().Getpeople().NowPeople[i].PeopleID, 4);
                                        text += string.Format(Singleton<Localization>.Instance.GetText("BarWindowScript_SuccessfulTease"),GameMgr.Get<IPeopleManager>().Getpeople().NowPeople[i].Name, GameMgr.Get<IPeopleManager>().GetPeopleByID(peopleID).Name) + "\n";
                                        GameMgr.Get<IPeopleManager>().ChangePeopleToPeopleAttitute(GameMgr.Get<IPeopleManager>().Getpeople().NowPeople[i], GameMgr.Get<IPeopleManager>().GetPeopleByID(peopleID), 20);
                                        GameMgr.Get<IPeopleManager>().ChangePeopleToPeopleAttitute(GameMgr.Get<IPeopleManager>().GetPeopleByID(peopleID), GameMgr.Get<IPeopleManager>().Getpeople().NowPeople[i], 20);
                                    }
                                    else
                                    {
                                        // Partial success adds 10 attitude each way and changes no
                                        // mood.
                                        GameMgr.Get<IPeopleManager>().ChangePeopleToPeopleAttitute(GameMgr.Get<IPeopleManager>().Getpeople().NowPeople[i], GameMgr.Get<IPeopleManager>().GetPeopleByID(peopleID), 10);
                                        GameMgr.Get<IPeopleManager>().ChangePeopleToPeopleAttitute(GameMgr.Get<IPeopleManager>().GetPeopleByID(peopleID), GameMgr.Get<IPeopleManager>().Getpeople().NowPeople[i], 10);
                                        text += string.Format(Singleton<Localization>.Instance.GetText("BarWindowScript_LittleSucessfulTease"),GameMgr.Get<IPeopleManager>().Getpeople().NowPeople[i].Name) + "\n";
                                    }
                                }
                            }
                            // If no member reacted, the neutral message is shown and the person
                            // stays on the list; any reaction removes them.
                            if (text == "")
                            {
                                MonoSingleton<UIManager>.Instance.Open("DialogWindowUI", 0, "", new DialogWindowUI.DialogWindowUIArg("Common_Inform", Singleton<Localization>.Instance.GetText("BarWindowScript_NormalTease"), null, "Common_Confirm", () =>
                                {
                                    return;
                                }));
                                return;
                            }
                            MonoSingleton<UIManager>.Instance.Open("DialogWindowUI", 0, "", new DialogWindowUI.DialogWindowUIArg("Common_Inform", text, null, "Common_Confirm", () =>
                            {
                                return;
                            }));
                            GameMgr.Get<ICityPeopleManager>().RemovePeopleFromList(peopleID);
                            UpdateList();
                        },()=>
                        {
                            string text = "";
                            // Catch up has an effect only when TryGetOldFriend finds old friends.
                            // Each of them gains 10 attitude both ways with the person and loses
                            // 30 Mood.
                            if(GameMgr.Get<IPeopleManager>().TryGetOldFriend(peopleID,out List<int> ids,out string lastname))
                            {
                                text = string.Format(Singleton<Localization>.Instance.GetText("BarWindowScript_OldFriendChat"), lastname, GameMgr.Get<IPeopleManager>().GetPeopleByID(peopleID).Name);
                                foreach (int ID in ids)
                                {
                                    GameMgr.Get<IPeopleManager>().ChangePeopleToPeopleAttitute(GameMgr.Get<IPeopleManager>().GetPeopleByID(ID), GameMgr.Get<IPeopleManager>().GetPeopleByID(peopleID), 10);
                                    GameMgr.Get<IPeopleManager>().ChangePeopleToPeopleAttitute(GameMgr.Get<IPeopleManager>().GetPeopleByID(peopleID), GameMgr.Get<IPeopleManager>().GetPeopleByID(ID), 10);
                                    GameMgr.Get<IPeopleManager>().GetPeopleByID(ID).Mood -= 30;
                                }
                            }
                            // With no old friend, the stranger message is shown and the person
                            // stays on the list.
                            if (text == "")
                            {
                                MonoSingleton<UIManager>.Instance.Open("DialogWindowUI", 0, "", new DialogWindowUI.DialogWindowUIArg("Common_Inform", Singleton<Localization>.Instance.GetText("BarWindowScript_StrangerChat"), null, "Common_Confirm", () =>
                                {
                                    return;
                                }));
                                return;
                            }
                            MonoSingleton<UIManager>.Instance.Open("DialogWindowUI", 0, "", new DialogWindowUI.DialogWindowUIArg("Common_Inform", text, null, "Common_Confirm", () =>
                            {
                                return;
                            }));
                            GameMgr.Get<ICityPeopleManager>().RemovePeopleFromList(peopleID);
                            UpdateList();
                        }
                        ,()=>
                        {
                            return;
                        } }));
                    });
                });
            }
        }
        // The placeholder appears only when no card was created in this pass.
        _gos["BarWindow"].transform.Find("NoPeople").gameObject.SetActive(shownCount == 0);
    }

    /// <summary>
    /// Label for the type stored in CityPeoplePair. Types 0 and 4 share the Unemployed text, and
    /// unknown types give an empty string.
    /// </summary>
    private string PeopleType(int type)
    {
        switch (type)
        {
            case 0: return Singleton<Localization>.Instance.GetText("BarWindowScript_Unemployed");
            case 1: return Singleton<Localization>.Instance.GetText("BarWindowScript_Scavenger");
            case 2: return Singleton<Localization>.Instance.GetText("BarWindowScript_BountyHunter");
            case 3: return Singleton<Localization>.Instance.GetText("BarWindowScript_ChamberMember");
            case 4: return Singleton<Localization>.Instance.GetText("BarWindowScript_Unemployed");
            case 5: return Singleton<Localization>.Instance.GetText("Common_Mate");
            default: return "";
        }
    }

    /// <summary>
    /// Main-button text for each stored type, using the same numbering as PeopleType and
    /// MeetPeople.
    /// </summary>
    private string ButtonType(int type)
    {
        switch (type)
        {
            case 0: return Singleton<Localization>.Instance.GetText("BarWindowScript_Recruit");
            case 1: return Singleton<Localization>.Instance.GetText("BarWindowScript_PurchaseScrap");
            case 2: return Singleton<Localization>.Instance.GetText("BarWindowScript_PurchaseBounty");
            case 3: return Singleton<Localization>.Instance.GetText("BarWindowScript_ExpressDeliveryReceipt");
            case 4: return Singleton<Localization>.Instance.GetText("BarWindowScript_HaveFun");
            case 5: return Singleton<Localization>.Instance.GetText("BarWindowScript_CallBack");
            default: return "";
        }
    }

    /// <summary>
    /// Icon name under NewUI/UIicon. It reads the type again from the current city's data; types 0
    /// and 5 share the Recruit icon.
    /// </summary>
    private string ButtonPic(int ID)
    {
        switch (GetCityPeopleData().CityPeoplePair[ID])
        {
            case 0: return "Recruit";
            case 1: return "TechIcon3";
            case 2: return "Hunt";
            case 3: return "Mission";
            case 4: return "TechIcon2";
            case 5: return "Recruit";
            default: return "";
        }
    }

    /// <summary>
    /// Dispatches a meeting on its type. Some cases remove the person from the city list and redraw
    /// at once, while hiring and missions leave that to their own windows. After the switch,
    /// CheckFirstMeetPeople and UpdateCityPeopleMeetPeople run for every type, including values
    /// that have no case.
    /// </summary>
    private void MeetPeople(int ID, int type)
    {
        // -1 means the type stored for this person in the current city.
        if (type == -1)
        {
            type = GetCityPeopleData().CityPeoplePair[ID];
        }
        switch (type)
        {
            case 0:
                // Hiring removes the person only inside its own confirm callback.
                ShowEmployee(ID);
                break;
            case 1:
                // Type 1 forces event 9235 and removes the person immediately.
                GameMgr.Get<IEventManager>().ForceEvent(9235);
                GameMgr.Get<ICityPeopleManager>().RemovePeopleFromList(ID);
                UpdateList();
                break;
            case 2:
                // The person is removed right after ShowHunt returns, which is before the player
                // answers its dialog, so they leave even if the offer is declined.
                ShowHunt();
                GameMgr.Get<ICityPeopleManager>().RemovePeopleFromList(ID);
                UpdateList();
                break;
            case 3:
                // Mission givers stay on the list; their mission is kept in PeopleMissionPairs.
                ShowMission(ID);
                break;
            case 4:
                // As with the hunt, the person is removed as soon as Pleasure has opened its
                // dialog.
                Pleasure(ID);
                GameMgr.Get<ICityPeopleManager>().RemovePeopleFromList(ID);
                UpdateList();
                break;
            case 5:
                // A mate is removed from the list only if GetPeopleFromCity reports success.
                if (GameMgr.Get<ICityPeopleManager>().GetPeopleFromCity(ID))
                {
                    GameMgr.Get<ICityPeopleManager>().RemovePeopleFromList(ID);
                }
                UpdateList();
                break;
        }
        GameMgr.Get<IPeopleUpgradeManager>().CheckFirstMeetPeople(ID);
        GameMgr.Get<IPeopleUpgradeManager>().UpdateCityPeopleMeetPeople(ID);
    }

    /// <summary>
    /// Faction gate before a meeting. People without a faction, or with a positive attitude, go
    /// straight to act. Otherwise a dialog shows the faction name, the attitude and DrinkMoney, and
    /// offers a treat; declining ends the meeting.
    /// </summary>
    private void CheckFriendly(int ID, System.Action act,bool ShouldCheckFriendly = true)
    {
        Personal people = GameMgr.Get<IPeopleManager>().GetPeopleByID(ID);
        // A negative faction ID means no faction and skips the check; int.Parse throws
        // FormatException if FractionID is not an integer string.
        if (int.Parse(people.FractionID) < 0)
        {
            act.Invoke();
            return;
        }
        // An attitude at or below zero blocks the meeting unless ShouldCheckFriendly is false,
        // which is the case for mates.
        if (GameMgr.Get<IFractionManager>().GetFractionAttitude(people.FractionID) <= 0 & ShouldCheckFriendly)
        {
            MonoSingleton<UIManager>.Instance.Open("DialogWindowUI", 0, "", new DialogWindowUI.DialogWindowUIArg("Common_Inform", Singleton<Localization>.Instance.Format("BarWindowScript_PartyOfPeople",
                new string[]
                {
                    GameMgr.Get<IFractionManager>().GetFractionName(people.FractionID)??""
                }) + "\n" + Singleton<Localization>.Instance.Format("BarWindowScript_LowOpinionForChat",new string[]
                {
                    GameMgr.Get<IFractionManager>().GetFractionAttitude(people.FractionID)+"",DrinkMoney.ToString()
                }), null, Singleton<Localization>.Instance.GetText("BarWindowScript_Zhong"), "Deny_SuanLe", () =>
            {
                // Treating runs DrinkInBar; only when a member is actually chosen does
                // friendliness rise by 1 and the meeting continue.
                System.Action act2 = () =>
                {
                    GameMgr.Get<IFractionManager>().ChangeFractionFriendly(people.FractionID, 1);
                    act.Invoke();
                };
                DrinkInBar(DrinkMoney, people.PeopleID, act2);
            }));
        }
        else
        {
            act.Invoke();
        }
    }

    /// <summary>
    /// Hire flow. It finds the person in the AllPeople pool and opens EmployeeWindow1, whose
    /// confirm callback checks party space and funds before recruiting. Recruiting adds the person
    /// to the party, removes them from the pool and the city list, and raises faction friendliness.
    /// In PayMode, outstanding back pay can be demanded first.
    /// </summary>
    private void ShowEmployee(int ID)
    {
        // An empty AllPeople pool means nobody can be hired.
        if (GameMgr.Get<IPeopleManager>().Getpeople().AllPeople.Count <= 0)
        {
            MonoSingleton<UIManager>.Instance.Open("DialogWindowUI", 0, "", new DialogWindowUI.DialogWindowUIArg("Common_Inform", Singleton<Localization>.Instance.GetText("BarWindowScript_NoOneAvailable2"), null, "Common_Confirm", () =>
            { return; }));
            return;
        }
        int SpeedMoney = 0;
        // The string "null" marks not found; the name of the matching record replaces it.
        string text = "null";
        Personal people = new Personal();
        foreach (Personal HaveData in GameMgr.Get<IPeopleManager>().Getpeople().AllPeople)
        {
            if (HaveData.PeopleID == ID)
            {
                text = HaveData.Name;
                SpeedMoney = HaveData.Spend;
                people = HaveData;
                break;
            }
        }

        // A person absent from the pool cannot be hired.
        if (text == "null")
        {
            MonoSingleton<UIManager>.Instance.Open("DialogWindowUI", 0, "", new DialogWindowUI.DialogWindowUIArg("Common_Inform", Singleton<Localization>.Instance.GetText("BarWindowScript_CantHireHim"), null, "Common_Confirm",
                () =>
                { return; }));
            return;
        }
        MonoSingleton<UIManager>.Instance.Open("EmployeeWindow1", 0, "", new EmployeeWindow1.EmployeeWindowUIArg(ID, () =>
        {
            // The party is full when NowPeople.Count reaches MaxPeople + PeoplePlus; with 5 + 1, a
            // sixth member blocks further hiring.
            if (MonoSingleton<App.Common.Data>.Instance.Get<PeopleData>().NowPeople.Count >= MonoSingleton<App.Common.Data>.Instance.Get<AutoData>()._autoMain.MaxPeople + MonoSingleton<App.Common.Data>.Instance.Get<AutoData>()._autoMain.PeoplePlus)
            {
                MonoSingleton<UIManager>.Instance.Open("DialogWindowUI", 0, "", new DialogWindowUI.DialogWindowUIArg("Common_Inform", Singleton<Localization>.Instance.GetText("BarWindowScript_CarFull"), null, "Common_Confirm", () =>
                { return; }));
                return;
            }
            else if (GameMgr.Get<IItemManager>().GetGoods(1006).GoodsCout < SpeedMoney)
            {
                MonoSingleton<UIManager>.Instance.Open("DialogWindowUI", 0, "", new DialogWindowUI.DialogWindowUIArg("Common_Inform", Singleton<Localization>.Instance.GetText("BarWindowScript_NoMoney1"), null, "Confirm_WoZhiDaoLe", () =>
                { return; }));
                return;
            }
            else
            {
                // Recruiting step, shared by the direct path and the back-pay path, so both charge
                // Spend and update the same lists.
                System.Action getPeople = () =>
                {
                    GameMgr.Get<IItemManager>().GetGoods(1006).GoodsCout -= SpeedMoney;
                    MonoSingleton<App.Common.Data>.Instance.Get<PeopleData>().NowPeople.Add(people);
                    MonoSingleton<ArchivementMono>.Instance.archivementGlobalData.PlayerStatus.PeopleRecruit++;
                    // AllPeople is walked backwards so RemoveAt(i) does not shift entries still to
                    // be visited; every record with the hired ID is removed.
                    for (int i = GameMgr.Get<IPeopleManager>().Getpeople().AllPeople.Count - 1; i >= 0; i--)
                    {
                        if (ID == GameMgr.Get<IPeopleManager>().Getpeople().AllPeople[i].PeopleID)
                        {
                            GameMgr.Get<ICityPeopleManager>().RemovePeopleFromList(ID);
                            GameMgr.Get<IPeopleManager>().Getpeople().AllPeople.RemoveAt(i);
                        }
                    }
                    // The faction gain is 1 in PayMode and 5 otherwise.
                    GameMgr.Get<IFractionManager>().ChangeFractionFriendly(people.FractionID, MonoSingleton<App.Common.Data>.Instance.Get<MapDatas>().GameModes.PayMode? 1 : 5);
                    UpdateList();
                };

                if (MonoSingleton<App.Common.Data>.Instance.Get<MapDatas>().GameModes.PayMode)
                {
                    // In PayMode the recruit is flagged as needing pay; payData is created first
                    // if it is missing.
                    if (people.payData == null) people.payData = new PayData();
                    people.payData.needPay = true;
                    // A negative prePayMonth is back pay owed: money = -prePayMonth * Pay, so -2
                    // months at a Pay of 150 is 300. Hiring then waits for the player to accept
                    // and for ItemData.Money to cover the amount.
                    if (people.payData.prePayMonth < 0)
                    {
                        int money = -people.payData.prePayMonth * people.Pay;
                        MonoSingleton<UIManager>.Instance.Open("DialogWindowUI", 0, "", new DialogWindowUI.DialogWindowUIArg("Common_Inform", string.Format(Singleton<Localization>.Instance.GetText("BarWindowScript_NeedToPayBill"), money), null, "Confirm_HaoBa", "Confirm_ZaiJian",
                            () =>
                            {
                                if (MonoSingleton<App.Common.Data>.Instance.Get<ItemData>().Money < money)
                                {
                                    MonoSingleton<UIManager>.Instance.Open("DialogWindowUI", 0, "", new DialogWindowUI.DialogWindowUIArg("Common_Inform", Singleton<Localization>.Instance.GetText("PeopleEvent_NoWage"), null, "Confirm_WoZhiDaoLe", () =>
                                    { return; }));
                                    return;
                                }
                                // The recruit joins first; then the arrears are cleared and the
                                // money is taken.
                                getPeople.Invoke();
                                people.payData.prePayMonth = 0;
                                MonoSingleton<App.Common.Data>.Instance.Get<ItemData>().Money -= money;
                                MonoSingleton<UIManager>.Instance.Open("DialogWindowUI", 0, "", new DialogWindowUI.DialogWindowUIArg("Common_Inform", string.Format(Singleton<Localization>.Instance.GetText("Common_LoseMoney"), money), null, "Confirm_WoZhiDaoLe", () =>
                                { return; }));
                            }));
                        // Return so getPeople does not also run directly below.
                        return;
                    }
                }
                // No arrears, or PayMode off: recruit immediately.
                getPeople.Invoke();
            }
        }));
    }

    /// <summary>
    /// Mission offer. It requires team morality of at least 5 and an available mission slot, reuses
    /// the mission cached for this person, and opens MissionWindow.
    /// </summary>
    private void ShowMission(int ID)
    {
        if (GameMgr.Get<ITeamManager>().GetTeamMorality() < 5)
        {
            MonoSingleton<UIManager>.Instance.Open("DialogWindowUI", 0, "", new DialogWindowUI.DialogWindowUIArg("Common_Inform", Singleton<Localization>.Instance.GetText("BarWindowScript_LowMoralityForTask"), null, "Common_Confirm",
                () =>
                { return; }));
            return;
        }
        if (!GameMgr.Get<IMissionManager>().ExistAvailableMission())
        {
            MonoSingleton<UIManager>.Instance.Open("DialogWindowUI", 0, "", new DialogWindowUI.DialogWindowUIArg("Common_Inform", Singleton<Localization>.Instance.GetText("BarWindowScript_ToManyCommissions"),
            null, "Common_Confirm", () =>
            { return; }));
            return;
        }
        int MissionID = 0;


        // Each person keeps one mission in PeopleMissionPairs, so repeat visits show the same one;
        // when none is stored, a new one is picked for the person's faction.
        if (!GameMgr.Get<ICityPeopleManager>().GetCityPeopleDatas().PeopleMissionPairs.ContainsKey(ID))
        {
            MissionID = GameMgr.Get<IMissionManager>().PickMissionId();
            Mission mission = GameMgr.Get<IMissionManager>().GetMission(MissionID, GameMgr.Get<IPeopleManager>().GetPeopleByID(ID).FractionID);
            GameMgr.Get<ICityPeopleManager>().GetCityPeopleDatas().PeopleMissionPairs.Add(ID, mission);

        }
        else
        {
            MissionID = GameMgr.Get<ICityPeopleManager>().GetCityPeopleDatas().PeopleMissionPairs[ID].Id;
            // A stored mission whose ID is no longer legal is dropped and replaced the same way.
            if (!GameMgr.Get<IMissionManager>().CheckMissionIDLegal(MissionID))
            {
                GameMgr.Get<ICityPeopleManager>().GetCityPeopleDatas().PeopleMissionPairs.Remove(ID);
                MissionID = GameMgr.Get<IMissionManager>().PickMissionId();
                Mission mission = GameMgr.Get<IMissionManager>().GetMission(MissionID, GameMgr.Get<IPeopleManager>().GetPeopleByID(ID).FractionID);
                GameMgr.Get<ICityPeopleManager>().GetCityPeopleDatas().PeopleMissionPairs.Add(ID, mission);
            }
        }
        string fra = GameMgr.Get<IPeopleManager>().GetPeopleByID(ID).FractionID;
        // The argument string is MissionID_0_faction_personID, for example 42_0_3_17 for mission
        // 42, faction "3" and person 17.
        MonoSingleton<UIManager>.Instance.Open("MissionWindow", 0, "MissionWindow", MissionID + "_" + 0 + "_" + fra + $"_{ID}");
    }

    private void ShowHunt()
    {
        // Blocked while task 9177 or 9181 exists.
        if (GameMgr.Get<ITaskManager>().ExistTask(9177) || GameMgr.Get<ITaskManager>().ExistTask(9181))
        {
            MonoSingleton<UIManager>.Instance.Open("DialogWindowUI", 0, "", new DialogWindowUI.DialogWindowUIArg("Common_Inform", Singleton<Localization>.Instance.GetText("BarWindowScript_HaveABountyTask"),
                null, "Common_Confirm", () =>
                { return; }));
            return;
        }

        MonoSingleton<UIManager>.Instance.Open("DialogWindowUI", 0, "", new DialogWindowUI.DialogWindowUIArg("Common_Inform", Singleton<Localization>.Instance.GetText("BarWindowScript_BuyIntelligenceOfBuntyTask"), null, "Common_Confirm", "Common_Cancel",
            () =>
        {
            // Needs at least 100 of goods 1006; this is checked when the first dialog is
            // confirmed.
            if (GameMgr.Get<IItemManager>().GetGoods(1006).GoodsCout < 100)
            {
                MonoSingleton<UIManager>.Instance.Open("DialogWindowUI", 0, "", new DialogWindowUI.DialogWindowUIArg("Common_Inform", Singleton<Localization>.Instance.GetText("BarWindowScript_NoMoney1"), null, "Common_Confirm",
                    () =>
                    { return; }));
                return;
            }
            MonoSingleton<UIManager>.Instance.Open("DialogWindowUI", 0, "", new DialogWindowUI.DialogWindowUIArg("Common_Inform", Singleton<Localization>.Instance.GetText("BarWindowScript_FindPositionOfBountyTask"), null, "Common_Confirm",
                () =>
                {
                    // The cost is taken only when the second dialog is confirmed: task 9177 is
                    // added, 100 is removed and event 9176 is scheduled 4000 minutes later.
                    GameMgr.Get<ITaskManager>().AddTask(9177);
                    GameMgr.Get<IItemManager>().AddGoods(1006, -100);
                    GameMgr.Get<IEventManager>().DelayEvent(9176, GameDateTime.ByMinutes(4000));
                }));
        }));
    }

    /// <summary>
    /// The pass chance comes from the gap between the person's eloquence E and the team's: as1 = (E
    /// - team) / E. With E 10 and team 6, as1 is 0.4, and a roll above it passes, about 60% of the
    /// time. A team at or above E makes as1 zero or negative, so nearly every roll passes.
    /// </summary>
    private bool CheckEloquence(int Eloquece)
    {
        int myYel = GameMgr.Get<ITeamManager>().GetTeamEloquence();
        float as1 = (float)(Eloquece - myYel) / Eloquece;
        return Random.Range(0f, 1f) > as1;
    }

    /// <summary>
    /// Same formula as CheckEloquence, with as1 clamped at zero and shown with one decimal: E 10
    /// and team 6 give "60.0%", and a team at least as eloquent as E gives "100.0%".
    /// </summary>
    private string TalkPercent(int Eloquece)
    {
        int myYel = GameMgr.Get<ITeamManager>().GetTeamEloquence();
        float as1 = (float)(Eloquece - myYel) / Eloquece;
        as1 = as1 > 0 ? as1 : 0;
        return ((1 - as1) * 100).ToString("F1") + "%";
    }

    /// <summary>
    /// Pleasure offer. It finds the person in AllPeople, works out the price, and lists the party
    /// members who can take part. On confirmation it charges the price, spends 120 minutes, and
    /// grades each member by the combined charm of member and person.
    /// </summary>
    private void Pleasure(int ID)
    {
        int price = 0;
        System.Text.StringBuilder builder = new System.Text.StringBuilder();
        List<Personal> CanPlay = new List<Personal>();
        string gender = "";
        int CharmOthers = 0;
        Personal people = new Personal();
        foreach (Personal HaveData in GameMgr.Get<IPeopleManager>().Getpeople().AllPeople)
        {
            if (HaveData.PeopleID == ID)
            {
                people = HaveData;
                // Gender 0 shows the female label; anything else shows the male label.
                gender = people.Gender == 0 ? Singleton<Localization>.Instance.GetText("Key_Female") : Singleton<Localization>.Instance.GetText("Key_Male");
                CharmOthers = people.Charm;
                // The price is the table Spend / 4 with integer division; a Spend of 200 gives 50.
                price = MonoSingleton<App.Common.Data>.Instance.TableAgent.GetInt("People", people.PeopleID.ToString(), "Spend") / 4;

                System.Text.StringBuilder Valid = new System.Text.StringBuilder();
                foreach (Personal HavePeople in GameMgr.Get<IPeopleManager>().Getpeople().NowPeople)
                {
                    // Members with buff "79", or for whom CheckHappyEffective fails, are left out.
                    if (!HavePeople.PeopleBuff.ContainsKey("79") && GameMgr.Get<IPeopleManager>().CheckHappyEffective(HavePeople, people))
                    {
                        CanPlay.Add(HavePeople);
                        Valid.Append(HavePeople.Name + " ");
                    }
                }

                builder.Append(Singleton<Localization>.Instance.Format("BarWindowScript_WantMakeLove", new string[]
                {

                    people.Name,
                        gender,
                        CharmOthers.ToString(),
                        people.Name,
                        Valid.ToString(),
                        price.ToString(),

                }));
                break;
            }
        }

        // With nobody eligible, or the person not found in AllPeople, the NotIntrestingIn message
        // is shown instead.
        if (CanPlay.Count > 0)
        {
            MonoSingleton<UIManager>.Instance.Open("DialogWindowUI", 0, "", new DialogWindowUI.DialogWindowUIArg("Common_Inform", builder.ToString(), null, Singleton<Localization>.Instance.GetText("BarWindowScript_ComeOn"), "Deny_SuanLe", () =>
            {
                // Funds are checked when the offer is accepted, not when it is shown.
                if (GameMgr.Get<IItemManager>().GetGoodsCout(1006) < price)
                {
                    MonoSingleton<UIManager>.Instance.Open("DialogWindowUI", 0, "", new DialogWindowUI.DialogWindowUIArg("Common_Inform", Singleton<Localization>.Instance.GetText("BarWindowScript_NoMoney3"), null, "Confirm_WoZhiDaoLe", () =>
                    { return; }));
                    return;
                }
                GameMgr.Get<IItemManager>().GetGoods(1006).GoodsCout -= price;

                GameMgr.Get<IGameTimer>().StepMinute(120f, GameTimerFuncTag.OnlyNoDrive, true);
                foreach (Personal people2 in CanPlay)
                {
                    // Charm sum thresholds: 6 + 5 = 11 is the best outcome (mood -200), 3 + 3 = 6
                    // is the middle one (mood -100), and 2 + 2 = 4 is the worst (mood -50).
                    if (people2.Charm + CharmOthers >= 10)
                    {
                        GameMgr.Get<IPeopleEvent>().RecoverMood(-200, people2.PeopleID, 4);
                        MonoSingleton<UIManager>.Instance.Open("DialogWindowUI", 0, "", new DialogWindowUI.DialogWindowUIArg("Common_Inform", string.Format(Singleton<Localization>.Instance.GetText("BarWindowScript_FantasticMakeLove"), people2.Name),
                            null, "Confirm_WoZhiDaoLe", () =>
                            {
                                // Attitude, city and status effects for each outcome run only when
                                // that member's dialog is confirmed; the mood change has already
                                // been applied.
                                GameMgr.Get<IPeopleManager>().ChangePeopleToPeopleAttitute(people2, people, 20);
                                GameMgr.Get<IPeopleManager>().TryLikeCurCity(100, true, Singleton<Localization>.Instance.GetText("BarWindowScript_GoodMakeLove"));
                                CheckInffect(people2, people);
                            }));
                    }
                    else if (people2.Charm + CharmOthers >= 5)
                    {
                        GameMgr.Get<IPeopleEvent>().RecoverMood(-100, people2.PeopleID, 4);
                        MonoSingleton<UIManager>.Instance.Open("DialogWindowUI", 0, "", new DialogWindowUI.DialogWindowUIArg("Common_Inform", string.Format(Singleton<Localization>.Instance.GetText("BarWindowScript_NormalMakeLove"), people2.Name),
                            null, "Confirm_WoZhiDaoLe", () => { CheckInffect(people2, people); }));
                    }
                    else
                    {
                        GameMgr.Get<IPeopleEvent>().RecoverMood(-50, people2.PeopleID, 4);
                        MonoSingleton<UIManager>.Instance.Open("DialogWindowUI", 0, "", new DialogWindowUI.DialogWindowUIArg("Common_Inform", string.Format(Singleton<Localization>.Instance.GetText("BarWindowScript_AwfulMakeLove"), people2.Name),
                            null, "Confirm_WoZhiDaoLe", () =>
                            {
                                GameMgr.Get<IPeopleManager>().ChangePeopleToPeopleAttitute(people2, people, -10);
                                GameMgr.Get<IPeopleManager>().TryLikeCurCity(100, false, Singleton<Localization>.Instance.GetText("BarWindowScript_AwfulMakeLove2"));
                                CheckInffect(people2, people);
                            }));
                    }
                }
            }));
        }
        else
        {
            MonoSingleton<UIManager>.Instance.Open("DialogWindowUI", 0, "", new DialogWindowUI.DialogWindowUIArg("Common_Inform", string.Format(Singleton<Localization>.Instance.GetText("BarWindowScript_NotIntrestingIn"), gender), null, "Confirm_WoZhiDaoLe", () =>
            {
                return;
            }));
        }
    }

    /// <summary>
    /// Status 11 passes between the pair only when exactly one of them has it, and the other is
    /// passed to TryAffectPeople. When both or neither have it, nothing happens.
    /// </summary>
    private void CheckInffect(Personal peopleFrom, Personal peopleTo)
    {
        if (peopleFrom.characterEffect.SpecialEffect.status.Contains(11) && !peopleTo.characterEffect.SpecialEffect.status.Contains(11))
        {
            GameMgr.Get<IBattleManager>().TryAffectPeople(peopleTo);
        }

        if (!peopleFrom.characterEffect.SpecialEffect.status.Contains(11) && peopleTo.characterEffect.SpecialEffect.status.Contains(11))
        {
            GameMgr.Get<IBattleManager>().TryAffectPeople(peopleFrom);
        }
    }

    /// <summary>
    /// Looks up the current city on each call, so CityPeoplePair reads follow whichever city is
    /// current when a card or button runs.
    /// </summary>
    private CityPeole GetCityPeopleData()
    {
        GameMgr.Get<ICityManager>().TryGetCurrent(out CityData CityData);
        return GameMgr.Get<ICityPeopleManager>().GetCityPeopleData(CityData.CityId);
    }
}
