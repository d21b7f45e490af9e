/*
 * Holds two integer lists, NormalSeed and MainSeed, both starting empty.
 */
using System.Collections.Generic;

/// <summary>
/// 城市中显示的居民形象
/// </summary>
public class CityPeopleSeed
{
    public List<int> NormalSeed = new List<int>();

    public List<int> MainSeed = new List<int>();
}
