using System.Collections.Generic;
using System.Linq;
using UnityEngine.UI;
using Xunit;

namespace Game.Tests
{
    public class DungeonJobTests
    {
        private const int Water = 1000, Gear = 1006;

        private static IDungeonCityManager Dungeons => GameMgr.Get<IDungeonCityManager>();

        private static IItemManager Items => GameMgr.Get<IItemManager>();

        private static PeopleData People => TestGame.Data.Get<PeopleData>();

        /// <summary>
        /// A new game arrived at the Old Mine with that many mates hired, its "Explore the Dungeon" command chosen: the preparation window.
        /// A fixed seed lays the mine's chests and enemies out the same way each run.
        /// </summary>
        private static void AtTheMine(int mates, int seed)
        {
            UnityEngine.Random.InitState(seed);
            TestGame.NewGame();
            People.NowPeople.AddRange(People.AllPeople.Where(p => !People.NowPeople.Contains(p)).Take(mates).ToList());
            IMapSystem map = GameMgr.Get<IMapSystem>();
            map.MainRunner.Position = map.GetCityPos(4);
            map.UpdateMainRunner();
            TestGame.Do("wait 0.1");
            while (TestGame.UI.FindUI("DialogWindowUI"))
            {
                BattleJobTests.Press("DialogWindowUI/ButtonList");
            }
            BattleJobTests.Press("CommandUI/ButtonParent", "Explore the Dungeon");
            BattleJobTests.Press("DialogWindowUI", "Go in");
        }

        /// <summary>
        /// Goes in.
        /// </summary>
        private static CurrentDungeonData Start()
        {
            TestGame.Do("click DungeonPrepareUI/StartBtn");
            return Dungeons.GetCurrentDungeon();
        }

        /// <summary>
        /// Selects the team on the map and sends it to that cell: the first click on the cell plans the route, the second walks it.
        /// </summary>
        private static void Move(Team team, string cell)
        {
            TestGame.Do($"click DungeonUI/MapRect/CellRect/{team.positionId}_Map/Unit/{team.GetTeamId()}");
            TestGame.Do($"click DungeonUI/MapRect/CellRect/{cell}_Map/CellBtn");
            TestGame.Do($"click DungeonUI/MapRect/CellRect/{cell}_Map/CellBtn");
            TestGame.Do("wait 1");
        }

        /// <summary>
        /// Leaves the mine from the map window (unless the game already offers it), confirming the dialogs before the retreat's.
        /// </summary>
        private static void Retreat()
        {
            if (!Offered("Retreat"))
            {
                TestGame.Do("click DungeonUI/ReturnToCar");
            }
            while (!Offered("Retreat"))
            {
                BattleJobTests.Press("DialogWindowUI/ButtonList");
            }
            BattleJobTests.Press("DialogWindowUI", "Retreat");
        }

        private static bool Offered(string button)
        {
            return Host.Scene.Describe().Contains("DialogWindowUI/ButtonList/Item(Clone)/Text \"" + button + "\"");
        }

        [Fact]
        public void ATeamCarriesWaterIntoTheOldMineWalksItCellByCellDrinksAndRetreatsWithTheRest()
        {
            AtTheMine(0, 1);
            TestGame.Do("click DungeonPrepareUI/Content_CarStore/Item(Clone)[1]/ItemBtn");
            Assert.Equal("Water", Host.Scene.Find("DungeonPrepareUI/ExchangeItemName").GetComponent<Text>().text);
            TestGame.Do("click DungeonPrepareUI/SelectTarget/Item(Clone)");
            TestGame.Do("click DungeonPrepareUI/PlusMuch");
            TestGame.Do("click DungeonPrepareUI/ChooseAmountPanel/Panel/Confirm");
            Assert.Contains("Capacity/CapacityRate \"10/30\"", Host.Scene.Describe());
            Assert.Equal(30, Items.GetGoodsCout(Water));

            CurrentDungeonData dungeon = Start();
            Team team = dungeon.allTeams.Values.Single();
            string next = Dungeons.GetNearbyReachableCell(team.positionId).First(c => c.PassBlockType == Cell_Info.PassBlockEnum.Pass
                && !dungeon.allEnemyUnits.ContainsKey(c.positionIdStr) && !dungeon.currentDungeon.Chests.ContainsKey(c.positionIdStr)).positionIdStr;
            int explored = dungeon.currentDungeon.exploredCells.Count;
            Move(team, next);
            Assert.Equal(next, team.positionId);
            Assert.True(dungeon.currentDungeon.exploredCells.Count > explored);
            Assert.Contains($"DungeonUI/ExploreRateValue \"{dungeon.currentDungeon.ExploreRate}%\"", Host.Scene.Describe());

            Personal driver = People.NowPeople[0];
            driver.Thirsty = 50;
            TestGame.Do($"click DungeonUI/SideTeamIndex/{team.GetTeamId()}");
            BattleJobTests.Press("DungeonUI/SideTeamUI/ExtendArea/Member/MemberInfo/Backpack");
            TestGame.Do("click DungeonItemPanel/UseBtn");
            Assert.Equal(0, driver.Thirsty);
            Assert.Equal(9, Dungeons.GetProperty(driver.PeopleID).Single(i => i.ID == Water).GoodsCout);

            TestGame.Do("click DungeonUI/NextTurn");
            Assert.Contains("DungeonUI/ExploreTurnValue \"1/30\"", Host.Scene.Describe());
            Retreat();
            Assert.False(TestGame.UI.FindUI("DungeonUI"));
            Assert.Equal(39, Items.GetGoodsCout(Water));
        }

        [Fact]
        public void MeetingEnemiesStartsATurnBattleThatTheTeamWinsAndTheTrophiesGoToTheGoods()
        {
            AtTheMine(2, 3);
            CurrentDungeonData dungeon = Start();
            Team team = dungeon.allTeams.Values.Single();
            for (int turn = 0; turn < 5 && !TestGame.UI.FindUI("DungeonStartBattleUI"); turn++)
            {
                List<string> route = dungeon.allEnemyUnits.Keys.Select(e => Dungeons.GetRouteIdsList(team.positionId, e))
                    .Where(r => r.Count > 0).OrderBy(r => r.Count).First();
                string stop = route.Where((c, i) => route.Take(i + 1).Sum(x => dungeon.currentDungeon.GetCell_Info(x).MovementCost) <= team.CurrentMovement).LastOrDefault();
                if (stop == null)
                {
                    TestGame.Do("click DungeonUI/NextTurn");
                    continue;
                }
                Move(team, stop);
            }
            IDungeonBattleManager battles = GameMgr.Get<IDungeonBattleManager>();
            CurrentDungeonBattle battle = battles.GetCurrentBattle();
            string enemyCell = battle.enemyTeamPosId;
            Assert.Contains("DungeonStartBattleUI/EnemyListRect/Item(Clone)/Name", Host.Scene.Describe());

            TestGame.Do("click DungeonStartBattleUI/BattleBtn");
            TestGame.Do("click DungeonBattleUI/ButtonSpeed");
            TestGame.Do("click DungeonBattleUI/ButtonSpeed");
            for (int round = 0; round < 12 && TestGame.UI.FindUI("DungeonBattleUI"); round++)
            {
                for (int wait = 0; wait < 100 && !battle.isPlayerTurn; wait++)
                {
                    TestGame.Do("wait 0.1");
                }
                foreach (int member in battle.memberDic.Keys.ToList())
                {
                    while (TestGame.UI.FindUI("DungeonBattleUI") && battle.memberDic.ContainsKey(member) && battle.memberDic[member].CurrentMovement > 0)
                    {
                        battles.TryGetMemberPos(member, out int area, out int pos);
                        if (battle.currentSeletedMember != member)
                        {
                            TestGame.Do($"click DungeonBattleUI/BattleFieldPivot/{area}/UnitArea/FriendlyUnits/FriPos{pos}/Dungeon_BattleMember(Clone)");
                        }
                        if (battles.CanMemberHit(member, out _))
                        {
                            int enemy = battle.enemyDic.Keys.First(e => battles.TryGetEnemyPos(e, out int enemyArea, out _) && enemyArea == area);
                            battles.TryGetEnemyPos(enemy, out _, out int enemyPos);
                            if (battle.memberDic[member].currentAttackMode != AttackMode.Hit)
                            {
                                TestGame.Do("click DungeonBattleUI/MemberInfoArea/MemberInfo/CommandArea/AttackList/Hit");
                            }
                            TestGame.Do($"click DungeonBattleUI/BattleFieldPivot/{area}/UnitArea/EnemyUnits/EnePos{enemyPos}/Dungeon_BattleEnemy(Clone)");
                        }
                        else if (battles.CanMemberMoveForward(member, out _))
                        {
                            TestGame.Do("click DungeonBattleUI/MemberInfoArea/MemberInfo/CommandArea/Forward");
                        }
                        else
                        {
                            break;
                        }
                    }
                }
                if (TestGame.UI.FindUI("DungeonBattleUI"))
                {
                    TestGame.Do("click DungeonBattleUI/BattleBtnNext");
                }
            }

            Assert.Empty(battle.enemyDic);
            Assert.DoesNotContain(enemyCell, dungeon.allEnemyUnits.Keys);
            int goods = TestGame.Data.Get<ItemData>().items.Where(i => i.DPersonalId == -1).Sum(i => i.GoodsCout);
            TestGame.Do("click DungeonTrophyUI/AverageAllBtn");
            TestGame.Do("click DungeonTrophyUI/FinishBtn");
            BattleJobTests.ConfirmUntil("Victory! The area is clear.");
            Retreat();
            Assert.True(TestGame.Data.Get<ItemData>().items.Where(i => i.DPersonalId == -1).Sum(i => i.GoodsCout) > goods);
        }

        [Fact]
        public void AQuarterOfTheMineExploredEarnsItsFirstRewardClaimedInTheCity()
        {
            AtTheMine(0, 1);
            CurrentDungeonData dungeon = Start();
            foreach (string cell in dungeon.currentDungeon.CellsInfo.Keys.Take(dungeon.currentDungeon.CellsInfo.Count / 4 + 2).ToList())
            {
                Dungeons.ExplorePosition(cell);
            }
            TestGame.Do("click DungeonUI/NextTurn");
            Retreat();
            int gears = Items.GetGoodsCout(Gear), water = Items.GetGoodsCout(Water);
            int information = GameMgr.Get<ITeamManager>().GetMessagePoint().CurrentMessagePoint;

            BattleJobTests.Press("CommandUI/ButtonParent", "Dungeon Rewards");
            Assert.Contains("DungeonExplorerRewardUI/TitleText \"Old Mine\"", Host.Scene.Describe());
            BattleJobTests.Press("DungeonExplorerRewardUI", "Claim");

            Assert.Contains("Gearx50, Waterx5", Host.Scene.Describe());
            Assert.True(Items.GetGoodsCout(Gear) >= gears + 50);
            Assert.Equal(water + 5, Items.GetGoodsCout(Water));
            Assert.Equal(information + 50, GameMgr.Get<ITeamManager>().GetMessagePoint().CurrentMessagePoint);
            Assert.True(dungeon.currentDungeon.ExplorerRewardReceive[0]);
        }
    }
}
