namespace CommNative
{
    /// <summary>
    /// Extended functions of EscapeCommFunction.
    /// </summary>
    internal enum LineSignal : uint
    {
        SETRTS = 3,     // Sends the RTS signal
        CLRRTS = 4,     // Clears the RTS signal
        SETDTR = 5,     // Sends the DTR signal
        CLRDTR = 6,     // Clears the DTR signal
    }
}
