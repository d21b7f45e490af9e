using UnityEngine;
using Xunit;

namespace Game.Tests
{
    public class TutorialTests
    {
        [Fact]
        public void AWindowsHintShowsOnceWhileItIsOpen()
        {
            TestGame.Boot();
            TestGame.Data.LoadLevel(0);
            TestGame.Data.InitGameAll();
            TestGame.Do("wait 0.3");
            TestGame.Do("click ToturialPivot/ToturialHint/BtnClose");
            TestGame.UI.Open("TaskPanelUI");
            TestGame.Do("wait 0.3");

            Assert.Contains("ToturialPivot/ToturialHint/Title \"Tasks\"", Host.Scene.Describe());

            TestGame.Do("click ToturialPivot/ToturialHint/BtnClose");
            TestGame.Do("wait 0.3");

            Assert.DoesNotContain("ToturialPivot/ToturialHint/Title", Host.Scene.Describe());
        }
    }
}
