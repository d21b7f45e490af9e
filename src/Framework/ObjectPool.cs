/*
 * Keeps recycled game objects hidden in a static list with no duplicates, until DestroyAllPooled
 * destroys each one still alive and empties the list.
 */
using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// 对象池：回收的物体隐藏起来等待复用
/// </summary>
public static class ObjectPool
{
    private static readonly List<GameObject> Pooled = new List<GameObject>();

    public static void Recycle(GameObject go)
    {
        go.SetActive(false);
        if (!Pooled.Contains(go))
        {
            Pooled.Add(go);
        }
    }

    /// <summary>
    /// 销毁所有回收的物体
    /// </summary>
    public static void DestroyAllPooled()
    {
        foreach (GameObject go in Pooled)
        {
            // Unity's null check also skips objects already destroyed elsewhere.
            if (go != null)
            {
                Object.Destroy(go);
            }
        }
        Pooled.Clear();
    }
}
