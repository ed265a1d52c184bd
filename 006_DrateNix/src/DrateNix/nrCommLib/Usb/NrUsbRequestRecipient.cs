namespace DrateNix.nrCommLib.Usb
{
    /// <summary>
    /// Enumerates a USB request's recipient, byte-backed, with values zero through three.
    /// </summary>
    public enum NrUsbRequestRecipient : byte
    {
        Device = 0,
        Interface = 1,
        Endpoint = 2,
        Other = 3,
    }
}
