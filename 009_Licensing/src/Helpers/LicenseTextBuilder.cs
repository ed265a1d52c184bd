using System.Threading;

namespace Helpers
{
    internal class LicenseTextBuilder
    {
        /// <summary>
        /// Fingerprint calls are serialized on HashSyncRoot. The flags are forwarded in the order
        /// 1, 3, 4, 2, 5, 6, not the parameter order.
        /// </summary>
        public static string BuildLicenseText(bool option1, bool option2, bool option3, bool option4, bool option5, bool option6)
        {
            object owner;
            string result;
            Monitor.Enter(owner = Licensing.ActivationLicenseProvider.HashSyncRoot);
            try
            {
                result = Licensing.ActivationLicenseProvider.ComputeFingerprint(option1, option3, option4, option2, option5, option6);
            }
            finally
            {
                Monitor.Exit(owner);
            }
            return result;
        }

        public LicenseTextBuilder()
        {
        }
    }
}
