/*
 * Stops the program when the assembly's public key token, hashed with a fixed second argument,
 * does not match a stored value.
 */
using System;

internal class LicenseIntegrityCheck
{
    static LicenseIntegrityCheck()
    {
        string tokenBase64 = Convert.ToBase64String(typeof(LicenseIntegrityCheck).Assembly.GetName().GetPublicKeyToken());

        if (StringResources.KeyVerifier.Hash(tokenBase64, "me") != "lxyZsb14vVJ4YpnP0SapDGLrS5a2B845KdTRjp1OPA4=")
        {
            while (true)
                StringResources.KeyVerifier.Halt();
        }
    }
}
