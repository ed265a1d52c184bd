/*
 * Holds one log record's detail level and message, plus an IsHandled flag that handlers can set;
 * the static constructor validates the type's license on first use.
 */
using System;
using System.ComponentModel;

namespace DrateNix.nrCommLib
{
    [LicenseProvider(typeof(Licensing.DecryptingLicenseProvider))]
    public class LogRecordEventArgs: EventArgs
    {
        public DetailLevel Level;
        public string Message;
        public bool IsHandled;

        public LogRecordEventArgs()
        {
        }

        static LogRecordEventArgs()
        {
            LicenseManager.Validate(typeof(LogRecordEventArgs));
        }

    }
}
