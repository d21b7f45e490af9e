/*
 * One course UI message kind: closing the UI.
 */
using UnityEngine;

namespace IxraTor.Core
{
    public enum CourseUI
    {
        CloseUI,
    }
}
