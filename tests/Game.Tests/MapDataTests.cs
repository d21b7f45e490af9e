/*
 * Checks the first map's layout: the start city, the commands each city offers, the stairs between
 * map 0 and the underground map, and the road links between cities. Helpers place the runner on a
 * city's position and then update it, so the game reacts as if the runner arrived by driving.
 * Another helper lists the names of the commands the state scene manager currently enables.
 */
using System.Collections.Generic;
using System.Linq;
using UnityEngine;
using Xunit;

namespace Game.Tests
{
    public class MapDataTests
    {
        private static IMapSystem Map => GameMgr.Get<IMapSystem>();

        /// <summary>Drives into a city of the current map as a step of the runner does.</summary>
        private static void ArriveAt(int cityId)
        {
            Map.MainRunner.Position = Map.GetCityPos(cityId);
            Map.UpdateMainRunner();
        }

        private static List<string> Commands()
        {
            var commands = new List<CommandButtonInfo>();
            // GetEnableCommand fills the list it is given instead of returning a new one.
            GameMgr.Get<IStateSceneManager>().GetEnableCommand(commands);
            return commands.Select(c => c.Name).ToList();
        }

        [Fact]
        public void ANewGameFromTheTitleStartsInIronportOnTheCoast()
        {
            TestGame.Boot();
            TestGame.Do("click Start_UI/StartPannel/Start");
            TestGame.Do("click ScreenUI/Screen_0");
            // Confirms the new-game dialog; the short wait then lets the start city and dungeon
            // data settle before they are read.
            TestGame.Do("click DialogWindowUI/ButtonList/Item(Clone)");
            TestGame.Do("wait 0.1");

            Assert.Equal("The Dry Coast", Map.GetCurrentMap().mapName);
            Assert.Equal(Map.GetCityPos(1), Map.MainRunner.Position);
            Assert.True(TestGame.Data.HasDungeon());
        }

        [Fact]
        public void TownCommandsFollowTheCityModules()
        {
            TestGame.NewGame(0);

            ArriveAt(1);
            Assert.Contains("Search the Town", Commands());
            Assert.DoesNotContain("Explore the Dungeon", Commands());

            // Arriving in city 4 both changes the current city id and adds the dungeon command
            // that city 1 lacks.
            ArriveAt(4);
            Assert.Equal(4, GameMgr.Get<ICityManager>().GetCityId());
            Assert.Contains("Explore the Dungeon", Commands());
        }

        [Fact]
        public void DeepgateStairsLeadToTheUndercityAndBack()
        {
            TestGame.NewGame(0);
            ArriveAt(6);

            // In city 6, event 9306 switches to the underground map and puts the runner on city
            // 201.
            Assert.True(GameMgr.Get<IEventManager>().TryEvent(9306));
            Assert.Equal(MapTypeEnum.Underground, Map.GetCurrentMap().mapType);
            Assert.Equal(Map.GetCityPos(201), Map.MainRunner.Position);

            ArriveAt(201);
            // Event 9307 from city 201 returns to map 0 at city 6, so the two events form a round
            // trip.
            Assert.True(GameMgr.Get<IEventManager>().TryEvent(9307));
            Assert.Equal(0, TestGame.Data.CurrentMap);
            Assert.Equal(Map.GetCityPos(6), Map.MainRunner.Position);
        }

        [Fact]
        public void TheBranchRoadLinksDeepgateToBothEndsOfTheSaltRoad()
        {
            TestGame.NewGame(0);

            // GetLinkCondition is reached through the concrete MapSystem, so the interface is
            // cast.
            HashSet<MapSystem.LinkedCity> links = ((MapSystem)Map).GetLinkCondition(0);

            // Freshly made LinkedCity values are found in the set, so the set compares them by
            // value. City 6 links to cities 1 and 3, but not to city 2.
            Assert.Contains(new MapSystem.LinkedCity(1, 6), links);
            Assert.Contains(new MapSystem.LinkedCity(3, 6), links);
            Assert.DoesNotContain(new MapSystem.LinkedCity(2, 6), links);
        }
    }
}
