/*
 * Checks that the VersionUI prefab's child Text reads " v.1.0.0", leading space included. The
 * assembly attributes here turn off parallel runs and order collections with ByName for the whole
 * test project.
 */
using UnityEngine;
using UnityEngine.UI;
using Xunit;

[assembly: CollectionBehavior(DisableTestParallelization = true)]
[assembly: TestCollectionOrderer("Game.Tests.ByName", "Game.Tests")]

namespace Game.Tests
{
    public class VersionUITests
    {
        [Fact]
        public void ShowsTheShippedVersion()
        {
            VersionUI ui = Object.Instantiate(Resources.Load<VersionUI>("UI/VersionUI"));

            Assert.Equal(" v.1.0.0", ui.GetComponentInChildren<Text>().text);
        }
    }
}
