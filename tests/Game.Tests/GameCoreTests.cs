/*
 * Checks that a bank deposit gains interest as game days pass, and that a fast save and load bring
 * back the saved interest.
 */
using Xunit;

namespace Game.Tests
{
    public class GameCoreTests
    {
        /// <summary>
        /// Evaluated on each access, so it follows whatever BankData the game holds after a load.
        /// </summary>
        private static DepositOrder Deposit => TestGame.Data.Get<BankData>().AllOrders._depositOrder;

        [Fact]
        public void ADepositEarnsInterestDailyAndASaveKeepsIt()
        {
            TestGame.NewGame();

            GameMgr.Get<IItemManager>().AddGoods(1006, 2000);
            GameMgr.Get<IBankManager>().CreateAnDeposite(2000);
            // Confirms the deposit dialog before the principal is checked.
            TestGame.Do("click DialogWindowUI/ButtonList/Item(Clone)");
            Assert.Equal(2000, Deposit.PrincipalGear);

            GameMgr.Get<IGameTimer>().StepMinute(24 * 60, GameTimerFuncTag.NoDriveNoBattle);
            int interest = Deposit.InterestGear;
            Assert.True(interest > 0);

            TestGame.Data.SaveFast();
            GameMgr.Get<IGameTimer>().StepMinute(24 * 60, GameTimerFuncTag.NoDriveNoBattle);
            Assert.True(Deposit.InterestGear > interest);

            // The second day's higher interest is thrown away, and the value saved after the first
            // day returns.
            TestGame.Data.FastLoad();
            Assert.Equal(2000, Deposit.PrincipalGear);
            Assert.Equal(interest, Deposit.InterestGear);
        }
    }
}
