namespace DrateNix.nrCommLib.Protocols
{
    public delegate void FileEventHandler(object sender, FileEventArgs e);
    public delegate void DataErrorEventHandler(object sender, DataErrorEventArgs e);
    public delegate void DataPacketLengthHandler(object sender, PacketLengthEventArgs e);
    public delegate void DataPacketEventHandler(object sender, NrDataPacket packet);
    public delegate void AnsiCommandHandler(object sender, AnsiCommandEventArgs e);
    public delegate void TelnetCommandHandler(object sender, TelnetCommandEventArgs e);
}
