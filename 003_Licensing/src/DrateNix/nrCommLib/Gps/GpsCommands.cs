namespace DrateNix.nrCommLib.Gps
{
    /// <summary>
    /// NMEA 0183 sentence names. NrGps registers a "$GP" and a "$GL" packet for each name from AAM
    /// up to Multicommand, so Multicommand must stay last.
    /// </summary>
    public enum GpsCommands
    {
        AAM,    // Waypoint arrival alarm
        ALM,    // GPS almanac data
        APA,    // Autopilot sentence "A"
        APB,    // Autopilot sentence "B"
        BEC,    // Bearing and distance to waypoint, dead reckoning
        BOD,    // Bearing, origin to destination
        BWC,    // Bearing and distance to waypoint, great circle
        BWR,    // Bearing and distance to waypoint, rhumb line
        BWW,    // Bearing, waypoint to waypoint
        DBK,    // Depth below keel
        DBS,    // Depth below surface
        DBT,    // Depth below transducer
        DCN,    // Decca position
        DPT,    // Depth
        DTM,    // Datum reference
        FSI,    // Frequency set information
        GBS,    // GNSS satellite fault detection
        GGA,    // Global positioning system fix data
        GLC,    // Geographic position, Loran-C
        GLL,    // Geographic position, latitude/longitude
        GNS,    // GNSS fix data
        GRS,    // GNSS range residuals
        GSA,    // GNSS DOP and active satellites
        GST,    // GNSS pseudorange error statistics
        GSV,    // GNSS satellites in view
        GXA,    // TRANSIT position
        HDG,    // Heading, deviation and variation
        HDM,    // Heading, magnetic
        HDT,    // Heading, true
        HSC,    // Heading steering command
        LCD,    // Loran-C signal data
        MSK,    // MSK receiver interface
        MSS,    // MSK receiver signal status
        MTW,    // Water temperature
        MWD,    // Wind direction and speed
        MWV,    // Wind speed and angle
        OLN,    // Omega lane numbers
        OSD,    // Own ship data
        RMA,    // Recommended minimum specific Loran-C data
        RMB,    // Recommended minimum navigation information
        RMC,    // Recommended minimum specific GNSS data
        ROT,    // Rate of turn
        RPM,    // Revolutions
        RSA,    // Rudder sensor angle
        RSD,    // Radar system data
        RTE,    // Routes
        SFI,    // Scanning frequency information
        STN,    // Multiple data ID
        TLL,    // Target latitude and longitude
        TRF,    // TRANSIT fix data
        TTM,    // Tracked target message
        TXT,    // Text transmission
        VBW,    // Dual ground/water speed
        VDR,    // Set and drift
        VHW,    // Water speed and heading
        VLW,    // Distance travelled through water
        VPW,    // Speed, measured parallel to wind
        VTG,    // Course over ground and ground speed
        VWR,    // Relative wind speed and angle
        WCV,    // Waypoint closure velocity
        WNC,    // Distance, waypoint to waypoint
        WPL,    // Waypoint location
        XDR,    // Transducer measurements
        XTE,    // Cross-track error, measured
        XTR,    // Cross-track error, dead reckoning
        ZDA,    // Time and date
        ZDL,    // Time and distance to variable point
        ZFO,    // UTC and time from origin waypoint
        ZTG,    // UTC and time to destination waypoint
        Multicommand
    }
}
