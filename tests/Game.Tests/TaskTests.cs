/*
 * Follows a task from start to finish and through a save. Forcing event 9400 gives task 9401 aimed
 * at city 2, and the task panel lists it by name with a Locate button. Moving the main runner onto
 * that city's position ends the task and adds 10 of item 1002. The second test stores task 9401
 * under key 11 with target city 102, then saves and reloads to check that both are kept.
 */
using Xunit;

namespace Game.Tests
{
    public class TaskTests
    {
        [Fact]
        public void ATaskGivenByAnEventTargetsItsCityAndEndsOnArrival()
        {
            TestGame.Boot();
            TestGame.Data.LoadLevel(0);
            TestGame.Data.InitGameAll();
            ITaskManager tasks = GameMgr.Get<ITaskManager>();
            IMapSystem map = GameMgr.Get<IMapSystem>();

            GameMgr.Get<IEventManager>().ForceEvent(9400);
            TestGame.Do("wait 0.1");

            Assert.True(tasks.ExistTask(9401));
            Assert.True(tasks.TryGetTaskCity(9401, out int city));
            Assert.Equal(2, city);
            TestGame.UI.Open("TaskPanelUI");
            Assert.Contains("TaskPanelUI/TaskList/Item(Clone)/Name \"Deliver the Letter\"", Host.Scene.Describe());
            Assert.Contains("TaskPanelUI/TaskList/Item(Clone)/Locate [button]", Host.Scene.Describe());

            int gas = GameMgr.Get<IItemManager>().GetGoodsCout(1002);
            map.MainRunner.Position = map.GetCityPos(2);
            // Position alone is set first, then UpdateMainRunner is called and frames run, so
            // arrival is checked at the new spot before the asserts.
            map.UpdateMainRunner();
            TestGame.Do("wait 0.1");

            Assert.False(tasks.ExistTask(9401));
            Assert.Equal(gas + 10, GameMgr.Get<IItemManager>().GetGoodsCout(1002));
        }

        [Fact]
        public void TasksAndTheirTargetsSurviveASave()
        {
            TestGame.Boot();
            TestGame.Data.LoadLevel(0);
            TestGame.Data.InitGameAll();
            GameMgr.Get<ITaskManager>().AddTask(9401, 11);
            GameMgr.Get<ITaskManager>().SetTaskTargetCity(9401, 11, 102);

            TestGame.Data.SaveToFile("tasks.json");
            TestGame.Data.LoadFromFile("tasks.json");

            Assert.True(GameMgr.Get<ITaskManager>().ExistTaskInAllMap(9401));
            // The task was added with 11 as its second argument, so the test expects
            // ExistTaskInAllMap to find it while the plain ExistTask does not. The three-argument
            // TryGetTaskCity reads it back under that same 11.
            Assert.False(GameMgr.Get<ITaskManager>().ExistTask(9401));
            Assert.True(GameMgr.Get<ITaskManager>().TryGetTaskCity(9401, 11, out int city));
            Assert.Equal(102, city);
        }
    }
}
