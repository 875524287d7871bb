using System;
using System.Runtime.InteropServices;

namespace Resto.Front.Api.ObvoVel.Helpers
{
	/// <summary>
	/// The user32.dll calls that embed the payment dialog in the front's main window.
	/// </summary>
	internal class WindowHelpers
	{
		[DllImport("user32.dll", SetLastError = true, EntryPoint = "GetWindowRect")]
		public static extern bool GetWindowRect(IntPtr hWnd, out Rectangle rect);

		[DllImport("user32.dll", SetLastError = true, EntryPoint = "SetParent")]
		public static extern IntPtr SetParent(IntPtr hWndChild, IntPtr hWndNewParent);

		[DllImport("user32.dll", SetLastError = true, EntryPoint = "SetWindowPos")]
		public static extern bool SetWindowPos(IntPtr hWnd, IntPtr hWndInsertAfter, int x, int y, int cx, int cy, uint uFlags);
	}
}
