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
    }
}
