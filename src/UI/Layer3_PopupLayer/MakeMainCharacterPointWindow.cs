/*
 * Popup where the player spends or reclaims books to raise or lower the main character's
 * attributes during character creation. On display it finds the MakeMainCharacter UI, takes its
 * MainCharacter into _person and builds one upgrade/downgrade row per attribute. Each click edits
 * _person through reflection by property name, changes MakeMainCharacter.surplusBook directly, and
 * rebuilds the whole panel. Raw values map to levels through the static BattleLevel and Level
 * tables, and costs and gains come from those tables. Only the Close button copies _person back
 * and asks MakeMainCharacter to redraw.
 */
using IxraTor.Core;
using IxraTor.Utilities;
using UnityEngine;
using UnityEngine.UI;
using Object = System.Object;

public class MakeMainCharacterPointWindow : UIBase
{
    MakeMainCharacter _makeMainCharacter;
    /// <summary>
    /// Working copy of the character. Attribute edits build up here and reach MakeMainCharacter
    /// only on Close, while book changes go straight to its surplusBook.
    /// </summary>
    private MakeMainCharacter.MainCharacterData _person;

    public override void OnDisplay(object args)
    {
        base.OnDisplay(args);
        Init();
    }

    private void Init()
    {
        // The MakeMainCharacter UI must be registered with UIManager. Its current character is the
        // starting point for every edit.
        _makeMainCharacter = UIManager.Instance.GetUI("MakeMainCharacter").GetComponent<MakeMainCharacter>();
        _person = _makeMainCharacter.MainCharacter;
        InitPanel();
    }

    private void InitPanel()
    {
        // InitPanel runs again after every click, so each button's listeners are cleared before
        // one is added. Without this, one click would fire the handlers left by every earlier
        // redraw.
        _gos["Close"].GetComponent<Button>().onClick.RemoveAllListeners();
        _gos["Close"].GetComponent<Button>().onClick.AddListener(() =>
        {
            // The edited copy is written back and the creation screen redraws so it shows the new
            // values.
            UIManager.Instance.Close(this);
            _makeMainCharacter.MainCharacter = _person;
            _makeMainCharacter.InitPanel();
        });
        
        // Shows the remaining books. Because every click calls InitPanel, the count stays current.
        _gos["Book"].GetComponent<Text>().text = "——" + Localization.Instance.GetText("Key_BookConsume") + _makeMainCharacter.surplusBook + "——";
        
        // The first argument is both the MainCharacterData property name read and written by
        // reflection and the suffix of the Upgrade_ row object. The second is only the displayed
        // label.
        RegisterBtn("Battle", Localization.Instance.GetText("Key_Power"));
        RegisterBtn("Defence", Localization.Instance.GetText("Key_Defense"));
        RegisterBtn("Attention", Localization.Instance.GetText("Key_Attention"));
        RegisterBtn("Eloquence", Localization.Instance.GetText("Key_Eloquence"));
        RegisterBtn("Craft", Localization.Instance.GetText("Key_Handcraft"));
        RegisterBtn("Intelligence", Localization.Instance.GetText("Key_Intelligence"));
        RegisterBtn("Morality", Localization.Instance.GetText("Key_Morality"));
        RegisterBtn("Farm", Localization.Instance.GetText("Key_Cultivation"));
        RegisterBtn("Cultivation", Localization.Instance.GetText("Key_Husbandry"));
        RegisterBtn("Cook", Localization.Instance.GetText("Key_Cooking"));
        RegisterBtn("Fishing", Localization.Instance.GetText("Key_Fishing"));
        RegisterBtn("Collect", Localization.Instance.GetText("Key_Gathering"));
        RegisterBtn("Hunt", Localization.Instance.GetText("Key_Hunt"));
        RegisterBtn("Charm", Localization.Instance.GetText("Key_Charm"));
    }

    private void RegisterBtn(string type, string typeName)
    {
        RegisterUpgradeBtn(type,typeName);
        RegisterDowngradeBtn(type);
    }

    private void RegisterUpgradeBtn(string type,string typeName)
    {
        // Charm's value is its level, so its label shows the level and each upgrade adds one. At
        // level 5 the button is disabled, unhooked and blanked, which caps Charm there.
        if (type == "Charm")
        {
            _gos["Upgrade_" + type].transform.Find("Text").GetComponent<Text>().text =
                typeName + "：" + GetLevel(type);
            if (GetLevel(type) < 5)
            {
                _gos["Upgrade_" + type].transform.Find("UpgradeButton").GetComponent<Button>().enabled = true;
                _gos["Upgrade_" + type].transform.Find("UpgradeButton/Text").GetComponent<Text>().text =
                    Localization.Instance.GetText("Key_Upgrade") +" <size=15><color=#00FF29>（+"+1 +"）</color>  \n" + Localization.Instance.GetText("Key_BookConsume") +  GetUpgradeBookUse(type) + "</size>";
                _gos["Upgrade_" + type].transform.Find("UpgradeButton").GetComponent<Button>().onClick
                    .RemoveAllListeners();
                _gos["Upgrade_" + type].transform.Find("UpgradeButton").GetComponent<Button>().onClick.AddListener(() =>
                {
                    // Books are spent only if the balance stays at or above zero. Otherwise a
                    // notice dialog opens and nothing changes.
                    if (_makeMainCharacter.surplusBook - GetUpgradeBookUse(type) >= 0)
                    {
                        _makeMainCharacter.surplusBook -= GetUpgradeBookUse(type);
                        // The value is boxed so the reflected setter writes into that box, which
                        // is then cast back. If MainCharacterData is a value type, passing _person
                        // straight to SetValue would only change a temporary copy.
                        Object thisPerson = _person;
                        _person.GetType().GetProperty(type).SetValue(thisPerson, GetLevel(type) + 1);
                        _person = (MakeMainCharacter.MainCharacterData)thisPerson;
                        InitPanel();
                    }
                    else
                    {
                        UIManager.Instance.Open("DialogWindowUI", 0, "",
                            new DialogWindowUI.DialogWindowUIArg("Common_Inform", Localization.Instance.GetText("Common_LackBook"), null,
                                "Confirm_HaoDe", () =>
                                {
                                    // The confirm callback does nothing, so the dialog only
                                    // informs.
                                    return;
                                }));
                    }
                });
            }
            else
            {
                _gos["Upgrade_" + type].transform.Find("UpgradeButton").GetComponent<Button>().enabled = false;
                _gos["Upgrade_" + type].transform.Find("UpgradeButton").GetComponent<Button>().onClick
                    .RemoveAllListeners();
                _gos["Upgrade_" + type].transform.Find("UpgradeButton/Text").GetComponent<Text>().text = null;
            }
        }
        else
        {
            // Other attributes show their raw property value, not the level.
            _gos["Upgrade_" + type].transform.Find("Text").GetComponent<Text>().text =
                typeName +"："+ (int)_person.GetType().GetMethod("get_" + type).Invoke(_person, null);
            // The green figure is the raw-value gain that GetUpgradePoint works out for the next
            // level.
            _gos["Upgrade_" + type].transform.Find("UpgradeButton/Text").GetComponent<Text>().text =
                Localization.Instance.GetText("Key_Upgrade") +"  <size=15><color=#00FF29>（+"+ GetUpgradePoint(type) +"）</color>  \n" + Localization.Instance.GetText("Key_BookConsume") +  GetUpgradeBookUse(type) + "</size>";
            _gos["Upgrade_" + type].transform.Find("UpgradeButton").GetComponent<Button>().onClick
                .RemoveAllListeners();
            _gos["Upgrade_" + type].transform.Find("UpgradeButton").GetComponent<Button>().onClick.AddListener(() =>
            {
                if (_makeMainCharacter.surplusBook - GetUpgradeBookUse(type) >= 0)
                {
                    _makeMainCharacter.surplusBook -= GetUpgradeBookUse(type);
                    Object thisPerson = _person;
                    _person.GetType().GetProperty(type).SetValue(thisPerson, GetLevel(type) + 1);
                    _person = (MakeMainCharacter.MainCharacterData)thisPerson;
                    InitPanel();
                }
                else
                {
                    UIManager.Instance.Open("DialogWindowUI", 0, "",
                        new DialogWindowUI.DialogWindowUIArg("Common_Inform", Localization.Instance.GetText("Common_LackBook"), null,
                            "Confirm_HaoDe", () =>
                            {
                                return;
                            }));
                }
            });
        }
    }

    /// <summary>
    /// Returns the gap between the next level's table entry and the current one. Past the table
    /// (Battle from level 4, others from level 5) each level is worth 1, matching GetLevel's
    /// extrapolation. For example, if Level[2] were 6 and Level[3] were 10, a level-2 attribute
    /// would show +4.
    /// </summary>
    private int GetUpgradePoint(string type)
    {
        if (type == "Battle")
        {
            if (GetLevel(type) < 4)
            {
                return MakeMainCharacter
                           .MainCharacterData.BattleLevel[GetLevel(type) + 1] -
                       MakeMainCharacter
                           .MainCharacterData.BattleLevel[GetLevel(type)];
            }
            else
            {
                return 1;
            }
        }
        else
        {
            if (GetLevel(type) < 5)
            {
                return MakeMainCharacter
                           .MainCharacterData.Level[GetLevel(type) + 1] -
                       MakeMainCharacter
                           .MainCharacterData.Level[GetLevel(type)];
            }
            else
            {
                return 1;
            }
        }
    }

    /// <summary>
    /// The cost is half the raw value at the current level, using integer division. Inside the
    /// table it uses the table entry; beyond it, the last fixed entry plus the levels past it. For
    /// example, if Level[5] were 20, a level-7 attribute costs (20 + 7 - 5) / 2 = 11.
    /// </summary>
    private int GetUpgradeBookUse(string type)
    {
        if (type == "Battle")
        {
            if (GetLevel(type) < 5)
            {
                return MakeMainCharacter.MainCharacterData.BattleLevel[GetLevel(type)] / 2;
            }
            else
            {
                return (MakeMainCharacter
                            .MainCharacterData.BattleLevel[4] +
                        GetLevel(type) - 4) / 2;
            }
        }
        else
        {
            if (GetLevel(type) < 6)
            {
                return MakeMainCharacter.MainCharacterData.Level[GetLevel(type)] / 2;
            }
            else
            {
                return (MakeMainCharacter
                            .MainCharacterData.Level[5] + GetLevel(type) - 5) / 2;
            }
        }
    }

    /// <summary>
    /// Level 1 is the floor, so there the button is disabled, its listeners are removed and its
    /// text is blanked. Any other level can be lowered with no book check, because lowering gives
    /// books back.
    /// </summary>
    private void RegisterDowngradeBtn(string type)
    {
        if (GetLevel(type) != 1)
        {
            _gos["Upgrade_" + type].transform.Find("DowngradeButton").GetComponent<Button>().enabled = true;
            if (type != "Charm")
            {
                _gos["Upgrade_" + type].transform.Find("DowngradeButton/Text").GetComponent<Text>().text
                    = Localization.Instance.GetText("MakeMainCharacterPointWindow_Degrade") +"  <size=15><color=#e60012>（-"+ GetDowngradePoint(type) +"）</color>  \n"+ Localization.Instance.GetText("Key_BookConsume") + "+" + GetDowngradeBookUse(type) + "</size>";
            }
            else
            {
                
                // Charm always shows -1 because its value is the level itself.
                _gos["Upgrade_" + type].transform.Find("DowngradeButton/Text").GetComponent<Text>().text
                    = Localization.Instance.GetText("MakeMainCharacterPointWindow_Degrade") +"  <size=15><color=#e60012>（-"+ 1 +"）</color>  \n"+ Localization.Instance.GetText("Key_BookConsume") + "+" + GetDowngradeBookUse(type) + "</size>";
            }
            _gos["Upgrade_" + type].transform.Find("DowngradeButton").GetComponent<Button>().onClick
                .RemoveAllListeners();
            _gos["Upgrade_" + type].transform.Find("DowngradeButton").GetComponent<Button>().onClick.AddListener(() =>
            {
                // The refund equals the upgrade cost at one level lower. Raising an attribute and
                // then lowering it therefore leaves the book count where it started.
                _makeMainCharacter.surplusBook += GetDowngradeBookUse(type);
                Object thisPerson = _person;
                _person.GetType().GetProperty(type).SetValue(thisPerson, GetLevel(type) - 1);
                _person = (MakeMainCharacter.MainCharacterData)thisPerson;
                InitPanel();
            });
        }
        else
        {
            _gos["Upgrade_" + type].transform.Find("DowngradeButton").GetComponent<Button>().enabled = false;
            _gos["Upgrade_" + type].transform.Find("DowngradeButton").GetComponent<Button>().onClick
                .RemoveAllListeners();
            _gos["Upgrade_" + type].transform.Find("DowngradeButton/Text").GetComponent<Text>().text
                = null;
        }
    }

    /// <summary>
    /// Mirrors GetUpgradePoint one level down. From level L it returns table[L] - table[L-1], or 1
    /// once past the table. The bounds (5 for Battle, 6 for others) are each one above the upgrade
    /// bounds.
    /// </summary>
    private int GetDowngradePoint(string type)
    {
        if (type == "Battle")
        {
            if (GetLevel(type)< 5)
            {
                return MakeMainCharacter
                           .MainCharacterData.BattleLevel[GetLevel(type)] -
                       MakeMainCharacter
                           .MainCharacterData.BattleLevel[GetLevel(type) - 1];
            }
            else
            {
                return 1;
            }
        }
        else
        {
            if (GetLevel(type) < 6)
            {
                return MakeMainCharacter
                           .MainCharacterData.Level[GetLevel(type)] -
                       MakeMainCharacter
                           .MainCharacterData.Level[GetLevel(type) - 1];
            }
            else
            {
                return 1;
            }
        }
    }

    /// <summary>
    /// Gives the same result as GetUpgradeBookUse at the level below. The bounds are shifted up by
    /// one and the extrapolated branch subtracts one more. For example, if Level[5] were 20,
    /// lowering from level 7 refunds (20 + 7 - 5 - 1) / 2 = 10, which is the cost of raising from
    /// 6.
    /// </summary>
    private int GetDowngradeBookUse(string type)
    {
        if (type == "Battle")
        {
            if (GetLevel(type) < 6)
            {
                return MakeMainCharacter
                           .MainCharacterData.BattleLevel[GetLevel(type) - 1] / 2;
            }
            else
            {
                return (MakeMainCharacter
                            .MainCharacterData.BattleLevel[4] +
                        GetLevel(type) - 4 - 1) / 2;
            }
        }
        else
        {
            if (GetLevel(type) < 7)
            {
                return MakeMainCharacter
                           .MainCharacterData.Level[GetLevel(type) - 1] / 2;
            }
            else
            {
                return (MakeMainCharacter
                            .MainCharacterData.Level[5] +
                        GetLevel(type) - 5 - 1) / 2;
            }
        }
    }

    /// <summary>
    /// Turns a raw value into a level. It returns the index of the first exact match in the table,
    /// or else counts one level per point beyond the last fixed entry (index 4 of BattleLevel,
    /// index 5 of Level). For example, if Level[5] were 20, a value of 22 gives 22 - 20 + 5 = 7.
    /// Only Battle uses BattleLevel; every other type shares Level.
    /// </summary>
    private int GetLevel(string type)
    {
        // Reads the property through its compiled getter name. The getter must return int, since
        // the unboxing cast throws for any other type.
        int value=(int)_person.GetType().GetMethod("get_" + type).Invoke(_person, null);
        if (type == "Battle")
        {
            for (int i = 0; i < MakeMainCharacter.MainCharacterData.BattleLevel.Length; i++)
            {
                if (value == MakeMainCharacter.MainCharacterData.BattleLevel[i])
                {
                    return i;
                }
            }
            return value - MakeMainCharacter.MainCharacterData.BattleLevel[4] + 4;
        }
        else
        {
            for (int i = 0; i < MakeMainCharacter.MainCharacterData.Level.Length; i++)
            {
                if (value == MakeMainCharacter.MainCharacterData.Level[i])
                {
                    return i;
                }
            }
            return value - MakeMainCharacter.MainCharacterData.Level[5] + 5;
        }
    }
}
