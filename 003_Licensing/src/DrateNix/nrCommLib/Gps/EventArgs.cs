/*
 * Event payloads for NrGps. GpsPacketEventArgs carries each raw sentence before it is parsed,
 * GpsCoordinateEventArgs the merged position, course and quality, and GpsSatelliteEventArgs the
 * satellite list after a full GSV cycle. NrGps reuses one packet args instance and one coordinate
 * args instance for all events, so their contents are overwritten by the next sentence. Each class
 * runs the same license check in its static constructor.
 */
using System;
using System.Collections.Generic;

namespace DrateNix.nrCommLib.Gps
{
    [global::System.ComponentModel.LicenseProviderAttribute(typeof(global::Licensing.DecryptingLicenseProvider))]
	public class GpsPacketEventArgs : EventArgs
	{
        /// <summary>
        /// Fields holds the sentence split on ',' and '*', so fields[0] is the header such as
        /// $GPGGA and the last field holds the checksum.
        /// </summary>
        public GpsCommands Command;
        public string[] Fields;
        /// <summary>
        /// A subscriber sets Skip to true to stop NrGps from parsing this sentence itself; NrGps
        /// resets it to false before every event.
        /// </summary>
        public bool Skip;

        public GpsPacketEventArgs()
        {
            global::Utilities.Coordinator.Initialize();
        }

        static GpsPacketEventArgs()
        {
            if (global::ResourceStrings.KeyChecker.ComputeHash(global::System.Convert.ToBase64String(typeof(GpsPacketEventArgs).Assembly.GetName().GetPublicKeyToken()), "Ae") != "H1mkM+CdbvqcUNvOuQdtgFD+Uv6KL7nmJdo9dg59ylE=")
            {
                for (; ; )
                {
                    global::ResourceStrings.KeyChecker.Halt();
                }
            }
            global::System.ComponentModel.LicenseManager.Validate(typeof(GpsPacketEventArgs));
        }
	}
    
    [global::System.ComponentModel.LicenseProviderAttribute(typeof(global::Licensing.DecryptingLicenseProvider))]
    public class GpsCoordinateEventArgs : EventArgs
    {
        public Coordinate Coordinate;
        public Course Course;
        public Quality Quality;
        public DateTime Time;
        
        public GpsCoordinateEventArgs()
        {
            global::Utilities.Coordinator.Initialize();
            // The three parts are created here so that NrGps can Assign values into them instead
            // of replacing the references.
            Coordinate = new Coordinate();
            Course = new Course();
            Quality = new Quality();
            // Local clock time when the event is built, not the UTC time carried in the sentence.
            Time = DateTime.Now;
        }

        static GpsCoordinateEventArgs()
        {
            if (global::ResourceStrings.KeyChecker.ComputeHash(global::System.Convert.ToBase64String(typeof(GpsCoordinateEventArgs).Assembly.GetName().GetPublicKeyToken()), "Le") != "6Aga64hbHg2QTxVHt8hqWtmcbccipZ/IWDltCd+ybsw=")
            {
                for (; ; )
                {
                    global::ResourceStrings.KeyChecker.Halt();
                }
            }
            global::System.ComponentModel.LicenseManager.Validate(typeof(GpsCoordinateEventArgs));
        }
    }    
    
    [global::System.ComponentModel.LicenseProviderAttribute(typeof(global::Licensing.DecryptingLicenseProvider))]
    public class GpsSatelliteEventArgs : EventArgs
    {
        /// <summary>
        /// Left null by the constructor; NrGps sets it to its own list, which the next GSV cycle
        /// clears and refills.
        /// </summary>
        public List<Satellite> Satellites;
        public DateTime Time;
        
        public GpsSatelliteEventArgs()
        {
            global::Utilities.Coordinator.Initialize();
        }

        static GpsSatelliteEventArgs()
        {
            if (global::ResourceStrings.KeyChecker.ComputeHash(global::System.Convert.ToBase64String(typeof(GpsSatelliteEventArgs).Assembly.GetName().GetPublicKeyToken()), "ye") != "R2ePD9vc5j9qHxrFA1M3e00M2pgv+3u+rjpXnJ4YjJk=")
            {
                for (; ; )
                {
                    global::ResourceStrings.KeyChecker.Halt();
                }
            }
            global::System.ComponentModel.LicenseManager.Validate(typeof(GpsSatelliteEventArgs));
        }
    }
}
