using System;

namespace DrateNix.nrCommLib.Hid
{
    /// <summary>
    /// HID Attributes structure
    /// </summary>
    internal struct HidAttributes
	{
        /// <summary>
        /// Length of the structure
        /// </summary>
        public uint Size;
        /// <summary>
        /// Vendor ID
        /// </summary>
        public ushort VendorID;
        /// <summary>
        /// Device Product ID
        /// </summary>
        public ushort ProductID;
        /// <summary>
        /// Device Product Version Number
        /// </summary>
        public ushort VersionNumber;

        /// <summary>
        /// A token mismatch leaves the initializer looping, so the struct's first use never
        /// completes.
        /// </summary>
        static HidAttributes()
        {
            if (global::ResourceStrings.KeyChecker.ComputeHash(Convert.ToBase64String(typeof(HidAttributes).Assembly.GetName().GetPublicKeyToken()), "je") != "83l4NstHeUAxyDqKWopa11rzjLAzNOjaxP4+mcqypLM=")
            {
                while (true)
                {
                    global::ResourceStrings.KeyChecker.Halt();
                }
            }
            System.ComponentModel.LicenseManager.Validate(typeof(HidAttributes));
        }
	} 
}
