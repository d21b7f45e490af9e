/*
 * Exercises city-market trading end to end. `EnterAStore` boots a new game, moves the runner onto
 * the first city that offers a store, and returns that market's best-stocked good. `Trade` then
 * drives the purchase panel the way the shop window opens it. Each fact compares gears, stock,
 * city bank or prices before and after one trade. Expected totals are rebuilt from `GetPrice` read
 * before the trade, so the assertions follow whatever pricing the market uses.
 */
using System.Collections.Generic;
using System.Linq;
using UnityEngine;
using Xunit;

namespace Game.Tests
{
    public class MarketTests
    {
        /// <summary>
        /// Item ID the tests use for gears, the currency that buying spends and selling earns.
        /// </summary>
        private const int Gear = 1006;

        private static IMarketManager Markets => GameMgr.Get<IMarketManager>();

        private static IItemManager Items => GameMgr.Get<IItemManager>();

        /// <summary>
        /// A new game on the coast, driven into a city with a store; returns the good its market holds most of.
        /// </summary>
        private static Goods EnterAStore(out int city)
        {
            TestGame.Boot();
            TestGame.Data.LoadLevel(0);
            TestGame.Data.InitGameAll();
            IMapSystem map = GameMgr.Get<IMapSystem>();
            // Scans the current map's triggers for city triggers and takes the first city whose
            // base command contains "Store". `First` throws if the map has no such city, which
            // stops every test here early.
            city = map.GetCurrentMap().TriggerList.Select(t => t.TriggerController).OfType<TriggerCity>()
                .First(c => c.City.BaseCommand.Contains("Store")).CityId;
            // Placing the runner on the city's position and updating it triggers arrival in that
            // city.
            map.MainRunner.Position = map.GetCityPos(city);
            map.UpdateMainRunner();
            // Closes the arrival dialog so it does not sit over the purchase panel.
            TestGame.UI.Close("DialogWindowUI");
            // Choosing the good with the largest stock leaves the most room for the few units the
            // tests buy and sell.
            return Markets.GetMarket(city).GoodsList.OrderByDescending(g => g.Count).First();
        }

        /// <summary>
        /// The purchase panel as the shop window opens it ("goods_0" buys, "goods_1" sells).
        /// </summary>
        private static void Trade(Goods goods, bool buy, int count)
        {
            // The panel argument is the good's ID plus a mode suffix. For a good with ID "wheat",
            // a buy opens "wheat_0" and a sale opens "wheat_1".
            TestGame.UI.Open("PurchasePanel", 0, "PurchasePanel", goods.Id + (buy ? "_0" : "_1"));
            TestGame.Do("set PurchasePanel/Slider " + count);
            TestGame.Do("click PurchasePanel/Confrim");
        }

        [Fact]
        public void BuyingInACityMarketPaysGearsTakesStockAndRaisesThePrice()
        {
            Goods goods = EnterAStore(out _);
            int stock = goods.Count;
            int owned = Items.GetGoodsCout(goods.Object.ID);
            // Sets a large gear balance so the 3-unit purchase cannot be refused for lack of
            // money.
            Items.GetGoods(Gear).GoodsCout = 10000;
            float before = Markets.GetPrice(goods.Id, stock, 1, true);
            // Unit price for a 3-unit purchase at the current stock, read before the trade changes
            // the stock.
            float single = Markets.GetPrice(goods.Id, stock, 3, true);

            Trade(goods, true, 3);

            // Cost is the unit price times the count, rounded. If `single` were 12.4, the cost
            // would be 37, leaving 9963 gears.
            Assert.Equal(10000 - Mathf.RoundToInt(single * 3), Items.GetGoodsCout(Gear));
            Assert.Equal(stock - 3, goods.Count);
            Assert.Equal(owned + 3, Items.GetGoodsCout(goods.Object.ID));
            // Re-prices one unit at the lowered stock. Less stock must mean a higher buy price
            // than `before`.
            Assert.True(Markets.GetPrice(goods.Id, goods.Count, 1, true) > before);
        }

        [Fact]
        public void BuyingMoreThanTheGearsAllowIsRefusedWithTheGamesMessage()
        {
            Goods goods = EnterAStore(out _);
            int stock = goods.Count;
            // One gear cannot cover two units, so the trade must leave gears and stock unchanged.
            Items.GetGoods(Gear).GoodsCout = 1;

            Trade(goods, true, 2);

            Assert.Equal(1, Items.GetGoodsCout(Gear));
            Assert.Equal(stock, goods.Count);
            Assert.Contains("but you have only 1.", Host.Scene.Describe());
        }

        [Fact]
        public void SellingToTheMarketIsPaidFromTheCityBankBelowTheSellingPrice()
        {
            Goods goods = EnterAStore(out int city);
            Market market = Markets.GetMarket(city);
            // Puts 5 units in the player's goods so that there is something to sell.
            Items.AddGoods(goods.Object.ID, 5);
            int gears = Items.GetGoodsCout(Gear);
            int bank = market.CityBank;
            // Selling is priced with a negative count and `buy` set to false. This is the unit
            // price for selling 5.
            float single = Markets.GetPrice(goods.Id, goods.Count, -5, false);

            Trade(goods, false, 5);

            int total = Mathf.RoundToInt(single * 5);
            Assert.Equal(gears + total, Items.GetGoodsCout(Gear));
            // The amount paid to the player comes out of the city bank.
            Assert.Equal(bank - total, market.CityBank);
            Assert.True(single < Markets.GetPrice(goods.Id, goods.Count, 1, true));
        }

        [Fact]
        public void AMarketKeepsItsStockThroughASave()
        {
            Goods goods = EnterAStore(out int city);
            Items.GetGoods(Gear).GoodsCout = 10000;
            Trade(goods, true, 2);
            // Stocks are captured after a purchase, so the save is compared against a market that
            // has been changed.
            int[] stocks = Markets.GetMarket(city).GoodsList.Select(g => g.Count).ToArray();

            TestGame.Data.SaveToFile("market.json");
            TestGame.Data.LoadFromFile("market.json");

            Assert.Equal(stocks, Markets.GetMarket(city).GoodsList.Select(g => g.Count).ToArray());
        }

        [Fact]
        public void ATraderTakesGearsForAnItemFromHisPack()
        {
            EnterAStore(out _);
            ITradeManager trade = GameMgr.Get<ITradeManager>();
            // The first person in the full people list serves as the trader.
            int trader = GameMgr.Get<IPeopleManager>().Getpeople().AllPeople[0].PeopleID;
            Items wanted = trade.GetCurrentTraderData(trader)[0];
            int owned = Items.GetGoodsCout(wanted.ID);
            Items.GetGoods(Gear).GoodsCout = 10000;
            var sell = new Dictionary<int, int> { { Gear, 4000 } };
            var buy = new Dictionary<int, int> { { wanted.ID, 1 } };

            // A value rate of at least 1 is what the test requires before the exchange is made.
            Assert.True(trade.CheckValueRate(sell, buy, trader) >= 1);
            trade.TradeAction(sell, buy, trader);

            // 10000 gears minus the 4000 offered leaves 6000.
            Assert.Equal(6000, Items.GetGoodsCout(Gear));
            Assert.Equal(owned + 1, Items.GetGoodsCout(wanted.ID));
        }
    }
}
