/*
 * Chests are placed once per dungeon by scanning every cell. A passable cell marked for chest or
 * elite gets a chest with the configured chance. Each chest receives every well-formed item in the
 * table's reward list, with a randomised count.
 */
using System;
using System.Collections.Generic;
using IxraTor.Utilities;
using UnityEngine;

/// <summary>
/// 地牢中的宝箱
/// </summary>
public class Chest
{
    /// <summary>
    /// 所在格子的位置Id
    /// </summary>
    public string Pos;

    /// <summary>
    /// 宝箱里剩下的物品
    /// </summary>
    public StockInfo Reward;

    public Chest()
    {
    }

    public Chest(string pos, StockInfo reward)
    {
        Pos = pos;
        Reward = reward;
    }

    /// <summary>
    /// 在宝箱或精英怪格中按几率（Base表DungeonChestRate，百分比）放置宝箱，
    /// 物品取自DungeonBlockReward表Chest行的reward（物品ID_数量，数量上下浮动一半）
    /// </summary>
    public static Dictionary<string, Chest> GenerateChest(Dungeon dungeon)
    {
        var table = MonoSingleton<App.Common.Data>.Instance.TableAgent;
        int chestRate = table.GetInt("Base", "DungeonChestRate", "Value");
        string[] rewardStrArray = table.GetStrings("DungeonBlockReward", "Chest", "reward");

        var result = new Dictionary<string, Chest>();
        foreach (var pair in dungeon.CellsInfo)
        {
            // Range(0, 100) yields 0 to 99, so a rate of 30 gives a 30% chance and a rate of 100
            // or more always places a chest.
            if (!pair.Value.IsChestOrElite || pair.Value.isBlock || UnityEngine.Random.Range(0, 100) >= chestRate)
            {
                continue;
            }

            var reward = new StockInfo();
            foreach (var str in rewardStrArray)
            {
                var parts = str.Split('_');
                if (parts.Length < 2)
                {
                    continue;
                }
                int id = Convert.ToInt32(parts[0]);
                int count = Convert.ToInt32(parts[1]);
                // The count varies by up to half either way. For 5, Range(-2, 3) adds -2 to 2,
                // giving 3 to 7; for 1 the offset is 0. Max keeps at least one.
                count = Mathf.Max(1, count + UnityEngine.Random.Range(-count / 2, count / 2 + 1));
                reward.Add(id, count);
            }
            result.Add(pair.Key, new Chest(pair.Key, reward));
        }
        return result;
    }
}
