/*
 * Boots to the title screen, opens the new-game dialog through the start button and the first
 * screen, and checks that its title, message and cancel button show English text.
 */
using Xunit;

namespace Game.Tests
{
    public class LocalizationTests
    {
        [Fact]
        public void TheNewGameDialogShowsEnglishTexts()
        {
            TestGame.Boot();
            TestGame.Do("click Start_UI/StartPannel/Start");
            TestGame.Do("click ScreenUI/Screen_0");

            string screen = Host.Scene.Describe();
            Assert.Contains("DialogWindowUI/Title \"Notice\"", screen);
            Assert.Contains("DialogWindowUI/Message \"Start a new journey?", screen);
            Assert.Contains("Text \"Cancel\"", screen);
        }
    }
}
