/*
 * Shows team-wide stats and the wage payment lists. Start wires the close button and each stat's
 * question button to a hint dialog. Update rewrites every stat text each frame from ITeamManager.
 * OnDisplay rebuilds two pay lists from people flagged needPay: one from NowPeople and one from
 * the residents of every self city. Each row's pay button asks IPeopleEvent.CheckPay for a request
 * and cost, then opens a confirmation dialog whose confirm action runs that request.
 */
using System.Collections.Generic;
using App.Common;
using IxraTor.Core;
using IxraTor.Utilities;
using UnityEngine;
using UnityEngine.UI;

public class TeamWindow : UIBase
{
    void Start()
    {
        // Called before any _gos lookup in this method.
        CollectObject();
        _gos["Close"].GetComponent<Button>().onClick.AddListener(Close);
        // Each stat row has a child named "question" whose button opens that stat's hint in a
        // single-button dialog through ShowWindow.
        _gos["TeamBattle"].transform.Find("question").GetComponent<Button>().onClick.AddListener(() =>
        {
            ShowWindow(Localization.Instance.GetText("TeamWindow_Hint1"));
        });
        _gos["TeamAttention"].transform.Find("question").GetComponent<Button>().onClick.AddListener(() =>
        {
            ShowWindow(Localization.Instance.GetText("TeamWindow_Hint2"));
        });
        _gos["TeamEloquence"].transform.Find("question").GetComponent<Button>().onClick.AddListener(() =>
        {
            ShowWindow(Localization.Instance.GetText("TeamWindow_Hint3"));
        });
        _gos["TeamCraft"].transform.Find("question").GetComponent<Button>().onClick.AddListener(() =>
        {
            ShowWindow(Localization.Instance.GetText("TeamWindow_Hint4"));
        });
        _gos["TeamHunt"].transform.Find("question").GetComponent<Button>().onClick.AddListener(() =>
        {
            ShowWindow(Localization.Instance.GetText("TeamWindow_Hint5"));
        });
        _gos["TeamFishing"].transform.Find("question").GetComponent<Button>().onClick.AddListener(() =>
        {
            ShowWindow(Localization.Instance.GetText("TeamWindow_Hint6"));
        });
        _gos["TeamCollect"].transform.Find("question").GetComponent<Button>().onClick.AddListener(() =>
        {
            // Hint7 is a format string filled with MaxTeamCollect from the Base table. The value
            // is read on each click rather than once in Start.
            ShowWindow(string.Format(Localization.Instance.GetText("TeamWindow_Hint7"), Data.Instance.TableAgent.GetInt("Base", "MaxTeamCollect", "Value")));
        });
        _gos["TeamCook"].transform.Find("question").GetComponent<Button>().onClick.AddListener(() =>
        {
            ShowWindow(Localization.Instance.GetText("TeamWindow_Hint8"));
        });
        _gos["TeamIntelligence"].transform.Find("question").GetComponent<Button>().onClick.AddListener(() =>
        {
            ShowWindow(Localization.Instance.GetText("TeamWindow_Hint9"));
        });
        _gos["TeamMorality"].transform.Find("question").GetComponent<Button>().onClick.AddListener(() =>
        {
            ShowWindow(Localization.Instance.GetText("TeamWindow_Hint10"));
        });
        _gos["TeamUnstable"].transform.Find("question").GetComponent<Button>().onClick.AddListener(() =>
        {
            ShowWindow(Localization.Instance.GetText("TeamWindow_Hint11"));
        });
    }
    /// <summary>
    /// Rewriting the texts every frame keeps them current without any change notification, at the
    /// cost of eleven text and manager lookups per frame.
    /// </summary>
    void Update()
    {
        UpdateDatas();
    }
    void UpdateDatas()
    {
        _gos["TeamBattle"].GetComponent<Text>().text = Localization.Instance.GetText("TeamWindow_Team1") + GameMgr.Get<ITeamManager>().GetTeamBattle().ToString();
        _gos["TeamAttention"].GetComponent<Text>().text = Localization.Instance.GetText("TeamWindow_Team2") + GameMgr.Get<ITeamManager>().GetTeamAttention().ToString(); ;
        _gos["TeamEloquence"].GetComponent<Text>().text = Localization.Instance.GetText("TeamWindow_Team3") + GameMgr.Get<ITeamManager>().GetTeamEloquence().ToString(); ;
        _gos["TeamCraft"].GetComponent<Text>().text = Localization.Instance.GetText("TeamWindow_Team4") + GameMgr.Get<ITeamManager>().GetTeamCraft().ToString(); ;
        _gos["TeamHunt"].GetComponent<Text>().text = Localization.Instance.GetText("TeamWindow_Team5") + GameMgr.Get<ITeamManager>().GetTeamHunt().ToString(); ;
        _gos["TeamFishing"].GetComponent<Text>().text = Localization.Instance.GetText("TeamWindow_Team6") + GameMgr.Get<ITeamManager>().GetTeamFising().ToString(); ;
        _gos["TeamCollect"].GetComponent<Text>().text = Localization.Instance.GetText("TeamWindow_Team7") + GameMgr.Get<ITeamManager>().GetTeamCollect().ToString(); ;
        _gos["TeamCook"].GetComponent<Text>().text = Localization.Instance.GetText("TeamWindow_Team8") + GameMgr.Get<ITeamManager>().GetTeamCook().ToString(); ;
        _gos["TeamIntelligence"].GetComponent<Text>().text = Localization.Instance.GetText("TeamWindow_Team9") + GameMgr.Get<ITeamManager>().GetTeamIntelligence().ToString(); ;
        _gos["TeamMorality"].GetComponent<Text>().text = Localization.Instance.GetText("TeamWindow_Team10") + GameMgr.Get<ITeamManager>().GetTeamMorality().ToString(); ;
        // Unlike the other stats, the unstable value is shown halved. If GetTeamUnstable returns
        // an integer, an odd value such as 7 displays as 3.
        _gos["TeamUnstable"].GetComponent<Text>().text = Localization.Instance.GetText("TeamWindow_Team11") + (GameMgr.Get<ITeamManager>().GetTeamUnstable() / 2).ToString(); ;
    }
    /// <summary>
    /// The pay lists are built only when the window is displayed, not in Update. needPay or autoPay
    /// changes made elsewhere while the window is open are not reflected until it is displayed
    /// again.
    /// </summary>
    public override void OnDisplay(object args)
    {
        base.OnDisplay(args);
        UpdateUI();
    }

    void UpdateUI()
    {
        // The pay section's visibility follows the map's PayMode, but both lists below are still
        // built either way.
        _gos["PayWindow"].SetActive(MonoSingleton<Data>.Instance.Get<MapDatas>("Default").GameModes.PayMode);
        List<Personal> Pplayers = new List<Personal>();
        // Only people whose payData.needPay is set go into the car list. The self-city list below
        // applies the same filter to the residents of every city.
        foreach (Personal player in MonoSingleton<Data>.Instance.Get<PeopleData>("Default").NowPeople)
        {
            if (player.payData.needPay)
            {
                Pplayers.Add(player);
            }
        }
        List<Personal> Pselfers = new List<Personal>();
        foreach (SelfCity city in MonoSingleton<Data>.Instance.Get<CurrentSelfCityData>("Default").SelfCities.Values)
        {
            foreach (Personal player in city.GetCityPeople())
            {
                if (player.payData.needPay)
                {
                    Pselfers.Add(player);
                }
            }
        }
        BuildPanel("CarList", Pplayers);
        BuildPanel("SelfCityList", Pselfers);
        // Each section is hidden when its list is empty. NoPay appears only when both lists are
        // empty.
        _gos["Car"].SetActive(Pplayers.Count > 0);
        _gos["SelfCity"].SetActive(Pselfers.Count > 0);
        _gos["NoPay"].SetActive(Pplayers.Count == 0 && Pselfers.Count == 0);
    }

    /// <summary>
    /// Utils.IteratorChild is given the parent transform under the name in parent and people.Count.
    /// The callback receives an index and a child transform, and the index is used to fill that row
    /// from people[i].
    /// </summary>
    void BuildPanel(string parent, List<Personal> people)
    {
        Utils.IteratorChild(Get<Transform>(parent), people.Count, (i, trans) =>
        {
            // A per-row local, so the toggle and button closures keep referring to this row's
            // person.
            Personal people1 = people[i];
            trans.Find("Name/Name").GetComponent<Text>().text = people1.Name;
            trans.Find("Image").GetComponent<Image>().sprite = Singleton<ResourceManager>.Instance.Load<Sprite>("Pic/Hero/" + people1.ImageId);
            Toggle toggle = trans.Find("Layout/AutoPay").GetComponent<Toggle>();
            // Old listeners are removed before isOn is set. Setting isOn can raise onValueChanged,
            // and a listener left from an earlier build of this row would write the value into a
            // different person's autoPay.
            toggle.onValueChanged.RemoveAllListeners();
            toggle.isOn = people1.payData.autoPay;
            toggle.onValueChanged.AddListener((v) =>
            {
                people1.payData.autoPay = v;
            });
            string condition = Localization.Instance.GetText("Key_Normal");
            // The sign of prePayMonth picks the status text. Positive means paid in advance,
            // negative means held, and zero shows Key_Normal. For example, -2 gives WageHold
            // formatted with 2.
            if (people1.payData.prePayMonth > 0)
            {
                condition = string.Format(Localization.Instance.GetText("HeroWindow_WageAdvance"), people1.payData.prePayMonth);
            }
            else if (people1.payData.prePayMonth < 0)
            {
                condition = string.Format(Localization.Instance.GetText("HeroWindow_WageHold"), -people1.payData.prePayMonth);
            }
            trans.Find("Text").GetComponent<Text>().text = string.Format(Localization.Instance.GetText("HeroWindow_WageMonth"), people1.Pay, condition);
            // The text shows 30 minus leftPayDays. For example, leftPayDays 12 is shown as 18.
            trans.Find("Layout/Left").GetComponent<Text>().text = string.Format(Localization.Instance.GetText("TeamWindow_Payment4"), 30 - people1.payData.leftPayDays);
            Utils.SetListener(trans.Find("Layout/PayButton").GetComponent<Button>().onClick, () =>
            {
                int cost;
                // CheckPay returns the request and outputs cost and change. request.Confirm takes
                // a success callback and a failure callback, and its result becomes the dialog's
                // confirm action. Success reports the money lost. Failure reports a lack of
                // credit.
                Request request = GameMgr.Get<IPeopleEvent>().CheckPay(people1, out cost, out int change);
                // When the person is not held (zero or an advance), the prompt shows both cost and
                // change. The held branch below shows only cost, using the PayHold text.
                if (people1.payData.prePayMonth >= 0)
                {
                    MonoSingleton<UIManager>.Instance.Open("DialogWindowUI", UIManager.SHOW_NORMAL, "", new DialogWindowUI.DialogWindowUIArg("Common_Inform",
                    string.Format(Localization.Instance.GetText("HeroWindow_SalaryPaidAdvance"), cost, change), null, "Common_Confirm", "Common_Cancel", request.Confirm(() =>
                     {
                         MonoSingleton<UIManager>.Instance.Open("DialogWindowUI", UIManager.SHOW_NORMAL, "", new DialogWindowUI.DialogWindowUIArg("Common_Inform", string.Format(Localization.Instance.GetText("Common_LoseMoney"), cost)));
                     }, () =>
                     {
                         MonoSingleton<UIManager>.Instance.Open("DialogWindowUI", UIManager.SHOW_NORMAL, "", new DialogWindowUI.DialogWindowUIArg("Common_Inform", Localization.Instance.GetText("HeroWindow_LackCredit")));
                     })));
                }
                else
                {
                    MonoSingleton<UIManager>.Instance.Open("DialogWindowUI", UIManager.SHOW_NORMAL, "", new DialogWindowUI.DialogWindowUIArg("Common_Inform",
                        string.Format(Localization.Instance.GetText("HeroWindow_PayHold"), cost), null, "Common_Confirm", "Common_Cancel", request.Confirm(() =>
                    {
                        MonoSingleton<UIManager>.Instance.Open("DialogWindowUI", UIManager.SHOW_NORMAL, "", new DialogWindowUI.DialogWindowUIArg("Common_Inform", string.Format(Localization.Instance.GetText("Common_LoseMoney"), cost)));
                    }, () =>
                    {
                        MonoSingleton<UIManager>.Instance.Open("DialogWindowUI", UIManager.SHOW_NORMAL, "", new DialogWindowUI.DialogWindowUIArg("Common_Inform", Localization.Instance.GetText("HeroWindow_LackCredit")));
                    })));
                }
            });
        });
    }

    /// <summary>
    /// Closes this window by its registered name "TeamWindow".
    /// </summary>
    void Close()
    {
        MonoSingleton<UIManager>.Instance.Close("TeamWindow");
    }

    void ShowWindow(string content)
    {
        // Casting null to System.Action selects the constructor overload that takes only a confirm
        // label, so the hint dialog has no cancel label.
        MonoSingleton<UIManager>.Instance.Open("DialogWindowUI", UIManager.SHOW_NORMAL, "", new DialogWindowUI.DialogWindowUIArg("Common_Inform", content, null, "Common_Confirm", (System.Action)null));
    }
}
