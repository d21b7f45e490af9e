/*
 * Serializable game data record that carries a list of integer buff entries.
 */
using IxraTor.Core;
using System.Collections.Generic;
using System;
using UnityEngine;
using Newtonsoft.Json;
[Serializable]
public class AutoEventData:GameDataBase
{
    public List<int> Buffs;
}
