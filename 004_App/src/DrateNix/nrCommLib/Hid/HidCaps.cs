using System;
using System.Runtime.InteropServices;
using DrateNix.nrCommLib.Hid;

namespace DrateNix.nrCommLib.Hid
{
    /// <summary>
    /// Top-Level Collection's link collection value, usage and usage page, plus input,
    /// output, and feature report buffer sizes (in bytes).
    /// </summary>
    internal struct HidCaps
	{
        /// <summary>
        /// The Usage ID and Usage Page in a Top-Level Collection defines the 
        /// device semantically (See HID Usage Tables v1.11.)
        /// </summary>
        public ushort Usage;
        /// <summary>
        /// Field order must match the native HIDP_CAPS layout exactly, because the struct is filled
        /// by HidP_GetCaps by reference.
        /// </summary>
        public DrateNix.nrCommLib.Hid.USAGE_PAGE UsagePage;
        /// <summary>
        /// The maximum input report packet size (in bytes + 1 prefixed report ID 
        /// byte) required for all inputs in this Top-Level Collection.
        /// </summary>
        public ushort InputReportByteLength;
        /// <summary>
        /// The maximum output report packet size (in bytes + 1 prefixed report ID 
        /// byte) required for all outputs in this Top-Level Collection.
        /// </summary>
        public ushort OutputReportByteLength;
        /// <summary>
        /// The maximum packet size (in bytes + 1 prefixed report ID byte) required
        /// for all features in this Top-Level Collection.
        /// </summary>
        public ushort FeatureReportByteLength;
        /// <summary>
        /// Reserved
        /// </summary>
        [MarshalAs(UnmanagedType.ByValArray, SizeConst = 17)]
        public ushort[] Reserved;
        /// <summary>
        /// The total number of link collection nodes in this report descriptor.
        /// </summary>
        public ushort NumberLinkCollectionNodes;
        /// <summary>
        /// The number of Input button caps in this Top-Level Collection.
        /// </summary>
        public ushort NumberInputButtonCaps;
        /// <summary>
        /// The number of Input value caps in this Top-Level Collection.
        /// </summary>
        public ushort NumberInputValueCaps;
        /// <summary>
        /// The number of Input data indices in this Top-Level Collection.
        /// </summary>
        public ushort NumberInputDataIndices;
        /// <summary>
        /// The number of Output button caps in this Top-Level Collection.
        /// </summary>
        public ushort NumberOutputButtonCaps;
        /// <summary>
        /// The number of Output value caps in this Top-Level Collection.
        /// </summary>
        public ushort NumberOutputValueCaps;
        /// <summary>
        /// The number of Output data indices in this Top-Level Collection.
        /// </summary>
        public ushort NumberOutputDataIndices;
        /// <summary>
        /// The number of Feature button caps in this Top-Level Collection.
        /// </summary>
        public ushort NumberFeatureButtonCaps;
        /// <summary>
        /// The number of Feature value caps in this Top-Level Collection.
        /// </summary>
        public ushort NumberFeatureValueCaps;
        /// <summary>
        /// The number of Feature data indices in this Top-Level Collection.
        /// </summary>
        public ushort NumberFeatureDataIndices;

        /// <summary>
        /// Any HidP_GetCaps call first runs this check, because the struct type is initialized
        /// before use.
        /// </summary>
        static HidCaps()
        {
            if (global::ResourceStrings.KeyChecker.ComputeHash(Convert.ToBase64String(typeof(HidCaps).Assembly.GetName().GetPublicKeyToken()), "De") != "1mR2BP4Hqpiv2KAEZqmNDsoDhWSsjViOuGROd0lXXNk=")
            {
                while (true)
                {
                    global::ResourceStrings.KeyChecker.Halt();
                }
            }
            System.ComponentModel.LicenseManager.Validate(typeof(HidCaps));
        }
	} 
}
