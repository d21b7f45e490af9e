/*
 * Native voice-capture callback with cdecl calling, receiving format, last-package flag, and
 * encoded buffer pointer and length.
 */
using System;
using System.Runtime.InteropServices;
using rail;

[UnmanagedFunctionPointer(CallingConvention.Cdecl)]
public delegate void RailCaptureVoiceCallback(EnumRailVoiceCaptureFormat fmt, bool is_last_package, IntPtr encoded_buffer, UInt32 encoded_length);
