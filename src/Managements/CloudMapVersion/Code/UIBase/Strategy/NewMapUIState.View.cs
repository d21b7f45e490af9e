/*
 * Drives a road-building map screen through two states. SelectRoadState gathers the planned roads,
 * lets the player confirm or cancel them as one batch, and sends a click on a road to editing or
 * deleting it. NewRoadState lets the player pick a start and an end point, name the new road and
 * add it. Each point snaps to an eligible city or to a sampled spot on a road that is not in
 * planning. Both states rebind the shared LeftButton and RightButton listeners on entry, so the
 * buttons follow the state entered last. ChangeTo's optional callback sets editingRoad for the
 * next state.
 */
using App.Common;
using IxraTor.Core;
using IxraTor.Utilities;
using System.Collections.Generic;
using System.Text;
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.UI;

/// <summary>
/// Entry state of the road screen: shows the pending plan and turns map clicks on a road into an
/// edit or delete state.
/// </summary>
public class SelectRoadState : NewMapUIState
{
    /// <summary>
    /// Gathers all roads still in planning once, at entry, and builds the RightButton behaviour
    /// from that snapshot.
    /// </summary>
    public override void OnEnter(NewMapUIBase mapUI)
    {
        base.OnEnter(mapUI);
        RoadBuildUI roadBuildUI = mapUI as RoadBuildUI;

        mapUI.Get<Transform>("LeftButton").Find("Text").GetComponent<Text>().text = Singleton<Localization>.Instance.GetText("RoadBuildUI_PlanNewRoad");
        // Rebinds LeftButton so any listener set by another state is replaced and starting a new
        // plan moves to NewRoadState.
        Utils.SetListener(mapUI.Get<Button>("LeftButton").onClick, delegate ()
        {
            mapUI.ChangeTo<NewRoadState>();
        });

        // The id list and the summed cost are captured by the RightButton closure, so a click uses
        // the values from entry, not a fresh count.
        List<int> triggers = new List<int>();
        int politicCost = 0;
        foreach (var item in GameMgr.Get<IMapSystem>().GetAllRoads(MonoSingleton<Data>.Instance.CurrentMap)) // currentmap为当前lod的地图
        {
            if (item.TriggerController is TriggerRoad triggerRoad && triggerRoad.buildingState == TriggerRoad.BuildingState.Planning)
            {
                triggers.Add(item.Id);

                // The cost is the sum over every planning road, e.g. two roads costing 3 and 5
                // give politicCost 8.
                politicCost += GameMgr.Get<IMapSystem>().CalRoadPoliticsCost(MonoSingleton<Data>.Instance.CurrentMap, item.Id);
            }
        }
        // With nothing planned, RightButton becomes a plain return that only closes the UI.
        if(triggers.Count > 0)
        {
            mapUI.Get<Transform>("RightButton").Find("Text").GetComponent<Text>().text = Singleton<Localization>.Instance.GetText("RoadBuildUI_ConfirmPlan");
        }
        else
        {
            mapUI.Get<Transform>("RightButton").Find("Text").GetComponent<Text>().text = Singleton<Localization>.Instance.GetText("Key_Return");
        }
        Utils.SetListener(mapUI.Get<Button>("RightButton").onClick, delegate ()
        {
            if(triggers.Count > 0)
            {
                // Underground maps pay in message points, other maps pay in politic points; the
                // same choice drives the labels shown in both dialogs.
                bool isUnderground = GameMgr.Get<IMapSystem>().GetCurrentMap().mapType == MapTypeEnum.Underground;
                // Paying is allowed when the balance equals the cost, e.g. 8 points against a cost
                // of 8 passes.
                if ((isUnderground ? GameMgr.Get<ITeamManager>().GetMessagePoint().CurrentMessagePoint : GameMgr.Get<ITeamManager>().GetPoliticPoint().CurrentPoliticPoint) >= politicCost)
                {
                    // On confirm, the points are deducted first, then every captured planning road
                    // is confirmed for the screen's cityId, then the UI closes.
                    MonoSingleton<UIManager>.Instance.Open("DialogWindowUI", 2, "", new DialogWindowUI.DialogWindowUIArg("Common_Inform", string.Format(Singleton<Localization>.Instance.GetText("RoadBuildUI_PlanConfirm"), politicCost, isUnderground ? Singleton<Localization>.Instance.GetText("Key_ExploreData") : Singleton<Localization>.Instance.GetText("Key_PoliPoint"),
                        isUnderground ? Singleton<Localization>.Instance.GetText("Key_ExploreData") : Singleton<Localization>.Instance.GetText("Key_PoliPoint")), null, "Common_Confirm", "Common_Cancel", delegate ()
                        {
                            if (isUnderground)
                            {
                                GameMgr.Get<ITeamManager>().GetMessagePoint().CurrentMessagePoint -= politicCost;
                            }
                            else
                            {
                                GameMgr.Get<ITeamManager>().GetPoliticPoint().CurrentPoliticPoint -= politicCost;
                            }
                            foreach (var item in triggers)
                            {
                                GameMgr.Get<IMapSystem>().ConfirmRoadBuild(MonoSingleton<Data>.Instance.CurrentMap, roadBuildUI.cityId, item); // currentmap为当前lod的地图
                            }
                            MonoSingleton<UIManager>.Instance.Close(mapUI);
                        }));
                }
                else
                {
                    // When points fall short, the dialog's first button offers to drop the whole
                    // plan, and a second confirmation is required before anything is removed.
                    MonoSingleton<UIManager>.Instance.Open("DialogWindowUI", 2, "", new DialogWindowUI.DialogWindowUIArg("Common_Inform", string.Format(Singleton<Localization>.Instance.GetText("RoadBuildUI_NoResourceToPlan"), politicCost, isUnderground ? Singleton<Localization>.Instance.GetText("Key_ExploreData") : Singleton<Localization>.Instance.GetText("Key_PoliPoint"), isUnderground ? Singleton<Localization>.Instance.GetText("Key_ExploreData") : Singleton<Localization>.Instance.GetText("Key_PoliPoint"),
                        isUnderground ? Singleton<Localization>.Instance.GetText("Key_ExploreData") : Singleton<Localization>.Instance.GetText("Key_PoliPoint"), isUnderground ? GameMgr.Get<ITeamManager>().GetMessagePoint().CurrentMessagePoint : GameMgr.Get<ITeamManager>().GetPoliticPoint().CurrentPoliticPoint), null, Singleton<Localization>.Instance.GetText("RoadBuildUI_CancelAllRoad"), "Key_Return", delegate ()
                        {
                            MonoSingleton<UIManager>.Instance.Open("DialogWindowUI", 2, "", new DialogWindowUI.DialogWindowUIArg("Common_Inform", Singleton<Localization>.Instance.GetText("RoadBuildUI_CancelAllConfirm"), null, "Common_Confirm", "Key_Return", delegate ()
                            {
                                // Removes every captured planning road from the current map; no
                                // points are spent on this path.
                                foreach (var item in triggers)
                                {
                                    GameMgr.Get<IMapSystem>().RemoveRoad(MonoSingleton<Data>.Instance.CurrentMap, item); // currentmap为当前lod的地图
                                }
                                MonoSingleton<UIManager>.Instance.Close(mapUI);
                            }));
                        }));
                }
            }
            else
            {
                MonoSingleton<UIManager>.Instance.Close(mapUI);
            }
            
        });

        // Selection mode hides the info panel and new-point marker and shows the choose-start
        // hint.
        mapUI.Get<Transform>("InfoPanel").gameObject.SetActive(false);
        mapUI.Get<Text>("HintMessage").gameObject.SetActive(true);
        mapUI.Get<Text>("HintMessage").text = Singleton<Localization>.Instance.GetText("RoadBuildUI_HintChooseStart");
        mapUI.Get<RectTransform>("NewPoint").gameObject.SetActive(false);
    }

    /// <summary>
    /// Each frame, a left click that lands on the DragMap object is hit-tested against every road's
    /// path in world space.
    /// </summary>
    public override void OnUpdate(NewMapUIBase mapUI)
    {
        base.OnUpdate(mapUI);
        RoadBuildUI roadBuildUI = mapUI as RoadBuildUI;
        Vector2 mousePos = Input.mousePosition;
        Vector2 mouseWorldPos = mapUI.MapCameraController.ToWorldPoint(mousePos);
        if (Input.GetMouseButtonDown(0) && EventSystem.current.currentSelectedGameObject != null && EventSystem.current.currentSelectedGameObject.name == "DragMap")
        {
            foreach (var item in GameMgr.Get<IMapSystem>().GetAllRoads(MonoSingleton<Data>.Instance.CurrentMap))  // currentmap为当前lod的地图
            {
                // Only the first road whose path contains the click point is used, because the
                // method returns right after switching state.
                if (item.Collide is PathCollide pathCollide && pathCollide.CheckIncludeNoEnable(mouseWorldPos))
                {
                    // Roads still in planning open the editor; any other building state opens the
                    // delete state. Either way the callback stores the clicked road in
                    // editingRoad.
                    if ((item.TriggerController as TriggerRoad).buildingState == TriggerRoad.BuildingState.Planning)
                    {
                        mapUI.ChangeTo<EditRoadState>(delegate ()
                        {
                            roadBuildUI.editingRoad = item;
                        });
                    }
                    else
                    {
                        mapUI.ChangeTo<DeleteRoadState>(delegate ()
                        {
                            roadBuildUI.editingRoad = item;
                        });
                    }
                    return;
                }
            }
        }
    }
}

/// <summary>
/// Lets the player pick two endpoints on the map, name the road, and add it as a new planned road.
/// </summary>
public class NewRoadState : NewMapUIState
{
    /// <summary>
    /// Endpoints chosen so far; a default value means not yet picked, which IsValid is used to
    /// test.
    /// </summary>
    RoadPoint startRoadPoint = default;
    RoadPoint endRoadPoint = default;

    /// <summary>
    /// Binds LeftButton to the add flow and RightButton to cancel, and clears any earlier endpoints
    /// and name.
    /// </summary>
    public override void OnEnter(NewMapUIBase mapUI)
    {
        base.OnEnter(mapUI);
        RoadBuildUI roadBuildUI = mapUI as RoadBuildUI;

        mapUI.Get<Text>("HintMessage").gameObject.SetActive(true);

        mapUI.Get<Transform>("LeftButton").Find("Text").GetComponent<Text>().text = Singleton<Localization>.Instance.GetText("RoadBuildUI_ConfirmPlan");
        Utils.SetListener(mapUI.Get<Button>("LeftButton").onClick, delegate ()
        {
            string text = mapUI.Get<InputField>("NewRoadName").text;
            // An empty name stops the flow with a prompt before endpoints are checked.
            if (string.IsNullOrEmpty(text))
            {
                MonoSingleton<UIManager>.Instance.Open("DialogWindowUI", 2, "", new DialogWindowUI.DialogWindowUIArg("Common_Inform", Singleton<Localization>.Instance.GetText("RoadBuildUI_InputRoadName")));
            }
            else
            {
                // Both endpoints must be valid before the name-confirm dialog is shown.
                if (startRoadPoint.IsValid() && endRoadPoint.IsValid())
                {
                    MonoSingleton<UIManager>.Instance.Open("DialogWindowUI", 2, "", new DialogWindowUI.DialogWindowUIArg("Common_Inform", string.Format(Singleton<Localization>.Instance.GetText("RoadBuildUI_RoadNameConfirm"), text), null, "Key_Confirm", "Common_Cancel", delegate ()
                    {
                        bool a = true;
                        foreach (var item in GameMgr.Get<IMapSystem>().GetAllRoads(MonoSingleton<Data>.Instance.CurrentMap))  // currentmap为当前lod的地图
                        {
                            var tr = item.TriggerController as TriggerRoad;
                            // A road counts as a duplicate when it joins the same two points in
                            // either direction, so A to B also blocks B to A.
                            if ((tr.startRoadPoint == startRoadPoint && tr.endRoadPoint == endRoadPoint) || (tr.startRoadPoint == endRoadPoint && tr.endRoadPoint == startRoadPoint))
                            {
                                a = false;
                                break;
                            }
                        }
                        if (a)
                        {
                            MapTrigger newTrigger;
                            // AddRoad adds the road with the literal 1 as its third argument. A
                            // false result is shown to the player as the same-name message.
                            if (GameMgr.Get<IMapSystem>().AddRoad(MonoSingleton<Data>.Instance.CurrentMap, roadBuildUI.cityId, 1, text, startRoadPoint, endRoadPoint, out newTrigger)) // currentmap为当前lod的地图
                            {
                                // The panel view is updated and the new road refreshed before the
                                // state moves to EditRoadState with the new trigger as
                                // editingRoad.
                                mapUI._mapPanel.UpdateView();
                                GameMgr.Get<IMapSystem>().RefreshRoad(MonoSingleton<Data>.Instance.CurrentMap, newTrigger.Id);    // currentmap为当前lod的地图
                                mapUI.ChangeTo<EditRoadState>(delegate ()
                                {
                                    roadBuildUI.editingRoad = newTrigger;
                                });
                            }
                            else
                            {
                                MonoSingleton<UIManager>.Instance.Open("DialogWindowUI", 2, "", new DialogWindowUI.DialogWindowUIArg("Common_Inform", Singleton<Localization>.Instance.GetText("RoadBuildUI_NameSame")));
                            }
                        }
                        else
                        {
                            // The duplicate-endpoint check runs before AddRoad, so a duplicate
                            // road is never added.
                            MonoSingleton<UIManager>.Instance.Open("DialogWindowUI", 2, "", new DialogWindowUI.DialogWindowUIArg("Common_Inform", Singleton<Localization>.Instance.GetText("RoadBuildUI_SamePlaceRoad")));
                        }
                    }));
                }
                else
                {
                    MonoSingleton<UIManager>.Instance.Open("DialogWindowUI", 2, "", new DialogWindowUI.DialogWindowUIArg("Common_Inform", Singleton<Localization>.Instance.GetText("RoadBuildUI_HintChooseStartNEnd")));
                }
            }
        });


        mapUI.Get<Transform>("RightButton").Find("Text").GetComponent<Text>().text = Singleton<Localization>.Instance.GetText("RoadBuildUI_CancelPlan");
        // Cancelling asks for confirmation and then returns to SelectRoadState without touching
        // any roads.
        Utils.SetListener(mapUI.Get<Button>("RightButton").onClick, delegate ()
        {
            MonoSingleton<UIManager>.Instance.Open("DialogWindowUI", 2, "", new DialogWindowUI.DialogWindowUIArg("Common_Inform", Singleton<Localization>.Instance.GetText("RoadBuildUI_CancelPlanConfirm"), null, "Common_Confirm", "Deny_SuanLe", delegate ()
            {
                mapUI.ChangeTo<SelectRoadState>();
            }));
        });

        mapUI.Get<RectTransform>("InfoPanel").gameObject.SetActive(true);
        // ReselectNewRoad clears both endpoints and the typed name, so the next two valid clicks
        // pick start and end again.
        Utils.SetListener(mapUI.Get<Button>("ReselectNewRoad").onClick, delegate ()
        {
            startRoadPoint = endRoadPoint = default;
            mapUI.Get<InputField>("NewRoadName").text = "";
        });
        // Entry clears any points left in the fields, so a new plan always starts with no
        // endpoints.
        endRoadPoint = startRoadPoint = default;
        mapUI.Get<InputField>("NewRoadName").text = "";
    }

    /// <summary>
    /// Each frame, finds a candidate point under the cursor, places the start and end markers,
    /// rebuilds the info text, and commits the candidate on a click.
    /// </summary>
    public override void OnUpdate(NewMapUIBase mapUI)
    {
        base.OnUpdate(mapUI);
        RoadBuildUI roadBuildUI = mapUI as RoadBuildUI;
        // Panel visibility is forced every frame, so only NewRoadPanel stays shown while this
        // state is active.
        mapUI.Get<RectTransform>("BudgetPanel").gameObject.SetActive(false);
        mapUI.Get<RectTransform>("NewRoadPanel").gameObject.SetActive(true);
        mapUI.Get<RectTransform>("DeletePanel").gameObject.SetActive(false);
        RoadPoint newRoadPoint = default;
        {
            //接下来需要检测是否碰触到城市事件
            Vector2 mousePos = Input.mousePosition;
            Vector3 pos = mapUI.MapCameraController.ToWorldPoint(mousePos);
            // Triggers come from the cursor's world position; only city triggers are considered as
            // city endpoints.
            List<MapTrigger> tCol = GameMgr.Get<IMapSystem>().GetTriggersFromPoint(pos);
            List<MapTrigger> canPickCities = new List<MapTrigger>();
            foreach (var item in tCol)
            {
                if (item.TriggerController is TriggerCity triggerCity)
                {
                    // A city qualifies when its region has an entry named CityIV with a negative
                    // value, or its appearance name contains SafeCity.
                    if (triggerCity.City.CityRegion != null && triggerCity.City.CityRegion.Contains((item) => { return item.Name == "CityIV" && item.Value < 0; })
                        || triggerCity.City.AppearanceName.Contains("SafeCity"))
                    {
                        // When the start is a city, that city is skipped; otherwise an end city
                        // already chosen is skipped.
                        if (startRoadPoint.roadType == RoadPoint.RoadPointType.City ? triggerCity.CityId == startRoadPoint.cityID
                            : endRoadPoint.roadType == RoadPoint.RoadPointType.City && triggerCity.CityId == endRoadPoint.cityID)
                        {
                            //排除已经存在的起点或终点城市
                        }
                        else
                        {
                            canPickCities.Add(item);
                        }
                    }
                }
            }
            // Sorts the candidates by distance to the cursor, so index 0 is the nearest city.
            canPickCities.Sort(delegate (MapTrigger a, MapTrigger b)
            {
                return Vector2.Distance(a.Collide.Position, pos).CompareTo(Vector2.Distance(b.Collide.Position, pos));
            });
            // A city under the cursor always wins. The road snapping below runs only when no city
            // qualifies.
            if (canPickCities.Count > 0)
            {
                newRoadPoint.roadType = RoadPoint.RoadPointType.City;
                newRoadPoint.cityID = (canPickCities[0].TriggerController as TriggerCity).CityId;
                newRoadPoint.pos = canPickCities[0].Collide.Position;
            }
            else
            {
                // 上面的都没选中，检测是否滑动到线上
                newRoadPoint.roadType = RoadPoint.RoadPointType.RoadPoint;
            }
            // Road snapping measures screen-space distance in pixels, because mousePos is a screen
            // position and the samples are projected with ToScreenPoint.
            if (newRoadPoint.roadType == RoadPoint.RoadPointType.RoadPoint)
            {
                // minDis starts at the largest float so the first sample within range always
                // becomes the best.
                float minDis = float.MaxValue;
                int targetRoadTriggerId = -1;
                Vector2 pointPos = default;
                foreach (var item in GameMgr.Get<IMapSystem>().GetAllRoads(MonoSingleton<Data>.Instance.CurrentMap))  // currentmap为当前lod的地图
                {
                    PathCollide pathCollide = item.Collide as PathCollide;
                    // Roads still in planning are skipped, so a new road can attach only to roads
                    // in another building state.
                    if ((item.TriggerController as TriggerRoad).buildingState != TriggerRoad.BuildingState.Planning)
                    {
                        float tatolLen = pathCollide.GetTotalLength();
                        List<Vector2> testPoses = new List<Vector2>();
                        float step = 100;
                        // Samples the path every 100 length units, leaving out both ends. A path
                        // 350 long gives samples at 100, 200 and 300, which are fractions 0.286,
                        // 0.571 and 0.857. A path of length 100 or less gives no samples and
                        // cannot be snapped to.
                        for (float i = step; i < tatolLen; i += step)
                        {
                            testPoses.Add(mapUI.MapCameraController.ToScreenPoint(pathCollide.GetPosition(i / tatolLen)));
                        }
                        for (int i = 0; i < testPoses.Count; i++)
                        {
                            float curDis = Vector2.Distance(mousePos, testPoses[i]);
                            // A sample counts only within lineAbsorbDis of the cursor. Across all
                            // roads the closest such sample wins.
                            if (curDis < roadBuildUI.lineAbsorbDis && curDis < minDis)
                            {
                                minDis = curDis;
                                targetRoadTriggerId = item.Id;
                                pointPos = mapUI.MapCameraController.ToWorldPoint(testPoses[i]);
                            }
                        }
                    }
                }
                // If no sample is in range, roadId stays -1 and pos stays default.
                newRoadPoint.roadId = targetRoadTriggerId;
                newRoadPoint.pos = pointPos;
            }

        }
        {
            //设置起点终点的UI
            if (startRoadPoint.IsValid())
            {
                mapUI.Get<RectTransform>("StartPos").gameObject.SetActive(true);
                // World positions go through screen space and then CalRealScreenPos to get the
                // marker's anchored position.
                mapUI.Get<RectTransform>("StartPos").anchoredPosition = mapUI.CalRealScreenPos(mapUI.MapCameraController.ToScreenPoint(startRoadPoint.pos));
                if (endRoadPoint.IsValid())
                {
                    mapUI.Get<RectTransform>("EndPos").gameObject.SetActive(true);
                    mapUI.Get<RectTransform>("EndPos").anchoredPosition = mapUI.CalRealScreenPos(mapUI.MapCameraController.ToScreenPoint(endRoadPoint.pos));
                }
                else if (newRoadPoint.IsValid())
                {
                    mapUI.Get<RectTransform>("EndPos").gameObject.SetActive(true);
                    mapUI.Get<RectTransform>("EndPos").anchoredPosition = mapUI.CalRealScreenPos(mapUI.MapCameraController.ToScreenPoint(newRoadPoint.pos));
                }
                else
                {
                    mapUI.Get<RectTransform>("EndPos").gameObject.SetActive(false);
                }
            }
            else if (newRoadPoint.IsValid())
            {
                mapUI.Get<RectTransform>("StartPos").gameObject.SetActive(true);
                mapUI.Get<RectTransform>("EndPos").gameObject.SetActive(false);
                mapUI.Get<RectTransform>("StartPos").anchoredPosition = mapUI.CalRealScreenPos(mapUI.MapCameraController.ToScreenPoint(newRoadPoint.pos));
            }
            else
            {
                mapUI.Get<RectTransform>("StartPos").gameObject.SetActive(false);
                mapUI.Get<RectTransform>("EndPos").gameObject.SetActive(false);
            }
        }
        // The info text holds one line per endpoint. Cities show their name and the name of their
        // current controller. Road points show the road's name, and unset points show a
        // placeholder.
        StringBuilder stringBuilder = new StringBuilder();
        if (startRoadPoint.roadType == RoadPoint.RoadPointType.City && GameMgr.Get<ICityManager>().FindCity(startRoadPoint.cityID, out CityData startCityData))
        {
            stringBuilder.Append(Singleton<Localization>.Instance.GetText("RoadBuildUI_StartCity"));
            stringBuilder.Append(startCityData.CityName + "(" + GameMgr.Get<IFractionManager>().GetFractionName(GameMgr.Get<IFractionManager>().GetCurrentCityController(startCityData)) + ")");
            stringBuilder.Append("\n");
        }
        else if (startRoadPoint.roadType == RoadPoint.RoadPointType.RoadPoint && startRoadPoint.roadId > 0)
        {
            stringBuilder.Append(Singleton<Localization>.Instance.GetText("RoadBuildUI_Start"));
            MapTrigger mapTrigger = GameMgr.Get<IMapSystem>().GetTrigger(startRoadPoint.roadId);
            stringBuilder.Append(mapTrigger.TriggerController.GetName(mapTrigger.Name));
            stringBuilder.Append("\n");
        }
        else
        {
            stringBuilder.Append(Singleton<Localization>.Instance.GetText("RoadBuildUI_NoStart"));
            stringBuilder.Append("\n");
        }
        if (endRoadPoint.roadType == RoadPoint.RoadPointType.City && GameMgr.Get<ICityManager>().FindCity(endRoadPoint.cityID, out CityData endCityData))
        {
            stringBuilder.Append(Singleton<Localization>.Instance.GetText("RoadBuildUI_EndCity"));
            stringBuilder.Append(endCityData.CityName + "(" + GameMgr.Get<IFractionManager>().GetFractionName(GameMgr.Get<IFractionManager>().GetCurrentCityController(endCityData)) + ")");
        }
        else if (endRoadPoint.roadType == RoadPoint.RoadPointType.RoadPoint && endRoadPoint.roadId > 0)
        {
            stringBuilder.Append(Singleton<Localization>.Instance.GetText("RoadBuildUI_End"));
            MapTrigger mapTrigger = GameMgr.Get<IMapSystem>().GetTrigger(endRoadPoint.roadId);
            stringBuilder.Append(mapTrigger.TriggerController.GetName(mapTrigger.Name));
        }
        else
        {
            stringBuilder.Append(Singleton<Localization>.Instance.GetText("RoadBuildUI_NoEnd"));
        }
        mapUI.Get<Text>("NewRoadInfo").text = stringBuilder.ToString();
        // A click commits the candidate only when it is valid and the selected object is DragMap.
        if (Input.GetMouseButtonDown(0) && newRoadPoint.IsValid() && EventSystem.current.currentSelectedGameObject != null && EventSystem.current.currentSelectedGameObject.name == "DragMap")
        {
            // The first valid click fixes the start and returns at once. The second fixes the end.
            // Later clicks change nothing until ReselectNewRoad clears both points.
            if (!startRoadPoint.IsValid())
            {
                startRoadPoint = newRoadPoint;
                newRoadPoint = default;
                return;
            }
            else if (!endRoadPoint.IsValid())
            {
                endRoadPoint = newRoadPoint;
                newRoadPoint = default;
                // The name is filled in only when the field is empty, so a name the player typed
                // is never overwritten.
                if (string.IsNullOrEmpty(mapUI.Get<InputField>("NewRoadName").text))
                {
                    //根据首尾节点自动填出新路的名字
                    string startName = "";
                    if (startRoadPoint.roadType == RoadPoint.RoadPointType.City && GameMgr.Get<ICityManager>().FindCity(startRoadPoint.cityID, out CityData startCity))
                    {
                        startName = startCity.CityName;
                    }
                    else if (startRoadPoint.roadType == RoadPoint.RoadPointType.RoadPoint && startRoadPoint.roadId > 0)
                    {
                        MapTrigger mapTrigger = GameMgr.Get<IMapSystem>().GetTrigger(startRoadPoint.roadId);
                        startName = mapTrigger.TriggerController.GetName(mapTrigger.Name);
                    }
                    string endName = "";
                    if (endRoadPoint.roadType == RoadPoint.RoadPointType.City && GameMgr.Get<ICityManager>().FindCity(endRoadPoint.cityID, out CityData endCity))
                    {
                        endName = endCity.CityName;
                    }
                    else if (endRoadPoint.roadType == RoadPoint.RoadPointType.RoadPoint && endRoadPoint.roadId > 0)
                    {
                        MapTrigger mapTrigger = GameMgr.Get<IMapSystem>().GetTrigger(endRoadPoint.roadId);
                        endName = mapTrigger.TriggerController.GetName(mapTrigger.Name);
                    }
                    if(!string.IsNullOrEmpty(startName) && !string.IsNullOrEmpty(endName))
                    {
                        // The preset name takes the first character of each endpoint name. For
                        // example, a road from Harbor to Mill passes 'H' and 'M' to the localized
                        // format.
                        mapUI.Get<InputField>("NewRoadName").text = string.Format(Singleton<Localization>.Instance.GetText("RoadBuildUI_PresetName"), startName[0], endName[0]);
                    }
                    
                    // Focus moves to the name field once an end is picked, even when no preset
                    // name could be built.
                    EventSystem.current.SetSelectedGameObject(null);//先清除当前选中
                    EventSystem.current.SetSelectedGameObject(mapUI.Get<InputField>("NewRoadName").gameObject);//然后选中输入框
                }
                
            }
        }
    }

    /// <summary>
    /// Hides every marker this state may have shown, so none stays on screen after leaving it.
    /// </summary>
    public override void OnExit(NewMapUIBase mapUI)
    {
        base.OnExit(mapUI);
        mapUI.Get<RectTransform>("StartPos").gameObject.SetActive(false);
        mapUI.Get<RectTransform>("EndPos").gameObject.SetActive(false);
        mapUI.Get<RectTransform>("NewPoint").gameObject.SetActive(false);
        mapUI.Get<RectTransform>("BlockHintPos").gameObject.SetActive(false);
    }
}
