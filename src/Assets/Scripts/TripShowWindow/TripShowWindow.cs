/*
 * Declares CommandButtonInfo, one entry of the Commands table, with a name, template id, position
 * and an auto-run flag that is set apart from the constructor.
 */
using DG.Tweening;
using IxraTor.Core;
using IxraTor.Defines;
using IxraTor.UI.Window;
using System;
using TMPro;
using UnityEngine;
using UnityEngine.UI;
using Object = UnityEngine.Object;

public class CommandButtonInfo
{
    public string Name;
    public int Tid;
    public int Position;
    public bool AutoEnable;
    public CommandButtonInfo(string name, int tid, int position)
    {
        Name = name;
        Tid = tid;
        Position = position;
    }
}
