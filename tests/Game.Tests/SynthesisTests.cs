/*
 * Boots a fresh map 0 game, adds five of item 11001, opens the synthesis window and clicks the
 * button of its first recipe node. It then checks that one more 5003 exists and five fewer 11001.
 */
using Xunit;

namespace Game.Tests
{
    public class SynthesisTests
    {
        [Fact]
        public void TheSynthesisWindowMakesAKnownRecipeFromItsMaterials()
        {
            TestGame.Boot();
            TestGame.Data.LoadLevel(0);
            TestGame.Data.InitGameAll();
            IItemManager items = GameMgr.Get<IItemManager>();
            items.AddGoods(11001, 5);
            // Both counts are read after the AddGoods call and before the click, so the asserts
            // measure only the change the click makes, whatever stock the new game starts with.
            int scrap = items.GetGoodsCout(11001);
            int racks = items.GetGoodsCout(5003);
            TestGame.UI.Open("Synthesis", 0, "Synthesis");

            TestGame.Do("click Synthesis/Content/SynthesisNodes(Clone)/SynthesisButton");

            Assert.Equal(racks + 1, items.GetGoodsCout(5003));
            Assert.Equal(scrap - 5, items.GetGoodsCout(11001));
        }
    }
}
