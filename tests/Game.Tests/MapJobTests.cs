/*
 * Drives the truck across the first map through the game's real input path: keys, mouse moves and
 * clicks are sent as TestGame.Do commands, and the map camera turns map points into screen points.
 * Most tests start from the local NewGame, which seeds Unity's random generator so the weather
 * repeats, loads level 0, and confirms the start dialogs. A route is planned by right-clicking on
 * the open map, then pressing NewMapUI's Go button and waiting in real time. Command finds a
 * command bar row by its shown text and clicks it by path and index; PlanConnector uses both to
 * lay the same road for the two road tests.
 */
using System.Linq;
using Xunit;

namespace Game.Tests
{
    public class MapJobTests
    {
        private static IMapSystem Map => GameMgr.Get<IMapSystem>();

        private static IGameTimer Timer => GameMgr.Get<IGameTimer>();

        /// <summary>
        /// Read afresh on each access, so it always gives the current count of goods 1002.
        /// </summary>
        private static int Gas => GameMgr.Get<IItemManager>().GetGoodsCout(1002);

        /// <summary>
        /// A new game on the first map with a fixed dice (the weather forecast), arrived in Ironport as a step of the
        /// runner arrives; raids (the battle area's job) are kept off the road. Waits allow for the worst weather
        /// (a sandstorm takes 3 of the truck's 5 horsepower).
        /// </summary>
        private static void NewGame()
        {
            TestGame.Boot();
            // Seeding before the game starts fixes its random draws, so the weather the waits
            // allow for is the same on every run.
            UnityEngine.Random.InitState(11);
            TestGame.Data.LoadLevel(0);
            TestGame.Data.InitGameAll();
            // One update makes the game register that the runner stands in the start city, as a
            // step of driving would.
            Map.UpdateMainRunner();
            TestGame.Do("wait 0.1");
            // Start-up may show any number of dialogs. Each one is confirmed until none is left,
            // so tests begin with no window open.
            while (TestGame.UI.FindUI("DialogWindowUI"))
            {
                TestGame.Do("click DialogWindowUI/ButtonList/Item(Clone)");
            }
            TestGame.Data.Get<BattleData>().DangerValue = -1000;
        }

        /// <summary>Moves the mouse over a map point, as the map camera shows it (and clicks there).</summary>
        internal static void MouseAt(UnityEngine.Vector2 point, string click = "")
        {
            // Turns a map position into the screen position the map camera currently shows it at.
            UnityEngine.Vector3 screen = UnityEngine.Object.FindObjectOfType<MapCameraController>().ToScreenPoint(point);
            TestGame.Do($"mouse {screen.x} {screen.y}");
            // An empty click string only moves the mouse; any other value sends a second command
            // that clicks at the same spot.
            if (click.Length > 0)
            {
                TestGame.Do($"mouse {screen.x} {screen.y} click");
            }
        }

        /// <summary>Right-clicks a map point on the open map: the route goes there.</summary>
        internal static void PlanTo(float x, float y)
        {
            MouseAt(new UnityEngine.Vector2(x, y));
            // In Unity's KeyCode names, Mouse1 is the right button; pressing it with the pointer
            // on the point sets the route's end there.
            TestGame.Do("key Mouse1");
        }

        /// <summary>Clicks the command bar's button that shows this name (its rows share one name: the n-th is picked).</summary>
        internal static void Command(string name)
        {
            // Both button lists are searched in order, and the first shown row whose texts include
            // the name is used.
            foreach (string list in new[] { "CommandUI/ButtonParent", "CommandUI/ButtonParent2" })
            {
                UnityEngine.Transform parent = Host.Scene.Find(list).transform;
                // Rows that are not active are skipped, since hidden pooled rows share the shown
                // rows' name.
                UnityEngine.Transform row = parent.Cast<UnityEngine.Transform>().FirstOrDefault(r => r.gameObject.activeSelf
                    && r.GetComponentsInChildren<UnityEngine.UI.Text>().Any(t => t.text == name));
                if (row != null)
                {
                    // n counts the earlier siblings with the same name, hidden ones included, to
                    // match the path's [n] index among same-named children. With two hidden rows
                    // before the match, n is 2.
                    int n = parent.Cast<UnityEngine.Transform>().TakeWhile(r => r != row).Count(r => r.name == row.name);
                    TestGame.Do($"click {list}/{row.name}[{n}]/FuncButton");
                    return;
                }
            }
            // Reached only when no shown row in either list carries the text.
            Assert.Fail(name + " is not offered");
        }

        [Fact]
        public void TheFirstTripOfACoastGameArrivesInIronportOnceAndKeepsItsRoute()
        {
            TestGame.NewGame();
            // Uses the shared TestGame.NewGame rather than the seeded local one; Main_UI/Map opens
            // the map.
            TestGame.Do("click Main_UI/Map");
            PlanTo(-100, 250);
            TestGame.Do("click NewMapUI/GoButton");
            TestGame.Do("wait 1");

            var messages = new System.Collections.Generic.List<string>();
            // Every dialog the trip raised is confirmed in turn and its message kept. This lets
            // the test check how often arrival was announced and that no no-route message
            // appeared.
            while (TestGame.UI.FindUI("DialogWindowUI"))
            {
                messages.Add(Host.Scene.Find("DialogWindowUI/Message").GetComponent<UnityEngine.UI.Text>().text);
                TestGame.Do("click DialogWindowUI/ButtonList/Item(Clone)");
            }
            Assert.Single(messages, m => m.StartsWith("You arrive at Ironport."));
            Assert.DoesNotContain("There is no route there.", messages);
        }

        [Fact]
        public void ChoosingDusthavenOnTheMapDrivesThereAlongTheCoastRoad()
        {
            NewGame();
            TestGame.Data.Get<PeopleData>().NowPeople[0].Hungry = 200; // the driver gets hungry (210 of 300) on the way and eats
            int gas = Gas;
            // Sums every kind of food, so whatever is eaten on the way lowers the total.
            int food = GameMgr.Get<IItemManager>().GetAllFood().Sum(f => f.GoodsCout);
            GameDateTime start = Timer.GetNow();

            TestGame.Do("click Main_UI/Map");
            PlanTo(-100, 250);
            // The right-click landed near Dusthaven, which the description list shows as its first
            // item.
            Assert.Contains("NewMapUI/DescriptionParent/Item0/Name \"Dusthaven\"", Host.Scene.Describe());
            TestGame.Do("click NewMapUI/GoButton");
            TestGame.Do("wait 32");

            // 610 km of the Coast Road to Dusthaven's gate, at 44 km/h in fair weather, 20 km/h in a sandstorm
            Assert.Equal(2, GameMgr.Get<ICityManager>().GetCityId());
            Assert.Contains("/FuncButton/Scroll/Text \"Leave Town\"", Host.Scene.Describe());
            // The distance is allowed 10 km either side of 610, since the runner's path need not
            // measure exactly 610.
            Assert.InRange(TestGame.Data.AllDistance, 600, 620);
            // Integer division gives the bounds: 610 / 44 is 13, so the low end is 780 minutes;
            // 610 / 20 is 30, so the high end is 1800 minutes.
            Assert.InRange((Timer.GetNow() - start).TotalMinutes, 610 / 44 * 60, 610 / 20 * 60);
            // Both gas and food are checked only to have fallen, not by set amounts.
            Assert.True(Gas < gas);
            Assert.True(GameMgr.Get<IItemManager>().GetAllFood().Sum(f => f.GoodsCout) < food);
        }

        [Fact]
        public void WithoutARouteTheTruckStaysAndSaysWhy()
        {
            NewGame();
            TestGame.Do("click Main_UI/Map");
            // Go is pressed without any right-click, so no route end exists.
            TestGame.Do("click NewMapUI/GoButton");
            Assert.Contains("DialogWindowUI/Message \"There is no route there.\"", Host.Scene.Describe());
        }

        [Fact]
        public void DrivingIntoTheRedHillsSetsTheirTerrainAndEndsTheSurveyTaskMarkedThere()
        {
            NewGame();
            ITaskManager tasks = GameMgr.Get<ITaskManager>();
            // Fires event 9320 directly, which gives task 9321 with a map marker trigger.
            TestGame.DebugEvent(9320);
            // Fills marker with the id of task 9321's trigger, which must be a TriggerTask.
            Assert.True(tasks.TryGetTaskTrigger(9321, 0, out int marker));
            Assert.IsType<TriggerTask>(Map.GetTrigger(marker).TriggerController);
            TestGame.Do("click NewEventUI/SelectionList/Selection0");
            // Key L opens the task panel; Locate on the second task moves the map camera to the
            // marker at (-350, 500).
            TestGame.Do("key L");
            TestGame.Do("click TaskPanelUI/TaskList/Item(Clone)[1]/Locate"); // below the coast's first task
            Assert.Equal(new UnityEngine.Vector2(-350, 500), UnityEngine.Object.FindObjectOfType<MapCameraController>().InMapPosition);
            TestGame.Do("click MissionAndTaskMapUI/Return");
            int gear = GameMgr.Get<IItemManager>().GetGoodsCout(1006);

            // Starting 210 units west of the marker keeps the drive short.
            Map.MainRunner.Position = new UnityEngine.Vector2(-560, 500); // open ground west of the hills
            TestGame.Do("click Main_UI/Map");
            PlanTo(-350, 500);
            TestGame.Do("click NewMapUI/GoButton");
            TestGame.Do("wait 14");

            // Arriving sets the Mount terrain parameter with a map temperature effect of -2, ends
            // the task for a rise in goods 1006, and removes the marker trigger.
            Assert.True(GameMgr.Get<IStateSceneManager>().TryGetParams("Mount", out _));
            Assert.Equal(-2, GameMgr.Get<IStateSceneManager>().ParamsResult.GetMapAffectTemperature());
            Assert.False(tasks.ExistTask(9321));
            Assert.True(GameMgr.Get<IItemManager>().GetGoodsCout(1006) > gear);
            Assert.Null(Map.GetTrigger(marker));
        }

        [Fact]
        public void DrivingIntoTheWanderingTraderOpensHisEventAndHeLeaves()
        {
            NewGame();
            // Find takes the first TriggerRunnerEvent, and the trigger object is kept so its
            // removal can be checked by reference.
            MapTrigger traderTrigger = Map.GetCurrentMap().TriggerList.Find(t => t.TriggerController is TriggerRunnerEvent);
            Timer.StepMinute(130, GameTimerFuncTag.NoDriveNoBattle); // he walks his first leg, then rests
            TestGame.Do("wait 0.1");
            // The position is read after the step and wait, once he has stopped on his first leg.
            UnityEngine.Vector2 trader = traderTrigger.Collide.Position;
            int water = GameMgr.Get<IItemManager>().GetGoodsCout(1000);

            // Starting 40 units south keeps the planned drive to him short.
            Map.MainRunner.Position = trader + new UnityEngine.Vector2(0, -40);
            TestGame.Do("click Main_UI/Map");
            PlanTo(trader.x, trader.y);
            TestGame.Do("click NewMapUI/GoButton");
            TestGame.Do("wait 3");
            Assert.Contains("NewEventUI/Title \"Wandering Trader\"", Host.Scene.Describe());
            TestGame.Do("click NewEventUI/SelectionList/Selection0");

            // Choice 0 gives 10 of goods 1000, and the trader's trigger then leaves the map.
            Assert.Equal(water + 10, GameMgr.Get<IItemManager>().GetGoodsCout(1000));
            Assert.DoesNotContain(traderTrigger, Map.GetCurrentMap().TriggerList);
        }

        [Fact]
        public void RestingInCampRestsCrewAndEngineAndWaitingOutTheWeatherRunsTheClockToTheNextWeather()
        {
            NewGame();
            Personal driver = TestGame.Data.Get<PeopleData>().NowPeople[0];
            AutoMain truck = TestGame.Data.Get<AutoData>()._autoMain;
            // Fatigue and Burden are raised first so that the rest can be seen to lower them.
            driver.Fatigue = 60;
            truck.Burden = 100;

            Command("Leave Town");
            Command("Make Camp");
            Command("Rest 8 Hours");
            // Leaving town, making camp and resting 8 hours brings the clock display to Day 1
            // 09:00.
            Assert.Contains("Main_UI/_totaltimeText \"Day 1 09:00\"", Host.Scene.Describe());
            Assert.True(driver.Fatigue < 60);
            Assert.True(truck.Burden < 100);

            // The current weather spell ends at Start + Last; the expected clock text is Start +
            // Last + 1, formatted by ToMomentString.
            Weather.AllWeather spell = TestGame.Data.Get<WeatherData>().NowWeather.allweather;
            string next = "Main_UI/_totaltimeText \"" + (spell.Start + spell.Last + 1).ToMomentString() + "\"";
            Command("Wait Out the Weather");
            // Waiting at once moves the next spell's start to the old spell's end. The display
            // still shows 09:00 while the WaitTime window runs the clock.
            Assert.Equal(spell.Start + spell.Last, TestGame.Data.Get<WeatherData>().NowWeather.allweather.Start);
            Assert.True(TestGame.UI.FindUI("WaitTime"));
            Assert.Contains("Main_UI/_totaltimeText \"Day 1 09:00\"", Host.Scene.Describe());
            // After 16 real seconds the window is gone, and the display reads the expected time.
            TestGame.Do("wait 16");
            Assert.False(TestGame.UI.FindUI("WaitTime"));
            Assert.Contains(next, Host.Scene.Describe());
        }

        [Fact]
        public void AfterThirtyDaysSpringTurnsToSummerWhoseHeatAddsToTheTemperature()
        {
            NewGame();
            // Steps 30 days of 24 times 60 minutes, 43200 in all, at once; the wait lets the
            // season display catch up.
            Timer.StepMinute(30 * 24 * 60, GameTimerFuncTag.NoDriveNoBattle);
            TestGame.Do("wait 0.1");
            Assert.Contains("Main_UI/_seasonText \"Season: Summer\"", Host.Scene.Describe());
            TestGame.Do("click Main_UI/TempEffect");
            // The temperature panel, opened by TempEffect, lists +2 from the season ahead of the
            // weather's share.
            Assert.Contains("\"Season: +2\\nWeather: ", Host.Scene.Describe());
        }

        [Fact]
        public void KeysOpenTheirWindowsAndSpaceStopsAndRestartsTheTruck()
        {
            NewGame();
            TestGame.Do("key T");
            Assert.True(TestGame.UI.FindUI("TeamWindow"));
            TestGame.Do("key T");
            Assert.False(TestGame.UI.FindUI("TeamWindow"));

            TestGame.Do("key M"); // only if nothing lies over the map button
            Assert.True(TestGame.UI.FindUI("NewMapUI"));
            PlanTo(-100, 250);
            TestGame.Do("click NewMapUI/GoButton");
            TestGame.Do("wait 1");
            // Space stops the truck. A real second later the state is StopState, and the clock has
            // not moved.
            TestGame.Do("key Space");
            GameDateTime stopped = Timer.GetNow();
            TestGame.Do("wait 1");
            Assert.Equal("StopState", GameMgr.Get<IStateSceneManager>().GetCommandState());
            Assert.Equal(stopped, Timer.GetNow());
            // A second Space restarts the truck; after another second the state is RunState and
            // the clock has moved on.
            TestGame.Do("key Space");
            TestGame.Do("wait 1");
            Assert.Equal("RunState", GameMgr.Get<IStateSceneManager>().GetCommandState());
            Assert.True(Timer.GetNow() > stopped);
        }

        [Fact]
        public void TheWheelZoomsTheMapUnlessTheSearchIsOpenAndLocateFindsTheTruck()
        {
            NewGame();
            TestGame.Do("click Main_UI/Map");
            MapCameraController view = UnityEngine.Object.FindObjectOfType<MapCameraController>();
            UnityEngine.Camera camera = view.GetComponent<UnityEngine.Camera>();

            TestGame.Do("wheel 1");
            // One wheel step shrinks the orthographic size from 540 by zoomSpeed. With the filter
            // open, a second step leaves it unchanged.
            Assert.Equal(540 - view.zoomSpeed, camera.orthographicSize);
            TestGame.Do("click NewMapUI/ShowFilterToggle");
            TestGame.Do("wheel 1");
            Assert.Equal(540 - view.zoomSpeed, camera.orthographicSize);

            // The view is moved away first, so Locate must bring it back to the runner's position.
            view.InMapPosition = new UnityEngine.Vector2(500, 300);
            TestGame.Do("click NewMapUI/LocateButton");
            Assert.Equal(Map.MainRunner.Position, view.InMapPosition);
        }

        /// <summary>In Ironport's road office: plans the short C-S Road from the Coast Road to the Salt Road and confirms it.</summary>
        private static MapTrigger PlanConnector()
        {
            // Ten points cover the road's cost of 1, leaving 9 once the plan is confirmed.
            GameMgr.Get<ITeamManager>().GetPoliticPoint().CurrentPoliticPoint = 10;
            Command("Plan Roads");
            // LeftButton starts planning; the two clicks set the road's ends on the roads named in
            // the comments beside them.
            TestGame.Do("click RoadBuildUI/LeftButton");
            MouseAt(new UnityEngine.Vector2(-521.9f, -87.5f), "click"); // 100 km up the Coast Road
            MouseAt(new UnityEngine.Vector2(-501f, -164.1f), "click");  // 100 km down the Salt Road
            TestGame.Do("wait 0.1");
            Assert.Contains("RoadBuildUI/NewRoadInfo \"Start: Coast Road\\nEnd: Salt Road\"", Host.Scene.Describe());
            TestGame.Do("click RoadBuildUI/LeftButton");
            TestGame.Do("click DialogWindowUI/ButtonList/Item(Clone)");
            // After the plan is confirmed, the budget shows a length of 79.4 and the cost and
            // materials checked below.
            Assert.Contains("RoadBuildUI/Budget \"Length: 79.4", Host.Scene.Describe());
            Assert.Contains("Cost: 1 political points (you have 10, total 1)\\nMaterials: Building Material x2, Wood x6", Host.Scene.Describe());
            TestGame.Do("click RoadBuildUI/LeftButton");
            TestGame.Do("click RoadBuildUI/RightButton");
            TestGame.Do("click DialogWindowUI/ButtonList/Item(Clone)");
            Assert.Equal(9, GameMgr.Get<ITeamManager>().GetPoliticPoint().CurrentPoliticPoint);
            // Finds the road by name among map 0's roads; List.Find gives null if no road has that
            // name.
            return Map.GetAllRoads(0).Find(r => r.Name == "C-S Road");
        }

        [Fact]
        public void APlannedRoadIsBuiltFromMaterialsAndTimeAndThenCarriesTheTruck()
        {
            NewGame();
            MapTrigger road = PlanConnector();
            TriggerRoad plan = (TriggerRoad)road.TriggerController;
            // GetPosition(0.5f) gives the middle of the road's path. While the road is being
            // built, its collide does not contain that point.
            UnityEngine.Vector2 middle = ((PathCollide)road.Collide).GetPosition(0.5f);
            Assert.Equal(TriggerRoad.BuildingState.UnderBuilding, plan.buildingState);
            Assert.False(road.Collide.CheckInclude(middle));

            // The 2 and 6 added match the material counts the budget listed.
            GameMgr.Get<IItemManager>().AddGoods(1009, 2); // bought in Ironport
            GameMgr.Get<IItemManager>().AddGoods(1018, 6);
            TestGame.Do("click Main_UI/Map");
            PlanTo(-521.9f, -87.5f);
            TestGame.Do("click NewMapUI/GoButton");
            TestGame.Do("wait 5");
            // Driving to the road's start reaches its build point, whose window reports that
            // construction has stopped; AddAll hands over all of goods 1009.
            Assert.Contains("BuildPointUI/HintInfo \"<color=red>Construction has stopped.</color>\"", Host.Scene.Describe());
            TestGame.Do("click BuildPointUI/AddAll");
            Assert.Equal(0, GameMgr.Get<IItemManager>().GetGoodsCout(1009));
            TestGame.Do("click DialogWindowUI/ButtonList/Item(Clone)");
            TestGame.Do("click BuildPointUI/Cancel");

            // An 8-hour rest lets building finish. Two dialogs then report the factions' change
            // and the finished road with its 26 points.
            Command("Make Camp");
            Command("Rest 8 Hours");
            Assert.Contains("DialogWindowUI/Message \"The new road changed how the factions see you:", Host.Scene.Describe());
            TestGame.Do("click DialogWindowUI/ButtonList/Item(Clone)");
            Assert.Contains("DialogWindowUI/Message \"The road C-S Road is finished! Political points +26.\"", Host.Scene.Describe());
            Assert.Equal(TriggerRoad.BuildingState.Built, plan.buildingState);
            // Once built, the road's collide contains its middle.
            Assert.True(road.Collide.CheckInclude(middle));

            TestGame.Do("click DialogWindowUI/ButtonList/Item(Clone)");
            TestGame.Do("click Main_UI/Map");
            PlanTo(middle.x, middle.y);
            TestGame.Do("click NewMapUI/GoButton");
            TestGame.Do("wait 4");
            // The truck ends within 1 unit of the road's middle and stands on Road terrain.
            Assert.True(UnityEngine.Vector2.Distance(middle, Map.MainRunner.Position) < 1);
            Assert.True(GameMgr.Get<IStateSceneManager>().TryGetParams("Road", out _));
        }

        [Fact]
        public void ARoadUnderConstructionIsRemovedForItsPoliticalCost()
        {
            NewGame();
            MapTrigger road = PlanConnector();
            // The first build point's trigger id is kept so that its removal along with the road
            // can be checked.
            int buildPoint = ((TriggerRoad)road.TriggerController).buildPoints[0].triggerID;

            Command("Plan Roads");
            // Clicking the road's middle in planning mode selects it for removal.
            MouseAt(((PathCollide)road.Collide).GetPosition(0.5f), "click");
            Assert.Contains("RoadBuildUI/DeleteBudget \"Start: Coast Road\\nEnd: Salt Road\\n\\nRemoving it costs 1 political points.\"", Host.Scene.Describe());
            TestGame.Do("click RoadBuildUI/LeftButton");
            Assert.Contains("DialogWindowUI/Message \"Removing this road costs 1 political points. Go on?\"", Host.Scene.Describe());
            TestGame.Do("click DialogWindowUI/ButtonList/Item(Clone)");

            // Removal costs 1 more point, taking 9 down to 8, and takes away both the road and its
            // build point trigger.
            Assert.Equal(8, GameMgr.Get<ITeamManager>().GetPoliticPoint().CurrentPoliticPoint);
            Assert.DoesNotContain(road, Map.GetAllRoads(0));
            Assert.Null(Map.GetTrigger(buildPoint));
        }
    }
}
