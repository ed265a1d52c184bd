/*
 * Static shortcuts into the shared license state: each call asks
 * LicenseState.LicenseStatus.GetLicense() afresh and returns the whole state or its
 * PrimaryLicense.
 */
namespace Licensing.Access
{
    internal static class LicenseProvider2
    {
        #region Static Properties
        public static Licensing.LicenseState2 GetLicenseState()
        {
            return LicenseState.LicenseStatus.GetLicense();
        }
        
        public static De.ActionKind GetPrimaryLicense()
        {
            return LicenseState.LicenseStatus.GetLicense().PrimaryLicense;
        }
        
        #endregion
        }
}
