/*
 * Declares the shared state of a license provider derived from LicenseProvider: numeric constants,
 * locks and sorted caches, per-instance seed words, byte arrays and strings about the machine and
 * license, a timer with a last-check time, and Win32 entry points for files, windows, the process
 * and network adapters. Every field is static and shared across the process, except the five
 * seeds, which each instance holds separately. The locks start null, so they must be assigned
 * before any lock statement uses them, or that statement throws ArgumentNullException.
 */
using System;
using System.Collections;
using System.ComponentModel;
using System.Timers;
using System.Management;
using System.Security.Cryptography;
using System.Text;
using System.Threading;
using System.Web.Services;
using System.Windows.Forms;
using System.Runtime.InteropServices;
using System.Net.NetworkInformation;

namespace Licensing {
	[DesignTimeVisible(false)]
	partial class DecryptingLicenseProvider : LicenseProvider {
        private const int SeedOffset = 1718264361;
        /// <summary>
        /// Equals 2^-31 exactly, and the next constant equals 2^-32.
        /// </summary>
        private const double UnitScaleHigh = 4.656612873077393E-10;
        private const double UnitScaleLow = 2.3283064365386963E-10;

        private const uint MixerA = 0x32378FC7;
		private const uint MixerB = 0xD55F8767;
		private const uint MixerC = 0x104AA1AD;

        private const uint BitFlagHigh = 0x40000000;
		private const uint BitFlagSign = 0x80000000;
		private const uint ModeRead = 1;
		private const uint ModeWrite = 2;
		private const uint ModeShared = 1;
		private const uint ModeAppend = 2;

		private const uint ModeCreate = 3;
		private const uint ModeTruncate = 4;

		/// <summary>
		/// Both locks stay null until assigned elsewhere in the class.
		/// </summary>
		internal static object SyncRoot = null;
		internal static object CacheLock = null;
		
		/// <summary>
		/// SortedList keeps its entries ordered by key and finds them by binary search, so every
		/// key must be comparable with the others and not null.
		/// </summary>
		private static System.Collections.SortedList ValueCache;
		private static System.Collections.SortedList KeyCache;
		private static bool initialized;
		private static bool checking;
		internal static byte[] KeyBytes;

		/// <summary>
		/// These five seed words are instance fields, so each provider instance starts its own set
		/// at zero.
		/// </summary>
		private uint seedA = 0;
        private uint seedB = 0;
        private uint seedC = 0;
        private uint seedD = 0;
        private uint seedE = 0;

        internal static byte[] ModuleBytes = null;
		internal static byte[] SignatureBytes = null;
		internal static string MachineId;

		private static System.Timers.Timer expiryTimer;
		private static System.DateTime lastCheck;
		/// <summary>
		/// Each string below starts null with its companion flag false; issuer has no initializer
		/// but defaults to null the same way.
		/// </summary>
		private static byte[] encryptedKey		= null;
		private static string licenseText;
		internal static string ProductName		= null;
		internal static string LicenseServer		= null;
		private static string hostName		= null;
		private static bool hostNameSet			= false;
		private static string userName		= null;
		private static bool userNameSet			= false;
		private static string serialNumber		= null;
		private static bool serialNumberSet			= false;
		private static string organization		= null;
		private static bool organizationSet			= false;
		private static string email		= null;
		private static bool emailSet			= false;
		private static string productKey		= null;
		private static bool productKeySet			= false;
		private static string edition		= null;
		private static bool editionSet			= false;
		private static string expiryText		= null;
		private static bool expirySet			= false;
		private static string issuer;
        private static bool issuerSet			= false;

        // Api methods
        [System.Runtime.InteropServices.DllImport("user32.dll", EntryPoint = "EnableWindow")]
        internal static extern bool EnableWindow(IntPtr hWnd, bool enable);

		/// <summary>
		/// Returns the count of characters copied, or 0 on failure; the StringBuilder needs a
		/// capacity of at least nSize so the native write stays inside it.
		/// </summary>
		[System.Runtime.InteropServices.DllImport("kernel32.dll", EntryPoint="GetModuleFileName", SetLastError=true)]
		public static extern UInt32 GetModuleFileName([System.Runtime.InteropServices.In] IntPtr hModule, [System.Runtime.InteropServices.Out] System.Text.StringBuilder lpFilename, [System.Runtime.InteropServices.In] [System.Runtime.InteropServices.MarshalAs(System.Runtime.InteropServices.UnmanagedType.U4)] int nSize);

		/// <summary>
		/// Ends the given process at once, without unwinding managed code or running finally
		/// blocks.
		/// </summary>
		[DllImport("kernel32.dll", EntryPoint = "TerminateProcess", CharSet = CharSet.Auto, SetLastError = true)]
		internal static extern bool TerminateProcess(IntPtr hProcess, int exitCode);

		/// <summary>
		/// Returns a pseudo-handle for the calling process that needs no CloseHandle.
		/// </summary>
		[System.Runtime.InteropServices.DllImportAttribute("kernel32.dll", EntryPoint="GetCurrentProcess", CharSet=System.Runtime.InteropServices.CharSet.Ansi, SetLastError=true)]
		internal static extern IntPtr GetCurrentProcess();

		/// <summary>
		/// Returns the low 32 bits of the size; the high part is written through lpFileSizeHigh
		/// unless that pointer is zero.
		/// </summary>
		[System.Runtime.InteropServices.DllImport("kernel32", EntryPoint = "GetFileSize", SetLastError = true)]
		static extern uint GetFileSize(UInt32 hFile, IntPtr lpFileSizeHigh);

		/// <summary>
		/// A nonzero return means success; bytesRead can be less than requested at end of file.
		/// </summary>
		[System.Runtime.InteropServices.DllImport("kernel32", EntryPoint = "ReadFile", SetLastError = true)]
		static extern uint ReadFile(UInt32 hFile, byte[] buffer, UInt32 bytesToRead, ref UInt32 bytesRead, IntPtr overlapped);

		/// <summary>
		/// This overload sets the last error; it and the overload below differ in parameter and
		/// return types, so the argument types pick which one a call binds to.
		/// </summary>
		[System.Runtime.InteropServices.DllImport("kernel32", EntryPoint="CreateFile", SetLastError=true)]
		private static extern uint CreateFile(string fileName, uint desiredAccess, uint shareMode, IntPtr securityAttributes, uint creationDisposition, uint flagsAndAttributes, IntPtr templateFile);

		/// <summary>
		/// Lacks SetLastError, so Marshal.GetLastWin32Error after this overload does not report its
		/// failure.
		/// </summary>
		[System.Runtime.InteropServices.DllImport("kernel32.dll", EntryPoint="CreateFile")]
		private static extern IntPtr CreateFile(string fileName, uint desiredAccess, int shareMode, IntPtr securityAttributes, int creationDisposition, int flagsAndAttributes, IntPtr templateFile);    

		[System.Runtime.InteropServices.DllImport("kernel32.dll", EntryPoint="WriteFile", SetLastError=true)]
		private static extern bool WriteFile(uint hFile, byte[] buffer, uint bytesToWrite, ref uint bytesWritten, IntPtr overlapped);

		[System.Runtime.InteropServices.DllImport("kernel32.dll", EntryPoint="CloseHandle", SetLastError=true)]
		private static extern bool CloseHandle(uint hObject);

		/// <summary>
		/// With a buffer that is too small, returns an error code and writes the size it needs into
		/// bufferLength, so callers usually call it twice.
		/// </summary>
		[System.Runtime.InteropServices.DllImport("iphlpapi.dll", EntryPoint="GetAdaptersInfo", CharSet=System.Runtime.InteropServices.CharSet.Ansi)]
		internal static extern int GetAdaptersInfo(IntPtr adapterInfo, ref long bufferLength);
	}
}
