/*
 * Checks that distance driven in one game unlocks an archivement shown in later games. The test
 * adds 5000 to the round's player distance, goes back to the main menu and opens the archivement
 * panel. Only the "Long Haul" card may show its image instead of its lock.
 */
using UnityEngine;
using UnityEngine.UI;
using Xunit;

namespace Game.Tests
{
    public class ArchivementTests
    {
        [Fact]
        public void AJourneyOfFiveThousandKmUnlocksLongHaulForLaterGames()
        {
            TestGame.Boot();
            TestGame.Data.LoadLevel(0);
            TestGame.Data.InitGameAll();

            GameMgr.Get<IArchivementManager>().GetArchivementRoundData().PlayerRoundStatus.Distance += 5000;
            // The short wait lets frames run before the game is left for the main menu.
            TestGame.Do("wait 0.1");
            TestGame.Data.BackToMainmenu();
            TestGame.Do("click Start_UI/StartPannel/Archive");

            Transform content = TestGame.UI.GetUI("ArchivementPanel").transform.Find("Viewport/Content");
            foreach (Transform card in content)
            {
                bool longHaul = card.Find("Title").GetComponent<Text>().text == "Long Haul";
                Assert.Equal(longHaul, card.Find("Image").gameObject.activeSelf);
                Assert.Equal(!longHaul, card.Find("Lock").gameObject.activeSelf);
            }
        }
    }
}
