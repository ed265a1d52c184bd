using System;
using System.ComponentModel;
using System.Drawing.Design;

namespace CommNative
{
    /// <summary>
    /// The Win32 COMMCONFIG. It embeds the Dcb by value, so any change to that struct shifts
    /// ProviderSubType and everything after it.
    /// </summary>
    internal struct CommConfig
    {
        public uint Size;
        public ushort Version;
        public ushort Reserved;
        public Dcb Dcb;
        public uint ProviderSubType;
        public uint ProviderOffset;
        public uint ProviderSize;
        public nint ProviderData;
    }
}
