/*
 * Serializes calls that build the current license key by holding
 * DecryptingLicenseProvider.SyncRoot around each one.
 */
using System;

namespace Utilities2
{
    internal class ThreadSafeFormatter
    {
        public static string FormatLocked(bool option1, bool option2, bool option3, bool option4, bool option5, bool option6)
        {
            // The lock makes concurrent callers run BuildCurrentLicenseKey one at a time. The
            // arguments do not pass straight through: option2 goes fourth, and option3 and option4
            // move forward to second and third.
            lock(Licensing.DecryptingLicenseProvider.SyncRoot)
            {
                return Licensing.DecryptingLicenseProvider.BuildCurrentLicenseKey(option1, option3, option4, option2, option5, option6);
            }
        }

        public ThreadSafeFormatter()
        {
            Utilities.Coordinator.Initialize();
        }

        static ThreadSafeFormatter()
        {
            if (ResourceStrings.KeyChecker.ComputeHash(Convert.ToBase64String(typeof(ThreadSafeFormatter).Assembly.GetName().GetPublicKeyToken()), "6e") != "a2pt5tSzzcDUQrxqGcOaK/3OXkSqa3BRUyRjbtD5mxc=")
                while (true)
                    ResourceStrings.KeyChecker.Halt();
        }
    }
}
