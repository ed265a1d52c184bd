namespace WinUsb {
    /// <summary>
    /// Transfer type of a pipe as WinUsb_QueryPipe reports it in WinUsbPipeInfo (the native
    /// USBD_PIPE_TYPE, a 4-byte enum).
    /// </summary>
    internal enum UsbdPipeType {
        Control,
        Isochronous,
        Bulk,
        Interrupt
    }
}
