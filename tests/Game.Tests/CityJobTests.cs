/*
 * Walks a new game through towns by clicking their command buttons and windows, then checks goods,
 * people, money and time through the managers and the scene description. NewGame boots the game,
 * loads level 0, starts it, arrives at city 1 and closes any dialogs. ArriveAt moves the runner
 * onto a city and lets frames run. ClickRow turns a row's visible text into an indexed path that
 * TestGame.Do can click, and Command builds on it. Ok and CloseDialogs click the dialog button.
 */
using System.Linq;
using UnityEngine;
using UnityEngine.UI;
using Xunit;

namespace Game.Tests
{
    /// <summary>
    /// Jobs in a city: a new game on the coast arrives in Ironport; the town is used through its command buttons.
    /// </summary>
    public class CityJobTests
    {
        /// <summary>
        /// Goods id of gears, which the market, warehouse, tavern and bank take as payment in these
        /// tests.
        /// </summary>
        private const int Gear = 1006;

        /// <summary>
        /// Fetched anew on every access rather than held in a field.
        /// </summary>
        private static IItemManager Items => GameMgr.Get<IItemManager>();

        /// <summary>A new game on the coast, arrived in Ironport as a step of the runner arrives.</summary>
        private static void NewGame()
        {
            TestGame.Boot();
            TestGame.Data.LoadLevel(0);
            TestGame.Data.InitGameAll();
            // City 1 is Ironport, as the arrival text and the GetCityId check in the first test
            // show.
            ArriveAt(1);
            CloseDialogs();
        }

        private static void ArriveAt(int city)
        {
            // UpdateMainRunner is called after the position is set, and the wait lets frames run
            // before the caller reads the scene.
            IMapSystem map = GameMgr.Get<IMapSystem>();
            map.MainRunner.Position = map.GetCityPos(city);
            map.UpdateMainRunner();
            TestGame.Do("wait 0.1");
        }

        /// <summary>Clicks the button of the row of a list whose text reads so (a command, a good, a person).</summary>
        private static void ClickRow(string list, string text, string button = null)
        {
            Transform parent = Host.Scene.Find(list).transform;
            // The row is the first child with a Text of exactly that text anywhere below it, so
            // labels nested in buttons count too.
            Transform row = parent.Cast<Transform>().FirstOrDefault(r => r.GetComponentsInChildren<Text>().Any(t => t.text == text));
            Assert.True(row != null, text + " not shown in " + list);
            // Rows are often clones sharing a name, so the path gets an index equal to the number
            // of earlier siblings with that name. For example, the third "Item(Clone)" gives
            // "Item(Clone)[2]". The button part is appended only when one is given.
            int n = parent.Cast<Transform>().TakeWhile(r => r != row).Count(r => r.name == row.name);
            TestGame.Do("click " + list + "/" + row.name + "[" + n + "]" + (button == null ? "" : "/" + button));
        }

        private static void Command(string name)
        {
            // Commands are found under CommandUI/ButtonParent by their label and clicked on the
            // row's FuncButton.
            ClickRow("CommandUI/ButtonParent", name, "FuncButton");
        }

        private static void Ok()
        {
            // The path names the dialog button's clone without an index.
            TestGame.Do("click DialogWindowUI/ButtonList/Item(Clone)");
        }

        internal static void CloseDialogs()
        {
            // Clicks Ok for as long as a DialogWindowUI is found, so dialogs shown one after
            // another are all closed.
            while (TestGame.UI.FindUI("DialogWindowUI"))
            {
                Ok();
            }
        }

        [Fact]
        public void IronportShowsItsNameAndCommandsThatOpenTheirWindows()
        {
            NewGame();
            // Being in the town puts the command state at "CityState".
            Assert.Equal("CityState", GameMgr.Get<IStateSceneManager>().GetCommandState());
            // Each command's window stays open while the next is clicked, so all six can be
            // checked together; Bank is seen as a NewEventUI.
            Command("Market");
            Command("Tavern");
            Command("Repair Shop");
            Command("Library");
            Command("Warehouse");
            Command("Bank");
            Assert.True(TestGame.UI.FindUI("ShopWindow") && TestGame.UI.FindUI("PubWindow") && TestGame.UI.FindUI("FactoryWindow")
                && TestGame.UI.FindUI("LibraryWindow") && TestGame.UI.FindUI("StoreExchangeWindow") && TestGame.UI.FindUI("NewEventUI"));

            // Leaving the town removes the "Market" label from the scene; entering again brings
            // back the arrival text.
            Command("Leave Town");
            Assert.DoesNotContain("\"Market\"", Host.Scene.Describe());
            Command("Enter Town");

            // The scene description writes a line break as \n, so the expected text spans two
            // lines of the arrival message.
            Assert.Contains("You arrive at Ironport.\\nA walled harbour town", Host.Scene.Describe());
            Assert.Equal(1, GameMgr.Get<ICityManager>().GetCityId());
        }

        [Fact]
        public void TheMarketWindowBuysGoodsForGears()
        {
            NewGame();
            int gears = Items.GetGoodsCout(Gear);

            Command("Market");
            ClickRow("ShopWindow/Content_1", "Book", "ButtonBuy");
            // No Bargin button is offered in Ironport's market, while the steppe test below finds
            // haggling offered.
            Assert.DoesNotContain("PurchasePanel/Bargin", Host.Scene.Describe());
            // The slider is set to 3 to choose the amount before confirming.
            TestGame.Do("set PurchasePanel/Slider 3");
            TestGame.Do("click PurchasePanel/Confrim");

            // The stock line under row "5" must read 3 after the purchase.
            Assert.Contains("ShopWindow/Content_1/5/Amount (2) \"Caravan stock: 3\"", Host.Scene.Describe());
            Assert.True(Items.GetGoodsCout(Gear) < gears);
        }

        [Fact]
        public void OnTheSteppeTheMarketHagglesWithTheTeamsEloquenceAsItsChance()
        {
            // a new game on the steppe (map 11), the driver chosen in the character window, arrived in Kestrel
            TestGame.NewGame(11);
            TestGame.Do("click ChoosePeopleWindow/Confirm");
            ArriveAt(101);
            CloseDialogs();
            int gears = Items.GetGoodsCout(Gear);

            Command("Market");
            ClickRow("ShopWindow/Content_1", "Book", "ButtonBuy");
            // The chance is shown as soon as the purchase panel opens, before the amount is
            // chosen.
            Assert.Contains("PurchasePanel/BarginRate \"Success chance: 6%\"", Host.Scene.Describe());
            TestGame.Do("set PurchasePanel/Slider 3");
            // the dice roll 4, under the driver's eloquence of 6
            UnityEngine.Random.InitState(14);
            TestGame.Do("click PurchasePanel/Bargin");

            // Haggling must bring a 102-gear deal down to 92, and exactly 92 must leave the gears,
            // e.g. 1000 before gives 908.
            Assert.Contains("Your haggling worked: the deal comes to 92 gears instead of 102.", Host.Scene.Describe());
            Assert.Equal(gears - 92, Items.GetGoodsCout(Gear));
        }

        [Fact]
        public void GoodsGoFromTheCarToTheCityWarehouseWhichUpgradesForGears()
        {
            NewGame();
            int gears = Items.GetGoodsCout(Gear);

            Command("Warehouse");
            // The Vegetables row is taken from the car's list, the slider is set to 1 and the
            // confirmation must report 4 stored.
            ClickRow("StoreExchangeWindow/Content_Store", "Vegetables", "ButtonBuy");
            TestGame.Do("set StoreExchangeWindow/Slider 1");
            TestGame.Do("click StoreExchangeWindow/ChooseAmountPanel/Panel/Confirm");
            Assert.Contains("Stored 4 Vegetables in the city.", Host.Scene.Describe());
            Ok();
            // The CityPivot button is the warehouse upgrade, whose 200 gears the last assert
            // checks; one more dialog follows it.
            TestGame.Do("click StoreExchangeWindow/CityPivot/Button");
            Ok();

            // No goods 1017 may remain in the car after the 4 are stored.
            Assert.Equal(0, Items.GetGoodsCout(1017));
            Assert.Contains("StoreExchangeWindow/Content_City/StoreExchangeWindowItem(Clone)/Amount (2) \"City storage\\n4\"", Host.Scene.Describe());
            // Storage reads used over capacity: 4 of 1000 after the upgrade.
            Assert.Contains("StoreExchangeWindow/CityPanel/Text \"Storage: 4/1000\"", Host.Scene.Describe());
            // Only the upgrade costs gears here, e.g. 1500 before leaves 1300.
            Assert.Equal(gears - 200, Items.GetGoodsCout(Gear));
        }

        [Fact]
        public void TheCityWarehouseRefusesGoodsAboveItsCapacity()
        {
            NewGame();
            // Adds 200 of goods 1018, shown as the Wood row below, more than the warehouse takes.
            Items.AddGoods(1018, 200);

            Command("Warehouse");
            ClickRow("StoreExchangeWindow/Content_Store", "Wood", "ButtonBuy");
            TestGame.Do("set StoreExchangeWindow/Slider 1");
            TestGame.Do("click StoreExchangeWindow/ChooseAmountPanel/Panel/Confirm");

            Assert.Contains("The warehouse in Ironport is full.", Host.Scene.Describe());
            // Refused goods stay in the car: all 200 remain.
            Assert.Equal(200, Items.GetGoodsCout(1018));
        }

        [Fact]
        public void AMateHiredInTheTavernCanBeLeftThere()
        {
            NewGame();
            PeopleData people = GameMgr.Get<IPeopleManager>().Getpeople();
            Items.GetGoods(Gear).GoodsCout = 10000;
            people.NowPeople[0].Eloquence = 100;
            for (int fraction = 0; fraction < 6; fraction++)
            {
                GameMgr.Get<IFractionManager>().ChangeFractionFriendly(fraction.ToString(), 50, false);
            }
            // The first person in city 1's people is read before hiring; the tavern's
            // BarPeopleItem must turn out to be that person.
            int hired = GameMgr.Get<ICityPeopleManager>().GetCityPeopleData(1).CityPeoplePair.Keys.First();

            Command("Tavern");
            TestGame.Do("click PubWindow/Content/BarPeopleItem(Clone)/Button");
            TestGame.Do("click EmployeeWindow1/RecruitBtn");
            Assert.Contains(people.NowPeople, p => p.PeopleID == hired);
            // PutPeople opens a list of the team, where the last member is picked by name.
            TestGame.Do("click PubWindow/PutPeople");
            ClickRow("DialogPeople2WindowUI/ButtonList", people.NowPeople.Last().Name);

            // The person left behind must be gone from the team and listed again among city 1's
            // people.
            Assert.DoesNotContain(people.NowPeople, p => p.PeopleID == hired);
            Assert.Contains(hired, GameMgr.Get<ICityPeopleManager>().GetCityPeopleData(1).CityPeoplePair.Keys);
        }

        [Fact]
        public void TheTavernsRoundOfDrinksAndLabourMarketRunTheirEvents()
        {
            NewGame();
            PeopleData people = GameMgr.Get<IPeopleManager>().Getpeople();
            Items.GetGoods(Gear).GoodsCout = 1000;
            people.NowPeople[0].Mood = 50;

            Command("Tavern");
            // The round of drinks must take exactly 100 gears, 1000 to 900, and the first member's
            // Mood must fall below 50.
            TestGame.Do("click PubWindow/DrinkInBar");
            TestGame.Do("click NewEventUI/SelectionList/Selection0");
            CloseDialogs();
            Assert.Equal(900, Items.GetGoodsCout(Gear));
            Assert.True(people.NowPeople[0].Mood < 50);

            int team = people.NowPeople.Count;
            // The labour market then takes 150 more, 900 to 750, and adds one member to the team.
            TestGame.Do("click PubWindow/PeopleShop");
            Assert.Contains("NewEventUI/Title \"The Labour Market\"", Host.Scene.Describe());
            TestGame.Do("click NewEventUI/SelectionList/Selection0");
            CloseDialogs();
            Assert.Equal(750, Items.GetGoodsCout(Gear));
            Assert.Equal(team + 1, people.NowPeople.Count);
        }

        [Theory]
        [InlineData(false)]
        [InlineData(true)]
        public void InPayModeTheLabourMarketHiresAHandWhoseWagePaydayPays(bool ownCharacter)
        {
            // a new game on the steppe with Pay mode chosen in the character window, with a crew or an own character, arrived in Kestrel
            TestGame.NewGame(11);
            // Pay mode is chosen first. With an own character, ChangeMode leads to
            // MakeMainCharacter, whose Confirm ends the choice; otherwise Confirm takes the crew.
            TestGame.Do("click ChoosePeopleWindow/PayModeBtn");
            TestGame.Do("click ChoosePeopleWindow/" + (ownCharacter ? "ChangeMode" : "Confirm"));
            if (ownCharacter)
            {
                TestGame.Do("click MakeMainCharacter/Confirm");
            }
            ArriveAt(101);
            CloseDialogs();

            Command("Tavern");
            TestGame.Do("click PubWindow/PeopleShop");
            TestGame.Do("click NewEventUI/SelectionList/Selection0");
            CloseDialogs();
            // The wage is read from the second team member, and the money from Main_UI/MoneyTxt
            // before payday.
            int wage = GameMgr.Get<IPeopleManager>().Getpeople().NowPeople[1].Pay, money = PeopleJobTests.Number("Main_UI/MoneyTxt");
            Assert.NotEqual(0, wage);
            TestGame.Do("click Main_UI/Hero/BG/Hero (1)/Hero_1");
            Assert.Equal("Wage: " + wage + " credit a month (normal)", PeopleJobTests.Text("HeroWindow/CurrentPay"));

            // Debug event 9711 must lower the money by exactly the wage, e.g. 500 with a wage of
            // 30 leaves 470.
            TestGame.DebugEvent(9711);
            Assert.Equal(money - wage, PeopleJobTests.Number("Main_UI/MoneyTxt"));
        }

        [Fact]
        public void TheBankRefusesADepositAboveTheMoneyAndPaysDailyInterest()
        {
            NewGame();
            Command("Bank");
            // The bank event's first choice tries a deposit, which is refused with the starting
            // gears.
            TestGame.Do("click NewEventUI/SelectionList/Selection0");
            Assert.Contains("You don't have enough gears to deposit.", Host.Scene.Describe());
            Ok();

            // With 5000 gears the deposit passes two dialogs and takes 1000, leaving 4000.
            Items.GetGoods(Gear).GoodsCout = 5000;
            Command("Bank");
            TestGame.Do("click NewEventUI/SelectionList/Selection0");
            Ok();
            Ok();
            Assert.Equal(4000, Items.GetGoodsCout(Gear));
            // Two days pass, 2 * 24 * 60 = 2880 minutes, stepped under the NoDriveNoBattle tag.
            GameMgr.Get<IGameTimer>().StepMinute(2 * 24 * 60, GameTimerFuncTag.NoDriveNoBattle);
            Command("Bank");
            // Selection6 shows the savings; 2 gears of interest on 1000 over two days is 1 gear a
            // day.
            TestGame.Do("click NewEventUI/SelectionList/Selection6");

            Assert.Contains("Savings: 1000 gears\\nSavings interest: 2 gears", Host.Scene.Describe());
        }

        [Fact]
        public void SearchingTheTownTakesTimeAndFindsGoods()
        {
            NewGame();
            GameDateTime start = GameMgr.Get<IGameTimer>().GetNow();

            Command("Search the Town");

            // Searching must move the game time on by exactly 120 minutes.
            Assert.Equal(120, (GameMgr.Get<IGameTimer>().GetNow() - start).TotalMinutes);
            Assert.Contains("You searched the place and found: ", Host.Scene.Describe());
        }

        [Fact]
        public void AFactionTownShowsItsControllerAndOpensItsFactionPanel()
        {
            NewGame();
            for (int fraction = 0; fraction < 6; fraction++)
            {
                // 75 and above lets a team of low morality into a town of strict morals
                GameMgr.Get<IFractionManager>().ChangeFractionFriendly(fraction.ToString(), 80 - GameMgr.Get<IFractionManager>().GetFractionAttitude(fraction.ToString()), false);
            }
            // City 3 is Saltmarsh, as the panel check below shows.
            ArriveAt(3);
            CloseDialogs();
            // The controller's name is taken from the managers, so the checks hold whichever
            // faction holds the town.
            string controller = GameMgr.Get<IFractionManager>().GetFractionName(GameMgr.Get<IFractionManager>().GetCurrentCityController(3));

            // The faction button opens CityFractionPanel, where the controller is marked with
            // "(controller)".
            TestGame.Do("click Main_UI/FractionPanel/Button");

            Assert.Contains("Main_UI/FractionPanel/FractionName \"" + controller + "\"", Host.Scene.Describe());
            Assert.Contains("CityFractionPanel/CityName \"Saltmarsh\"", Host.Scene.Describe());
            Assert.Contains(controller + " (controller)", Host.Scene.Describe());
        }
    }
}
