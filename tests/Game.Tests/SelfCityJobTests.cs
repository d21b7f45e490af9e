/*
 * Tests a town of one's own at the Outpost: founding it, raising buildings, production, caravans,
 * cures and raids. `ArriveAtOutpost` seeds a coast game, loads building material, adds a second
 * crew member and parks at the Outpost. The tests then call `SelfCityManager` directly or through
 * its windows, and pass game time in steps. `ReadDialogs`, `Click` and `PassDaysUntil` drain and
 * read the dialogs each step raises, and other test classes reuse the first two. The town's goods
 * are read from its `GoodsStore` module.
 */
using System.Collections.Generic;
using System.Linq;
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.UI;
using Xunit;

namespace Game.Tests
{
    public class SelfCityJobTests
    {
        /// <summary>
        /// City ID of the Outpost.
        /// </summary>
        private const int Outpost = 5;
        /// <summary>
        /// Item ID of the building material that upgrades consume.
        /// </summary>
        private const int Material = 1009;

        private static SelfCityManager Towns => GameMgr.Get<SelfCityManager>();

        private static PeopleData People => GameMgr.Get<IPeopleManager>().Getpeople();

        /// <summary>
        /// The town's store module, or null when the module is absent.
        /// </summary>
        private static GoodsStore Store => GameMgr.Get<ICityManager>().TryGetCityModule(Outpost, 0, out GoodsStore store) ? store : null;

        /// <summary>
        /// A new game on the coast with building material in the truck and a second hand in the crew, parked at the
        /// Outpost (the free ground for a town of one's own).
        /// </summary>
        private static void ArriveAtOutpost(int material)
        {
            TestGame.Boot();
            Random.InitState(14);
            TestGame.Data.LoadLevel(0);
            TestGame.Data.InitGameAll();
            GameMgr.Get<IItemManager>().AddGoods(Material, material);
            // Moves the first person with non-zero rarity from the full list into the crew.
            // `First` throws if there is none.
            Personal mate = People.AllPeople.First(p => p.Rarity != 0);
            People.AllPeople.Remove(mate);
            People.NowPeople.Add(mate);
            IMapSystem map = GameMgr.Get<IMapSystem>();
            map.MainRunner.Position = map.GetCityPos(Outpost);
            map.UpdateMainRunner();
            TestGame.Do("wait 0.1");
        }

        private static void PassMinutes(int minutes)
        {
            // Steps the clock with the NoDriveNoBattle tag, then waits briefly so that UI updates
            // and dialogs appear.
            GameMgr.Get<IGameTimer>().StepMinute(minutes, GameTimerFuncTag.NoDriveNoBattle);
            TestGame.Do("wait 0.05");
        }

        /// <summary>A left click on the object, as the host makes it (for items whose path is not unique).</summary>
        internal static void Click(GameObject target)
        {
            var data = new PointerEventData(EventSystem.current);
            // Sends the click to the target or the nearest ancestor that handles pointer clicks.
            ExecuteEvents.ExecuteHierarchy(target, data, ExecuteEvents.pointerClickHandler);
            TestGame.Do("show");
        }

        /// <summary>Reads the dialogs shown and queued, answering each with its first button.</summary>
        internal static List<string> ReadDialogs()
        {
            var messages = new List<string>();
            // Requires that the first button dismisses each dialog. Otherwise the same dialog is
            // read again and the loop does not end.
            while (TestGame.UI.FindUI("DialogWindowUI", ""))
            {
                Transform dialog = TestGame.UI.GetUI("DialogWindowUI").transform;
                messages.Add(dialog.Find("Message").GetComponent<Text>().text);
                Click(dialog.Find("ButtonList").GetComponentsInChildren<Button>().First().gameObject);
            }
            return messages;
        }

        [Fact]
        public void FoundingATownAtTheOutpostPutsACrewmanToWorkAndTheFarmFillsTheStore()
        {
            ArriveAtOutpost(20);
            Personal driver = People.NowPeople[0];

            TestGame.Do("click CommandUI/ButtonParent2/Item0(Clone)/FuncButton");
            // A newly founded town starts at prosperity 25, and the first upgrade raises it to 30.
            Assert.Contains("NewCityInfoWindow/CityProsperity \"Prosperity: 25\"", Host.Scene.Describe());
            TestGame.Do("click NewCityInfoWindow/BuildingListItems/Item(Clone)/GameObject/ButtonLvlUp");
            TestGame.Do("click NewCityInfoWindow/SwitchJobs");
            TestGame.Do("click NewCityInfoWindow/JobListItems/Item(Clone)/People");
            // Seats the crew member in the job's first seat, which moves that person out of the
            // current crew.
            TestGame.Do("click ChangeCityPeopleWindow/Window/BG/Pivot/Seat0/Button");

            Assert.DoesNotContain("Can't produce.", Host.Scene.Describe());
            // Founding and the upgrade use all 20 units of material.
            Assert.Equal(0, GameMgr.Get<IItemManager>().GetGoodsCout(Material));
            Assert.Contains("NewCityInfoWindow/CityProsperity \"Prosperity: 30\"", Host.Scene.Describe());
            Assert.Contains("NewCityInfoWindow/CityPeople \"People: 1/6\"", Host.Scene.Describe());
            Assert.DoesNotContain(driver, People.NowPeople);

            // 720 minutes, half a day, for the farm to produce.
            PassMinutes(720);
            TestGame.Do("click CommandUI/ButtonParent2/Item0(Clone)/FuncButton");

            Assert.True(Store.storeData.GetItemCount(1014) > 0);
            // The cargo list must show wheat with a count that starts with a non-zero digit.
            Assert.Matches("NewCityInfoWindow/AllCargoItem/[^ ]+/Text \"Wheat x[1-9]", Host.Scene.Describe());
        }

        [Fact]
        public void ACookMakesRationsOnlyWhenTheStoreHoldsTheWheatAndVegetables()
        {
            ArriveAtOutpost(20);
            Towns.UpgradeBuilding(Outpost, 0, "Kitchen_0");
            CityJob cook = Towns.GetCityData(Outpost, 0).CityJobs["Kitchen_1"].Single();
            // Puts the current driver into the kitchen's single cook job.
            Towns.ChangePeople(Outpost, cook, People.NowPeople[0]);

            PassMinutes(300);
            // With no ingredients in the store, 300 minutes produce no rations.
            Assert.Equal(0, Store.storeData.GetItemCount(1007));

            // Adds 2 wheat and 1 of item 1017. The next 300 minutes use all of it.
            Store.storeData.Add(1014, 2);
            Store.storeData.Add(1017, 1);
            PassMinutes(300);

            Assert.True(Store.storeData.GetItemCount(1007) > 0);
            Assert.Equal(0, Store.storeData.GetItemCount(1014));
            Assert.Equal(0, Store.storeData.GetItemCount(1017));
        }

        [Fact]
        public void ABuildingsHigherLevelWaitsForTheProsperityItNeeds()
        {
            ArriveAtOutpost(200);
            Towns.UpgradeBuilding(Outpost, 0, "Farm_0");
            ReadDialogs();

            // The second farm upgrade is refused while prosperity is too low.
            Towns.UpgradeBuilding(Outpost, 0, "Farm_1");

            Assert.Contains("The city's prosperity is too low.", ReadDialogs());
            Assert.Equal(1, Towns.GetBuildingLevel(Outpost, "Farm"));
            // Of 200 material, 20 went on the first farm level and the refused upgrade took
            // nothing, leaving 180.
            Assert.Equal(180, GameMgr.Get<IItemManager>().GetGoodsCout(Material));

            // Raising the workshop lifts prosperity enough for the second farm level.
            Towns.UpgradeBuilding(Outpost, 0, "Workshop_0");
            Towns.UpgradeBuilding(Outpost, 0, "Farm_1");

            Assert.Equal(2, Towns.GetBuildingLevel(Outpost, "Farm"));
            Assert.Equal(50, Towns.GetCityProsperity(Outpost, 0));
        }

        [Fact]
        public void AGuardHurtDefendingTheTownIsCuredForCredits()
        {
            ArriveAtOutpost(30);
            Towns.UpgradeBuilding(Outpost, 0, "Defences_0");
            CityJob guard = Towns.GetCityData(Outpost, 0).CityJobs["Defences_1"].First(j => j.jobName == "Defence");
            Personal driver = People.NowPeople[0];
            Towns.ChangePeople(Outpost, guard, driver);
            // Marks the guard as hurt so that the cure window lists him.
            driver.PeopleState = PeopleState.GetHurt;
            TestGame.Data.Get<ItemData>().Money = 500;

            // The window argument "0_5" combines 0 with the Outpost's city ID.
            TestGame.UI.Open("CureSelfCityUI", 2, "", "0_" + Outpost);
            TestGame.Do("click CureSelfCityUI/Content/Item(Clone)/Layout/Money");

            Assert.Equal(0, driver.PeopleState);
            // Treatment costs 200 credits: 500 falls to 300.
            Assert.Equal(300, TestGame.Data.Get<ItemData>().Money);
            // The cured guard keeps his job.
            Assert.Same(driver, guard.personal);
            Assert.Contains("Nobody here needs treatment.", ReadDialogs());
            GameMgr.Get<IItemManager>().AddGoods(1012, 1);
            // Adding a medical kit while nobody is hurt opens no dialog.
            Assert.False(TestGame.UI.FindUI("DialogWindowUI", ""));
        }

        /// <summary>
        /// A town of prosperity 55 (every building raised once) with a guard or a farmer; days pass until a raid comes.
        /// </summary>
        private static List<string> WaitForARaid(bool guarded)
        {
            ArriveAtOutpost(200);
            // Food and item 1000 are added so the crew lasts through the days waited.
            GameMgr.Get<IItemManager>().AddGoods(1007, 100);
            GameMgr.Get<IItemManager>().AddGoods(1000, 100);
            // Raising all five buildings once brings the town to prosperity 55.
            foreach (string building in new[] { "Farm_0", "Workshop_0", "Kitchen_0", "Defences_0", "Warehouse_0" })
            {
                Towns.UpgradeBuilding(Outpost, 0, building);
            }
            SelfCity town = Towns.GetCityData(Outpost, 0);
            // A guard takes the first Defence job, and a farmer takes the first farm job.
            CityJob job = guarded ? town.CityJobs["Defences_1"].First(j => j.jobName == "Defence") : town.CityJobs["Farm_1"][0];
            Towns.ChangePeople(Outpost, job, People.NowPeople[0]);
            ReadDialogs();
            // Raid messages begin with the town's name, "Outpost ".
            return PassDaysUntil("Outpost ");
        }

        /// <summary>Days pass (up to a month) until a dialog starting so shows; returns the dialogs of that day.</summary>
        private static List<string> PassDaysUntil(string start)
        {
            // Passes a day of 1440 minutes at a time, for up to 30 days. If no message starts with
            // the text, it returns an empty list, and the caller's assertions then fail.
            for (int day = 0; day < 30; day++)
            {
                PassMinutes(1440);
                List<string> messages = ReadDialogs();
                if (messages.Any(m => m.StartsWith(start)))
                {
                    return messages;
                }
            }
            return new List<string>();
        }

        [Fact]
        public void AnUndefendedProsperousTownFallsToARaidAndLosesItsWorkers()
        {
            List<string> messages = WaitForARaid(false);

            Assert.Contains("Outpost has no defenders and has fallen!", messages);
            Assert.Contains(messages, m => m.StartsWith("Lost in battle: "));
            // The fallen town has no workers left.
            Assert.Empty(Towns.GetCityData(Outpost, 0).GetCityPeople());
        }

        [Fact]
        public void AGuardedTownMeetsTheRaidInBattle()
        {
            List<string> messages = WaitForARaid(true);

            Assert.Contains("Outpost is under attack!", messages);
            Assert.True(TestGame.UI.FindUI("SCBattleWindow", ""));
            // The town battle window shows the wall at full strength.
            Assert.Contains("SCBattleWindow/CarValue \"Wall: 200/200\"", Host.Scene.Describe());
        }

        [Fact]
        public void ATownOfSomeProsperityIsVisitedByCaravansFromMarketsTheCrewKnows()
        {
            ArriveAtOutpost(20);
            GameMgr.Get<IItemManager>().AddGoods(1007, 100);
            GameMgr.Get<IMarketManager>().GetMarket(1);
            Towns.UpgradeBuilding(Outpost, 0, "Farm_0");
            ReadDialogs();

            // A caravan arrives within the month and opens its shop window, which lists water.
            Assert.Contains("A caravan from Ironport has arrived in Outpost.", PassDaysUntil("A caravan"));
            Assert.Contains("CaravanShopWindow/Content_1/1/Amount \"Water\"", Host.Scene.Describe());
        }
    }
}
