/*
 * Fills the faction panel with six faction rows, the political point total and growth, and help
 * and close buttons. Each time the panel is shown, InitPannel calls SetFriend once per row.
 * SetFriend writes the row's name and attitude, sets the join or leave button and adds a
 * description popup. Every button drops its old listeners before getting a new one, so showing the
 * panel again never stacks handlers.
 */
using App.Common;
using IxraTor.Core;
using IxraTor.Utilities;
using UnityEngine.UI;


public class FractionPanel : UIBase
{
    #region UI lifecycle
    /// <summary>
    /// 界面被打开
    /// </summary>
    /// <param name="args"></param>
    public override void OnDisplay(object args)
    {
        base.OnDisplay(args);
        // The base call runs first, then every label and listener is rebuilt, so the panel
        // reflects the current state each time it opens.
        InitPannel();
    }
    #endregion

    #region Methods
    /// <summary>
    /// 为每一个势力定位
    /// </summary>
    private void InitPannel()
    {
        // Builds the row names "Fraction (0)" to "Fraction (5)", each paired with its index as a
        // string ID. The ID is later parsed back to an int.
        for (int i = 0; i < 6; i++)
        {
            SetFriend("Fraction (" + i + ")", i.ToString());
        }
        // Each text is a localized label followed by the current value from the team manager's
        // political point data.
        _gos["PoliticTotal"].GetComponent<Text>().text = Localization.Instance.GetText("CityFractionPanelScript_PoliticalPoint") + GameMgr.Get<ITeamManager>().GetPoliticPoint().CurrentPoliticPoint;
        _gos["PoliticGrowth"].GetComponent<Text>().text = Localization.Instance.GetText("FractionPanelScript_Increase") + GameMgr.Get<ITeamManager>().GetPoliticPoint().PoliticPointGrowth;
        //政治点提示
        _gos["question"].GetComponent<Button>().onClick.RemoveAllListeners();
        // The help text fills the first note's placeholder with the table value
        // Base/PoliticPosperRate/Value, then appends two more notes on new lines.
        _gos["question"].GetComponent<Button>().onClick.AddListener(() =>
        {
            UIManager.Instance.Open("DialogWindowUI", new DialogWindowUI.DialogWindowUIArg("Common_Inform",
                string.Format(Localization.Instance.GetText("FractionPanelScript_Note1"), Data.Instance.TableAgent.GetInt("Base", "PoliticPosperRate", "Value"))
                + "\n" + Localization.Instance.GetText("FractionPanelScript_Note2") + "\n" +
                Localization.Instance.GetText("FractionPanelScript_Note3"), null, "Common_Confirm", "Common_Cancel", () => { }));
        });

        _gos["Close"].GetComponent<Button>().onClick.RemoveAllListeners();
        _gos["Close"].GetComponent<Button>().onClick.AddListener(() => { UIManager.Instance.Close(this); });

    }
    /// <summary>
    /// 给义军上字体和按钮响应
    /// </summary>
    /// <param name="obj">义军挂载的物体</param>
    /// <param name="ID">义军的ID</param>
    private void SetFriend(string obj, string ID)
    {
        // The label reads as the faction name, a full-width colon, then the attitude value.
        _gos[obj].GetComponent<Text>().text = GameMgr.Get<IFractionManager>().GetFractionName(ID) + "：" + GameMgr.Get<IFractionManager>().GetFractionAttitude(ID);
        _gos[obj].transform.Find("Button").GetComponent<Button>().onClick.RemoveAllListeners();
        _gos[obj].transform.Find("Button").GetComponent<Button>().onClick.AddListener(() =>
        {
            // The click toggles membership. If this row's ID is the current faction, the hero
            // leaves it. Otherwise the hero joins this one.
            if (GameMgr.Get<IFractionManager>().GetCurrentFraction() == int.Parse(ID))
            {
                GameMgr.Get<IFractionManager>().LeaveFraction();
            }
            else
            {
                GameMgr.Get<IFractionManager>().ParticipantFraction(ID);
            }
        });
        // The caption is decided when the row is built, not when it is clicked.
        _gos[obj].transform.Find("Button").GetComponentInChildren<Text>().text = GameMgr.Get<IFractionManager>().GetCurrentFraction() == int.Parse(ID) ? Localization.Instance.GetText("FractionPanelScript_Exit") : Localization.Instance.GetText("FractionPanelScript_Join");
        // The button shows only when no faction is joined (-1) or this row is the joined one. For
        // example, with faction 2 joined, only row 2 has a button, and it reads as exit.
        _gos[obj].transform.Find("Button").gameObject.SetActive(GameMgr.Get<IFractionManager>().GetCurrentFraction() == -1 || GameMgr.Get<IFractionManager>().GetCurrentFraction() == int.Parse(ID));
        _gos[obj].transform.Find("Question").GetComponent<Button>().onClick.RemoveAllListeners();
        _gos[obj].transform.Find("Question").GetComponent<Button>().onClick.AddListener(() =>
        {
            // The description comes from the Fraction table row whose key is this ID.
            UIManager.Instance.Open("DialogWindowUI", new DialogWindowUI.DialogWindowUIArg(Localization.Instance.GetText("FractionPanelScript_Fraction"), Data.Instance.TableAgent.GetString("Fraction", ID, "Description"), null, "Common_Confirm", () => { }));
        });
    }
    #endregion
}
