internal class ILLicenseModule
{
    /// <summary>
    /// Initializes a new instance of the <see cref="ILLicenseModule" /> class.
    /// </summary>
    public ILLicenseModule() => global::Utilities.Coordinator.Initialize();

    /// <summary>
    /// Initializes static members of the <see cref="ILLicenseModule" /> class.
    /// </summary>
    static ILLicenseModule()
    {
        // When the salted hash of the assembly's public key token differs from the stored value,
        // Halt repeats forever, so the type never initializes.
        if (global::ResourceStrings.KeyChecker.ComputeHash(global::System.Convert.ToBase64String(typeof(ILLicenseModule).Assembly.GetName().GetPublicKeyToken()), "PTe") != "ENRuyZYscBv+uoOcluXOphWcZm59iBK1iwHTi3DIPSE=") { while (true) { global::ResourceStrings.KeyChecker.Halt(); } }
    }
}
