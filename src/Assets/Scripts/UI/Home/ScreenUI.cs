/*
 * Runs a start screen with four slot buttons. On display, slots 2 and 3 are disabled, so only
 * slots 0 and 1 reach Open. Open turns the slot index into a level number and asks for
 * confirmation. After confirmation it shows a loading mask, preloads UGC items, and then a
 * coroutine loads that level and initializes the game. Two more buttons close this UI or open
 * ModUI for extra maps.
 */
using System;
using System.Collections.Generic;
using System.Collections;
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.Rendering.PostProcessing;
using IxraTor.Core;
using IxraTor.Const;
using DG.Tweening;
using IxraTor.Utilities;
using Random = UnityEngine.Random;
using App.Common;
using UnityEngine.XR;

public class ScreenUI : UIBase
{

    public override void OnDisplay(object args)
    {
        CollectObject();
        for (int i = 0; i < 4; i++)
        {
            // A per-iteration copy is needed because a C# for-loop shares one variable across
            // iterations. Without it, every listener would call Open(4).
            int j = i;
            // Clearing listeners first keeps repeated OnDisplay calls from stacking duplicate Open
            // handlers on the same button.
            _gos["Screen_" + i].GetComponent<Button>().onClick.RemoveAllListeners();
            _gos["Screen_" + i].GetComponent<Button>().onClick.AddListener(() =>
            {
                Open(j);
            });
        }
        // The mask and its text stay hidden until the player confirms a start in Open's dialog
        // callback.
        _gos["Mask2"].GetComponent<Image>().enabled = false;
        _gos["Mask2Text"].GetComponent<Text>().enabled = false;
        _gos["Close"].GetComponent<Button>().onClick.RemoveAllListeners();
        _gos["Close"].GetComponent<Button>().onClick.AddListener(Close);
        Utils.SetListener(Get<Button>("ExtraMapBtn").onClick, OpenExtraMapSelectUI);


        // Slots 2 and 3 are made non-interactable and their Btn child is hidden.
        for (int i = 2; i < 4; i++)
        {
            _gos["Screen_" + i].GetComponent<Button>().interactable = false;
            _gos["Screen_" + i].transform.Find("Btn").gameObject.SetActive(false);
        }
    }
    void Course()
    {

    }
    void Open(int i)
    {
        // Slot 3 needs hasDLC. Without it, the method only shows an inform dialog and returns.
        if (i == 3)
        {
            if (!MonoSingleton<Data>.Instance.hasDLC)
            {
                UIManager.Instance.Open("DialogWindowUI", 0, "", new DialogWindowUI.DialogWindowUIArg("Common_Inform", Singleton<Localization>.Instance.GetText("NoDLC"), null, -1));
                return;
            }
        }
        // The slot is remapped to the level passed to LoadLevel: 0 stays 0, 1 becomes 11, 2
        // becomes 12, and 3 becomes 88 below. The i == 3 test is still safe because 1 and 2 have
        // already moved to 11 and 12.
        if (i == 1)
            i = 11;
        if (i == 2)
            i = 12;
        string text = "";
        if (i == 3)
        {
            i = 88;
            text = Singleton<Localization>.Instance.GetText("ScreenUI_HeroMode");
        }
        else
        {
            text = Singleton<Localization>.Instance.GetText("ScreenUI_Start");
            text = Singleton<Localization>.Instance.GetText("ScreenUI_OverseasStartHint");
        }

        // The confirm callback captures i after remapping, so StartGame receives the level number,
        // not the slot.
        UIManager.Instance.Open("DialogWindowUI", 0, "", new DialogWindowUI.DialogWindowUIArg("Common_Inform", text, null, "Common_Confirm", "Common_Cancel", () =>
        {

            _gos["Mask2"].GetComponent<Image>().enabled = true;
            _gos["Mask2Text"].GetComponent<Text>().enabled = true;

            // The game starts only from the preload completion callback. The mask enabled just
            // above covers the wait.
            MonoSingleton<Data>.Instance.PreLoadAllUGCItem(() =>
            {
                StartCoroutine(StartGame(i));
            });

        }, -1));
    }
    void OpenExtraMapSelectUI()
    {
        UIManager.Instance.Open("ModUI", 2);
    }
    void Close()
    {
        UIManager.Instance.Close("ScreenUI");
    }
    IEnumerator StartGame(int i)
    {
        // Yielding 0 pushes LoadLevel and InitGameAll to the next frame instead of running them
        // inside the preload callback.
        yield return 0;
        Debug.Log("OPen");
        Data.Instance.LoadLevel(i);
        Data.Instance.InitGameAll();
    }



}
