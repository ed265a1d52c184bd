/*
 * Holds the identity and HID capabilities of one device: handle, VID/PID attributes, top-level
 * caps, button and value caps for input, output and feature reports, serial number and
 * preparsed-data pointer. The ref-returning internal properties expose the fields themselves, so a
 * call such as HidD_GetAttributes(handle, ref device.Attributes) writes straight into this object,
 * while the public properties only read. The constructor taking an NrDevice copies its naming and
 * registry fields and sets attributes.Size, which HidD_GetAttributes needs before it is called.
 */
using System;
using DrateNix.nrCommLib.Hid;

namespace DrateNix.nrCommLib.Hid
{
    /// <summary>
    /// Represents a HID device.
    /// </summary>
    [System.ComponentModel.LicenseProvider(typeof(global::Licensing.DecryptingLicenseProvider))]
    public class NrHidDevice : NrDevice
    {
        #region Members
        /// <summary>
        /// Device handle.
        /// </summary>
        internal IntPtr handle;
        /// <summary>
        /// HID attributes (VID, PID, and Version number).
        /// </summary>
        internal HidAttributes attributes;
        /// <summary>
        /// HID capabilities.
        /// </summary>
        internal HidCaps capabilities;
        /// <summary>
        /// Input buttons.
        /// </summary>
        internal HIDP_BUTTON_CAPS[] inputButtons;
        /// <summary>
        /// Input values.
        /// </summary>
        internal HIDP_VALUE_CAPS[] inputValues;
        /// <summary>
        /// Output buttons.
        /// </summary>
        internal HIDP_BUTTON_CAPS[] outputButtons;
        /// <summary>
        /// Output values.
        /// </summary>
        internal HIDP_VALUE_CAPS[] outputValues;
        /// <summary>
        /// Feature buttons.
        /// </summary>
        internal HIDP_BUTTON_CAPS[] featureButtons;
        /// <summary>
        /// Feature values.
        /// </summary>
        internal HIDP_VALUE_CAPS[] featureValues;
        /// <summary>
        /// Device serial number.
        /// </summary>
        private string serialNumber;
        /// <summary>
        /// Preparsed data of the open device (HidD_GetPreparsedData).
        /// </summary>
        internal IntPtr PreparsedData;
        /// <summary>
        /// Returns a reference to the field rather than a copy, so passing ref device.Attributes to
        /// HidD_GetAttributes fills this object's struct in place; an ordinary property could not
        /// be passed by ref at all.
        /// </summary>
        internal ref HidAttributes Attributes { get { return ref attributes; } }
        /// <summary>
        /// Same in-place access for HidP_GetCaps, which fills the caps struct that UsagePage, Usage
        /// and the report-length properties read.
        /// </summary>
        internal ref HidCaps Capabilities { get { return ref capabilities; } }
        /// <summary>
        /// For the caps arrays the ref lets a caller swap in a new array, e.g. a
        /// HIDP_BUTTON_CAPS[n] sized from HidCaps.NumberInputButtonCaps, and the field itself
        /// changes.
        /// </summary>
        internal ref HIDP_BUTTON_CAPS[] ButtonCapsInput { get { return ref inputButtons; } }
        internal ref HIDP_VALUE_CAPS[] ValueCapsInput { get { return ref inputValues; } }
        internal ref HIDP_BUTTON_CAPS[] ButtonCapsOutput { get { return ref outputButtons; } }
        internal ref HIDP_VALUE_CAPS[] ValueCapsOutput { get { return ref outputValues; } }
        internal ref HIDP_BUTTON_CAPS[] ButtonCapsFeature { get { return ref featureButtons; } }
        internal ref HIDP_VALUE_CAPS[] ValueCapsFeature { get { return ref featureValues; } }
        #endregion

        #region Constructors

        /// <summary>
        /// Same key check and license validation as HidApi, run once before the first instance or
        /// static access.
        /// </summary>
        static NrHidDevice()
        {
            // Mismatch against the fixed expected string sends the initializer into the endless
            // Halt loop below.
            if (global::ResourceStrings.KeyChecker.ComputeHash(Convert.ToBase64String(typeof(NrHidDevice).Assembly.GetName().GetPublicKeyToken()), "ie") != "G8Rg21xtyHPWsaPU/d1E2nucvygZ5CNQb3j+vHwxzKA=")
            {
                while (true)
                {
                    global::ResourceStrings.KeyChecker.Halt();
                }
            }
            // A LicenseException here becomes TypeInitializationException, and no NrHidDevice can
            // then be created.
            System.ComponentModel.LicenseManager.Validate(typeof(NrHidDevice));
        }

        /// <summary>
        /// Creates an instance of the NrHidDevice.
        /// </summary>
        public NrHidDevice() : base()
        {
            // Runs before any field of this object is set.
            Common.Helpers.Execute();
            // HidAttributes and HidCaps are structs, so these assignments zero every field;
            // VendorId, ProductId and the report lengths read 0 until the native calls fill them.
            this.attributes = new HidAttributes();
            this.capabilities = new HidCaps();
            // Every caps array starts empty rather than null, so the public array properties can
            // be enumerated before capabilities are read.
            this.inputButtons = new HIDP_BUTTON_CAPS[0];
            this.inputValues = new HIDP_VALUE_CAPS[0];
            this.outputButtons = new HIDP_BUTTON_CAPS[0];
            this.outputValues = new HIDP_VALUE_CAPS[0];
            this.featureButtons = new HIDP_BUTTON_CAPS[0];
            this.featureValues = new HIDP_VALUE_CAPS[0];
        }

        /// <summary>
        /// Create an instance of the HidDevice.
        /// </summary>
        /// <param name="deviceBase">Base of the device</param>
        public NrHidDevice(NrDevice deviceBase)
            : base()
        {
            Common.Helpers.Execute();
            this.attributes = new HidAttributes();
            this.capabilities = new HidCaps();
            this.inputButtons = new HIDP_BUTTON_CAPS[0];
            this.inputValues = new HIDP_VALUE_CAPS[0];
            this.outputButtons = new HIDP_BUTTON_CAPS[0];
            this.outputValues = new HIDP_VALUE_CAPS[0];
            this.featureButtons = new HIDP_BUTTON_CAPS[0];
            this.featureValues = new HIDP_VALUE_CAPS[0];
            // A null deviceBase is accepted: the caps fields are still initialised and only the
            // copying of names is skipped.
            if (null != deviceBase)
            {
                // Fields are copied one by one, so a field added to NrDevice is carried over only
                // if it is also added to this list.
                this.NameFriendly = deviceBase.NameFriendly;
                this.NamePdo = deviceBase.NamePdo;
                this.NameDeviceDos = deviceBase.NameDeviceDos;
                this.NameSymbolic = deviceBase.NameSymbolic;
                this.RegKey = deviceBase.RegKey;
                this.Description = deviceBase.Description;
                this.Service = deviceBase.Service;
                this.Driver = deviceBase.Driver;
                this.InstanceId = deviceBase.InstanceId;
                this.BusRelations = deviceBase.BusRelations;
                this.PortName = deviceBase.PortName;
                this.Manufacturer = deviceBase.Manufacturer;
                this.DevInst = deviceBase.DevInst;
            }
            // Marshal.SizeOf measures the unmanaged layout: uint (4) plus three ushorts (6) is 10
            // bytes, padded to 12 for 4-byte alignment. Only this constructor sets Size; after the
            // parameterless one it stays 0.
            this.attributes.Size = (uint)System.Runtime.InteropServices.Marshal.SizeOf(this.attributes);
        } 
        #endregion

        #region Public properties
        /// <summary>
        /// Vendor ID
        /// </summary>
        public UInt16 VendorId
        {
            get
            {
                // 0 until attributes has been filled through the Attributes ref property.
                return attributes.VendorID;
            }
        }
        /// <summary>
        /// Product ID
        /// </summary>
        public UInt16 ProductId
        {
            get
            {
                // Also 0 until attributes has been filled.
                return attributes.ProductID;
            }
        }
        /// <summary>
        /// Version
        /// </summary>
        public UInt16 Version
        {
            get
            {
                return attributes.VersionNumber;
            }
        }
        /// <summary>
        /// Usage page
        /// </summary>
        public USAGE_PAGE UsagePage
        {
            get
            {
                // Read from the top-level caps; before HidP_GetCaps fills them this is
                // default(USAGE_PAGE), the value 0.
                return capabilities.UsagePage;
            }
        }
        /// <summary>
        /// Usage
        /// </summary>
        public UInt16 Usage
        {
            get
            {
                // Interpret together with UsagePage, since usage IDs repeat across pages.
                return capabilities.Usage;
            }
        }
        /// <summary>
        /// Input buttons
        /// </summary>
        public HIDP_BUTTON_CAPS[] InputButtons
        {
            get
            {
                // Returns the stored array itself, so writing an element through this property
                // changes the device's caps; replacing the whole array goes through
                // ButtonCapsInput.
                return this.inputButtons;
            }
        }
        /// <summary>
        /// Input values
        /// </summary>
        public HIDP_VALUE_CAPS[] InputValues
        {
            get
            {
                return this.inputValues;
            }
        }
        /// <summary>
        /// Output buttons
        /// </summary>
        public HIDP_BUTTON_CAPS[] OutputButtons
        {
            get
            {
                return this.outputButtons;
            }
        }
        /// <summary>
        /// Output values
        /// </summary>
        public HIDP_VALUE_CAPS[] OutputValues
        {
            get
            {
                return this.outputValues;
            }
        }
        /// <summary>
        /// Feature buttons
        /// </summary>
        public HIDP_BUTTON_CAPS[] FeatureButtons
        {
            get
            {
                return this.featureButtons;
            }
        }
        /// <summary>
        /// Feature values
        /// </summary>
        public HIDP_VALUE_CAPS[] FeatureValues
        {
            get
            {
                return this.featureValues;
            }
        }
        /// <summary>
        /// Output report length
        /// </summary>
        public int OutputReportLength
        {
            get
            {
                // Widens the ushort to int; per the HidCaps field comment the length counts the
                // report ID byte, matching the buffer HidD_SetOutputReport takes.
                return capabilities.OutputReportByteLength;
            }
        }
        /// <summary>
        /// Input report length
        /// </summary>
        public int InputReportLength
        {
            get
            {
                // Includes the report ID byte, so this is the buffer length for
                // HidD_GetInputReport.
                return capabilities.InputReportByteLength;
            }
        }
        /// <summary>
        /// Feature report length
        /// </summary>
        public int FeatureReportLength
        {
            get
            {
                // Includes the report ID byte, the buffer length for HidD_GetFeature and
                // HidD_SetFeature.
                return capabilities.FeatureReportByteLength;
            }
        }
        /// <summary>
        /// Serial number string
        /// </summary>
        public String SerialNumber
        {
            get
            {
                // Null until assigned, because neither constructor sets it.
                return serialNumber;
            }
            // Only code inside this assembly can assign the serial number.
            internal set
            {
                serialNumber = value;
            }
        } 
        #endregion
    }
}
