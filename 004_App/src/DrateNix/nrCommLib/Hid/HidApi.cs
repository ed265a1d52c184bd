/*
 * Wraps the Win32 hid.dll API for the library: P/Invoke entry points, HID status codes, usage IDs,
 * and three helpers that turn a device's product, manufacturer and serial-number strings into .NET
 * strings. Every call takes a device handle from the caller. HidD_GetPreparsedData yields a
 * pointer that HidP_GetCaps, GetButtonCaps, GetValueCaps and HidP_MaxUsageListLength all take, and
 * FreePreparsedData releases it. Before any method or the UsagePage table is first used, the
 * static constructor runs a key check and LicenseManager.Validate, so a failure there makes those
 * members unusable.
 */
using System;
using System.Text;
using System.Runtime.InteropServices;
using DrateNix.nrCommLib.Hid;

namespace DrateNix.nrCommLib.Hid
{
    /// <summary>
    /// Win32 wrapper for hid.dll
    /// </summary>
    [System.ComponentModel.LicenseProvider(typeof(global::Licensing.DecryptingLicenseProvider))]
    internal static class HidApi
	{
        #region Defines

        /// <summary>
        /// Facility number that the HIDP_STATUS codes below carry in their upper half: 0x11 shifted
        /// left 16 gives 0x00110000, the value of HIDP_STATUS_SUCCESS.
        /// </summary>
        public const UInt32  FACILITY_HID_ERROR_CODE = 0x00000011;
        /// <summary>
        /// HidP_GetCaps, GetButtonCaps and GetValueCaps return a uint status; compare it with this
        /// exact value rather than with zero, because success here is non-zero.
        /// </summary>
        public const UInt32  HIDP_STATUS_SUCCESS = 0x00110000;

        /// <summary>
        /// The leading 0x8 marks this status as a warning, unlike the 0xC011 error codes that
        /// follow, so a check for success must still compare against HIDP_STATUS_SUCCESS rather
        /// than test for an error prefix.
        /// </summary>
        public const UInt32  HIDP_STATUS_NULL = 0x80110001;
        public const UInt32  HIDP_STATUS_INVALID_PREPARSED_DATA = 0xC0110001;
        public const UInt32  HIDP_STATUS_INVALID_REPORT_TYPE = 0xC0110002;
        public const UInt32  HIDP_STATUS_INVALID_REPORT_LENGTH = 0xC0110003;
        public const UInt32  HIDP_STATUS_USAGE_NOT_FOUND = 0xC0110004;
        public const UInt32  HIDP_STATUS_VALUE_OUT_OF_RANGE = 0xC0110005;
        public const UInt32  HIDP_STATUS_BAD_LOG_PHY_VALUES = 0xC0110006;
        public const UInt32  HIDP_STATUS_BUFFER_TOO_SMALL = 0xC0110007;
        public const UInt32  HIDP_STATUS_INTERNAL_ERROR = 0xC0110008;
        public const UInt32  HIDP_STATUS_I8042_TRANS_UNKNOWN = 0xC0110009;
        public const UInt32  HIDP_STATUS_INCOMPATIBLE_REPORT_ID = 0xC011000A;
        public const UInt32  HIDP_STATUS_NOT_VALUE_ARRAY = 0xC011000B;
        public const UInt32  HIDP_STATUS_IS_VALUE_ARRAY = 0xC011000C;
        public const UInt32  HIDP_STATUS_DATA_INDEX_NOT_FOUND = 0xC011000D;
        public const UInt32  HIDP_STATUS_DATA_INDEX_OUT_OF_RANGE = 0xC011000E;
        public const UInt32  HIDP_STATUS_BUTTON_NOT_PRESSED = 0xC011000F;
        public const UInt32  HIDP_STATUS_REPORT_DOES_NOT_EXIST = 0xC0110010;
        public const UInt32  HIDP_STATUS_NOT_IMPLEMENTED = 0xC0110020;
        /// <summary>
        /// Same value as HIDP_STATUS_I8042_TRANS_UNKNOWN, 0xC0110009, so the two names cannot both
        /// be case labels in one switch; the compiler rejects duplicate case values.
        /// </summary>
        public const UInt32  HIDP_STATUS_I8242_TRANS_UNKNOWN = 0xC0110009;
        /// <summary>
        /// Usage IDs are unique only within a usage page: 0x0001 is Pointer here but also
        /// HID_USAGE_LED_NUM_LOCK, HID_USAGE_TELEPHONY_PHONE and HID_USAGE_CONSUMERCTRL below, so
        /// match a usage only together with its UsagePage.
        /// </summary>
        public const UInt16  HID_USAGE_GENERIC_POINTER = 0x0001;
        public const UInt16  HID_USAGE_GENERIC_MOUSE = 0x0002;
        public const UInt16  HID_USAGE_GENERIC_JOYSTICK = 0x0004;
        public const UInt16  HID_USAGE_GENERIC_GAMEPAD = 0x0005;
        public const UInt16  HID_USAGE_GENERIC_KEYBOARD = 0x0006;
        public const UInt16  HID_USAGE_GENERIC_KEYPAD = 0x0007;
        public const UInt16  HID_USAGE_GENERIC_SYSTEM_CTL = 0x0080;

        /// <summary>
        /// X through HATSWITCH are consecutive, 0x30 to 0x39, so X + n gives the nth axis for n
        /// from 0 to 5, e.g. 0x30 + 5 = 0x35 is RZ.
        /// </summary>
        public const UInt16  HID_USAGE_GENERIC_X = 0x0030;
        public const UInt16  HID_USAGE_GENERIC_Y = 0x0031;
        public const UInt16  HID_USAGE_GENERIC_Z = 0x0032;
        public const UInt16  HID_USAGE_GENERIC_RX = 0x0033;
        public const UInt16  HID_USAGE_GENERIC_RY = 0x0034;
        public const UInt16  HID_USAGE_GENERIC_RZ = 0x0035;
        public const UInt16  HID_USAGE_GENERIC_SLIDER = 0x0036;
        public const UInt16  HID_USAGE_GENERIC_DIAL = 0x0037;
        public const UInt16  HID_USAGE_GENERIC_WHEEL = 0x0038;
        public const UInt16  HID_USAGE_GENERIC_HATSWITCH = 0x0039;
        public const UInt16  HID_USAGE_GENERIC_COUNTED_BUFFER = 0x003A;
        public const UInt16  HID_USAGE_GENERIC_BYTE_COUNT = 0x003B;
        public const UInt16  HID_USAGE_GENERIC_MOTION_WAKEUP = 0x003C;
        /// <summary>
        /// The V-prefixed usages continue the axis pattern one block higher, 0x40 to 0x46, so VX to
        /// VBRZ sit exactly 0x10 above X to RZ.
        /// </summary>
        public const UInt16  HID_USAGE_GENERIC_VX = 0x0040;
        public const UInt16  HID_USAGE_GENERIC_VY = 0x0041;
        public const UInt16  HID_USAGE_GENERIC_VZ = 0x0042;
        public const UInt16  HID_USAGE_GENERIC_VBRX = 0x0043;
        public const UInt16  HID_USAGE_GENERIC_VBRY = 0x0044;
        public const UInt16  HID_USAGE_GENERIC_VBRZ = 0x0045;
        public const UInt16  HID_USAGE_GENERIC_VNO = 0x0046;
        /// <summary>
        /// System-control usages 0x81 to 0x8D follow HID_USAGE_GENERIC_SYSTEM_CTL (0x80), which
        /// names the collection that holds them.
        /// </summary>
        public const UInt16  HID_USAGE_GENERIC_SYSCTL_POWER = 0x0081;
        public const UInt16  HID_USAGE_GENERIC_SYSCTL_SLEEP = 0x0082;
        public const UInt16  HID_USAGE_GENERIC_SYSCTL_WAKE = 0x0083;
        public const UInt16  HID_USAGE_GENERIC_SYSCTL_CONTEXT_MENU = 0x0084;
        public const UInt16  HID_USAGE_GENERIC_SYSCTL_MAIN_MENU = 0x0085;
        public const UInt16  HID_USAGE_GENERIC_SYSCTL_APP_MENU = 0x0086;
        public const UInt16  HID_USAGE_GENERIC_SYSCTL_HELP_MENU = 0x0087;
        public const UInt16  HID_USAGE_GENERIC_SYSCTL_MENU_EXIT = 0x0088;
        public const UInt16  HID_USAGE_GENERIC_SYSCTL_MENU_SELECT = 0x0089;
        public const UInt16  HID_USAGE_GENERIC_SYSCTL_MENU_RIGHT = 0x008A;
        public const UInt16  HID_USAGE_GENERIC_SYSCTL_MENU_LEFT = 0x008B;
        public const UInt16  HID_USAGE_GENERIC_SYSCTL_MENU_UP = 0x008C;
        public const UInt16  HID_USAGE_GENERIC_SYSCTL_MENU_DOWN = 0x008D;
        /// <summary>
        /// These two are Simulation-page usages grouped with the generic ones; compare them only
        /// against a usage page of Simulation, index 2 in the UsagePage table.
        /// </summary>
        public const UInt16  HID_USAGE_SIMULATION_RUDDER = 0x00BA;
        public const UInt16  HID_USAGE_SIMULATION_THROTTLE = 0x00BB;

        /// <summary>
        /// Usages 0x00 to 0x03 report keyboard states such as rollover and self-test failure rather
        /// than keys, so key decoding starts at 0x04.
        /// </summary>
        public const UInt16  HID_USAGE_KEYBOARD_NOEVENT = 0x0000;
        public const UInt16  HID_USAGE_KEYBOARD_ROLLOVER = 0x0001;
        public const UInt16  HID_USAGE_KEYBOARD_POSTFAIL = 0x0002;
        public const UInt16  HID_USAGE_KEYBOARD_UNDEFINED = 0x0003;
        /// <summary>
        /// Letters run contiguously from aA (0x04) to zZ (0x1D): usage u maps to 'a' + (u - 0x04),
        /// e.g. 0x1D - 0x04 = 25 gives 'z'.
        /// </summary>
        public const UInt16  HID_USAGE_KEYBOARD_aA = 0x0004;
        public const UInt16  HID_USAGE_KEYBOARD_zZ = 0x001D;
        /// <summary>
        /// Digits run from 0x1E for 1 up to 0x27 for 0, so usage u from 0x1E to 0x26 is digit u -
        /// 0x1D, e.g. 0x26 - 0x1D = 9, and zero comes last.
        /// </summary>
        public const UInt16  HID_USAGE_KEYBOARD_ONE = 0x001E;
        public const UInt16  HID_USAGE_KEYBOARD_ZERO = 0x0027;

        /// <summary>
        /// Modifiers occupy 0xE0 to 0xE7, left keys first and right keys in the same order, so each
        /// right modifier is its left counterpart plus 4, e.g. RCTRL = 0xE0 + 4.
        /// </summary>
        public const UInt16  HID_USAGE_KEYBOARD_LCTRL = 0x00E0;
        public const UInt16  HID_USAGE_KEYBOARD_LSHFT = 0x00E1;
        public const UInt16  HID_USAGE_KEYBOARD_LALT = 0x00E2;
        public const UInt16  HID_USAGE_KEYBOARD_LGUI = 0x00E3;
        public const UInt16  HID_USAGE_KEYBOARD_RCTRL = 0x00E4;
        public const UInt16  HID_USAGE_KEYBOARD_RSHFT = 0x00E5;
        public const UInt16  HID_USAGE_KEYBOARD_RALT = 0x00E6;
        public const UInt16  HID_USAGE_KEYBOARD_RGUI = 0x00E7;
        /// <summary>
        /// Lock keys sit outside the contiguous ranges; note CAPS_LOCK here is 0x39 while
        /// HID_USAGE_LED_CAPS_LOCK is 0x02, because key and LED usages come from different pages.
        /// </summary>
        public const UInt16  HID_USAGE_KEYBOARD_SCROLL_LOCK = 0x0047;
        public const UInt16  HID_USAGE_KEYBOARD_NUM_LOCK = 0x0053;

        public const UInt16  HID_USAGE_KEYBOARD_CAPS_LOCK = 0x0039;
        /// <summary>
        /// F1 (0x3A) to F12 (0x45) span 0x45 - 0x3A + 1 = 12 consecutive IDs, so Fn is 0x3A + n -
        /// 1.
        /// </summary>
        public const UInt16  HID_USAGE_KEYBOARD_F1 = 0x003A;
        public const UInt16  HID_USAGE_KEYBOARD_F12 = 0x0045;
        public const UInt16  HID_USAGE_KEYBOARD_RETURN = 0x0028;
        public const UInt16  HID_USAGE_KEYBOARD_ESCAPE = 0x0029;
        public const UInt16  HID_USAGE_KEYBOARD_DELETE = 0x002A;
        public const UInt16  HID_USAGE_KEYBOARD_PRINT_SCREEN = 0x0046;

        /// <summary>
        /// LED usages run consecutively from 0x01 to 0x4B and belong to the LED page, index 8 in
        /// the UsagePage table.
        /// </summary>
        public const UInt16  HID_USAGE_LED_NUM_LOCK = 0x0001;
        public const UInt16  HID_USAGE_LED_CAPS_LOCK = 0x0002;
        public const UInt16  HID_USAGE_LED_SCROLL_LOCK = 0x0003;
        public const UInt16  HID_USAGE_LED_COMPOSE = 0x0004;
        public const UInt16  HID_USAGE_LED_KANA = 0x0005;
        public const UInt16  HID_USAGE_LED_POWER = 0x0006;
        public const UInt16  HID_USAGE_LED_SHIFT = 0x0007;
        public const UInt16  HID_USAGE_LED_DO_NOT_DISTURB = 0x0008;
        public const UInt16  HID_USAGE_LED_MUTE = 0x0009;
        public const UInt16  HID_USAGE_LED_TONE_ENABLE = 0x000A;
        public const UInt16  HID_USAGE_LED_HIGH_CUT_FILTER = 0x000B;
        public const UInt16  HID_USAGE_LED_LOW_CUT_FILTER = 0x000C;
        public const UInt16  HID_USAGE_LED_EQUALIZER_ENABLE = 0x000D;
        public const UInt16  HID_USAGE_LED_SOUND_FIELD_ON = 0x000E;
        public const UInt16  HID_USAGE_LED_SURROUND_FIELD_ON = 0x000F;
        public const UInt16  HID_USAGE_LED_REPEAT = 0x0010;
        public const UInt16  HID_USAGE_LED_STEREO = 0x0011;
        public const UInt16  HID_USAGE_LED_SAMPLING_RATE_DETECT = 0x0012;
        public const UInt16  HID_USAGE_LED_SPINNING = 0x0013;
        public const UInt16  HID_USAGE_LED_CAV = 0x0014;
        public const UInt16  HID_USAGE_LED_CLV = 0x0015;
        public const UInt16  HID_USAGE_LED_RECORDING_FORMAT_DET = 0x0016;
        public const UInt16  HID_USAGE_LED_OFF_HOOK = 0x0017;
        public const UInt16  HID_USAGE_LED_RING = 0x0018;
        public const UInt16  HID_USAGE_LED_MESSAGE_WAITING = 0x0019;
        public const UInt16  HID_USAGE_LED_DATA_MODE = 0x001A;
        public const UInt16  HID_USAGE_LED_BATTERY_OPERATION = 0x001B;
        public const UInt16  HID_USAGE_LED_BATTERY_OK = 0x001C;
        public const UInt16  HID_USAGE_LED_BATTERY_LOW = 0x001D;
        public const UInt16  HID_USAGE_LED_SPEAKER = 0x001E;
        public const UInt16  HID_USAGE_LED_HEAD_SET = 0x001F;
        public const UInt16  HID_USAGE_LED_HOLD = 0x0020;
        public const UInt16  HID_USAGE_LED_MICROPHONE = 0x0021;
        public const UInt16  HID_USAGE_LED_COVERAGE = 0x0022;
        public const UInt16  HID_USAGE_LED_NIGHT_MODE = 0x0023;
        public const UInt16  HID_USAGE_LED_SEND_CALLS = 0x0024;
        public const UInt16  HID_USAGE_LED_CALL_PICKUP = 0x0025;
        public const UInt16  HID_USAGE_LED_CONFERENCE = 0x0026;
        public const UInt16  HID_USAGE_LED_STAND_BY = 0x0027;
        public const UInt16  HID_USAGE_LED_CAMERA_ON = 0x0028;
        public const UInt16  HID_USAGE_LED_CAMERA_OFF = 0x0029;
        public const UInt16  HID_USAGE_LED_ON_LINE = 0x002A;
        public const UInt16  HID_USAGE_LED_OFF_LINE = 0x002B;
        public const UInt16  HID_USAGE_LED_BUSY = 0x002C;
        public const UInt16  HID_USAGE_LED_READY = 0x002D;
        public const UInt16  HID_USAGE_LED_PAPER_OUT = 0x002E;
        public const UInt16  HID_USAGE_LED_PAPER_JAM = 0x002F;
        public const UInt16  HID_USAGE_LED_REMOTE = 0x0030;
        public const UInt16  HID_USAGE_LED_FORWARD = 0x0031;
        public const UInt16  HID_USAGE_LED_REVERSE = 0x0032;
        public const UInt16  HID_USAGE_LED_STOP = 0x0033;
        public const UInt16  HID_USAGE_LED_REWIND = 0x0034;
        public const UInt16  HID_USAGE_LED_FAST_FORWARD = 0x0035;
        public const UInt16  HID_USAGE_LED_PLAY = 0x0036;
        public const UInt16  HID_USAGE_LED_PAUSE = 0x0037;
        public const UInt16  HID_USAGE_LED_RECORD = 0x0038;
        public const UInt16  HID_USAGE_LED_ERROR = 0x0039;
        public const UInt16  HID_USAGE_LED_SELECTED_INDICATOR = 0x003A;
        public const UInt16  HID_USAGE_LED_IN_USE_INDICATOR = 0x003B;
        public const UInt16  HID_USAGE_LED_MULTI_MODE_INDICATOR = 0x003C;
        public const UInt16  HID_USAGE_LED_INDICATOR_ON = 0x003D;
        public const UInt16  HID_USAGE_LED_INDICATOR_FLASH = 0x003E;
        public const UInt16  HID_USAGE_LED_INDICATOR_SLOW_BLINK = 0x003F;
        public const UInt16  HID_USAGE_LED_INDICATOR_FAST_BLINK = 0x0040;
        public const UInt16  HID_USAGE_LED_INDICATOR_OFF = 0x0041;
        public const UInt16  HID_USAGE_LED_FLASH_ON_TIME = 0x0042;
        public const UInt16  HID_USAGE_LED_SLOW_BLINK_ON_TIME = 0x0043;
        public const UInt16  HID_USAGE_LED_SLOW_BLINK_OFF_TIME = 0x0044;
        public const UInt16  HID_USAGE_LED_FAST_BLINK_ON_TIME = 0x0045;
        public const UInt16  HID_USAGE_LED_FAST_BLINK_OFF_TIME = 0x0046;
        public const UInt16  HID_USAGE_LED_INDICATOR_COLOR = 0x0047;
        public const UInt16  HID_USAGE_LED_RED = 0x0048;
        public const UInt16  HID_USAGE_LED_GREEN = 0x0049;
        public const UInt16  HID_USAGE_LED_AMBER = 0x004A;
        public const UInt16  HID_USAGE_LED_GENERIC_INDICATOR = 0x004B;

        /// <summary>
        /// Telephony-page usages, index 11 in the UsagePage table; 0x0001 to 0x0007 overlap the
        /// generic and LED IDs above.
        /// </summary>
        public const UInt16  HID_USAGE_TELEPHONY_PHONE = 0x0001;
        public const UInt16  HID_USAGE_TELEPHONY_ANSWERING_MACHINE = 0x0002;
        public const UInt16  HID_USAGE_TELEPHONY_MESSAGE_CONTROLS = 0x0003;
        public const UInt16  HID_USAGE_TELEPHONY_HANDSET = 0x0004;
        public const UInt16  HID_USAGE_TELEPHONY_HEADSET = 0x0005;
        public const UInt16  HID_USAGE_TELEPHONY_KEYPAD = 0x0006;
        public const UInt16  HID_USAGE_TELEPHONY_PROGRAMMABLE_BUTTON = 0x0007;
        /// <summary>
        /// Consumer page, index 12 in the UsagePage table.
        /// </summary>
        public const UInt16  HID_USAGE_CONSUMERCTRL = 0x0001;
        /// <summary>
        /// Digitizer-page usages, index 13 in the UsagePage table; the IDs are not consecutive.
        /// </summary>
        public const UInt16  HID_USAGE_DIGITIZER_PEN = 0x0002;
        public const UInt16  HID_USAGE_DIGITIZER_IN_RANGE = 0x0032;
        public const UInt16  HID_USAGE_DIGITIZER_TIP_SWITCH = 0x0042;
        public const UInt16  HID_USAGE_DIGITIZER_BARREL_SWITCH = 0x0044;

        /// <summary>
        /// One DLL name shared by every DllImport below, so all entry points load from the same
        /// hid.dll.
        /// </summary>
        private const string HidDll = "hid.dll";

        /// <summary>
        /// HID usage page names, indexed by usage page.
        /// </summary>
        internal static string[] UsagePage = { "Undefined",
                                               "Generic",
                                               "Simulation",
                                               "VR",
                                               "Sport",
                                               "Game",
                                               "Unknown",
                                               "Keyboard",
                                               "LED",
                                               "Button",
                                               "Ordinal",
                                               "Telephony",
                                               "Consumer",
                                               "Digitizer",
                                               "Unknown",
                                               "Unknown",
                                               "Unicode",
                                               "Unknown",
                                               "Unknown",
                                               "Unknown",
                                               "Alphanumeric"};
        #endregion

        /// <summary>
        /// Runs once, before the first call to any HidApi method or the first read of UsagePage;
        /// reading a const does not trigger it, because constants are inlined at compile time.
        /// </summary>
        static HidApi()
        {
            // Compares the string ComputeHash returns for the Base64 form of this assembly's
            // public key token and the argument "Ne" with a fixed expected string; any other token
            // fails the comparison.
            if (global::ResourceStrings.KeyChecker.ComputeHash(Convert.ToBase64String(typeof(HidApi).Assembly.GetName().GetPublicKeyToken()), "Ne") != "bI2tPy+NIx5s1o7iaPfBWHHTebhrRU7wo120UsAao98=")
            {
                // On mismatch the loop never exits, so the static constructor never completes; the
                // first thread stays in Halt calls, and other threads touching HidApi wait on the
                // type initializer.
                while (true)
                {
                    global::ResourceStrings.KeyChecker.Halt();
                }
            }
            // Throws LicenseException when the DecryptingLicenseProvider named in the class
            // attribute grants no valid license; an exception leaving a static constructor becomes
            // TypeInitializationException and HidApi stays unusable in that application domain.
            System.ComponentModel.LicenseManager.Validate(typeof(HidApi));
            // Reached only after both the key check and license validation succeed.
            Common.Helpers.Execute();
        }

        #region Win32 function wrappers
        /// <summary>
        /// Get HID GUID.
        /// </summary>
        /// <param name="ptr">Pointer to return HID guid.</param>
        [DllImport(HidDll, EntryPoint = "HidD_GetHidGuid")]
        internal static extern void HidD_GetHidGuid(ref Guid ptr);
        /// <summary>
        /// Declared without a modifier and so private: the product, manufacturer and serial-number
        /// entry points are reached only through the helper methods below, which size the buffer
        /// and decode the result.
        /// </summary>
        [DllImport(HidDll, EntryPoint = "HidD_GetProductString")]
        static extern void HidD_GetProductString(System.IntPtr ptr, byte[] buffer, uint length);
        [DllImport(HidDll, EntryPoint = "HidD_GetManufacturerString")]
        static extern void HidD_GetManufacturerString(System.IntPtr ptr, byte[] buffer, uint length);
        [DllImport(HidDll, EntryPoint = "HidD_GetSerialNumberString")]
        static extern void HidD_GetSerialNumberString(System.IntPtr ptr, byte[] buffer, uint length);
        /// <summary>
        /// Fills pPHID with the preparsed data for hDevice; that pointer is what HidP_GetCaps,
        /// GetButtonCaps, GetValueCaps and HidP_MaxUsageListLength expect, and it stays allocated
        /// until passed to FreePreparsedData.
        /// </summary>
        [DllImport(HidDll, EntryPoint = "HidD_GetPreparsedData")]
        internal static extern bool GetPreparsedData(IntPtr hDevice, out IntPtr pPHID);
        [DllImport(HidDll, EntryPoint = "HidD_FreePreparsedData")]
        internal static extern bool FreePreparsedData(System.IntPtr ptr);
        /// <summary>
        /// Attributes.Size must hold the marshalled struct size before the call; the NrHidDevice
        /// constructor that takes a base device sets it from Marshal.SizeOf.
        /// </summary>
        [DllImport(HidDll, EntryPoint = "HidD_GetAttributes")]
        internal static extern bool HidD_GetAttributes(System.IntPtr hidDeviceObject, ref HidAttributes Attributes);
        /// <summary>
        /// Returns an HIDP_STATUS code, not a bool; only HIDP_STATUS_SUCCESS means Capablities was
        /// filled, and its report byte lengths then size the buffers for the report calls below.
        /// </summary>
        [DllImport(HidDll, EntryPoint = "HidP_GetCaps")]
        internal static extern uint HidP_GetCaps(System.IntPtr PreparsedData, ref HidCaps Capablities);
        /// <summary>
        /// bufferLength is meant to be InputReportByteLength from HidCaps, which counts the report
        /// ID carried in byte 0 of the buffer.
        /// </summary>
        [DllImport(HidDll, EntryPoint = "HidD_GetInputReport")]
        internal static extern bool HidD_GetInputReport(System.IntPtr hidDeviceObject, byte[] inputReportBuffer, int bufferLength);

        /// <summary>
        /// Byte 0 of the buffer carries the report ID, and OutputReportByteLength from HidCaps
        /// gives the length that includes it.
        /// </summary>
        [DllImport(HidDll, EntryPoint = "HidD_SetOutputReport")]
        internal static extern bool HidD_SetOutputReport(System.IntPtr hidDeviceObject, byte[] outputReportBuffer, int bufferLength);

        /// <summary>
        /// Same layout as output reports: report ID in byte 0, length from FeatureReportByteLength.
        /// </summary>
        [DllImport(HidDll, EntryPoint = "HidD_SetFeature")]
        internal static extern bool HidD_SetFeature(System.IntPtr hidDeviceObject, byte[] lpReportBuffer, int reportBufferLength);
        /// <summary>
        /// Set byte 0 to the wanted report ID before the call; the rest of the buffer receives that
        /// feature report.
        /// </summary>
        [DllImport(HidDll, EntryPoint = "HidD_GetFeature")]
        internal static extern bool HidD_GetFeature(System.IntPtr hidDeviceObject, byte[] lpReportBuffer, int reportBufferLength);
        /// <summary>
        /// Discards input reports the driver has buffered for this handle, so the next read returns
        /// data produced after the flush.
        /// </summary>
        [DllImport(HidDll, EntryPoint = "HidD_FlushQueue")]
        internal static extern bool HidD_FlushQueue(System.IntPtr hidDeviceObject);

        /// <summary>
        /// ButtonCapsLength is in-out: pass the array length in and read back the count written.
        /// [In, Out] makes the marshaller copy filled elements back into the managed array;
        /// NumberInputButtonCaps and its output and feature counterparts in HidCaps give the length
        /// to allocate.
        /// </summary>
        [DllImport(HidDll, EntryPoint = "HidP_GetButtonCaps")]
        internal static extern uint GetButtonCaps(HidReportType ReportType, [In, Out] HIDP_BUTTON_CAPS[] ButtonCaps, ref uint ButtonCapsLength, IntPtr PreparseData);

        /// <summary>
        /// Same in-out length contract as GetButtonCaps, with the array sized from the matching
        /// Number...ValueCaps field of HidCaps.
        /// </summary>
        [DllImport(HidDll, EntryPoint = "HidP_GetValueCaps")]
        internal static extern uint GetValueCaps(HidReportType ReportType, [In, Out] HIDP_VALUE_CAPS[] ValueCaps, ref uint ValueCapsLength, IntPtr PreparseData);

        /// <summary>
        /// Returns a count, not a status code: the largest number of usages on UsagePage that one
        /// report of ReportType can hold.
        /// </summary>
        [DllImport(HidDll, EntryPoint = "HidP_MaxUsageListLength")]
        internal static extern uint HidP_MaxUsageListLength(HidReportType ReportType, USAGE_PAGE UsagePage, IntPtr PreparsedData); 
        #endregion

        #region Helper functions
        /// <summary>
        /// Get product string from device.
        /// </summary>
        /// <param name="hidDeviceObject">Handle to device object.</param>
        internal static string GetProductString(IntPtr hidDeviceObject)
        {
            // 512 bytes hold 256 UTF-16 characters; new zeroes the array, so any bytes the call
            // leaves unwritten read as NUL.
            byte[] buffer = new byte[512];
            // The length argument is the buffer size in bytes, not characters.
            HidD_GetProductString(hidDeviceObject, buffer, (uint)buffer.Length);
            // Decodes the whole buffer only to locate the terminator; this string keeps all 256
            // characters, trailing NULs included.
            string text = System.Text.Encoding.Unicode.GetString(buffer);
            // IndexOf gives the terminator's character index, doubled into a byte count. For "Pad"
            // the buffer starts 50 00 61 00 64 00 00 00, the first NUL is at index 3, and 6 bytes
            // decode back to "Pad". A buffer with no NUL makes IndexOf -1, the count -2, and
            // GetString throws ArgumentOutOfRangeException.
            return System.Text.Encoding.Unicode.GetString(buffer, 0, text.IndexOf("\0") * 2);
        }

        /// <summary>
        /// Get manufacturer string from device.
        /// </summary>
        /// <param name="hidDeviceObject">Handle to device object.</param>
        internal static string GetManufacturerString(IntPtr hidDeviceObject)
        {
            // Same 512-byte, 256-character buffer as GetProductString.
            byte[] buffer = new byte[512];
            // Size passed in bytes, as for the product string.
            HidD_GetManufacturerString(hidDeviceObject, buffer, (uint)buffer.Length);
            // Decoded in full only to find the first NUL.
            string text = System.Text.Encoding.Unicode.GetString(buffer);
            // Same trimming as GetProductString: the NUL's character index times 2 is the byte
            // count kept, so an untouched zeroed buffer yields an empty string.
            return System.Text.Encoding.Unicode.GetString(buffer, 0, text.IndexOf("\0") * 2);

        }

        /// <summary>
        /// Get serial number string from device.
        /// </summary>
        /// <param name="hidDeviceObject">Handle to device object.</param>
        internal static string GetSerialNumberString(IntPtr hidDeviceObject)
        {
            // Same 512-byte buffer as the other string helpers.
            byte[] buffer = new byte[512];
            // Size passed in bytes.
            HidD_GetSerialNumberString(hidDeviceObject, buffer, (uint)buffer.Length);
            // Decoded in full only to find the first NUL.
            string text = System.Text.Encoding.Unicode.GetString(buffer);
            // Keeps the bytes before the first NUL, two per character; a buffer with no NUL makes
            // the count -2 and GetString throws.
            return System.Text.Encoding.Unicode.GetString(buffer, 0, text.IndexOf("\0") * 2);
        }
        #endregion
    }
}
