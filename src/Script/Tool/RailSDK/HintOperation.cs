/*
 * Hint kinds: a common hint, a click window, or a choice window.
 */
using UnityEngine;

namespace IxraTor.Core
{
    public enum HintType
    {
        CommonHint, ClickWindow, ChooseWindow
    }
}
