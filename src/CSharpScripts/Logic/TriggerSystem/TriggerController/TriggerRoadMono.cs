/*
 * On Start, in edit mode too, sets the road's appearance to RoadArea and its state to Built. It
 * then adds the Road, CanCamp, PowerPlus=1 and Power=100 entries when they are missing, and
 * existing entries are not overwritten.
 */
using System.Collections.Generic;
using UnityEngine;

[EditorName("道路参数")]
[ExecuteInEditMode]
public class TriggerRoadMono : TypeMono<TriggerRoad>
{
    void Start()
    {
        Data.AppearanceName = "RoadArea";
        Data.buildingState = TriggerRoad.BuildingState.Built;
        if(Data.Infos== null)
        {
            Data.Infos = new List<HeapKeyValue>();
        }
        // An existing Subway entry counts here, so Road is not added beside it.
        if (!Data.Infos.Contains(e=>e.Name=="Road"|| e.Name == "Subway"))
        {
            Data.Infos.Add(new HeapKeyValue { Name = "Road", Value = 1 });
        }
        if (!Data.Infos.Contains(e => e.Name == "CanCamp"))
        {
            Data.Infos.Add(new HeapKeyValue { Name = "CanCamp", Value = 1 });
        }
        if (!Data.Infos.Contains(e => e.Name == "PowerPlus"))
        {
            Data.Infos.Add(new HeapKeyValue { Name = "PowerPlus", Value = 1 });
        }
        if (!Data.Infos.Contains(e => e.Name == "Power"))
        {
            Data.Infos.Add(new HeapKeyValue { Name = "Power", Value = 100 });
        }
    }
}
