/*
 * Random and geometry helpers used across the game.
 */
using System.Collections.Generic;
using System.Linq;
using UnityEngine;

/// <summary>
/// 数学与随机工具
/// </summary>
public static class MathUtil
{
    /// <summary>
    /// 从[min,max)中取一个不在已丢弃种子里的数，并把它记为丢弃；全部用完后重新开始
    /// </summary>
    public static int GetSeedFromPool(int min, int max, List<int> discarded)
    {
        // An empty or reversed range returns min and leaves discarded untouched.
        if (max <= min)
        {
            return min;
        }
        // Seeds outside the range are dropped first, so the used-up check counts only this range.
        discarded.RemoveAll(s => s < min || s >= max);
        // With range 0 to 3 and 0, 1, 2 all discarded, the pool is cleared and a new round begins.
        if (discarded.Count >= max - min)
        {
            discarded.Clear();
        }
        List<int> left = Enumerable.Range(min, max - min).Except(discarded).ToList();
        // Integer Random.Range excludes its upper bound, so every remaining seed can be picked.
        int seed = left[Random.Range(0, left.Count)];
        discarded.Add(seed);
        return seed;
    }

    /// <summary>
    /// 随机取一个元素
    /// </summary>
    public static T RandomGet<T>(IList<T> list)
    {
        return list[Random.Range(0, list.Count)];
    }

    public static T GetRandom<T>(IList<T> list)
    {
        return RandomGet(list);
    }

    /// <summary>
    /// 打乱顺序
    /// </summary>
    public static List<T> Shuffle<T>(IList<T> list)
    {
        List<T> result = new List<T>(list);
        // Fisher–Yates: each position swaps with one at or before it, so every order is equally
        // likely and the input is left unchanged.
        for (int i = result.Count - 1; i > 0; i--)
        {
            int j = Random.Range(0, i + 1);
            T tmp = result[i];
            result[i] = result[j];
            result[j] = tmp;
        }
        return result;
    }

    /// <summary>
    /// 点到直线的距离，foot为垂足
    /// </summary>
    public static float PointToLineDistance(Vector2 point, Vector2 lineStart, Vector2 lineEnd, out Vector2 foot)
    {
        Vector2 line = lineEnd - lineStart;
        // t is not clamped, so the foot may lie beyond either end; a zero-length line puts the
        // foot at lineStart.
        float t = line.sqrMagnitude == 0f ? 0f : Vector2.Dot(point - lineStart, line) / line.sqrMagnitude;
        foot = lineStart + line * t;
        return Vector2.Distance(point, foot);
    }

    /// <summary>
    /// 直线上的点是否在两端点之间
    /// </summary>
    public static bool PointOnLine(Vector2 point, Vector2 lineStart, Vector2 lineEnd)
    {
        Vector2 line = lineEnd - lineStart;
        float t = Vector2.Dot(point - lineStart, line);
        // A dot product between 0 and the squared length places the projection within the segment;
        // distance from the line is not checked.
        return t >= 0f && t <= line.sqrMagnitude;
    }
}
