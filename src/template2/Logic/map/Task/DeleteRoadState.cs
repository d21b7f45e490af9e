/*
 * Runs the road-demolition screen of the road-building UI. OnEnter tints the chosen road green,
 * sets the left button to check for dependent roads, confirm the cost, pay it and remove the road,
 * and sets the right button to go back to road selection. It also fills the delete panel with the
 * road's endpoints and cost. OnUpdate keeps the start and end markers on the road's endpoints and
 * lets a click on the map switch to another road. OnExit hides the markers, re-enables the left
 * button and turns the road back to white.
 */
using System.Collections.Generic;
using System.Text;
using App.Common;
using IxraTor.Core;
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.UI;

public class DeleteRoadState : NewMapUIState
{
    /// <summary>
    /// Set in OnEnter by casting the UI, so OnEnter needs mapUI to be a RoadBuildUI before
    /// editingRoad can be read.
    /// </summary>
    RoadBuildUI roadBuildUI;

    /// <summary>
    /// Read through to roadBuildUI on every access, so callbacks that run later see whichever road
    /// is current at that moment.
    /// </summary>
    MapTrigger editingRoad { get => roadBuildUI.editingRoad; }

    public override void OnEnter(NewMapUIBase mapUI)
    {
        base.OnEnter(mapUI);
        roadBuildUI = mapUI as RoadBuildUI;

        var collide = editingRoad.Collide;

        // The road's TriggerRoad controller is captured here; its canDemolish, buildingState and
        // endpoints drive the rest of OnEnter, and the confirm callback also uses it.
        var trig = editingRoad.TriggerController as TriggerRoad;

        var triggerType = editingRoad.TriggerController.GetType();

        mapUI._mapPanel.UpdateView();
        if (editingRoad != null)
        {
            // 涂色
            var _transform = (editingRoad.TriggerController as TriggerRoad).triggerView.transform;
            // The line renderer is looked up including inactive children and hidden, so only the
            // mesh shows the tint.
            _transform.GetComponentInChildren<LineRenderer>(true).gameObject.SetActive(false);
            var meshRenderer = _transform.GetComponentInChildren<MeshRenderer>();
            // Renderer.materials hands back an array of material instances, so the recoloured
            // array is assigned back to the renderer afterwards.
            var materials = meshRenderer.materials;
            foreach (var mat in materials)
            {
                mat.color = Color.green;
            }
            meshRenderer.materials = materials;
        }
        // Whether the road can be demolished decides both whether the button can be clicked and
        // which label it shows.
        if (trig.canDemolish)//条件满足可以删除
        {
            mapUI.Get<Button>("LeftButton").interactable = true;
            mapUI.Get<Transform>("LeftButton").Find("Text").GetComponent<Text>().text = Localization.Instance.GetText("RoadBuildUI_DeleteRed");
        }
        else
        {
            mapUI.Get<Button>("LeftButton").interactable = false;
            mapUI.Get<Transform>("LeftButton").Find("Text").GetComponent<Text>().text = Localization.Instance.GetText("RoadBuildUI_CantDelete");
        }

        // Picks the currency: underground maps spend message points, labelled Key_ExploreData,
        // while other maps spend politic points, labelled Key_PoliPoint.
        bool isUnderground = GameMgr.Get<IMapSystem>().GetCurrentMap().mapType == MapTypeEnum.Underground;

        Utils.SetListener(mapUI.Get<Button>("LeftButton").onClick, () =>
        {
            //检查是否存在依附道路
            var allRoad = GameMgr.Get<IMapSystem>().GetAllRoads(Data.Instance.CurrentMap);
            // Stays true only while no other road has this road as its start or end point. It is
            // also true for an empty road list. The loop skips this road and any road whose
            // controller is not a TriggerRoad, and stops at the first match.
            var anyTriggerRoadLinkWithThisRoad = true;
            foreach (var road in allRoad)
            {
                if (road.Id != editingRoad.Id)
                {
                    if (road.TriggerController is TriggerRoad triggerRoad)
                    {
                        if (triggerRoad.startRoadPoint.roadType == RoadPoint.RoadPointType.Road && triggerRoad.startRoadPoint.roadId == editingRoad.Id)
                        {
                            anyTriggerRoadLinkWithThisRoad = false;
                            break;
                        }
                        if (triggerRoad.endRoadPoint.roadType == RoadPoint.RoadPointType.Road && triggerRoad.endRoadPoint.roadId == editingRoad.Id)
                        {
                            anyTriggerRoadLinkWithThisRoad = false;
                            break;
                        }
                    }
                }
            }
            // The cost confirmation opens only for a road that nothing is attached to; otherwise
            // the refusal message below is shown.
            if (anyTriggerRoadLinkWithThisRoad)//没有依附道路
            {
                // The cost is worked out when the button is clicked and captured by the confirm
                // callback, which checks it against the balance only when the player confirms.
                var politicCost = GameMgr.Get<IMapSystem>().CalRoadPoliticsCost(Data.Instance.CurrentMap, editingRoad.Id);//消耗的政治点
                UIManager.Instance.Open("DialogWindowUI", 2, "", new DialogWindowUI.DialogWindowUIArg("Common_Inform", string.Format(Localization.Instance.GetText("RoadBuildUI_DeleteEffect"), politicCost, (isUnderground ? Localization.Instance.GetText("Key_ExploreData") : Localization.Instance.GetText("Key_PoliPoint"))), null, "Common_Confirm", "Deny_SuanLe",
                    () =>//是
                    {
                        //判断政治点是否满足
                        if ((isUnderground?GameMgr.Get<ITeamManager>().GetMessagePoint().CurrentMessagePoint:GameMgr.Get<ITeamManager>().GetPoliticPoint().CurrentPoliticPoint) >= politicCost)
                        {
                            // Points are taken before the road is removed. For example, a balance
                            // of 10 and a cost of 4 leaves 6, while a balance of 3 shows the
                            // not-enough-resources dialog and removes nothing.
                            if (isUnderground)
                            {
                                GameMgr.Get<ITeamManager>().GetMessagePoint().CurrentMessagePoint -= politicCost;
                            }
                            else
                            {
                                GameMgr.Get<ITeamManager>().GetPoliticPoint().CurrentPoliticPoint -= politicCost;
                            }

                            if (editingRoad != null)
                            {
                                //删除道路
                                if (trig.buildingState == TriggerRoad.BuildingState.Built) //拆除已建成道路，扣声誉
                                {
                                    // Only a built road with a link scale above zero costs
                                    // friendliness. Each pair of cities in linkedCities applies
                                    // the penalty once to the controller of each of its two
                                    // cities.
                                    if (GameMgr.Get<IMapSystem>().CalLinkScale(Data.Instance.CurrentMap, editingRoad.Id, out var linkedCities) > 0)
                                    {
                                        // Adds up the changes per faction for the summary dialog.
                                        // For example, with a penalty of -5 and two linked pairs
                                        // that both involve faction A, the total for A is -10.
                                        // Controller "-1" is still passed to
                                        // ChangeFractionFriendly but never gets its own entry.
                                        Dictionary<string, int> changedCount = new();
                                        foreach (var linkedCity in linkedCities)
                                        {
                                            var f1 = GameMgr.Get<IFractionManager>().GetCurrentCityController(linkedCity.city1);
                                            // The penalty is read from the Base table on each
                                            // pass, and its sign is applied as it stands.
                                            int fricngChangeVal = Data.Instance.TableAgent.GetInt("Base", "BuildRoadFractionPunish", "Value");
                                            GameMgr.Get<IFractionManager>().ChangeFractionFriendly(f1, fricngChangeVal);
                                            if (changedCount.ContainsKey(f1))
                                            {
                                                changedCount[f1] += fricngChangeVal;
                                            }
                                            else if (f1 != "-1")
                                            {
                                                changedCount[f1] = fricngChangeVal;
                                            }
                                            var f2 = GameMgr.Get<IFractionManager>().GetCurrentCityController(linkedCity.city2);
                                            GameMgr.Get<IFractionManager>().ChangeFractionFriendly(f2, fricngChangeVal);
                                            if (changedCount.ContainsKey(f2))
                                            {
                                                changedCount[f2] += fricngChangeVal;
                                            }
                                            else if (f2 != "-1")
                                            {
                                                changedCount[f2] = fricngChangeVal;
                                            }
                                        }

                                        var sb = new StringBuilder(Localization.Instance.GetText("RoadBuildUI_AfterDeleteEffect"));
                                        foreach (var cc in changedCount)
                                        {
                                            // Writes one line per faction as name:value, and puts
                                            // "+" only in front of positive values.
                                            sb.Append($"{GameMgr.Get<IFractionManager>().GetFractionName(cc.Key)}:{(cc.Value > 0 ? "+" : "")}{cc.Value}\n");
                                        }
                                        UIManager.Instance.Open("DialogWindowUI", 2, "", new DialogWindowUI.DialogWindowUIArg("Common_Inform", sb.ToString(), null, -1));
                                    }
                                }
                                // Removal happens whether or not the road was built; only built
                                // roads go through the friendliness step above.
                                GameMgr.Get<IMapSystem>().RemoveRoad(Data.Instance.CurrentMap, editingRoad.Id);
                            }

                            // After a paid demolition, control goes back to road selection.
                            mapUI.ChangeTo<SelectRoadState>();
                        }
                        else
                        {
                            UIManager.Instance.Open("DialogWindowUI", 2, "", new DialogWindowUI.DialogWindowUIArg("Common_Inform", string.Format(Localization.Instance.GetText("RoadBuildUI_NoResourceToDelete"), (isUnderground ? Localization.Instance.GetText("Key_ExploreData") : Localization.Instance.GetText("Key_PoliPoint"))), null, -1));
                        }
                    },
                null, -1));
            }
            else
            {
                UIManager.Instance.Open("DialogWindowUI", 2, "", new DialogWindowUI.DialogWindowUIArg("Common_Inform", Localization.Instance.GetText("RoadBuildUI_CantDeleteByOthrtRoad"), null, -1));
            }
        });

        // The right button goes back to road selection without changing anything.
        mapUI.Get<Transform>("RightButton").Find("Text").GetComponent<Text>().text = Localization.Instance.GetText("Key_Return");
        Utils.SetListener(mapUI.Get<Button>("RightButton").onClick, () =>
        {
            mapUI.ChangeTo<SelectRoadState>();
        });

        // Shows the info and delete panels and hides the budget and new-road panels.
        mapUI.Get<Transform>("InfoPanel").gameObject.SetActive(true);
        mapUI.Get<RectTransform>("BudgetPanel").gameObject.SetActive(false);
        mapUI.Get<RectTransform>("NewRoadPanel").gameObject.SetActive(false);
        mapUI.Get<RectTransform>("DeletePanel").gameObject.SetActive(true);

        //刷新信息
        var sb2 = new StringBuilder();
        // A City endpoint shows the city name and its controlling faction. A Road endpoint with a
        // positive id shows that road's name. Anything else, including a city that FindCity cannot
        // find, shows the no-start text.
        if (trig.startRoadPoint.roadType == RoadPoint.RoadPointType.City && GameMgr.Get<ICityManager>().FindCity(trig.startRoadPoint.cityID, out var startCity))
        {
            sb2.Append(Localization.Instance.GetText("RoadBuildUI_StartCity"));
            sb2.Append(startCity.CityName + "(" + GameMgr.Get<IFractionManager>().GetFractionName(GameMgr.Get<IFractionManager>().GetCurrentCityController(startCity)) + ")");
        }
        else if (trig.startRoadPoint.roadType == RoadPoint.RoadPointType.Road && trig.startRoadPoint.roadId > 0)
        {
            sb2.Append(Localization.Instance.GetText("RoadBuildUI_Start"));
            var _t = GameMgr.Get<IMapSystem>().GetTrigger(trig.startRoadPoint.roadId);
            sb2.Append(_t.TriggerController.GetName(_t.Name));
        }
        else
        {
            sb2.Append(Localization.Instance.GetText("RoadBuildUI_NoStart"));
        }
        sb2.Append("\n");
        if (trig.endRoadPoint.roadType == RoadPoint.RoadPointType.City && GameMgr.Get<ICityManager>().FindCity(trig.endRoadPoint.cityID, out var endCity))
        {
            sb2.Append(Localization.Instance.GetText("RoadBuildUI_EndCity"));
            sb2.Append(endCity.CityName + "(" + GameMgr.Get<IFractionManager>().GetFractionName(GameMgr.Get<IFractionManager>().GetCurrentCityController(endCity)) + ")");
        }
        else if (trig.endRoadPoint.roadType == RoadPoint.RoadPointType.Road && trig.endRoadPoint.roadId > 0)
        {
            sb2.Append(Localization.Instance.GetText("RoadBuildUI_End"));
            var _t = GameMgr.Get<IMapSystem>().GetTrigger(trig.endRoadPoint.roadId);
            sb2.Append(_t.TriggerController.GetName(_t.Name));
        }
        else
        {
            sb2.Append(Localization.Instance.GetText("RoadBuildUI_NoEnd"));
        }

        // 可否删除

        if (trig.canDemolish)
        {
            //可拆除
            sb2.Append("\n\n");
            // The cost warning appears only when demolition is allowed, and it uses the same cost
            // calculation as the click handler.
            sb2.Append(string.Format(Localization.Instance.GetText("RoadBuildUI_DeleteRoadWarning"), GameMgr.Get<IMapSystem>().CalRoadPoliticsCost(Data.Instance.CurrentMap, editingRoad.Id), (isUnderground ? Localization.Instance.GetText("Key_ExploreData") : Localization.Instance.GetText("Key_PoliPoint"))));
        }
        mapUI.Get<Text>("DeleteBudget").text = sb2.ToString();

        mapUI.Get<Text>("HintMessage").gameObject.SetActive(true);
        // The hint tells whether the road is still under construction or already finished.
        mapUI.Get<Text>("HintMessage").text = trig.buildingState == TriggerRoad.BuildingState.UnderBuilding ? Localization.Instance.GetText("RoadBuildUI_RoadIsBuilding") : Localization.Instance.GetText("RoadBuildUI_RoadBuildComplete");
    }

    public override void OnUpdate(NewMapUIBase mapUI)
    {
        base.OnUpdate(mapUI);

        var trigger = editingRoad.TriggerController as TriggerRoad;

        mapUI.Get<RectTransform>("StartPos").gameObject.SetActive(true);
        // Each frame, the endpoint's world position is turned into a screen point and then into a
        // UI anchored position, so the markers follow the camera as it pans and zooms.
        mapUI.Get<RectTransform>("StartPos").anchoredPosition = mapUI.CalRealScreenPos(mapUI.MapCameraController.ToScreenPoint(trigger.startRoadPoint.pos));

        mapUI.Get<RectTransform>("EndPos").gameObject.SetActive(true);
        mapUI.Get<RectTransform>("EndPos").anchoredPosition = mapUI.CalRealScreenPos(mapUI.MapCameraController.ToScreenPoint(trigger.endRoadPoint.pos));
        var temp = (Vector2)Input.mousePosition;
        var worldPos = mapUI.MapCameraController.ToWorldPoint(temp);

        // Acts only in the frame the left mouse button goes down while the selected UI object is
        // named DragMap.
        if (Input.GetMouseButtonDown(0) && EventSystem.current.currentSelectedGameObject != null && EventSystem.current.currentSelectedGameObject.name == "DragMap")
        {
            foreach (var road in GameMgr.Get<IMapSystem>().GetAllRoads(Data.Instance.CurrentMap))
            {
                var collide = road.Collide as PathCollide;
                PathCollide pathCollide = collide;
                // The first road whose path contains the clicked point wins. This can be the
                // current road, which then re-enters this state.
                if (collide != null && pathCollide.CheckIncludeNoEnable(worldPos))
                {
                    //已建好，其他移动方式
                    if ((road.TriggerController as TriggerRoad).buildingState == TriggerRoad.BuildingState.Built)
                    {
                        // A built road opens again in this delete state, and an unfinished road
                        // opens in EditRoadState. The callback passed to ChangeTo sets which road
                        // becomes the editing road.
                        mapUI.ChangeTo<DeleteRoadState>(() => { roadBuildUI.editingRoad = road; });
                    }
                    else
                    {
                        mapUI.ChangeTo<EditRoadState>(() => { roadBuildUI.editingRoad = road; });
                    }
                    break;
                }
            }
        }
    }

    public override void OnExit(NewMapUIBase mapUI)
    {
        // OnEnter may have disabled the left button, so it is turned back on for the next state.
        mapUI.Get<Button>("LeftButton").interactable = true;
        mapUI.Get<RectTransform>("StartPos").gameObject.SetActive(false);
        mapUI.Get<RectTransform>("EndPos").gameObject.SetActive(false);
        mapUI._mapPanel.UpdateView();
        if (editingRoad != null)
        {
            // 涂色
            var _transform = (editingRoad.TriggerController as TriggerRoad).triggerView.transform;
            _transform.GetComponentInChildren<LineRenderer>(true).gameObject.SetActive(false);
            var meshRenderer = _transform.GetComponentInChildren<MeshRenderer>();
            var materials = meshRenderer.materials;
            foreach (var mat in materials)
            {
                // Goes back to white, undoing the green tint applied in OnEnter.
                mat.color = Color.white;
            }
            meshRenderer.materials = materials;
        }
        base.OnExit(mapUI);
    }
}
