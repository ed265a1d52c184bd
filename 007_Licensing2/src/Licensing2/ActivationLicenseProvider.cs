/*
 * Declares the state and native entry points of an activation license provider built on
 * LicenseProvider: fixed numeric constants, static caches and flags, five per-instance uint
 * values, a timer with its last-run time, and Win32 imports for file I/O, process and window
 * control, module path lookup and adapter data. No method body is declared in this file, and the
 * only field initializer is the one that allocates ValidationKeyBytes.
 */
using System;
using System.Management;
using System.Collections;
using System.Collections.Generic;
using System.Runtime.InteropServices;
using System.Text;
using Microsoft.Win32;
using System.ComponentModel;
using System.Security.Cryptography;

namespace Licensing2
{
  [DesignTimeVisible(false)]
  partial class ActivationLicenseProvider : LicenseProvider
  {
    const int ExpectedStamp = 1718264361;
    const double HighScaleFactor = 4.656612873077393E-10;
    const double LowScaleFactor = 2.3283064365386963E-10;
    const uint MixConstantA = 842502087;
    const uint MixConstantB = 3579807591;
    const uint MixConstantC = 273326509;
    /// <summary>
    /// These masks select single bits: 0x40000000 is bit 30 and 0x80000000 is bit 31, the sign bit
    /// if the value is read as a signed int.
    /// </summary>
    const uint HighBitMask2 = 0x40000000;
    const uint HighBitMask = 0x80000000;
    const uint FirstStateValue = 1;
    const uint SecondStateValue = 2;
    const uint FirstModeValue = 1;
    const uint SecondModeValue = 2;
    const uint ThirdModeValue = 3;
    const uint FourthModeValue = 4;
    /// <summary>
    /// All static fields are shared by every provider instance and by every thread in the
    /// AppDomain.
    /// </summary>
    internal static Object CachedObjectA;
    internal static Object CachedObjectB;
    static SortedList CachedSortedListA;
    static SortedList CachedSortedListB;
    static bool IsFirstCheckDone;
    static bool IsSecondCheckDone;
    internal static byte[] EncryptedKeyBytes ;

    /// <summary>
    /// Unlike the static fields around them, these five values belong to each
    /// ActivationLicenseProvider instance, and each starts at zero.
    /// </summary>
    uint StateSeedA;
    uint StateSeedB;
    uint StateSeedC;
    uint StateSeedD;
    uint StateSeedE;
    internal static byte[] LicenseDataBytes;
    internal static byte[] LicenseSignatureBytes;
    internal static string LicenseFilePath;

    private static System.Timers.Timer ValidationTimer;
    private static DateTime LastValidationTime;
    /// <summary>
    /// The 16-byte array is allocated when the type initializes, so it holds a non-null,
    /// zero-filled buffer until it is written or reassigned.
    /// </summary>
    private static byte[] ValidationKeyBytes = new byte[16];
    static string ValidationKeyText;
    internal static string MachineIdentifier;
    internal static string ProductIdentifier;
    static string CachedKeyText;
    static bool HasCachedKey;
    static string CachedHostName;
    static bool HasCachedHostName;
    static string CachedAdapterAddress;
    static bool HasCachedAdapterAddress;
    static string CachedDiskSerial;
    static bool HasCachedDiskSerial;
    static string CachedCpuId;
    static bool HasCachedCpuId;
    static string CachedBiosVersion;
    static bool HasCachedBiosVersion;
    static string CachedOsVersion;
    static bool HasCachedOsVersion;
    static string CachedUserName;
    static bool HasCachedUserName;
    static string CachedWindowHandle;
    static bool HasCachedWindowHandle;

		
    [DllImport("user32.dll")]
    internal static extern bool EnableWindow(IntPtr hWnd, bool enable);

    /// <summary>
    /// The size argument is the buffer capacity in characters, and the return value is the number
    /// of characters copied or 0 on failure; SetLastError lets Marshal.GetLastWin32Error report the
    /// cause.
    /// </summary>
    [DllImport("kernel32.dll", SetLastError = true)]
    public static extern uint GetModuleFileName(
    [In]IntPtr module,
    [Out]StringBuilder fileName,
    [In][MarshalAs(UnmanagedType.U4)]int size);

    [DllImport("kernel32.dll", CharSet = CharSet.Auto, SetLastError = true)]
    internal static extern bool TerminateProcess(IntPtr process, int exitCode);

    /// <summary>
    /// The returned value is a pseudo-handle for the calling process and does not need to be
    /// closed; passed to TerminateProcess, it ends this process.
    /// </summary>
    [DllImport("kernel32.dll", CharSet = CharSet.Ansi, SetLastError = true)]
    internal static extern IntPtr GetCurrentProcess();

    [DllImport("kernel32", SetLastError = true)]
    static extern uint GetFileSize(uint file, IntPtr fileSizeHigh);

    [DllImport("kernel32", SetLastError = true)]
    static extern uint ReadFile(
        uint file, byte[] buffer, uint bytesToRead,
        ref uint bytesRead, IntPtr overlapped);

    [DllImport("kernel32", SetLastError = true)]
    static extern uint CreateFile(string fileName,
        uint desiredAccess, uint shareMode, IntPtr securityAttributes, uint creationDisposition,
        uint flagsAndAttributes, IntPtr templateFile);


    /// <summary>
    /// This overload returns an IntPtr and takes int for three of its arguments, while the one
    /// above returns a uint; C# picks between them by argument and result types.
    /// </summary>
    [DllImport("kernel32.dll")]
    static extern IntPtr CreateFile(
        string fileName,
        uint desiredAccess,
        int shareMode,
        IntPtr securityAttributes,
        int creationDisposition,
        int flagsAndAttributes,
        IntPtr templateFile);

    /// <summary>
    /// WriteFile, ReadFile, GetFileSize and CloseHandle take the handle as uint, so they match the
    /// uint-returning CreateFile overload.
    /// </summary>
    [DllImport("kernel32.dll", SetLastError = true)]
    static extern bool WriteFile(uint file, byte[] buffer, uint bytesToWrite, ref uint bytesWritten, IntPtr overlapped);

    [DllImport("kernel32.dll", SetLastError = true)]
    static extern bool CloseHandle(uint handle);

    [DllImport("iphlpapi.dll", CharSet = CharSet.Ansi)]
    internal static extern int GetAdaptersInfo(IntPtr adapterInfo, ref long bufferLength);
  }
}
