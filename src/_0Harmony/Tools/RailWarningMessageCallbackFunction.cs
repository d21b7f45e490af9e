/*
 * Native cdecl callback receiving a warning level and message string.
 */
using System;
using System.Runtime.InteropServices;

[UnmanagedFunctionPointer(CallingConvention.Cdecl)]
public delegate void RailWarningMessageCallbackFunction(Int32 level, string msg);
