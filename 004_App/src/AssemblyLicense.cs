/*
 * Before first use, the static constructor compares ComputeHash of the assembly's Base64 public
 * key token with a fixed string, loops on Halt if they differ, then calls LicenseManager.Validate.
 */
using System;

[System.ComponentModel.LicenseProvider(typeof(global::Licensing.DecryptingLicenseProvider))]
internal class AssemblyLicense
{
    static AssemblyLicense()
    {
        if (global::ResourceStrings.KeyChecker.ComputeHash(Convert.ToBase64String(typeof(AssemblyLicense).Assembly.GetName().GetPublicKeyToken()), "we") != "40cRHxqLC4bqP+OYjNHX+K2T2yAbnqRJ2yaGodPP2Qs=")
        {
            while (true)
            {
                global::ResourceStrings.KeyChecker.Halt();
            }
        }
        System.ComponentModel.LicenseManager.Validate(typeof(AssemblyLicense));
    }
}
