using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using App.Common;
using IxraTor.Core;
using IxraTor.Utilities;

namespace Game.Tests
{
    /// <summary>
    /// Starts the game as the host does, with saves and settings in a fresh folder and the dice seeded, so a run repeats.
    /// </summary>
    public static class TestGame
    {
        public static void Boot()
        {
            // the last game saves what it keeps across games (achievements) into its own folder
            GameMgr.StopGame();
            // A new folder per boot means no test reads saves or settings left by another.
            string dir = Path.Combine(Path.GetTempPath(), "game-tests-" + Guid.NewGuid().ToString("N"));
            Environment.SetEnvironmentVariable("GAME_DATA_DIR", dir);
            // The data folder is set before this, so settings are read from the new folder.
            UnityEngine.PlayerPrefs.Reload();
            // Seeding before the scene loads makes every draw from here on repeat.
            UnityEngine.Random.InitState(0);
            Host.Scene.Load();
        }

        /// <summary>A new game on that map, as the title screen starts one, with its first frames run.</summary>
        public static void NewGame(int map = 0)
        {
            Boot();
            Data.LoadLevel(map);
            Data.InitGameAll();
            Do("wait 0.1");
        }

        public static void Do(string command)
        {
            Host.Scene.Command(command);
        }

        /// <summary>Runs an event of the debug list as a tester does: opens the debug tool, chooses the event's tag, its row as printed, and DebugButton.</summary>
        public static void DebugEvent(int id)
        {
            Do("open EventDebugToolUI");
            string tag = Data.TableAgent.GetString("DebugEventList", id.ToString(), "Tag");
            // FindIndex gives −1 when no option carries the event's tag.
            Do("set EventDebugToolUI/TagSelection " + Host.Scene.Find("EventDebugToolUI/TagSelection").GetComponent<UnityEngine.UI.Dropdown>().options.FindIndex(o => o.text == tag));
            // First throws if the event has no printed row. The clicked path is the row line cut
            // before its "/Name \"".
            string row = Host.Scene.Describe().Split('\n').First(l => l.Contains("/Name \"" + id + " "));
            Do("click " + row.Substring(0, row.IndexOf("/Name \"", StringComparison.Ordinal)));
            Do("click EventDebugToolUI/DebugButton");
        }

        public static UIManager UI => MonoSingleton<UIManager>.Instance;

        public static Data Data => MonoSingleton<Data>.Instance;
    }

    /// <summary>
    /// Runs the test classes in the order of their names, so a run repeats (the game keeps some state across games).
    /// </summary>
    public class ByName : Xunit.ITestCollectionOrderer
    {
        public IEnumerable<Xunit.Abstractions.ITestCollection> OrderTestCollections(IEnumerable<Xunit.Abstractions.ITestCollection> testCollections)
        {
            // Ordinal comparison keeps the order the same on every culture.
            return testCollections.OrderBy(c => c.DisplayName, StringComparer.Ordinal);
        }
    }
}
