using System.Linq;
using Xunit;

namespace Game.Tests
{
    public class MapJobTests
    {
        private static IMapSystem Map => GameMgr.Get<IMapSystem>();

        private static IGameTimer Timer => GameMgr.Get<IGameTimer>();

        private static int Gas => GameMgr.Get<IItemManager>().GetGoodsCout(1002);

        /// <summary>A new game on the first map; raids (the battle area's job) are kept off the road.</summary>
        private static void NewGame()
        {
            TestGame.Boot();
            TestGame.Data.LoadLevel(0);
            TestGame.Data.InitGameAll();
            TestGame.Do("wait 0.1");
            TestGame.Data.Get<BattleData>().DangerValue = -1000;
        }

        /// <summary>On the map the camera centres on the truck, one map unit a pixel: a map point's screen position.</summary>
        private static void PlanTo(float x, float y)
        {
            UnityEngine.Vector2 truck = Map.MainRunner.Position;
            TestGame.Do($"mouse {960 + x - truck.x} {540 + y - truck.y}");
            TestGame.Do("key Mouse1");
            TestGame.Do("wait 0.1");
        }

        [Fact]
        public void ChoosingDusthavenOnTheMapDrivesThereAlongTheCoastRoad()
        {
            NewGame();
            TestGame.Data.Get<PeopleData>().NowPeople[0].Hungry = 200; // the driver gets hungry (210 of 300) on the way and eats
            int gas = Gas;
            int food = GameMgr.Get<IItemManager>().GetAllFood().Sum(f => f.GoodsCout);
            GameDateTime start = Timer.GetNow();

            TestGame.Do("click Main_UI/Map");
            PlanTo(-100, 250);
            Assert.Contains("NewMapUI/DescriptionParent/Item0/Name \"Dusthaven\"", Host.Scene.Describe());
            TestGame.Do("click NewMapUI/GoButton");
            TestGame.Do("wait 15");

            // 610 km of the Coast Road to Dusthaven's gate at 44 km/h
            Assert.Equal(2, GameMgr.Get<ICityManager>().GetCityId());
            Assert.Contains("CommandUI/ButtonParent/Item0(Clone)/FuncButton/Scroll/Text \"Leave Town\"", Host.Scene.Describe());
            Assert.InRange((Timer.GetNow() - start).TotalMinutes, 13 * 60, 15 * 60);
            Assert.True(Gas < gas);
            Assert.True(GameMgr.Get<IItemManager>().GetAllFood().Sum(f => f.GoodsCout) < food);
        }

        [Fact]
        public void WithoutARouteOrFuelTheTruckStaysAndSaysWhy()
        {
            NewGame();
            TestGame.Do("click Main_UI/Map");
            TestGame.Do("click NewMapUI/GoButton");
            Assert.Contains("DialogWindowUI/Message \"There is no route there.\"", Host.Scene.Describe());
            TestGame.Do("click DialogWindowUI/ButtonList/Item(Clone)");

            GameMgr.Get<IItemManager>().GetGoods(1002).GoodsCout = 5;
            TestGame.Do("click Main_UI/Map");
            PlanTo(-100, 250);
            TestGame.Do("click NewMapUI/GoButton");
            TestGame.Do("wait 3");
            Assert.Contains("DialogWindowUI/Message \"The tank is empty. Buy fuel before you drive on.\"", Host.Scene.Describe());
            Assert.Equal(0, Gas);
            Assert.True(Timer.IsStop);
            TestGame.Do("click DialogWindowUI/ButtonList/Item(Clone)");

            UnityEngine.Vector2 stopped = Map.MainRunner.Position;
            TestGame.Do("click CommandUI/ButtonParent/Item0/FuncButton");
            TestGame.Do("wait 1");
            Assert.Contains("The tank is empty", Host.Scene.Describe());
            Assert.Equal(stopped, Map.MainRunner.Position);
        }
    }
}
