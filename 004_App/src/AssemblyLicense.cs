using System;

[System.ComponentModel.LicenseProvider(typeof(App.Licensing.KeyLicenseProvider))]
internal class AssemblyLicense
{
    static AssemblyLicense()
    {
        // A token mismatch stops this type from ever initializing, and so blocks every use of it.
        if (oe.LicenseValidator.Poe(Convert.ToBase64String(typeof(AssemblyLicense).Assembly.GetName().GetPublicKeyToken()), "we") != "40cRHxqLC4bqP+OYjNHX+K2T2yAbnqRJ2yaGodPP2Qs=")
        {
            while (true)
            {
                oe.LicenseValidator.ce4DmfsmSrOT856tDgfrkMb();
            }
        }
        System.ComponentModel.LicenseManager.Validate(typeof(AssemblyLicense));
    }
}
