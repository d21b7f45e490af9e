/*
 * Each named parameter keeps a list of key and value entries, at most one per key. Setting an
 * existing key overwrites that entry in place. Removing drops it and deletes the parameter once
 * its list is empty. Reads scan the list for the largest value on each call instead of keeping it
 * sorted.
 */
using System;
using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// 堆值参数组：同一参数可由多个来源（key）各设一个值，参数的值取堆顶（最大值，相等时先设置的在上）
/// </summary>
[Serializable]
public class HeapValueGroup
{
    [SerializeField] public Dictionary<string, List<HeapKeyValue>> Params = new Dictionary<string, List<HeapKeyValue>>();

    /// <summary>
    /// 取参数的堆顶值
    /// </summary>
    /// <returns>参数存在</returns>
    public bool TryGetParamsValue(string name, out int value)
    {
        HeapKeyValue top = Top(name);
        // A missing parameter reads as 0 and returns false, so callers check the result to tell
        // absence from a real 0.
        value = top != null ? top.Value : 0;
        return top != null;
    }

    /// <summary>
    /// 该来源的值是否在参数的堆顶
    /// </summary>
    public bool CheckTopKey(string name, string key)
    {
        HeapKeyValue top = Top(name);
        // False when the parameter has no entries. A key tied with the top but listed later is not
        // the top.
        return top != null && top.Name == key;
    }

    /// <summary>
    /// 设置该来源给参数的值
    /// </summary>
    public void SetParamsValue(string name, int value, string key = "")
    {
        if (!Params.TryGetValue(name, out List<HeapKeyValue> values))
        {
            values = new List<HeapKeyValue>();
            Params[name] = values;
        }
        // Matched by key, so overwriting keeps the entry's list position and therefore its rank on
        // ties. The default key "" is a source like any other.
        HeapKeyValue item = values.Find(v => v.Name == key);
        if (item == null)
        {
            values.Add(new HeapKeyValue { Name = key, Value = value });
        }
        else
        {
            item.Value = value;
        }
    }

    /// <summary>
    /// 去掉该来源给参数的值，参数没有值时移除参数
    /// </summary>
    /// <returns>是否去掉了值</returns>
    public bool RemoveParamsValue(string name, string key = "")
    {
        if (!Params.TryGetValue(name, out List<HeapKeyValue> values))
        {
            return false;
        }
        // Removes every entry with this key; true only if one existed.
        bool removed = values.RemoveAll(v => v.Name == key) > 0;
        if (values.Count == 0)
        {
            Params.Remove(name);
        }
        return removed;
    }

    private HeapKeyValue Top(string name)
    {
        if (!Params.TryGetValue(name, out List<HeapKeyValue> values) || values.Count == 0)
        {
            return null;
        }
        HeapKeyValue top = values[0];
        foreach (HeapKeyValue item in values)
        {
            // Strict greater-than keeps the earliest entry on ties: values 5, 7 and 7 under keys
            // a, b and c give b.
            if (item.Value > top.Value)
            {
                top = item;
            }
        }
        return top;
    }
}
