/*
 * Defines StringArg, a one-string event argument sent with command-state messages, and
 * StateSceneData, the serializable record of command state, parameters and selected city and event
 * ids.
 */
using IxraTor.Core;
using System;
using UnityEngine;

/// <summary>
/// 场景状态消息参数 - 传递字符串的简单包装类
/// </summary>
public class StringArg : EventArgs
{
    public string Str;
    public StringArg(string str)
    {
        Str = str;
    }
}

[Serializable]
public class StateSceneData : GameDataBase
{
    [SerializeField] public string CommandState; // 当前命令状态
    [SerializeField] public HeapValueGroup StateParams; // 场景状态参数组
    [SerializeField] public int AvailableCityId; // 可用城市ID（用于进入城市）
    [SerializeField] public int AvailableEventId; // 可用事件ID（用于进入事件）
}
