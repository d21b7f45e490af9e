/*
 * Plays battles through the battle windows of the test host and checks what they cost or give in
 * goods and crew. Each test starts a new game, brings on an event, takes the fight from the event
 * window into a battle window and then clicks its buttons. Results are read from the managers and
 * from the scene description. Press clicks a button found by window path and text and then lets
 * frames run. ConfirmUntil presses dialog buttons until a given message has been shown.
 */
using System;
using System.Linq;
using UnityEngine.UI;
using Xunit;

namespace Game.Tests
{
    public class BattleJobTests
    {
        /// <summary>
        /// Goods ids of the item manager; the tests compare their counts before and after a fight.
        /// </summary>
        private const int Fuel = 1002, Ammo = 1003, Gear = 1006, BuildingMaterial = 1009;

        /// <summary>
        /// Fetched anew on every access rather than held in a field.
        /// </summary>
        private static IItemManager Items => GameMgr.Get<IItemManager>();

        private static PeopleData People => TestGame.Data.Get<PeopleData>();

        /// <summary>
        /// A click on the active button of that window showing that text, or on its first button (a dialog's buttons are all clones of one item).
        /// </summary>
        internal static void Press(string window, string text = null)
        {
            // The button must be active in the hierarchy and interactable. A given text must sit
            // in a Text whose nearest parent Button is this one, so the label of a nested button
            // does not match. Without a text, the first such button is taken.
            Button button = Host.Scene.Find(window).GetComponentsInChildren<Button>()
                .FirstOrDefault(b => b.gameObject.activeInHierarchy && b.interactable && (text == null || b.GetComponentsInChildren<Text>().Any(t => t.text == text && t.GetComponentInParent<Button>() == b)));
            // The failure message carries the whole scene description, so the missing button can
            // be looked for there.
            Assert.True(button != null, $"no button \"{text}\" in {window}:\n{Host.Scene.Describe()}");
            button.onClick.Invoke();
            // The wait lets the frames run that the click sets off before the next step reads the
            // scene.
            TestGame.Do("wait 0.02");
        }

        /// <summary>
        /// Confirms the queued dialogs up to and including the one with that message.
        /// </summary>
        internal static void ConfirmUntil(string message)
        {
            // The message is looked for before the press that closes its dialog, so that dialog is
            // confirmed too and then the loop stops. If the message never shows, Press fails its
            // assert once no dialog button is left.
            bool found;
            do
            {
                found = Host.Scene.Describe().Contains("DialogWindowUI/Message \"" + message + "\"");
                Press("DialogWindowUI/ButtonList");
            }
            while (!found);
        }

        /// <summary>
        /// A new game whose crew of three carry hunting rifles, ambushed by the infected (event 9800): the fight is taken to the battle window.
        /// </summary>
        private static CurrentBattle Ambushed()
        {
            TestGame.NewGame();
            // Adds two people from AllPeople who are not yet in the team. ToList settles the
            // choice before any of them is added.
            People.NowPeople.AddRange(People.AllPeople.Where(p => !People.NowPeople.Contains(p)).Take(2).ToList());
            foreach (Personal person in People.NowPeople)
            {
                // Equip is keyed by the item's Type, so the rifle replaces whatever that slot
                // held; CalPeople is called once it is in place.
                Equip rifle = new Equip(9004);
                person.Equip[rifle.Type] = rifle;
                GameMgr.Get<IPeopleEvent>().CalPeople(person);
            }
            // The event's first choice and then FastBattle move the fight into BattleWindow; the
            // current battle is read only after that.
            GameMgr.Get<IEventManager>().ForceEvent(9800);
            TestGame.Do("click NewEventUI/SelectionList/Selection0");
            TestGame.Do("click UnderAttackUI/FastBattle");
            return GameMgr.Get<IBattleManager>().GetCurrentBattle();
        }

        [Fact]
        public void AnAmbushIsShotDownRoundByRoundAndWonForGears()
        {
            CurrentBattle battle = Ambushed();
            int ammo = Items.GetGoodsCout(Ammo), gears = Items.GetGoodsCout(Gear);
            // The label shows current over maximum strength, e.g. EnemyBattle 30 and
            // EnemyBattleMax 40 must read "Enemy strength: 30/40".
            Assert.Contains($"BattleWindow/EnemyValue \"Enemy strength: {battle.EnemyBattle}/{battle.EnemyBattleMax}\"", Host.Scene.Describe());

            // At most 20 rounds; the loop stops as soon as BattleWindow is gone.
            for (int round = 0; round < 20 && TestGame.UI.FindUI("BattleWindow"); round++)
            {
                TestGame.Do("click BattleWindow/BattleBtnShoot");
                TestGame.Do("wait 0.5");
                if (TestGame.UI.FindUI("BattleWindow"))
                {
                    // A CurDistance above 1 clicks Next, otherwise Fight, e.g. 2 gives Next and 1
                    // gives Fight.
                    TestGame.Do(battle.CurDistance > 1 ? "click BattleWindow/BattleBtnNext" : "click BattleWindow/BattleBtnFight");
                    TestGame.Do("wait 0.5");
                }
            }

            Assert.True(battle.BattleWin);
            Assert.True(Items.GetGoodsCout(Ammo) < ammo);
            ConfirmUntil("You won the battle!");
            Assert.True(Items.GetGoodsCout(Gear) > gears);
        }

        [Fact]
        public void AStrongAmbushIsWonByFightingSeveralRounds()
        {
            TestGame.NewGame();
            // Unlike Ambushed, this test neither enlarges nor arms the crew before event 9800.
            TestGame.DebugEvent(9800);
            TestGame.Do("click NewEventUI/SelectionList/Selection0");
            TestGame.Do("click UnderAttackUI/FastBattle");
            CurrentBattle battle = GameMgr.Get<IBattleManager>().GetCurrentBattle();
            TestGame.Do("click BattleWindow/BattleBtnFight");
            // The first Fight brings a dialog whose OK must be pressed before the fight buttons
            // are used again.
            Press("DialogWindowUI", "OK");

            int rounds = 0;
            // The && skips the increment once the battle is won, so a win on the third click
            // leaves rounds at 3. With no win, ten clicks are made and rounds ends at 11.
            while (!battle.BattleWin && rounds++ < 10)
            {
                TestGame.Do("click BattleWindow/BattleBtnFight");
                TestGame.Do("wait 0.5");
            }

            Assert.True(battle.BattleWin);
            Assert.True(rounds >= 3, rounds + " rounds");
        }

        [Fact]
        public void FallingBackBehindBurningFuelAlwaysEscapesAtItsPrice()
        {
            Ambushed();
            int fuel = Items.GetGoodsCout(Fuel);

            TestGame.Do("click BattleWindow/BattleBtnFlee");
            // The fallback window must show a rate of 100% before FireFallBack is clicked.
            Assert.Equal("100%", Host.Scene.Find("FallBackUI/_fireRateText").GetComponent<Text>().text);
            TestGame.Do("click FallBackUI/FireFallBack");
            ConfirmUntil("You got away!");

            Assert.False(TestGame.UI.FindUI("BattleWindow"));
            // The escape must use exactly 20 * 5 = 100 fuel, e.g. 300 before leaves 200.
            Assert.Equal(fuel - 20 * 5, Items.GetGoodsCout(Fuel));
        }

        [Fact]
        public void ABountyBoughtInASteppeTavernIsFoughtAtItsHideoutAndASurrenderCostsGoods()
        {
            // a new game on the steppe, arrived in Kestrel, whose factions think well of the team
            TestGame.NewGame(11);
            TestGame.Do("click ChoosePeopleWindow/Confirm");
            IMapSystem map = GameMgr.Get<IMapSystem>();
            // The runner is set on the city's position and UpdateMainRunner is called, then frames
            // run so the arrival takes place.
            map.MainRunner.Position = map.GetCityPos(101);
            map.UpdateMainRunner();
            TestGame.Do("wait 0.1");
            // Dialogs opened by the arrival are clicked away one at a time until none is open.
            while (TestGame.UI.FindUI("DialogWindowUI"))
            {
                Press("DialogWindowUI/ButtonList");
            }
            // Factions are addressed by the strings "0" to "5", and each gets a change of 50.
            for (int fraction = 0; fraction < 6; fraction++)
            {
                GameMgr.Get<IFractionManager>().ChangeFractionFriendly(fraction.ToString(), 50, false);
            }
            // the dice bring a bounty hunter to the tavern
            UnityEngine.Random.InitState(1);
            Press("CommandUI/ButtonParent", "Tavern");
            // The row is found by its line in the scene description, and the path before its last
            // "/Text" names the button. For example, `A/Button/Text "Buying bounties"` gives
            // "click A/Button".
            string row = Host.Scene.Describe().Split('\n').First(l => l.EndsWith("/Button/Text \"Buying bounties\""));
            TestGame.Do("click " + row.Substring(0, row.LastIndexOf("/Text", StringComparison.Ordinal)));
            int gears = Items.GetGoodsCout(Gear);
            Press("DialogWindowUI", "OK");
            ConfirmUntil("You learned where the bounty target is hiding.");
            // Buying the bounty must cost exactly 100 gears, e.g. 500 before leaves 400.
            Assert.Equal(gears - 100, Items.GetGoodsCout(Gear));
            TestGame.Do("click PubWindow/Close");
            TestGame.Do("wait 1");

            // The hideout is a trigger id taken from task 9177; putting the runner on that
            // trigger's collider sets off the bounty event.
            Assert.True(GameMgr.Get<ITaskManager>().TryGetTaskTrigger(9177, 11, out int hideout));
            map.MainRunner.Position = map.GetCurrentMap().GetTrigger(hideout).Collide.Position;
            map.UpdateMainRunner();
            TestGame.Do("wait 0.5");
            Assert.Contains("NewEventUI/Title \"The Bounty\"", Host.Scene.Describe());
            TestGame.Do("click NewEventUI/SelectionList/Selection0");
            TestGame.Do("click UnderAttackUI/FastBattle");
            TestGame.Do("click BattleWindow/BattleBtnSurrender");
            // All goods counts in the car are summed before surrendering, so the later check sees
            // any loss.
            int goods = GameMgr.Get<IItemManager>().GetAllGoodsInCar().Sum(g => g.GoodsCout);
            ConfirmUntil("You surrender and hand over your goods.");

            Assert.Contains("NewEventUI/Title \"The Bounty Gets Away\"", Host.Scene.Describe());
            Assert.True(GameMgr.Get<IItemManager>().GetAllGoodsInCar().Sum(g => g.GoodsCout) < goods);
            Assert.False(GameMgr.Get<ITaskManager>().ExistTask(9177));
        }

        [Fact]
        public void ARaidOnTheOwnCityIsFoughtFromTheWallUntilTheCityFalls()
        {
            TestGame.NewGame();
            SelfCityManager cities = GameMgr.Get<SelfCityManager>();
            Items.AddGoods(BuildingMaterial, 30);
            cities.UpgradeBuilding(5, 0, "Defences_0");
            Press("DialogWindowUI", "I see");
            SelfCity outpost = cities.GetCityData(5, 0);
            // A person not yet in the team is added to it and then put on the Defence job, found
            // under "Defences_1" once the upgrade is done.
            Personal guard = People.AllPeople.First(p => !People.NowPeople.Contains(p));
            People.NowPeople.Add(guard);
            cities.ChangePeople(5, outpost.CityJobs["Defences_1"].First(j => j.jobName == "Defence"), guard);

            TestGame.DebugEvent(9801);
            TestGame.Do("click NewEventUI/SelectionList/Selection0");
            ConfirmUntil("Outpost is under attack!");
            CurrentBattle battle = GameMgr.Get<IBattleManager>().GetCurrentBattle();
            // The wall must start full, at 200 of 200.
            Assert.Contains("SCBattleWindow/CarValue \"Wall: 200/200\"", Host.Scene.Describe());
            TestGame.Do("click SCBattleWindow/BattleBtnFight");
            Press("DialogWindowUI", "OK");
            TestGame.Do("wait 0.5");
            // Enemy strength after the first round is the baseline, and one more Fight must lower
            // it.
            int enemy = battle.EnemyBattle;
            TestGame.Do("click SCBattleWindow/BattleBtnFight");
            TestGame.Do("wait 0.5");
            Assert.True(battle.EnemyBattle < enemy);

            TestGame.Do("click SCBattleWindow/BattleBtnSurrender");
            ConfirmUntil("You surrender. The city falls.");

            // After the surrender the window is closed, the outpost has no people left and the
            // guard is listed as lost.
            Assert.False(TestGame.UI.FindUI("SCBattleWindow"));
            Assert.Empty(outpost.GetCityPeople());
            Assert.Contains("Lost in battle: " + guard.Name, Host.Scene.Describe());
        }
    }
}
