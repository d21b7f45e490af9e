/*
 * Keeping Menus as a set makes learning the same recipe twice harmless, and ReadBooks entries are
 * dropped once their recipe is learned.
 */
using System.Collections.Generic;

/// <summary>
/// 合成的存档数据：学会的配方（物品ID），学习失败时已读过的书
/// </summary>
public class SynthesisData : GameDataBase
{
    public HashSet<int> Menus = new HashSet<int>();

    public Dictionary<int, int> ReadBooks = new Dictionary<int, int>();
}
