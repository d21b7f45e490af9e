/*
 * Tests, each from a fresh new game, the team window's battle total after a hire, a mood reaction
 * to an immoral act, and the saving of political points. ShownBattle reads the window's TeamBattle
 * label as a number, so the hire test can compare totals instead of text.
 */
using System.Text.RegularExpressions;
using UnityEngine.UI;
using Xunit;

namespace Game.Tests
{
    public class TeamTests
    {
        private static int ShownBattle()
        {
            string text = Host.Scene.Find("TeamWindow/TeamBattle").GetComponent<Text>().text;
            // The regex takes the trailing integer of the label, with an optional minus sign, e.g.
            // "Battle 42" gives 42. A label that does not end in digits gives an empty match, and
            // int.Parse then throws.
            return int.Parse(Regex.Match(text, @"-?\d+$").Value);
        }

        [Fact]
        public void TheTeamWindowCountsAHiredPerson()
        {
            TestGame.NewGame();
            TestGame.UI.Open("TeamWindow");
            TestGame.Do("wait 0.1");
            int before = ShownBattle();
            Personal recruit = TestGame.Data.Get<PeopleData>().AllPeople[0];

            TestGame.UI.Open("EmployeeWindow", 0, "", recruit.PeopleID);
            TestGame.Do("wait 0.1");
            TestGame.Do("click EmployeeWindow/Yes");

            Assert.Equal(before + recruit.Battle, ShownBattle());
        }

        [Fact]
        public void AnImmoralActTroublesTheMostMoralMemberOnce()
        {
            TestGame.NewGame();
            PeopleData people = TestGame.Data.Get<PeopleData>();
            // Appending AllPeople[0] gives the team a second entry, so NowPeople[1] can be read
            // below and the two members can be given different morality.
            people.NowPeople.Add(people.AllPeople[0]);
            Personal judge = people.NowPeople[0], other = people.NowPeople[1];
            judge.Morality = 20;
            other.Morality = 5;
            int judgeMood = judge.Mood, otherMood = other.Mood;

            // The asserts expect only the member with morality 20 to change, gaining 36 mood. The
            // member with morality 5 is expected to keep its mood.
            GameMgr.Get<IPeopleManager>().ChageStatus(false, 6, -3);

            Assert.Equal(judgeMood + 36, judge.Mood);
            Assert.Equal(otherMood, other.Mood);
        }

        [Fact]
        public void PoliticalPointsSurviveASave()
        {
            TestGame.NewGame();
            // The points are added on top of whatever the new game starts with. Because the check
            // after loading expects exactly 7, this test relies on a new game starting at zero.
            GameMgr.Get<ITeamManager>().GetPoliticPoint().CurrentPoliticPoint += 7;

            TestGame.Data.SaveToFile("team.json");
            TestGame.Data.LoadFromFile("team.json");

            Assert.Equal(7, GameMgr.Get<ITeamManager>().GetPoliticPoint().CurrentPoliticPoint);
        }
    }
}
