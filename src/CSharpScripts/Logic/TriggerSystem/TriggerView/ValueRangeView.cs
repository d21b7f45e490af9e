/*
 * The view for region triggers. It loads the prefab named by the region's AppearanceName, and when
 * enabled it places itself from a circle or path collide. Each Update hides it while the region is
 * Disabled.
 */
using IxraTor.Core;
using IxraTor.Pool;
using Resource;
using UnityEngine;

public class ValueRangeView : MapTriggerView
{
    public override string ResourcePath { get; set; } = $"Prefabs/MapSystem/InfectedArea";
    MapTrigger _mapTrigger;

    public override void Init(MapSystem.MapCentext context, MapTrigger mapTrigger, MapTriggerController actionBase)
    {
        base.Init(context, mapTrigger, actionBase);
        _mapTrigger = mapTrigger;
        if (actionBase is TriggerRegion triggerRegion)
        {
            ResourcePath = $"Prefabs/MapSystem/" + triggerRegion.AppearanceName;

        }

    }
    public override void OnEnable()
    {
        if (_mapTrigger.Collide is CircleCollide circleCollide)
        {
            transform.position = circleCollide.Position;
            // For a circle, the view sits at its center and scales uniformly by its radius.
            transform.localScale = Vector3.one * circleCollide.Radius;
        }else if (_mapTrigger.Collide is PathCollide pathCollide)
        {
            // A path builds its mesh from the path itself, so the transform stays at the origin
            // with unit scale.
            transform.position = Vector3.zero;
            transform.localScale = new Vector3(1f, 1f, 1f);
            pathCollide.GetMesh(transform.GetComponentInChildren<MeshFilter>());
            transform.GetComponentInChildren<MeshRenderer>().sortingOrder = 2;
        }
    }

    public override void Update()
    {
        base.Update();

        if (_mapTrigger.TriggerController is TriggerRegion triggerRegion)
        {

            transform.gameObject.SetActive(!triggerRegion.Disabled);
        }
    }
}
