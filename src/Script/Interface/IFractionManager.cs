/*
 * Interface for the player's fraction membership, fraction names and attitudes, city controllers
 * and influence shares, fraction news, and the BuyStop payment hook.
 */
using System;
using System.Collections.Generic;

public interface IFractionManager
{
    FractionData fractionData();

    // 玩家所属派系，-1 为无
    int GetCurrentFraction();
    void ParticipantFraction(string fractionId);
    void LeaveFraction();

    string GetFractionName(string fractionId);
    int GetFractionAttitude(string fractionId);
    void ChangeFractionFriendly(string fractionId, int value, bool hint = true);

    // 城市的控制派系
    string GetCurrentCityController(CityData city);
    string GetCurrentCityController(int cityId, int mapId = -1);
    bool CheckCurrentCityFractionOrder(string order);

    // 城市中各派系的影响力
    void GetFractionInfectionPercentage(CityData city, out Dictionary<string, float> percentages);
    void ChangeFractionInfection(CityData city, string fractionId, int value, bool hint = true);
    int GetInfluencePoint(CityData city, int fractionId);

    void GetFractionNews();
    /// <summary>
    /// BuyStop receives a price and a buy flag, plus separate paidByOthers and pay callbacks.
    /// </summary>
    void BuyStop(int price, bool isBuy, Action paidByOthers, Action pay);
}
