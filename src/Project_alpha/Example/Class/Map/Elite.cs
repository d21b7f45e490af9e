/*
 * Fills chest-or-elite cells that got no chest with a randomly chosen elite group id.
 */
using System.Collections.Generic;
using IxraTor.Utilities;

/// <summary>
/// 地牢中的精英怪
/// </summary>
public static class Elite
{
    /// <summary>
    /// 宝箱或精英怪格中没有放宝箱的，放一队精英怪（随机取EliteGroup表的一组）
    /// </summary>
    /// <returns>位置Id → 精英怪组ID</returns>
    public static Dictionary<string, int> GenerateElite(Dungeon dungeon)
    {
        var result = new Dictionary<string, int>();
        List<string> groups = MonoSingleton<App.Common.Data>.Instance.TableAgent.CollectKey1("EliteGroup");
        if (groups.Count == 0)
        {
            return result;
        }

        foreach (var pair in dungeon.CellsInfo)
        {
            // Reads dungeon.Chests, so chests must be placed before this runs; otherwise these
            // cells would get elites as well.
            if (!pair.Value.IsChestOrElite || pair.Value.isBlock || dungeon.Chests.ContainsKey(pair.Key))
            {
                continue;
            }
            // Group keys must be integer text, or int.Parse throws.
            result.Add(pair.Key, int.Parse(groups[UnityEngine.Random.Range(0, groups.Count)]));
        }
        return result;
    }
}
