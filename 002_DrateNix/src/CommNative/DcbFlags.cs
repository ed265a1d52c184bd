namespace CommNative
{
    /// <summary>
    /// The 32-bit bit field of the DCB (fBinary .. fAbortOnError); its size keeps the DCB at 28 bytes.
    /// </summary>
    [System.Flags]
    internal enum DcbFlags : uint
    {
        Binary = 0x0001,                // fBinary
        Parity = 0x0002,                // fParity
        OutxCtsFlow = 0x0004,           // fOutxCtsFlow
        OutxDsrFlow = 0x0008,           // fOutxDsrFlow
        DtrControlEnable = 0x0010,      // fDtrControl = DTR_CONTROL_ENABLE
        DtrControlHandshake = 0x0020,   // fDtrControl = DTR_CONTROL_HANDSHAKE
        DsrSensitivity = 0x0040,        // fDsrSensitivity
        TXContinueOnXoff = 0x0080,      // fTXContinueOnXoff
        OutX = 0x0100,                  // fOutX
        InX = 0x0200,                   // fInX
        ErrorChar = 0x0400,             // fErrorChar
        Null = 0x0800,                  // fNull
        RtsControlHandshake = 0x2000,   // fRtsControl = RTS_CONTROL_HANDSHAKE
        AbortOnError = 0x4000,          // fAbortOnError
    }
}
