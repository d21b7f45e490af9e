using System.Linq;
using Xunit;

namespace Game.Tests
{
    /// <summary>
    /// What a new coast game reaches by playing: a place to hunt, gather and fish within a day's drive of Ironport, and a gun and a Molotov from the workbench.
    /// </summary>
    public class ReachTests
    {
        private static IItemManager Items => GameMgr.Get<IItemManager>();

        /// <summary>Opens the map, plans a route to that map point and sets off.</summary>
        private static void DriveTo(float x, float y)
        {
            // Opening the map first is required: the route planner acts on the map window, and
            // GoButton only exists once a route has been planned.
            TestGame.Do("click Main_UI/Map");
            MapJobTests.PlanTo(x, y);
            TestGame.Do("click NewMapUI/GoButton");
        }

        [Fact]
        public void DriftwoodCreekADaysDriveFromIronportOffersHuntingGatheringAndFishing()
        {
            TestGame.NewGame();
            TestGame.Data.Get<BattleData>().DangerValue = -1000; // no raid on the way (the battle is the other test's job)
            DriveTo(-820, -280);
            // The first leg stops in Ironport and raises a chain of dialogs. Each is answered with
            // its first button until none is left.
            while (TestGame.UI.FindUI("DialogWindowUI"))
            {
                TestGame.Do("click DialogWindowUI/ButtonList/Item(Clone)"); // the first step arrives in Ironport
            }
            // The second leg starts from inside Ironport, so the town is left before the same
            // point is planned again.
            MapJobTests.Command("Leave Town");
            DriveTo(-820, -280);
            TestGame.Do("wait 14"); // 255 km off the road, at 40 km/h in fair weather

            string screen = Host.Scene.Describe();
            // The trailing space keeps "Day 10" and later from matching, so this holds only if
            // arrival falls on the first day.
            Assert.Contains("Main_UI/_totaltimeText \"Day 1 ", screen);
            Assert.Contains("/Scroll/Text \"Hunt\"", screen);
            Assert.Contains("/Scroll/Text \"Fish\"", screen);
            Assert.Contains("DialogWindowUI/Message \"You have reached your destination.\"", screen);
            TestGame.Do("click DialogWindowUI/ButtonList/Item(Clone)");
            int[] creek = { 1018, 1016 }; // its wood and fruit
            // Wood and fruit are summed, so gathering either one of them passes the check.
            int gathered = creek.Sum(Items.GetGoodsCout);
            MapJobTests.Command("Gather");
            Assert.Contains("DialogWindowUI/Message \"You gathered: ", Host.Scene.Describe());
            Assert.True(creek.Sum(Items.GetGoodsCout) > gathered);
        }

        [Fact]
        public void ANewGameCraftsAPistolAndAMolotovAndFightsWithThem()
        {
            TestGame.NewGame();
            TestGame.Do("click Main_UI/Synthesis");
            // Each tab crafts its first recipe and confirms the dialog. The equip step below
            // likewise takes the first item listed in each slot.
            foreach (string tab in new[] { "Gun", "Throw" })
            {
                TestGame.Do("click Synthesis/" + tab);
                TestGame.Do("click Synthesis/Content/SynthesisNodes(Clone)/SynthesisButton");
                TestGame.Do("click DialogWindowUI/ButtonList/Item(Clone)");
            }
            TestGame.Do("click Synthesis/Close");
            TestGame.Do("click Main_UI/Hero/BG/Hero (0)/Hero_1");
            foreach (string slot in new[] { "Gun", "Throw" })
            {
                TestGame.Do("click HeroWindow/Equip" + slot);
                TestGame.Do("click EquipWindow/Content/Item(Clone)/Button");
            }
            Assert.Contains("HeroWindow/EquipGun/Description \"Pistol\"", Host.Scene.Describe());
            Assert.Contains("HeroWindow/EquipThrow/Description \"Molotov\"", Host.Scene.Describe());
            TestGame.Do("click HeroWindow/Close");

            TestGame.DebugEvent(9800);
            TestGame.Do("click NewEventUI/SelectionList/Selection0");
            TestGame.Do("click UnderAttackUI/FastBattle");
            CurrentBattle battle = GameMgr.Get<IBattleManager>().GetCurrentBattle();
            int ammo = Items.GetGoodsCout(1003);
            TestGame.Do("click BattleWindow/BattleBtnShoot");
            // One shot must use exactly one unit of item 1003.
            Assert.Equal(ammo - 1, Items.GetGoodsCout(1003));
            // The test advances until the enemy is at distance 2 or less. It is capped at ten
            // rounds so a battle that never closes cannot hang the test.
            for (int round = 0; round < 10 && battle.CurDistance > 2; round++)
            {
                TestGame.Do("wait 0.5");
                TestGame.Do("click BattleWindow/BattleBtnNext");
            }
            TestGame.Do("wait 0.5");
            int enemy = battle.EnemyBattle;
            TestGame.Do("click BattleWindow/PeoplePivot/BattleHeroItem(Clone)/Throw");
            Assert.True(battle.EnemyBattle < enemy);
            // Only one Molotov was crafted, so after the throw the option must no longer show.
            Assert.DoesNotContain("Throw Molotov", Host.Scene.Describe());
        }
    }
}
