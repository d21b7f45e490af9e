/*
 * Drives the road-planning map screen. On display it activates the map camera controller under the
 * Main Camera object, rebuilds the MapPanel prefab, closes the main and command UIs and switches
 * the camera view. On close it reopens those UIs unless Data._lock is set. While the screen is
 * open, Update forwards each frame to one NewMapUIState object, swapped through ChangeTo, which
 * exits the old state before entering the new one. NewPathPointState previews a route from the
 * runner's last point to the mouse along roads and commits it on right mouse release.
 * DragPathPointState moves one committed point until the drag ends.
 */
using UnityEngine;
using IxraTor.Core;
using IxraTor.Meta;
using IxraTor.SDK;
using IxraTor.Utilities;
using System.Linq;
using System.Collections.Generic;
using App.Common;
using System.Runtime.CompilerServices;
using DG.Tweening;
using System;
using UnityEngine.EventSystems;
using IxraTor.Components;

/// <summary>
///     地图UI基类，用于规划道路等。
/// </summary>
public class NewMapUIBase : UIBase
{
    /// <summary>
    /// Assigned on each OnDisplay from the Main Camera object rather than kept in serialized data;
    /// it stays null until the first display, so states that call ToWorldPoint need the UI to have
    /// been displayed.
    /// </summary>
    [NonSerialized]
    public MapCameraController MapCameraController;

    /// <summary>
    /// Scene instance of the MapPanel prefab, created with no parent; OnDisplay replaces it and
    /// OnClose only deactivates it.
    /// </summary>
    public MapPanel _mapPanel;

    /// <summary>
    /// Map id from Data.CurrentMap, recorded whenever the panel is created.
    /// </summary>
    protected int _currentMap;

    public override void OnDisplay(object args)
    {
        base.OnDisplay(args);

        this.CollectObject();

        // The true argument lets GetComponentInChildren find the controller even while its object
        // is inactive, which matters because the next line is what activates it; if no object
        // named Main Camera exists, Find returns null and this line throws.
        this.MapCameraController = GameObject.Find("Main Camera").transform.GetComponentInChildren<MapCameraController>(true);
        this.MapCameraController.gameObject.SetActive(true);

        if (this._mapPanel == null)
        {
            this._mapPanel = Singleton<ResourceManager>.Instance.Instantiate("Prefabs/MapSystem/MapPanel", null).GetComponent<MapPanel>();
            this._currentMap = MonoSingleton<Data>.Instance.CurrentMap;
        }

        // By this point the field holds a panel unless instantiation failed, so this branch
        // normally runs on every display: the existing panel is destroyed and a fresh one is built
        // for the current map. Unity delays Destroy until the end of the frame, so the old panel
        // still exists until then.
        if (this._currentMap != MonoSingleton<Data>.Instance.CurrentMap || this._mapPanel != null)
        {
            UnityEngine.Object.Destroy(this._mapPanel.gameObject);
            this._mapPanel = Singleton<ResourceManager>.Instance.Instantiate("Prefabs/MapSystem/MapPanel", null).GetComponent<MapPanel>();
            this._currentMap = MonoSingleton<Data>.Instance.CurrentMap;
        }

        this._mapPanel.gameObject.SetActive(true);

        ///弹出UI
        MonoSingleton<UIManager>.Instance.Close("Main_UI", "Main_UI");
        // Main_UI and CommandUI are closed while the map is shown and OnClose reopens them, so the
        // two sets of calls must stay paired.
        MonoSingleton<UIManager>.Instance.Close("CommandUI", "");

        MonoSingleton<Data>.Instance.CameraView();
    }

    ///状态机
    protected NewMapUIState _currentState;

    protected virtual void Update()
    {
        // With no state set, before the first ChangeTo or after OnClose, frames do nothing.
        this._currentState?.OnUpdate(this);
    }

    protected override void OnClose()
    {
        base.OnClose();

        // The state is exited and cleared while closing, so its cleanup (such as trimming preview
        // points) runs now, and a later display starts with no state; RoadBuildUI relies on that
        // null to enter its default state again.
        if (this._currentState != null)
        {
            this._currentState.OnExit(this);
            this._currentState = null;
        }

        if(!MonoSingleton<Data>.Instance._lock)
        {
            // The main UIs come back only when Data._lock is false; otherwise they stay closed
            // after the map closes. The numeric arguments are passed to UIManager.Open as they
            // stand.
            MonoSingleton<UIManager>.Instance.Open("Main_UI", 2, "Main_UI", null);
            MonoSingleton<UIManager>.Instance.Open("CommandUI", 4, "", null);
        }

        if (this._mapPanel != null)
        {
            // The panel is only hidden; the next OnDisplay destroys and replaces it.
            this._mapPanel.gameObject.SetActive(false);
        }
    }

    /// <summary>
    ///     切换状态
    /// </summary>
    public T ChangeTo<T>(Action action = null) where T : NewMapUIState, new()
    {
        // The old state's OnExit runs before the optional action and before the new state is
        // created, so the action sees the old state already cleaned up but no new state yet.
        if (this._currentState != null)
        {
            this._currentState.OnExit(this);
        }

        action?.Invoke();

        // A new instance is created on every switch, so per-state fields such as isZero start
        // fresh. The typed return lets a caller configure the state after OnEnter has run, as
        // OnBeginDragPoint does with OnBeginDrag.
        this._currentState = new T();
        this._currentState.OnEnter(this);

        return this._currentState as T;
    }
    /// <summary>
    /// Scales a screen position into 1920-wide reference space; the height factors cancel, so both
    /// axes end up multiplied by 1920/Screen.width, apart from truncation in the int cast. At
    /// 1280x1024, p1 = (x*1.5, y*1.0547), width = 1536, and p2.y = y*1.0547*1536/1080 = y*1.5.
    /// </summary>
    public Vector2 CalRealScreenPos(Vector3 screenPos)
    {
        Vector2 p1 = new Vector2(screenPos.x * (1920f / Screen.width), screenPos.y * (1080f / Screen.height));
        int width = (int)(Screen.height * (1920f / Screen.width));
        Vector2 p2 = new Vector2(p1.x, p1.y * (width / 1080.0f));
        return p2;
    }
}

/// <summary>
/// Base for the map UI's states: every hook receives the owning UI and does nothing by default, so
/// a state overrides only the steps it needs. ChangeTo calls OnExit and OnEnter, and
/// NewMapUIBase.Update calls OnUpdate once per frame.
/// </summary>
public abstract class NewMapUIState
{
    public virtual void OnEnter(NewMapUIBase mapUI)
    {

    }

    public virtual void OnUpdate(NewMapUIBase mapUI)
    {

    }

    public virtual void OnExit(NewMapUIBase mapUI)
    {

    }


    /// <summary>
    /// 地图上拉线的状态机
    /// </summary>
    public class NewPathPointState : NewMapUIState
    {
        /// <summary>
        /// The owner cast to NewMapUI; the drag handlers and the EditMode check need that subclass,
        /// so OnEnter throws if the state is entered on another NewMapUIBase.
        /// </summary>
        private NewMapUI _mapUI;

        /// <summary>
        /// True when the current preview began at the runner's position because no path points
        /// existed; the next update and OnExit then clear all runner points instead of trimming
        /// them to MaxIndex.
        /// </summary>
        private bool isZero = false;

        public override void OnEnter(NewMapUIBase mapUI)
        {
            base.OnEnter(mapUI);

            this._mapUI = mapUI as NewMapUI;
            this._mapUI.BeginDragPointAction = this.OnBeginDragPoint;
            // MaxIndex marks the last committed point, so everything after it counts as preview;
            // with an empty point list it becomes -1.
            GameMgr.Get<IMapSystem>().SetMaxIndex(GameMgr.Get<IMapSystem>().MainRunner, GameMgr.Get<IMapSystem>().GetPathPointList().Count - 1);

        }

        private void OnBeginDragPoint(Transform obj)
        {
            // The handle's sibling index is used as the point index, so handles must be ordered
            // like the points, and handles past MaxIndex belong to the preview and start no drag.
            // ChangeTo exits this state first, which trims the preview before dragging begins.
            int index = obj.GetSiblingIndex();
            if (index <= GameMgr.Get<IMapSystem>().MainRunner.MaxIndex)
                this._mapUI.ChangeTo<NewMapUIState.DragPathPointState>(null).OnBeginDrag(index);
        }

        public override void OnUpdate(NewMapUIBase mapUI)
        {
            base.OnUpdate(mapUI);

            NewMapUI m = mapUI as NewMapUI;
            if (m != null && m.EditMode)
            {
                Vector3 worldPoint = m.MapCameraController.ToWorldPoint(Input.mousePosition);
                // Set when the mouse point can be reached along a road from the current route end;
                // below it decides whether a right click commits the preview or appends the raw
                // mouse point.
                bool occupy = false;

                /// 由于原先存储的点清除不掉(可能是延迟时间未到)
                /// 点变动较为频繁的时候，某个变动没有来得及删除，导致起始点不对
                /// 因此在每次尽量重置起始点
                if (isZero)
                    GameMgr.Get<IMapSystem>().MainRunner.Points.Clear();
                else
                while (GameMgr.Get<IMapSystem>().MainRunner.Points.Count - 1 > GameMgr.Get<IMapSystem>().MainRunner.MaxIndex)
                {
                    // Drops last frame's preview so Points ends at MaxIndex again before a new
                    // preview is appended; for example, with MaxIndex 2 and five points, indices 4
                    // and then 3 are removed.
                    GameMgr.Get<IMapSystem>().MainRunner.Points.RemoveAt(
                        GameMgr.Get<IMapSystem>().MainRunner.Points.Count - 1);
                }

                //检查是否在已有的路径中
                if (GameMgr.Get<IMapSystem>().GetCurrentMap().mapType == MapTypeEnum.Underground)
                {
                    // Underground maps route through the road graph, which can chain several
                    // roads.
                    this.DFSSearchPoint(worldPoint, ref occupy);
                }
                else
                {
                    // Other maps route along a single road only: the first one that holds both the
                    // route end and the mouse point.
                    foreach (MapTrigger trigger in GameMgr.Get<IMapSystem>()
                        .GetAllRoads(MonoSingleton<Data>.Instance.CurrentMap))
                    {
                        if (trigger.Collide is PathCollide collide )
                        {
                            List<Vector2> points = GameMgr.Get<IMapSystem>().GetPathPointList();
                            Vector2 vehiclePosition = GameMgr.Get<IMapSystem>().MainRunner.Position;
                            // The road must contain the vehicle position or, when points exist,
                            // the last point, and it must also contain the mouse point. occupy is
                            // not reset between roads, but the break below ends the loop once it
                            // is set.
                            if(collide.CheckInclude(vehiclePosition) || (points.Count > 0 && collide.CheckInclude(points.Last())))
                            {
                                if (collide.CheckInclude(worldPoint))
                                {
                                    occupy = true;
                                }
                            }
                            if(occupy)
                            {
                                Vector2 start;
                                //情况1 最后一条线段的起始点
                                if (points.Count > 0)
                                {
                                    start = points.Last();
                                    isZero = false;
                                }
                                //情况2 最后一条线段的起始点在单位位置
                                else
                                {
                                    start = vehiclePosition;
                                    // With no points, the preview starts at the vehicle and fills
                                    // an empty list, so isZero tells the next update to clear the
                                    // list rather than trim it.
                                    isZero = true;
                                }
                                // GetPath returns normalized positions along the road, which
                                // GetPosition turns into map points appended after the committed
                                // ones.
                                List<float> trackPoints = this.GetPath(start, worldPoint, collide);
                                for (int i = 0; i < trackPoints.Count; i++)
                                {
                                    float d = trackPoints[i];
                                    points.Add(collide.GetPosition(d));
                                }
                                break;
                            }
                            // Each road that does not match resets the flag; the matching road
                            // sets it and breaks before reaching this line.
                            isZero = false;
                        }

                    }
                }
                // A right-button release commits. When the mouse lies on a reachable road, the
                // preview points just added become committed by moving MaxIndex to the last point;
                // otherwise the mouse point itself is added.
                if (Input.GetMouseButtonUp(1))
                {
                    AudioControl.Instance.PlaySound("Line", 1);
                    // Cleared before committing so that the next update trims to the new MaxIndex
                    // instead of clearing points just committed from the vehicle position.
                    isZero = false;
                    //如果选中了在线段上的点，添加点到这个点，这种情况比较少，不考虑
                    if (occupy)
                    {
                        //不存在空白，添加多余线段
                        GameMgr.Get<IMapSystem>().SetMaxIndex(GameMgr.Get<IMapSystem>().MainRunner, GameMgr.Get<IMapSystem>().GetPathPointList().Count - 1);
                    }
                    else
                    {
                        // Index -1 is passed here, while DragPathPointState passes the dragged
                        // point's index to reposition it.
                        GameMgr.Get<IMapSystem>().AddPathPoint(worldPoint, -1);
                        GameMgr.Get<IMapSystem>().SetMaxIndex(GameMgr.Get<IMapSystem>().MainRunner, GameMgr.Get<IMapSystem>().GetPathPointList().Count - 1);
                    }
                }
            }
        }


        //DFS搜索路径
        private void DFSSearchPoint(Vector2 pos, ref bool occupy)
        {
            //建路径图
            var graph = new Dictionary<MapTrigger, HashSet<MapTrigger>>();
            // Built roads are grouped by the city id at either end; once a route is known to
            // exist, roads sharing a city are linked to each other, so the city acts as a
            // junction.
            var cities = new Dictionary<int, HashSet<MapTrigger>>();
            // head is the road containing the route end and tail the road containing the target;
            // when several roads contain a point, the last one enumerated wins.
            MapTrigger head = null, tail = null;
            //构建路径图
            MapRunner runner = GameMgr.Get<MapSystem>().MainRunner;
            foreach (MapTrigger trigger in GameMgr.Get<IMapSystem>().GetAllRoads(MonoSingleton<Data>.Instance.CurrentMap))
            {
                if (trigger.Collide is PathCollide collide)
                {
                    // Only built roads become graph nodes or candidates for head and tail.
                    if (trigger.TriggerController is TriggerRoad currentTrigger && currentTrigger.IsBuilt())
                    {
                        //作为起点城市的路线，添加边
                        if (currentTrigger.startRoadPoint.roadType == RoadPoint.RoadPointType.City)
                        {
                            if (!cities.ContainsKey(currentTrigger.startRoadPoint.cityID))
                            {
                                cities.Add(currentTrigger.startRoadPoint.cityID, new HashSet<MapTrigger>());
                            }
                            cities[currentTrigger.startRoadPoint.cityID].Add(trigger);
                        }
                        //作为道路连接点
                        else if (currentTrigger.startRoadPoint.roadType == RoadPoint.RoadPointType.Road)
                        {
                            // A road-type endpoint naming another road adds an edge both ways, so
                            // the graph is undirected; the HashSet keeps repeated edges single.
                            MapTrigger startRoadTrigger = GameMgr.Get<IMapSystem>().GetTrigger(currentTrigger.startRoadPoint.roadId);
                            if (!graph.ContainsKey(trigger))
                            {
                                graph.Add(trigger, new HashSet<MapTrigger>());
                            }
                            graph[trigger].Add(startRoadTrigger);
                            if (!graph.ContainsKey(startRoadTrigger))
                            {
                                graph.Add(startRoadTrigger, new HashSet<MapTrigger>());
                            }
                            graph[startRoadTrigger].Add(trigger);
                        }
                        //作为终点城市的路线，添加边
                        if (currentTrigger.endRoadPoint.roadType == RoadPoint.RoadPointType.City)
                        {
                            if (!cities.ContainsKey(currentTrigger.endRoadPoint.cityID))
                            {
                                cities.Add(currentTrigger.endRoadPoint.cityID, new HashSet<MapTrigger>());
                            }
                            cities[currentTrigger.endRoadPoint.cityID].Add(trigger);
                        }
                        //作为道路连接点
                        else if (currentTrigger.endRoadPoint.roadType == RoadPoint.RoadPointType.Road)
                        {
                            MapTrigger endRoadTrigger = GameMgr.Get<IMapSystem>().GetTrigger(currentTrigger.endRoadPoint.roadId);
                            if (!graph.ContainsKey(trigger))
                            {
                                graph.Add(trigger, new HashSet<MapTrigger>());
                            }
                            graph[trigger].Add(endRoadTrigger);
                            if (!graph.ContainsKey(endRoadTrigger))
                            {
                                graph.Add(endRoadTrigger, new HashSet<MapTrigger>());
                            }
                            graph[endRoadTrigger].Add(trigger);
                        }
                        //是否能连接到已有的线路上
                        if (collide.CheckInclude((runner.Points.Count > 0) ? runner.Points.Last() : runner.Position))
                        {
                            head = trigger;
                        }
                        if (collide.CheckInclude(pos))
                        {
                            tail = trigger;
                        }
                    }
                }
            }
            //开始DFS
            if (head != null && tail != null)
            {
                // Finding a road for both points marks the point as on a route before any path is
                // found; occupy is cleared again below if the search finds none.
                occupy = true;
                // 处理城市间的连接
                foreach (var kvp in cities)
                {
                    foreach (MapTrigger trigger in kvp.Value)
                    {
                        if (!graph.ContainsKey(trigger))
                        {
                            // Each road at a city is joined to every other road at that city; for
                            // example, three roads at one city give six directed edges.
                            graph.Add(trigger, new HashSet<MapTrigger>());
                        }
                        foreach (MapTrigger otherTrigger in kvp.Value)
                        {
                            if (trigger != otherTrigger)
                            {
                                graph[trigger].Add(otherTrigger);
                            }
                        }
                    }
                }

                // Iterative depth-first enumeration. stackReduce holds roads still to visit,
                // stackIncrease holds the path from head to the road being visited, adjacent holds
                // the roads each path node pushed, and visited holds roads that are queued or on
                // the path, which are not queued again.
                var visited = new HashSet<MapTrigger>();
                var stackReduce = new Stack<MapTrigger>();
                var stackIncrease = new Stack<MapTrigger>();
                var result = new List<List<MapTrigger>>();
                var adjacent = new Dictionary<MapTrigger, HashSet<MapTrigger>>();
                stackReduce.Push(head);
                visited.Add(head);
                while (stackReduce.Count > 0)
                {
                    var current = stackReduce.Pop();
                    stackIncrease.Push(current);
                    adjacent[current] = new HashSet<MapTrigger>();
                    // 找到结果
                    if (current == tail)
                    {
                        // A Stack enumerates from top to bottom, so the copy lists tail first and
                        // Reverse gives head-to-tail order. The search continues after a hit and
                        // can record further paths.
                        var path = new List<MapTrigger>(stackIncrease);
                        path.Reverse();
                        result.Add(path);
                    }
                    // 找到临近节点
                    if (stackIncrease.Count < 5 && graph.TryGetValue(current, out var neighbors))
                    {
                        // Neighbors are expanded only while the path holds fewer than five roads,
                        // so recorded paths contain at most five roads.
                        foreach (var neighbor in neighbors)
                        {
                            if (!visited.Contains(neighbor))
                            {
                                stackReduce.Push(neighbor);
                                adjacent[current].Add(neighbor);
                                visited.Add(neighbor);
                            }
                        }
                    }
                    // Backtracking: a node that pushed nothing is popped and unmarked, then path
                    // nodes keep popping until the top is the parent of the next queued road. For
                    // example, A pushed B and C, and C finds no new neighbors, so C is popped; A's
                    // set contains B, so popping stops and B is visited as A's child.
                    if (adjacent[stackIncrease.Peek()].Count == 0)
                    {
                        visited.Remove(stackIncrease.Pop());
                        while (stackIncrease.Count > 0 && stackReduce.Count > 0 && !adjacent[stackIncrease.Peek()].Contains(stackReduce.Peek()))
                        {
                            visited.Remove(stackIncrease.Pop());
                        }
                    }
                }
                if (result.Count > 0)
                {
                    List<Vector2> pathList = GameMgr.Get<IMapSystem>().GetPathPointList();
                    // Local function that turns a road sequence into map points, starting at the
                    // current last point or the runner position; it captures pathList, runner and
                    // pos, and sets the isZero field.
                    List<Vector2> GetPathPoints(List<MapTrigger> triggers)
                    {
                        List<Vector2> pointList = new List<Vector2>();
                        Vector2 start;
                        //情况1 最后一条线段的起始点
                        if (pathList.Count > 0)
                        {
                            start = pathList.Last();
                            isZero = false;
                        }
                        //情况2 最后一条线段的起始点在单位位置
                        else
                        {
                            start = runner.Position;
                            isZero = true;
                        }

                        // Single road: trace from the start straight to the target along it.
                        if (triggers.Count == 1)
                        {
                            if (triggers[0].Collide is PathCollide path)
                            {
                                List<float> trackPoints = GetPath(start, pos, path);
                                for (int i = 0; i < trackPoints.Count; i++)
                                {
                                    float d = trackPoints[i];
                                    pointList.Add(path.GetPosition(d));
                                }
                            }
                        }
                        else
                        {
                            for (int i = 0; i < triggers.Count - 1; i++)
                            {
                                //判断是否是城市连接
                                MapTrigger mapTriggerA = triggers[i];
                                MapTrigger mapTriggerB = triggers[i + 1];
                                Vector2 t;
                                if (mapTriggerA.TriggerController is TriggerRoad triggerRoadA && mapTriggerB is {TriggerController: TriggerRoad triggerRoadB })
                                {
                                    if(mapTriggerA.Collide is PathCollide pathA && mapTriggerB is { Collide: PathCollide pathB })
                                    {
                                        // Finds where road A meets road B, either a shared city
                                        // point or a road-type endpoint naming the other road;
                                        // parameter 0 is a road's start and 1 its end. The first
                                        // matching rule wins, and the last two rules take the
                                        // point on road B.
                                        if (triggerRoadA.startRoadPoint.roadType == RoadPoint.RoadPointType.City &&
                                            (triggerRoadA.startRoadPoint == triggerRoadB.startRoadPoint || triggerRoadA.startRoadPoint == triggerRoadB.endRoadPoint))
                                        {
                                            t = pathA.GetPosition(0);
                                        }
                                        else if (triggerRoadA.endRoadPoint.roadType == RoadPoint.RoadPointType.City &&
                                            (triggerRoadA.endRoadPoint == triggerRoadB.startRoadPoint || triggerRoadA.endRoadPoint == triggerRoadB.endRoadPoint))
                                        {
                                            t = pathA.GetPosition(1);
                                        }
                                        else if (triggerRoadA.startRoadPoint.roadType == RoadPoint.RoadPointType.Road &&
                                            mapTriggerB.Id == triggerRoadA.startRoadPoint.roadId)
                                        {
                                            t = pathA.GetPosition(0);
                                        }
                                        else if (triggerRoadA.endRoadPoint.roadType == RoadPoint.RoadPointType.Road &&
                                            mapTriggerB.Id == triggerRoadA.endRoadPoint.roadId)
                                        {
                                            t = pathA.GetPosition(1);
                                        }
                                        else if (triggerRoadB.startRoadPoint.roadType == RoadPoint.RoadPointType.Road &&
                                            mapTriggerA.Id == triggerRoadB.startRoadPoint.roadId)
                                        {
                                            t = pathB.GetPosition(0);
                                        }
                                        else if (triggerRoadB.endRoadPoint.roadType == RoadPoint.RoadPointType.Road &&
                                           mapTriggerA.Id == triggerRoadB.endRoadPoint.roadId)
                                        {
                                            t = pathB.GetPosition(1);
                                        }
                                        else
                                        {
                                            // Consecutive roads on a found path that match none of
                                            // the rules throw here, ending this update.
                                            throw new UnityEngine.Assertions.AssertionException("Assert Failed.",
                                                "Please check road connection.");
                                        }
                                        // The leg along road A runs from the current start to the
                                        // junction, and the junction becomes the start of the next
                                        // leg.
                                        List<float> trackPoints = GetPath(start, t, pathA);
                                        start = t;
                                        for (int j = 0; j < trackPoints.Count; j++)
                                        {
                                            float d = trackPoints[j];
                                            pointList.Add(pathA.GetPosition(d));
                                        }
                                    }
                                }
                            }
                            // The final leg follows the last road from the last junction to the
                            // target.
                            if (triggers.Last().Collide is PathCollide last)
                            {
                                List<float> trackPoints = GetPath(start, pos, last);
                                for (int i = 0; i < trackPoints.Count; i++)
                                {
                                    float d = trackPoints[i];
                                    pointList.Add(last.GetPosition(d));
                                }
                            }
                        }
                        return pointList;
                    }
                    // Each found path is turned into points and measured, and the shortest wins;
                    // on a tie the earlier path stays because the test is strictly less than.
                    List<Vector2> list = GetPathPoints(result[0]);
                    float length = GetPathLength(list);
                    for (int i = 1; i < result.Count; i++)
                    {
                        var path = result[i];
                        List<Vector2> tempList = GetPathPoints(path);
                        float tempLength = GetPathLength(tempList);
                        if (tempLength < length)
                        {
                            length = tempLength;
                            list = tempList;
                        }
                    }
                    //更新位置信息，注意point会返回引用
                    foreach (Vector2 v2 in list)
                        pathList.Add(v2);
                }
                //无法与目标点相连所有线段
                else
                {
                    // Both roads were found but no path of at most five roads joins them, so a
                    // right click adds the raw point instead.
                    occupy = false;
                }
            }
        }

        //计算路径长度
        private float GetPathLength(List<Vector2> points)
        {
            // Sums the straight segment lengths and gives zero for fewer than two points; for
            // example, (0,0), (3,4), (6,8) gives 5 + 5 = 10.
            float result = 0f;
            for (int i = 1; i < points.Count; i++)
            {
                result += Vector2.Distance(points[i - 1], points[i]);
            }
            return result;
        }


        /// <summary>
        /// 获取两点间最近轨迹点
        /// </summary>
        /// <code>
        /// 序列定长为 50 左右（Math.Abs(end - start) / 50） + 2
        /// </code>
        private List<float> GetPath(Vector2 start, Vector2 end, PathCollide path)
        {
            // The total length converts distances along the road into the normalized parameters
            // t/total that GetPosition takes.
            var total = path.GetTotalLength();
            var result1 = 0f;
            var result2 = 0f;
            // Coarse search every 10 units for the parameters nearest start and end. Both begin at
            // 0, a zero-length road leaves them there, and because t stays below total, parameter
            // 1 itself is never chosen.
            for (var t = 0f; t < total; t += 10f)
            {
                if (Vector2.Distance(path.GetPosition(t / total), start) < Vector2.Distance(path.GetPosition(result1), start))
                {
                    result1 = (t) / total;
                }
                if (Vector2.Distance(path.GetPosition(t / total), end) < Vector2.Distance(path.GetPosition(result2), end))
                {
                    result2 = (t) / total;
                }
            }
            List<float> list = new List<float>();
            // Points are laid every 50 units between the two parameters. For example, with total
            // 500 going from 0.1 to 0.5, the loop adds 0.1, 0.2, 0.3 and 0.4 after the starting
            // parameter, and 0.5 closes the list.
            float interval = 50f;
            // A quarter of the road width is the deviation threshold for both refining and
            // thinning.
            float v = path.pathWidth / 4;
            if (result2 > result1)
            {
                list.Add(result1);
                for (float t = result1 * total; t < result2 * total; t += interval)
                {
                    list.Add(t / total);
                }
                list.Add(result2);
                
                //引入额外的控制点，使曲线更加平滑
                for (int i = 0; i < 3; i++)
                {
                    for (int j = 1; j < list.Count; j++)
                    {
                        if (Vector2.Distance(path.GetPosition((list[j] + list[j - 1]) / 2)
                                , (path.GetPosition(list[j]) + path.GetPosition(list[j - 1])) / 2) > v)
                        {
                            // When the curve point halfway between two neighbours lies more than v
                            // from their straight midpoint, the halfway parameter is inserted; the
                            // loop then moves on to the second half of the split.
                            list.Insert(j, (list[j] + list[j - 1]) / 2);
                        }
                    }
                    for (int j = 1; j < list.Count - 1; j++)
                    {
                        if (Vector2.Distance(path.GetPosition(list[j])
                                , (path.GetPosition(list[j + 1]) + path.GetPosition(list[j - 1])) / 2) < v)
                        {
                            // An interior point within v of the midpoint of its neighbours adds
                            // little shape and is removed; j-- re-checks the index that now holds
                            // the next point.
                            list.RemoveAt(j);
                            j--;
                        }
                    }
                }
            }
            else
            {
                list.Add(result1);
                // Same construction stepping backwards when the end lies before the start along
                // the road; if both parameters are equal, the list holds just that parameter
                // twice.
                for (float t = result1 * total; t > result2 * total; t -= interval)
                {
                    list.Add(t / total);
                }
                list.Add(result2);
                for (int i = 0; i < 3; i++)
                {
                    for (int j = 1; j < list.Count; j++)
                    {
                        //                                     中点到中点连成的线   大于道路的距离
                        if (Vector2.Distance(path.GetPosition((list[j] + list[j - 1]) / 2)
                                , (path.GetPosition(list[j]) + path.GetPosition(list[j - 1])) / 2) > v)
                        {
                            list.Insert(j, (list[j] + list[j - 1]) / 2);
                        }
                    }
                    for (int j = 1; j < list.Count - 1; j++)
                    {
                        if (Vector2.Distance(path.GetPosition(list[j])
                                , (path.GetPosition(list[j - 1]) + path.GetPosition(list[j + 1])) / 2) < v)
                        {
                            list.RemoveAt(j);
                            j--;
                        }
                    }
                }
            }
            return list;
        }

        /// <summary>
        /// 获取最近邻点
        /// </summary>
        private Vector2 FindNearClosestPoint(Vector2 pos, PathCollide pathCollide, float division = 10f)
        {
            // Starts from the road's start point and samples every division units, the end
            // included, keeping the closest position; division must be positive or the loop never
            // ends.
            Vector2 closest = pathCollide.GetPosition(0);
            float pathLength = pathCollide.GetTotalLength();
            for (float i = 0; i <= pathLength; i += division)
            {
                Vector2 tempPos = pathCollide.GetPosition(i/ pathLength);
                if (Vector2.Distance(tempPos, pos) < Vector2.Distance(closest, pos))
                {
                    closest = tempPos;
                }
            }
            return closest;
        }

        public override void OnExit(NewMapUIBase mapUI)
        {
            base.OnExit(mapUI);
            NewMapUI m = mapUI as NewMapUI;
            // Cleanup runs only while the handler is still this instance's method, so an exit
            // after another state took the slot leaves that state's handler alone; leftover
            // preview points are then removed so only committed ones remain.
            if (m != null && m.BeginDragPointAction == this.OnBeginDragPoint)
            {
                m.BeginDragPointAction = null;
                //多余线段在脱离状态后清除
                if (isZero)
                    GameMgr.Get<IMapSystem>().MainRunner.Points.Clear();
                else
                while (GameMgr.Get<IMapSystem>().MainRunner.Points.Count - 1 > GameMgr.Get<IMapSystem>().MainRunner.MaxIndex)
                {
                    GameMgr.Get<IMapSystem>().MainRunner.Points.RemoveAt(
                        GameMgr.Get<IMapSystem>().MainRunner.Points.Count - 1);
                }
            }
        }
    }

    /// <summary>
    /// 顶点拖拽的状态机
    /// </summary>
    public class DragPathPointState : NewMapUIState
    {
        // 当前拖拽的点的索引
        private int _index;

        private NewMapUI _mapUI;

        public override void OnEnter(NewMapUIBase mapUI)
        {
            base.OnEnter(mapUI);

            this._mapUI = mapUI as NewMapUI;
            // ChangeTo runs this before returning, so OnBeginDrag is called afterwards with the
            // index.
            this._mapUI.EndDragPointAction = this.OnEndDragPoint;

        }

        /// <summary>
        /// Until this is called, _index is 0, so updates would move the first point.
        /// </summary>
        public void OnBeginDrag(int index)
        {
            this._index = index;
        }

        private void OnEndDragPoint(Transform obj)
        {
            // Returns to path planning; the new state's OnEnter resets MaxIndex to the last point.
            this._mapUI.ChangeTo<NewMapUIState.NewPathPointState>(null);
        }

        public override void OnUpdate(NewMapUIBase mapUI)
        {
            base.OnUpdate(mapUI);
            NewMapUI m = mapUI as NewMapUI;
            if (m != null && m.EditMode)
            {
                // Each frame in edit mode, the dragged point is moved to the mouse's world
                // position.
                Vector3 position = m.MapCameraController.ToWorldPoint(Input.mousePosition);
                //更新顶点位置
                GameMgr.Get<IMapSystem>().AddPathPoint(position, this._index);
            }

        }

        public override void OnExit(NewMapUIBase mapUI)
        {
            base.OnExit(mapUI);
            NewMapUI m = mapUI as NewMapUI;
            // Clears the handler only if it still belongs to this instance.
            if (m != null && m.EndDragPointAction == this.OnEndDragPoint)
            {
                m.EndDragPointAction = null;
            }
        }
    }

}
