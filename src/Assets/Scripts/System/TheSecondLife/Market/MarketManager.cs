/*
 * Keeps one Market per city and map, each built from every Shop table row with a per-city normal
 * stock and reference price. A repeating timer calls Restock, which moves stock and bank money
 * part of the way back toward normal and ends expired rumor shortages. GetPrice averages a
 * per-unit price that rises as stock falls. Pay, PaidByOthers and SelfCityPay validate through
 * CheckMarket, move goods and money on the buyer's side, then apply Trade to the market.
 * GetRamLackEvent makes one item in another city scarce until a deadline.
 */
using System.Collections.Generic;
using App.Common;
using IxraTor.Core;
using IxraTor.Utilities;
using UnityEngine;
using Random = UnityEngine.Random;

/// <summary>
/// 市场管理：各城市市场的商品、库存、价格与城市银行，玩家和自建城商队在市场中的买卖
/// 商品为Shop表的一行（Goods.Id为Shop表的键），Goods.Price为该城的参考价，Goods.Purchase为该城平时的库存（进货的目标）
/// </summary>
public class MarketManager : LogicModuleBase, IMarketManager
{
    #region 常量

    /// <summary>
    /// 货币（齿轮）的物品ID
    /// </summary>
    private const int MoneyId = 1006;

    /// <summary>
    /// 单价相对参考价的上下限：库存为零时最高，库存为平时的1.5倍以上时最低
    /// </summary>
    private const float MaxPriceRate = 2f;
    /// <summary>
    /// With MaxPriceRate this bounds UnitPrice's multiplier, which is 2 at stock 0, 1 at normal
    /// stock and 0.5 at 1.5 times normal.
    /// </summary>
    private const float MinPriceRate = 0.5f;

    /// <summary>
    /// 市场收购价相对售价的比例
    /// </summary>
    private const float SellRate = 0.8f;

    /// <summary>
    /// 紧缺商品：平时库存与参考价的倍数
    /// </summary>
    private const float LackStockRate = 0.3f;
    /// <summary>
    /// Used in SetNormal and GetRamLackEvent: normal stock 100 becomes 30 and table price 40
    /// becomes 60.
    /// </summary>
    private const float LackPriceRate = 1.5f;

    /// <summary>
    /// 特产商品：平时库存与参考价的倍数
    /// </summary>
    private const float SpecialStockRate = 2f;
    /// <summary>
    /// Normal stock 100 becomes 200 and price 40 becomes 28; lack takes precedence, so an item is
    /// never both.
    /// </summary>
    private const float SpecialPriceRate = 0.7f;

    /// <summary>
    /// 砍价（抬价）成功时总价的变化
    /// </summary>
    private const float BargainRate = 0.1f;

    /// <summary>
    /// 每次进货补上与平时库存（存款）差额的比例
    /// </summary>
    private const float RestockRate = 0.25f;

    /// <summary>
    /// 酒馆传闻中的紧缺持续的天数
    /// </summary>
    private const int RumorLackDays = 7;

    /// <summary>
    /// 没有期限（与Goods.time的默认值相同）
    /// </summary>
    private static readonly GameDateTime Never = GameDateTime.ByMinutes(99999999);

    #endregion

    /// <summary>
    /// Saved state; Markets maps "map_city" keys to markets and is obtained through RegisterData in
    /// Init.
    /// </summary>
    private MarketData _marketData;

    public override void Init()
    {
        base.Init();
        RegisterData(out _marketData);
        // Restock is registered to repeat at the interval given by the UpdateShop value, read as
        // minutes.
        GameMgr.Get<IGameTimer>().RegisterTimeRepeat(Restock,
            GameDateTime.ByMinutes(MonoSingleton<Data>.Instance.TableAgent.GetInt("Base", "UpdateShop", "Value")), GameTimerFuncTag.Default);
    }

    #region 市场

    private static string Key(int cityId, int mapId)
    {
        // Map first, then city: map 2 and city 15 give "2_15". Splitting callers read index 0 as
        // the map and index 1 as the city.
        return mapId + "_" + cityId;
    }

    /// <summary>
    /// 刷新商店：重新生成已有的市场与当前地图上所有城市的市场
    /// </summary>
    public void InitMarket()
    {
        int currentMap = MonoSingleton<Data>.Instance.CurrentMap;
        // Starts from every existing key, so markets on other maps are regenerated too, then adds
        // each city on the current map.
        var keys = new HashSet<string>(_marketData.Markets.Keys);
        foreach (MapTrigger trigger in GameMgr.Get<IMapSystem>().GetCurrentMap().TriggerList)
        {
            if (trigger.TriggerController is TriggerCity city)
            {
                keys.Add(Key(city.CityId, currentMap));
            }
        }
        foreach (string key in keys)
        {
            string[] ids = key.Split('_');
            // Each market in the set is replaced by a freshly generated one, losing its stock,
            // bank and rumor shortages.
            _marketData.Markets[key] = CreateMarket(int.Parse(ids[1]), int.Parse(ids[0]));
        }
    }

    /// <summary>
    /// 城市的市场，还没有则生成（mapId为-1时为当前地图）
    /// </summary>
    public Market GetMarket(int cityId, int mapId = -1)
    {
        // -1 stands for the current map.
        if (mapId == -1)
        {
            mapId = MonoSingleton<Data>.Instance.CurrentMap;
        }
        if (!TryGetMarket(cityId, mapId, out Market market))
        {
            // Generated on first request and stored, so later calls return the same object.
            market = CreateMarket(cityId, mapId);
            _marketData.Markets.Add(Key(cityId, mapId), market);
        }
        return market;
    }

    /// <summary>
    /// 已有的市场（去过或刷新过的城市才有）
    /// </summary>
    public bool TryGetMarket(int cityId, int mapId, out Market market)
    {
        return _marketData.Markets.TryGetValue(Key(cityId, mapId), out market);
    }

    /// <summary>
    /// 生成市场：Shop表的每种商品，按城市的规模、紧缺与特产定平时库存和参考价，库存在平时上下浮动
    /// </summary>
    private Market CreateMarket(int cityId, int mapId)
    {
        var market = new Market();
        float bank = 0;
        foreach (string key in MonoSingleton<Data>.Instance.TableAgent.CollectKey1(nameof(Shop)))
        {
            // One Goods per Shop key: Id is parsed from the key and Object ID comes from the
            // Object_ID column.
            var goods = new Goods
            {
                Id = int.Parse(key),
                Object = new Objects { ID = MonoSingleton<Data>.Instance.TableAgent.GetInt(nameof(Shop), key, "Object_ID") }
            };
            SetNormal(goods, cityId, mapId);
            // Opening stock varies around normal: Purchase 50 gives about 40 to 60.
            goods.Count = Mathf.RoundToInt(goods.Purchase * Random.Range(0.8f, 1.2f));
            market.GoodsList.Add(goods);
            // The bank starts at half the reference value of all normal stock: Purchase 50 at
            // price 20 adds 500.
            bank += goods.Purchase * goods.Price / 2;
        }
        // BankBase and CityBank start equal, so a new market's bank is already at its normal
        // level.
        market.BankBase = Mathf.RoundToInt(bank);
        market.CityBank = market.BankBase;
        return market;
    }

    /// <summary>
    /// 商品在该城平时的状态：紧缺、特产、参考价与平时库存（Shop表的TradeBaseValue乘城市规模）
    /// </summary>
    private void SetNormal(Goods goods, int cityId, int mapId)
    {
        string key = goods.Id.ToString();
        // City size is its BaseCommand count, at least 1; a city not found counts as size 1.
        int size = GameMgr.Get<ICityManager>().FindCity(cityId, mapId, out CityData city) ? Mathf.Max(1, city.BaseCommand.Count) : 1;
        goods.IsLack = GameMgr.Get<ICityManager>().TryGetCityModule(cityId, mapId, out LackGoods lack) && lack.LackGoodsType.Contains(goods.Id);
        // Checked only when not lacking, so lack wins if both modules list the item.
        goods.IsSpecial = !goods.IsLack && GameMgr.Get<ICityManager>().TryGetCityModule(cityId, mapId, out SpecialGoods special) && special.SpecialGoodsType.Contains(goods.Id);
        float stock = MonoSingleton<Data>.Instance.TableAgent.GetInt(nameof(Shop), key, "TradeBaseValue") * size;
        float price = MonoSingleton<Data>.Instance.TableAgent.GetInt(nameof(Shop), key, "Price");
        if (goods.IsLack)
        {
            stock *= LackStockRate;
            price *= LackPriceRate;
        }
        else if (goods.IsSpecial)
        {
            stock *= SpecialStockRate;
            price *= SpecialPriceRate;
        }
        // Normal stock is at least 1, so UnitPrice never divides by zero for goods set up here.
        goods.Purchase = Mathf.Max(1, Mathf.RoundToInt(stock));
        goods.Price = price;
        // Clears any rumor deadline set by GetRamLackEvent.
        goods.time = Never;
    }

    /// <summary>
    /// 定时进货：库存与银行的钱向平时的数目恢复，传闻中的紧缺到期后恢复平时
    /// </summary>
    private bool Restock(GameDateTime now)
    {
        foreach (KeyValuePair<string, Market> pair in _marketData.Markets)
        {
            // Index 1 is the city and index 0 the map, matching Key.
            string[] ids = pair.Key.Split('_');
            foreach (Goods goods in pair.Value.GoodsList)
            {
                // A rumor shortage whose deadline has passed returns to the city's normal stock
                // target and price before restocking.
                if (now >= goods.time)
                {
                    SetNormal(goods, int.Parse(ids[1]), int.Parse(ids[0]));
                }
                // Stock moves toward normal in both directions, so overstock left by players'
                // sales shrinks as well.
                goods.Count += Approach(goods.Count, goods.Purchase);
            }
            // The bank also drifts back, refilling after purchases from players and shrinking
            // after players buy.
            pair.Value.CityBank += Approach(pair.Value.CityBank, pair.Value.BankBase);
        }
        return true;
    }

    /// <summary>
    /// 一次恢复的量：差额的一部分，至少为1
    /// </summary>
    private static int Approach(int current, int target)
    {
        // A quarter of the gap, rounded: 40 toward 60 gives +5. From 59 the quarter rounds to 0,
        // so the step is 1. Once equal it is 0.
        int step = Mathf.RoundToInt((target - current) * RestockRate);
        if (step == 0 && target != current)
        {
            step = target > current ? 1 : -1;
        }
        return step;
    }

    private static Goods FindGoods(Market market, int goodsId)
    {
        return market.GoodsList.Find(g => g.Id == goodsId);
    }

    #endregion

    #region 价格

    /// <summary>
    /// 当前城市中的单价
    /// </summary>
    /// <param name="goodsCount">市场现有库存</param>
    /// <param name="changeCount">玩家得到的数量（卖出为负）</param>
    public float GetPrice(int goodsId, int goodsCount, int changeCount, bool isBuy)
    {
        // Uses the current city and map.
        return GetPrice(GameMgr.Get<ICityManager>().GetCityId(), MonoSingleton<Data>.Instance.CurrentMap, goodsId, goodsCount, changeCount, isBuy);
    }

    /// <summary>
    /// 这笔交易的平均单价：买入时库存逐件减少、价格逐件升高，卖出时库存逐件增加、价格逐件降低，市场按售价的一定比例收购
    /// </summary>
    public float GetPrice(int cityId, int mapId, int goodsId, int goodsCount, int changeCount, bool isBuy)
    {
        // GetMarket generates the market if needed, so asking a price also creates it.
        Goods goods = FindGoods(GetMarket(cityId, mapId), goodsId);
        if (goods == null)
        {
            return 0;
        }
        // At least one unit is priced, so changeCount 0 still gives the next unit's price.
        int count = Mathf.Max(1, Mathf.Abs(changeCount));
        float sum = 0;
        for (int i = 0; i < count; i++)
        {
            // Buying walks stock down from goodsCount; selling walks it up from goodsCount plus 1.
            // For example, with Purchase 100, Price 10 and stock 100, buying 2 prices 10 and 10.1
            // and averages 10.05. Selling 1 prices at stock 101, which is 9.9 times 0.8, or 7.92.
            sum += isBuy ? UnitPrice(goods, goodsCount - i) : UnitPrice(goods, goodsCount + i + 1) * SellRate;
        }
        return sum / count;
    }

    /// <summary>
    /// 库存为stock时一件的售价：库存少于平时则贵，多于平时则便宜，不高于Shop表的最高价（参考价更高时以参考价为准）
    /// </summary>
    private static float UnitPrice(Goods goods, int stock)
    {
        // Linear in stock: 2 minus stock over Purchase, clamped to the range 0.5 to 2; stock 50 of
        // 100 gives 1.5.
        float rate = Mathf.Clamp(MaxPriceRate - (MaxPriceRate - 1) * stock / goods.Purchase, MinPriceRate, MaxPriceRate);
        // The cap is the larger of the reference price and the MaxPrice column, so a lack price
        // above MaxPrice is not cut back to it.
        float maxPrice = Mathf.Max(goods.Price, MonoSingleton<Data>.Instance.TableAgent.GetInt(nameof(Shop), goods.Id.ToString(), "MaxPrice"));
        // With Price 60, rate 2 and MaxPrice 80, the cap is 80 and the result is min(120, 80),
        // which is 80.
        return Mathf.Min(goods.Price * rate, maxPrice);
    }

    #endregion

    #region 交易

    /// <summary>
    /// 玩家在城市市场中买卖：用车上的齿轮付钱，货物进出车上
    /// </summary>
    /// <param name="singlePrice">界面上的单价</param>
    /// <param name="barginRate">砍价（抬价）的成功率（百分比），0为不砍价</param>
    public void Pay(int cityId, int goodsId, int count, float singlePrice, bool isBuy, float barginRate)
    {
        Market market = GetMarket(cityId);
        Goods goods = FindGoods(market, goodsId);
        if (goods == null)
        {
            return;
        }
        IItemManager items = GameMgr.Get<IItemManager>();
        // The total comes from the on-screen unit price, not recalculated here. The bargain hint
        // is shown only if the trade goes through.
        int total = Bargain(Mathf.RoundToInt(Mathf.Abs(singlePrice * count)), isBuy, barginRate, out string hint);
        if (!CheckMarket(market, goods, count, total, isBuy, items.GetGoodsCout(goods.Object.ID), cityId, MonoSingleton<Data>.Instance.CurrentMap))
        {
            return;
        }
        // Checked after CheckMarket, so stock and bank messages come before a money message.
        if (isBuy && items.GetGoodsCout(MoneyId) < total)
        {
            ShowMessage(Singleton<Localization>.Instance.Format("MarketManager_NoMoney", total.ToString(), items.GetGoodsCout(MoneyId).ToString()));
            return;
        }
        // The player's side moves first; Trade then changes market stock and bank by the same
        // count and total.
        items.AddGoods(goods.Object.ID, isBuy ? count : -count);
        if (isBuy)
        {
            items.AddGoods(MoneyId, -total);
        }
        else
        {
            // 卖得的钱与市场付出的相同（不经AddGoods的加成）
            items.GetGoods(MoneyId).GoodsCout += total;
            // Follows the direct money write, which skips AddGoods.
            items.RefreshPackages();
        }
        Trade(market, goods, count, total, isBuy);
        // An empty hint (no bargain tried) shows nothing.
        ShowMessage(hint);
    }

    /// <summary>
    /// 别人代为付钱（或收钱）的交易：货物进出玩家的车，玩家的钱不变，市场照常成交
    /// </summary>
    public void PaidByOthers(int cityId, int goodsId, int count, float singlePrice, bool isBuy)
    {
        Market market = GetMarket(cityId);
        Goods goods = FindGoods(market, goodsId);
        if (goods == null)
        {
            return;
        }
        IItemManager items = GameMgr.Get<IItemManager>();
        // No bargain roll and no money check; CheckMarket still needs stock to buy, or bank funds
        // to sell.
        int total = Mathf.RoundToInt(Mathf.Abs(singlePrice * count));
        if (!CheckMarket(market, goods, count, total, isBuy, items.GetGoodsCout(goods.Object.ID), cityId, MonoSingleton<Data>.Instance.CurrentMap))
        {
            return;
        }
        items.AddGoods(goods.Object.ID, isBuy ? count : -count);
        // Market stock and bank change by the full total even though the player's money stays the
        // same.
        Trade(market, goods, count, total, isBuy);
    }

    /// <summary>
    /// 自建城与来访商队（贸易城市的市场）的买卖：用自建城仓库里的齿轮付钱，货物进出自建城仓库
    /// </summary>
    public void SelfCityPay(int selfCityId, int tradeCityId, int mapId, int goodsId, int count, float singlePrice, bool isBuy, float barginRate)
    {
        // Returns silently if the self city has no GoodsStore module.
        if (!GameMgr.Get<ICityManager>().TryGetCityModule(selfCityId, mapId, out GoodsStore store))
        {
            return;
        }
        Market market = GetMarket(tradeCityId, mapId);
        Goods goods = FindGoods(market, goodsId);
        if (goods == null)
        {
            return;
        }
        int total = Bargain(Mathf.RoundToInt(Mathf.Abs(singlePrice * count)), isBuy, barginRate, out string hint);
        // The goods count for selling is taken from the self city's store, not the player's
        // vehicle.
        if (!CheckMarket(market, goods, count, total, isBuy, store.storeData.GetItemCount(goods.Object.ID), tradeCityId, mapId))
        {
            return;
        }
        // The result is not checked; selfCity is used only for the city name in messages.
        GameMgr.Get<ICityManager>().FindCity(selfCityId, mapId, out CityData selfCity);
        if (isBuy)
        {
            if (store.storeData.GetItemCount(MoneyId) < total)
            {
                ShowMessage(Singleton<Localization>.Instance.Format("MarketManager_SelfCityNoMoney", selfCity.CityName, total.ToString(), store.storeData.GetItemCount(MoneyId).ToString()));
                return;
            }
            // Net weight change is goods gained minus gears paid: 10 units of weight 3 bought for
            // 20 gears of weight 1 adds 10.
            int weight = MonoSingleton<Data>.Instance.TableAgent.GetInt(nameof(Objects), goods.Object.ID.ToString(), "Weight") * count
                - MonoSingleton<Data>.Instance.TableAgent.GetInt(nameof(Objects), MoneyId.ToString(), "Weight") * total;
            // Only buying is weight-checked; selling removes goods and adds gears unchecked.
            if (GameMgr.Get<ICityManager>().CountTotalWeight(selfCityId, mapId) + weight > GameMgr.Get<ICityManager>().GetWeightLimit(selfCityId, mapId))
            {
                ShowMessage(Singleton<Localization>.Instance.Format("CityManager_WarehouseFull", selfCity.CityName));
                return;
            }
        }
        store.storeData.Add(goods.Object.ID, isBuy ? count : -count);
        store.storeData.Add(MoneyId, isBuy ? -total : total);
        // Refresh follows both adds, once per trade.
        store.storeData.Refresh();
        Trade(market, goods, count, total, isBuy);
        ShowMessage(hint);
    }

    /// <summary>
    /// 用齿轮换信用点
    /// </summary>
    public void BuyMoney(int money, int gear)
    {
        IItemManager items = GameMgr.Get<IItemManager>();
        if (items.GetGoodsCout(MoneyId) < gear)
        {
            ShowMessage(Singleton<Localization>.Instance.Format("MarketManager_NoMoney", gear.ToString(), items.GetGoodsCout(MoneyId).ToString()));
            return;
        }
        // No exchange rate is applied; the caller supplies both amounts, and ItemData.Money is
        // raised directly.
        items.AddGoods(MoneyId, -gear);
        MonoSingleton<Data>.Instance.Get<ItemData>().Money += money;
    }

    /// <summary>
    /// 砍价（买）或抬价（卖）：按成功率决定总价是否变得有利
    /// </summary>
    private static int Bargain(int total, bool isBuy, float barginRate, out string hint)
    {
        hint = "";
        // A rate of 0 or below skips the roll and leaves the hint empty.
        if (barginRate <= 0)
        {
            return total;
        }
        // Succeeds with barginRate percent chance: at 30, a roll below 30 succeeds.
        if (Random.Range(0f, 100f) >= barginRate)
        {
            hint = Singleton<Localization>.Instance.Format("MarketManager_BargainFail", total.ToString());
            return total;
        }
        // Buying lowers the total and selling raises it.
        int final = Mathf.RoundToInt(total * (isBuy ? 1 - BargainRate : 1 + BargainRate));
        hint = Singleton<Localization>.Instance.Format("MarketManager_BargainSucceed", final.ToString(), total.ToString());
        return final;
    }

    /// <summary>
    /// 市场一方能否成交：买时市场要有货，卖时卖方要有货、城市银行要付得起；不能时提示
    /// </summary>
    /// <param name="ownGoods">买卖方现有的这种货物</param>
    private bool CheckMarket(Market market, Goods goods, int count, int total, bool isBuy, int ownGoods, int cityId, int mapId)
    {
        // A count below 1 fails with no message.
        if (count < 1)
        {
            return false;
        }
        if (isBuy && goods.Count < count)
        {
            ShowMessage(Singleton<Localization>.Instance.Format("MarketManager_NoStock", goods.Object.Name, goods.Count.ToString()));
            return false;
        }
        if (!isBuy && ownGoods < count)
        {
            ShowMessage(Singleton<Localization>.Instance.Format("MarketManager_NoGoods", goods.Object.Name, ownGoods.ToString()));
            return false;
        }
        // Only selling draws on the bank, checked against the bargained total.
        if (!isBuy && market.CityBank < total)
        {
            GameMgr.Get<ICityManager>().FindCity(cityId, mapId, out CityData city);
            // An unknown city shows an empty name.
            ShowMessage(Singleton<Localization>.Instance.Format("MarketManager_CityNoMoney", city != null ? city.CityName : "", market.CityBank.ToString()));
            return false;
        }
        return true;
    }

    /// <summary>
    /// 市场一方成交：库存与城市银行的钱
    /// </summary>
    private static void Trade(Market market, Goods goods, int count, int total, bool isBuy)
    {
        goods.Count += isBuy ? -count : count;
        // Buying moves the total into the bank; selling pays it out.
        market.CityBank += isBuy ? total : -total;
    }

    #endregion

    #region 传闻

    /// <summary>
    /// 酒馆里听到的紧缺传闻：当前地图上另一座城市的某种商品一时紧缺（库存少、价格高），持续一段时间
    /// </summary>
    public void GetRamLackEvent()
    {
        var cities = new List<TriggerCity>();
        foreach (MapTrigger trigger in GameMgr.Get<IMapSystem>().GetCurrentMap().TriggerList)
        {
            // Candidates are cities on the current map, other than the current one, whose
            // AppearanceName contains "Safe".
            if (trigger.TriggerController is TriggerCity city && city.CityId != GameMgr.Get<ICityManager>().GetCityId()
                && city.City.AppearanceName.Contains("Safe"))
            {
                cities.Add(city);
            }
        }
        if (cities.Count == 0)
        {
            ShowMessage(Singleton<Localization>.Instance.GetText("MarketManager_NoRumor"));
            return;
        }
        TriggerCity lackCity = MathUtil.GetRandom(cities);
        // Items already lacking are skipped; GetMarket may create the chosen city's market here.
        List<Goods> goodsList = GetMarket(lackCity.CityId).GoodsList.FindAll(g => !g.IsLack);
        if (goodsList.Count == 0)
        {
            ShowMessage(Singleton<Localization>.Instance.GetText("MarketManager_NoRumor"));
            return;
        }
        Goods goods = MathUtil.GetRandom(goodsList);
        goods.IsLack = true;
        goods.IsSpecial = false;
        // Priced from the table price times 1.5, whatever the item's previous special status.
        goods.Price = MonoSingleton<Data>.Instance.TableAgent.GetInt(nameof(Shop), goods.Id.ToString(), "Price") * LackPriceRate;
        // Stock only drops: 80 with Purchase 100 becomes 30, while 10 stays 10. Purchase is
        // unchanged, so Restock keeps pulling stock back toward normal during the shortage.
        goods.Count = Mathf.Min(goods.Count, Mathf.RoundToInt(goods.Purchase * LackStockRate));
        // The next Restock at or after this deadline restores the item's normal state through
        // SetNormal.
        goods.time = GameMgr.Get<IGameTimer>().GetNow() + GameDateTime.ByHours(GameDateTime.HoursPerDay * RumorLackDays);
        ShowMessage(Singleton<Localization>.Instance.Format("MarketManager_LackRumor", lackCity.City.CityName, goods.Object.Name, Mathf.RoundToInt(goods.Price).ToString()));
    }

    #endregion

    private static void ShowMessage(string text)
    {
        // Empty text opens no dialog.
        if (string.IsNullOrEmpty(text))
        {
            return;
        }
        MonoSingleton<UIManager>.Instance.Open("DialogWindowUI", 0, "", new DialogWindowUI.DialogWindowUIArg("Common_Inform", text, null, "Common_Confirm", () => { }));
    }
}
