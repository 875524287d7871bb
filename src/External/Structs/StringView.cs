/*
 * A pointer and a byte length that pass text across the native boundary; the reader uses length
 * rather than a terminating zero.
 */
using System;
using System.Runtime.InteropServices;

namespace Resto.Front.Api.ObvoVel.External.Structs
{
	[Serializable]
	[StructLayout(LayoutKind.Sequential, Pack = 1)]
	public struct StringView
	{
		public IntPtr ptr;

		public uint length;
	}
}
