/*
 * Declares a ModUI whose only member is a Transform bound to the child named MapGruop.
 */
using IxraTor.Core;
using UnityEngine;

public class ExtraMapSelectUI : ModUI
{
    [ChildComponentBind("MapGruop")]
    Transform _mapItemGroup;

}
