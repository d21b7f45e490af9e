/*
 * Builds the cart choice list from the Cart table and lets the player remove, install or develop
 * each cart. Every key in that table must have a matching "Cart_<key>" object in the collected UI
 * map and must parse as an integer, or the lookup or Int32.Parse throws. Each button acts through
 * the level-up system. Only when that call reports success does the window close the choose panel
 * and rebuild the whole list, so labels and costs follow the new cart state.
 */
using IxraTor.Core;
using App.Common;
using App.Core;
using System;
using IxraTor.Utilities;
using System.Linq;
using UnityEngine;

public class CartWindow : UIBase
{
    public void OnEnable()
    {
        CollectObject();
        SetChooseList();
    }
    public void SetChooseList()
    {
        // Listeners are cleared before new ones are added because this method runs again after
        // each successful action. Without this, one click would fire several handlers.
        _gos["Close"].GetComponent<UnityEngine.UI.Button>().onClick.RemoveAllListeners();
        _gos["Close"].GetComponent<UnityEngine.UI.Button>().onClick.AddListener(() =>
        {
            MonoSingleton<UIManager>.Instance.Close(this, "");
        });
        CollectObject();

        foreach (string key in Data.Instance.TableAgent.CollectKey1(nameof(Cart)))
        {
            GameObject parent = _gos["Cart_" + key];
            // Table names store line breaks as a backslash followed by n, so these are turned into
            // real newlines here.
            parent.transform.Find("Name").GetComponent<UnityEngine.UI.Text>().text = Data.Instance.TableAgent.GetString(nameof(Cart), key, "Name").Replace("\\n","\n");
            parent.transform.Find("Description").GetComponent<UnityEngine.UI.Text>().text = Data.Instance.TableAgent.GetString(nameof(Cart), key, "Description");
            // The label reads Remove for the current cart, Install for an unlocked one and Develop
            // for any other. The cost line below follows the same three cases, and it is empty for
            // the current cart.
            parent.transform.Find("MainBtn/Up").GetComponent<UnityEngine.UI.Text>().text = GameMgr.Get<ISystemLevelUp>().GetLevelUpData().CurrentCart == Int32.Parse(key) ? Singleton<Localization>.Instance.GetText("Common_Remove") : GameMgr.Get<ISystemLevelUp>().GetLevelUpData().UnlockedCart.Contains(Int32.Parse(key)) ? Singleton<Localization>.Instance.GetText("CartWindowScript_Install") : Singleton<Localization>.Instance.GetText("CartWindowScript_Develop");
            parent.transform.Find("MainBtn/Cost").GetComponent<UnityEngine.UI.Text>().text = GameMgr.Get<ISystemLevelUp>().GetLevelUpData().CurrentCart == Int32.Parse(key) ? "" : GameMgr.Get<ISystemLevelUp>().GetLevelUpData().UnlockedCart.Contains(Int32.Parse(key)) ? string.Format("{0} {1}",Data.Instance.TableAgent.GetString("Cart", key, "DemolishCosume"), Singleton<Localization>.Instance.GetText("Key_Gear")) : string.Format("{0} {1}\n{2} {3}",Data.Instance.TableAgent.GetString("Cart", key, "Consume"), Singleton<Localization>.Instance.GetText("Key_Gear"),Data.Instance.TableAgent.GetString("Cart", key, "CoreUse"),Singleton<Localization>.Instance.GetText("Key_Core"));
            parent.GetComponentInChildren<UnityEngine.UI.Button>().onClick.RemoveAllListeners();
            parent.GetComponentInChildren<UnityEngine.UI.Button>().onClick.AddListener(() =>
                {
                    // Clicking the current cart switches to cart 0, the remove action its label
                    // names. A false result from any of the three calls leaves the panel and list
                    // untouched.
                    if (GameMgr.Get<ISystemLevelUp>().GetLevelUpData().CurrentCart == Int32.Parse(key))
                    {
                        if (!GameMgr.Get<ISystemLevelUp>().SwitchCart(0))
                        {
                            return;
                        }
                    }
                    else if (GameMgr.Get<ISystemLevelUp>().GetLevelUpData().UnlockedCart.Contains(Int32.Parse(key)))
                    {
                        if (!GameMgr.Get<ISystemLevelUp>().SwitchCart(Int32.Parse(key)))
                        {
                            return;
                        }
                    }
                    else
                    {
                        if (!GameMgr.Get<ISystemLevelUp>().UnlockCart(Int32.Parse(key)))
                        {
                            return;
                        }
                    }
                    MonoSingleton<UIManager>.Instance.Close("ChoosePanel", "");
                    SetChooseList();
                }
                );
        }
    }
}
