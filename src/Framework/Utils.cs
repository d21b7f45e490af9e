/*
 * UI helpers: replacing a Unity event's listeners with a single one, growing or trimming a
 * parent's visible children to a count, and setting one axis of a world position.
 */
using System;
using UnityEngine;
using UnityEngine.Events;

/// <summary>
/// 界面工具
/// </summary>
public static class Utils
{
    /// <summary>
    /// 清掉原有监听，只留这一个
    /// </summary>
    public static void SetListener(UnityEvent unityEvent, UnityAction call)
    {
        unityEvent.RemoveAllListeners();
        unityEvent.AddListener(call);
    }

    public static void SetListener<T>(UnityEvent<T> unityEvent, UnityAction<T> call)
    {
        unityEvent.RemoveAllListeners();
        unityEvent.AddListener(call);
    }

    /// <summary>
    /// 让父物体有count个显示的子物体（第一个为模板，不够时复制，多余隐藏），逐个回调
    /// </summary>
    public static void IteratorChild(Transform parent, int count, Action<int, Transform> onChild)
    {
        for (int i = 0; i < count; i++)
        {
            // Existing children are reused by index and extra ones are cloned from child 0, so the
            // parent needs one child whenever count is above zero; with 2 children and count 4,
            // children 0 and 1 are reused and two clones are added.
            Transform child = i < parent.childCount || i == 0 ? parent.GetChild(i) : UnityEngine.Object.Instantiate(parent.GetChild(0).gameObject, parent).transform;
            child.gameObject.SetActive(true);
            onChild(i, child);
        }
        // Children past count are hidden, not destroyed, so a later call can reuse them.
        for (int i = count; i < parent.childCount; i++)
        {
            parent.GetChild(i).gameObject.SetActive(false);
        }
    }

    public static void SetPositionX(Transform transform, float x)
    {
        // Uses world position, so a parent's offset is kept out of the new value.
        Vector3 p = transform.position;
        transform.position = new Vector3(x, p.y, p.z);
    }

    public static void SetPositionY(Transform transform, float y)
    {
        Vector3 p = transform.position;
        transform.position = new Vector3(p.x, y, p.z);
    }
}
