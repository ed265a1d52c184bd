using System;
using System.ComponentModel;
using System.Drawing.Design;

namespace Native
{
    /// <summary>
    /// Embeds DeviceState2 by value, so any change to that struct shifts StartTime and everything
    /// after it.
    /// </summary>
    internal struct ProcessInfo
    {
        public uint Identifier;
        public ushort Version;
        public ushort Category;
        public Licensing2.DeviceState2 Device;
        public uint StartTime;
        public uint EndTime;
        public uint ElapsedTime;
        public nint Handle;
    }
}
