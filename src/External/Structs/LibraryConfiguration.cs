/*
 * Callback table handed to ConfigureLibrary: three Cdecl delegates that the native code calls to
 * ask whether to continue, to print a line and to report a status. Pack = 1 lays the pointers out
 * back to back.
 */
using System;
using System.Runtime.InteropServices;

namespace Resto.Front.Api.ObvoVel.External.Structs
{
	[StructLayout(LayoutKind.Sequential, Pack = 1)]
	public struct LibraryConfiguration : IDisposable
	{
		public ContinueTransactionPtr onContinuePtr;

		public PrintFunctionPtr onPrintPtr;

		public StatusHandlerPtr onStatusPtr;

		/// <summary>
		/// Clears only this copy's fields; copies already passed on, such as
		/// GarmeFenWrapper.RegisteredConfiguration, keep their delegates.
		/// </summary>
		public void Dispose()
		{
			onPrintPtr = null;
			onStatusPtr = null;
			onContinuePtr = null;
		}

		[UnmanagedFunctionPointer(CallingConvention.Cdecl)]
		public delegate External.Enums.EnumContinueOperationAnswers ContinueTransactionPtr();

		[UnmanagedFunctionPointer(CallingConvention.Cdecl)]
		public delegate void PrintFunctionPtr(StringView line);

		[UnmanagedFunctionPointer(CallingConvention.Cdecl)]
		public delegate void StatusHandlerPtr(External.Enums.EnumOperationStatuses status);
	}
}
