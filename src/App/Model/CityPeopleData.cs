using System;
using System.Collections.Generic;

/// <summary>
/// 城市人物数据
/// </summary>
[Serializable]
public class CityPeopleData : GameDataBase
{
    /// <summary>
    /// 留在各城市的人物，键为“地图ID_城市ID”
    /// </summary>
    public Dictionary<string, List<Personal>> CityPeopleLeaves = new Dictionary<string, List<Personal>>();

    /// <summary>
    /// 人物委托的任务，键为人物ID
    /// </summary>
    public Dictionary<int, Mission> PeopleMissionPairs = new Dictionary<int, Mission>();

    /// <summary>
    /// 各城市已雇佣的人数，键为城市ID
    /// </summary>
    public Dictionary<int, int> HairedCityData = new Dictionary<int, int>();

    /// <summary>
    /// 各城市酒馆里的人物，键为“地图ID_城市ID”
    /// </summary>
    public Dictionary<string, CityPeole> CityPeoples = new Dictionary<string, CityPeole>();

    /// <summary>
    /// 各城市街上居民的形象，键为“地图ID_城市ID”
    /// </summary>
    public Dictionary<string, CityPeopleSeed> CityPeopleSeeds = new Dictionary<string, CityPeopleSeed>();
}
