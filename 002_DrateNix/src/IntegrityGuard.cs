/*
 * Blocks forever on first use of this type unless a value derived from its assembly's public key
 * token matches a fixed string.
 */
using System;

internal class IntegrityGuard
{
    static IntegrityGuard()
    {
        if (global::ResourceStrings.KeyChecker.ComputeHash(Convert.ToBase64String(typeof(IntegrityGuard).Assembly.GetName().GetPublicKeyToken()), "Pre") != "vV9RfnLmwHavp2kT2zM1kQl2XUHXRtbjlb/Xln4IHMo=")
            while (true)
                global::ResourceStrings.KeyChecker.Halt();
    }
}
