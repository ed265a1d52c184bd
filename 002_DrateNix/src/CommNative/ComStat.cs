using System.Drawing.Design;

namespace CommNative
{
    /// <summary>
    /// The Win32 COMSTAT: the status flags, then the byte counts of the input and output queues.
    /// </summary>
    internal struct ComStat
    {
        public uint Flags;
        public uint InQueue;
        public uint OutQueue;
    }
}
