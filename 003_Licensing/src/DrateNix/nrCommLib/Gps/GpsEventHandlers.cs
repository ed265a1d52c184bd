namespace DrateNix.nrCommLib.Gps
{
    public delegate void GpsPacketEventHandler(object sender, GpsPacketEventArgs e);

    public delegate void GpsCoordinateEventHandler(object sender, GpsCoordinateEventArgs e);

    public delegate void GpsSatelliteEventHandler(object sender, GpsSatelliteEventArgs e);
}
