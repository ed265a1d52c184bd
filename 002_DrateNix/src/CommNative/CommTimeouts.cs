using System.Diagnostics.CodeAnalysis;
using DrateNix.nrCommLib;
using System.Windows.Forms;

namespace CommNative
{
    /// <summary>
    /// The Win32 COMMTIMEOUTS: the read and write timeouts of a serial port, in milliseconds.
    /// </summary>
    internal struct CommTimeouts
    {
        public uint ReadIntervalTimeout;
        public uint ReadTotalTimeoutMultiplier;
        public uint ReadTotalTimeoutConstant;
        public uint WriteTotalTimeoutMultiplier;
        public uint WriteTotalTimeoutConstant;
    }
}
