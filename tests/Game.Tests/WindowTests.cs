using UnityEngine;
using Xunit;

namespace Game.Tests
{
    public class WindowTests
    {
        [Fact]
        public void ADialogsConfirmRunsTheCallersCallbackAndCancelDoesNot()
        {
            TestGame.Boot();
            TestGame.Do("click Start_UI/StartPannel/Start");
            TestGame.Do("click ScreenUI/Screen_0");
            // The dialog is reopened after this cancel, so the same start screen is then used to
            // test the confirming button.
            TestGame.Do("click DialogWindowUI/ButtonList/Item(Clone)[1]");
            TestGame.Do("wait 0.1");

            Assert.False(TestGame.UI.FindUI("DialogWindowUI"));
            Assert.False(TestGame.UI.FindUI("Main_UI"));

            TestGame.Do("click ScreenUI/Screen_0");
            TestGame.Do("click DialogWindowUI/ButtonList/Item(Clone)");
            TestGame.Do("wait 0.1");

            Assert.False(TestGame.UI.FindUI("DialogWindowUI"));
            Assert.True(TestGame.UI.FindUI("Main_UI"));
        }

        [Fact]
        public void TheHeroWindowsEatButtonFeedsTheMemberFromTheFoodWindow()
        {
            TestGame.NewGame();
            Personal driver = TestGame.Data.Get<PeopleData>().NowPeople[0];
            // Hungry is set to a known 60, so the test can check that eating lowers it.
            driver.Hungry = 60;
            int rations = GameMgr.Get<IItemManager>().GetGoodsCout(1007);

            TestGame.Do("key I");
            TestGame.Do("wait 0.1");
            TestGame.Do("click HeroWindow/Eat");
            Assert.Contains("EatFoodUI/Food/Item(Clone)/Text \"Ration\"", Host.Scene.Describe());
            TestGame.Do("click EatFoodUI/Food/Item(Clone)/Button");

            Assert.True(driver.Hungry < 60);
            Assert.Equal(rations - 1, GameMgr.Get<IItemManager>().GetGoodsCout(1007));
        }

        [Fact]
        public void MakingCampOnARoadOffersCookingInTheCookWindow()
        {
            TestGame.NewGame();
            IMapSystem map = GameMgr.Get<IMapSystem>();
            map.MainRunner.Position = new Vector2(-350, 50);
            map.UpdateMainRunner();
            // CommandUI.SetDirty is called after the move and before the wait, ahead of checking
            // that Make Camp is offered there.
            CommandUI.SetDirty();
            TestGame.Do("wait 0.1");
            Assert.Contains("FuncButton/Scroll/Text \"Make Camp\"", Host.Scene.Describe());

            // The command buttons are picked by index [4] and, once in CampState, [5]. If the
            // order of the listed commands changes, these clicks hit other buttons.
            TestGame.Do("click CommandUI/ButtonParent/Item0(Clone)[4]/FuncButton");
            TestGame.Do("wait 0.1");
            Assert.Equal("CampState", GameMgr.Get<IStateSceneManager>().GetCommandState());
            TestGame.Do("click CommandUI/ButtonParent/Item0(Clone)[5]/FuncButton");

            Assert.True(TestGame.UI.FindUI("CookUI"));
        }

        [Fact]
        public void ParkedOnARoadTheCrewCoolsTheEngineWithWater()
        {
            PeopleJobTests.StartGame();
            PeopleJobTests.ParkAt(PeopleJobTests.Road);
            AutoMain truck = TestGame.Data.Get<AutoData>()._autoMain;
            truck.Burden = 150;
            IItemManager items = GameMgr.Get<IItemManager>();
            // Water is counted as the sum of items 1000 and 1074, so the check holds whichever of
            // them the pour draws from.
            int water = items.GetGoodsCout(1000) + items.GetGoodsCout(1074);

            PeopleJobTests.Command("Cool the Engine");
            TestGame.Do("set CoolingPanel/Slider 5");
            TestGame.Do("wait 0.1");
            // The panel shows 5 water as heat -50, so a Burden of 150 is expected to end at 100 or
            // below.
            Assert.Equal("Pour 5 water: heat -50, takes 1 h", PeopleJobTests.Text("CoolingPanel/Amount"));
            TestGame.Do("click CoolingPanel/Confirm");

            Assert.True(truck.Burden <= 100);
            Assert.Equal(water - 5, items.GetGoodsCout(1000) + items.GetGoodsCout(1074));
            Assert.False(TestGame.UI.FindUI("CoolingPanel"));
        }
    }
}
