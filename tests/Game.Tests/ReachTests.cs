using System;
using System.Linq;
using Xunit;

namespace Game.Tests
{
    /// <summary>
    /// What a new coast game reaches by playing: a place to hunt, gather and fish within a day's drive of Ironport.
    /// </summary>
    public class ReachTests
    {
        private static IItemManager Items => GameMgr.Get<IItemManager>();

        /// <summary>Opens the map, right-clicks a map point (as the map camera shows it) and sets off.</summary>
        private static void DriveTo(float x, float y)
        {
            TestGame.Do("click Main_UI/Map");
            UnityEngine.Vector3 screen = UnityEngine.Object.FindObjectOfType<MapCameraController>().ToScreenPoint(new UnityEngine.Vector2(x, y));
            TestGame.Do($"mouse {screen.x} {screen.y}");
            TestGame.Do("key Mouse1");
            TestGame.Do("wait 0.1");
            TestGame.Do("click NewMapUI/GoButton");
        }

        /// <summary>Clicks the command bar's button that shows this name.</summary>
        private static void Command(string name)
        {
            string line = Host.Scene.Describe().Split('\n').First(l => l.StartsWith("CommandUI/") && l.EndsWith("/Scroll/Text \"" + name + "\""));
            TestGame.Do("click " + line.Substring(0, line.IndexOf("/Scroll/Text", StringComparison.Ordinal)));
        }

        [Fact]
        public void DriftwoodCreekADaysDriveFromIronportOffersHuntingGatheringAndFishing()
        {
            TestGame.NewGame();
            TestGame.Data.Get<BattleData>().DangerValue = -1000; // no raid on the way (the battle is the other test's job)
            DriveTo(-820, -280);
            while (TestGame.UI.FindUI("DialogWindowUI"))
            {
                TestGame.Do("click DialogWindowUI/ButtonList/Item(Clone)"); // the first step arrives in Ironport
            }
            Command("Leave Town");
            DriveTo(-820, -280);
            TestGame.Do("wait 14"); // 255 km off the road, at 40 km/h in fair weather

            string screen = Host.Scene.Describe();
            Assert.Contains("Main_UI/_totaltimeText \"Day 1 ", screen);
            Assert.Contains("/Scroll/Text \"Hunt\"", screen);
            Assert.Contains("/Scroll/Text \"Fish\"", screen);
            Assert.Contains("DialogWindowUI/Message \"You have reached your destination.\"", screen);
            TestGame.Do("click DialogWindowUI/ButtonList/Item(Clone)");
            int[] creek = { 1018, 1016 }; // its wood and fruit
            int gathered = creek.Sum(Items.GetGoodsCout);
            Command("Gather");
            Assert.Contains("DialogWindowUI/Message \"You gathered: ", Host.Scene.Describe());
            Assert.True(creek.Sum(Items.GetGoodsCout) > gathered);
        }
    }
}
