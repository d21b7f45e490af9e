/// <summary>
/// City services reached through an interface: finding cities by ID, optionally on a given map,
/// ranking them by distance, reading or setting their modules, entering and leaving a city,
/// exchanging items, and totaling store weight against its limit. Lookups return a bool and pass
/// their result through an out parameter.
/// </summary>
public interface ICityManager
{
    int GetCityId();
    void SetCityModule(int cityId, CityModule cityModule);
    bool FindCity(int cityId, out CityData city);
    bool FindCity(int cityId, int mapId, out CityData city);
    bool GetCityDistance(int cityId, out float dis);
    bool GetCityByDistanceSort(int closeIndex, int farIndex, out int cityId);
    bool TryGetCurrent(out CityData city);
    bool TryGetCityModule<T>(int cityId, out T cityModule) where T : CityModule;
    bool TryGetCityModule<T>(int cityId, int MapID, out T cityModule) where T : CityModule;
    void ShowEnterCity(int id, bool ignore);
    void ExchangeItems(int cityid, int ItemID, int Count, out bool IsFull, string type = "Objects", object args = null);
    int GetWeightLimit(int cityID, int mapID = -1);
    int CountTotalWeight(int cityID, int mapID = -1);
    void UpdateCityStore(int cityID);
    void ShowExitCity();
    bool CityContainsBaseCommand(int cityId, string commandName);
}
