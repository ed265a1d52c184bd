using System;
using System.ComponentModel;

namespace DrateNix.nrCommLib.Protocols
{
/// <summary>
/// Arguments for PacketLengthHandler
/// </summary>
[LicenseProvider( typeof( global::Licensing.DecryptingLicenseProvider ) )]
public class PacketLengthEventArgs : EventArgs
{
    /// <summary>
    /// The packet where the data is being received
    /// </summary>
    public NrDataPacket Packet;
    /// <summary>
    /// Received data buffer
    /// </summary>
    public byte Data;
    /// <summary>
    /// Available data length
    /// </summary>
    public int DataLength;
    /// <summary>
    /// Set to true when PacketLength and/or PacketEnd provided
    /// </summary>
    public bool IsHandled;

    /// <summary>
    /// Event arguments are licence-checked too, so raising the packet-length event from an
    /// unlicensed context fails when the first instance is created.
    /// </summary>
    static PacketLengthEventArgs()
    {
        LicenseManager.Validate( typeof( PacketLengthEventArgs ) );
    }
}
}
