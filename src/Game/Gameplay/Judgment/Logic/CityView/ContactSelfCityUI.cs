/*
 * Shows the player's own cities as a selectable list and points the Fund and Trade buttons at the
 * selected one. OnDisplay rebuilds the city tuples from the self-city keys and resets the
 * selection to the first entry. Every click on a row stores that row's index, then rebuilds the
 * whole list and both button listeners through UpdateUI.
 */
using System;
using UnityEngine.UI;

using System.Linq;
using System.Collections.Generic;
using IxraTor.Core;
using App.Core.Scene;
using IxraTor.Extensions;
using UnityEngine.Events;
using UnityEngine;
using DG.Tweening;

public class ContactSelfCityUI : UIBase
{
    List<(int MapID, int CityID)> cities = new List<(int MapID, int CityID)>();
    int selected;
    public override void OnDisplay(object args)
    {
        base.OnDisplay(args);
        cities.Clear();
        selected = 0;
        foreach (var item in GameMgr.Get<ISelfCityManager>().GetAllSelfcity().SelfCities)
        {
            // Keys have the form MapID_CityID, so "3_12" becomes map 3, city 12.
            cities.Add((int.Parse(item.Key.Split('_')[0]), int.Parse(item.Key.Split('_')[1])));
        }
        Utils.SetListener(Get<Button>("Close").onClick, () => { UIManager.Instance.Close(this); });
        UpdateUI();
    }
    void UpdateUI()
    {
        // With no cities, index 0 fails this check, and both buttons only open an information
        // dialog.
        if (selected >= 0 && selected < cities.Count)
        {
            //城池
            BuildMultipleItem(Get<Transform>("CityList"), cities, (go, tuple) =>
            {

                // IndexOf compares tuples by value, which gives the row's position for
                // highlighting and selection.
                int index = cities.IndexOf(tuple);
                GameMgr.Get<ICityManager>().FindCity(tuple.CityID, tuple.MapID, out var c);
                go.GetComponent<Image>().color = selected == index ? Color.white : Color.grey;
                Utils.SetListener(go.GetComponent<Button>().onClick, () =>
                {
                    selected = index;
                    UpdateUI();
                });
                string mapName = GameMgr.Get<MapSystem>().AllMapDatas()[tuple.MapID].mapName;
                if (string.IsNullOrEmpty(mapName))
                {
                    go.transform.Find("Name").GetComponent<Text>().text = c.CityName ?? "";
                }
                else
                {
                    go.transform.Find("Name").GetComponent<Text>().text = c.CityName + " [" + mapName + "]";
                }
                go.transform.Find("Content").GetComponent<Text>().text = $"{Localization.Instance.GetText("NewCityInfoWindowScript_Prosperity")}{GameMgr.Get<ISelfCityManager>().GetCityProsperity(tuple.CityID, tuple.MapID)}";
            });
            // The Fund argument is 0_CityID_MapID and Trade's is CityID_MapID, the reverse of the
            // key order. The listeners read cities[selected] at click time.
            Utils.SetListener(Get<Button>("Fund").onClick,
                () => { UIManager.Instance.Open("FundPanel", 2, "", $"0_{cities[selected].CityID}_{cities[selected].MapID}"); }
            );
            Utils.SetListener(Get<Button>("Trade").onClick,
                () => { UIManager.Instance.Open("TradePanel", 2, "", $"{cities[selected].CityID}_{cities[selected].MapID}"); }
            );
        }
        else
        {
            Utils.SetListener(Get<Button>("Fund").onClick,
               () => { UIManager.Instance.Open("DialogWindowUI", 0, "", new DialogWindowUI.DialogWindowUIArg("Common_Inform", Localization.Instance.GetText("ContactSelfCityUIScript_Inform"), null, "Key_Confirm", () => { }, -1)); }
            );
            Utils.SetListener(Get<Button>("Trade").onClick,
                () => { UIManager.Instance.Open("DialogWindowUI", 0, "", new DialogWindowUI.DialogWindowUIArg("Common_Inform", Localization.Instance.GetText("ContactSelfCityUIScript_Inform"), null, "Key_Confirm", () => { }, -1)); }
            );
        }
    }
}
