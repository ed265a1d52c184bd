/*
 * Declares the constants, shared static state, per-instance fields and native Windows imports for
 * a partial license provider class; no method bodies appear here. The static fields hold license,
 * user and status data at the type level, so every instance and thread sees the same values. The
 * imports cover window enabling, reading the running module's path, raw file input and output,
 * process termination and network adapter enumeration.
 */
using System;
using System.Text;
using System.Timers;
using System.Management;
using System.Runtime.InteropServices;
using System.ComponentModel;
using System.Web;
using System.Resources;
using System.Windows.Forms;
using System.Collections;

namespace Licensing
{
    [DesignTimeVisible(false)]
    internal partial class DecryptingLicenseProvider : LicenseProvider
    {
        private const int CheckValue = 1718264361;

        /// <summary>
        /// Equals 1/2^31, so multiplying a non-negative int by it gives a value in [0, 1).
        /// </summary>
        private const double ScaleFactorA = 4.656612873077393E-10;

        /// <summary>
        /// Equals 1/2^32, so a uint times this lies in [0, 1).
        /// </summary>
        private const double ScaleFactorB = 2.3283064365386963E-10;

        private const uint MaskA = 842502087u;

        private const uint MaskB = 3579807591u;

        private const uint MaskC = 273326509u;

        /// <summary>
        /// Bit 30 alone; HighBitMask below is bit 31.
        /// </summary>
        private const uint BitFlag30 = 1073741824u;

        private const uint HighBitMask = 2147483648u;

        private const uint FlagOne = 1u;

        private const uint FlagTwo = 2u;

        private const uint StateOne = 1u;

        private const uint StateTwo = 2u;

        private const uint StateThree = 3u;

        private const uint StateFour = 4u;

        internal static object LicenseLock;

        internal static object SyncRoot;

        /// <summary>
        /// Non-generic SortedList keeps keys ordered and throws ArgumentException when Add meets an
        /// existing key.
        /// </summary>
        private static SortedList keyCache;

        private static SortedList valueCache;

        private static bool isLicensed2;

        private static bool isChecked;

        internal static byte[] ProductKey;

        /// <summary>
        /// These uint fields are per instance, unlike the statics, so each provider object carries
        /// its own values.
        /// </summary>
        private uint randomState0;

        private uint checksumPart;

        private uint expiryPart;

        private uint flagsPart;

        private uint counterPart;

        internal static byte[] PublicKeyData;

        internal static byte[] SignatureData;

        internal static string LicenseKey2;

        /// <summary>
        /// Fully qualified because System.Windows.Forms, also imported, declares its own Timer.
        /// </summary>
        private static System.Timers.Timer checkTimer;

        /// <summary>
        /// Defaults to DateTime.MinValue until assigned.
        /// </summary>
        private static DateTime lastCheck;

        private static byte[] hashBytes2;

        private static string entryPathCache;

        internal static string UserName;

        internal static string CompanyName;

        private static string productName;

        private static bool isTrial;

        private static string trialKey;

        private static bool isActivated2;

        private static string activationCode;

        private static bool isOffline;

        private static string offlineToken;

        private static bool isRegistered2;

        private static string registrationId;

        private static bool isExpired2;

        private static string expiryNote;

        private static bool isBlocked;

        private static string blockReason;

        private static bool isVerified;

        private static string verifyToken;

        private static bool isPrivileged;

        private static string contactEmail;

        private static bool isEnabled2;

        /// <summary>
        /// The Bool marshalling maps to the 4-byte Win32 BOOL; the result is nonzero when the
        /// window was disabled before the call.
        /// </summary>
        [DllImport("user32.dll", EntryPoint = "EnableWindow")]
        internal static extern bool EnableWindow(IntPtr windowHandle, [MarshalAs(UnmanagedType.Bool)] bool enable);

        /// <summary>
        /// Passing IntPtr.Zero as the module handle yields the current executable's path; the
        /// StringBuilder capacity must be at least size, and the result counts copied characters,
        /// with zero on failure.
        /// </summary>
        [DllImport("kernel32.dll", EntryPoint = "GetModuleFileName", SetLastError = true)]
        public static extern uint GetModuleFileName([In] IntPtr moduleHandle, [Out] StringBuilder fileName, [In][MarshalAs(UnmanagedType.U4)] int size);

        [DllImport("kernel32.dll", EntryPoint = "TerminateProcess", CharSet = CharSet.Auto, SetLastError = true)]
        internal static extern bool TerminateProcess(IntPtr processHandle, int exitCode);

        /// <summary>
        /// Returns a pseudo-handle for the current process that needs no CloseHandle.
        /// </summary>
        [DllImport("kernel32.dll", EntryPoint = "GetCurrentProcess", CharSet = CharSet.Ansi, SetLastError = true)]
        internal static extern IntPtr GetCurrentProcess();

        /// <summary>
        /// Passing IntPtr.Zero for the high part returns only the low 32 bits of the size.
        /// </summary>
        [DllImport("kernel32", EntryPoint = "GetFileSize", SetLastError = true)]
        private static extern uint GetFileSize(uint fileHandle, IntPtr fileSizeHigh);

        [DllImport("kernel32", EntryPoint = "ReadFile", SetLastError = true)]
        private static extern uint ReadFile(uint fileHandle, byte[] buffer, uint bytesToRead, ref uint bytesRead, IntPtr overlapped);

        [DllImport("kernel32", EntryPoint = "CreateFile", SetLastError = true)]
        private static extern uint CreateFile(string fileName, uint desiredAccess, uint shareMode, IntPtr securityAttributes, uint creationDisposition, uint flagsAndAttributes, IntPtr templateFile);

        /// <summary>
        /// This overload differs in parameter and return types, so the argument types at the call
        /// site choose between the two CreateFile declarations.
        /// </summary>
        [DllImport("kernel32.dll", EntryPoint = "CreateFile")]
        private static extern IntPtr CreateFile(string fileName, uint desiredAccess, int shareMode, IntPtr securityAttributes, int creationDisposition, int flagsAndAttributes, IntPtr templateFile);

        [DllImport("kernel32.dll", EntryPoint = "WriteFile", SetLastError = true)]
        private static extern bool WriteFile(uint fileHandle, byte[] buffer, uint bytesToWrite, ref uint bytesWritten, IntPtr overlapped);

        [DllImport("kernel32.dll", EntryPoint = "CloseHandle", SetLastError = true)]
        private static extern bool CloseHandle(uint handle);

        /// <summary>
        /// When the buffer is too small, bufferLength is set to the needed size, so callers usually
        /// call twice.
        /// </summary>
        [DllImport("iphlpapi.dll", EntryPoint = "GetAdaptersInfo", CharSet = CharSet.Ansi)]
        internal static extern int GetAdaptersInfo(IntPtr adapterInfo, ref long bufferLength);
    }
}
