using System;
using System.Collections.Generic;

/// <summary>
/// 地牢存档：所有地牢的探索情况与物品预设
/// </summary>
[Serializable]
public class DungeonsData : GameDataBase
{
    /// <summary>
    /// 地牢ID → 地牢
    /// </summary>
    public Dictionary<int, Dungeon> allDungeons = new Dictionary<int, Dungeon>();

    /// <summary>
    /// 队员携带物品的预设
    /// </summary>
    public List<DungeonItemPresets> presets = new List<DungeonItemPresets>();
}
