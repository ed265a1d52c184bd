namespace DrateNix.nrCommLib.Usb
{
    /// <summary>
    /// Classifies a USB request as standard, class or vendor, byte-backed.
    /// </summary>
    public enum NrUsbRequestType : byte
    {
        Standard = 0,
        Class = 1,
        Vendor = 2,
    }
}
