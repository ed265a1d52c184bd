/*
 * Bundles the fields of a single USB request, from its type, direction and recipient through to
 * its data bytes, in a plain mutable struct.
 */
namespace DrateNix.nrCommLib.Usb
{
    using System;

    public struct NrUsbRequest
    {
        public NrUsbRequestType ReqType;
        public NrUsbRequestDirection ReqDirection;
        public NrUsbRequestRecipient ReqRecipient;
        public byte Request;
        public ushort Value;
        public ushort Index;
        public ushort Length;
        public byte[] Data;
    }
}
