/*
 * Conditions on map connectivity and on the player's current location. CheckRoadExist may first
 * set a task target city, then scans every road trigger on a map for a built road joining two
 * cities in either direction. CurrentCityID and CurrentMapAndCityID compare the city manager's
 * current city, and the latter also requires the given map to be known and current. Descriptions
 * prefer names from the map and city managers and fall back to raw ids.
 */
using System.Collections.Generic;
using IxraTor.Core;
using IxraTor.Utilities;
using UnityEngine;
using UnityEngine.Events;

namespace EventLogicSystem
{
    public class CheckRoadExist : BaseFunc
    {
        protected override int GetParams(out List<ParamDefinition> list)
        {
            var l = new List<ParamDefinition>();
            l.Add(new ParamDefinition("地图ID", typeof(int), 0));
            l.Add(new ParamDefinition("城市1ID", typeof(int), 0));
            l.Add(new ParamDefinition("城市2ID", typeof(int), 0));
            l.Add(new ParamDefinition("只用作条件判断", typeof(bool), false));
            list = l;
            return 0;
        }

        public override bool Run(EventContext context, List<ParamInfo> list)
        {
            // Unless the fourth parameter marks this as a pure condition, a task with no target
            // city gets the second city (list[2]) as its target. The road check below runs either
            // way.
            if (!GameMgr.Get<ITaskManager>().TryGetTaskCity(context.TemplateId, out var id)
                && !(bool) list[3].Value)
            {
                GameMgr.Get<ITaskManager>().SetTaskTargetCity(context.TemplateId, (int) list[2].Value);
            }
            
            // Only TriggerRoad controllers are considered, and only the Built state counts. For
            // cities 3 and 7, a built road from 7 to 3 matches, while an unbuilt road between them
            // does not and the scan goes on.
            foreach (var item in GameMgr.Get<IMapSystem>().GetAllRoads((int) list[0].Value))
            {
                if (item.TriggerController is TriggerRoad road)
                {
                    int RoadStartId = road.startRoadPoint.cityID;
                    int RoadEndId = road.endRoadPoint.cityID;
                    if ((RoadStartId == (int) list[1].Value && RoadEndId == (int) list[2].Value) ||
                        (RoadStartId == (int) list[2].Value && RoadEndId == (int) list[1].Value))
                    {
                        if (road.buildingState == TriggerRoad.BuildingState.Built)
                        {
                            return true;
                        }
                    }
                }
            }

            return false;
        }

        public override string GetItemName()
        {
            return "判断/任务/判断两座城市之间有没有路";
        }

        public override string GetDescription(EventContext context, List<ParamInfo> list)
        {
            // Names are looked up only when GameMgr is enabled and the map id exists. If either
            // city is not found, the map name is still shown, with raw city ids.
            if (GameMgr.Enable && GameMgr.Get<IMapSystem>().AllMapDatas().ContainsKey((int) list[0].Value))
            {
                
                if (GameMgr.Get<ICityManager>().FindCity((int) list[1].Value, (int) list[0].Value, out var city1) &&
                    GameMgr.Get<ICityManager>().FindCity((int) list[2].Value, (int) list[0].Value, out var city2))
                {
                    return $"在" +  GameMgr.Get<IMapSystem>().AllMapDatas()[(int) list[0].Value].mapName + $"修建一条连通 {city1.CityName} 与 {city2.CityName} 的道路";
                }
                else
                {
                    return $"在{GameMgr.Get<IMapSystem>().AllMapDatas()[(int) list[0].Value].mapName}修建一条连通 ID{(int) list[1].Value} 与ID{(int) list[2].Value}城市的道路";
                }
            }

            return $"在ID为{(int) list[0].Value}的地图修建一条连通 ID{(int) list[1].Value} 与ID{(int) list[2].Value}城市的道路";
        }
    }

    public class CurrentCityID : BaseFunc
    {
        protected override int GetParams(out List<ParamDefinition> list)
        {
            var l = new List<ParamDefinition>();
            l.Add(new ParamDefinition("城市ID", typeof(int), 0));
            list = l;
            return 0;
        }

        public override bool Run(EventContext context, List<ParamInfo> list)
        {
            // Without a current city the condition is false, whatever the id parameter holds.
            if (GameMgr.Get<ICityManager>().TryGetCurrent(out var curCity))
            {
                if ((int) list[0].Value== curCity.CityId)
                {
                    return true;
                }
            }

            return false;
        }

        public override string GetItemName()
        {
            return "判断/任务/城市ID";
        }

        public override string GetDescription(EventContext context, List<ParamInfo> list)
        {
            if (Application.isPlaying)
            {
                // The find result is not checked, so in play mode the id is expected to resolve to
                // a city.
                GameMgr.Get<ICityManager>().FindCity((int) list[0].Value, out var city);
                return Localization.Instance.Format("EventFunc_CurrentCity", city.CityName);
            }

            return $"当前城市ID为{list[0].Value}";
        }
    }

    public class CurrentMapAndCityID : BaseFunc
    {
        protected override int GetParams(out List<ParamDefinition> list)
        {
            var l = new List<ParamDefinition>();
            l.Add(new ParamDefinition("城市ID", typeof(int), 0));
            l.Add(new ParamDefinition("地图ID", typeof(int), 0));
            list = l;
            return 0;
        }

        public override bool Run(EventContext context, List<ParamInfo> list)
        {
            // The checks short-circuit in order: a map id unknown to the map system, or not equal
            // to the current map, stops before the current city is queried.
            if (GameMgr.Get<IMapSystem>().AllMapDatas().ContainsKey((int) list[1].Value) &&
                (int) list[1].Value == IxraTor.Utilities.MonoSingleton<App.Common.Data>.Instance.CurrentMap &&
                GameMgr.Get<ICityManager>().TryGetCurrent(out var curCity))
            {
                if ((int) list[0].Value== curCity.CityId)
                {
                    return true;
                }
            }

            return false;
        }

        public override string GetItemName()
        {
            return "判断/任务/地图和城市ID";
        }

        public override string GetDescription(EventContext context, List<ParamInfo> list)
        {
            if (Application.isPlaying)
            {
                // In play mode this indexes AllMapDatas directly, so the map id is expected to
                // exist there.
                GameMgr.Get<ICityManager>().FindCity((int) list[0].Value,(int) list[1].Value, out var city);
                
                return Localization.Instance.Format("EventFunc_CurrentCity_Map", GameMgr.Get<IMapSystem>().AllMapDatas()[(int) list[1].Value].mapName,city.CityName);
            }

            return $"当前位于MapID为{(int) list[1].Value}的{(int) list[0].Value}";
        }
    }
}
