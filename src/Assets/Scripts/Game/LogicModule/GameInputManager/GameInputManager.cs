/*
 * Reads the keyboard every frame and turns key presses into quick save and load, dialog
 * confirmation, starting and stopping travel time, and opening or closing game panels. UIBlocking
 * scans a set of panel names, and most actions are skipped while any of those panels is open. A
 * panel's own toggle key still closes it even while blocked. Space first tries to press the first
 * button of an open dialog, and only when no dialog takes the key does it start or stop travel.
 * RegisterBlockUI lets other code add names to the blocking set.
 */
using System.Collections.Generic;
using App.Theworld;
using IxraTor.Core;
using IxraTor.Utilities;
using UnityEngine;
using UnityEngine.EventSystems;

public class GameInputManager : LogicModuleBase,IGameInputManager
{
    /// <summary>
    /// Every name here is looked up with an empty second argument to FindUI; the toggleable panels
    /// are in this set too, so while one is open, the other shortcuts that check UIBlocking are
    /// held back.
    /// </summary>
    private HashSet<string> uis = new HashSet<string>()
    {
        "NewEventUI", "WaitTime", "BattleWindow", "UnderAttackUI", "FallBackUI", "DialogWindowUI","NewMapUI",
        "TeamWindow", "FractionPanel", "MissionPanelUI", "TaskPanelUI", "WareHouseWindow","PartsPanel",
        "Synthesis", "HeroWindow","HuntUI","CookUI","FishingUI","EatFoodUI","SCBattleWindow",
        "CureSelfCityUI", "CaravanShopWindow", "RoadBuildUI","BuildPointUI","DungeonPrepareUI",
        "MissionAndTaskMapUI"
    };
    
    public override void Update()
    {
        base.Update();

        // Shows a localized hint first, then triggers the fast save.
        if (Input.GetKeyDown(KeyCode.F4) && !UIBlocking()) //快速存档
        {
            Singleton<MessageManager>.Instance.Get<HintType>(true).DispatchMessage(HintType.CommonHint, this,
                new HintMessage( Singleton<Localization>.Instance.GetText("GameInputManager_SaveFastHint")), true);
            MonoSingleton<App.Common.Data>.Instance.SaveFast();
        }

        // Only opens a confirmation dialog; FastLoad runs from its confirm callback, not on the
        // key press itself.
        if (Input.GetKeyDown(KeyCode.F5) && !UIBlocking()) //快速读档
        {
            //询问窗口是否快速读档
            MonoSingleton<UIManager>.Instance.Open("DialogWindowUI", 0,
                "",
                new DialogWindowUI.DialogWindowUIArg("Common_Inform",Singleton<Localization>.Instance.GetText("GameInputManager_LoadFastDialog"),null,
                "Common_Confirm","Common_Cancel",
                () => { MonoSingleton<App.Common.Data>.Instance.FastLoad(); }));
        }

        // 空格的话进行对话操作
        if (Input.GetKeyDown(KeyCode.Space))
        {
            // Every open dialog is checked, and the first one whose first button can actually be
            // hit gets the press.
            var uiList = MonoSingleton<UIManager>.Instance.GetAll("DialogWindowUI");
            foreach (var ui in uiList)
            {
                var d = ui as DialogWindowUI;
                if (d != null && d.ButtonList.childCount > 0)
                {
                    // A raycast at the first button's position counts only when the topmost hit is
                    // that button or a direct child of it, so a dialog covered by another UI
                    // element is not pressed.
                    var raycastResults = new List<RaycastResult>();
                    var pointerEventData = new PointerEventData(EventSystem.current)
                    {
                        position = d.ButtonList.GetChild(0).position
                    };

                    EventSystem.current.RaycastAll(pointerEventData, raycastResults);

                    if (raycastResults.Count > 0)
                    {
                        var res = raycastResults[0];
                        if (res.gameObject == d.ButtonList.GetChild(0).gameObject ||
                            res.gameObject.transform.parent == d.ButtonList.GetChild(0))
                        {
                            d.OnButtonClick(0);
                            // Returning ends this frame's Update, so the same Space press does not
                            // also toggle travel or reach the keys below.
                            return;
                        }
                    }
                }
            }
        }

        // In RunState travel stops, in StopState or CampState it starts (CampState first opens
        // SplashScript), and in any other state Update returns. In both the RunState case and the
        // other-state case, the keys below are skipped this frame.
        if (Input.GetKeyDown(KeyCode.Space) && !UIBlocking())
        {
            if (GameMgr.Get<IStateSceneManager>().GetCommandState()=="RunState")
            {
                GameMgr.Get<IMapSystem>().StopDriveAndTime();
                return;
            }
            else if (GameMgr.Get<IStateSceneManager>().GetCommandState() == "StopState" ||
                     GameMgr.Get<IStateSceneManager>().GetCommandState() == "CampState")
            {
                if (GameMgr.Get<IStateSceneManager>().GetCommandState() == "CampState")
                {
                    MonoSingleton<UIManager>.Instance.Open("SplashScript",0,"SplashScript",null); 
                }
                GameMgr.Get<IMapSystem>().BeginDriveAndTime();
            }
            else
            {
                return;
            }
        }

        if (Input.GetKeyDown(KeyCode.M))
        {
            // An open map is closed without checking UIBlocking.
            if (MonoSingleton<UIManager>.Instance.FindUI("NewMapUI",""))
            {
                MonoSingleton<UIManager>.Instance.Close("NewMapUI","");
            }
            else if (MonoSingleton<UIManager>.Instance.GetUI("Main_UI") is MainUI m&&!UIBlocking())
            {
                // The map is opened through the main UI's Map element only if a raycast result
                // with index 0 at that element's position is the element or one of its direct
                // children.
                var raycastResults = new List<RaycastResult>();
                var pointerEventData = new PointerEventData(EventSystem.current)
                {
                    position = m.Get<RectTransform>("Map").position
                };

                EventSystem.current.RaycastAll(pointerEventData, raycastResults);
                foreach (var res in raycastResults)
                {
                    if (res.index == 0)
                    {
                        if (res.gameObject == m.Get<RectTransform>("Map").gameObject ||
                            res.gameObject.transform.parent == m.Get<Transform>("Map"))
                        {
                            (m as MainUI)?.Map();
                        }
                    }
                }
            }
        }

        if (Input.GetKeyDown(KeyCode.T))
        {
            if (MonoSingleton<UIManager>.Instance.FindUI("TeamWindow",""))
            {
                MonoSingleton<UIManager>.Instance.Close("TeamWindow","");
            }
            else if(!UIBlocking())
            {
                MonoSingleton<UIManager>.Instance.Open("TeamWindow",0,"TeamWindow",null);
            }
        }

        if (Input.GetKeyDown(KeyCode.F))
        {
            if (MonoSingleton<UIManager>.Instance.FindUI("FractionPanel",""))
            {
                MonoSingleton<UIManager>.Instance.Close("FractionPanel","");
            }
            else if(!UIBlocking())
            {
                MonoSingleton<UIManager>.Instance.Open("FractionPanel",0,"FractionPanel",null);
            }
        }

        if (Input.GetKeyDown(KeyCode.K))
        {
            if (MonoSingleton<UIManager>.Instance.FindUI("MissionPanelUI",""))
            {
                MonoSingleton<UIManager>.Instance.Close("MissionPanelUI","");
            }
            else if(!UIBlocking())
            {
                MonoSingleton<UIManager>.Instance.Open("MissionPanelUI",0,"MissionPanelUI",null);
                
            }
        }
        
        if (Input.GetKeyDown(KeyCode.L))
        {
            if (MonoSingleton<UIManager>.Instance.FindUI("TaskPanelUI",""))
            {
                MonoSingleton<UIManager>.Instance.Close("TaskPanelUI","");
            }
            else if(!UIBlocking())
            {
                MonoSingleton<UIManager>.Instance.Open("TaskPanelUI",0,"TaskPanelUI",null);
            }
        }

        if (Input.GetKeyDown(KeyCode.B))
        {
            if (MonoSingleton<UIManager>.Instance.FindUI("WareHouseWindow",""))
            {
                MonoSingleton<UIManager>.Instance.Close("WareHouseWindow","");
            }
            else if(!UIBlocking())
            {
                MonoSingleton<UIManager>.Instance.Open("WareHouseWindow",0,"WareHouseWindow",null);
            }
        }

        if (Input.GetKeyDown(KeyCode.P))
        {
            if (MonoSingleton<UIManager>.Instance.FindUI("PartsPanel",""))
            {
                MonoSingleton<UIManager>.Instance.Close("PartsPanel","");
            }
            else if(!UIBlocking())
            {
                MonoSingleton<UIManager>.Instance.Open("PartsPanel",0,"PartsPanel",null);
            }
        }

        if (Input.GetKeyDown(KeyCode.C))
        {
            if (MonoSingleton<UIManager>.Instance.FindUI("Synthesis",""))
            {
                MonoSingleton<UIManager>.Instance.Close("Synthesis","");
            }
            else if(!UIBlocking())
            {
                MonoSingleton<UIManager>.Instance.Open("Synthesis",0,"Synthesis",null);
            }
        }

        if (Input.GetKeyDown(KeyCode.I))
        {
            if (MonoSingleton<UIManager>.Instance.FindUI("HeroWindow",""))
            {
                MonoSingleton<UIManager>.Instance.Close("HeroWindow","");
            }
            else
            {
                if (!UIBlocking())
                {
                    // HeroWindow gets 0 as its last argument where the other panels get null.
                    MonoSingleton<UIManager>.Instance.Open("HeroWindow",0,"HeroWindow",0);
                }
            }
        }
    }

    /// <summary>
    /// Returns true on the first listed UI that is found open; an empty set gives false.
    /// </summary>
    public bool UIBlocking()
    {
        foreach (var u in uis)
        {
            if (MonoSingleton<UIManager>.Instance.FindUI(u,""))
            {
                return true;
            }
        }

        return false;
    }

    /// <summary>
    /// The set ignores duplicates, so registering the same name twice has no further effect.
    /// </summary>
    public void RegisterBlockUI(string uiName)
    {
        uis.Add(uiName);
    }
}
