/*
 * Shows a treatment screen for one person, picked by an integer key into NowPeople, and lists the
 * medicines the player holds for that person. Awake subscribes to the CurePeople event so any cure
 * redraws the screen. OnDisplay stores the key, wires Close and draws. UpdateUI rebuilds
 * everything on each call. Each medicine button opens a confirmation dialog, and its confirm
 * action calls CurePeople, closes this UI only on success, then redraws.
 */
using System;
using System.Collections.Generic;
using IxraTor.Core;
using UnityEngine.UI;
using IxraTor.Utilities;
using App.Common;
using UnityEngine;

public class CurePeopleUI : UIBase
{
    private int hero;

    void Awake()
    {
        Singleton<MessageManager>.Instance.Get<GlobleEvent>(true).RegisterHandler(GlobleEvent.CurePeople, (o, arg) => UpdateUI());
    }
    
    public override void OnDisplay(object args)
    {
        base.OnDisplay(args);
        // args must be a boxed int, and any other type throws InvalidCastException here; the value
        // is kept for every later redraw and for the cure call.
        hero = (int) args;
        Get<Button>("Close").onClick.SetListener(() => UIManager.Instance.Close(this));
        UpdateUI();
    }

    void UpdateUI()
    {
        // Runs at the start of every redraw, before the item list below is read.
        GameMgr.Get<IItemManager>().RefreshPackages();
        var people = MonoSingleton<Data>.Instance.Get<PeopleData>().NowPeople[hero];
        Get<Text>("Title").text = Singleton<Localization>.Instance.GetText("Key_Treat");
        Get<Text>("PeopleName").text = people.Name;
        Get<Image>("PeopleImage").sprite =
                Singleton<ResourceManager>.Instance.Load<Sprite>("Pic/Hero/" + MonoSingleton<Data>.Instance.Get<PeopleData>().NowPeople[hero].ImageId);
        var medicines = new List<Items>();
        foreach (var item in MonoSingleton<Data>.Instance.Get<ItemData>().items)
        {
            // Only items tagged Medicine with a positive count are listed, so a medicine whose
            // last unit is used drops out on the next redraw.
            if(item.tags.Contains("Medicine") && item.GoodsCout > 0)
                medicines.Add(item);
        } 
        
        BuildMultipleItem(Get<Transform>("Medicine"), medicines, (child, item) =>
        {
            child.transform.Find("Image").GetComponent<Image>().sprite = Singleton<ResourceManager>.Instance.Load<Sprite>("Pic/property/" + item.ID.ToString());
            child.transform.Find("Text").GetComponent<Text>().text = item.Name;
            // Missing keys are written as 0 into the item's own dictionary, so the dialog and Info
            // text below can read both keys without KeyNotFoundException.
            if(!item.Characteristic.ContainsKey("CureSuccess"))
                item.Characteristic["CureSuccess"] = 0;
            if(!item.Characteristic.ContainsKey("CureTime"))
                item.Characteristic["CureTime"] = 0;
            child.transform.Find("Button").GetComponent<Button>().onClick.SetListener(() =>
            {
                // The dialog rounds CureSuccess and turns CureTime minutes into a duration, so a
                // CureTime of 90.4 is shown as 90 minutes.
                UIManager.Instance.Open("DialogWindowUI", new DialogWindowUI.DialogWindowUIArg("Common_Inform",
                    string.Format(Singleton<Localization>.Instance.GetText("CurePeopleUIScript_Note"), people.Name, item.Name,
                        Mathf.RoundToInt(item.Characteristic["CureSuccess"]), GameDateTime.ByMinutes(Mathf.RoundToInt(item.Characteristic["CureTime"])).ToDurationString()), null, "Common_Confirm", "Common_Cancel",
                    () =>
                    {
                        // A failed cure keeps the window open, but UpdateUI runs in both cases.
                        if (GameMgr.Get<IPeopleEvent>().CurePeople(hero, item))
                        {
                            UIManager.Instance.Close(this);
                        }
                        UpdateUI();
                    }));
            });
            // Unlike the dialog, the success rate here is printed unrounded, so 72.6 shows as 72.6
            // here and as 73 in the confirmation.
            child.transform.Find("Info").GetComponent<Text>().text = $"{Singleton<Localization>.Instance.GetText("Key_SuccRate")}{item.Characteristic["CureSuccess"]}\n{Singleton<Localization>.Instance.GetText("Key_TimeCost")}{GameDateTime.ByMinutes(Mathf.RoundToInt(item.Characteristic["CureTime"])).ToDurationString()}";
            child.transform.Find("Count").GetComponent<Text>().text = Singleton<Localization>.Instance.Format("Common_Remain", item.GoodsCout.ToString());
            
        });
    }
}
