/*
 * Shows, for the city passed to OnDisplay, six fraction rows and the team's political points. Each
 * row lists the fraction's name, its influence share, influence points and attitude, plus a marker
 * if it controls the city. OnDisplay stores the CityData and then calls InitPannel, which fills
 * every text and rebinds every button. Each row's down and up buttons open a confirm dialog. On
 * confirm they spend 50 political points, push the fraction's influence in this city by -50 or
 * +50, report the measured percentage change, adjust friendliness from that change, and rebuild
 * the panel.
 */
using UnityEngine;
using UnityEngine.UI;
using IxraTor.Core;
using IxraTor.Utilities;
using App.Common;
using UnityEngine.Events;

public class CityFractionPanel : UIBase {
    /// <summary>
    /// Set only in OnDisplay and read by every other method, so InitPannel must run after it is
    /// assigned.
    /// </summary>
    private CityData cityData;
    public override void OnDisplay(object args)
    {
        base.OnDisplay(args);
        // The as cast yields null when args is not a CityData, and every later use of cityData
        // would then fail.
        this.cityData = args as CityData;
        this.InitPannel();
    }

    private void InitPannel() 
    {
        // Row objects are named "Fraction (0)" to "Fraction (5)" and fraction IDs are "0" to "5",
        // so row i shows fraction i.
        for (int i = 0; i < 6; i++) 
        {
                this.SetFriend("Fraction (" + i.ToString() + ")", i.ToString(), GetInflu(i.ToString()));
        }
        this._gos["PoliticTotal"].GetComponent<Text>().text = string.Format("{0}{1}", Singleton<Localization>.Instance.GetText("CityFractionPanelScript_PoliticalPoint"), GameMgr.Get<ITeamManager>().GetPoliticPoint().CurrentPoliticPoint);
        this._gos["CityName"].GetComponent<Text>().text = this.cityData.CityName;
        // Listeners are cleared before adding because InitPannel runs again after each support or
        // depress action; without clearing, one click would fire once per rebuild.
        this._gos["Close"].GetComponent<Button>().onClick.RemoveAllListeners();
        this._gos["Close"].GetComponent<Button>().onClick.AddListener
        (
            delegate 
            {
                UIManager.Instance.Close(this, "");
            }
        );
        this._gos["BtnHint"].GetComponent<Button>().onClick.RemoveAllListeners();
        this._gos["BtnHint"].GetComponent<Button>().onClick.AddListener
        (
            delegate
            {
                UIManager.Instance.Open("DialogBigWindowUI", 9, "", new DialogWindowUI.DialogWindowUIArg("Common_Inform", this.HintDes, null, Singleton<Localization>.Instance.GetText("Key_TLTR"), () => { }));
            }
        );
    }

    private string hintDes;
    private string HintDes 
    {
        get 
        {
            // Uses IsNullOrEmpty, so an empty localized text is fetched again on every access
            // rather than cached.
            if (string.IsNullOrEmpty(hintDes)) 
            {
                hintDes = Singleton<Localization>.Instance.GetText("CityFractionPanelScript_Inform");
            }
            return hintDes;
        }
    }
    
    /// <summary>
    /// Fetches the city's whole percentage dictionary on each call and returns one entry; an ID
    /// missing from it throws KeyNotFoundException.
    /// </summary>
    private float GetInflu(string FractionID) 
    {
        GameMgr.Get<IFractionManager>().GetFractionInfectionPercentage(this.cityData, out var dictionary);
        return dictionary[FractionID];
    }

    private void SetFriend(string obj, string ID, float Influ)
    {
        // The share is multiplied by 100 and formatted to one decimal, so 0.4567 displays as 45.7,
        // followed by the % sign.
        this._gos[obj].GetComponent<Text>().text = GameMgr.Get<IFractionManager>().GetFractionName(ID) + this.IsController(this.cityData, ID) + "：\n" + string.Format
        (
            " <size=25>{0}{1}%    {2}{3}    {4}{5}</size>",
            Singleton<Localization>.Instance.GetText("CityFractionPanelScript_Influence"),
            (Influ * 100f).ToString("0.0"),
            Singleton<Localization>.Instance.GetText("CityFractionPanelScript_InfluencePoint"),
            GameMgr.Get<IFractionManager>().GetInfluencePoint(this.cityData, int.Parse(ID)),
            Singleton<Localization>.Instance.GetText("CityFractionPanelScript_Favorability"),
            GameMgr.Get<IFractionManager>().GetFractionAttitude(ID)
        );
        // Captured by both button closures; each handler overwrites it just before changing
        // influence, so this first value is only a starting point.
        float BeforeInflu = GetInflu(ID) * 100f;
        this._gos[obj].transform.Find("BtnDown").GetComponent<Button>().onClick.RemoveAllListeners();
        this._gos[obj].transform.Find("BtnDown").GetComponent<Button>().onClick.AddListener
        (
            delegate 
            {
                UIManager.Instance.Open("DialogWindowUI", 0, "", new DialogWindowUI.DialogWindowUIArg("Common_Inform", Singleton<Localization>.Instance.Format("CityFractionPanelScript_Depress", new string[]
                        {
                           GameMgr.Get<IFractionManager>().GetFractionName(ID)
                        }), null, "Common_Confirm", "Common_Cancel", delegate
                        {
                            // Fewer than 50 points shows a notice and returns with nothing spent.
                            if (GameMgr.Get<ITeamManager>().GetPoliticPoint().CurrentPoliticPoint < 50)
                            {
                                UIManager.Instance.Open("DialogWindowUI", 0, "", new DialogWindowUI.DialogWindowUIArg("Common_Inform", Singleton<Localization>.Instance.GetText("CityFractionPanelScript_NotEnough"), null, "Common_Confirm", "Common_Cancel", delegate
                                {
                                }));
                                return;
                            }
                            GameMgr.Get<ITeamManager>().GetPoliticPoint().CurrentPoliticPoint -= 50;
                            BeforeInflu = this.GetInflu(ID) * 100f;
                            GameMgr.Get<IFractionManager>().ChangeFractionInfection(this.cityData, ID, -50, false);
                            // The int cast truncates toward zero: 30.0 before and 22.6 after gives
                            // -7.4, so num is -7 and the dialog shows 7.
                            int num = (int)(this.GetInflu(ID) * 100f - BeforeInflu);
                            UIManager.Instance.Open("DialogWindowUI", 0, "", new DialogWindowUI.DialogWindowUIArg("Common_Inform", string.Format(Singleton<Localization>.Instance.GetText("CityFractionPanelScript_DepressEffect"), GameMgr.Get<IFractionManager>().GetFractionName(ID), -num, "%"), null, "Common_Confirm", "Common_Cancel", delegate
                            {
                            }));
                            // Clamping happens after the dialog, so the dialog shows the raw
                            // change while friendliness drops by only 1 to 10. For example, -7
                            // stays -7, -15 becomes -10, and 0 becomes -1.
                            num = Mathf.Clamp(num, -10, -1);
                            GameMgr.Get<IFractionManager>().ChangeFractionFriendly(ID, num, true);
                            // Rebuilds texts and rebinds buttons so the new influence and points
                            // are shown.
                            this.InitPannel();
                        }));
            }
        );
        this._gos[obj].transform.Find("BtnUp").GetComponent<Button>().onClick.RemoveAllListeners();
        this._gos[obj].transform.Find("BtnUp").GetComponent<Button>().onClick.AddListener
        (
            delegate
            {
                UIManager.Instance.Open("DialogWindowUI", 0, "", new DialogWindowUI.DialogWindowUIArg("Common_Inform", Singleton<Localization>.Instance.Format("CityFractionPanelScript_Support", new string[]
                        {
                           GameMgr.Get<IFractionManager>().GetFractionName(ID)
                        }), null, "Common_Confirm", "Common_Cancel", delegate
                        {
                            // Same 50-point check as the down button, but spending happens in the
                            // else branch instead of after an early return.
                            if (GameMgr.Get<ITeamManager>().GetPoliticPoint().CurrentPoliticPoint < 50)
                            {
                                UIManager.Instance.Open("DialogWindowUI", 0, "", new DialogWindowUI.DialogWindowUIArg("Common_Inform", Singleton<Localization>.Instance.GetText("CityFractionPanelScript_NotEnough"), null, Singleton<Localization>.Instance.GetText("Common_Confirm"), "Common_Cancel", delegate
                                {
                                }));
                            }
                            else
                            {
                                GameMgr.Get<ITeamManager>().GetPoliticPoint().CurrentPoliticPoint -= 50;
                                BeforeInflu = this.GetInflu(ID) * 100f;
                                GameMgr.Get<IFractionManager>().ChangeFractionInfection(this.cityData, ID, 50, false);
                                // Truncates the same way: 20.0 before and 26.9 after gives num 6.
                                int num = (int)(this.GetInflu(ID) * 100f - BeforeInflu);
                                UIManager.Instance.Open("DialogWindowUI", 0, "", new DialogWindowUI.DialogWindowUIArg("Common_Inform", string.Format(Singleton<Localization>.Instance.GetText("CityFractionPanelScript_SupportEffect"), GameMgr.Get<IFractionManager>().GetFractionName(ID), num, "%"), null, "Common_Confirm", "Common_Cancel", delegate
                                {
                                }));
                                // The friendliness gain is limited to 1 to 3, so a measured 6
                                // gives 3 and a measured 0 still gives 1.
                                num = Mathf.Clamp(num, 1, 3);
                                GameMgr.Get<IFractionManager>().ChangeFractionFriendly(ID, num, true);
                                this.InitPannel();
                            }
                        }));
            }
        );
    }

    /// <summary>
    /// Compares the manager's controller ID with ID as strings and returns the localized controller
    /// suffix only on a match, otherwise an empty string that adds nothing after the name.
    /// </summary>
    private string IsController(CityData city, string ID)
    {
        var fraction = GameMgr.Get<IFractionManager>().GetCurrentCityController(city);
        if (fraction != ID)
        {
            return "";
        }
        return Singleton<Localization>.Instance.GetText("CityFractionPanelScript_Controller");
    }
}
