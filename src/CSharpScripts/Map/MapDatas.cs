/*
 * Saved game data holding the current map id, the map data for each id and a set of game mode
 * flags.
 */
using System;
using System.Collections.Generic;
using System.Xml.Serialization;

using UnityEngine;
using XLua;

[Serializable]
[LuaCallCSharp]
public class MapDatas : GameDataBase
{
    public int CurrentMapID;
    /// <summary>
    /// This is null until it is assigned elsewhere.
    /// </summary>
    [SerializeField] public Dictionary<int, MapData> AllMapDatas = null;
    public GameMode GameModes = new GameMode();
}
public class GameMode
{
    public bool MainCharaMode;
    public bool DestineMode;
    public bool InfectMode;
    public bool EasyMode;
    public bool IronmanMode;
    public bool PayMode;
}
