/*
 * Drives the car of a new game through the game timer and checks its speed. The distance covered
 * in an hour of driving must equal the speed, and missing tyres, a worn engine and overload must
 * lower it.
 */
using Xunit;

namespace Game.Tests
{
    public class AutoEventTests
    {
        private static AutoMain NewGame()
        {
            TestGame.NewGame();
            return TestGame.Data.Get<AutoData>()._autoMain;
        }

        [Fact]
        public void TheCarDrivesItsDerivedSpeedEachHour()
        {
            AutoMain auto = NewGame();
            Assert.Equal(auto.engine.EnginePower * HardCode.PowerToSpeed, auto.Speed);
            GameMgr.Get<IGameTimer>().StepMinute(1, GameTimerFuncTag.Drive);
            TestGame.Do("wait 0.1");

            float distance = TestGame.Data.AllDistance;
            float speed = auto.Speed;
            GameMgr.Get<IGameTimer>().StepMinute(60, GameTimerFuncTag.Drive);

            // Sixty minutes of driving must add one hour's speed to the distance, e.g. a speed of
            // 40 moves 100 to 140, compared to one decimal place.
            Assert.Equal(distance + speed, TestGame.Data.AllDistance, 1);
        }

        [Fact]
        public void MissingTyresADamagedEngineAndOverloadSlowTheCar()
        {
            AutoMain auto = NewGame();
            float full = auto.Speed;
            TestGame.Do("click Main_UI/AutoTire");

            auto.AutoTires.RemoveRange(0, 5);
            auto.engine.EngineDurable = 1;
            TestGame.Do("wait 0.1");
            // The expected speed is the full speed times 0.5 and 0.75, e.g. 80 becomes 30.
            Assert.Equal(full * 0.5f * 0.75f, auto.Speed);

            GameMgr.Get<IItemManager>().AddGoods(1018, 1000);
            TestGame.Do("wait 0.1");
            Assert.True(auto.SumWeight > auto.Load);
            Assert.True(auto.Speed < full * 0.5f * 0.75f);
        }
    }
}
