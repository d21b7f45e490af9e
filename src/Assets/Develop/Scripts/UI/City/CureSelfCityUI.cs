/*
 * Lists the injured defenders of one player city and lets each be treated either with a stored
 * medical item or with money. OnDisplay parses a "map_city" string into the two ids, wires a
 * give-up button and draws. UpdateUI works only when the city has a GoodsStore module. It shows
 * two stored item counts and the player's money, collects the Defence people in the GetHurt state
 * and builds one row per person. Each row's buttons call SelfCityCurePeople, with false for the
 * item path and true for the money path, and redraw on success. An ItemChange event also redraws.
 * Closing marks the main UI dirty.
 */
using IxraTor.Core;
using UnityEngine.UI;
using IxraTor.Utilities;
using System.Collections.Generic;
using App.Common;
using static Logic;
using UnityEngine;

public class CureSelfCityUI : UIBase
{
    private int cityId;
    private int mapId;
    
	void Awake () 
    {
        Singleton<MessageManager>.Instance.Get<GlobleEvent>(true).RegisterHandler(GlobleEvent.ItemChange, (s, a) =>
        {
            UpdateUI();
        });
    }

    public override void OnDisplay(object args)
    {
        base.OnDisplay(args);
        // The first part is the map id and the second is the city id, so "3_17" gives mapId 3 and
        // cityId 17. A non-string args makes this null, fewer than two parts throws
        // IndexOutOfRangeException, and non-numeric parts throw FormatException.
        var strs = (args as string).Split('_');
        cityId = int.Parse(strs[1]);
        mapId = int.Parse(strs[0]);
        Get<Button>("GiveUp").onClick.SetListener(()=>
        {
            // The message shows SurfaceParameter.DeathTime as a duration in hours, and confirming
            // only closes this UI.
            UIManager.Instance.Open("DialogWindowUI", new DialogWindowUI.DialogWindowUIArg("Common_Inform", string.Format(Singleton<Localization>.Instance.GetText("CureSelfCityUIScript_Note"), GameDateTime.ByHours(SurfaceParameter.DeathTime).ToDurationString()), null, "Common_Confirm",
                "Common_Cancel", ()=>
                {
                    UIManager.Instance.Close(this);
                }));
        });
        UpdateUI();
    }

    private void UpdateUI()
    {
	    // If the city has no GoodsStore module, nothing below runs and the previous contents stay
	    // on screen.
	    if(GameMgr.Get<ICityManager>().TryGetCityModule<GoodsStore>(cityId, mapId, out var goods))
	    {
		    // The format arguments are, in order, the stored count of item 1012, the player's
		    // money, and the stored count of item 1006.
		    Get<Text>("Items").text = Singleton<Localization>.Instance.Format("CureSelfCityUIScript_CityItem",
				    goods.storeData.GetItemCount(1012).ToString(),
				    MonoSingleton<Data>.Instance.Get<ItemData>().Money.ToString(),
				    goods.storeData.GetItemCount(1006).ToString());
		    var peoples = new List<Personal>();
		    var cityData = GameMgr.Get<ISelfCityManager>().GetCityData(cityId, mapId);
		    foreach (var per in cityData.GetCityPeople("Defence"))
		    {
			    // Only defenders in the GetHurt state are listed.
			    if(per.PeopleState == PeopleState.GetHurt)
			        peoples.Add(per);
		    }

		    // With nobody injured, a notice opens and the window closes. Because every successful
		    // cure redraws, curing the last injured defender also ends here.
		    if (peoples.Count == 0)
		    {
			    UIManager.Instance.Open("DialogWindowUI", new DialogWindowUI.DialogWindowUIArg("Common_Inform",
					    Singleton<Localization>.Instance.GetText("CureSelfCityUIScript_Note1"), null, "Common_Confirm",
					    () =>
					    {
					    }));
			    UIManager.Instance.Close(this);
			    return;
		    }
		    BuildMultipleItem(Get<Transform>("Content"), peoples, (go, per) =>
		    {
			    go.transform.Find("Image").GetComponent<Image>().sprite =
				    Singleton<ResourceManager>.Instance.Load<Sprite>("Pic/Hero/"+per.ImageId);
			    go.transform.Find("Text").GetComponent<Text>().text = "<color=#EE040A>" + per.Name + "</color>";
			    // The cure status effect only chooses the label and failure text (gear rather than
			    // kit); both branches make the same SelfCityCurePeople call with false.
			    if (per.characterEffect.SpecialEffect.status.Contains(EffectStatus.cure))
			    {
				    go.transform.Find("Layout/Medicine/Text").GetComponent<Text>().text =
						    Singleton<Localization>.Instance.GetText("CureSelfCityUIScript_UseGear");
				    go.transform.Find("Layout/Medicine").GetComponent<Button>().onClick.SetListener(() =>
				    {
					    if (GameMgr.Get<IPeopleEvent>().SelfCityCurePeople(cityId, mapId, per, false))
					    {
						    // Redrawing comes before the success notice, so after the last cure
						    // the "nobody injured" notice and close happen first, and this notice
						    // opens after them.
						    UpdateUI();
						    UIManager.Instance.Open("DialogWindowUI",
								    new DialogWindowUI.DialogWindowUIArg("Common_Inform",
										    Singleton<Localization>.Instance.GetText("CureSelfCityUIScript_Fixed"), null,
										    "Common_Confirm",
										    () =>
										    {
										    }));
					    }
					    else
					    {
						    UIManager.Instance.Open("DialogWindowUI",
								    new DialogWindowUI.DialogWindowUIArg("Common_Inform",
										    Singleton<Localization>.Instance.GetText("CureSelfCityUIScript_LackGear"), null,
										    "Common_Confirm",
										    () =>
										    {
										    }));
					    }
				    });
			    }
			    else
			    {
				    go.transform.Find("Layout/Medicine/Text").GetComponent<Text>().text = Singleton<Localization>.Instance.GetText("CureSelfCityUIScript_UseKit");
				    go.transform.Find("Layout/Medicine").GetComponent<Button>().onClick.SetListener(() =>
				    {
					    if (GameMgr.Get<IPeopleEvent>().SelfCityCurePeople(cityId, mapId, per, false))
					    {
						    UpdateUI();
						    UIManager.Instance.Open("DialogWindowUI",
								    new DialogWindowUI.DialogWindowUIArg("Common_Inform",
										    Singleton<Localization>.Instance.GetText("CureSelfCityUIScript_Cure"), null,
										    "Common_Confirm",
										    () =>
										    {
										    }));
					    }
					    else
					    {
						    UIManager.Instance.Open("DialogWindowUI",
								    new DialogWindowUI.DialogWindowUIArg("Common_Inform",
										    Singleton<Localization>.Instance.GetText("CureSelfCityUIScript_LackKit"), null,
										    "Common_Confirm",
										    () =>
										    {
										    }));
					    }
				    });
			    }
			    // This button passes true, the money path, to the same call the Medicine button
			    // uses.
			    go.transform.Find("Layout/Money").GetComponent<Button>().onClick.SetListener(() =>
			    {
				    if (GameMgr.Get<IPeopleEvent>().SelfCityCurePeople(cityId, mapId, per, true))
				    {
					    UpdateUI();
					    UIManager.Instance.Open("DialogWindowUI",
							    new DialogWindowUI.DialogWindowUIArg("Common_Inform",
									    Singleton<Localization>.Instance.GetText("CureSelfCityUIScript_Cure"), null,
									    "Common_Confirm",
									    () =>
									    {
									    }));
				    }
				    else
				    {
					    UIManager.Instance.Open("DialogWindowUI",
							    new DialogWindowUI.DialogWindowUIArg("Common_Inform",
									    Singleton<Localization>.Instance.GetText("CureSelfCityUIScript_LackCredit"), null,
									    "Common_Confirm",
									    () =>
									    {
									    }));
				    }
			    });
			    // The cost shown is read as an int from the Base table's SelfCityCureMoney row,
			    // Value column, on every redraw.
			    go.transform.Find("Layout/Money/Text").GetComponent<Text>().text =
					    string.Format(Singleton<Localization>.Instance.GetText("CureSelfCityUIScript_UseCredit"),
							    MonoSingleton<Data>.Instance.TableAgent.GetInt("Base", "SelfCityCureMoney", "Value"));
		    }, new string[] { });
	    }
    }

    protected override void OnClose()
    {
	    base.OnClose();
	    // The main UI is marked dirty only if one is registered as "Main_UI" and is a MainUI.
	    if (UIManager.Instance.GetUI("Main_UI") is MainUI mainUI)
	    {
		    mainUI.SetDirty();
	    }
    }
}
