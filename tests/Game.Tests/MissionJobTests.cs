/*
 * Checks commissions (missions) and map tasks through the game and its windows. `TakeACommission`
 * seeds the dice, starts a coast game and raises the driver's morality and every faction's
 * friendliness. It then adds a mission for faction "1" directly and clears the dialogs. The facts
 * then deliver, fail, abort or time out that one mission. `DriveTo` moves the runner onto a city's
 * position, which is what triggers arrival and delivery. `SelfCityJobTests.ReadDialogs` drains and
 * answers the dialogs each step raises, and its returned texts carry the messages that are
 * checked.
 */
using System.Linq;
using UnityEngine;
using UnityEngine.UI;
using Xunit;

namespace Game.Tests
{
    public class MissionJobTests
    {
        /// <summary>
        /// Gear item ID, used here to measure the reward.
        /// </summary>
        private const int Gear = 1006;

        private static IMissionManager Missions => GameMgr.Get<IMissionManager>();

        private static IItemManager Items => GameMgr.Get<IItemManager>();

        private static void DriveTo(int city)
        {
            IMapSystem map = GameMgr.Get<IMapSystem>();
            map.MainRunner.Position = map.GetCityPos(city);
            map.UpdateMainRunner();
            // A short wait lets the arrival handling run before the test reads the results.
            TestGame.Do("wait 0.1");
        }

        /// <summary>A new game on the coast holding a commission from the Iron Legion, accepted as the tavern's window does; the crew's morals and the factions' regard open every town.</summary>
        private static Mission TakeACommission()
        {
            TestGame.Boot();
            // A fixed seed keeps the mission picked and its terms repeatable between runs.
            Random.InitState(14);
            TestGame.Data.LoadLevel(0);
            TestGame.Data.InitGameAll();
            TestGame.Do("wait 0.1");
            GameMgr.Get<IPeopleManager>().Getpeople().NowPeople[0].Morality = 20;
            // Sets every faction's friendliness to 50. The index loop writes into the list in
            // place.
            for (int i = 0; i < GameMgr.Get<IFractionManager>().fractionData().AllFractionFriendly.Count; i++)
            {
                GameMgr.Get<IFractionManager>().fractionData().AllFractionFriendly[i] = 50;
            }
            // Faction "1" is the client that the abort test later checks, shown in the mission
            // window as the Iron Legion.
            Mission mission = Missions.GetMission(Missions.PickMissionId(), "1");
            Missions.AddMission(mission);
            // Answers the dialogs raised by accepting the mission so that later reads start empty.
            SelfCityJobTests.ReadDialogs();
            return mission;
        }

        [Fact]
        public void ACommissionTakenInATavernIsDeliveredToItsTownForTheReward()
        {
            TestGame.Boot();
            Random.InitState(14);
            // Loads level 11, not the coast level 0 the other tests use.
            TestGame.Data.LoadLevel(11);
            TestGame.Data.InitGameAll();
            TestGame.Do("wait 0.1");
            // Confirms the crew choice window that this level opens at start.
            TestGame.Do("click ChoosePeopleWindow/Confirm");
            GameMgr.Get<IPeopleManager>().Getpeople().NowPeople[0].Eloquence = 100;
            foreach (string fraction in new[] { "0", "1", "2", "3", "4", "5" })
            {
                GameMgr.Get<IFractionManager>().ChangeFractionFriendly(fraction, 50, false);
            }
            // taverns of the first map take only job seekers: commissions are had on the Northern Steppe, in Kestrel
            GameMgr.Get<ICityPeopleManager>().PutTypePeopleToCity(3, 101, 1, out _);

            TestGame.UI.Open("BarWindow", 0, "", null);
            // Several items share that label text, so the click goes to the label's parent object
            // rather than through a path.
            SelfCityJobTests.Click(Object.FindObjectsOfType<Text>().First(t => t.text == "Delivery job").transform.parent.gameObject);
            Assert.Contains("MissionWindow/Get [button]", Host.Scene.Describe());
            TestGame.Do("click MissionWindow/Get");
            Assert.Contains("Task accepted.", SelfCityJobTests.ReadDialogs());

            Mission mission = Missions.GetMissionList().Single();
            int goods = Items.GetGoodsCout(mission.Goods);
            int gears = Items.GetGoodsCout(Gear);
            // Precondition: the mission's goods are already carried when it is taken. Without
            // them, arrival would not complete it.
            Assert.True(goods >= mission.GoodsCount);
            DriveTo(mission.CityId[0]);

            Assert.Empty(Missions.GetMissionList());
            Assert.Equal(goods - mission.GoodsCount, Items.GetGoodsCout(mission.Goods));
            // Uses "at least", so gears gained from other sources on arrival do not break the
            // check.
            Assert.True(Items.GetGoodsCout(Gear) >= gears + mission.FinalReward);
            Assert.Contains(SelfCityJobTests.ReadDialogs(), m => m.StartsWith("Task complete! You earned " + mission.FinalReward + " gears"));
        }

        [Fact]
        public void ArrivingWithoutTheGoodsKeepsTheCommissionOpen()
        {
            Mission mission = TakeACommission();
            // Discards every unit of the mission's goods, so arrival finds nothing to deliver.
            Items.DiscardGoods(mission.Goods, Items.GetGoodsCout(mission.Goods));

            DriveTo(mission.CityId[0]);

            Assert.Contains(SelfCityJobTests.ReadDialogs(), m => m.StartsWith("You need " + mission.GoodsCount));
            // The very same mission object must remain the single open one.
            Assert.Same(mission, Missions.GetMissionList().Single());
        }

        [Fact]
        public void AbortingACommissionInItsWindowEndsItAndTheClientTakesOffence()
        {
            Mission mission = TakeACommission();
            int attitude = GameMgr.Get<IFractionManager>().GetFractionAttitude("1");

            TestGame.Do("click Main_UI/MissionMannager/MissionDetail");
            Assert.Contains("MissionPanelUI/ItemContent/Item0/Faction \"(Iron Legion)\"", Host.Scene.Describe());
            TestGame.Do("click MissionPanelUI/ItemContent/Item0/Button");
            TestGame.Do("click MissionWindow/Abort");

            Assert.Empty(Missions.GetMissionList());
            // Aborting costs 10 points of attitude with the client faction "1".
            Assert.Equal(attitude - 10, GameMgr.Get<IFractionManager>().GetFractionAttitude("1"));
            // After the abort, the mission's ID is expected to pass the legality check.
            Assert.True(Missions.CheckMissionIDLegal(mission.Id));
        }

        [Fact]
        public void ACommissionNotDeliveredInTimeFails()
        {
            Mission mission = TakeACommission();
            // Minutes until the deadline plus one. With the deadline 600 minutes away, the clock
            // steps 601 minutes, one past it.
            int late = (mission.FinalTime - GameMgr.Get<IGameTimer>().GetNow()).TotalMinutes + 1;

            // Steps the clock with the tag named NoDriveNoBattle.
            GameMgr.Get<IGameTimer>().StepMinute(late, GameTimerFuncTag.NoDriveNoBattle);

            Assert.Contains("You ran out of time. The task failed.", SelfCityJobTests.ReadDialogs());
            Assert.Empty(Missions.GetMissionList());
        }

        [Fact]
        public void ATaskGivenForAnotherMapIsListedWithThatMapUntilAnEventCallsItOffEverywhere()
        {
            TestGame.NewGame();
            ITaskManager tasks = GameMgr.Get<ITaskManager>();

            GameMgr.Get<IEventManager>().ForceEvent(9441);
            TestGame.Do("wait 0.1");
            SelfCityJobTests.ReadDialogs();
            TestGame.Do("click Main_UI/TaskButton");

            // The task is not in the current map's list, but it does exist when all maps are
            // searched.
            Assert.False(tasks.ExistTask(9442));
            Assert.True(tasks.ExistTaskInAllMap(9442));
            Assert.Contains("TaskPanelUI/TaskList/Item(Clone)/Name \"Chart the Steppe Wells\"", Host.Scene.Describe());
            Assert.Contains("TaskPanelUI/TaskList/Item(Clone)/Map \"The Northern Steppe\"", Host.Scene.Describe());

            // The event fires the first time and is refused the second time, after the task has
            // been called off.
            Assert.True(GameMgr.Get<IEventManager>().TryEvent(9443));
            TestGame.Do("wait 0.1");

            Assert.Contains("Task finished: Chart the Steppe Wells", SelfCityJobTests.ReadDialogs());
            Assert.False(tasks.ExistTaskInAllMap(9442));
            Assert.False(GameMgr.Get<IEventManager>().TryEvent(9443));
        }
    }
}
