/*
 * A region that also carries a road's build points, its end points, its builder and its build
 * state. Each point keeps its material need, its stock so far, its timers and its own state.
 * IsBuilt checks the points, and the player event tooltip reads them by index.
 */
using System;
using System.Collections.Generic;
using System.Xml.Serialization;
using IxraTor.Utilities;
using UnityEngine;

[Serializable]
[EditorName("道路参数")]
public class TriggerRoad : TriggerRegion
{
    [Serializable]
    public class BuildPoint
    {
        public BuildingState buildingState;
        public float pos;
        public StockInfo itemNeed;
        public int triggerID;
        [HideInInspector] public StockInfo stock;
        public GameDateTime currentTime;
        public GameDateTime duration;
        /// <summary>
        /// A new point starts as NotBuild, with an empty stock and a triggerID of -1.
        /// </summary>
        public BuildPoint(float pos, StockInfo itemNeed)
        {
            buildingState = BuildingState.NotBuild;
            this.pos = pos;
            stock = new StockInfo();
            this.itemNeed = itemNeed;
            this.triggerID = -1;
        }
    }
    public RoadPoint startRoadPoint;
    public RoadPoint endRoadPoint;
    public BuildingState buildingState;
    public int builderCityID;
    public int builderMapID;
    public bool canDemolish;
    public int mapID;
    public List<BuildPoint> buildPoints = new List<BuildPoint>();
    public override void OnInit(MapSystem.MapCentext context, MapTrigger trigger)
    {
        base.OnInit(context, trigger);
    

    }
    /// <summary>
    /// This is true only when every point is Built, and also when the list is empty. The road-level
    /// buildingState is not checked.
    /// </summary>
    public bool IsBuilt()
    {
        foreach (var item in buildPoints)
        {
            if(item.buildingState != BuildingState.Built)
            {
                return false;
            }
            
        }
        return true;
    }
    public enum BuildingState
    {
        Planning,
        NotBuild,
        UnderBuilding,
        Built
    }
}
