namespace CommNative
{
    /// <summary>
    /// Serial port event mask (EV_* of SetCommMask, GetCommMask and WaitCommEvent).
    /// </summary>
    [System.Flags]
    internal enum EventMask : uint
    {
        EV_RXCHAR = 0x0001,     // A character was received
        EV_RXFLAG = 0x0002,     // The event character was received
        EV_TXEMPTY = 0x0004,    // The last character in the output buffer was sent
        EV_CTS = 0x0008,        // The CTS signal changed state
        EV_DSR = 0x0010,        // The DSR signal changed state
        EV_RLSD = 0x0020,       // The RLSD (DCD) signal changed state
        EV_BREAK = 0x0040,      // A break was detected on input
        EV_ERR = 0x0080,        // A line-status error occurred
        EV_RING = 0x0100,       // A ring indicator was detected
    }
}
