/*
 * Declares the shared state and native Windows entry points for a component license provider
 * derived from LicenseProvider. Most fields are static, so every instance shares the cached and
 * pending lists, the validation flags, the timer and the key buffers. The four generator words and
 * the last output are per instance. The paired flag and string fields begin as false and null. The
 * P/Invoke block exposes window, process, file and network-adapter functions from user32, kernel32
 * and iphlpapi.
 */
using System;
using System.ComponentModel;
using System.Collections;
using System.Timers;
using System.Runtime.InteropServices;

namespace Licensing {

    [DesignTimeVisible(false)]
    partial class ComponentLicenseProvider : LicenseProvider {

        #region メンバＸＹ
        const Int32 ExpectedToken = 0x666AA229;
        /// <summary>
        /// Equals 1/2^31, so a non-negative Int32 times it falls in [0,1); for example, 2^30 times
        /// it gives 0.5.
        /// </summary>
        const Double InvTwo31 = 4.656612873077393E-10;
        /// <summary>
        /// Equals 1/2^32, so any UInt32 times it lands in [0,1); 0xFFFFFFFF gives just under 1.
        /// </summary>
        const Double InvTwo32 = 2.3283064365386963E-10;
        const UInt32 HashConstantA = 0x32378FC7U;
        const UInt32 HashConstantB = 0xD55F8767U;
        const UInt32 HashConstantC = 0x104AA1ADU;
        /// <summary>
        /// These values match the Win32 CreateFile access, share and disposition arguments. Access
        /// and share bits may be OR'd together, so GenericRead|GenericWrite is 0xC0000000. The four
        /// disposition values are exclusive choices, not flags.
        /// </summary>
        const UInt32 GenericWrite = 0x40000000U;
        const UInt32 GenericRead = 0x80000000U;
        const UInt32 ShareRead = 0x00000001U;
        const UInt32 ShareWrite = 0x00000002U;
        const UInt32 CreateNew = 0x00000001U;
        const UInt32 CreateAlways = 0x00000002U;
        const UInt32 OpenExisting = 0x00000003U;
        const UInt32 OpenAlways = 0x00000004U;
        /// <summary>
        /// Both locks start null, and a C# lock statement on null throws ArgumentNullException, so
        /// they must be assigned before anything locks on them.
        /// </summary>
        internal static Object StateLock = null;
        internal static Object SyncRoot = null;
        //ライセンス処理
        private static SortedList cachedEntries;
        /// <summary>
        /// A non-generic SortedList keeps keys ordered, and adding a duplicate key throws
        /// ArgumentException.
        /// </summary>
        private static SortedList pendingEntries;
        private static bool isValidated = false;
        private static bool isInitialized = false;
        internal static byte[] KeyMaterial = null;
        /// <summary>
        /// These words are instance fields, so each provider keeps its own generator state, which
        /// is all zero until it is set.
        /// </summary>
        private UInt32 rngStateA;
        private UInt32 rngStateB;
        private UInt32 rngStateC;
        private UInt32 rngStateD;
        private UInt32 rngLastOutput;
        internal static byte[] PublicKey = null;
        internal static byte[] Signature = null;
        internal static String ProductKey = "μU";
        private static System.Timers.Timer validationTimer;
        private static DateTime lastCheckTime;
        /// <summary>
        /// Allocated once at type initialization as 32 zero bytes that all instances share.
        /// </summary>
        private static byte[] encryptedPayload = new byte[32];
        private static String cachedAppPath = null;
        internal static String ServerAddress = null;
        internal static String ClientToken = null;
        private static String cachedMacAddress = null;
        private static bool hasNetworkAdapter = false;
        private static String adapterName = null;
        private static bool wasFileChecked = false;
        private static String filePath = null;
        private static bool isFileLocked = false;
        private static String lockFilePath = null;
        private static bool isProcessTerminated = false;
        private static String processName = null;
        private static bool isWindowEnabled = false;
        private static String windowHandleText = null;
        private static bool isBlocked = false;
        private static String blockReason = null;
        private static bool isTimerRunning = false;
        private static String timerLabel = null;
        private static bool isCurrentOk = false;
        private static String currentStatus = null;
        private static bool isFaulted = false;
        #endregion

        #region 内部ＡＰＩ
        [DllImport("user32.dll")]
        internal static extern Boolean EnableWindow(IntPtr p1, Boolean p2);
        [DllImport("kernel32.dll", SetLastError = true)]
        public static extern UInt32 GetModuleFileName([In]IntPtr p1, [Out]System.Text.StringBuilder p2, [In][MarshalAs(UnmanagedType.U4)]Int32 p3);
        [DllImport("kernel32.dll", SetLastError = true, CharSet = CharSet.Auto)]
        internal static extern bool TerminateProcess(IntPtr p1, Int32 p2);
        [DllImport("kernel32.dll", SetLastError = true, CharSet = CharSet.Ansi)]
        internal static extern IntPtr GetCurrentProcess();
        [DllImport("kernel32", SetLastError = true)]
        private static extern UInt32 GetFileSize(UInt32 p1, IntPtr p2);
        [DllImport("kernel32", SetLastError = true)]
        private static extern UInt32 ReadFile(UInt32 p1 , byte[] p2, UInt32 p3, ref UInt32 p4, IntPtr p5);
        [DllImport("kernel32", SetLastError = true)]
        private static extern UInt32 CreateFile(String p1, UInt32 p2, UInt32 p3, IntPtr p4, UInt32 p5, UInt32 p6, IntPtr p7);
        /// <summary>
        /// This overload returns IntPtr, and C# picks it over the UInt32-returning one by the
        /// argument types given.
        /// </summary>
        [DllImport("kernel32.dll")]
        private static extern IntPtr CreateFile(String p1, UInt32 p2, Int32 p3, IntPtr p4, Int32 p5, Int32 p6, IntPtr p7);
        [DllImport("kernel32.dll", SetLastError = true)]
        private static extern Boolean WriteFile(UInt32 p1, byte[] p2, UInt32 p3, ref UInt32 p4, IntPtr p5);
        [DllImport("kernel32.dll", SetLastError = true)]
        private static extern Boolean CloseHandle(UInt32 p1);
        [DllImport("iphlpapi.dll", CharSet = CharSet.Ansi)]
        internal static extern Int32 GetAdaptersInfo(IntPtr p1, ref Int64 p2);
        #endregion
    }
}
