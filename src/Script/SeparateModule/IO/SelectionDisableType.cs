/*
 * Disabled-selection behaviours: unclickable, hidden, or a hide-condition variant.
 */
using UnityEngine;

namespace EventLogicSystem
{
    public enum SelectionDisableType
    {
        CantClick,
        Hide,
        HideComdition
    }
}
