/*
 * Configurable packet processor: callers supply the matcher list and the timeout that
 * NrDataProtocol uses.
 */
namespace DrateNix.nrCommLib
{
    using System.Collections.Generic;
    using System.Drawing;
    using System.ComponentModel;
    using DrateNix.nrCommLib.Protocols;
    using System.Runtime.CompilerServices;

    [Description("Custom protocol")]
    [ToolboxItem(true)]
    [ToolboxBitmap(typeof(NrDataProcessor), "Resources.nrDataProc.bmp")]
    [LicenseProvider(typeof(Licensing.DecryptingLicenseProvider))]
    public class NrDataProcessor : NrDataProtocol
    {
        static NrDataProcessor()
        {
            LicenseManager.Validate(typeof(NrDataProcessor));
        }

        public List<NrDataPacket> Packets
        {
            get { return fPackets; }
            set
            {
                // The new items are copied into the existing list because the base class holds
                // that instance. Assigning the same list is skipped, since Clear would otherwise
                // empty it before AddRange.
                if (ReferenceEquals(value, fPackets))
                    return;
                fPackets.Clear();
                fPackets.AddRange(value);
            }
        }

        public uint Timeout
        {
            get { return defaultTimeout; }
            set { defaultTimeout = value; }
        }
    }
}
