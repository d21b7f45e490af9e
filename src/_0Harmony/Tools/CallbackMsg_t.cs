/*
 * Mirrors a native callback message for interop, laid out sequentially with 8-byte packing to
 * match unmanaged memory.
 */
using System;
using System.Runtime.InteropServices;

namespace Steamworks
{
	[StructLayout(LayoutKind.Sequential, Pack = 8)]
	public struct CallbackMsg_t
	{
		public int m_hSteamUser;
		public int m_iCallback;
		public IntPtr m_pubParam;
		public int m_cubParam;
	};
}
