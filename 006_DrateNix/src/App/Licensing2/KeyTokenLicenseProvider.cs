/*
 * Declares the state of a license provider that plugs into the System.ComponentModel licensing
 * model. It holds constants, static caches and lock objects shared by every instance, a few
 * per-instance counters, and Win32 imports for window enabling, reading the module path, ending
 * the process, raw file I/O and reading network adapter data.
 */
using System;
using System.Collections;
using System.ComponentModel;
using System.Net.NetworkInformation;
using System.Runtime.CompilerServices;
using System.Runtime.InteropServices;
using System.Security.Cryptography;
using System.Text;
using System.Timers;

namespace App.Licensing2
{
	[DesignTimeVisible(false)]
	internal partial class KeyTokenLicenseProvider : LicenseProvider
	{
		private const int SeedValue = 1718264361;
		/// <summary>
		/// InvScaleInt is exactly twice InvScaleFull.
		/// </summary>
		private const double InvScaleInt = 4.656612873077393e-10;
		private const double InvScaleFull = 2.3283064365386963e-10;
		/// <summary>
		/// Only the X part of this seed set is a per-instance field (rngX), while the Y, Z and W
		/// seeds are fixed constants.
		/// </summary>
		private const uint DefaultSeedY = 842502087u;
		private const uint DefaultSeedZ = 3579807591u;
		private const uint DefaultSeedW = 273326509u;
		/// <summary>
		/// Each mask has a single bit set: bit 30 in HighBitMask30 and bit 31, the top bit of a
		/// uint, in SignBitMask.
		/// </summary>
		private const uint HighBitMask30 = 1073741824u;
		private const uint SignBitMask = 2147483648u;
		/// <summary>
		/// The two state groups overlap in value (StateNew and StateExpired are both 1, StateActive
		/// and StateInvalid are both 2), so a stored value only means something alongside knowing
		/// which group it belongs to.
		/// </summary>
		private const uint StateNew = 1u;
		private const uint StateActive = 2u;
		private const uint StateExpired = 1u;
		private const uint StateInvalid = 2u;
		private const uint StateTrial = 3u;
		private const uint StateLicensed = 4u;

		/// <summary>
		/// Both lock objects start as null, and locking on null throws ArgumentNullException, so
		/// they must be assigned before any lock statement uses them.
		/// </summary>
		internal static object SyncRoot;
		internal static object CacheLock;
		/// <summary>
		/// These are non-generic SortedLists, so keys must be comparable with each other, and Add
		/// with a duplicate key throws.
		/// </summary>
		private static SortedList ValueCache;
		private static SortedList PropertyCache;
		private static bool initialized2;
		private static bool initialized;
		internal static byte[] PublicKeyBlob;
		/// <summary>
		/// Unlike the static fields, each provider instance holds its own copy of these counters.
		/// </summary>
		private uint rngX;
		private uint lastTick;
		private uint retryCount;
		private uint expiryDays;
		private uint bitBuffer;
		internal static byte[] KeyMaterial;
		internal static byte[] IvMaterial;
		internal static string ProductName;
		/// <summary>
		/// With System.Timers imported, this Timer raises Elapsed on thread-pool threads,
		/// concurrently with other code touching these statics.
		/// </summary>
		private static Timer checkTimer;
		private static DateTime lastCheckTime;
		private static byte[] cachedData;
		private static string cachedEntryPath;
		internal static string HardwareId;
		internal static string LicenseKey2;
		private static string licenseOwner;
		private static bool hasLicense;
		private static string activationUrl;
		private static bool isActivated;
		private static string lastError;
		private static bool hasError;
		private static string userName;
		private static bool userNameSet;
		private static string serverReply;
		private static bool replyReceived;
		private static string trialMessage;
		private static bool trialShown;
		private static string expiryText;
		private static bool expiryKnown;
		private static string machineName;
		private static bool machineChecked;
		private static string signature;
		private static bool signatureValid;

		// Win32 APIs
		[DllImport("user32.dll", EntryPoint = "EnableWindow")]
		internal static extern bool EnableWindow(IntPtr windowHandle, bool enable);

		/// <summary>
		/// This returns the number of characters copied, or 0 on failure, with the error readable
		/// through Marshal.GetLastWin32Error.
		/// </summary>
		[DllImport("kernel32.dll", EntryPoint = "GetModuleFileName", SetLastError = true)]
		public static extern uint GetModuleFileName([In] IntPtr moduleHandle, [Out] StringBuilder fileName, [In, MarshalAs(UnmanagedType.U4)] int size);

		/// <summary>
		/// Terminating the current process ends it at once, without running finally blocks or
		/// finalizers.
		/// </summary>
		[DllImport("kernel32.dll", EntryPoint = "TerminateProcess", CharSet = CharSet.Auto, SetLastError = true)]
		internal static extern bool TerminateProcess(IntPtr processHandle, int exitCode);

		/// <summary>
		/// The returned pseudo-handle does not need closing.
		/// </summary>
		[DllImport("kernel32.dll", EntryPoint = "GetCurrentProcess", CharSet = CharSet.Ansi, SetLastError = true)]
		internal static extern IntPtr GetCurrentProcess();

		[DllImport("kernel32", EntryPoint = "GetFileSize", SetLastError = true)]
		private static extern uint GetFileSize(uint fileHandle, IntPtr fileSizeHigh);

		[DllImport("kernel32", EntryPoint = "ReadFile", SetLastError = true)]
		private static extern uint ReadFile(uint fileHandle, byte[] buffer, uint bytesToRead, ref uint bytesRead, IntPtr overlapped);

		[DllImport("kernel32", EntryPoint = "CreateFile", SetLastError = true)]
		private static extern uint CreateFile(string fileName, uint desiredAccess, uint shareMode, IntPtr securityAttributes, uint creationDisposition, uint flagsAndAttributes, IntPtr templateFile);

		[DllImport("kernel32.dll", EntryPoint = "CreateFile")]
		private static extern IntPtr CreateFile(string fileName, uint desiredAccess, int shareMode, IntPtr securityAttributes, int creationDisposition, int flagsAndAttributes, IntPtr templateFile);

		[DllImport("kernel32.dll", EntryPoint = "WriteFile", SetLastError = true)]
		private static extern bool WriteFile(uint fileHandle, byte[] buffer, uint bytesToWrite, ref uint bytesWritten, IntPtr overlapped);

		[DllImport("kernel32.dll", EntryPoint = "CloseHandle", SetLastError = true)]
		private static extern bool CloseHandle(uint handle);

		/// <summary>
		/// This returns 0 on success, and when the buffer is too small it reports the required size
		/// through bufferLength.
		/// </summary>
		[DllImport("iphlpapi.dll", EntryPoint = "GetAdaptersInfo", CharSet = CharSet.Ansi)]
		internal static extern int GetAdaptersInfo(IntPtr adapterInfo, ref long bufferLength);
	}
}
