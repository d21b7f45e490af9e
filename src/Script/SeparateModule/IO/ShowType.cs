/*
 * Display modes for output: hidden, hint, or dialog.
 */
using UnityEngine;

namespace EventLogicSystem
{
    public enum ShowType
    {
        Hide, Hint, Dialog
    }
}
