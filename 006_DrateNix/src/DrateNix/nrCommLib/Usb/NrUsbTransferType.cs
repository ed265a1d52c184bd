namespace DrateNix.nrCommLib.Usb
{
    /// <summary>
    /// Lists USB transfer kinds; Unknown is zero, the enum's default value.
    /// </summary>
    public enum NrUsbTransferType
    {
        Unknown,
        Control,
        Isochronous,
        Bulk,
        Interrupt
    }
}
