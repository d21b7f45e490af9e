/*
 * Follows the tutorial on a fresh map 0 game. After the first hint is closed, opening the task
 * panel shows a "Tasks" hint, and closing that one leaves no hint title in the scene.
 * UpdateMainRunner then gives task 6004. The main-screen mask appears only after the map is opened
 * and closed, and it goes away when clicked.
 */
using UnityEngine;
using Xunit;

namespace Game.Tests
{
    public class TutorialTests
    {
        [Fact]
        public void AWindowsHintShowsOnceWhileItIsOpenAndTheMainScreenPointsToTheFirstTask()
        {
            TestGame.Boot();
            TestGame.Data.LoadLevel(0);
            TestGame.Data.InitGameAll();
            TestGame.Do("wait 0.3");
            // The hint shown after start is closed first, so any hint title found afterwards
            // belongs to the task panel.
            TestGame.Do("click ToturialPivot/ToturialHint/BtnClose");
            TestGame.UI.Open("TaskPanelUI");
            TestGame.Do("wait 0.3");

            Assert.Contains("ToturialPivot/ToturialHint/Title \"Tasks\"", Host.Scene.Describe());

            TestGame.Do("click ToturialPivot/ToturialHint/BtnClose");
            TestGame.Do("wait 0.3");

            Assert.DoesNotContain("ToturialPivot/ToturialHint/Title", Host.Scene.Describe());

            // arrived in Ironport (the runner's first step), the coast gives its first task; back on the main screen from the map, a mask points to it
            GameMgr.Get<IMapSystem>().UpdateMainRunner();
            TestGame.Do("wait 0.1");
            Assert.True(GameMgr.Get<ITaskManager>().ExistTask(6004));
            // Right after the task is given no mask is open yet; the next two clicks, opening and
            // closing the map, are what bring it up.
            Assert.False(TestGame.UI.FindUI("Main_ToturialMask"));
            TestGame.Do("click Main_UI/Map");
            TestGame.Do("click NewMapUI/CloseButton");
            Assert.Contains("Main_ToturialMask/Hint \"Open the task list to see your first task, then open the map and drive there.\"", Host.Scene.Describe());
            TestGame.Do("click Main_ToturialMask/Mask");
            Assert.False(TestGame.UI.FindUI("Main_ToturialMask"));
        }
    }
}
