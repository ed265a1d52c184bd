/*
 * Holds the shared state and native entry points of a LicenseProvider subclass whose logic lives
 * in other partial parts of the class. Static members are shared by every instance and thread: two
 * lock objects, two SortedList tables, the init flags, fixed byte tables, a revalidation timer and
 * a set of lazily filled strings. Each instance has its own four-word generator state. The
 * P/Invoke declarations reach raw Win32 file I/O, the module path, window input, process
 * termination and network adapter enumeration.
 */
using System;
using System.Collections;
using System.ComponentModel;
using System.Runtime.InteropServices;
using System.Text;
using System.Windows.Forms;

namespace Licensing3
{
	[DesignTimeVisible(false)]
	internal partial class LicenseKeyProvider : LicenseProvider
	{
		private const int expectedToken = 1718264361;

		/// <summary>
		/// Equals 2^-31, so multiplying a non-negative int by it gives a value below 1.
		/// </summary>
		private const double inverseIntMax = 4.656612873077393E-10;

		/// <summary>
		/// Equals 2^-32, so multiplying any uint by it gives a value in [0, 1).
		/// </summary>
		private const double inverseUIntMax = 2.3283064365386963E-10;

		private const uint initialSeedB = 842502087u;

		private const uint initialSeedC = 3579807591u;

		private const uint initialSeedD = 273326509u;

		/// <summary>
		/// This constant and the next have the same bit values as the Win32 GENERIC_WRITE and
		/// GENERIC_READ access rights, so either or both can be ORed into CreateFile's
		/// desiredAccess.
		/// </summary>
		private const uint GenericWriteAccess = 1073741824u;

		private const uint GenericReadAccess = 2147483648u;

		private const uint stepOne = 1u;

		private const uint stepTwo = 2u;

		private const uint modeOne = 1u;

		private const uint modeTwo = 2u;

		private const uint modeThree = 3u;

		private const uint modeFour = 4u;

		/// <summary>
		/// Static, so locking on it excludes threads across every instance, not only those sharing
		/// one provider.
		/// </summary>
		internal static object LicenseLock = new object();

		internal static object KeyLock = new object();

		private static SortedList valueTable = new SortedList();

		private static SortedList keyTable = new SortedList();

		private static bool initialized = false;

		private static bool isInitialized = false;

		internal static byte[] KeyMaterial = new byte[60];

		/// <summary>
		/// Instance fields, so each provider keeps its own generator sequence; they start at zero,
		/// apart from the static seed constants.
		/// </summary>
		private uint rngStateA = 0u;

		private uint rngStateB = 0u;

		private uint rngStateC = 0u;

		private uint rngStateD = 0u;

		private uint lastOutput = 0u;

		/// <summary>
		/// The fifth entry is computed when the type initializes, from BitConverter's machine-order
		/// bytes of the same value as expectedToken, so it follows that constant rather than being
		/// fixed.
		/// </summary>
		internal static byte[] LicenseBlob = new byte[]
		{
			18,
			17,
			227,
			237,
			BitConverter.GetBytes(1718264361)[1],
			110,
			105,
			99
		};

		internal static byte[] SignatureBlob = new byte[]
		{
			14,
			81,
			22,
			126,
			229,
			248,
			240,
			214
		};

		internal static string KeyPrefix = "NRCOMM.EXE;0;";

		/// <summary>
		/// Static, so one timer and one last-check time serve all instances; lastCheckTime starts
		/// at the moment the type initializes.
		/// </summary>
		private static System.Timers.Timer revalidationTimer;

		private static DateTime lastCheckTime = DateTime.Now;

		private static byte[] protectedData = new byte[]
		{
			137,
			146,
			54,
			60,
			118,
			72,
			227,
			96,
			238,
			235,
			177,
			235,
			153,
			189,
			222,
			130
		};

		private static string cachedEntryPath;

		internal static string LicenseKey2;

		internal static string ProductVersion;

		private static string biosSerial;

		private static bool biosSerialRead = false;

		private static string cachedTextB;

		private static bool cachedFlagB = false;

		private static string baseBoardSerial;

		private static bool baseBoardSerialRead = false;

		private static string cachedTextD;

		private static bool cachedFlagD = false;

		private static string cachedTextE;

		private static bool cachedFlagE = false;

		private static string cachedTextF;

		private static bool cachedFlagF = false;

		private static string cachedTextG;

		private static bool cachedFlagG = false;

		private static string cachedTextH;

		private static bool cachedFlagH = false;

		private static string cachedTextI;

		private static bool cachedFlagI = false;

		[DllImport("user32.dll", EntryPoint = "EnableWindow")]
		internal static extern bool EnableWindow(IntPtr windowHandle, bool enable);

		/// <summary>
		/// Writes at most size characters into fileName and returns the count copied; passing
		/// IntPtr.Zero as module gives the path of the running executable.
		/// </summary>
		[DllImport("kernel32.dll", EntryPoint = "GetModuleFileName", SetLastError = true)]
		public static extern uint GetModuleFileName([In] IntPtr module, [Out] StringBuilder fileName, [In] [MarshalAs(UnmanagedType.U4)] int size);

		/// <summary>
		/// Used with the pseudo-handle from GetCurrentProcess2, this ends the running process at
		/// once, so finally blocks and managed shutdown do not run.
		/// </summary>
		[DllImport("kernel32.dll", EntryPoint = "TerminateProcess", CharSet = CharSet.Auto, SetLastError = true)]
		internal static extern bool TerminateProcess(IntPtr process, int exitCode);

		[DllImport("kernel32.dll", EntryPoint = "GetCurrentProcess", CharSet = CharSet.Ansi, SetLastError = true)]
		internal static extern IntPtr GetCurrentProcess2();

		[DllImport("kernel32", EntryPoint = "GetFileSize", SetLastError = true)]
		private static extern uint GetFileSize(uint fileHandle, IntPtr fileSizeHigh);

		[DllImport("kernel32", EntryPoint = "ReadFile", SetLastError = true)]
		private static extern uint ReadFile(uint fileHandle, byte[] buffer, uint bytesToRead, ref uint bytesRead, IntPtr overlapped);

		/// <summary>
		/// This overload returns the handle as a uint, the form that ReadFile, WriteFile,
		/// GetFileSize and CloseHandle take here, while the IntPtr overload does not fit them
		/// directly.
		/// </summary>
		[DllImport("kernel32", EntryPoint = "CreateFile", SetLastError = true)]
		private static extern uint CreateFile(string fileName, uint desiredAccess, uint shareMode, IntPtr securityAttributes, uint creationDisposition, uint flagsAndAttributes, IntPtr templateFile);

		[DllImport("kernel32.dll", EntryPoint = "CreateFile")]
		private static extern IntPtr CreateFile(string fileName, uint desiredAccess, int shareMode, IntPtr securityAttributes, int creationDisposition, int flagsAndAttributes, IntPtr templateFile);

		[DllImport("kernel32.dll", EntryPoint = "WriteFile", SetLastError = true)]
		private static extern bool WriteFile(uint fileHandle, byte[] buffer, uint bytesToWrite, ref uint bytesWritten, IntPtr overlapped);

		[DllImport("kernel32.dll", EntryPoint = "CloseHandle", SetLastError = true)]
		private static extern bool CloseHandle(uint handle);

		/// <summary>
		/// If the buffer is too small, the native call reports overflow and writes the needed size
		/// into bufferLength, so a first call with a small buffer can size the second.
		/// </summary>
		[DllImport("iphlpapi.dll", EntryPoint = "GetAdaptersInfo", CharSet = CharSet.Ansi)]
		internal static extern int GetAdaptersInfo(IntPtr adapterInfo, ref long bufferLength);
	}
}
