/*
 * UI-driven tests of the Old Mine dungeon: preparing and carrying items, walking the map, using
 * items, turn battles, exploration rewards and defeat. AtTheMine must run first; it seeds the
 * random generator, starts a new game, hires mates, clears the dialogs and opens the preparation
 * window. Start enters the dungeon, and Fight calls Start itself before starting a battle
 * directly. Order, PointAt and EnemyTurn then drive the battle window, and Retreat leaves through
 * the dialogs. Item counts are read before and after each flow to check where goods went.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using UnityEngine.EventSystems;
using UnityEngine.UI;
using Xunit;

namespace Game.Tests
{
    public class DungeonJobTests
    {
        /// <summary>
        /// Item ids for Water, Ammo, Gear and MedicalKit go to the item manager; Mechanic and
        /// Farmer are people ids passed as AtTheMine's hired list.
        /// </summary>
        private const int Water = 1000, Ammo = 1003, Gear = 1006, MedicalKit = 1012, Mechanic = 3, Farmer = 8;

        private static IDungeonCityManager Dungeons => GameMgr.Get<IDungeonCityManager>();

        private static IItemManager Items => GameMgr.Get<IItemManager>();

        /// <summary>
        /// Unlike the managers here, people come from TestGame.Data rather than from GameMgr.
        /// </summary>
        private static PeopleData People => TestGame.Data.Get<PeopleData>();

        private static IDungeonBattleManager Battles => GameMgr.Get<IDungeonBattleManager>();

        /// <summary>
        /// A new game arrived at the Old Mine with that many mates hired, its "Explore the Dungeon" command chosen: the preparation window.
        /// A fixed seed lays the mine's chests and enemies out the same way each run. The mates can be named.
        /// </summary>
        private static void AtTheMine(int mates, int seed, params int[] hired)
        {
            // The seed is set before NewGame so that everything the new game draws from
            // UnityEngine.Random follows it.
            UnityEngine.Random.InitState(seed);
            TestGame.NewGame();
            // Adds at most `mates` people not yet in the team, in AllPeople order; an empty hired
            // list allows anyone, and mates 0 adds nobody.
            People.NowPeople.AddRange(People.AllPeople.Where(p => !People.NowPeople.Contains(p) && (hired.Length == 0 || hired.Contains(p.PeopleID))).Take(mates).ToList());
            IMapSystem map = GameMgr.Get<IMapSystem>();
            map.MainRunner.Position = map.GetCityPos(4);
            map.UpdateMainRunner();
            TestGame.Do("wait 0.1");
            // Each open dialog is answered through its button list until no DialogWindowUI is
            // left, so the city's command list can be reached.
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
            // The one-second wait lets the walk finish before callers read team.positionId.
            TestGame.Do("wait 1");
        }

        /// <summary>
        /// Leaves the mine from the map window (unless the game already offers it), confirming the dialogs before the retreat's.
        /// </summary>
        private static void Retreat()
        {
            // When a dialog already offers Retreat, the map window's ReturnToCar click is skipped.
            if (!Offered("Retreat"))
            {
                TestGame.Do("click DungeonUI/ReturnToCar");
            }
            // This loop has no count limit; it ends only once a dialog lists a Retreat button.
            while (!Offered("Retreat"))
            {
                BattleJobTests.Press("DialogWindowUI/ButtonList");
            }
            BattleJobTests.Press("DialogWindowUI", "Retreat");
        }

        private static bool Offered(string button)
        {
            // Matches a scene-description line under DialogWindowUI/ButtonList/ whose end, after
            // trailing whitespace is trimmed, is /Text "Retreat" (quoted) for button "Retreat".
            return Host.Scene.Describe().Split('\n').Any(l => l.StartsWith("DialogWindowUI/ButtonList/") && l.TrimEnd().EndsWith("/Text \"" + button + "\""));
        }

        /// <summary>
        /// Goes in and meets the first enemy team of the mine that fits, as a team walking into it does; its fight is taken to the battle window, run at four times the speed.
        /// </summary>
        private static CurrentDungeonBattle Fight(Func<EnemyTeam, bool> fits, bool surprised = false)
        {
            CurrentDungeonData dungeon = Start();
            // Skips walking: Single needs exactly one team in the dungeon, and the enemy is found
            // by its cell key, positionId; surprised is passed through unchanged.
            Battles.StartDungeonBattle(dungeon.allTeams.Values.Single().GetTeamId(), dungeon.allEnemyUnits.Values.First(fits).positionId, surprised, false, false);
            TestGame.Do("click DungeonStartBattleUI/BattleBtn");
            TestGame.Do("click DungeonBattleUI/ButtonSpeed");
            TestGame.Do("click DungeonBattleUI/ButtonSpeed");
            return Battles.GetCurrentBattle();
        }

        /// <summary>
        /// Selects the member in the battle window (unless selected) and clicks its commands.
        /// </summary>
        private static void Order(Personal member, params string[] commands)
        {
            // Clicks the member's slot only when another member is selected, so a repeated Order
            // does not click it again.
            if (Battles.GetCurrentBattle().currentSeletedMember != member.PeopleID)
            {
                Battles.TryGetMemberPos(member.PeopleID, out int area, out int pos);
                TestGame.Do($"click DungeonBattleUI/BattleFieldPivot/{area}/UnitArea/FriendlyUnits/FriPos{pos}/Dungeon_BattleMember(Clone)");
            }
            foreach (string command in commands)
            {
                TestGame.Do("click DungeonBattleUI/MemberInfoArea/MemberInfo/" + command);
            }
        }

        private static string Enemy(int enemy)
        {
            // Builds the enemy's scene path from the area and slot the manager reports for it.
            Battles.TryGetEnemyPos(enemy, out int area, out int pos);
            return $"DungeonBattleUI/BattleFieldPivot/{area}/UnitArea/EnemyUnits/EnePos{pos}/Dungeon_BattleEnemy(Clone)";
        }

        /// <summary>
        /// Points at the enemy (the target of a skill), as the mouse over it does.
        /// </summary>
        private static void PointAt(int enemy)
        {
            // Sends the pointer-enter event straight to the enemy's object, with no real pointer
            // movement.
            ExecuteEvents.Execute(Host.Scene.Find(Enemy(enemy)), new PointerEventData(EventSystem.current), ExecuteEvents.pointerEnterHandler);
        }

        /// <summary>
        /// Ends the turn and runs the enemies' until the team's comes back or the battle is over.
        /// </summary>
        private static void EnemyTurn(CurrentDungeonBattle battle)
        {
            TestGame.Do("click DungeonBattleUI/BattleBtnNext");
            // Waits at most 100 steps of 0.1 seconds and stops early when the team's turn returns
            // or the battle window closes.
            for (int wait = 0; wait < 100 && !battle.isPlayerTurn && TestGame.UI.FindUI("DungeonBattleUI"); wait++)
            {
                TestGame.Do("wait 0.1");
            }
        }

        [Fact]
        public void ATeamCarriesWaterIntoTheOldMineWalksItCellByCellDrinksAndRetreatsWithTheRest()
        {
            AtTheMine(0, 1);
            // The second item of the car store is the one chosen; the next line checks that it is
            // Water.
            TestGame.Do("click DungeonPrepareUI/Content_CarStore/Item(Clone)[1]/ItemBtn");
            Assert.Equal("Water", Host.Scene.Find("DungeonPrepareUI/ExchangeItemName").GetComponent<Text>().text);
            TestGame.Do("click DungeonPrepareUI/SelectTarget/Item(Clone)");
            TestGame.Do("click DungeonPrepareUI/PlusMuch");
            // Confirming moves 10 Water into the pack, shown as 10 of 30 capacity, and leaves 30
            // in the car store.
            TestGame.Do("click DungeonPrepareUI/ChooseAmountPanel/Panel/Confirm");
            Assert.Contains("Capacity/CapacityRate \"10/30\"", Host.Scene.Describe());
            Assert.Equal(30, Items.GetGoodsCout(Water));

            CurrentDungeonData dungeon = Start();
            Team team = dungeon.allTeams.Values.Single();
            // Picks the first neighbouring cell that is passable and holds no enemy and no chest,
            // so the step starts no battle and opens nothing.
            string next = Dungeons.GetNearbyReachableCell(team.positionId).First(c => c.PassBlockType == Cell_Info.PassBlockEnum.Pass
                && !dungeon.allEnemyUnits.ContainsKey(c.positionIdStr) && !dungeon.currentDungeon.Chests.ContainsKey(c.positionIdStr)).positionIdStr;
            int explored = dungeon.currentDungeon.exploredCells.Count;
            Move(team, next);
            Assert.Equal(next, team.positionId);
            Assert.True(dungeon.currentDungeon.exploredCells.Count > explored);
            Assert.Contains($"DungeonUI/ExploreRateValue \"{dungeon.currentDungeon.ExploreRate}%\"", Host.Scene.Describe());

            Personal driver = People.NowPeople[0];
            // Thirst 50 drops to 0 after one Water is used, and the pack goes from 10 to 9.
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
            // The 30 left in the store plus the 9 carried back gives 39.
            Assert.Equal(39, Items.GetGoodsCout(Water));
        }

        [Fact]
        public void MeetingEnemiesStartsATurnBattleThatTheTeamWinsAndTheTrophiesGoToTheGoods()
        {
            AtTheMine(2, 3);
            CurrentDungeonData dungeon = Start();
            Team team = dungeon.allTeams.Values.Single();
            // Walks toward enemies for at most 5 turns and stops as soon as the battle-start
            // window appears.
            for (int turn = 0; turn < 5 && !TestGame.UI.FindUI("DungeonStartBattleUI"); turn++)
            {
                // Takes the shortest non-empty route from the team to any enemy cell.
                List<string> route = dungeon.allEnemyUnits.Keys.Select(e => Dungeons.GetRouteIdsList(team.positionId, e))
                    .Where(r => r.Count > 0).OrderBy(r => r.Count).First();
                // Picks the farthest cell whose running movement cost fits the team's movement;
                // costs 1, 2, 2 with 3 movement give sums 1, 3, 5, so the second cell is chosen.
                // It is null when even the first cell costs too much.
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
            // Plays at most 12 rounds, and only while the battle window stays open.
            for (int round = 0; round < 12 && TestGame.UI.FindUI("DungeonBattleUI"); round++)
            {
                for (int wait = 0; wait < 100 && !battle.isPlayerTurn; wait++)
                {
                    TestGame.Do("wait 0.1");
                }
                // Iterates a copy of the keys, since members can leave memberDic while the loop
                // runs.
                foreach (int member in battle.memberDic.Keys.ToList())
                {
                    // The ContainsKey check covers a member who fell during this turn.
                    while (TestGame.UI.FindUI("DungeonBattleUI") && battle.memberDic.ContainsKey(member) && battle.memberDic[member].CurrentMovement > 0)
                    {
                        battles.TryGetMemberPos(member, out int area, out int pos);
                        if (battle.currentSeletedMember != member)
                        {
                            TestGame.Do($"click DungeonBattleUI/BattleFieldPivot/{area}/UnitArea/FriendlyUnits/FriPos{pos}/Dungeon_BattleMember(Clone)");
                        }
                        if (battles.CanMemberHit(member, out _))
                        {
                            // Targets the first enemy in the member's own area, the case in which
                            // CanMemberHit returned true.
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
                            // Ends this member's actions when it can neither hit nor move forward;
                            // its movement would never drop and the loop would not end.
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
            // Counts the goods not carried by any person (DPersonalId -1) before the trophies are
            // shared, for the comparison after retreat.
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
            // Explores a quarter of the cells plus two, in key order; 100 cells give 27.
            foreach (string cell in dungeon.currentDungeon.CellsInfo.Keys.Take(dungeon.currentDungeon.CellsInfo.Count / 4 + 2).ToList())
            {
                Dungeons.ExplorePosition(cell);
            }
            TestGame.Do("click DungeonUI/NextTurn");
            Retreat();
            // The counts before the claim are the baselines for the reward asserts.
            int gears = Items.GetGoodsCout(Gear), water = Items.GetGoodsCout(Water);
            int information = GameMgr.Get<ITeamManager>().GetMessagePoint().CurrentMessagePoint;

            BattleJobTests.Press("CommandUI/ButtonParent", "Dungeon Rewards");
            Assert.Contains("DungeonExplorerRewardUI/TitleText \"Old Mine\"", Host.Scene.Describe());
            BattleJobTests.Press("DungeonExplorerRewardUI", "Claim");

            Assert.Contains("Gearx50, Waterx5", Host.Scene.Describe());
            // Gear only has to rise by at least 50, while Water and information points must rise
            // by exactly 5 and 50.
            Assert.True(Items.GetGoodsCout(Gear) >= gears + 50);
            Assert.Equal(water + 5, Items.GetGoodsCout(Water));
            Assert.Equal(information + 50, GameMgr.Get<ITeamManager>().GetMessagePoint().CurrentMessagePoint);
            // Entry 0 of ExplorerRewardReceive marks the first reward as claimed.
            Assert.True(dungeon.currentDungeon.ExplorerRewardReceive[0]);
        }

        [Fact]
        public void InBattleEachAttackSkillItemAndDefenceKeepsItsRuleAndTheEnemyTurnAnswersByItsAI()
        {
            AtTheMine(2, 0, Mechanic, Farmer);
            Personal driver = People.NowPeople[0], mechanic = People.NowPeople[1], farmer = People.NowPeople[2];
            driver.Equip["Gun"] = new Equip(9004);
            mechanic.Equip["Throw"] = new Equip(9005);
            farmer.Equip["HandFight"] = new Equip(9001);
            // CalPeople is run for every current person after their equipment is replaced.
            People.NowPeople.ForEach(GameMgr.Get<IPeopleEvent>().CalPeople);
            // Moves 10 Ammo from the common store (-1) to the driver's pack.
            Items.ExchangePersonalGoods(Ammo, 10, -1, driver.PeopleID);
            Items.AddGoods(MedicalKit, 1);
            // The kit that was just added moves from the common store to the mechanic.
            Items.ExchangePersonalGoods(MedicalKit, 1, -1, mechanic.PeopleID);
            // two Slingers (20 HP, defence 2, range 3) stand in area 5, two Scavengers (30 HP, defence 5) in area 9; the team in area 0
            CurrentDungeonBattle battle = Fight(team => team.allEnemies.Count(e => e.battleDeployPos == 5) == 2);
            // EnemyPosArray is indexed by area and then slot within that area.
            int slinger = battle.EnemyPosArray[5, 0], slinger2 = battle.EnemyPosArray[5, 1], scavenger = battle.EnemyPosArray[9, 0];

            // the rifle (range 4-7) fires the driver's Shoot of 1 bullet for his Damage of 20
            Order(driver, "CommandArea/AttackList/Shoot");
            TestGame.Do("click " + Enemy(slinger));
            Assert.Equal(1, battle.enemyDic[slinger].currentHealth);
            Assert.Equal(9, Dungeons.GetProperty(driver.PeopleID).Single(i => i.ID == Ammo).GoodsCout);
            // the Molotov (range 3-4), thrown from area 2, burns its target for 15 and the rest of its area for a quarter, and is gone
            Order(mechanic, "CommandArea/Forward", "CommandArea/Forward", "CommandArea/AttackList/Throw");
            TestGame.Do("click " + Enemy(slinger2));
            Assert.Equal(6, battle.enemyDic[slinger2].currentHealth);
            // The first slinger was left at 1 health by the shot, and the splash finishes it.
            Assert.DoesNotContain(slinger, battle.enemyDic.Keys);
            Assert.False(mechanic.Equip.ContainsKey("Throw"));
            // the farmer's Grappling Hook pulls the enemy pointed at into her area for 60% of her attack (20 with her knife), for 2 points
            Order(farmer, "CommandArea/Skill");
            PointAt(scavenger);
            BattleJobTests.Press("DialogWindowUI", "OK");
            Battles.TryGetEnemyPos(scavenger, out int area, out _);
            // Compares the pulled enemy's area, its health and the farmer's remaining points in
            // one tuple.
            Assert.Equal((0, 19, 2), (area, battle.enemyDic[scavenger].currentHealth, battle.memberDic[farmer.PeopleID].CurrentMovement));
            // her knife strikes there with all her points, 110% of the attack each, and the hook wants 2 points she no longer has
            Order(farmer, "CommandArea/AttackList/Strike");
            TestGame.Do("click " + Enemy(scavenger));
            Assert.DoesNotContain(scavenger, battle.enemyDic.Keys);
            PointAt(slinger2);
            Order(farmer, "CommandArea/Skill");
            BattleJobTests.Press("DialogWindowUI", "OK");
            // The hook fails because Strike used all her points, so the slinger keeps 6 health.
            Assert.Equal(6, battle.enemyDic[slinger2].currentHealth);
            // defending turns the driver's last 2 points into 6 defence
            Order(driver, "CommandArea/Defend");
            Assert.Contains("MemberInfo/Info/Data/Defence \"12%\"", Host.Scene.Describe());

            // the slinger keeps its range of 3 from the mechanic and hits him for 10 less his defence; the scavenger walks its 3 areas
            EnemyTurn(battle);
            Assert.Equal(31, battle.memberDic[mechanic.PeopleID].CurrentHealth);
            Assert.True(Battles.TryGetEnemyPos(slinger2, out area, out _) && area == 5);
            Assert.True(Battles.TryGetEnemyPos(battle.enemyDic.Keys.Single(e => e != slinger2), out area, out _) && area == 6);
            // The farmer's points are back to 4 after the enemy turn.
            Assert.Equal(4, battle.memberDic[farmer.PeopleID].CurrentMovement);
            // the medical kit heals him in battle; the hook wants an enemy pointed at, and kills the slinger, who leaves the field
            Order(mechanic, "Backpack/BPScrollView/Viewport/Content_Property/Item(Clone)/PropertyButton");
            BattleJobTests.Press("DialogWindowUI", "Use");
            Assert.Equal(40, battle.memberDic[mechanic.PeopleID].CurrentHealth);
            Assert.Empty(Dungeons.GetProperty(mechanic.PeopleID));
            Order(farmer, "CommandArea/Skill");
            BattleJobTests.Press("DialogWindowUI", "OK");
            // With no enemy pointed at, the hook spends nothing and her points stay 4.
            Assert.Equal(4, battle.memberDic[farmer.PeopleID].CurrentMovement);
            PointAt(slinger2);
            Order(farmer, "CommandArea/Skill");
            BattleJobTests.Press("DialogWindowUI", "OK");
            Assert.DoesNotContain(slinger2, battle.enemyDic.Keys);
        }

        [Fact]
        public void ASurprisedTeamLetsTheEnemyMoveFirstAndFallingLosesTheBattleItsDeadAndTheMine()
        {
            AtTheMine(0, 0);
            // the Mine Foreman (attack 22) and two Scavengers (attack 8) against the driver alone (30 HP)
            CurrentDungeonBattle battle = Fight(team => team.allEnemies.Any(e => e.Name == "Mine Foreman"), true);
            // Being surprised gives the enemies the first turn, so this waits for the team's turn
            // to come back.
            for (int wait = 0; wait < 100 && !battle.isPlayerTurn; wait++)
            {
                TestGame.Do("wait 0.1");
            }
            // Every enemy has advanced into area 6 during its first turn.
            Assert.All(battle.enemyDic.Keys, e => Assert.True(Battles.TryGetEnemyPos(e, out int area, out _) && area == 6));
            EnemyTurn(battle);
            // After two more enemy turns, the lone driver has fallen.
            EnemyTurn(battle);

            Assert.False(TestGame.UI.FindUI("DungeonBattleUI"));
            Assert.Empty(Dungeons.GetCurrentDungeon().allTeams);
            BattleJobTests.ConfirmUntil("Fallen: The Driver, ");
            Assert.False(TestGame.UI.FindUI("DungeonUI"));
            // With its only member fallen, the team has nobody left.
            Assert.Empty(People.NowPeople);
        }
    }
}
