/*
 * A UI screen that adds nothing to UIBase's display behavior.
 */
using DG.Tweening;
using IxraTor.Core;
using UnityEngine;

public class DungeonUnderAttackUI : UIBase
{
    public override void OnDisplay(object args)
    {
        base.OnDisplay(args);
    }
}
