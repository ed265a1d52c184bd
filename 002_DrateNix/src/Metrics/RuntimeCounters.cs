using System.Diagnostics.CodeAnalysis;
using DrateNix.nrCommLib;
using System.Windows.Forms;

namespace Metrics
{
    /// <summary>
    /// Five unsigned 32-bit counters kept in declaration order; the names carry no further meaning.
    /// </summary>
    internal struct RuntimeCounters
    {
        public uint First;
        public uint Second;
        public uint Third;
        public uint Fourth;
        public uint Fifth;
    }
}
