using System.Linq;
using System.Text.RegularExpressions;
using UnityEngine;
using UnityEngine.UI;
using Xunit;

namespace Game.Tests
{
    public class PeopleJobTests
    {
        /// <summary>A new game on the coast, with the main window and the commands open (dice seeded: camping draws attacks at random).</summary>
        internal static void StartGame()
        {
            TestGame.Boot();
            Random.InitState(7);
            TestGame.Data.LoadLevel(0);
            TestGame.Data.InitGameAll();
            TestGame.Do("wait 0.1");
        }

        internal static string Text(string path)
        {
            return Host.Scene.Find(path).GetComponent<Text>().text;
        }

        /// <summary>The first number a text shows ("45/300" → 45).</summary>
        internal static int Number(string path)
        {
            return int.Parse(Regex.Match(Text(path), @"-?\d+").Value);
        }

        /// <summary>Clicks the command button of that name in the command bar.</summary>
        internal static void Command(string name)
        {
            Button button = TestGame.UI.GetUI("CommandUI").GetComponentsInChildren<Button>()
                .First(b => b.gameObject.activeInHierarchy && b.GetComponentInChildren<Text>().text == name);
            button.onClick.Invoke();
            TestGame.Do("wait 0.1");
        }

        /// <summary>Clicks the button of the list item showing that text (list items share their names).</summary>
        internal static void ClickItem(string list, string text, string button = "Button")
        {
            Transform item = Host.Scene.Find(list).transform.Cast<Transform>()
                .First(t => t.gameObject.activeInHierarchy && t.GetComponentsInChildren<Text>().Any(x => x.text == text));
            item.Find(button).GetComponent<Button>().onClick.Invoke();
            TestGame.Do("wait 0.1");
        }

        /// <summary>The first button of the dialog on top (OK / Confirm).</summary>
        internal static void Confirm()
        {
            ((DialogWindowUI)TestGame.UI.GetUI("DialogWindowUI")).OnButtonClick(0);
            TestGame.Do("wait 0.1");
        }

        private static Personal Driver => TestGame.Data.Get<PeopleData>().NowPeople[0];

        private static IItemManager Items => GameMgr.Get<IItemManager>();

        [Fact]
        public void TheHeroWindowShowsTheDriverAndAnEventChangesHim()
        {
            StartGame();
            TestGame.Do("click Main_UI/Hero/BG/Hero (0)/Hero_1");
            Assert.Equal("The Driver", Text("HeroWindow/Name"));

            GameMgr.Get<IEventManager>().ForceEvent(9510);
            TestGame.Do("click Main_UI/Hero/BG/Hero (0)/Hero_1");

            Assert.Equal(30, Number("HeroWindow/FatigueValue"));
            Assert.Contains(TestGame.UI.GetUI("HeroWindow").GetComponentsInChildren<Text>(), t => t.text == "Iron Stomach");
        }

        [Fact]
        public void RestingInCampMakesTheCrewHungryAndTheyEatFromTheFoodWindow()
        {
            StartGame();
            Command("Make Camp");
            Command("Rest 8 Hours");
            TestGame.Do("click Main_UI/Hero/BG/Hero (0)/Hero_1");
            int hours = GameMgr.Get<IGameTimer>().GetNow().TotalMinutes / 60, rations = Items.GetGoodsCout(1007);
            // an attack may cut the rest short; every hour spent adds its hunger and thirst
            Assert.Equal(hours * TestGame.Data.TableAgent.GetInt("Base", "HungerUp"), Number("HeroWindow/HungerValue"));
            Assert.Equal(hours * TestGame.Data.TableAgent.GetInt("Base", "ThirstyUp"), Number("HeroWindow/ThirstValue"));

            TestGame.Do("click HeroWindow/Eat");
            ClickItem("EatFoodUI/Food", "Ration");

            Assert.Equal(0, Number("HeroWindow/HungerValue"));
            Assert.Equal(rations - 1, Items.GetGoodsCout(1007));
        }

        [Fact]
        public void WithNoFoodLeftAStarvingMemberDies()
        {
            StartGame();
            Items.AddGoods(1007, -Items.GetGoodsCout(1007));
            Driver.Hungry = HardCode.Get_People_Hungry_Max(Driver);
            Driver.HungryTime = GameMgr.Get<IGameTimer>().GetNow() - GameDateTime.ByHours(24 * TestGame.Data.TableAgent.GetInt("Base", "HungerDeath"));

            Command("Make Camp");
            Assert.Equal("No food left!", Text("DialogWindowUI/Message"));
            Assert.False(MainUI.AutoEat);
            Command("Rest 8 Hours");
            Confirm();
            Assert.Equal("The Driver starved to death.", Text("DialogWindowUI/Message"));
            Confirm();

            Assert.Empty(TestGame.Data.Get<PeopleData>().NowPeople);
        }
    }
}
