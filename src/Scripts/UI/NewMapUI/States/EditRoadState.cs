/*
 * Runs a road-editing mode of the map UI. OnEnter wires the confirm and delete buttons and builds
 * a faction reward text. OnUpdate polls the mouse on each call so the player can drag, insert,
 * remove and round the corner points of the road being edited, and OnExit restores the map
 * widgets. The road's shape lives in the PathCollide's pathData list: x and y are a world position
 * and z is the corner radius at that point. Each call edits the geometry first, then stores a
 * validation result in the valid field for the confirm button, then redraws the budget text, the
 * line and the mesh.
 */
using System.Collections.Generic;
using System.Linq;
using System.Text;
using IxraTor.Core;
using IxraTor.Utilities;
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.UI;

public class EditRoadState : NewMapUIState
{
    /// <summary>
    /// Result of CheckValid. Its checks run in the order Near, Cross, Short, so a path that is both
    /// too close to a city and too short reports Near.
    /// </summary>
    public enum ValidState
    {
        Valid,
        Near,
        Cross,
        Short
    }

    /// <summary>
    /// mapUI cast to RoadBuildUI in OnEnter. It supplies the road being edited and the tuning
    /// values safeAngle and lineAbsorbDis.
    /// </summary>
    private RoadBuildUI roadBuildUI;
    private MapTrigger editingRoad => roadBuildUI.editingRoad;
    /// <summary>
    /// Index into pathData of the point that is selected or being dragged. It is reset to 0
    /// whenever it falls outside the list.
    /// </summary>
    private int pathIndex;
    /// <summary>
    /// True from a left press on a point or segment until the next left release. While true, each
    /// call moves the selected point to the mouse.
    /// </summary>
    private bool dragging;
    /// <summary>
    /// World position of the dragged point the last time it passed every check. A failed check puts
    /// the point back here.
    /// </summary>
    private Vector2 lastPos;
    /// <summary>
    /// Defaults to Valid until the first OnUpdate stores a CheckValid result. The confirm button
    /// reads it.
    /// </summary>
    private ValidState valid;
    /// <summary>
    /// Per-faction reward lines built once in OnEnter and appended to the budget text on each
    /// update. It stays null when the road links no cities.
    /// </summary>
    private string fractionText;

    public override void OnEnter(NewMapUIBase mapUI)
    {
        base.OnEnter(mapUI);
        roadBuildUI = mapUI as RoadBuildUI;
        mapUI.Get<Text>("HintMessage").gameObject.SetActive(true);
        mapUI.Get<Transform>("LeftButton").Find("Text").GetComponent<Text>().text =
            Singleton<Localization>.Instance.GetText("RoadBuildUI_ConfirmPlan");
        // Confirm only changes state when the last stored result is Valid. Every other result
        // opens an inform dialog naming the problem and keeps the player in this state.
        Utils.SetListener(mapUI.Get<Button>("LeftButton").onClick, () =>
        {
            switch (valid)
            {
                case ValidState.Valid:
                    mapUI.ChangeTo<SelectRoadState>();
                    break;
                case ValidState.Near:
                    MonoSingleton<UIManager>.Instance.Open("DialogWindowUI", 2, "",
                        new DialogWindowUI.DialogWindowUIArg("Common_Inform",
                            Singleton<Localization>.Instance.GetText("RoadBuildUI_RoadToCloseOtherCity"), null));
                    break;
                case ValidState.Cross:
                    MonoSingleton<UIManager>.Instance.Open("DialogWindowUI", 2, "",
                        new DialogWindowUI.DialogWindowUIArg("Common_Inform",
                            Singleton<Localization>.Instance.GetText("RoadBuildUI_RoadHaveFork"), null));
                    break;
                case ValidState.Short:
                    MonoSingleton<UIManager>.Instance.Open("DialogWindowUI", 2, "",
                        new DialogWindowUI.DialogWindowUIArg("Common_Inform",
                            Singleton<Localization>.Instance.GetText("RoadBuildUI_RoadToShort"), null));
                    break;
            }
        });
        mapUI.Get<Transform>("RightButton").Find("Text").GetComponent<Text>().text =
            Singleton<Localization>.Instance.GetText("RoadBuildUI_DeleteRoad");

        // Deletion asks for confirmation first. The dialog's confirm callback removes the road
        // from the current map if one is being edited, then always returns to road selection.
        Utils.SetListener(mapUI.Get<Button>("RightButton").onClick, () =>
        {
            MonoSingleton<UIManager>.Instance.Open("DialogWindowUI", 2, "",
                new DialogWindowUI.DialogWindowUIArg("Common_Inform",
                    Singleton<Localization>.Instance.GetText("RoadBuildUI_DeleteRoadConfirm"),
                    null, "Common_Confirm", "Deny_SuanLe", () =>
                    {
                        if (editingRoad != null)
                        {
                            GameMgr.Get<IMapSystem>().RemoveRoad(
                                MonoSingleton<App.Common.Data>.Instance.CurrentMap, editingRoad.Id);
                        }

                        mapUI.ChangeTo<SelectRoadState>();
                    }));
        });

        mapUI.Get<Transform>("InfoPanel").gameObject.SetActive(true);

        // CalLinkScale fills temp with the linked city pairs this road produces. Only a positive
        // result builds the reward text.
        if (GameMgr.Get<IMapSystem>().CalLinkScale(MonoSingleton<App.Common.Data>.Instance.CurrentMap, editingRoad.Id,
                out HashSet<MapSystem.LinkedCity> temp) > 0)
        {
            // Running reward per controlling faction. Controllers equal to "-1" are never added as
            // keys, though ChangeFractionFriendly is still called for them.
            Dictionary<string, int> fraction = new Dictionary<string, int>();
            foreach (var road in temp)
            {
                string controller = GameMgr.Get<IFractionManager>().GetCurrentCityController(road.city1);
                // The same table value is applied to both cities of every linked pair. For
                // example, a reward of 5 over two pairs whose four cities share one faction gives
                // that faction +20.
                int add = MonoSingleton<App.Common.Data>.Instance.TableAgent.GetInt("Base",
                    "BuildRoadFractionReward", "Value");
                GameMgr.Get<IFractionManager>().ChangeFractionFriendly(controller, add, false);
                if (fraction.ContainsKey(controller))
                {
                    fraction[controller] += add;
                }
                else if (controller != "-1")
                {
                    fraction[controller] = add;
                }

                controller = GameMgr.Get<IFractionManager>().GetCurrentCityController(road.city2);
                GameMgr.Get<IFractionManager>().ChangeFractionFriendly(controller, add, false);

                if (fraction.ContainsKey(controller))
                {
                    fraction[controller] += add;
                }
                else if (controller != "-1")
                {
                    fraction[controller] = add;
                }
            }

            // One line per faction, as "name:+value" when positive and "name:value" otherwise.
            StringBuilder builder = new StringBuilder("");
            foreach (var pair in fraction)
            {
                builder.Append(
                    $"{GameMgr.Get<IFractionManager>().GetFractionName(pair.Key)}:{(pair.Value > 0 ? "+" : "")}{pair.Value}\n");
            }

            fractionText = builder.ToString();
        }
    }

    public override void OnUpdate(NewMapUIBase mapUI)
    {
        base.OnUpdate(mapUI);
        // Nothing below can run without a road, since every step reads its collider and trigger.
        if (editingRoad == null) return;
        mapUI.Get<RectTransform>("BudgetPanel").gameObject.SetActive(true);
        mapUI.Get<RectTransform>("NewRoadPanel").gameObject.SetActive(false);
        mapUI.Get<RectTransform>("DeletePanel").gameObject.SetActive(false);
        mapUI.Get<Text>("HintMessage").text =
            Singleton<Localization>.Instance.GetText("RoadBuildUI_RoadPointConfirm");
        // Both casts are assumed to succeed. path holds the editable points and road holds the
        // start and end road points.
        PathCollide path = editingRoad.Collide as PathCollide;
        TriggerRoad road = editingRoad.TriggerController as TriggerRoad;
        mapUI.Get<RectTransform>("StartPos").gameObject.SetActive(true);
        mapUI.Get<RectTransform>("StartPos").anchoredPosition =
            mapUI.CalRealScreenPos(mapUI.MapCameraController.ToScreenPoint(road.startRoadPoint.pos));
        mapUI.Get<RectTransform>("EndPos").gameObject.SetActive(true);
        mapUI.Get<RectTransform>("EndPos").anchoredPosition =
            mapUI.CalRealScreenPos(mapUI.MapCameraController.ToScreenPoint(road.endRoadPoint.pos));
        // Screen positions of every path point, computed before this call's edits. They are used
        // only for hover tests.
        List<Vector2> lineScreenPos = new List<Vector2>();
        foreach (var pos in path.pathData)
        {
            lineScreenPos.Add(mapUI.MapCameraController.ToScreenPoint((Vector2)pos));
        }

        bool pointBlock = false;
        Vector2 mouse = Input.mousePosition;

        // Distance from a corner to where its rounding arc meets each leg: z / tan(θ/2), written
        // as z / sin · cos, where θ is the angle between the two legs. For example, θ = 90° and z
        // = 10 gives 10. Endpoints have no arc and return 0.
        float GetSideDis(int index)
        {
            if (index == 0 || index == path.pathData.Count - 1)
            {
                return 0f;
            }

            Vector2 f1 = path.pathData[index - 1] - path.pathData[index];
            Vector2 f2 = path.pathData[index + 1] - path.pathData[index];

            return path.pathData[index].z / Mathf.Sin(Vector2.Angle(f1, f2) * Mathf.Deg2Rad / 2) *
                   Mathf.Cos(Vector2.Angle(f1, f2) * Mathf.Deg2Rad / 2);
        }

        // Clamps a point's radius z into a range that keeps its arc inside the legs. Endpoints get
        // exactly half the path width. An interior point gets at most the shorter leg, minus the
        // neighbour's tangent distance on that leg, times tan(θ/2), less 0.01. That upper bound is
        // raised to half the width if smaller and capped at 1000. For example, with width 4, legs
        // of 30 and 40 ending at endpoints, θ = 90° and z = 50, the bound is 29.99 and z becomes
        // 29.99.
        void CheckRadius(int index)
        {
            float radius;
            if (index == 0 || index == path.pathData.Count - 1)
            {
                radius = path.pathWidth / 2;
            }
            else
            {
                Vector2 f1 = path.pathData[index - 1] - path.pathData[index];
                Vector2 f2 = path.pathData[index + 1] - path.pathData[index];
                float angle = Vector2.Angle(f1, f2);
                float r = Mathf.Min(f1.magnitude - GetSideDis(index - 1), f2.magnitude - GetSideDis(index + 1)) *
                          Mathf.Tan(angle * Mathf.Deg2Rad / 2) - 0.01f;
                if (r < path.pathWidth / 2) r = path.pathWidth / 2;
                if (r > 1000f) r = 1000f;
                radius = Mathf.Clamp(path.pathData[index].z, path.pathWidth / 2, r);
            }

            path.pathData[index] = new Vector3(path.pathData[index].x, path.pathData[index].y, radius);
        }

        // Tests whether the corner at index is too sharp. Endpoints always pass.
        bool CheckAngle(int index)
        {
            if (index == 0 || index == path.pathData.Count - 1)
            {
                return true;
            }

            Vector2 curPos = path.pathData[index];

            // Before the angle test, the point is pushed out along the line from each neighbour to
            // at least twice the path width. This means very short legs are judged as if they had
            // that minimum length.
            if (Vector2.Distance(path.pathData[index - 1], curPos) < path.pathWidth * 2)
            {
                curPos = path.pathData[index - 1] +
                         ((Vector3)curPos - path.pathData[index - 1]).normalized * path.pathWidth * 2;
            }

            if (Vector2.Distance(path.pathData[index + 1], curPos) < path.pathWidth * 2)
            {
                curPos = path.pathData[index + 1] +
                         ((Vector3)curPos - path.pathData[index + 1]).normalized * path.pathWidth * 2;
            }

            // Builds the circle through both neighbours whose radius is r/2 = dis / (2 sin
            // safeAngle), with its centre offset dis / (2 tan safeAngle) from their midpoint on
            // the same side as the point. By the inscribed angle theorem, points on that circle
            // see the two neighbours at exactly safeAngle. The test passes when the point lies
            // inside the circle. For example, safeAngle 30° and dis 10 give a circle of radius 10
            // whose centre is about 8.66 from the midpoint.
            float dis = Vector2.Distance(path.pathData[index - 1], path.pathData[index + 1]);
            float r = dis / Mathf.Sin(roadBuildUI.safeAngle * Mathf.Deg2Rad);
            Vector2 dir = ((Vector2)(path.pathData[index - 1] - path.pathData[index + 1])).normalized.Rotate(90);
            float radius =
                Vector2.Distance(
                    ((Vector2.Dot(dir, curPos - (Vector2)path.pathData[index + 1]) > 0 ? 1 : -1) * dir *
                     (dis / Mathf.Tan(roadBuildUI.safeAngle * Mathf.Deg2Rad))
                     + (Vector2) path.pathData[index - 1] + (Vector2) path.pathData[index + 1]) / 2, curPos);
            return radius < r / 2;
        }

        // Fails when any other point lies closer than pathWidth / sin(safeAngle). With width 4 and
        // safeAngle 30°, that distance is 8.
        bool CheckPoint(int index)
        {
            for (int i = 0; i < path.pathData.Count; i++)
            {
                if (i == index) continue;
                if (Vector2.Distance(path.pathData[index], path.pathData[i]) <
                    path.pathWidth / Mathf.Sin(roadBuildUI.safeAngle * Mathf.Deg2Rad))
                {
                    return false;
                }
            }

            return true;
        }

        // Tests the segment ending at index against every segment ending at another index, then
        // the segment starting at index against every segment starting at another index. Skipping
        // i == index only excludes the segment being tested itself.
        bool CheckIntersect(int index)
        {
            if (index - 1 >= 0)
            {
                for (int i = 1; i < path.pathData.Count; i++)
                {
                    if (i == index) continue;
                    if (CollideShapes.CheckLine(path.pathData[index], path.pathData[index - 1], path.pathData[i],
                        path.pathData[i - 1], out _))
                    {
                        return false;
                    }
                }
            }

            if (index + 1 < path.pathData.Count)
            {
                for (int i = 0; i < path.pathData.Count - 1; i++)
                {
                    if (i == index) continue;
                    if (CollideShapes.CheckLine(path.pathData[index], path.pathData[index + 1], path.pathData[i],
                        path.pathData[i + 1], out _))
                    {
                        return false;
                    }
                }
            }

            return true;
        }

        // Checks the whole path against the map, not just one point. The first failing check
        // decides the result.
        ValidState CheckValid()
        {
            float buildPointLen = 0f;
            foreach (var city in GameMgr.Get<IMapSystem>().GetCurrentMap().TriggerList)
            {
                if (city.TriggerController is TriggerCity cityTrigger)
                {
                    CircleCollide cityCollide = city.Collide as CircleCollide;
                    // Only cities that are not an endpoint of this road count as too close. A city
                    // collider touching any processed path piece gives Near.
                    if (road.startRoadPoint.cityID != cityTrigger.CityId &&
                        road.endRoadPoint.cityID != cityTrigger.CityId)
                    {
                        foreach (var col in path.processedDatas)
                        {
                            if (col.CheckIncludeNoEnable(cityCollide.Position, cityCollide.Radius))
                            {
                                return ValidState.Near;
                            }
                        }
                    }

                    // Each endpoint that sits on a city adds that city's radius. The path must be
                    // at least this long, so it reaches beyond both city circles.
                    if (road.startRoadPoint.roadType == RoadPoint.RoadPointType.City &&
                        road.startRoadPoint.cityID == cityTrigger.CityId)
                    {
                        buildPointLen += cityCollide.Radius;
                    }

                    if (road.endRoadPoint.roadType == RoadPoint.RoadPointType.City &&
                        road.endRoadPoint.cityID == cityTrigger.CityId)
                    {
                        buildPointLen += cityCollide.Radius;
                    }
                }
            }

            foreach (var mapRoad in GameMgr.Get<IMapSystem>().GetAllRoads(MonoSingleton<App.Common.Data>.Instance
                .CurrentMap))
            {
                if (editingRoad == mapRoad) continue;
                PathCollide pathCollide = mapRoad.Collide as PathCollide;

                // Samples this path every half width of the other road and flags Cross when a
                // sample lies on it. Samples within pathWidth / sin(safeAngle) of either end of
                // this path are ignored. For example, with width 4 and safeAngle 30°, it samples
                // every 2 units and ignores the first and last 8.
                float totalL = path.GetTotalLength();
                float cur = 0f;
                while (cur < totalL)
                {
                    Vector2 pos = path.GetPosition(cur / totalL);
                    if (cur >= pathCollide.pathWidth / Mathf.Sin(roadBuildUI.safeAngle * Mathf.Deg2Rad) &&
                        cur <= totalL - pathCollide.pathWidth / Mathf.Sin(roadBuildUI.safeAngle * Mathf.Deg2Rad) &&
                        pathCollide.CheckIncludeNoEnable(pos))
                    {
                        return ValidState.Cross;
                    }

                    cur += pathCollide.pathWidth / 2;
                }
            }

            if (path.GetTotalLength() < buildPointLen)
            {
                return ValidState.Short;
            }

            return ValidState.Valid;
        }

        // Shows or hides the floating hint at the mouse. The position is always updated, even when
        // hiding.
        void SetHintMessage(bool enable, string value)
        {
            mapUI.Get<RectTransform>("BlockHintPos").gameObject.SetActive(enable);
            mapUI.Get<RectTransform>("BlockHintPos").anchoredPosition = mapUI.CalRealScreenPos(mouse);
            mapUI.Get<Text>("BlockHint").text = value;
        }

        Vector2 worldMouse = mapUI.MapCameraController.ToWorldPoint(mouse);

        // Finds the nearest interior point within lineAbsorbDis in screen space. The loop bounds
        // leave out the first and last points, so endpoints can never be picked, dragged or
        // removed.
        float minDis = float.MaxValue;
        int index = 0;
        for (int i = 1; i < lineScreenPos.Count - 1; i++)
        {
            float dis = Vector2.Distance(lineScreenPos[i], mouse);
            if (dis < roadBuildUI.lineAbsorbDis && dis < minDis)
            {
                minDis = dis;
                index = i;
            }
        }

        // minDis stays at float.MaxValue when nothing is in range. The 2000 test therefore
        // separates a hit from a miss while lineAbsorbDis is at most 2000.
        if (minDis < 2000)
        {
            pointBlock = true;
            if (dragging)
            {
                mapUI.Get<RectTransform>("NewPoint").gameObject.SetActive(false);
            }
            else
            {
                mapUI.Get<RectTransform>("NewPoint").gameObject.SetActive(true);

                mapUI.Get<RectTransform>("NewPoint").anchoredPosition =
                    mapUI.CalRealScreenPos(lineScreenPos[index]);
            }

            // A drag starts only when the left press selected the DragMap button. That button is
            // then disabled and deselected until the left release, and lastPos is seeded with the
            // mouse position.
            if (Input.GetMouseButtonDown(0) &&
                EventSystem.current.currentSelectedGameObject != null &&
                EventSystem.current.currentSelectedGameObject.name == "DragMap")
            {
                mapUI.Get<Button>("DragMap").gameObject.SetActive(false);
                EventSystem.current.SetSelectedGameObject(null);
                pathIndex = index;
                lastPos = worldMouse;
                dragging = true;
            }
        }


        // Finds the nearest segment whose perpendicular foot from the mouse lies on the segment
        // and within lineAbsorbDis. sideIndex is the later point of that segment.
        float minSideDis = float.MaxValue;
        Vector2 cross = default;
        int sideIndex = 0;
        for (int i = 1; i < lineScreenPos.Count; i++)
        {
            float dis = MathUtil.PointToLineDistance(mouse, lineScreenPos[i],
                lineScreenPos[i - 1], out Vector2 side);
            if (MathUtil.PointOnLine(side, lineScreenPos[i], lineScreenPos[i - 1]) && dis < roadBuildUI.lineAbsorbDis &&
                dis < minSideDis)
            {
                minSideDis = dis;
                cross = side;
                sideIndex = i;
            }
        }

        if (minSideDis < 2000)
        {
            // Hovering a point takes priority, so a segment is only offered for insertion when no
            // point is in range.
            if (!pointBlock)
            {
                if (dragging)
                {
                    mapUI.Get<RectTransform>("NewPoint").gameObject.SetActive(false);
                }
                else
                {
                    mapUI.Get<RectTransform>("NewPoint").gameObject.SetActive(true);
                    mapUI.Get<RectTransform>("NewPoint").anchoredPosition = mapUI.CalRealScreenPos(cross);
                }

                if (Input.GetMouseButtonDown(0) &&
                    EventSystem.current.currentSelectedGameObject != null &&
                    EventSystem.current.currentSelectedGameObject.name == "DragMap")
                {
                    lastPos = worldMouse;
                    mapUI.Get<Button>("DragMap").gameObject.SetActive(false);
                    EventSystem.current.SetSelectedGameObject(null);
                    dragging = true;
                    pathIndex = sideIndex;
                    // Inserting at sideIndex places the new point between sideIndex - 1 and
                    // sideIndex. It then becomes the dragged point.
                    path.pathData.Insert(sideIndex,
                        mapUI.MapCameraController.ToWorldPoint(cross));
                }
            }
        }
        else
        {
            if (!pointBlock)
            {
                mapUI.Get<RectTransform>("NewPoint").gameObject.SetActive(false);
            }
        }

        #region NewPoint

        // The dragged point follows the mouse right away, keeping its radius. The checks below may
        // then move it back to lastPos.
        if (dragging)
        {
            path.pathData[pathIndex] = new Vector3(worldMouse.x, worldMouse.y,
                path.pathData[pathIndex].z);
        }

        if (pathIndex < 0 || pathIndex >= path.pathData.Count)
        {
            pathIndex = 0;
        }

        // Endpoints have no adjustable radius, so the panel shows "/" and a start or end label
        // instead.
        if (pathIndex == 0 || pathIndex == path.pathData.Count - 1)
        {
            mapUI.Get<Text>("RadiusText").text = "/";
            mapUI.Get<Text>("IndexText").text =
                pathIndex == 0
                    ? Singleton<Localization>.Instance.GetText("RoadBuildUI_Start1")
                    : Singleton<Localization>.Instance.GetText("RoadBuildUI_End1");
        }
        else
        {
            Vector2 f1 = path.pathData[pathIndex - 1] - path.pathData[pathIndex];
            Vector2 f2 = path.pathData[pathIndex + 1] - path.pathData[pathIndex];

            // Same upper bound as in CheckRadius. The slider's range is set before its value, so a
            // Unity Slider clamps the value to the new range.
            float r = Mathf.Min(f1.magnitude - GetSideDis(pathIndex - 1), f2.magnitude - GetSideDis(pathIndex + 1)) *
                      Mathf.Tan(Vector2.Angle(f1, f2) * Mathf.Deg2Rad / 2) - 0.01f;
            if (r < path.pathWidth / 2) r = path.pathWidth / 2;
            if (r > 1000f) r = 1000f;
            mapUI.Get<Slider>("Radius").minValue = path.pathWidth / 2;
            mapUI.Get<Slider>("Radius").maxValue = r;

            if (dragging)
            {
                // While dragging, the slider reflects the point's radius. When not dragging, the
                // slider value is written back to the point, which is how the player sets a
                // radius.
                mapUI.Get<Slider>("Radius").value = path.pathData[pathIndex].z;
                if (CheckPoint(pathIndex))
                {
                    if (CheckIntersect(pathIndex))
                    {
                        // The neighbours' angles are checked too, because moving one point changes
                        // the corners on both sides of it.
                        if (CheckAngle(pathIndex) && CheckAngle(pathIndex - 1) && CheckAngle(pathIndex + 1))
                        {
                            // valid here is still the result stored by the previous call, since
                            // CheckValid runs only after this block.
                            switch (valid)
                            {
                                case ValidState.Valid:
                                    SetHintMessage(true,
                                        string.Format(
                                            Singleton<Localization>.Instance.GetText("RoadBuildUI_PathIndex"),
                                            pathIndex));
                                    break;
                                case ValidState.Near:
                                    SetHintMessage(true,
                                        Singleton<Localization>.Instance.GetText(
                                            "RoadBuildUI_RoadToCloseOtherCityRed"));
                                    break;
                                case ValidState.Cross:
                                    SetHintMessage(true,
                                        Singleton<Localization>.Instance.GetText(
                                            "RoadBuildUI_RoadBuildUI_RoadHaveForkRed"));
                                    break;
                                case ValidState.Short:
                                    SetHintMessage(true,
                                        Singleton<Localization>.Instance.GetText(
                                            "RoadBuildUI_RoadBuildUI_RoadToShortRed"));
                                    break;
                            }

                            // Accepted position: keeping worldMouse as the point's own value makes
                            // the write below leave the point where it is.
                            worldMouse = path.pathData[pathIndex];
                        }
                        else
                        {
                            SetHintMessage(true,
                                Singleton<Localization>.Instance.GetText("RoadBuildUI_TurnTooSteep"));
                            worldMouse = lastPos;
                        }
                    }
                    else
                    {
                        SetHintMessage(true,
                            Singleton<Localization>.Instance.GetText("RoadBuildUI_RoadCrossItself"));
                        worldMouse = lastPos;
                    }
                }
                else
                {
                    SetHintMessage(true,
                        Singleton<Localization>.Instance.GetText("RoadBuildUI_TooCloseToOtherPoint"));
                    worldMouse = lastPos;
                }

                // Writes the accepted or reverted position and records it as the new fallback.
                // Then it reclamps every radius, since moving one point changes the legs of its
                // neighbours.
                path.pathData[pathIndex] = new Vector3(worldMouse.x, worldMouse.y,
                    path.pathData[pathIndex].z);
                lastPos = path.pathData[pathIndex];
                for (int i = 0; i < path.pathData.Count; i++)
                {
                    CheckRadius(i);
                }
            }
            else
            {
                path.pathData[pathIndex] = new Vector3(path.pathData[pathIndex].x,
                    path.pathData[pathIndex].y, mapUI.Get<Slider>("Radius").value);
            }

            mapUI.Get<Text>("RadiusText").text = path.pathData[pathIndex].z.ToString("0.00");
            mapUI.Get<Text>("IndexText").text = pathIndex.ToString();
        }

        // Any left release ends the drag, hides the hint and gives the map its drag button back.
        if (Input.GetMouseButtonUp(0))
        {
            dragging = false;
            SetHintMessage(false, "");
            mapUI.Get<Button>("DragMap").gameObject.SetActive(true);
        }

        // A right release over an interior point removes it and selects the point before it.
        // Hovered indices start at 1, so the selection never drops below 0.
        if (!dragging && pointBlock && Input.GetMouseButtonUp(1))
        {
            pathIndex = index;
            path.pathData.RemoveAt(pathIndex);
            pathIndex--;
        }

        #endregion

        // Validation runs after all edits, so the stored result describes the shape being drawn.
        // It is also what the confirm button reads.
        valid = CheckValid();
        // The line shows only positions; z is left at 0 rather than carrying the corner radius.
        Vector3[] linePoints = new Vector3[path.pathData.Count];
        for (int i = 0; i < path.pathData.Count; i++)
        {
            linePoints[i] = new Vector3(path.pathData[i].x, path.pathData[i].y);
        }

        float totalLen = path.GetTotalLength();
        bool exploreMap = GameMgr.Get<IMapSystem>().GetCurrentMap().mapType == MapTypeEnum.Underground;
        // Underground maps spend message points; all other maps spend politic points.
        int pp = exploreMap
            ? GameMgr.Get<ITeamManager>().GetMessagePoint().CurrentMessagePoint
            : GameMgr.Get<ITeamManager>().GetPoliticPoint().CurrentPoliticPoint;
        int cost = GameMgr.Get<IMapSystem>().CalRoadPoliticsCost(MonoSingleton<App.Common.Data>.Instance.CurrentMap,
            editingRoad.Id);
        // Sums the cost of every road still in the Planning state. The player's points are shown
        // in red when they fall short of that total.
        int totalCost = 0;
        foreach (var all in GameMgr.Get<IMapSystem>().GetAllRoads(MonoSingleton<App.Common.Data>.Instance.CurrentMap))
        {
            TriggerRoad building = all.TriggerController as TriggerRoad;
            if (building is { buildingState: TriggerRoad.BuildingState.Planning })
            {
                totalCost += GameMgr.Get<IMapSystem>()
                    .CalRoadPoliticsCost(MonoSingleton<App.Common.Data>.Instance.CurrentMap, all.Id);
            }
        }

        Dictionary<string, float> length = new Dictionary<string, float>();
        var obj = GameMgr.Get<IMapSystem>().CalRoadCost(MonoSingleton<App.Common.Data>.Instance.CurrentMap,
            editingRoad.Id, out List<KeyValuePair<string, bool>> costList);
        // Each cost entry counts as 10 km under its key. Mount entries flagged true are grouped
        // under MountBlock instead. For example, entries Plain, Plain and a flagged Mount give
        // Plain 20 and MountBlock 10.
        foreach (var pair in costList)
        {
            if (pair.Key == "Mount" && pair.Value)
            {
                if (length.ContainsKey("MountBlock"))
                {
                    length["MountBlock"] += 10;
                }
                else
                {
                    length["MountBlock"] = 10;
                }
            }
            else if (length.ContainsKey(pair.Key))
            {
                length[pair.Key] += 10;
            }
            else
            {
                length[pair.Key] = 10;
            }
        }

        StringBuilder builder = new StringBuilder();
        foreach (var pair in length)
        {
            builder.Append(MonoSingleton<App.Common.Data>.Instance.TableAgent.GetString("RoadCost", pair.Key,
                "Name") + ":" + pair.Value.ToString("0.0") + "km" +
                           Singleton<Localization>.Instance.GetText("Common_Comma"));
        }

        // The format arguments are: total length, the terrain list with its last character
        // dropped, this road's cost, the point name, the colour opening tag, current points, the
        // colour closing tag, the total planned cost, the object summary, the politics reward, and
        // the optional faction reward block.
        mapUI.Get<Text>("Budget").text = string.Format(
            Singleton<Localization>.Instance.GetText("RoadBuildUI_RoadBudget"),
            totalLen, builder.Remove(builder.Length - 1, 1), cost,
            exploreMap
                ? Singleton<Localization>.Instance.GetText("Key_ExploreData")
                : Singleton<Localization>.Instance.GetText("Key_PoliPoint"),
            pp < totalCost ? "<color=red>" : "", pp,
            pp < totalCost ? "</color>" : "", totalCost,
            obj.ToString("Objects"),
            GameMgr.Get<IMapSystem>()
                .CalRoadPoliticsReward(MonoSingleton<App.Common.Data>.Instance.CurrentMap, editingRoad.Id),
            string.IsNullOrEmpty(fractionText)
                ? ""
                : '\n' + Singleton<Localization>.Instance.GetText("RoadBuildUI_FactionAward") + '\n' +
                  fractionText);
        // The lines below dereference triggerView, so UpdateView is called first when the road has
        // no view yet.
        if ((editingRoad.TriggerController as TriggerRoad).triggerView == null)
        {
            mapUI._mapPanel.UpdateView();
        }

        Transform view = (editingRoad.TriggerController as TriggerRoad).triggerView.transform;
        LineRenderer line = view.GetComponentInChildren<LineRenderer>(true);
        line.gameObject.SetActive(true);
        line.positionCount = linePoints.Length;
        line.SetPositions(linePoints);
        // ProcessData refreshes the processed path pieces that CheckValid's city test reads,
        // before the mesh is rebuilt from them.
        path.ProcessData();
        path.GetMesh(view.GetComponentInChildren<MeshFilter>());
        MeshRenderer rd = view.GetComponentInChildren<MeshRenderer>();
        // Unity's materials property returns an array of instanced materials. The array is written
        // back after recolouring: green when the path is valid, red otherwise.
        Material[] materials = rd.materials;
        materials[0].color = valid == ValidState.Valid ? Color.green : Color.red;
        rd.materials = materials;
    }

    public override void OnExit(NewMapUIBase mapUI)
    {
        base.OnExit(mapUI);
        // Restores the map drag button and selects it, hides every marker this state showed, and
        // refreshes the map view.
        mapUI.Get<Button>("DragMap").gameObject.SetActive(true);
        EventSystem.current.SetSelectedGameObject(mapUI.Get<Button>("DragMap").gameObject);
        mapUI.Get<RectTransform>("StartPos").gameObject.SetActive(false);
        mapUI.Get<RectTransform>("EndPos").gameObject.SetActive(false);
        mapUI.Get<RectTransform>("NewPoint").gameObject.SetActive(false);
        mapUI.Get<RectTransform>("BlockHintPos").gameObject.SetActive(false);
        mapUI._mapPanel.UpdateView();
        // The edited road's line is hidden and its mesh gets a fixed light blue tint in place of
        // the green or red validity colour.
        if (editingRoad != null)
        {
            Transform view = (editingRoad.TriggerController as TriggerRoad).triggerView.transform;
            view.GetComponentInChildren<LineRenderer>().gameObject.SetActive(false);
            view.GetComponentInChildren<MeshRenderer>().materials[0].color = new Color(0.5f, 0.5f, 1f);
        }
    }
}
