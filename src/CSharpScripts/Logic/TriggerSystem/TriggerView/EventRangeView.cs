/*
 * Places an event area's prefab on the map at the trigger's collide position, scaled by the radius
 * when the collide is a circle. Place runs again every Update, so the view of a moving area
 * follows it. A TriggerPlayerEvent with a non-empty AppearanceName swaps in that prefab path.
 */
using UnityEngine;

/// <summary>
/// 事件区域（玩家触发事件、任务区域）的地图显示：圆形区域按位置和半径摆放，可移动区域随之移动
/// </summary>
public class EventRangeView : MapTriggerView
{
    public override string ResourcePath { get; set; } = "Prefabs/MapSystem/EventArea";
    MapTrigger _mapTrigger;

    public override void Init(MapSystem.MapCentext context, MapTrigger mapTrigger, MapTriggerController actionBase)
    {
        base.Init(context, mapTrigger, actionBase);
        _mapTrigger = mapTrigger;
        if (actionBase is TriggerPlayerEvent playerEvent && !string.IsNullOrEmpty(playerEvent.AppearanceName))
        {
            // Changed in Init, before the resource is loaded from ResourcePath.
            ResourcePath = "Prefabs/MapSystem/" + playerEvent.AppearanceName;
        }
    }

    public override void OnEnable()
    {
        Place();
    }

    public override void Update()
    {
        base.Update();
        Place();
    }

    private void Place()
    {
        // Skips placement while there is no transform yet or the trigger has no collide.
        if (transform == null || _mapTrigger.Collide == null)
        {
            return;
        }
        transform.position = _mapTrigger.Collide.Position;
        if (_mapTrigger.Collide is CircleCollide circleCollide)
        {
            // Uniform scale equals Radius; radius 3 gives a scale of (3,3,3).
            transform.localScale = Vector3.one * circleCollide.Radius;
        }
    }
}
