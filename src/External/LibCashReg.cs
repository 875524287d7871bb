/*
 * Declares the native calls used by the plugin: three entry points of libcashreg.dll and two
 * Windows functions. GarmeFenWrapper calls ConfigureLibrary with its callback table when it is
 * constructed, and SetPaths to point the library at a config and log folder. It calls
 * RunOperationOnTerminal to pass a JSON request and get a JSON reply, both as pointer-and-length
 * StringView values.
 */
using System.Runtime.InteropServices;
using System.Security;
using Resto.Front.Api.ObvoVel.External.Structs;

namespace Resto.Front.Api.ObvoVel.External
{
	internal class LibCashReg
	{
		/// <summary>
		/// Managed mirror of the Windows OSVERSIONINFOEX layout filled by RtlGetVersion.
		/// OSVersionInfoSize must hold the structure size before the call, and CSDVersion is a
		/// fixed 128-character buffer.
		/// </summary>
		internal struct OSVERSIONINFOEX
		{
			internal int OSVersionInfoSize;

			internal int MajorVersion;

			internal int MinorVersion;

			internal int BuildNumber;

			internal int PlatformId;

			[MarshalAs(UnmanagedType.ByValTStr, SizeConst = 128)]
			internal string CSDVersion;

			internal ushort ServicePackMajor;

			internal ushort ServicePackMinor;

			internal short SuiteMask;

			internal byte ProductType;

			internal byte Reserved;
		}

		private const string DllName = "libcashreg.dll";

		/// <summary>
		/// Adds a folder to the process DLL search path; a later load of libcashreg.dll can then be
		/// found there.
		/// </summary>
		[DllImport("kernel32.dll", SetLastError = true, CharSet = CharSet.Auto, EntryPoint = "SetDllDirectory")]
		public static extern bool SetDllDirectory([In] string lpPathName);

		[DllImport("ntdll.dll", SetLastError = true, CharSet = CharSet.Unicode, EntryPoint = "RtlGetVersion")]
		[SecurityCritical]
		internal static extern int RtlGetVersion(ref OSVERSIONINFOEX versionInfo);

		/// <summary>
		/// The configuration is passed by value, so the library gets copies of the three function
		/// pointers.
		/// </summary>
		[DllImport(DllName, ExactSpelling = true, EntryPoint = "ConfigureLibrary")]
		public static extern void ConfigureLibrary(LibraryConfiguration libraryConfiguration);

		[DllImport(DllName, ExactSpelling = true, EntryPoint = "SetPaths")]
		public static extern void SetPaths(StringView config_path, StringView logger_path);

		[DllImport(DllName, ExactSpelling = true, EntryPoint = "RunOperationOnTerminal")]
		public static extern StringView RunOperationOnTerminal(StringView command);
	}
}
