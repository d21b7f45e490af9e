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
            CommandUI.SetDirty();
            TestGame.Do("wait 0.1");
            Assert.Contains("FuncButton/Scroll/Text \"Make Camp\"", Host.Scene.Describe());

            TestGame.Do("click CommandUI/ButtonParent/Item0(Clone)[4]/FuncButton");
            TestGame.Do("wait 0.1");
            Assert.Equal("CampState", GameMgr.Get<IStateSceneManager>().GetCommandState());
            TestGame.Do("click CommandUI/ButtonParent/Item0(Clone)[5]/FuncButton");

            Assert.True(TestGame.UI.FindUI("CookUI"));
        }

        [Fact]
        public void TheTownsShopListsTheMarketAndItsRepairShopRepairsForGears()
        {
            TestGame.NewGame();
            AutoMain auto = TestGame.Data.Get<AutoData>()._autoMain;
            auto.Durable -= 30;
            int gears = GameMgr.Get<IItemManager>().GetGoodsCout(1006);

            TestGame.UI.Open("TownUI", 4, "TownUI");
            TestGame.Do("wait 0.1");
            TestGame.Do("click TownUI/Shop");
            Assert.Contains("ShopWindow/Content_1/1/Amount \"Water\"", Host.Scene.Describe());
            TestGame.Do("click TownUI/Maintain");
            TestGame.Do("wait 0.1");
            TestGame.Do("click FactoryWindow/MaintainWindow/Durable");
            Assert.Contains("RepairPanel/Cost \"Repair 30 points for 150 gears\"", Host.Scene.Describe());
            TestGame.Do("click RepairPanel/Confirm");

            Assert.Equal(auto.MaxDurable, auto.Durable);
            Assert.Equal(gears - 150, GameMgr.Get<IItemManager>().GetGoodsCout(1006));
            Assert.False(TestGame.UI.FindUI("RepairPanel"));
        }
    }
}
