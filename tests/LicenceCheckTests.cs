using System.Threading;
using DrateNix.nrCommLib;
using Xunit;

namespace Tests
{
    public class LicenceCheckTests
    {
        // This build carries no licence and is not signed with the maker's key, so the first use of
        // a licensed component must not get through: its guards loop for ever. A build in which
        // this use finishes has lost the check.
        [Fact]
        public void FirstUseOfALicensedComponentDoesNotGetThroughTheCheck()
        {
            object created = null;
            var thread = new Thread(() => created = new NrComm()) { IsBackground = true };
            thread.Start();
            Assert.False(thread.Join(5000));
            Assert.Null(created);
        }
    }
}
