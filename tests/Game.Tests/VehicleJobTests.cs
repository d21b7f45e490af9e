/*
 * Tests truck upkeep through the UI, using PeopleJobTests' start, parking, command and text
 * helpers through the static import. Each test records a speed or stock count first and compares
 * afterwards. A removed tire lowers RealSpeed until the workshop fits a spare. The durability lost
 * to forced event 9708 is repaired for gears. A fitted bumper raises durability to 120 and blocks
 * event 9708 until it is removed. Crafting with no 11001 is refused.
 */
using Xunit;
using static Game.Tests.PeopleJobTests;

namespace Game.Tests
{
    public class VehicleJobTests
    {
        private static IItemManager Items => GameMgr.Get<IItemManager>();

        private static AutoMain Truck => TestGame.Data.Get<AutoData>()._autoMain;

        [Fact]
        public void ATakenOffTireSlowsTheTruckAndTheWorkshopFitsASpare()
        {
            StartGame();
            TestGame.Do("click Main_UI/AutoTire");
            // Spares are counted after the AutoTire click, so the last assert measures only the
            // spare the workshop fits.
            int spares = Items.GetGoodsCout(1001);
            ParkAt(Road);
            Command("Make Camp");
            int speed = Number("Main_UI/RealSpeed");

            Command("Check the Tires");
            TestGame.Do("click LookTire/Auto/Tire_3");
            Assert.Equal("No tire", Text("LookTire/Auto/Tire_3/Value"));
            // Taking off one tire changes the shown count from 10/10 to 9/10.
            Assert.Equal("9/10", Text("Main_UI/TireText"));
            Assert.True(Number("Main_UI/RealSpeed") < speed);

            Command("Maintain the Truck");
            TestGame.Do("click FactoryWindow/MaintainWindow/Tire");
            Assert.Equal("10/10", Text("Main_UI/TireText"));
            Assert.Equal(speed, Number("Main_UI/RealSpeed"));
            Assert.Equal(spares - 1, Items.GetGoodsCout(1001));
        }

        [Fact]
        public void APotholesDamageIsRepairedInTheWorkshop()
        {
            StartGame();
            ParkAt(Road);
            int speed = Number("Main_UI/RealSpeed"), gears = Items.GetGoodsCout(1006);
            GameMgr.Get<IEventManager>().ForceEvent(9708);
            TestGame.Do("wait 0.1");
            Assert.Equal("80/100", Text("Main_UI/DurableText"));
            Assert.True(Number("Main_UI/RealSpeed") < speed);
            Command("Make Camp");
            Command("Maintain the Truck");

            TestGame.Do("click FactoryWindow/MaintainWindow/Durable");
            Assert.Equal("Repair 20 points for 100 gears", Text("RepairPanel/Cost"));
            TestGame.Do("click RepairPanel/Confirm");
            TestGame.Do("click FactoryWindow/MaintainWindow/Engine");

            Assert.Equal("100/100", Text("Main_UI/DurableText"));
            Assert.Equal(speed, Number("Main_UI/RealSpeed"));
            // 100 gears go to the 20-point repair shown in RepairPanel, and 50 more are expected
            // from the Engine click, so 150 fewer in all.
            Assert.Equal(gears - 100 - 50, Items.GetGoodsCout(1006));
        }

        [Fact]
        public void AFittedBumperArmoursTheTruckUntilItIsTakenOff()
        {
            StartGame();
            Items.AddGoods(5002, 1);
            TestGame.Do("click Main_UI/Parts");

            TestGame.Do("click PartsPanel/Content/Parts_0");
            ClickItem("PartsWindow/Content", "Reinforced Bumper");
            Assert.Equal("Parts 1/10", Text("Main_UI/Parts/Text"));
            Assert.Equal("120/120", Text("Main_UI/DurableText"));
            // Event 9708 is the one forced in the pothole test. While the bumper is fitted,
            // TryEvent is expected to refuse it.
            Assert.False(GameMgr.Get<IEventManager>().TryEvent(9708));

            TestGame.Do("click PartsPanel/Content/Parts_0/RemoveButton");
            Assert.Equal("100/100", Text("Main_UI/DurableText"));
            // A count of exactly 1 after removal assumes the new game holds no 5002 before the one
            // added above.
            Assert.Equal(1, Items.GetGoodsCout(5002));
        }

        [Fact]
        public void CraftingWithoutItsMaterialsIsRefused()
        {
            StartGame();
            // Adding the negative of the current count empties item 11001, e.g. 7 in stock adds -7
            // and leaves 0.
            Items.AddGoods(11001, -Items.GetGoodsCout(11001));
            int racks = Items.GetGoodsCout(5003);
            TestGame.Do("click Main_UI/Synthesis");

            TestGame.Do("click Synthesis/Content/SynthesisNodes(Clone)/SynthesisButton");

            Assert.Equal("Not enough materials.", Text("DialogWindowUI/Message"));
            Assert.Equal(racks, Items.GetGoodsCout(5003));
        }
    }
}
