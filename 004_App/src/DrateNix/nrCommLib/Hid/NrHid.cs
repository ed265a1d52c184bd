namespace DrateNix.nrCommLib.Hid
{
    using System;
    using System.Runtime.InteropServices;
    using Microsoft.Win32.SafeHandles;
    using System.Collections.Generic;
    using System.ComponentModel;
    using System.Drawing;
    using System.Threading;
    using w32 = global::DrateNix.nrCommLib.Win32Native;

    /// <summary>
    /// Access to USB HID (Human Interface Device) devices.
    /// </summary>
    /// <remarks>
    /// USB HID class.<br/>
    /// HID reference - <a href="http://www.usb.org/developers/devclass_docs/HID1_11.pdf">Device Class Definition for Human Interface Devices (HID) May 27, 2001</a>
    /// </remarks>
    [Description("Works with HID devices")]
    [ToolboxBitmap(typeof(NrHid), "Resources.NrHid.bmp")]
    [ToolboxItem(true)]
    public class NrHid : NrBaseIO
    {
        //
        // Fields
        //

        private Guid HidGuid;

        /// <summary>
        ///  true: open file handle for write
        /// </summary>
        private bool fWriteMode;

        /// <summary>
        ///  true: open file handle for read
        /// </summary>
        private bool fReadMode;

        /// <summary>
        ///  true: open file handle for shared mode (allow to open hid handle by other peoples)
        /// </summary>
        private bool fSharedMode;

        /// <summary>
        ///  Allocate buffer for  outpput data
        /// </summary>
        private byte[] bufferOutput;

        /// <summary>
        ///  Allocate buffer for  inpput data
        /// </summary>
        private byte[] bufferInput;

        /// <summary>
        ///  Allocate buffer for feature's data
        /// </summary>
        private byte[] bufferFeature;

        /// <summary>
        ///  ManualResetEvent for MonitorModeEvent
        /// </summary>
        private System.Threading.ManualResetEvent fManualResetEvent;

        /// <summary>
        ///  <see cref="HidDevice"/>
        /// </summary>
        private NrHidDevice fHidDevice;

        /// <summary>
        /// <see cref="SharedMode"/>
        /// </summary>
        private bool fSharedMode2;

        /// <summary>
        /// <see cref="EnumFullMode"/>
        /// </summary>
        private bool fFullDetails;

        //
        // Methods
        //

        /// <summary>
        /// Loads device capabilities
        /// </summary>
        /// <param name="dev">HID device to load the specs for</param>
        /// <param name="fullMode">option fo load description, manufacturer and serial strings also</param>
        /// <returns>true, whe specs loaded</returns>
        protected bool LoadDeviceCapabilities(NrHidDevice dev, bool fullMode)
        {
            // Queries attributes, capabilities and optional strings for one device and stores them
            // in dev. Returns false if the device cannot be opened or its capabilities cannot be
            // read. The caller uses false to leave the device out of the list.
            bool ret = false;

            Logging(DetailLevel.Commands, "Load device capabilities: " + dev.Description);

            // Opens with no read or write access and shares read and write. That is enough for the
            // HidD_/HidP_ queries, and it still works while another process holds the device open.
            IntPtr handle = this.OpenHandle(dev.NameSymbolic, false, false, true, false);
            if (!w32.IsHandleValid(handle))
                return false;

            // Full mode asks the device for its product, manufacturer and serial strings. An empty
            // or failed answer leaves the previous value of each field in place.
            if (fullMode)
            {
                string s;

                if (!string.IsNullOrEmpty(s = HidApi.GetProductString(handle)))
                {
                    dev.NameFriendly = s;
                }

                if (!string.IsNullOrEmpty(s = HidApi.GetManufacturerString(handle)))
                {
                    dev.Manufacturer = s;
                }

                if (!string.IsNullOrEmpty(s = HidApi.GetSerialNumberString(handle)))
                {
                    dev.SerialNumber = s;
                }
            }

            // The friendly name falls back to the enumerator's description, so it is never empty
            // as long as Description has text.
            if (String.IsNullOrEmpty(dev.NameFriendly))
                dev.NameFriendly = dev.Description;

            if (HidApi.GetPreparsedData(handle, out dev.PreparsedData))
            {
                if (dev.PreparsedData != IntPtr.Zero)
                {
                    if (HidApi.HidD_GetAttributes(handle, ref dev.Attributes) && HidApi.HidP_GetCaps(dev.PreparsedData, ref dev.Capabilities) == HidApi.HIDP_STATUS_SUCCESS)
                    {
                        // Each caps array is sized from its count in HIDP_CAPS. When a count is
                        // zero, that array is not allocated by this method.
                        uint count;
                        if (dev.Capabilities.NumberInputButtonCaps > 0)
                        {
                            count = dev.Capabilities.NumberInputButtonCaps;
                            dev.ButtonCapsInput = new HIDP_BUTTON_CAPS[count];
                            HidApi.GetButtonCaps(HidReportType.HidP_Input, dev.ButtonCapsInput, ref count, dev.PreparsedData);
                        }

                        if (dev.Capabilities.NumberInputValueCaps > 0)
                        {
                            count = dev.Capabilities.NumberInputValueCaps;
                            dev.ValueCapsInput = new HIDP_VALUE_CAPS[count];
                            HidApi.GetValueCaps(HidReportType.HidP_Input, dev.ValueCapsInput, ref count, dev.PreparsedData);
                        }

                        if (dev.Capabilities.NumberOutputButtonCaps > 0)
                        {
                            count = dev.Capabilities.NumberOutputButtonCaps;
                            dev.ButtonCapsOutput = new HIDP_BUTTON_CAPS[count];
                            HidApi.GetButtonCaps(HidReportType.HidP_Output, dev.ButtonCapsOutput, ref count, dev.PreparsedData);
                        }

                        if (dev.Capabilities.NumberOutputValueCaps > 0)
                        {
                            count = dev.Capabilities.NumberOutputValueCaps;
                            dev.ValueCapsOutput = new HIDP_VALUE_CAPS[count];
                            HidApi.GetValueCaps(HidReportType.HidP_Output, dev.ValueCapsOutput, ref count, dev.PreparsedData);
                        }

                        if (dev.Capabilities.NumberFeatureButtonCaps > 0)
                        {
                            count = dev.Capabilities.NumberFeatureButtonCaps;
                            dev.ButtonCapsFeature = new HIDP_BUTTON_CAPS[count];
                            HidApi.GetButtonCaps(HidReportType.HidP_Feature, dev.ButtonCapsFeature, ref count, dev.PreparsedData);
                        }

                        if (dev.Capabilities.NumberFeatureValueCaps > 0)
                        {
                            count = dev.Capabilities.NumberFeatureValueCaps;
                            dev.ValueCapsFeature = new HIDP_VALUE_CAPS[count];
                            HidApi.GetValueCaps(HidReportType.HidP_Feature, dev.ValueCapsFeature, ref count, dev.PreparsedData);
                        }

                        // Success requires the attributes, HIDP_CAPS and preparsed data. The
                        // individual button and value caps calls are not checked.
                        ret = true;
                    }
                }
            }

            // The preparsed data is released before returning, so only the managed caps arrays and
            // structs filled above outlive this call. RequestDeviceHandle fetches the preparsed
            // data again for the open handle.
            if (dev.PreparsedData != IntPtr.Zero)
            {
                HidApi.FreePreparsedData(dev.PreparsedData);
                dev.PreparsedData = IntPtr.Zero;
            }

            // This handle is used only for the queries and is closed on every path after it was
            // opened.
            w32.CloseHandle(handle);

            return ret;
        }

        /// <summary>
        /// Rereads strings and capabilities of the selected device. Does nothing when no device is
        /// selected.
        /// </summary>
        public void UpdateDeviceDetails()
        {
            if (HidDevice != null)
                LoadDeviceCapabilities(HidDevice, true);
        }

        #region Constructor

        /// <summary>
        /// Constructor
        /// </summary>
        public NrHid()
        {
            // prepare some fields
            fManualResetEvent = new System.Threading.ManualResetEvent(false);
            // Open handles share read and write by default, so other applications can use the same
            // HID device at the same time.
            fSharedMode = true;
        }
        #endregion // Constructor

        #region Override
        /// <summary>
        /// this function should return list of connected devices. This is required for enumeration and detection of newly connected devices
        /// </summary>
        protected override void DeviceListLoad()
        {
            // The list is rebuilt from scratch on every call. Devices whose capabilities cannot be
            // loaded are dropped.
            List<NrDevice> L = new List<NrDevice>();

            DeviceListClear();

            // get list of hid devices
            HidApi.HidD_GetHidGuid(ref HidGuid);
            // The HID interface class GUID is fetched from the system and passed to the
            // enumerator.
            DeviceInstaller.EnumDevices(HidGuid, true, true, true, L);

            NrHidDevice dev;
            foreach (NrDevice obj in L)
            {
                dev = new NrHidDevice(obj);

                if (LoadDeviceCapabilities(dev, EnumFullMode))
                {
                    AddDevice(dev); // add and continue
                }
                else
                    dev = null;
            }
        }

        /// <summary>
        ///  Open file handle.
        /// </summary>
        private IntPtr OpenHandle(string sDevicePath, bool bReadMode, bool bWriteMode, bool bRO, bool bOverlapped)
        {
            // Any flag left false contributes nothing. With all flags false, the handle has no
            // access, is exclusive and is synchronous.
            uint share = 0, access = 0, attrib = 0;

            if (bWriteMode)
                access |= w32.GENERIC_WRITE;

            if (bReadMode)
                access |= w32.GENERIC_READ;

            if (bRO)
                share |= w32.FILE_SHARE_READ | w32.FILE_SHARE_WRITE;

            if (bOverlapped)
                attrib |= w32.FILE_FLAG_OVERLAPPED;

            return w32.CreateFile(sDevicePath, access, share, IntPtr.Zero, w32.OPEN_EXISTING, attrib, 0);
        }

        /// <summary>
        /// Open HID USB device. They can call OpenDevice.
        /// </summary>
        /// <returns>Device handle</returns>
        protected override IntPtr RequestDeviceHandle()
        {
            // Opens the selected device for overlapped I/O. It tries read+write first, then read
            // only, then write only.
            IntPtr ret = base.RequestDeviceHandle();

            if (fHidDevice == null)
            {
                HandleFatalError(new NoSelectedDeviceException());
                return ret;
            }

            // After a successful open, fReadMode and fWriteMode tell which access was granted.
            // IsReadMode and IsWriteMode report these flags.
            fWriteMode = true;
            fReadMode = true;
            do
            {
                ret = OpenHandle(fHidDevice.NameSymbolic, fReadMode, fWriteMode, fSharedMode, true);
                if (w32.IsHandleValid(ret))
                    break;

                // Fallback order: read+write fails, so drop write. Read fails, so try write alone.
                // Write alone fails, so stop.
                if (fWriteMode && fReadMode)
                {
                    fWriteMode = false;
                }
                else if (!fWriteMode && fReadMode)
                {
                    fReadMode = false;
                    fWriteMode = true;
                }
                else break;
            }
            while (fReadMode || fWriteMode);

            // Report buffers are sized only after a valid open, from the caps loaded during
            // enumeration.
            if (w32.IsHandleValid(ret))
            {
                HidApi.GetPreparsedData(ret, out fHidDevice.PreparsedData);

                AllocateReportDataBuffers();
            }

            return ret;
        }

        /// <summary>
        /// Close HID device.
        /// </summary>
        protected override void RequestDeviceHandleClose()
        {
            // Sets the event and cancels pending I/O before the base closes the handle. This wakes
            // a blocked overlapped Read in the reader thread, so the thread can leave its loop.
            fManualResetEvent.Set();
            w32.CancelIo(Handle);

            base.RequestDeviceHandleClose();

            if (fHidDevice != null)
                if (fHidDevice.PreparsedData != IntPtr.Zero)
                {
                    HidApi.FreePreparsedData(fHidDevice.PreparsedData);
                    fHidDevice.PreparsedData = IntPtr.Zero;
                }

            // Buffers become null after close, so OutputReport, InputReport and FeatureReport
            // return null until the next open.
            ReleaseReportDataBuffers();
        }

        void AllocateReportDataBuffers()
        {
            // Lengths come from HIDP_CAPS and include the report ID byte. For a 7-byte input
            // report, bufferInput holds 7 bytes.
            bufferOutput = new byte[fHidDevice.Capabilities.OutputReportByteLength];
            bufferInput = new byte[fHidDevice.Capabilities.InputReportByteLength];
            bufferFeature = new byte[fHidDevice.Capabilities.FeatureReportByteLength];
        }

        void ReleaseReportDataBuffers()
        {
            bufferOutput = null;
            bufferInput = null;
            bufferFeature = null;
        }

        /// <summary>
        /// Read HID reports from the device
        /// </summary>
        protected override void ThreadExecute()
        {
            // Reader loop. Runs until the terminate event is set or the handle becomes invalid,
            // and passes each received report to DoInputData.
            Logging(DetailLevel.Commands, "Thread started ...");
            int rlen = 0;
            while (!eventThreadTerminated.WaitOne(0, true) && IsHandleValid())
            {
                try
                {
                    // blocking until device output any data
                    rlen = Read(bufferInput, 0, bufferInput.Length);
                }
                catch (System.Threading.ThreadAbortException)
                {
                    // The abort is only logged here. The runtime raises ThreadAbortException again
                    // at the end of this catch.
                    w32.OutputDebugString("Read() skips ThreadAbortException on GetOverlappedResult() call ");
                }
                catch (Exception) // any exception from NrHid.Read, NrBaseIO.Read, NrCore.Read, break;
                {
                    // Any other read error closes the device and ends the thread, so a removed
                    // device stops the reader.
                    RequestDeviceHandleClose();
                    Close();
                    break;
                }

                if (eventThreadTerminated.WaitOne(0) || !IsHandleValid())
                {
                    break;
                }

                // A zero-length read is not forwarded.
                if (rlen > 0)
                    DoInputData(bufferInput, 0, rlen);
            }
            // Set on exit so code waiting on eventThreadTerminated sees that the thread has
            // finished.
            eventThreadTerminated.Set();
            Logging(DetailLevel.Commands, "... thread finished.");
        }

        /// <summary>Device changed, and another device is select</summary>
        /// <param name="aIndex">new device index</param>
        protected override void SetDeviceIndex(int aIndex)
        {
            // An out-of-range index leaves no device selected, and fDeviceIndex keeps its old
            // value. The base still receives the requested index.
            fHidDevice = null;
            if (aIndex >= 0 && aIndex < DeviceCount)
            {
                fDeviceIndex = aIndex;
                fHidDevice = (NrHidDevice)this[aIndex];
            }
            base.SetDeviceIndex(aIndex);
        }
        #endregion // Override


        #region Read/Write

        public static string GetUsagePageString(UInt16 aUsage)
        {
            // Unknown or out-of-range usage pages give "Unknown" instead of an index exception.
            if (aUsage >= HidApi.UsagePage.GetLength(0))
                return "Unknown";

            return HidApi.UsagePage[aUsage];
        }


        ///<summary>
        /// Read input reports
        /// </summary>
        public bool ReadReport(byte[] Report)
        {
            if (!IsHandleValid())
                return false;

            // Report[0] must hold the report ID, or zero when the device uses none. Returns true
            // only when at least one byte was read.
            return Read(Report, 0, Report.Length) > 0;
        }

        ///<summary>
        /// Read input reports with report ID
        /// </summary>
        public bool ReadReport(int ReportID, byte[] ReportData)
        {
            // Builds a buffer one byte longer with the ID in front. For example, ID 2 with 8 data
            // bytes gives {2, d0..d7}, 9 bytes. On success the data after the ID is copied back.
            byte[] Report = new byte[ReportData.Length + 1];
            Report[0] = (byte)ReportID;
            Array.Copy(ReportData, 0, Report, 1, ReportData.Length);

            bool ret = ReadReport(Report);
            if (ret)
                Array.Copy(Report, 1, ReportData, 0, ReportData.Length);
            return ret;
        }

        ///<summary>
        /// Write output reports
        /// </summary>
        public bool WriteReport(byte[] Report)
        {
            if (!IsHandleValid())
                return false;

            // Returns true only when at least one byte was written.
            return Write(Report, 0, Report.Length) > 0;
        }


        ///<summary>
        /// Write output reports with report ID
        /// </summary>
        public bool WriteReport(int ReportID, byte[] ReportData)
        {
            // Same layout as ReadReport: the ID byte goes in front of the data. ReportID is
            // truncated to one byte.
            byte[] Report = new byte[ReportData.Length + 1];
            Report[0] = (byte)ReportID;
            Array.Copy(ReportData, 0, Report, 1, ReportData.Length);

            return WriteReport(Report);
        }

        ///<summary>
        /// Read input reports through the control endpoint.
        ///</summary>
        public bool GetInputReport(byte[] Report)
        {
            if (!IsHandleValid())
                return false;

            // HidD_GetInputReport uses the control endpoint. Report[0] must be set to the wanted
            // report ID before the call.
            return HidApi.HidD_GetInputReport(Handle, Report, Report.Length);
        }

        ///<summary>
        /// Read input reports with report ID through the control endpoint
        ///</summary>
        public bool GetInputReport(int ReportID, byte[] ReportData)
        {
            // Prefixes the ID byte and, on success, copies the data without the ID back into
            // ReportData.
            byte[] Report = new byte[ReportData.Length + 1];
            Report[0] = (byte)ReportID;
            Array.Copy(ReportData, 0, Report, 1, ReportData.Length);
            bool ret = GetInputReport(Report);
            if (ret)
                Array.Copy(Report, 1, ReportData, 0, ReportData.Length);
            return ret;
        }

        ///<summary>
        /// Write output reports through the control endpoint.
        ///</summary>
        public bool SetOutputReport(byte[] Report)
        {
            if (!IsHandleValid())
                return false;

            // Sends through the control endpoint rather than the interrupt pipe. Report[0] is the
            // report ID.
            return HidApi.HidD_SetOutputReport(Handle, Report, Report.Length);
        }

        ///<summary>
        /// Write output reports with report ID through the control endpoint
        ///</summary>
        public bool SetOutputReport(int ReportID, byte[] ReportData)
        {
            // Prefixes the ID byte. ReportData itself is not modified.
            byte[] Report = new byte[ReportData.Length + 1];
            Report[0] = (byte)ReportID;
            Array.Copy(ReportData, 0, Report, 1, ReportData.Length);
            return SetOutputReport(Report);
        }

        ///<summary>
        /// Read feature reports.<br/>
        /// Use feature reports to send or receive data from a device without
        /// using interrupt in and out reports.
        /// </summary>
        public bool ReadFeature(byte[] Feature)
        {
            if (!IsHandleValid())
                return false;

            // Feature[0] must hold the feature report ID. The array length is passed as the report
            // length.
            return HidApi.HidD_GetFeature(Handle, Feature, Feature.Length);
        }

        ///<summary>
        /// Write feature reports<br/>
        /// Use feature reports to send or receive data from a device without using
        /// interrupt in and out reports.
        ///</summary>
        public bool WriteFeature(byte[] Feature)
        {
            if (!IsHandleValid())
                return false;

            // Feature[0] is the report ID. Returns false when no device is open.
            return HidApi.HidD_SetFeature(Handle, Feature, Feature.Length);
        }
        #endregion // Read/Write

        #region PublicProperties

        /// <summary>
        /// Used HID device.
        /// </summary>
        public NrHidDevice HidDevice
        {
            get { return fHidDevice; }
        }

        /// <summary>
        /// true, when the device handle is opened for writing
        /// </summary>
        public bool IsWriteMode
        {
            // Only meaningful after an open. The flags are set by the fallback loop in
            // RequestDeviceHandle.
            get { return fWriteMode; }
        }

        /// <summary>
        /// true, when the device handle is opened for reading
        /// </summary>
        public bool IsReadMode
        {
            get { return fReadMode; }
        }

        /// <summary>
        /// Shared mode setting
        /// </summary>
        public bool SharedMode
        {
            get { return fSharedMode; }
            set { fSharedMode = value; }
        }

        /// <summary>
        /// Buffer for write
        /// </summary>
        /// <remarks>
        /// Use it for feed the <see cref="Write(byte[],int,int)">Write</see> and <see cref="Write()">Write()</see> procedures.<br/>
        /// <seealso cref="WriteFeature"/><br/>
        /// <seealso cref="WriteReport(byte[])"/><br/>
        /// <seealso cref="SetOutputReport(byte[])"/>
        /// </remarks>
        public byte[] OutputReport
        {
            // Null while the device is closed. Its length is OutputReportLength from the device
            // caps.
            get { return bufferOutput; }
        }

        /// <summary>
        /// Buffer for read
        /// </summary>
        /// <remarks>
        /// This buffer is automaticaly filled during read operations.<br/>
        /// <seealso cref="ReadFeature"/><br/>
        /// <seealso cref="ReadReport(byte[])"/><br/>
        /// <seealso cref="GetInputReport(byte[])"/>
        /// </remarks>
        public byte[] InputReport
        {
            // The reader thread overwrites this buffer with every report, so copy out any data
            // that must be kept.
            get { return bufferInput; }
        }

        /// <summary>
        /// Buffer for feature exchanges
        /// </summary>
        /// <remarks>
        /// Use it for read/write exchange of HID device's feature reports
        /// </remarks>
        public byte[] FeatureReport
        {
            get { return bufferFeature; }
        }

        /// <summary>
        /// Access full informations about the HID device
        /// </summary>
        /// <remarks>
        /// Some numeric fields contains e.i. report lengths or report bit masks etc..
        /// <seealso cref="NrHidDevice.Attributes">HID_DEVICE_ATTRIBUTES</seealso><br/>
        /// <seealso cref="NrHidDevice.Capabilities">HIDP_CAPS</seealso><br/>
        /// <seealso cref="NrHidDevice.Manufacturer">Manufacturer</seealso><br/>
        /// <seealso cref="NrHidDevice.NameFriendly">Product name</seealso><br/>
        /// <seealso cref="NrHidDevice.SerialNumber">Device serial number</seealso><br/>
        /// </remarks>
        public bool EnumFullMode
        {
            // When true, enumeration also reads product, manufacturer and serial strings. This
            // takes an extra request per device.
            get { return fFullDetails; }
            set { fFullDetails = value; }
        }

        /// <summary>
        /// Access to NrHid data processor definitions
        /// </summary>
        /// <remarks>
        /// For more informations refer to <see cref="NrBaseDataProcessor"/>.<br/>
        /// Note, that <b>NrHid</b> redefinites base <see cref="NrBaseDataProcessor"/>
        /// declaration, so use <see cref="NrHidDataProcessor"/> type as feed value.</remarks>
        public new NrBaseDataProcessor DataProcessor
        {
            get { return (NrBaseDataProcessor)dataProcessor; }
            set { dataProcessor = value; }
        }

        /// <summary>
        /// Access to terminal as Control
        /// </summary>
        /// <remarks>
        /// This procedure uses TextBoxBase class and derived components like
        /// TextBox, RichTextBox etc.<br/>
        /// You can create terminal or use global colors as SOut, SIn
        /// </remarks>
        public new System.Windows.Forms.TextBoxBase Terminal
        {
            get { return fTerminal; }
            set { SetTerminal(value); }
        }

        #endregion // PublicProperties

        #region Events

        /// <summary>
        /// <see cref="NrBaseIO.OnDataReceived">Description</see>
        /// </summary>
        public event DataEventHandler OnDataReceived
        {
            add
            {
                // Subscriptions go through objLock, so adding and removing handlers does not race
                // with the reader thread.
                lock (objLock)
                {
                    base.OnDataReceived += value;
                }
            }
            remove
            {
                lock (objLock)
                {
                    base.OnDataReceived -= value;
                }
            }
        }

        #endregion // Events
    }


    /// <summary>
    /// Specialized HID object. Works with 3DConnexion manipulator
    /// </summary>
    /// <remarks>
    /// Works with 3DConnexion manipulator
    /// </remarks>
    [Description("Works with 3DConnexion manipulator")]
    [ToolboxBitmap(typeof(Nr3DConnexion), "Resources.Nr3DConnexion.bmp")]
    [ToolboxItemAttribute(true)]
    public class Nr3DConnexion : NrHid
    {
        #region Constants

        /// <summary>
        /// Only devices with exactly this vendor and product ID are listed by this class.
        /// </summary>
        const ushort VENDOR_ID = 0x46D;
        const ushort PRODUCT_ID = 0xC62B;

        #endregion // Constants

        #region Fields

        static readonly object _syncRoot;
        static Nr3DConnexion __instance = null;

        byte[] Data;

        bool _ledOn;
        bool _blinkStop;
        MoveArgs moveArgs;
        ButtonArgs buttonArgs;

        private EventHandler<MoveArgs> _move;
        private EventHandler<ButtonArgs> _button;

        #endregion

        #region Constructor

        /// <summary>
        /// Default constructor.
        /// </summary>
        /// <remarks>
        /// MonitorModeEvent set true, InvokeRequired set true.
        /// </remarks>
        public Nr3DConnexion()
        {
            // Output report template: byte 0 is the report ID 0x04, byte 1 is the LED state (1 on,
            // 0 off).
            Data = new byte[2] { 0x04, 0 };
            moveArgs = new MoveArgs();
            buttonArgs = new ButtonArgs();

            // Construction already enumerates devices through Update. With AutoSelect true, it
            // opens the first matching device.
            MonitorThreadMode = DataMonitorMode.Always;
            UseMainThread = true;
            AutoSelect = true;
            Update();
        }

        #endregion // Constructor

        #region Operations

        /// <summary>
        /// Turn on or turn on 3DConnexion LED
        /// </summary>
        /// <param name="on">Turn on LED</param>
        public void LED(bool on)
        {
            // The requested state is stored even when the device is closed. A blink cycle restores
            // the stored state when it ends.
            _ledOn = on;
            if (!Active)
                return;

            // Reuses the shared Data buffer. The foreground thread and the blink worker both write
            // through it.
            Data[1] = (byte)(on ? 1 : 0);
            WriteReport(Data);
        }

        /// <summary>
        /// Start LED blinking in background thread
        /// </summary>
        /// <param name="blinkInterval">Number of milliseconds for on and off intervals</param>
        /// <param name="blinkCount">Number of blink iterations or infinity when value is -1.</param>
        public void BlinkLED(int blinkInterval, int blinkCount)
        {
            // An interval of 0 stops a running blink after its current on/off cycle. It starts
            // nothing.
            if (blinkInterval == 0)
            {
                _blinkStop = true;
                return;
            }

            if (!Active)
                return;

            // A blink count of -1 repeats until stopped. Any other count decrements to 0. One
            // iteration lasts 2 × blinkInterval. For example, 250 ms × 3 blinks ≈ 1.5 s.
            _blinkStop = false;

            System.Threading.ThreadPool.QueueUserWorkItem(delegate
            {
                try
                {
                    // Captured before blinking, so the LED returns to the state it had when the
                    // blink started.
                    bool __saveLed = _ledOn;
                    while (blinkCount != 0 && !_blinkStop)
                    {
                        LED(true);
                        System.Threading.Thread.Sleep(blinkInterval);
                        LED(false);
                        System.Threading.Thread.Sleep(blinkInterval);
                        if (blinkCount != -1)
                            blinkCount--;
                    }
                    // Exceptions in the worker, for example a device closed mid-blink, are
                    // swallowed. They do not reach the thread pool.
                    LED(__saveLed);
                }
                catch { }
            });
        }
        #endregion // Operations

        #region Override

        /// <see cref="NrHid.DeviceListLoad">NrHid.DeviceListLoad</see>
        protected override void DeviceListLoad()
        {
            // Enumerates without device strings first. Full details are then loaded only for the
            // matching controller, which avoids string requests to every HID device.
            EnumFullMode = false;

            base.DeviceListLoad();

            // filter
            List<NrDevice> list = new List<NrDevice>(listDevices);
            DeviceListClear();
            foreach (NrHidDevice dev in list)
            {
                if (dev.VendorId == VENDOR_ID && dev.ProductId == PRODUCT_ID)
                {
                    LoadDeviceCapabilities(dev, true);
                    AddDevice(dev);
                }
            }
        }

        /// <summary>
        /// Force refill data to components
        /// </summary>
        /// <remarks>
        /// Devices array are refiled, so DeviceCount property are refreshed too.
        /// </remarks>
        public override void Update()
        {
            // Remembers whether the device was open, so re-enumeration does not change that state
            // unless AutoSelect picks a new device.
            bool Active_save = Active;

            // Closes first so the device list is not rebuilt while a handle is open.
            Close();

            base.Update();

            if (AutoSelect && DeviceCount > 0)
            {
                // When the current index is out of range after re-enumeration, the first
                // controller is selected and opened. This happens regardless of the saved Active
                // state.
                if (DeviceIndex < 0 || DeviceIndex >= DeviceCount)
                {
                    DeviceIndex = 0;
                    Open();
                    return;
                }
            }

            Active = Active_save;
        }

        protected override bool DoInputData(byte[] Data, int index, int count)
        {
            if (count != HidDevice.InputReportLength || count != 7)
                return base.DoInputData(Data, index, count);

            // Controller reports: ID 1 carries translation and ID 2 carries rotation, each as
            // three int16 values. ID 3 carries the button bitmap.
            switch (Data[0])
            {
                case 0x01: //translation
                    GetMove(Data, 1, moveArgs.Move);
                    break;

                case 0x02: //rotation
                    GetMove(Data, 1, moveArgs.Rotate);
                    break;

                case 0x03: //button data
                    // Copies 6 bytes after the report ID into buttonArgs.data.
                    Array.Copy(Data, 1, buttonArgs.data, 0, buttonArgs.data.Length);
                    break;


            }
            // Move events fire for reports 1 and 2 only when a handler is attached. Otherwise this
            // method returns false.
            if (_move != null && Data[0] > 0 && Data[0] < 3)
            {
                InvokedCall2(_move, this, moveArgs);
                return true;
            }
            else if (Data[0] == 3)
            {
                ButtonProcessing(buttonArgs);

                if (_button != null)
                {
                    InvokedCall2(_button, this, buttonArgs);
                    return true;
                }
            }


            return false;
        }

        void ButtonProcessing(ButtonArgs arg)
        {/* nothing to do here now */
        }

        protected void InvokedCall2(Delegate eventHandler, params object[] args)
        {
            InvokedCall(eventHandler, args);
        }

        /// <summary>
        /// Decodes t.Length little-endian signed 16-bit values starting at startIndex. For example,
        /// bytes 0x10, 0xFF give 0xFF10, which becomes -240 after the Int16 cast.
        /// </summary>
        void GetMove(Byte[] src, int startIndex, int[] t)
        {
            for (int i = 0; i < t.Length; ++i)
            {
                Int16 k = (Int16)(src[startIndex + i * 2] + (src[startIndex + i * 2 + 1] << 8));
                t[i] = k;
            }
        }
        #endregion // Override

        #region PublicProperties

        bool __singleMoveEvent;
        public bool SingleMoveEvent
        {
            get { return __singleMoveEvent; }
            set { __singleMoveEvent = value; }
        }

        bool __singleButtonEvent;
        public bool SingleButtonEvent
        {
            get { return __singleButtonEvent; }
            set { __singleButtonEvent = value; }
        }

        /// <summary>
        /// Access to OnMove event
        /// </summary>
        /// <remarks>
        /// Add your own event handler. This handler fires when 3DConnexion update move ot rotation data.
        /// </remarks>
        public new event EventHandler<MoveArgs> OnMove
        {
            add
            {
                // With SingleMoveEvent true, adding a handler replaces any previous handlers
                // instead of combining with them.
                if (SingleMoveEvent)
                {
                    _move = value;
                }
                else
                {
                    _move += value;
                }
            }
            remove
            {
                _move -= value;
            }
        }

        /// <summary>
        /// Access to OnButton event
        /// </summary>
        /// <remarks>
        /// Add your own event handler. This handler fires when 3DConnexion button has been pressed.
        /// </remarks>
        public new event EventHandler<ButtonArgs> OnButton
        {
            add
            {
                // With SingleButtonEvent true, adding a handler replaces any previous handlers.
                if (SingleButtonEvent)
                {
                    _button = value;
                }
                else
                {
                    _button += value;
                }
            }
            remove
            {
                _button -= value;
            }
        }

        bool __autoSelect;
        public bool AutoSelect
        {
            get { return __autoSelect; }
            set { __autoSelect = value; }
        }
        #endregion // PublicProperties

        #region Nested declarations
        /// <summary>
        /// 3DConnexion - manipulator's move/rotate operation
        /// </summary>
        /// <remarks>
        /// MoveArgs delivered in <see cref="Nr3DConnexion">Nr3DConnexion</see> event OnMove.
        /// </remarks>
        public class MoveArgs : EventArgs
        {
            /// <summary>
            /// Move values
            /// </summary>
            /// <remarks>
            /// The Move array specifies 3D translation in three orthogonal axis (x, y, z)
            /// </remarks>
            public int[] Move;

            /// <summary>
            /// Rotation values
            /// </summary>
            /// <remarks>
            /// The Rotation array specifies 3D rotation around three orthogonal axis (x, y, z)
            /// </remarks>
            public int[] Rotate;

            /// <summary>
            ///  constructor
            /// </summary>
            public MoveArgs()
            {
                Move = new int[3];
                Rotate = new int[3];
            }
        }

        /// <summary>
        /// Button flags
        /// </summary>
        /// <remarks>
        /// Bits of bitmap correspond to global ids (names) on left side of 3DConnexion manipulator.<br/>
        /// Currently, only predifined hardware buttons are used.<br/>
        /// You can check hardware buttons state by accessors (properties).
        /// </remarks>
        public enum Buttons : int
        {
            /// <summary>
            /// Values are bit positions in the 32-bit button bitmap. Bits 0–7 are in data[0], 8–15
            /// in data[1], 16–23 in data[2] and 24–31 in data[3].
            /// </summary>
            Menu = 0,
            Fit = 1,
            ButtonT = 2,
            ButtonBit3 = 3,
            ButtonR = 4,
            ButtonF = 5,
            ButtonBit6 = 6,
            ButtonBit7 = 7,
            Roll = 8,
            ButtonBit8 = 9,
            ButtonBit10 = 10,
            ButtonBit11 = 11,
            Button1 = 12,
            Button2 = 13,
            Button3 = 14,
            Button4 = 15,
            ButtonBit16 = 16,
            ButtonBit17 = 17,
            ButtonBit18 = 18,
            ButtonBit19 = 19,
            ButtonBit20 = 20,
            ButtonBit21 = 21,
            Esc = 22,
            Alt = 23,
            Shift = 24,
            Ctrl = 25,
            Rottate = 26,
        }


        public class ButtonArgs : EventArgs
        {
            /// <summary>Raw data from 3DConnexion device</summary>
            /// <remarks>Value contains masks from <see cref="Nr3DConnexion.Buttons"/> enumeration.</remarks>
            public byte[] data;

            /// <summary>Button: Menu, Left (., .)</summary>
            public bool Menu
            {
                get { return (data[0] & (1 << (int)Nr3DConnexion.Buttons.Menu)) != 0; }
            }

            /// <summary>Button: Fit</summary>
            public bool Fit
            {
                get { return (data[0] & (1 << (int)Nr3DConnexion.Buttons.Fit)) != 0; }
            }

            /// <summary>Button: T</summary>
            public bool ButtonT
            {
                get { return (data[0] & (1 << (int)Nr3DConnexion.Buttons.ButtonT)) != 0; }
            }

            /// <summary>Button: R</summary>
            public bool ButtonR
            {
                get { return (data[0] & (1 << (int)Nr3DConnexion.Buttons.ButtonR)) != 0; }
            }

            /// <summary>Button: F</summary>
            public bool ButtonF
            {
                get { return (data[0] & (1 << (int)Nr3DConnexion.Buttons.ButtonF)) != 0; }
            }

            /// <summary>Button: Roll</summary>
            public bool Roll
            {
                // In C#, subtraction binds tighter than a shift, so this is 1 << (8 - 8). Roll is
                // therefore bit 0 of data[1].
                get { return (data[1] & (1 << (int)Nr3DConnexion.Buttons.Roll - 8)) != 0; }
            }

            /// <summary>Button: 1</summary>
            public bool Button1
            {
                get { return (data[1] & (1 << (int)Nr3DConnexion.Buttons.Button1 - 8)) != 0; }
            }

            /// <summary>Button: 2</summary>
            public bool Button2
            {
                get { return (data[1] & (1 << (int)Nr3DConnexion.Buttons.Button2 - 8)) != 0; }
            }

            /// <summary>Button: 3</summary>
            public bool Button3
            {
                get { return (data[1] & (1 << (int)Nr3DConnexion.Buttons.Button3 - 8)) != 0; }
            }

            /// <summary>Button: 4</summary>
            public bool Button4
            {
                get { return (data[1] & (1 << (int)Nr3DConnexion.Buttons.Button4 - 8)) != 0; }
            }

            /// <summary>Button: Esc</summary>
            public bool Esc
            {
                // Esc is 22, so this tests bit 6 (22 - 16) of data[2].
                get { return (data[2] & (1 << (int)Nr3DConnexion.Buttons.Esc - 16)) != 0; }
            }


            /// <summary>Button: Alt</summary>
            public bool Alt
            {
                get { return (data[2] & (1 << (int)Nr3DConnexion.Buttons.Alt - 16)) != 0; }
            }

            /// <summary>Button: Shift</summary>
            public bool Shift
            {
                // Shift is 24, so this tests bit 0 of data[3].
                get { return (data[3] & (1 << (int)Nr3DConnexion.Buttons.Shift - 24)) != 0; }
            }

            /// <summary>Button: Ctrl</summary>
            public bool Ctrl
            {
                get { return (data[3] & (1 << (int)Nr3DConnexion.Buttons.Ctrl - 24)) != 0; }
            }



            /// <summary>Button: Rottate</summary>
            public bool Rottate
            {
                get { return (data[3] & (1 << (int)Nr3DConnexion.Buttons.Rottate - 24)) != 0; }
            }



            /// <summary>
            /// Total button info
            /// </summary>
            /// <returns>4 bytes, where set bits specifies pushed buttons</returns>
            public UInt32 GetBits()
            {
                // Combines the first four bytes little-endian. For example, data {0x01, 0x10, 0,
                // 0} gives 0x00001001, which means Menu (bit 0) and Button1 (bit 12).
                return (UInt32)(data[0] + (data[1] << 8) + (data[2] << 16) + (data[3] << 24));
            }

            /// <summary>
            /// Check bit value
            /// </summary>
            /// <param name="idBit">one of bit identifier</param>
            /// <returns>true, when button idBit are pushed</returns>
            public bool IsButton(Nr3DConnexion.Buttons idBit)
            {
                // Tests one bit of GetBits. All Buttons values are below 32, so the shift stays
                // inside the uint.
                return (((uint)1 << (int)idBit) & GetBits()) != 0;
            }

            /// <summary>
            /// Constructor
            /// </summary>
            public ButtonArgs()
            {
                // Six bytes match the payload after the report ID in a 7-byte button report. Only
                // the first four are decoded as buttons.
                data = new byte[6];
            }
        }


        #region Single object
        static Nr3DConnexion()
        {
            _syncRoot = new object();
        }
        /// <summary>
        /// Single shared instance
        /// </summary>
        /// <remarks>
        /// As default, object has set AutoSelect property to true.
        /// </remarks>
        public static Nr3DConnexion Instance
        {
            get
            {
                // Once created, the instance is returned without taking the lock.
                if (__instance != null)
                    return __instance;

                Monitor.Enter(_syncRoot);
                // The instance is created on first access. Its constructor enumerates devices and
                // may open the controller.
                Nr3DConnexion tmp = __instance ?? new Nr3DConnexion();
                Interlocked.Exchange<Nr3DConnexion>(ref __instance, tmp);
                Monitor.Exit(_syncRoot);

                return __instance;
            }
        }
        #endregion // Single object
        #endregion // Nested declarations

    }

}
