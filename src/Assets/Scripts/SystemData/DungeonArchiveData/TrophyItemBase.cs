/*
 * Builds a trophy entry from one underscore-separated table value: item id, expected count, then
 * possibility.
 */
using UnityEngine;

public class TrophyItemBase
{
    public int itemId;
    public int expectedCount;
    public int possibility;

    public TrophyItemBase(string tableValue)
    {
        // For example, "1001_3_50" gives itemId 1001, expectedCount 3, possibility 50.
        var groups = tableValue.Split('_');
        itemId = int.Parse(groups[0]) ;
        expectedCount = int.Parse(groups[1]) ;
        possibility = int.Parse(groups[2]) ;
    }
}
