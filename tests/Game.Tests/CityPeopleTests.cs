/*
 * Tests for the city-people manager, driven both through its API and through the tavern window's
 * clicks. The tests check that hiring moves a person from a city into the team, that a person left
 * at the closest city can be called back, and that a full caravan refuses to take them back. Each
 * test starts from TestGame.NewGame and reads live state through GameMgr.
 */
using System.Linq;
using Xunit;

namespace Game.Tests
{
    public class CityPeopleTests
    {
        /// <summary>
        /// An expression-bodied property, so the manager is fetched from GameMgr on every access
        /// rather than held across games.
        /// </summary>
        private static ICityPeopleManager CityPeople => GameMgr.Get<ICityPeopleManager>();

        private static PeopleData People => GameMgr.Get<IPeopleManager>().Getpeople();

        [Fact]
        public void HiringAPersonInACitysTavernAddsThemToTheTeam()
        {
            TestGame.NewGame();
            IMapSystem map = GameMgr.Get<IMapSystem>();
            // Takes the first city trigger on the current map whose base commands include
            // "Tavern"; First throws if the map has none.
            int city = map.GetCurrentMap().TriggerList.Select(t => t.TriggerController).OfType<TriggerCity>()
                .First(c => c.City.BaseCommand.Contains("Tavern")).CityId;
            map.MainRunner.Position = map.GetCityPos(city);
            map.UpdateMainRunner();
            // Before recruiting, sets goods 1006 to 10000 and the first current person's Eloquence
            // to 100.
            GameMgr.Get<IItemManager>().GetGoods(1006).GoodsCout = 10000;
            People.NowPeople[0].Eloquence = 100;
            foreach (int id in CityPeople.GetCityPeopleData(city).CityPeoplePair.Keys)
            {
                string fraction = GameMgr.Get<IPeopleManager>().GetPeopleByID(id).FractionID;
                // People with FractionID "-1" are skipped; each other person's faction gets
                // friendliness raised by 50.
                if (fraction != "-1")
                {
                    GameMgr.Get<IFractionManager>().ChangeFractionFriendly(fraction, 50, false);
                }
            }
            // The asserts treat this id as the person behind the first BarPeopleItem button that
            // is clicked below.
            int first = CityPeople.GetCityPeopleData(city).CityPeoplePair.Keys.First();

            TestGame.UI.CloseAll();
            TestGame.UI.Open("BarWindow", 0, "", null);
            TestGame.Do("click BarWindow/Content/BarPeopleItem(Clone)/Button");
            TestGame.Do("click EmployeeWindow1/RecruitBtn");

            Assert.Contains(People.NowPeople, p => p.PeopleID == first);
            Assert.DoesNotContain(first, CityPeople.GetCityPeopleData(city).CityPeoplePair.Keys);
        }

        [Fact]
        public void APersonLeftInTheClosestTavernRejoinsWhenCalledBack()
        {
            TestGame.NewGame();
            // Takes the first person in AllPeople whose Rarity is not zero.
            Personal newcomer = People.AllPeople.First(p => p.Rarity != 0);

            CityPeople.PutPeopleToClosetCity(newcomer);
            // The leave key's second '_'-separated part is the city id, so a key such as "a_12"
            // gives 12; Single needs exactly one leave entry.
            int city = int.Parse(CityPeople.GetCityPeopleDatas().CityPeopleLeaves.Single().Key.Split('_')[1]);

            Assert.DoesNotContain(newcomer, People.AllPeople);
            Assert.Equal(5, CityPeople.GetCityPeopleData(city).CityPeoplePair[newcomer.PeopleID]);
            // The call back returns true and puts the person back into NowPeople.
            Assert.True(CityPeople.GetPeopleFromCity(newcomer.PeopleID));
            Assert.Contains(newcomer, People.NowPeople);
        }

        [Fact]
        public void AFullCaravanCannotTakeAMateBack()
        {
            TestGame.NewGame();
            Personal mate = People.AllPeople.First(p => p.Rarity != 0);
            CityPeople.PutPeopleToClosetCity(mate);
            AutoMain car = TestGame.Data.Get<AutoData>()._autoMain;
            // Sets PeoplePlus so that MaxPeople plus PeoplePlus equals the current head count;
            // with 4 people and MaxPeople 6 it becomes -2.
            car.PeoplePlus = People.NowPeople.Count - car.MaxPeople;

            Assert.False(CityPeople.GetPeopleFromCity(mate.PeopleID));
            Assert.DoesNotContain(mate, People.NowPeople);
        }
    }
}
