/// <summary>
/// Checks once per type load that the assembly's public key token, transformed with a key, equals a
/// stored value, calling Fail repeatedly otherwise.
/// </summary>
internal class ILLicenseModule {
    static ILLicenseModule() {
    if (global::SecurityChecks.StringTable.Transform(global::System.Convert.ToBase64String(typeof(ILLicenseModule).Assembly.GetName().GetPublicKeyToken()), "Ke") != "IW0mG8+3lkemhS+2uYEFzftsb1TOKD4RhhGPjZzkrpo=") {
    // Without a match, type initialization never completes normally, so the type cannot be used.
    while (true) {
    global::SecurityChecks.StringTable.Fail();
    }
    }
    }
    public ILLicenseModule() {
    global::Utilities.NoOpHelper.Initialize();
    }
}
