/// <summary>
/// Interface for per-city markets addressed by city id and an optional map id. It covers buy and
/// sell price queries for goods counts, payments with a bargain rate, trades between a self city
/// and a trade city, money purchase and GetRamLackEvent.
/// </summary>
public interface IMarketManager
{
    void InitMarket();
    Market GetMarket(int cityId, int mapId = -1);
    bool TryGetMarket(int cityId, int mapId, out Market market);

    float GetPrice(int goodsId, int goodsCount, int changeCount, bool isBuy);
    float GetPrice(int cityId, int mapId, int goodsId, int goodsCount, int changeCount, bool isBuy);

    void Pay(int cityId, int goodsId, int count, float singlePrice, bool isBuy, float barginRate);
    void PaidByOthers(int cityId, int goodsId, int count, float singlePrice, bool isBuy);
    void SelfCityPay(int selfCityId, int tradeCityId, int mapId, int goodsId, int count, float singlePrice, bool isBuy, float barginRate);
    void BuyMoney(int money, int gear);

    void GetRamLackEvent();
}
