namespace DrateNix.nrCommLib.Hid
{
    /// <summary>
    /// HID usage page (native USAGE, 16 bits), as held in HIDP_CAPS and the button and value caps.
    /// </summary>
    public enum USAGE_PAGE : ushort
    {
    }
}
