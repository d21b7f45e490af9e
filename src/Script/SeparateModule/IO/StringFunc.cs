/*
 * Declares a parameterless string delegate that XLua can bind Lua functions to.
 */
using UnityEngine;
using XLua;

namespace EventLogicSystem{
    [CSharpCallLua]
    public delegate string StringFunc();
}
