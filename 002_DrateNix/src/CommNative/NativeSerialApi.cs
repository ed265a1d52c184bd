/*
 * Declares the P/Invoke signatures for the kernel32 serial-port functions. They configure a port,
 * wait for line events, read errors and modem signals, and purge or flush its buffers. Each method
 * takes the open port handle as its first argument, except CommConfigDialog and
 * GetDefaultCommConfig, which take a device name.
 */
using System;
using System.Threading;
using System.Runtime.InteropServices;
using DrateNix.nrCommLib;

namespace CommNative
{
	[System.ComponentModel.LicenseProvider(typeof(Licensing.DecryptingLicenseProvider))]
	internal class NativeSerialApi
	{
		/// <summary>
		/// LicenseManager.Validate throws when the provider grants no license. The type then fails
		/// to initialise, and later calls into it throw.
		/// </summary>
		static NativeSerialApi()
		{
			System.ComponentModel.LicenseManager.Validate(typeof(NativeSerialApi));
		}

		[DllImport(Win32Native.kernel32)]
		internal static extern bool CommConfigDialog(string p0, uint p1, out CommConfig p2);

		[DllImport(Win32Native.kernel32)]
		internal static extern bool GetCommConfig(IntPtr p0, out CommConfig p1, out uint p2);

		[DllImport(Win32Native.kernel32)]
		internal static extern bool SetCommConfig(IntPtr p0, out CommConfig p1, uint p2);

		[DllImport(Win32Native.kernel32)]
		internal static extern bool GetDefaultCommConfig(string p0, out CommConfig p1, ref uint p2);

		/// <summary>
		/// The three WaitCommEvent overloads differ in their last two arguments. The first takes a
		/// ref NativeOverlapped for a request on an overlapped handle. The others take IntPtr
		/// forms, so a caller can pass IntPtr.Zero. SetLastError lets Marshal.GetLastWin32Error
		/// read the pending code after a false return.
		/// </summary>
		[DllImport(Win32Native.kernel32, SetLastError = true)]
		internal static extern bool WaitCommEvent(IntPtr p0, ref UInt32 p1, ref NativeOverlapped p2);

		[DllImport(Win32Native.kernel32, SetLastError = true)]
		internal static extern bool WaitCommEvent(IntPtr p0, IntPtr p1, IntPtr p2);

		[DllImport(Win32Native.kernel32, SetLastError = true)]
		internal static extern bool WaitCommEvent(IntPtr p0, out UInt32 p1, IntPtr p2);

		[DllImport(Win32Native.kernel32)]
		internal static extern bool ClearCommError(IntPtr p0, out UInt32 p1, ref ComStat p2);

		/// <summary>
		/// This overload accepts IntPtr.Zero in place of the ComStat when only the error flags are
		/// needed.
		/// </summary>
		[DllImport(Win32Native.kernel32)]
		internal static extern bool ClearCommError(IntPtr p0, out UInt32 p1, IntPtr p2);

		[DllImport(Win32Native.kernel32)]
		internal static extern bool SetupComm(IntPtr p0, uint p1, uint p2);

		[DllImport(Win32Native.kernel32)]
		internal static extern bool SetCommMask(IntPtr p0, EventMask p1);

		[DllImport(Win32Native.kernel32)]
		internal static extern bool GetCommMask(IntPtr p0, out EventMask p1);

		[DllImport(Win32Native.kernel32)]
		internal static extern bool GetCommModemStatus(IntPtr p0, out DrateNix.nrCommLib.SerialPortSignals p1);

		[DllImport(Win32Native.kernel32)]
		internal static extern bool GetCommState(IntPtr p0, out Dcb p1);

		[DllImport(Win32Native.kernel32)]
		internal static extern bool SetCommState(IntPtr p0, out Dcb p1);

		[DllImport("kernel32.dll")]
		internal static extern bool SetCommTimeouts(System.IntPtr p0, ref CommTimeouts p1);

		[DllImport(Win32Native.kernel32)]
		internal static extern bool GetCommTimeouts(System.IntPtr p0, out CommTimeouts p1);

		[DllImport(Win32Native.kernel32)]
		internal static extern bool EscapeCommFunction(IntPtr p0, LineSignal p1);

		[DllImport(Win32Native.kernel32)]
		internal static extern bool PurgeComm(IntPtr p0, UInt32 p1);

		[DllImport(Win32Native.kernel32)]
		internal static extern bool FlushFileBuffers(System.IntPtr p0);
	}

}
