/*
 * Serializable data shapes for cities: the current city's ID, a city's definition (name,
 * description, appearance preset, modules, command names and region parameters), and the module
 * base type. CityData holds its modules as CityModule, whose empty description subclasses override
 * to render their own text.
 */
using App.WindowInterface.PanelHUD;
using IxraTor.Core;
using IxraTor.Utilities;
using System;
using System.Collections.Generic;
using UnityEngine;
using XLua;

/// <summary>
///     当前城市数据。
/// </summary>
[Serializable, LuaCallCSharp(GenFlag.No)]
public class CurrentCityData : GameDataBase
{
    [SerializeField]
    public int CityId;
}

/// <summary>
///     城市数据。
/// </summary>
[Serializable, LuaCallCSharp(GenFlag.No)]
public class CityData
{
    /// <summary>
    ///     城市ID。
    /// </summary>
    [HideInInspector]
    public int CityId;

    /// <summary>
    ///     城市名称。
    /// </summary>
    [EditorName("城市名称")]
    public string CityName = string.Empty;

    /// <summary>
    ///     城市描述。
    /// </summary>
    [EditorName("城市描述")]
    public string CityDescrition = string.Empty;

    /// <summary>
    ///     城市外观预设。
    /// </summary>
    [EditorName("城市外观预设名")]
    [SerializeField]
    public string AppearanceName = "SafeCity";

    /// <summary>
    ///     城市模块。
    /// </summary>
    [EditorName("城市模块")]
    public List<CityModule> Modules = new List<CityModule>();

    /// <summary>
    ///		基本命令功能。
    /// </summary>
    [EditorName("基本命令功能")]
    public List<string> BaseCommand = new List<string>();

    /// <summary>
    ///		城市区域参数。
    /// </summary>
    [EditorName("城市区域参数")]
    public List<HeapKeyValue> CityRegion = new List<HeapKeyValue>();
}

/// <summary>
///     城市模块。
/// </summary>
[Serializable, LuaCallCSharp(GenFlag.No)]
public class CityModule
{
    /// <summary>
    /// Always empty here; it is not virtual, so subclasses cannot change it.
    /// </summary>
    public string ShowName
    {
        get
        {
            return string.Empty;
        }
    }

    /// <summary>
    /// Default for modules with nothing to show; the shown overrides return rich text ending in a
    /// newline.
    /// </summary>
    public virtual string GetDescription()
    {
        return string.Empty;
    }
}
