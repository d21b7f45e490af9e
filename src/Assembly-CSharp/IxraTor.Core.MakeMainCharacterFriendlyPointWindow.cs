/*
 * Lets the player spread friendlyPoint, a budget stored on the MakeMainCharacter window, across
 * six factions of the character being built. Each faction row has buttons for -1, -5, +1 and +5. A
 * step moves the faction's value one way and friendlyPoint the opposite way by the same amount.
 * InitPanel then redraws every row and re-binds every button from the new values. Closing is
 * refused while friendlyPoint is negative; otherwise the edited data goes back to the creation
 * window, which redraws.
 */
using DG.Tweening;
using TMPro;
using UnityEngine;
using UnityEngine.UI;
using IxraTor.Attribute;
using IxraTor.Core;
using UnityEngine.Events;
using IxraTor.MVC;
using System.Text;
using Lotto;
using LitJson;
using IxraTor.Const;
using IxraTor.Event;
using IxraTor.Utilities;
using DG.Tweening.Core;
using SRDebugger;
using App.Common;

public class MakeMainCharacterFriendlyPointWindow : UIBase{

    private MakeMainCharacter _makeMainCharacter;
    private MakeMainCharacter.MainCharacterData _person;

    /// <inheritdoc />
    public override void OnDisplay(object args)
    {
        base.OnDisplay(args);
        Init();
    }

    private void Init()
    {
        _makeMainCharacter = UIManager.Instance.GetUI(nameof(MakeMainCharacter)).GetComponent<MakeMainCharacter>();
        _person = _makeMainCharacter.MainCharacter;
        InitPanel();
    }

    private void InitPanel()
    {
        // InitPanel runs again after every click, so each button is cleared before binding to keep
        // one handler per click.
        _gos["Close"].GetComponent<Button>().onClick.RemoveAllListeners();
        _gos["Close"].GetComponent<Button>().onClick.AddListener(() =>
                                                                 {
                                                                     //关闭窗口后进行确认，检查是否剩余点数为负，如果为负则提示玩家
                                                                     if (_makeMainCharacter.friendlyPoint < 0)
                                                                     {
                                                                         UIManager.Instance.Open("DialogWindowUI", 0, "", new DialogWindowUI.DialogWindowUIArg("Common_Inform", Localization.Instance.GetText("MakeMainCharacterFriendlyPointWindow_NoPoint"), null, "Confirm_HaoDe", () => { }));
                                                                         return;
                                                                     }
                                                                     UIManager.Instance.Close(this);
                                                                     // The edited data is handed back and the creation
                                                                     // window redraws from it.
                                                                     _makeMainCharacter.MainCharacter = _person;
                                                                     _makeMainCharacter.InitPanel();
                                                                 });
        //初始化好感度面板
        for (int i = 0; i < 6; i++)
        {
            _gos["Fraction_" + i].GetComponent<Text>().text = Data.Instance.TableAgent.GetString("Fraction", i.ToString(), "Name") + ":" + _person.Friendly[i];
            // Copied on each iteration because the lambdas would otherwise all share the loop's
            // single i, which is 6 once the loop ends.
            var factionNumber = i;
            _gos["Fraction_" + i].transform.Find("decrease").GetComponent<Button>().onClick.RemoveAllListeners();
            // These bounds keep each value within -50 to 50 if it starts inside that range. The -1
            // step needs a value above -50, and the -5 step needs one above -46, so from -45 it
            // lands exactly on -50, and at -46 it is not offered.
            if (_person.Friendly[factionNumber] > -50)
            {
                _gos["Fraction_" + i].transform.Find("decrease").GetComponent<Button>().onClick.AddListener(() =>
                                                                                                             {
                                                                                                                 // Lowering friendliness refunds the same amount to
                                                                                                                 // friendlyPoint.
                                                                                                                 _person.Friendly[factionNumber]--;
                                                                                                                 _makeMainCharacter.friendlyPoint++;
                                                                                                                 InitPanel();
                                                                                                             });
                _gos["Fraction_" + i].transform.Find("decrease/Text").GetComponent<Text>().text = (-1).ToString();
            }
            else
            {
                // At the bound the listener stays removed and the label is blanked, so the button
                // shows nothing and does nothing.
                _gos["Fraction_" + i].transform.Find("decrease/Text").GetComponent<Text>().text = null;
            }

            _gos["Fraction_" + i].transform.Find("decrease (1)").GetComponent<Button>().onClick.RemoveAllListeners();
            if (_person.Friendly[factionNumber] > -46)
            {
                _gos["Fraction_" + i].transform.Find("decrease (1)").GetComponent<Button>().onClick.AddListener(() =>
                                                                                                             {
                                                                                                                 _person.Friendly[factionNumber] -= 5;
                                                                                                                 _makeMainCharacter.friendlyPoint += 5;
                                                                                                                 InitPanel();
                                                                                                             });
                _gos["Fraction_" + i].transform.Find("decrease (1)/Text").GetComponent<Text>().text = (-5).ToString();
            }
            else
            {

                _gos["Fraction_" + i].transform.Find("decrease (1)/Text").GetComponent<Text>().text = null;
            }
            _gos["Fraction_" + i].transform.Find("increase").GetComponent<Button>().onClick.RemoveAllListeners();
            // Increases mirror the decreases: +1 is offered below 50 and +5 below 46, so 45 + 5 =
            // 50 is the highest value reachable.
            if (_person.Friendly[factionNumber] < 50)
            {
                _gos["Fraction_" + i].transform.Find("increase").GetComponent<Button>().onClick.AddListener(() =>
                                                                                                     {
                                                                                                         _person.Friendly[factionNumber]++;
                                                                                                         // Raising friendliness spends points, and nothing
                                                                                                         // checks the balance first, so friendlyPoint can go
                                                                                                         // negative. The close handler stops the window from
                                                                                                         // closing in that case.
                                                                                                         _makeMainCharacter.friendlyPoint--;
                                                                                                         InitPanel();
                                                                                                     });

                _gos["Fraction_" + i].transform.Find("increase/Text").GetComponent<Text>().text = "+" + 1;
            }
            else
            {

                _gos["Fraction_" + i].transform.Find("increase/Text").GetComponent<Text>().text = null;
            }
            _gos["Fraction_" + i].transform.Find("increase (1)").GetComponent<Button>().onClick.RemoveAllListeners();
            if (_person.Friendly[factionNumber] < 46)
            {
                _gos["Fraction_" + i].transform.Find("increase (1)").GetComponent<Button>().onClick.AddListener(() =>
                                                                                                     {
                                                                                                         _person.Friendly[factionNumber] += 5;
                                                                                                         _makeMainCharacter.friendlyPoint -= 5;
                                                                                                         InitPanel();
                                                                                                     });
                _gos["Fraction_" + i].transform.Find("increase (1)/Text").GetComponent<Text>().text = "+" + 5;

            }
            else
            {

                _gos["Fraction_" + i].transform.Find("increase (1)/Text").GetComponent<Text>().text = null;
            }

        }
        // The remaining balance is written after all rows are done, so it reflects the change just
        // made.
        _gos["friendlyPoint"].GetComponent<Text>().text = Localization.Instance.GetText("MakeMainCharacterFriendlyPointWindow_RemainPoint") + _makeMainCharacter.friendlyPoint;
    }

}
