/*
 * Declares a parameterless bool delegate that XLua can bind Lua functions to.
 */
using UnityEngine;
using XLua;

namespace EventLogicSystem
{
    [CSharpCallLua]
    public delegate bool BoolFunc();
}
