/*
 * Declares the internal contract for managing the player's own cities: lookups by city id, often
 * with a map id, plus resource, building, population, item, staffing, job and trade operations,
 * and three debug hooks. Being internal, it is only visible inside its own assembly.
 */
using UnityEngine;
internal interface ISelfCityManager
{
    CurrentSelfCityData GetAllSelfcity();
    void UpdateCityData(CityData t, int mapID);
    SelfCity GetCityData(int cityID, int MapID);
    CityData GetCityBySelf(SelfCity selfCity);
    /// <summary>
    /// This overload also returns the matching city id, as a string, through cityID.
    /// </summary>
    CityData GetCityBySelf(SelfCity selfCity, out string cityID);
    float GetAttackRate(SelfCity SC);
    void ChangeCityResource(CityData cityData, int Cost, int Type);
    void UpgradeBuilding(int cityID, int mapID, string BuildingName);
    int GetBuildingLevel(int cityID, string BuildingName);
    int GetCityProsperity(int cityID);
    /// <summary>
    /// Prosperity and item-count lookups come in overloads with and without a map id.
    /// </summary>
    int GetCityProsperity(int cityID, int mapID);
    int GetCityMaxPeople(int cityID, int mapID);
    int GetCityPeopleCurrentCount(int cityID, int mapID);
    string CargoSituation(int cityID);
    /// <summary>
    /// IsFull is an out result that every implementation must assign; type defaults to "Objects"
    /// and args to null when callers omit them.
    /// </summary>
    void ExchangeItems(int cityid, int ItemID, int Count, out bool IsFull, string type = "Objects", object args = null);
    Items GetItemsInSelfCity(int cityID, int ID);
    int TryGetItemCount(int cityID, int ID);
    int TryGetItemCount(int cityID, int mapID, int ID);
    string NextOutputTime();
    void ChangePeople(int cityID, CityJob job, Personal p);
    /// <summary>
    /// toCar defaults to true when omitted.
    /// </summary>
    void FirePeople(int cityID, int mapId, CityJob job, bool toCar = true);
    void GenerateTradeCities(CityData cityData, SelfCity selfCity, int mapID);
    /// <summary>
    /// Hint defaults to true, while IsCheck must always be passed explicitly.
    /// </summary>
    bool SignCity(CityData SelfCityData, CityData TradeCityData, int MapID, bool IsCheck, bool Hint = true);
    int GetTradePrice(string ID, float Distance);
    void ChangeJobCraft(CityJob job, int id, System.Action callback);
    void ChangeJob(CityJob job, string data, System.Action callback);
    void LogSelfCities_Debug();
    void AttackOnCity_Debug();
    void CavaranToCity_Debug();
}
