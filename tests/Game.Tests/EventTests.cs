/*
 * Exercises the event system end to end: each test starts a fresh game, fires an event by id
 * through the event manager or the SystemEvent singleton, and clicks its choices by scene path
 * through TestGame.Do. It then reads the outcome back from the item, bank, people, task, city, map
 * and timer managers fetched from GameMgr. Screen state is checked by searching the text that
 * Host.Scene.Describe prints, where each line pairs a scene path with its shown text. TryEvent
 * returns whether the event ran, and the tests use that bool to check one-time events and failed
 * conditions.
 */
using System.Linq;
using IxraTor.Utilities;
using Xunit;

namespace Game.Tests
{
    public class EventTests
    {
        /// <summary>
        /// Evaluated on every access, so it never holds a manager from an earlier test's game.
        /// </summary>
        private static IEventManager Events => GameMgr.Get<IEventManager>();

        private static IItemManager Items => GameMgr.Get<IItemManager>();

        [Fact]
        public void BankEventShowsItsChoicesAndADepositChoiceBanksGears()
        {
            TestGame.NewGame();
            // Read after NewGame, so the later assertion compares against this game's starting
            // stock rather than a fixed number.
            int gears = Items.GetGoodsCout(1006);

            Events.ForceEvent(9500);
            Assert.Contains("NewEventUI/Title \"The Travelling Banker\"", Host.Scene.Describe());
            // Selection1's text is checked only to show that the list offers more than the one
            // choice clicked below.
            Assert.Contains("NewEventUI/SelectionList/Selection1/Text \"Borrow 500 gears for three days\"", Host.Scene.Describe());
            TestGame.Do("click NewEventUI/SelectionList/Selection0");
            // Confirms the dialog that the deposit choice opens; the withdrawal and deposit are
            // checked only after this confirmation.
            TestGame.Do("click DialogWindowUI/ButtonList/Item(Clone)");

            Assert.False(TestGame.UI.FindUI("NewEventUI"));
            Assert.Equal(gears - 100, Items.GetGoodsCout(1006));
            // The principal equals exactly the 100 taken from the stock, so nothing is deducted
            // when the money is deposited.
            Assert.Equal(100, ((BankManager)GameMgr.Get<IBankManager>()).GetBankData().AllOrders._depositOrder.PrincipalGear);
        }

        [Fact]
        public void ItemsEventTradesGasolineForTires()
        {
            TestGame.NewGame();
            int gas = Items.GetGoodsCout(1002);
            int tires = Items.GetGoodsCout(1001);

            // Choice 0 costs 20 of goods 1002 and gives 2 of goods 1001; both changes are measured
            // from the counts read just after NewGame.
            Events.ForceEvent(9510);
            TestGame.Do("click NewEventUI/SelectionList/Selection0");

            Assert.Equal(gas - 20, Items.GetGoodsCout(1002));
            Assert.Equal(tires + 2, Items.GetGoodsCout(1001));
        }

        [Fact]
        public void PeopleEventTakesTheMedicIntoTheTeam()
        {
            TestGame.NewGame();

            Events.ForceEvent(9550);
            TestGame.Do("click NewEventUI/SelectionList/Selection0");

            // Matches by PeopleID rather than by position, so the test passes wherever the new
            // member lands in the team list.
            Assert.Contains(GameMgr.Get<IPeopleManager>().Getpeople().NowPeople, p => p.PeopleID == 2);
        }

        [Fact]
        public void TaskEventEndsWhenItsConditionHolds()
        {
            TestGame.NewGame();
            int gears = Items.GetGoodsCout(1006);

            Events.ForceEvent(9530);
            // The task exists as soon as the event is forced, before any choice is clicked.
            Assert.True(GameMgr.Get<ITaskManager>().ExistTask(9531));
            Items.AddGoods(1009, 5);
            // The short wait gives the running game a frame to notice the met condition before the
            // task is checked.
            TestGame.Do("wait 0.1");

            Assert.False(GameMgr.Get<ITaskManager>().ExistTask(9531));
            Assert.True(Items.GetGoodsCout(1006) > gears);
            // Finishing pays some goods 1006, where only a rise is asserted and not its size, and
            // leaves none of goods 1009.
            Assert.Equal(0, Items.GetGoodsCout(1009));
        }

        [Fact]
        public void ADelayedEventFiresOnGameTime()
        {
            TestGame.NewGame();

            Events.ForceEvent(9530);
            TestGame.Do("click NewEventUI/SelectionList/Selection0");
            // The task lasts 2880 minutes, which is 48 hours: after 2879 it still exists, and the
            // next single minute ends it. Stepping in two parts pins the end to that exact minute.
            GameMgr.Get<IGameTimer>().StepMinute(2879, GameTimerFuncTag.NoDriveNoBattle);
            Assert.True(GameMgr.Get<ITaskManager>().ExistTask(9531));
            GameMgr.Get<IGameTimer>().StepMinute(1, GameTimerFuncTag.NoDriveNoBattle);

            Assert.False(GameMgr.Get<ITaskManager>().ExistTask(9531));
            // Ending the task also fires a follow-up event whose window carries this title.
            Assert.Contains("NewEventUI/Title \"The Dealer Moves On\"", Host.Scene.Describe());
        }

        [Fact]
        public void CityEventFiresOnEnteringTheCityAndRenamesIt()
        {
            TestGame.NewGame();
            IMapSystem map = GameMgr.Get<IMapSystem>();
            Events.ForceEvent(9540);
            TestGame.Do("click NewEventUI/SelectionList/Selection0");
            TestGame.Do("wait 0.1");
            // The first event's window is confirmed closed, so any event window found later can
            // only come from the city event.
            Assert.False(TestGame.UI.FindUI("NewEventUI"));

            map.MainRunner.Position = map.GetCityPos(1);
            // Setting Position and then updating the runner places it inside city 1 the way a
            // drive would.
            map.UpdateMainRunner();
            // Runs the city's entry event; its first choice is the one that renames city 1.
            Events.TryEvent(9302);
            TestGame.Do("wait 0.1");
            TestGame.Do("click NewEventUI/SelectionList/Selection0");

            // FindCity fills city through its out parameter; its return value is not checked.
            GameMgr.Get<ICityManager>().FindCity(1, out CityData city);
            Assert.Equal("Caravan Harbour", city.CityName);
        }

        [Fact]
        public void MapEventMarksAPointThatFiresItsEventWhenReached()
        {
            TestGame.NewGame();
            IMapSystem map = GameMgr.Get<IMapSystem>();
            int gas = Items.GetGoodsCout(1002);

            Events.ForceEvent(9520);
            // Single fails the test if the forced event added no matching trigger or more than
            // one.
            MapTrigger trigger = map.GetCurrentMap().TriggerList.Single(t => t.TriggerController is TriggerPlayerEvent e && e.EnterEvent == 9521);
            // Moving the runner to the centre of the trigger's circle and updating it counts as
            // reaching the point.
            map.MainRunner.Position = ((CircleCollide)trigger.Collide).Position;
            map.UpdateMainRunner();

            Assert.Equal(gas + 25, Items.GetGoodsCout(1002));
            // The trigger is compared by reference and is gone after firing, so reaching the point
            // pays only once.
            Assert.DoesNotContain(trigger, map.GetCurrentMap().TriggerList);
        }

        [Fact]
        public void SpecialEventUnlocksItsAchievementOnlyOnce()
        {
            TestGame.NewGame();

            Assert.True(Events.TryEvent(9560));
            Assert.True(MonoSingleton<ArchivementMono>.Instance.HasArchive("Event9560"));
            // A second attempt in the same game returns false, and the event does not run again.
            Assert.False(Events.TryEvent(9560));
        }

        [Fact]
        public void AFailingConditionStopsTheEvent()
        {
            TestGame.NewGame();
            int cores = Items.GetGoodsCout(1013);

            // At a fresh game's stock, this event's condition fails, so TryEvent returns false and
            // opens no window.
            Assert.False(Events.TryEvent(9561));

            Assert.False(TestGame.UI.FindUI("NewEventUI"));
            // Unchanged goods 1013 show that a failed event takes nothing.
            Assert.Equal(cores, Items.GetGoodsCout(1013));

            // Adding the negative of the current count brings goods 1002 to 0.
            Items.AddGoods(1002, -Items.GetGoodsCout(1002));
            Events.ForceEvent(9510);
            // With no goods 1002, the forced event still shows, but its first selection is printed
            // as a disabled button.
            Assert.Contains("NewEventUI/SelectionList/Selection0 [button, disabled]", Host.Scene.Describe());
        }

        [Fact]
        public void SystemEventOffersTheEventTablesChoicesAndRunsTheChosenOne()
        {
            TestGame.NewGame();
            int minutes = GameMgr.Get<IGameTimer>().GetNow().TotalMinutes;

            // Shows event 204 from the event table in a ChoosePanel rather than a NewEventUI
            // window.
            MonoSingleton<SystemEvent>.Instance.ImplementEvent(204);
            Assert.Contains("ChoosePanel/Title \"Night Falls\"", Host.Scene.Describe());
            TestGame.Do("click ChoosePanel/ChooseList/ChooseNode(Clone)");

            // The first ChooseNode advances the clock by exactly 120 minutes and stores 2 in
            // ToCamp of the game's data.
            Assert.Equal(minutes + 120, GameMgr.Get<IGameTimer>().GetNow().TotalMinutes);
            Assert.Equal(2, TestGame.Data.GetSomethingData().ToCamp);
        }
    }
}
