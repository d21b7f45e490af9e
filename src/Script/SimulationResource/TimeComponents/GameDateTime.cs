using UnityEngine;
using XLua;

[CSharpCallLua]
public delegate bool TimeUpdate(GameDateTime time);
