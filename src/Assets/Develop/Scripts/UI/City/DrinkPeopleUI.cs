/*
 * Shows drink options for one person, picked by an integer key into NowPeople. It lists every item
 * and food tagged Wine, with the mood reduction and drunk duration of each. Awake subscribes to
 * the DrinkPeople event so a drink redraws the screen. OnDisplay stores the key and draws. Each
 * entry's button opens a confirmation dialog, and its confirm action calls DrinkPeople and then
 * always closes this UI.
 */
using System;
using System.Collections.Generic;
using IxraTor.Core;
using UnityEngine;
using UnityEngine.UI;
using IxraTor.Utilities;
using App.Common;

public class DrinkPeopleUI : UIBase
{
    private int hero;

    void Awake()
    {
        Singleton<MessageManager>.Instance.Get<GlobleEvent>(true).RegisterHandler(GlobleEvent.DrinkPeople, (o, arg) => UpdateUI());
    }
    
    public override void OnDisplay(object args)
    {
        base.OnDisplay(args);
        // args must be a boxed int, and any other type throws InvalidCastException.
        hero = (int)args;
        Get<Button>("Close").onClick.SetListener(() => UIManager.Instance.Close(this));
        UpdateUI();
    }

    void UpdateUI()
    {
        GameMgr.Get<IItemManager>().RefreshPackages();
        var people = MonoSingleton<Data>.Instance.Get<PeopleData>().NowPeople[hero];
        Get<Text>("Title").text = Singleton<Localization>.Instance.GetText("Key_DrinkWine");
        Get<Text>("PeopleName").text = people.Name;
        Get<Image>("PeopleImage").sprite = Singleton<ResourceManager>.Instance.Load<Sprite>("Pic/Hero/" + MonoSingleton<Data>.Instance.Get<PeopleData>().NowPeople[hero].ImageId);
        var Wines = new List<Items>();
        foreach (var item in MonoSingleton<Data>.Instance.Get<ItemData>().items)
        {
            // No count check is made here, so wines the player holds none of are still listed,
            // with a remaining count of 0.
            if(item.tags.Contains("Wine"))
                Wines.Add(item);
        }

        // Foods are appended after items, so item wines are listed first.
        foreach (var item in MonoSingleton<Data>.Instance.Get<ItemData>().foods)
        {
            if(item.tags.Contains("Wine"))
                Wines.Add(item);
        }
     
        BuildMultipleItem(Get<Transform>("Drink"), Wines, (child, item) =>
        {
            child.transform.Find("Image").GetComponent<Image>().sprite = Singleton<ResourceManager>.Instance.Load<Sprite>("Pic/property/" + item.ID.ToString());
            child.transform.Find("Text").GetComponent<Text>().text = item.Name;
            // Missing keys are written as 0 into the item's own dictionary so the reads below
            // cannot throw.
            if(!item.Characteristic.ContainsKey("MoodReduce"))
            item.Characteristic["MoodReduce"] = 0;
            if(!item.Characteristic.ContainsKey("DrinkTime"))
            item.Characteristic["DrinkTime"] = 0;
            // The int cast drops any fraction the stored value has.
            var MoodReuce = (int)item.Characteristic["MoodReduce"];
            var DrinkTime = (int)item.Characteristic["DrinkTime"];
            // For foods, the mood value comes from the food itself and the time comes from the
            // Base table's DrunkMax value, replacing the dictionary values.
            if (item is Food food)
            {
                MoodReuce = food.MoodReduce;
                DrinkTime = MonoSingleton<Data>.Instance.TableAgent.GetInt("Base", "DrunkMax","Value");
            }
            // Hours are DrinkTime divided by the table's DrunkDown value using integer division,
            // so 50 and 12 give 4 hours. A DrunkDown of 0 throws DivideByZeroException.
            child.transform.Find("Info").GetComponent<Text>().text =
                string.Format(Singleton<Localization>.Instance.GetText("DrinkPeopleUIScript_DrinkEffect"), MoodReuce,
                    GameDateTime.ByHours(Mathf.RoundToInt(DrinkTime) / MonoSingleton<Data>.Instance.TableAgent.GetInt("Base", "DrunkDown","Value")).ToDurationString());
            child.transform.Find("Count").GetComponent<Text>().text = string.Format(Singleton<Localization>.Instance.GetText("Common_Remain"), item.GoodsCout);

            child.transform.Find("Button").GetComponent<Button>().onClick.SetListener(() =>
            {
                UIManager.Instance.Open("DialogWindowUI", new DialogWindowUI.DialogWindowUIArg("Common_Inform",
                    string.Format(Singleton<Localization>.Instance.GetText("DrinkPeopleUIScript_DrinkConfirm"), people.Name,
                        item.Name, MoodReuce,
                        GameDateTime.ByHours(Mathf.RoundToInt(DrinkTime) / MonoSingleton<Data>.Instance.TableAgent.GetInt("Base", "DrunkDown","Value")).ToDurationString()), null, "Common_Confirm", "Common_Cancel",
                    () =>
                    {
                        // The result of DrinkPeople is not checked, and the window closes whether
                        // or not the drink succeeded.
                        GameMgr.Get<IPeopleEvent>().DrinkPeople(hero, item);
                        UIManager.Instance.Close(this);
                    }));
            });
        });
    }
}
