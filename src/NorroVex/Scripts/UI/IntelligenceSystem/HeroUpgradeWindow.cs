/*
 * Upgrade window for one hero, passed in as a Personal object. It shows the hero's name, portrait,
 * special points and book stock. It also wires four buff-trading buttons and eleven attribute
 * upgrade buttons. Each button click calls IPeopleUpgradeManager and then reruns RefreshUI, which
 * rewrites every label and replaces every listener. Closing the window tells HeroWindow and
 * HeroWindowTemp, when they are open, to refresh their buffs.
 */
using IxraTor.Core;
using GUtility;

using UnityEngine;
using UnityEngine.UI;
using App.Common;
using IxraTor.Utilities;

public class HeroUpgradeWindow : UIBase
{
    #region Fields
    private Personal Person = new Personal();
    #endregion



    #region Memeber methods
    public override void OnDisplay(object args)
    {
        base.OnDisplay(args);
        // The `as` cast yields null when args is not a Personal.
        Person = args as Personal;
        // RefreshUI reads `_gos` throughout, so CollectObject must run before it.
        CollectObject();
        RefreshUI(Person);
    }
    private void RefreshUI(Personal Person)
    {
        _gos["Name"].GetComponent<Text>().text = Person.Name;
        //头像应该是这里做检查，而不是初始化的时候
        _gos["Hero"].GetComponent<Image>().sprite = IxraTor.Utilities.Singleton<ResourceManager>.Instance.Load<Sprite>("Pic/Hero/" + Person.ImageId);
        // The value shown is Experience.SpecialPoint, wrapped in dashes.
        _gos["Point"].GetComponent<Text>().text = "——" + Localization.Instance.GetText("HeroUpgradeWindowScript_AvailablePoints") + Person.Experience.SpecialPoint + "——";
        // Book stock is the item count for HardCode._Object_id_Book (1008).
        _gos["Book"].GetComponent<Text>().text = "——" + Localization.Instance.GetText("Key_BookConsume")  + GameMgr.Get<IItemManager>().GetGoodsCout(HardCode._Object_id_Book) + "——";

        // RefreshUI runs again after every click, so each button clears its listeners before
        // adding one. This keeps exactly one handler per button.
        _gos["Close"].GetComponent<Button>().onClick.RemoveAllListeners();
        _gos["Close"].GetComponent<Button>().onClick.AddListener(Close);


        // This action only opens a confirmation dialog. The manager is called with 10 from the
        // dialog's confirm callback, so the refresh that RegstBufdBtn runs afterward happens
        // before the player answers.
        RegstBufdBtn("UsePointToGetBuff", Localization.Instance.GetText("HeroUpgradeWindowScript_GetGood"), () =>
        {
            UIManager.Instance.Open("DialogWindowUI", new DialogWindowUI.DialogWindowUIArg("Common_Inform", Localization.Instance.GetText("HeroUpgradeWindowScript_Note"), null, Localization.Instance.GetText("HeroUpgradeWindowScript_NoteYes"),Localization.Instance.GetText("HeroUpgradeWindowScript_NoteNo"), () =>
            {
                GameMgr.Get<IPeopleUpgradeManager>().UsePointToGetBuff(Person,10);
            }));
        });

        // Unlike the first button, this and the next two actions call the manager right away, with
        // no confirmation.
        RegstBufdBtn("UseBuffToGetPoint", Localization.Instance.GetText("HeroUpgradeWindowScript_GetBad"), () =>
        {
            GameMgr.Get<IPeopleUpgradeManager>().UseBuffToGetPoint(Person,25);
        });

        RegstBufdBtn("RemoveBuffToGetPoint", Localization.Instance.GetText("HeroUpgradeWindowScript_RemoveGood"), () =>
        {

            GameMgr.Get<IPeopleUpgradeManager>().RemoveBuffToGetPoint(Person,50);
        });

        RegstBufdBtn("UsePointToRemoveBuff", Localization.Instance.GetText("HeroUpgradeWindowScript_RemoveBad"), () =>
        {
            GameMgr.Get<IPeopleUpgradeManager>().UsePointToRemoveBuff(Person,10);
        });

        // Each key must be the name of a public int field on Personal, because RegstUpgdBtn reads
        // it by reflection. The key also forms the object name, such as "Upgrade_battle".
        RegstUpgdBtn("_battle", Localization.Instance.GetText("Key_Power"));
        RegstUpgdBtn("_attention", Localization.Instance.GetText("Key_Attention"));
        RegstUpgdBtn("_eloquence", Localization.Instance.GetText("Key_Eloquence"));
        RegstUpgdBtn("_craft", Localization.Instance.GetText("Key_Handcraft"));
        RegstUpgdBtn("_intelligence", Localization.Instance.GetText("Key_Intelligence"));
        RegstUpgdBtn("_farm", Localization.Instance.GetText("Key_Cultivation"));
        RegstUpgdBtn("_cook", Localization.Instance.GetText("Key_Cooking"));
        RegstUpgdBtn("_cultivation", Localization.Instance.GetText("Key_Husbandry"));
        RegstUpgdBtn("_fishing", Localization.Instance.GetText("Key_Fishing"));
        RegstUpgdBtn("_collect", Localization.Instance.GetText("Key_Gathering"));
        RegstUpgdBtn("_hunt", Localization.Instance.GetText("Key_Hunt"));
    
       
    }

    /// <summary>
    /// Sets the button caption and wraps the action so the window refreshes right after it runs.
    /// </summary>
    private void RegstBufdBtn(string type, string Text, System.Action act)
    {
        _gos[type].GetComponentInChildren<Text>().text = Text;
        _gos[type].GetComponent<Button>().onClick.RemoveAllListeners();
        _gos[type].GetComponent<Button>().onClick.AddListener(() =>
        {
            act.Invoke();
            RefreshUI(Person);
        });
    }

    private void RegstUpgdBtn(string type, string typeName)
    {
        // GetField finds only public fields. A missing name yields null and throws here. The
        // `(int)` unboxing throws unless the field is exactly an int.
        _gos["Upgrade" + type].transform.Find("Text").GetComponent<Text>().text = typeName + "：" + (int)Person.GetType().GetField(type).GetValue(Person);
        // The rich-text caption shows the upgrade label with a green "(+N)" gain from
        // GetUpgradePoint. A line break follows, then, at size 15, the book cost from
        // GetUpgradeBookUse and a cost of 1 point.
        _gos["Upgrade" + type].transform.Find("UpgradeButton/Text").GetComponent<Text>().text = Localization.Instance.GetText("Key_Upgrade")+ "  <size=15><color=#00FF29>（+" + GameMgr.Get<IPeopleUpgradeManager>().GetUpgradePoint(Person, type) + "）</color>  \n"+Localization.Instance.GetText("Key_BookConsume")  + GameMgr.Get<IPeopleUpgradeManager>().GetUpgradeBookUse(Person, type) + "  "+Localization.Instance.GetText("HeroUpgradeWindowScript_Points")+"1</size>";

        _gos["Upgrade" + type].transform.Find("UpgradeButton").GetComponent<Button>().onClick.RemoveAllListeners();
        _gos["Upgrade" + type].transform.Find("UpgradeButton").GetComponent<Button>().onClick.AddListener(() =>
        {
            // After the upgrade, the hero's red-dot marker on the main UI is updated before this
            // window redraws.
            GameMgr.Get<IPeopleUpgradeManager>().UsePointToUpgrade(Person, type, typeName);
            MainUI.SetPersonRedPoint(Person);
            RefreshUI(Person);
        });
    }

    /// <summary>
    /// Closes this window first. SetBuff then runs on each of the two hero windows only if GetUI
    /// finds it.
    /// </summary>
    private void Close()
    {
        UIManager.Instance.Close(this);
        var window = UIManager.Instance.GetUI("HeroWindow") as HeroWindow;
        if (window != null)
        {
            window.SetBuff();
        }

        var window2 = UIManager.Instance.GetUI("HeroWindowTemp") as HeroWindowTemp;
        if (window2 != null)
        {
            window2.SetBuff();
        }
    }
    #endregion
}
