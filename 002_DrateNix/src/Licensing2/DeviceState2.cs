using System.Drawing.Design;
using System.Diagnostics.CodeAnalysis;
using System;
using System.Drawing.Imaging;

namespace Licensing2
{
    /// <summary>
    /// Field order and widths form the layout; reordering or resizing any field changes every later
    /// offset.
    /// </summary>
    internal struct DeviceState2
    {
        public uint Tag;
        public uint Serial;
        public qe.DcbFlags Mode;
        public ushort Flags;
        public ushort Revision;
        public ushort Port;
        public byte StatusA;
        public byte StatusB;
        public byte StatusC;
        public byte StatusD;
        public byte StatusE;
        public byte StatusF;
        public byte StatusG;
        public byte StatusH;
        public ushort Checksum;
    }
}
