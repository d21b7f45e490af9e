/*
 * Shows a road build point on the map and hides it once the matching build point on its road
 * reports Built. Position and circle scale are set once in OnEnable. Each Update looks up the road
 * trigger from the player event's EnterParams and sets the object's active state from the result.
 */
using UnityEngine;

/// <summary>
///     修路点的显示：位于道路上的建造点，该段建成后隐藏
/// </summary>
public class RoadPointView : MapTriggerView
{
    public override string ResourcePath { get; set; } = "Prefabs/MapSystem/RoadBuildPoint";

    private MapTrigger _mapTrigger;
    private TriggerPlayerEvent _playerEvent;

    public override void Init(MapSystem.MapCentext context, MapTrigger mapTrigger, MapTriggerController actionBase)
    {
        base.Init(context, mapTrigger, actionBase);
        _mapTrigger = mapTrigger;
        // For any other controller type _playerEvent stays null, so IsBuilt reports false and the
        // point stays visible.
        _playerEvent = actionBase as TriggerPlayerEvent;
        if (_playerEvent != null && !string.IsNullOrEmpty(_playerEvent.AppearanceName))
        {
            ResourcePath = "Prefabs/MapSystem/" + _playerEvent.AppearanceName;
        }
    }

    public override void OnEnable()
    {
        transform.position = _mapTrigger.Collide.Position;
        if (_mapTrigger.Collide is CircleCollide circleCollide)
        {
            transform.localScale = Vector3.one * circleCollide.Radius;
        }
    }

    public override void Update()
    {
        base.Update();
        // Active only while IsBuilt is false.
        transform.gameObject.SetActive(!IsBuilt());
    }

    /// <summary>
    ///     参数：0，道路TriggerID，建造点序号，地图ID
    /// </summary>
    private bool IsBuilt()
    {
        // Fewer than four parameters cannot name a road, build point and map, so the point counts
        // as not built.
        if (_playerEvent == null || _playerEvent.EnterParams == null || _playerEvent.EnterParams.Count < 4)
        {
            return false;
        }

        // Index 1 holds the road TriggerID and index 3 the map ID, following the layout in the
        // summary above.
        var roadTrigger = GameMgr.Get<IMapSystem>().GetTrigger(_playerEvent.EnterParams[1], _playerEvent.EnterParams[3]);
        if (roadTrigger == null || !(roadTrigger.TriggerController is TriggerRoad road))
        {
            return false;
        }

        int index = _playerEvent.EnterParams[2];
        // An index out of range counts as not built; index 5 on a road with 3 build points returns
        // false.
        return index >= 0 && index < road.buildPoints.Count &&
               road.buildPoints[index].buildingState == TriggerRoad.BuildingState.Built;
    }
}
