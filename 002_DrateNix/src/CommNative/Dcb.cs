using System.Drawing.Design;
using System.Diagnostics.CodeAnalysis;
using System;
using System.Drawing.Imaging;

namespace CommNative
{
    /// <summary>
    /// The Win32 DCB, the settings of a serial port.
    /// Field order and widths form the layout; reordering or resizing any field changes every later
    /// offset.
    /// </summary>
    internal struct Dcb
    {
        public uint Length;
        public uint BaudRate;
        public DcbFlags Flags;
        public ushort Reserved;
        public ushort XonLim;
        public ushort XoffLim;
        public byte ByteSize;
        public byte Parity;
        public byte StopBits;
        public byte XonChar;
        public byte XoffChar;
        public byte ErrorChar;
        public byte EofChar;
        public byte EvtChar;
        public ushort Reserved1;
    }
}
