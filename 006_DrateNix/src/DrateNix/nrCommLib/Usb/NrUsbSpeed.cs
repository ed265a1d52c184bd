namespace DrateNix.nrCommLib.Usb
{
    /// <summary>
    /// Lists USB bus speeds from low to high, int-backed by default.
    /// </summary>
    public enum NrUSBSpeed
    {
        Low = 0,
        Full = 1,
        High = 2
    }

}
