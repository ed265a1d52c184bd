/*
 * Declares the state and native bindings of a LicenseProvider subclass hidden from designers.
 * Static caches, locks, license byte arrays and status fields are shared by every instance, while
 * four random-state words and a bit buffer belong to each instance. The native imports cover
 * window enabling, module path lookup, process termination, raw file handle I/O and network
 * adapter enumeration.
 */
using System;
using System.ComponentModel;
using System.Collections;
using System.Runtime.InteropServices;
using System.Text;
using System.Threading;
using System.Windows.Forms;
using System.Management;
using System.Timers;
using Timer = System.Timers.Timer;

namespace App.Licensing
{
    [DesignTimeVisible(false)]
    internal partial class KeyLicenseProvider : LicenseProvider
    {
        private const int ExpectedProbe = 1718264361;

        /// <summary>
        /// Equals 2^-31, so scaling any value below 2^31 by it gives a fraction in [0, 1).
        /// </summary>
        private const double InverseIntMax = 4.656612873077393E-10;

        /// <summary>
        /// Equals 2^-32, so scaling any uint by it gives a fraction in [0, 1).
        /// </summary>
        private const double InverseUIntMax = 2.3283064365386963E-10;

        private const uint MixConstantA = 842502087u;

        private const uint MixConstantB = 3579807591u;

        private const uint MixConstantC = 273326509u;

        /// <summary>
        /// Single-bit mask for bit 30 (2^30).
        /// </summary>
        private const uint BitThirtyMask = 1073741824u;

        /// <summary>
        /// Single-bit mask for bit 31, the sign bit when the value is read as an int.
        /// </summary>
        private const uint HighBitMask = 2147483648u;

        private const uint StateFirst = 1u;

        private const uint StateSecond = 2u;

        private const uint PhaseFirst = 1u;

        private const uint PhaseSecond = 2u;

        private const uint PhaseThird = 3u;

        private const uint PhaseFourth = 4u;

        /// <summary>
        /// Neither lock object is initialized here; locking on one while it is still null throws
        /// ArgumentNullException.
        /// </summary>
        internal static object SyncLock;

        internal static object CacheLock;

        /// <summary>
        /// Non-generic SortedList keeps keys ordered by comparer, and Add with an existing key
        /// throws ArgumentException.
        /// </summary>
        private static SortedList licenseCache;

        private static SortedList keyCache;

        private static bool IsCheckingLicense;

        private static bool IsInitialized;

        internal static byte[] PublicKeyBlob;

        /// <summary>
        /// Unlike the statics, each instance holds its own copy of these state words and the bit
        /// buffer.
        /// </summary>
        private uint RandomStateA;

        private uint RandomStateB;

        private uint RandomStateC;

        private uint RandomStateD;

        private uint BitBuffer;

        internal static byte[] LicenseData;

        internal static byte[] SignatureData;

        internal static string ProductKey;

        /// <summary>
        /// System.Timers.Timer raises Elapsed on a thread-pool thread, so its handlers run
        /// concurrently with callers that touch these statics.
        /// </summary>
        private static Timer checkTimer;

        /// <summary>
        /// Holds DateTime.MinValue until first assigned.
        /// </summary>
        private static DateTime LastCheckTime;

        private static byte[] encryptedKey;

        private static string CachedEntryPath;

        internal static string LicenseKey2;

        internal static string LicenseEdition;

        private static string activationCode;

        private static bool isActivated;

        private static string trialKey;

        private static bool isTrial;

        private static string lastErrorText;

        private static bool hasError;

        private static string hostName;

        private static bool isOnline;

        private static string registrationName;

        private static bool isRegistered;

        private static string deviceId;

        private static bool isBlocked;

        private static string fingerprint;

        private static bool isVerified;

        private static string serialPart;

        private static bool isExpired;

        private static string signature;

        private static bool isValid;

        [DllImport("user32.dll", EntryPoint = "EnableWindow")]
        internal static extern bool EnableWindow(IntPtr hWnd, bool enable);

        /// <summary>
        /// With a zero module handle this returns the running executable's path; size is the buffer
        /// capacity in characters, and a return of zero means failure.
        /// </summary>
        [DllImport("kernel32.dll", EntryPoint = "GetModuleFileName", SetLastError = true)]
        public static extern uint GetModuleFileName([In] IntPtr module, [Out] StringBuilder fileName, [In][MarshalAs(UnmanagedType.U4)] int size);

        /// <summary>
        /// Ends the process at once, without running finally blocks or finalizers.
        /// </summary>
        [DllImport("kernel32.dll", SetLastError = true, CharSet = CharSet.Auto, EntryPoint = "TerminateProcess")]
        internal static extern bool TerminateProcess(IntPtr process, int exitCode);

        /// <summary>
        /// Returns a pseudo-handle for the current process that needs no CloseHandle.
        /// </summary>
        [DllImport("kernel32.dll", SetLastError = true, CharSet = CharSet.Ansi, EntryPoint = "GetCurrentProcess")]
        internal static extern IntPtr GetCurrentProcess();

        [DllImport("kernel32", EntryPoint = "GetFileSize", SetLastError = true)]
        private static extern uint GetFileSize(uint file, IntPtr fileSizeHigh);

        [DllImport("kernel32", EntryPoint = "ReadFile", SetLastError = true)]
        private static extern uint ReadFile(uint file, byte[] buffer, uint bytesToRead, ref uint bytesRead, IntPtr overlapped);

        /// <summary>
        /// On failure this returns INVALID_HANDLE_VALUE, which reads as 0xFFFFFFFF through the uint
        /// return type.
        /// </summary>
        [DllImport("kernel32", EntryPoint = "CreateFile", SetLastError = true)]
        private static extern uint CreateFile(string fileName, uint desiredAccess, uint shareMode, IntPtr securityAttributes, uint creationDisposition, uint flagsAndAttributes, IntPtr templateFile);

        [DllImport("kernel32.dll", EntryPoint = "CreateFile")]
        private static extern IntPtr CreateFile(string fileName, uint desiredAccess, int shareMode, IntPtr securityAttributes, int creationDisposition, int flagsAndAttributes, IntPtr templateFile);

        [DllImport("kernel32.dll", EntryPoint = "WriteFile", SetLastError = true)]
        private static extern bool WriteFile(uint file, byte[] buffer, uint bytesToWrite, ref uint bytesWritten, IntPtr overlapped);

        /// <summary>
        /// Each handle opened through the uint CreateFile overload needs this call to release it.
        /// </summary>
        [DllImport("kernel32.dll", EntryPoint = "CloseHandle", SetLastError = true)]
        private static extern bool CloseHandle(uint handle);

        /// <summary>
        /// Called with a buffer that is too small, it fails and writes the required size into
        /// bufferLength, so callers usually call it twice.
        /// </summary>
        [DllImport("iphlpapi.dll", EntryPoint = "GetAdaptersInfo", CharSet = CharSet.Ansi)]
        internal static extern int GetAdaptersInfo(IntPtr adapterInfo, ref long bufferLength);
    }
}
