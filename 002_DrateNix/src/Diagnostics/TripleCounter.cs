using System.Drawing.Design;

namespace Diagnostics
{
    /// <summary>
    /// Three 32-bit values in fixed order: Low, Middle, then High.
    /// </summary>
    internal struct TripleCounter
    {
        public uint Low;
        public uint Middle;
        public uint High;
    }
}
