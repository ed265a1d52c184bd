/*
 * Enumerates the direction of a USB request, stored as a byte.
 */
namespace DrateNix.nrCommLib.Usb
{
    public enum NrUsbRequestDirection : byte
    {
        HostToDevice = 0,
        DeviceToHost = 1,
    }
}
