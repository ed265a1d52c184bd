/*
 * Queries or activates the license by calling the provider's dNe under its shared lock, then marks
 * the host's primary, backup and fallback records. The query methods clear the static LastResult
 * first and return the text that the call leaves there; the return value of dNe is ignored.
 * TryActivate reports success only when dNe returns non-null. The two Reject methods show a
 * message from LicenseGuard.MVe and return false.
 */
using App.Licensing.Crypto;
using App.Licensing.State;
using App.Licensing2;
using App.Diagnostics;
using fe;
using System.Reflection;
using OEe;
using OKe;
using System;

namespace App.Licensing.State {
  internal class LicenseState {
    static LicenseState() {
      if(LicenseGuard.dSe(Convert.ToBase64String(typeof(LicenseState).Assembly.GetName().GetPublicKeyToken()), "lae") != "fUAyW0CTVe7I0XPvFQJfobmDkO+PP/8jw8oAV3lWCrM=") {
        while(true) {
          LicenseGuard.ce4DmfsmSrOT856tDgfrkMb();
        }
      }
      TraceHelper.Reset();
      // Reset again under the lock before each query, so a query never returns text from an
      // earlier one.
      LastResult = "";
    }
    public LicenseState() {
      TraceHelper.Reset();
    }
    internal static string LastResult;
    public static bool RejectFirstCheck() {
      KeyTokenLicenseProvider.ShowMessage(LicenseGuard.MVe(13678));
      return (false);
    }
    public static bool RejectSecondCheck() {
      KeyTokenLicenseProvider.ShowMessage(LicenseGuard.MVe(13810));
      return (false);
    }
    public static string GetLicenseState() {
      string result;
      lock(KeyTokenLicenseProvider.jWe) {
        LastResult = "";
        // The result is read from LastResult afterwards, not from this call's return value.
        new KeyTokenLicenseProvider().dNe(null, typeof(LicenseState), null, true, false, true, false, "", "", null, false, false, false);
        // GetHost takes jWe again; Monitor locks are reentrant, so this does not deadlock on the
        // same thread.
        One.GetHost().SetPrimaryRecord(ActivationRecord.Queried);
        One.GetHost().SetBackupRecord(ActivationRecord.Queried);
        One.GetHost().SetFallbackRecord(ActivationRecord.Queried);
        result = LastResult;
      }
      return result;
    }
    public static string GetLicenseStateWithOptions(bool option1, bool option2, bool option3, bool option4, bool option5, bool option6) {
      string result;
      lock(KeyTokenLicenseProvider.jWe) {
        LastResult = "";
        // Same as GetLicenseState, except that dle combines the six booleans into the string
        // passed in place of the empty one.
        new KeyTokenLicenseProvider().dNe(null, typeof(LicenseState), null, true, false, true, false, KeyTokenLicenseProvider.dle(option1, option2, option3, option4, option5, option6), "", null, false, false, false);
        One.GetHost().SetPrimaryRecord(ActivationRecord.Queried);
        One.GetHost().SetBackupRecord(ActivationRecord.Queried);
        One.GetHost().SetFallbackRecord(ActivationRecord.Queried);
        result = LastResult;
      }
      return result;
    }
    /// <summary>
    /// The key goes in the first string slot. Only a non-null result marks all three records
    /// Activated; a null result leaves them unchanged.
    /// </summary>
    public static bool TryActivate(string key) {
      bool result;
      lock(KeyTokenLicenseProvider.jWe) {
        if(new KeyTokenLicenseProvider().dNe(null, typeof(LicenseState), null, true, false, false, true, key, "", null, false, false, false) != null) {
          One.GetHost().SetPrimaryRecord(ActivationRecord.Activated);
          One.GetHost().SetBackupRecord(ActivationRecord.Activated);
          One.GetHost().SetFallbackRecord(ActivationRecord.Activated);
          result = true;
        } else {
          result = false;
        }
      }
      return result;
    }
  }
}
