/*
 * Declares the map system's operations: the main runner, map data and context, starting and
 * stopping driving together with time, path points and highlights, and trigger search, creation
 * and removal. It also covers city and trigger positions and road building with cost and reward
 * calculation.
 */
using System;
using System.Collections.Generic;
using UnityEngine;

public interface IMapSystem
{
    MapRunner MainRunner { get; }
    Dictionary<int, MapData> AllMapDatas();
    MapData GetCurrentMap();
    MapSystem.MapCentext Context { get; }
    void ResetPath();
    void RegisterHighLight(Predicate<MapTrigger> checkId);
    List<int> GetHighLightList(List<int> outputList = null);
    List<Vector2> GetPathPointList();
    /// <summary>
    /// GameTimer calls this when a callback halts the running clock, so driving and time stop
    /// together.
    /// </summary>
    void BeginDriveAndTime();
    void StopDriveAndTime();
    bool FindTrigger(Predicate<MapTrigger> func, float dis, List<MapTrigger> outputList = null);
    /// <summary>
    /// Unlike the overload above, this one takes an explicit origin position and map id.
    /// </summary>
    bool FindTrigger(Vector2 originPos, int mapId, Predicate<MapTrigger> func, float dis, List<MapTrigger> outputList = null);
    float GetDisance(int triggerId);
    float GetDisance(int triggerId, int triggerId2);
    void UpdateMainRunner();
    List<MapTrigger> GetTriggersFromPoint(Vector2 point, List<MapTrigger> output = null);
    void AddPathPoint(Vector2 pos, int index = -1);
    void SetMaxIndex(MapRunner mapRunner, int index);
    bool EnableRegion(string regionName, bool enable);
    void SetMainSpeed(float v);
    void AddEventRegion(int tid, Vector2 position, float size = 20f);
    void AddRunnerEventRegion(int tid, Vector2 position, float size, float speed, float radius, int runtime, int stoptime);
    bool CheckOrCreateTaskRegion(out int triggerID, int tid, Vector2 startPos, float dis, float size = 20f, string regionName = "");
    bool CheckOrCreateTaskRegion(out int triggerID, int tid, Vector2 startPos, float dis, float size = 20f, Predicate<MapTrigger> condition = null);
    bool CheckOrCreateTaskRegionInSpecificPosition(int mapId, int taskId, float posX, float posY, out int triggerId, float size = 20f);
    Vector2 GetRandomTargetPosition(Vector2 start, float dis, Predicate<MapTrigger> condition = null);
    bool RemoveTrigger(int triggerId, int mapId = -1);
    MapTrigger GetTrigger(int triggerId, int mapID = -1);
    Vector2 GotoCity(int cityId);
    Vector2 GetCityPos(int cityId);
    Vector2 GetCityPos(int mapId, int cityId);
    Vector2 GetTriggerPos(int mapId, int triggerId);
    void ExpandAllInffectedAreas(float Rate);
    List<MapTrigger> GetAllRoads(int mapId);
    bool AddRoad(int mapId, int cityId, int order, string name, RoadPoint startPoint, RoadPoint endPoint, out MapTrigger trigger);
    void RemoveRoad(int mapId, int triggerId);
    StockInfo CalRoadCost(int mapId, int triggerId, out List<KeyValuePair<string, bool>> terrians);
    void ConfirmRoadBuild(int mapId, int cityID, int triggerId);
    bool BuildRoadPoint(int mapId, int triggerId, int index);
    void RefreshRoad(int mapId, int triggerId);
    int CalRoadPoliticsCost(int mapId, int triggerId);
    int CalRoadPoliticsReward(int mapId, int triggerId);
    int CalLinkScale(int mapId, int triggerId, out HashSet<MapSystem.LinkedCity> linkedCities);
}
