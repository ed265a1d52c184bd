/*
 * Runs license checks through ComponentLicenseProvider.WKe and reports their outcome. Every check
 * holds ComponentLicenseProvider.StateLock. The state collectors clear the static Result, make the
 * call, and mark the current license as Checked, then return Result. ValidateKey marks the license
 * as Valid only when the call returns non-null. The report methods show a stored message and
 * always return false.
 */
using System;
using De;
using Licensing;
using Monitoring;
using Resources;

namespace Guard
{
    internal class LicenseChecker
    {
        /// <summary>
        /// Shared text returned by the collectors; only meaningful while StateLock is held.
        /// </summary>
        internal static String Result = "";

        public static bool ReportFailure()
        {
            // Returns false so callers can show the message and fail the check in one expression.
            ComponentLicenseProvider.ShowMessage(KeyChecker.ReadDecryptedString(13678));
            return false;
        }

        public static bool ReportDenial()
        {
            ComponentLicenseProvider.ShowMessage(KeyChecker.ReadDecryptedString(13810));
            return false;
        }

        public static string CollectState()
        {
            lock (ComponentLicenseProvider.StateLock)
            {
                Result = "";
                new ComponentLicenseProvider().WKe(null, typeof(LicenseChecker), null, true, false, true, false, "", "", null, false, false, false);
                LicenseController.GetCurrentLicense().CTe(LicenseStatus.Checked);
                LicenseController.GetCurrentLicense().Cpe(LicenseStatus.Checked);
                LicenseController.GetCurrentLicense().Cne(LicenseStatus.Checked);
                return Result;
            }
        }

        public static string CollectStateWithFlags(bool option1, bool option2, bool option3, bool option4, bool option5, bool option6)
        {
            lock (ComponentLicenseProvider.StateLock)
            {
                Result = "";
                // The six flags only shape the fingerprint, which then takes the slot that
                // ValidateKey uses for the key.
                string fingerprint = ComponentLicenseProvider.GetFingerprint(option1, option2, option3, option4, option5, option6);
                new ComponentLicenseProvider().WKe(null, typeof(LicenseChecker), null, true, false, true, false, fingerprint, "", null, false, false, false);
                LicenseController.GetCurrentLicense().CTe(LicenseStatus.Checked);
                LicenseController.GetCurrentLicense().Cpe(LicenseStatus.Checked);
                LicenseController.GetCurrentLicense().Cne(LicenseStatus.Checked);
                return Result;
            }
        }

        public static bool ValidateKey(string key)
        {
            lock (ComponentLicenseProvider.StateLock)
            {
                // The same call form as the collectors, except for the seventh flag and the key; a
                // non-null result means the key was accepted.
                if (new ComponentLicenseProvider().WKe(null, typeof(LicenseChecker), null, true, false, false, true, key, "", null, false, false, false) != null)
                {
                    LicenseController.GetCurrentLicense().CTe(LicenseStatus.Valid);
                    LicenseController.GetCurrentLicense().Cpe(LicenseStatus.Valid);
                    LicenseController.GetCurrentLicense().Cne(LicenseStatus.Valid);
                    return true;
                }
                // On rejection the license status is left unchanged.
                return false;
            }
        }
    }
}
