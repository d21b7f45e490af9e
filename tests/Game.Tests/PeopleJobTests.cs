/*
 * Tests the crew jobs through the game's windows: the hero window, changes of driver, hunger and
 * starvation, treatment, wages, equipment, levels, cooking, fishing, gathering and hunting. The
 * shared helpers start a seeded game, park the caravan where a command is offered, click commands
 * and list items by their shown text, and read numbers from window texts. Each test sets up state
 * directly (goods counts, forced events, member fields), acts through the UI, then checks both the
 * texts shown and the game data. Tests that depend on chance, such as curing, fishing or hunting,
 * loop or accept either outcome.
 */
using System.Linq;
using System.Text.RegularExpressions;
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.UI;
using Xunit;

namespace Game.Tests
{
    public class PeopleJobTests
    {
        /// <summary>A new game on the coast, with the main window and the commands open (dice seeded: camping draws attacks at random).</summary>
        internal static void StartGame()
        {
            TestGame.Boot();
            // This is UnityEngine.Random; seed 7 makes the random draws of a run repeat, such as
            // attacks while camping.
            Random.InitState(7);
            TestGame.Data.LoadLevel(0);
            TestGame.Data.InitGameAll();
            TestGame.Do("wait 0.1");
        }

        /// <summary>Places on the coast map: the Coast Road (camping), Whisper Woods (hunting, gathering), Grey Lake (fishing).</summary>
        internal static readonly Vector2 Road = new Vector2(-350, 50), Woods = new Vector2(550, 250), Lake = new Vector2(700, -450);

        /// <summary>Moves the stopped caravan to a place, whose commands then show.</summary>
        internal static void ParkAt(Vector2 place)
        {
            IMapSystem map = GameMgr.Get<IMapSystem>();
            // Setting the position alone does not move the caravan; UpdateMainRunner applies it.
            map.MainRunner.Position = place;
            map.UpdateMainRunner();
            // Marks the command bar for rebuilding so it shows the new place's commands.
            CommandUI.SetDirty();
            TestGame.Do("wait 0.1");
        }

        internal static string Text(string path)
        {
            return Host.Scene.Find(path).GetComponent<Text>().text;
        }

        /// <summary>The first number a text shows ("45/300" → 45).</summary>
        internal static int Number(string path)
        {
            // Reads the first integer, sign included: "45/300" gives 45 and "-3 left" gives -3; a
            // text with no digits makes int.Parse throw.
            return int.Parse(Regex.Match(Text(path), @"-?\d+").Value);
        }

        /// <summary>Clicks the command button of that name in the command bar.</summary>
        internal static void Command(string name)
        {
            // Hidden buttons are skipped, so a command only counts when it is offered at this
            // place; First throws when none shows the name.
            Button button = TestGame.UI.GetUI("CommandUI").GetComponentsInChildren<Button>()
                .First(b => b.gameObject.activeInHierarchy && b.GetComponentInChildren<Text>().text == name);
            button.onClick.Invoke();
            TestGame.Do("wait 0.1");
        }

        /// <summary>Clicks the button of the list item showing that text (list items share their names).</summary>
        internal static void ClickItem(string list, string text, string button = "Button")
        {
            // Searches only the list's direct children that are active, and clicks the child named
            // by button ("Button" unless given, "Slot" in the cook window).
            Transform item = Host.Scene.Find(list).transform.Cast<Transform>()
                .First(t => t.gameObject.activeInHierarchy && t.GetComponentsInChildren<Text>().Any(x => x.text == text));
            item.Find(button).GetComponent<Button>().onClick.Invoke();
            TestGame.Do("wait 0.1");
        }

        /// <summary>The first button of the dialog on top (OK / Confirm).</summary>
        internal static void Confirm()
        {
            ((DialogWindowUI)TestGame.UI.GetUI("DialogWindowUI")).OnButtonClick(0);
            TestGame.Do("wait 0.1");
        }

        /// <summary>
        /// The first crew member; the tests treat it as the driver as a new game starts.
        /// </summary>
        private static Personal Driver => TestGame.Data.Get<PeopleData>().NowPeople[0];

        private static IItemManager Items => GameMgr.Get<IItemManager>();

        [Fact]
        public void TheHeroWindowShowsTheDriverAndAnEventChangesHim()
        {
            StartGame();
            TestGame.Do("click Main_UI/Hero/BG/Hero (0)/Hero_1");
            Assert.Equal("The Driver", Text("HeroWindow/Name"));

            // Event 9707 changes the driver: the reopened hero window must show fatigue 30 and the
            // Iron Stomach trait.
            GameMgr.Get<IEventManager>().ForceEvent(9707);
            TestGame.Do("click Main_UI/Hero/BG/Hero (0)/Hero_1");

            Assert.Equal(30, Number("HeroWindow/FatigueValue"));
            Assert.Contains(TestGame.UI.GetUI("HeroWindow").GetComponentsInChildren<Text>(), t => t.text == "Iron Stomach");
        }

        [Fact]
        public void ADrifterJoinsAndTakesTheWheelFromTheRightClickMenu()
        {
            StartGame();
            // Event 9710 adds a drifter as the second member, read before the wait.
            GameMgr.Get<IEventManager>().ForceEvent(9710);
            Personal drifter = TestGame.Data.Get<PeopleData>().NowPeople[1];
            TestGame.Do("wait 0.1");

            // A right click on the drifter's portrait opens the set-hero panel; SetBtn swaps the
            // driving role.
            Host.Scene.Find("Main_UI/Hero/BG/Hero (1)/Hero_1").GetComponent<HeroButton>()
                .OnPointerClick(new PointerEventData(EventSystem.current) { button = PointerEventData.InputButton.Right });
            TestGame.Do("click SetHeroPanel/SetBtn");

            // Identity 1 for the drifter and 0 for the former driver is how the swap shows; the
            // panel closes afterwards.
            Assert.Equal(1, drifter.Identity);
            Assert.Equal(0, Driver.Identity);
            Assert.False(TestGame.UI.FindUI("SetHeroPanel"));
        }

        [Fact]
        public void ADrunkDriverHandsTheWheelOnAndADismissedOneStopsTheCaravan()
        {
            // arrived in Ironport on the way to Dusthaven; in the tavern the driver drinks to meet a mate, who is hired
            StartGame();
            TestGame.Do("click Main_UI/Map");
            // Plans a route to (-100, 250) and sets off; the dialogs on arrival are closed.
            MapJobTests.PlanTo(-100, 250);
            TestGame.Do("click NewMapUI/GoButton");
            CityJobTests.CloseDialogs();
            // Goods 1006 is raised to 1000 before the tavern visit.
            Items.GetGoods(1006).GoodsCout = 1000;
            Command("Tavern");
            TestGame.Do("click PubWindow/Content/BarPeopleItem(Clone)/Button");
            Confirm();
            // The tavern dialog's first choice is taken, then the mate is recruited and the tavern
            // closed; the driver must now be drunk.
            TestGame.Do("click DialogPeople2WindowUI/ButtonList/Item(Clone)[0]");
            CityJobTests.CloseDialogs();
            TestGame.Do("click EmployeeWindow1/RecruitBtn");
            TestGame.Do("click PubWindow/Close");
            Assert.True(Driver.PeopleDrunk > 0);

            // Auto change is on: the sober mate takes the wheel from the drunk driver
            Command("Drive");
            TestGame.Do("wait 1");
            // With the mate at the wheel the caravan keeps moving.
            Assert.Equal(1, TestGame.Data.Get<PeopleData>().NowPeople[1].Identity);
            Assert.False(GameMgr.Get<IGameTimer>().IsStop);

            TestGame.Do("click Main_UI/Hero/BG/Hero (1)/Hero_1");
            // Dismissing the mate from the car leaves nobody to drive, so the clock stops.
            TestGame.Do("click HeroWindow/GetOffTheCarSet");
            Confirm();
            TestGame.Do("wait 1");
            Assert.True(GameMgr.Get<IGameTimer>().IsStop);

            // Drive puts the drunk driver at the wheel, who is taken off it with nobody to take over
            CityJobTests.CloseDialogs();
            Command("Drive");
            TestGame.Do("wait 1");
            // Driving again puts the drunk driver at the wheel, who leaves it; the clock stays
            // stopped.
            Assert.Equal("The driver is drunk and leaves the wheel.", Text("DialogWindowUI/Message"));
            CityJobTests.CloseDialogs();
            TestGame.Do("wait 1");
            Assert.True(GameMgr.Get<IGameTimer>().IsStop);
        }

        [Fact]
        public void RestingInCampMakesTheCrewHungryAndTheyEatFromTheFoodWindow()
        {
            StartGame();
            ParkAt(Road);
            Command("Make Camp");
            Command("Rest 8 Hours");
            TestGame.Do("click Main_UI/Hero/BG/Hero (0)/Hero_1");
            // Integer division counts whole hours of the game so far: 490 minutes give 8.
            int hours = GameMgr.Get<IGameTimer>().GetNow().TotalMinutes / 60, rations = Items.GetGoodsCout(1007);
            // an attack may cut the rest short; every hour spent adds its hunger and thirst
            Assert.Equal(hours * TestGame.Data.TableAgent.GetInt("Base", "HungerUp"), Number("HeroWindow/HungerValue"));
            Assert.Equal(hours * TestGame.Data.TableAgent.GetInt("Base", "ThirstyUp"), Number("HeroWindow/ThirstValue"));

            int hunger = Number("HeroWindow/HungerValue");
            TestGame.Do("click HeroWindow/Eat");
            ClickItem("EatFoodUI/Food", "Ration");

            Assert.True(Number("HeroWindow/HungerValue") < hunger);
            Assert.Equal(rations - 1, Items.GetGoodsCout(1007));
        }

        [Fact]
        public void WithNoFoodLeftAStarvingMemberDies()
        {
            StartGame();
            // Adding the negated count empties the rations, whatever the start gives.
            Items.AddGoods(1007, -Items.GetGoodsCout(1007));
            Driver.Hungry = HardCode.Get_People_Hungry_Max(Driver);
            // The driver is at maximum hunger and has been hungry for HungerDeath days (24 hours
            // each), so the next rest kills him.
            Driver.HungryTime = GameMgr.Get<IGameTimer>().GetNow() - GameDateTime.ByHours(24 * TestGame.Data.TableAgent.GetInt("Base", "HungerDeath"));

            ParkAt(Road);
            Command("Make Camp");
            Assert.Equal("No food left!", Text("DialogWindowUI/Message"));
            // With no food, making camp warns and switches automatic eating off.
            Assert.False(MainUI.AutoEat);
            Command("Rest 8 Hours");
            // The rest is confirmed and the death is reported.
            Confirm();
            Assert.Equal("The Driver starved to death.", Text("DialogWindowUI/Message"));
            Confirm();

            // The crew list is empty once the only member has died.
            Assert.Empty(TestGame.Data.Get<PeopleData>().NowPeople);
        }

        [Fact]
        public void AnInjuredMemberIsTreatedWithAMedicalKitFromTheCureWindow()
        {
            StartGame();
            // PeopleState 1 marks the driver injured before the cure window opens.
            Driver.PeopleState = 1;
            int kits = Items.GetGoodsCout(1012);
            TestGame.Do("click Main_UI/Hero/BG/Hero (0)/Hero_1");

            TestGame.Do("click HeroWindow/Cure");
            ClickItem("CurePeopleUI/Medicine", "Medical Kit");
            Confirm();

            Assert.Equal(kits - 1, Items.GetGoodsCout(1012));
            // The kit is always used, but treatment may fail, so the message is matched to the
            // state that resulted.
            Assert.Equal(Driver.PeopleState == 0 ? "The Driver's injuries were treated." : "The Driver is still injured.", Text("DialogWindowUI/Message"));
        }

        [Fact]
        public void AHiredDrifterIsPaidFromTheHeroWindowAndAnUnpaidWageIsOwed()
        {
            StartGame();
            // PayMode turns wages on for this game.
            TestGame.Data.Get<MapDatas>().GameModes.PayMode = true;
            GameMgr.Get<IEventManager>().ForceEvent(9710);
            Personal mate = TestGame.Data.Get<PeopleData>().NowPeople[1];
            ItemData money = TestGame.Data.Get<ItemData>();
            int credit = money.Money;
            // Every dialog raised by the drifter joining is confirmed before the hero window is
            // used.
            while (TestGame.UI.FindUI("DialogWindowUI"))
            {
                Confirm();
            }

            TestGame.Do("click Main_UI/Hero/BG/Hero (1)/Hero_1");
            TestGame.Do("click HeroWindow/PayButton");
            Confirm();
            // Paying deducts the mate's wage from the credit, and the dialog names the sum.
            Assert.Equal($"You paid {mate.Pay} credit.", Text("DialogWindowUI/Message"));
            Assert.Equal(credit - mate.Pay, money.Money);
            Confirm();

            // With no credit left, event 9711 is forced twice; the dialogs must report that the
            // mate cannot be paid and has one month unpaid, and the hero window shows the debt.
            money.Money = 0;
            GameMgr.Get<IEventManager>().ForceEvent(9711);
            GameMgr.Get<IEventManager>().ForceEvent(9711);
            Assert.Equal($"Not enough credit to pay {mate.Name}.", Text("DialogWindowUI/Message"));
            Confirm();
            Assert.Equal($"{mate.Name} hasn't been paid for 1 months.", Text("DialogWindowUI/Message"));
            Assert.Equal($"Wage: {mate.Pay} credit a month (1 months unpaid)", Text("HeroWindow/CurrentPay"));
        }

        [Fact]
        public void AKnifeFromTheGoodsIsWornAndTakenOffInTheHeroWindow()
        {
            StartGame();
            // Knife 9001 is put in the goods; wearing it must add 3 to combat and take it out of
            // the goods.
            Items.AddGoods(9001, 1);
            TestGame.Do("click Main_UI/Hero/BG/Hero (0)/Hero_1");
            int combat = Number("HeroWindow/FightValueNumber");

            TestGame.Do("click HeroWindow/EquipHandFight");
            ClickItem("EquipWindow/Content", "Kitchen Knife");
            Assert.Equal("Kitchen Knife", Text("HeroWindow/EquipHandFight/Description"));
            Assert.Equal(combat + 3, Number("HeroWindow/FightValueNumber"));
            Assert.Equal(0, Items.GetGoodsCout(9001));

            // Taking it off restores the combat value and returns the knife to the goods.
            TestGame.Do("click HeroWindow/DischargeButtonHandFight");
            Assert.Equal("Nothing equipped", Text("HeroWindow/EquipHandFight/Description"));
            Assert.Equal(combat, Number("HeroWindow/FightValueNumber"));
            Assert.Equal(1, Items.GetGoodsCout(9001));
        }

        [Fact]
        public void ExperienceLevelsTheDriverUpAndHisPointRaisesASkill()
        {
            StartGame();
            // Event 9709 gives the driver a skill point at level 1; five books (goods 1008) are
            // added for raising a skill.
            GameMgr.Get<IEventManager>().ForceEvent(9709);
            Items.AddGoods(1008, 5);
            int cook = Driver.Cook, books = Items.GetGoodsCout(1008);
            TestGame.Do("click Main_UI/Hero/BG/Hero (0)/Hero_1");
            Assert.StartsWith("Level 1 ", Text("HeroWindow/BG3/Text"));

            // Raising cooking spends the point and consumes books.
            TestGame.Do("click HeroWindow/BG3/UpgradeBtn");
            TestGame.Do("click HeroUpgradeWindow/Upgrade_cook/UpgradeButton");

            Assert.True(Driver.Cook > cook);
            Assert.True(Items.GetGoodsCout(1008) < books);
            Assert.Equal(0, Driver.Experience.SpecialPoint);
        }

        [Fact]
        public void ACampCookGrillsAFishAndTheDriverEatsIt()
        {
            StartGame();
            // One fish (goods 1029) must become grilled fish 16004 in the camp kitchen.
            Items.AddGoods(1029, 1);
            ParkAt(Road);
            Command("Make Camp");
            Command("Cook");

            // The fish goes into a cooking slot; its list item's button is named "Slot".
            ClickItem("CookUI/Package", "Fish", "Slot");
            TestGame.Do("click CookUI/Cook");
            Food grilled = TestGame.Data.Get<ItemData>().foods.Single(f => f.ID == 16004);
            Assert.Equal(0, Items.GetGoodsCout(1029));
            Assert.Equal($"You cooked {grilled.FullName}.", Text("DialogWindowUI/Message"));

            TestGame.Do("click Main_UI/Hero/BG/Hero (0)/Hero_1");
            TestGame.Do("click HeroWindow/Eat");
            ClickItem("EatFoodUI/Food", grilled.FullName);
            Assert.Equal(0, grilled.GoodsCout);
            // Eating the grilled fish brings hunger to 0, and the dish is used up.
            Assert.Equal(0, Number("HeroWindow/HungerValue"));

            // two dishes at once of what no recipe knows: both come out as poor as one alone
            Items.AddGoods(1016, 2);
            Items.AddGoods(1020, 2);
            Items.AddGoods(1026, 2);
            Command("Cook");
            ClickItem("CookUI/Package", "Fruit", "Slot");
            ClickItem("CookUI/Package", "Spices", "Slot");
            ClickItem("CookUI/Package", "Chicken", "Slot");
            TestGame.Do("click CookUI/CookAll");
            // Moving the slider to 1 selects the largest amount, 2 with two of each ingredient, as
            // the title shows.
            TestGame.Do("set ChooseAmountPanel/Slider 1");
            Assert.Equal("Choose amount 2", Text("ChooseAmountPanel/TitleText"));
            TestGame.Do("click ChooseAmountPanel/Confirm");
            Food dish = TestGame.Data.Get<ItemData>().foods.Single(f => f.ID == 16000);
            Assert.Equal(2, dish.GoodsCout);
            // Both dishes are the generic 16000 with quality 3, the same as cooking one alone.
            Assert.Equal(3, (int)dish.Characteristic["Quality"]);
        }

        [Fact]
        public void AHookedFishIsReeledInWithTheRod()
        {
            StartGame();
            ParkAt(Lake);
            Command("Fish");
            int fish = Items.GetGoodsCout(1029) + Items.GetGoodsCout(1030);

            TestGame.Do("click FishingUI/UseRod");
            // Ticks of 0.05 seconds, at most 2000 of them, stop early once the result dialog
            // opens.
            for (int i = 0; i < 2000 && !TestGame.UI.FindUI("DialogWindowUI"); i++)
            {
                // reel in while the rod holds, let the line out when it is about to break
                FishingData line = GameMgr.Get<IAreaItemManager>().FishingData;
                // The < binds tighter than ==, so the rod is clicked when the reeling state equals
                // "strength below 20": reeling at strength 15 gives true == true, so the line is
                // let out; not reeling at strength 50 gives false == false, so reeling starts
                // again.
                if (line.hasFish && line.fishing == line.strength < 20)
                {
                    TestGame.Do("click FishingUI/UseRod");
                }
                TestGame.Do("wait 0.05");
            }

            Assert.StartsWith("You brought back: ", Text("DialogWindowUI/Message"));
            Assert.True(Items.GetGoodsCout(1029) + Items.GetGoodsCout(1030) > fish);
        }

        [Fact]
        public void GatheringInTheWoodsFillsTheGoods()
        {
            StartGame();
            ParkAt(Woods);
            // The goods gathering can give in the woods; their summed count must rise.
            int[] collectable = { 1014, 1016, 1017, 1018, 1022 };
            int gathered = collectable.Sum(Items.GetGoodsCout);

            Command("Gather");
            Assert.StartsWith("You gathered: ", Text("DialogWindowUI/Message"));
            Assert.True(collectable.Sum(Items.GetGoodsCout) > gathered);
        }

        [Fact]
        public void AHuntAtDriftwoodCreekShootsItsRabbitsWhichTheCreekThenNames()
        {
            StartGame();
            Vector2 creek = new Vector2(-820, -280);
            ParkAt(creek);
            int rabbits = Items.GetGoodsCout(1028);
            while (!TestGame.UI.FindUI("HuntUI"))
            {
                // Repeats until the hunt window appears; each failed try uses up game time.
                Command("Hunt"); // two hours, until the team finds tracks
            }
            string clock = Text("Main_UI/_totaltimeText");
            // Approaching must move the clock on, raise the animal's alert and shorten the
            // distance.
            int alert = Number("HuntUI/Alert"), distance = Number("HuntUI/Distance");
            TestGame.Do("click HuntUI/Approach");
            Assert.NotEqual(clock, Text("Main_UI/_totaltimeText"));
            Assert.True(Number("HuntUI/Alert") > alert && Number("HuntUI/Distance") < distance);

            // At most 100 steps, ending as soon as the rabbit count changes: a dialog ends a
            // failed hunt, no hunt window starts a new hunt, otherwise it shoots at a shoot rate
            // of 20 or more and approaches below that.
            for (int i = 0; i < 100 && Items.GetGoodsCout(1028) == rabbits; i++)
            {
                if (TestGame.UI.FindUI("DialogWindowUI"))
                    TestGame.Do("click DialogWindowUI/ButtonList/Item(Clone)"); // spotted, vanished or missed: the hunt is over
                else if (!TestGame.UI.FindUI("HuntUI"))
                    Command("Hunt");
                else
                    TestGame.Do(Number("HuntUI/ShootRate") >= 20 ? "click HuntUI/Shoot" : "click HuntUI/Approach");
            }
            // The result names rabbits and the hunt window is closed.
            Assert.StartsWith("You brought back: Rabbit x", Text("DialogWindowUI/Message"));
            Assert.False(TestGame.UI.FindUI("HuntUI"));

            TestGame.Do("click DialogWindowUI/ButtonList/Item(Clone)");
            TestGame.Do("click Main_UI/Map");
            MapJobTests.MouseAt(creek);
            // Hovering over the creek on the map must now list its hunt; Describe shows the
            // newline as \n.
            Assert.Contains("Hunting: Rabbit\\n", Host.Scene.Describe());
        }
    }
}
