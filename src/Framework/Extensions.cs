/*
 * Gathers extension methods that mostly wrap other helpers: UI calls go to Utils, text goes to
 * localization and string.Format, vectors get rotation helpers, and lists get lookup, maximum,
 * unique add and in-place shuffle.
 */
using System;
using System.Collections.Generic;
using IxraTor.Utilities;
using UnityEngine;
using UnityEngine.Events;

/// <summary>
/// 扩展方法
/// </summary>
public static class Extensions
{
    #region 界面

    /// <summary>
    /// 清掉原有监听，只留这一个
    /// </summary>
    public static void SetListener(this UnityEvent unityEvent, UnityAction call)
    {
        Utils.SetListener(unityEvent, call);
    }

    public static void SetPositionY(this RectTransform transform, float y)
    {
        Utils.SetPositionY(transform, y);
    }

    #endregion

    #region 文本

    /// <summary>
    /// 本地化文本
    /// </summary>
    public static string Local(this string key)
    {
        return Singleton<Localization>.Instance.GetText(key);
    }

    public static string Format(this string format, params object[] args)
    {
        return string.Format(format, args);
    }

    #endregion

    #region 向量

    /// <summary>
    /// 逆时针旋转角度
    /// </summary>
    public static Vector2 Rotate(this Vector2 v, float degrees)
    {
        float rad = degrees * Mathf.Deg2Rad;
        float cos = Mathf.Cos(rad), sin = Mathf.Sin(rad);
        // Standard 2D rotation; (1,0) rotated by 90 gives (0,1) up to float rounding.
        return new Vector2(v.x * cos - v.y * sin, v.x * sin + v.y * cos);
    }

    /// <summary>
    /// 逆时针转90度的垂直向量
    /// </summary>
    public static Vector2 GetPerpendicularVector(this Vector2 v)
    {
        // (1,0) gives (0,1), the same as Rotate by 90 but with no rounding.
        return new Vector2(-v.y, v.x);
    }

    #endregion

    #region 集合

    public static T Last<T>(this List<T> list)
    {
        // The list must not be empty.
        return list[list.Count - 1];
    }

    /// <summary>
    /// 取值最大的元素
    /// </summary>
    public static T Max<T>(this List<T> list, Func<T, int> selector)
    {
        // The list must not be empty; its first item seeds the search.
        T best = list[0];
        foreach (T item in list)
        {
            // Strict greater-than keeps the first of equal maxima, so values 3, 5, 5 return the
            // first 5; selector runs twice per item.
            if (selector(item) > selector(best))
            {
                best = item;
            }
        }
        return best;
    }

    /// <summary>
    /// 不重复地加入
    /// </summary>
    public static void UniqueAdd<T>(this List<T> list, T item)
    {
        // Contains uses default equality, so each add scans the whole list.
        if (!list.Contains(item))
        {
            list.Add(item);
        }
    }

    /// <summary>
    /// 原地打乱顺序
    /// </summary>
    public static void Shuffle<T>(this List<T> list)
    {
        // MathUtil.Shuffle builds a new list; copying it back keeps the caller's list object.
        List<T> shuffled = MathUtil.Shuffle(list);
        list.Clear();
        list.AddRange(shuffled);
    }

    /// <summary>
    /// 第一个满足条件的元素
    /// </summary>
    public static T Find<T>(this IEnumerable<T> source, Func<T, bool> predicate)
    {
        foreach (T item in source)
        {
            if (predicate(item))
            {
                return item;
            }
        }
        // A miss returns default, null for classes, which cannot be told apart from a matching
        // default element.
        return default;
    }

    /// <summary>
    /// 是否有满足条件的元素
    /// </summary>
    public static bool Contains<T>(this IEnumerable<T> source, Predicate<T> predicate)
    {
        foreach (T item in source)
        {
            if (predicate(item))
            {
                return true;
            }
        }
        return false;
    }

    #endregion
}
