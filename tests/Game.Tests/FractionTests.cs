/*
 * Checks faction standing, joining a faction, spending political points for city influence, and
 * which faction controls a city. Standings are set to exact values through a helper that converts
 * a target into a change. City tests first turn the map's first city into a faction city by giving
 * it a CityFractionData module.
 */
using UnityEngine.UI;
using Xunit;

namespace Game.Tests
{
    public class FractionTests
    {
        private static IFractionManager Fractions => GameMgr.Get<IFractionManager>();

        private static void SetFriendly(string fraction, int value)
        {
            // Passes the gap between the target and the current attitude as the change. For a
            // current 10 and a target of 29, it adds 19.
            Fractions.ChangeFractionFriendly(fraction, value - Fractions.GetFractionAttitude(fraction), false);
        }

        /// <summary>The first city of the map, made a faction city.</summary>
        private static CityData FactionCity()
        {
            // Walks the current map's triggers and takes the first TriggerCity. It returns null
            // when the map holds no city trigger.
            foreach (MapTrigger trigger in GameMgr.Get<IMapSystem>().GetCurrentMap().TriggerList)
            {
                if (trigger.TriggerController is TriggerCity city)
                {
                    GameMgr.Get<ICityManager>().SetCityModule(city.CityId, new CityFractionData());
                    return city.City;
                }
            }
            return null;
        }

        [Fact]
        public void JoiningAFactionInItsPanelNeedsGoodRelations()
        {
            TestGame.NewGame();
            // Standings 29 and 30 sit on either side of the join limit: clicking faction 1 leaves
            // the current faction at -1, and clicking faction 2 joins it.
            SetFriendly("1", 29);
            SetFriendly("2", 30);
            TestGame.UI.Open("FractionPanel", 0, "FractionPanel");
            TestGame.Do("wait 0.1");

            TestGame.Do("click FractionPanel/Fraction (1)/Button");
            Assert.Equal(-1, Fractions.GetCurrentFraction());
            TestGame.Do("click FractionPanel/Fraction (2)/Button");

            Assert.Equal(2, Fractions.GetCurrentFraction());
            // After joining, faction 2's label ends in a full-width colon followed by 50.
            Assert.EndsWith("：50", Host.Scene.Find("FractionPanel/Fraction (2)").GetComponent<Text>().text);
            // Once a faction is joined, the join button of another faction is hidden.
            Assert.False(TestGame.UI.GetUI("FractionPanel").transform.Find("Fraction (1)/Button").gameObject.activeSelf);
        }

        [Fact]
        public void SupportingAFactionInACitySpendsPoliticalPointsForInfluence()
        {
            TestGame.NewGame();
            CityData city = FactionCity();
            int influence = Fractions.GetInfluencePoint(city, 4);
            // Exactly 50 points are set so that the single spend below empties them.
            GameMgr.Get<ITeamManager>().GetPoliticPoint().CurrentPoliticPoint = 50;
            TestGame.UI.Open("CityFractionPanel", 0, "", city);
            TestGame.Do("wait 0.1");

            TestGame.Do("click CityFractionPanel/Fraction (4)/BtnUp");
            TestGame.Do("click DialogWindowUI/ButtonList/Item(Clone)");

            Assert.Equal(0, GameMgr.Get<ITeamManager>().GetPoliticPoint().CurrentPoliticPoint);
            // All 50 points become 50 influence for faction 4, one for one, and the panel's total
            // label is redrawn to 0.
            Assert.Equal(influence + 50, Fractions.GetInfluencePoint(city, 4));
            Assert.Equal("Political points: 0", Host.Scene.Find("CityFractionPanel/PoliticTotal").GetComponent<Text>().text);
        }

        [Fact]
        public void TheFactionWithTheMostInfluenceControlsTheCity()
        {
            TestGame.NewGame();
            CityData city = FactionCity();

            // Adding 1000 through ChangeFractionInfection puts faction 3 ahead, which makes it the
            // controller.
            Fractions.ChangeFractionInfection(city, "3", 1000, false);

            Assert.Equal("3", Fractions.GetCurrentCityController(city));
            // The int overload returns "-1" for the id -999.
            Assert.Equal("-1", Fractions.GetCurrentCityController(-999));
        }
    }
}
