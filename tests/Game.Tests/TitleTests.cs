/*
 * Boots the game and drives it through TestGame scripted commands ("click", "wait", "type") to
 * check the title screen: its settings button, the ground scrolling behind it, and the new-game
 * path through character creation. ToCharacterCreation is the shared route into the
 * character-creation screen, and every test starts from Boot.
 */
using System.Linq;
using Xunit;

namespace Game.Tests
{
    public class TitleTests
    {
        [Fact]
        public void TheTitleScreenOpensTheSettingsWindow()
        {
            TestGame.Boot();
            Assert.True(TestGame.UI.FindUI("Start_UI"));

            TestGame.Do("click Start_UI/StartPannel/Set");

            Assert.True(TestGame.UI.FindUI("SetResolutionWindow"));
        }

        [Fact]
        public void BehindTheTitleScreenTheGroundScrollsAndWrapsAround()
        {
            TestGame.Boot();
            Assert.True(TestGame.UI.FindUI("Luncher"));
            TestGame.Do("wait 0.1");
            UnityEngine.Transform ground = UnityEngine.GameObject.Find("ground0(Clone)").transform;
            float x = ground.position.x;

            TestGame.Do("wait 1");
            // One second of scrolling should move the ground about 4 units left, give or take 0.1.
            // For example, a start of 2 must end between -2.1 and -1.9.
            Assert.InRange(ground.position.x, x - 4.1f, x - 3.9f);
            TestGame.Do("wait 4");
            // Four more seconds at that speed would move the ground some 16 units further left, so
            // a position right of 10 indicates it was moved back to the right.
            Assert.True(ground.position.x > 10);
        }

        private static void ToCharacterCreation()
        {
            TestGame.Boot();
            TestGame.Do("click Start_UI/StartPannel/Start");
            // the map choice opens in the layer the title asks for, over the title
            string shown = Host.Scene.Describe();
            // IndexOf gives -1 when ScreenUI is absent, so a missing map choice also fails here.
            Assert.True(shown.IndexOf("ScreenUI/") > shown.LastIndexOf("Start_UI/"));
            TestGame.Do("click ScreenUI/Screen_1");
            TestGame.Do("click DialogWindowUI/ButtonList/Item(Clone)");
            TestGame.Do("wait 0.2");
            TestGame.Do("click ChoosePeopleWindow/ChangeMode");
        }

        [Fact]
        public void ANewGameGoesThroughCharacterCreationToTheMap()
        {
            ToCharacterCreation();
            TestGame.Do("type MakeMainCharacter/PlayerName Ada");
            TestGame.Do("click MakeMainCharacter/Confirm");

            Assert.False(TestGame.UI.FindUI("ChoosePeopleWindow"));
            Assert.True(TestGame.UI.FindUI("Main_UI"));
            // Single throws unless exactly one member exists, so this also checks the party size.
            Assert.StartsWith("Ada", TestGame.Data.Get<PeopleData>().NowPeople.Single().Name);

            // the own character is told she cannot be dismissed, and stays
            CityJobTests.CloseDialogs();
            TestGame.Do("click Main_UI/Hero/BG/Hero (0)/Hero_1");
            TestGame.Do("click HeroWindow/GetOffTheCarSet");
            PeopleJobTests.Confirm();
            Assert.Equal("You can't fire your last member.", PeopleJobTests.Text("DialogWindowUI/Message"));
            Assert.Single(TestGame.Data.Get<PeopleData>().NowPeople);
        }

        [Fact]
        public void RaisingAStatWithoutBooksLeftIsRefused()
        {
            ToCharacterCreation();
            TestGame.Do("click MakeMainCharacter/MainCharacterPointBtn");
            // The cap of 50 clicks ends the loop even if the refusal dialog never appears.
            for (int i = 0; i < 50 && !TestGame.UI.FindUI("DialogWindowUI"); i++)
            {
                TestGame.Do("click MakeMainCharacterPointWindow/Upgrade_Battle/UpgradeButton");
            }

            Assert.Contains("DialogWindowUI/Message \"You don't have the book", Host.Scene.Describe());
        }
    }
}
