/*
 * Turns a map trigger into a city: when the player enters, the city is recorded as current in the
 * state-scene manager and the enter-city prompt is shown; when the player leaves, that record is
 * cleared only if it still names this city. Name, description and region type are all read from
 * the serialized CityData.
 */
using System;
using Newtonsoft.Json;
using UnityEngine;

/// <summary>
///     城市：地图上的一座城市，玩家进入其范围即抵达该城市
/// </summary>
[Serializable]
[EditorName("城市")]
public class TriggerCity : MapTriggerController
{
    [Header("城市数据")] [SerializeField] public CityData City = new CityData();

    /// <summary>
    ///     城市ID（即City.CityId）
    /// </summary>
    [JsonIgnore]
    public int CityId
    {
        // JsonIgnore keeps this proxy out of JSON, since City already carries the same ID.
        get { return City.CityId; }
        set { City.CityId = value; }
    }

    public override void OnInit(MapSystem.MapCentext context, MapTrigger trigger)
    {
        base.OnInit(context, trigger);
        AddPlayerListener(TriggerAction.OnEnter, OnEnter);
        AddPlayerListener(TriggerAction.OnExit, OnExit);
    }

    /// <summary>
    ///     抵达城市：记为当前可进入的城市并进入
    /// </summary>
    private void OnEnter(MapSystem.MapCentext context, MapRunner runner)
    {
        GameMgr.Get<IStateSceneManager>().SetCityId(CityId);
        GameMgr.Get<ICityManager>().ShowEnterCity(CityId, false);
    }

    /// <summary>
    ///     驶出城市范围
    /// </summary>
    private void OnExit(MapSystem.MapCentext context, MapRunner runner)
    {
        // The check keeps leaving one city from wiping a different city that was recorded after
        // it.
        if (GameMgr.Get<IStateSceneManager>().GetCityId() == CityId)
        {
            GameMgr.Get<IStateSceneManager>().SetCityId(0);
        }
    }

    public override string GetName(string OrinName)
    {
        return City.CityName;
    }

    public override string GetDescription()
    {
        return City.CityDescrition;
    }

    public override string GetRegionType()
    {
        return City.AppearanceName;
    }
}
