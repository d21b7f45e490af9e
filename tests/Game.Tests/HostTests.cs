using System.Linq;
using Xunit;

namespace Game.Tests
{
    public class HostTests
    {
        [Fact]
        public void AButtonIsClickedByThePathTheHostPrints()
        {
            TestGame.NewGame();
            IGameTimer timer = GameMgr.Get<IGameTimer>();
            GameDateTime before = timer.GetNow();

            // the command bar's rows share one name, and hidden pooled rows stand before the shown ones
            string line = Host.Scene.Describe().Split('\n').Single(l => l.EndsWith("/Scroll/Text \"Wait Out the Weather\""));
            // The row path is the line up to "/Scroll/Text"; Single fails if the command is listed
            // twice.
            TestGame.Do("click " + line.Substring(0, line.IndexOf("/Scroll/Text")));

            // Waiting out the weather moves the clock on.
            Assert.True(timer.GetNow() > before);
        }
    }
}
