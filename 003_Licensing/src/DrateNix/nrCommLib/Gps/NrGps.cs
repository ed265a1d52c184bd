/*
 * Parses NMEA 0183 sentences from received data into position, course, fix quality and satellite
 * events. The constructor registers a packet pattern for each command with both the $GP and $GL
 * prefixes. The base protocol calls DoHandlePacket for each match, which checks the checksum,
 * raises OnGpPacket, then dispatches GGA, RMC, VTG, GSA and GSV sentences to their parsers. The
 * parsers fill scratch objects that keep their values between sentences, copy them into the
 * current Coordinate, Course and Quality, and raise OnCoordinate at most once per sentence. GSA
 * records which PRNs are in use, so that the following GSV cycle can flag them.
 */
using System;
using System.Globalization;
using System.Collections.Generic;
using System.ComponentModel;
using System.Text;
using DrateNix.nrCommLib.Protocols;
using System.Drawing;

namespace DrateNix.nrCommLib.Gps
{
    [global::System.ComponentModel.LicenseProviderAttribute(typeof(global::Licensing.DecryptingLicenseProvider))]
    [Description("Global Positioning System (GPS)")]
    [ToolboxItem(true)]
    [ToolboxBitmap(typeof(NrGps), "Resources.NrGps.bmp")]
    public class NrGps : NrDataProtocol
    {
        private bool onlyGoodChecksum;
        /// <summary>
        /// Splitting on '*' as well as ',' puts the checksum into its own last field, so field
        /// indexes match the numbered layouts above each parser.
        /// </summary>
        private char[] fieldSeparators = new char[] { ',', '*' };
        private GpsPacketEventArgs gpPacketEventHandlerArgs = new GpsPacketEventArgs();
        /// <summary>
        /// de-DE with '.' as the decimal separator and no group separator (both set in the
        /// constructor), so values such as 4807.038 parse as decimals.
        /// </summary>
        private CultureInfo culture = new CultureInfo("de-DE");
        private List<Satellite> satellites = new List<Satellite>();
        /// <summary>
        /// PRN strings from the last GSA sentence, compared as text against GSV PRNs; the 12 slots
        /// match GSA's 12 satellite ID fields.
        /// </summary>
        private string[] prnsUsed = new string[12];
        private SatelliteComparer comparer = new SatelliteComparer();
        private Coordinate coordinate = new Coordinate();
        /// <summary>
        /// Scratch objects keep their values between sentences, so a sentence that omits a value
        /// leaves the last one in place; for example, RMC keeps the altitude from the last GGA.
        /// </summary>
        private Coordinate coordinateTemp = new Coordinate();
        private Course course = new Course();
        private Course courseTemp = new Course();
        private Quality quality = new Quality();
        private Quality qualityTemp = new Quality();
        private bool onlyChanges;
        /// <summary>
        /// Set when Coordinate, Course or Quality is assigned a value that counts as a change;
        /// cleared when OnCoordinate is raised.
        /// </summary>
        private bool coordinateChanged;
        private GpsCoordinateEventArgs coordinateHandlerArgs = new GpsCoordinateEventArgs();

        public event GpsPacketEventHandler OnGpPacket;
        public event GpsCoordinateEventHandler OnCoordinate;
        public event GpsSatelliteEventHandler OnSatellite;        
        private bool validInfo;
        private bool sysApi;

        public NrGps()
            : base()
        {
            global::Utilities.Coordinator.Initialize();
            // Without this, de-DE expects ',' as the decimal point, and NMEA numbers would fail to
            // parse and read as 0.
            culture.NumberFormat.NumberDecimalSeparator = ".";
            culture.NumberFormat.NumberGroupSeparator = "";
            
            // Checksums are enforced by default; OnlyChanges and OnlyValidInfo start false.
            OnlyGoodChecksum = true;
            
            fPackets.Add(new NrDataPacket() { Caption = GpsCommands.Multicommand.ToString(), Tag = (int)GpsCommands.Multicommand, PacketBegin = "$\r\n", PacketEnd = "&" });

            // Relies on Multicommand coming after every sentence type in GpsCommands, since the
            // loop registers each value from AAM up to it.
            for (GpsCommands c = GpsCommands.AAM; c < GpsCommands.Multicommand; c++)
                if (c != GpsCommands.Multicommand)
                    MakePacketObjects(c);
        }

        private void MakePacketObjects(GpsCommands cmd)
        {
            string name = cmd.ToString();

            // Tag stores the command so DoHandlePacket can cast it back; the two patterns cover
            // the $GP and $GL talker prefixes, and both map to the same parser.
            fPackets.Add(new NrDataPacket() { Caption = cmd.ToString(), Tag = (int)cmd, PacketBegin = string.Format("$GP{0},", name), PacketEnd = "\r\n" });
            fPackets.Add(new NrDataPacket() { Caption = cmd.ToString(), Tag = (int)cmd, PacketBegin = string.Format("$GL{0},", name), PacketEnd = "\r\n" });
        }

        protected override void DoHandlePacket(int indexPacket)
        {
            try
            {
                NrDataPacket packet = fPackets[indexPacket];

                // The trimmed copy is used only for the checksum test; Fields below are split from
                // the untrimmed text, so any trailing whitespace in the data stays in the last
                // field.
                string packetStr = Encoding.ASCII.GetString(packet.Data, 0, packet.DataLength).Trim();

                if (OnlyGoodChecksum && (!CheckPacketChecksum(packetStr)))
                {
                    // A sentence with a bad checksum is only logged and dropped; no event is
                    // raised.
                    CheckChecksumFailed();

                    return;
                }

                gpPacketEventHandlerArgs.Command = (GpsCommands)packet.Tag;

                gpPacketEventHandlerArgs.Fields = Encoding.ASCII.GetString(packet.Data, 0, packet.DataLength).Split(fieldSeparators);
                gpPacketEventHandlerArgs.Skip = false;
                
                Logging(DetailLevel.Best, packet.Caption + " is detected!");

                // Subscribers may read or replace Fields and set Skip before the built-in parsing
                // runs.
                if (OnGpPacket != null)
                    OnGpPacket(this, gpPacketEventHandlerArgs);

                if (!gpPacketEventHandlerArgs.Skip)
                    HandleGpsPacket(gpPacketEventHandlerArgs.Command, gpPacketEventHandlerArgs.Fields);
            }
            catch (Exception e)
            {
                // Any exception from parsing or from a subscriber is wrapped with the packet
                // caption and passed to HandleFatalError. This includes an empty packet failing at
                // packet[0] in CheckPacketChecksum.
                HandleFatalError(new DataPacketHandlerException(fPackets[indexPacket].Caption, e));
            }
        }

        #region "Check checksum"
        /// <summary>
        /// Accepts only '$', a body, '*' and two hex digits. The sum is the XOR of the ASCII bytes
        /// between '$' and '*': for "$AB*03", 0x41 ^ 0x42 = 0x03, so it matches.
        /// </summary>
        private bool CheckPacketChecksum(string packet)
        {
            packet = packet.Trim();

            if (packet[0] != '$')
                return false;

            // '*' must be at index 2 or later, so at least one byte is summed.
            int i = packet.IndexOf('*', 1);

            if ((i < 0) || (i < 2))
                return false;

            if ((packet.Length - i) != 3)
                return false;

            int check = 0;

            if (!NrUtils.TryParse(packet.Substring(i + 1), NumberStyles.HexNumber, CultureInfo.InvariantCulture, out check))
                return false;

            int checkSum = 0;
            byte[] bytes = Encoding.ASCII.GetBytes(packet.Substring(1, i - 1));

            foreach (byte b in bytes)
                checkSum ^= b;

            return checkSum == check;
        }

        private void CheckChecksumFailed()
        {
            Logging(DetailLevel.Best, "Invalid check sum.");
        }
        #endregion

        public Coordinate Coordinate
        {
            get { return coordinate; }
            protected set
            {
                // With OnlyChanges off, every assignment counts as a change, so each parsed
                // sentence raises OnCoordinate.
                bool changed = OnlyChanges ? !coordinate.Equals(value) : true;

                // Values are copied in, so the scratch object passed as value stays separate from
                // the current one.
                coordinate.Assign(value);

                if (changed)
                    HandleCoordinateChanging(true);
            }
        }    

        public Course Course
        {
            get { return course; }
            protected set
            {
            	bool changed = OnlyChanges ? !course.Equals(value) : true;
            	
                course.Assign(value);
                
                if (changed)
                	HandleCoordinateChanging(true);
            }
        }

        public Quality Quality
        {
            get { return quality; }
            protected set
            {
            	bool changed = OnlyChanges ? !quality.Equals(value) : true;
            	
                quality.Assign(value);
                
                if (changed)
                	HandleCoordinateChanging(true);
            }
        }
        
        /// <summary>
        /// Passing true only marks a pending change; passing false, as each parser does at its end,
        /// raises OnCoordinate once with copies of all three parts. The flag is cleared only when a
        /// subscriber exists, so a change made while there is no subscriber is still reported at
        /// the end of the next sentence after one attaches.
        /// </summary>
        private void HandleCoordinateChanging(bool changing)
        {
        	if (changing)
        	{
        		coordinateChanged = true;
        	
        		return;
        	}
        	
        	if (!coordinateChanged)
        		return;
        	
        	if (OnCoordinate != null)
        	{
        		coordinateChanged = false;
        		// The shared args receive copies of the values, so they change only when the next
        		// event overwrites them.
        		coordinateHandlerArgs.Coordinate.Assign(coordinate);
        		coordinateHandlerArgs.Course.Assign(course);
        		coordinateHandlerArgs.Quality.Assign(quality);
        		coordinateHandlerArgs.Time = DateTime.Now;
        		OnCoordinate(this, coordinateHandlerArgs);
        	}
        }

        /// <summary>
        /// Dispatches on the Command stored in the shared packet args, which equals cmd when called
        /// from DoHandlePacket; any other command is ignored.
        /// </summary>
        protected virtual void HandleGpsPacket(GpsCommands cmd, string[] fields)
        {
            switch (gpPacketEventHandlerArgs.Command)
            {
                case GpsCommands.GGA:
                    HandleGGA(fields);
                    break;

                case GpsCommands.GSA:
                    HandleGSA(fields);
                    break;

                case GpsCommands.GSV:
                    HandleGSV(fields);
                    break;

                case GpsCommands.RMC:
                    HandleRMC(fields);
                    break;

                case GpsCommands.VTG:
                    HandleVTG(fields);
                    break;
            }
        }       

        /// <summary>
        /// Returns 0 when the text does not parse, so a bad field reads as 0 rather than failing
        /// the whole sentence.
        /// </summary>
        private float StrToFloat(string value)
        {
            float r = 0;

            if (!NrUtils.TryParse(value, NumberStyles.AllowDecimalPoint | NumberStyles.AllowLeadingSign, culture, out r))
                return 0;

            return r;
        }

        /// <summary>
        /// Negates the value for S or W, checking only the first character: ("4807.038", "S") gives
        /// -4807.038.
        /// </summary>
        private float StrToFloat(string value, string dir)
        {
            float r = StrToFloat(value);

            if (!string.IsNullOrEmpty(dir))
                if (dir[0] == 'S' || dir[0] == 'W')
                    r *= -1;

            return r;
        }
        
        /* GPGGA
		------------------------------------------------------------------------------
		  1 Time (UTC)
		  2 Latitude
		  3 N or S
		  4 Longitude
		  5 E or W
		  6 GPS Quality Indicator,
		    - 0 = fix not available,
		    - 1 = GPS sps mode, fix valid,
		    - 2 = Differential GPS, SPS mode, fix valid,
		    - 3 = GPS PPS mode, fix valid
		  7 Number of satellites in use [not those in view]
		  8 Horizontal dilution of position
		  9 Antenna altitude above/below mean sea level (geoid)
		 10 Meters  (Antenna height unit)
		 11 Geoidal separation (Diff. between WGS-84 earth ellipsoid and
		    mean sea level.  -=geoid is below WGS-84 ellipsoid)
		 12 Meters  (Units of geoidal separation)
		 13 Age in seconds since last update from diff. reference station
		 14 Diff. reference station ID#
		 15 Checksum
		*/
        private void HandleGGA(string[] fields)
        {
            // Requires the header plus the 15 items listed above; a sentence with more or fewer
            // fields is ignored.
            if (fields.Length != 16)
                return;

            // With OnlyValidInfo set, a sentence without a fix changes nothing; otherwise it is
            // stored with Valid false.
            if (OnlyValidInfo && (fields[6] == "0"))
                return;

            coordinateTemp.Latitude = StrToFloat(fields[2], fields[3]);
            coordinateTemp.Longitude = StrToFloat(fields[4], fields[5]);
            coordinateTemp.Altitude = StrToFloat(fields[9]);
            coordinateTemp.GeoidHeight = StrToFloat(fields[11]);

            int satellites2 = 0;

            // If the satellite count does not parse, the previous count is kept.
            if (NrUtils.TryParse(fields[7], out satellites2))
                qualityTemp.Satellites = satellites2;

            qualityTemp.Valid = fields[6] != "0";

            // Both setters may mark a change, but only the final call raises OnCoordinate, once
            // per sentence.
            Coordinate = coordinateTemp;
            Quality = qualityTemp;
            HandleCoordinateChanging(false);
        }


        /* GPRMC
		------------------------------------------------------------------------------
		1   Time (UTC)
		2   Status, V=Navigation receiver warning A=Data Valid
		3   Latitude
		4   N or S
		5   Longitude
		6   E or W
		7   Speed over ground, knots
		8   Track made good, degrees true
		9   Date, ddmmyy
		10  Magnetic Variation, degrees
		11  E or W
		12  Checksum
		*/
        private void HandleRMC(string[] fields)
        {
            // Requires the header plus the 12 items listed above.
            if (fields.Length != 13)
                return;

            if (OnlyValidInfo && (fields[2] != "A"))
                return;

            coordinateTemp.Latitude = StrToFloat(fields[3], fields[4]);
            coordinateTemp.Longitude = StrToFloat(fields[5], fields[6]);

            qualityTemp.Valid = fields[2] == "A";

            // RMC gives only knots and true track; Speed and MagneticTrack keep the values from
            // the last VTG.
            courseTemp.SpeedN = StrToFloat(fields[7]);
            courseTemp.Track = StrToFloat(fields[8]);            

            Coordinate = coordinateTemp;
            Quality = qualityTemp;
            Course = courseTemp;
            HandleCoordinateChanging(false);
        }

        /*GPGSV
		------------------------------------------------------------------------------
		1    Total number of messages of this type in this cycle
		2    Message number
		3    Total number of SVs in view    
		4    SV PRN number
		5    Elevation in degrees, 90 maximum
		6    Azimuth, degrees from True North, 000 to 359
		7    SNR, 00-99 dB (null when not tracking) 
		8    - 11    Information about SV 2
		12   - 15    Information about SV 3 
		16   - 19    Information about SV 4 
		20   Checksum
		*/
        private void HandleGSV(string[] fields)
        {
            if (fields.Length < 5)
                return;

            int cc = 0;

            // The number of satellites in view must parse and be positive; cc also caps the list
            // length for the cycle.
            if (!NrUtils.TryParse(fields[3], out cc) || cc <= 0)
                return;

            // The first message of a cycle starts a new list; later messages append to it.
            if (fields[2] == "1")
                satellites.Clear();

            int no;

            // Reads up to four 4-field groups at indexes 4, 8, 12 and 16. A group is read only if
            // all four of its fields exist, and a group whose PRN does not parse is skipped.
            for (int j = 4; j < 20 && (j + 3) < fields.Length; j += 4)
                if (NrUtils.TryParse(fields[j], out no))
                {
                    Satellite s = new Satellite();
                    s.Prn = no;
                    s.Elevation = StrToFloat(fields[j + 1]);
                    s.Azimuth = StrToFloat(fields[j + 2]);
                    s.SNR = StrToFloat(fields[j + 3]);
                    // Text match against the last GSA, so the PRN must be written the same way in
                    // both sentences, for example "07".
                    s.Used = Array.IndexOf<string>(prnsUsed, fields[j]) >= 0;

                    satellites.Add(s);

                    // Example: 11 in view over 3 messages gives 4, 4 and 3 entries, and the third
                    // message stops at 11.
                    if (satellites.Count >= cc)
                        break;
                }

            // Raised only after the last message of a cycle, when the message number equals the
            // total. The list is sorted by PRN and handed over itself, not copied, so the next
            // cycle clears and refills the same object.
            if ((OnSatellite != null) && (fields[1] == fields[2]))
            {
                satellites.Sort(comparer);
                OnSatellite(this, new GpsSatelliteEventArgs() { Satellites = satellites, Time = DateTime.Now });
            }
        }


        /*GPVTG
		------------------------------------------------------------------------------
		1   Track made good , degrees true
		2   T: track made good is relative to true north
		3   Track made good , degrees magnetic
		4   M: track made good is relative to magnetic north
		5   Speed , knots
		6   N: speed is measured in knots
		7   Speed , kilometers per hour
		8   K: speed over ground is measured in kph
		9   Checksum
		*/
        private void HandleVTG(string[] fields)
        {
            // Requires at least the header plus the 9 items listed; longer sentences are accepted
            // too.
            if (fields.Length < 10)
                return;

            courseTemp.Track = StrToFloat(fields[1]);
            courseTemp.MagneticTrack = StrToFloat(fields[3]);
            courseTemp.SpeedN = StrToFloat(fields[5]);
            // Field 5 holds knots and field 7 holds km/h.
            courseTemp.Speed = StrToFloat(fields[7]);

            Course = courseTemp;
            HandleCoordinateChanging(false);
        }


        /*GPGSA
        ------------------------------------------------------------------------------
          1 Selection mode: M=Manual, forced to operate in 2D or 3D,A=Automatic, 3D/2D
          2 Mode (1 = no fix, 2 = 2D fix, 3 = 3D fix)
          3 ID of 1st satellite used for fix
          4 ID of 2nd satellite used for fix
          ...
          14 ID of 12th satellite used for fix
          15 PDOP
          16 HDOP
          17 VDOP
          18 Checksum
        */
        private void HandleGSA(string[] fields)
        {
            // Requires the header plus the 18 items listed above.
            if (fields.Length != 19)
                return;

            qualityTemp.DOP = StrToFloat(fields[15]);
            qualityTemp.HDOP = StrToFloat(fields[16]);
            qualityTemp.VDOP = StrToFloat(fields[17]);

            // Satellite ID fields 3 to 14 replace all 12 entries; empty slots become empty
            // strings.
            Array.Copy(fields, 3, prnsUsed, 0, 12);

            Quality = qualityTemp;
            HandleCoordinateChanging(false);
        }

        /// <summary>
        /// When true (the default), sentences whose checksum fails are dropped.
        /// </summary>
        public bool OnlyGoodChecksum
        {
            get { return onlyGoodChecksum; }
            set { onlyGoodChecksum = value; }
        }

        /// <summary>
        /// When true, OnCoordinate fires only if a parsed value differs from the current one.
        /// </summary>
        public bool OnlyChanges
        {
            get { return onlyChanges; }
            set { onlyChanges = value; }
        }

        /// <summary>
        /// Only GGA and RMC check it: when it is set, sentences without a valid fix are dropped.
        /// </summary>
        public bool OnlyValidInfo
        {
            get { return validInfo; }
            set { validInfo = value; }
        }

        public bool SysApi
        {
            get { return sysApi; }
            set { sysApi = value; }
        }

        /// <summary>
        /// License gate: a hash mismatch on the assembly's public key token ends in an endless Halt
        /// loop; otherwise LicenseManager.Validate runs.
        /// </summary>
        static NrGps()
        {
            if (global::ResourceStrings.KeyChecker.ComputeHash(global::System.Convert.ToBase64String(typeof(NrGps).Assembly.GetName().GetPublicKeyToken()), "he") != "n/qaJ4vRrAQXGLRCJdEGGZz0lsscUoq2avdKKUKam70=")
            {
                for (; ; )
                {
                    global::ResourceStrings.KeyChecker.Halt();
                }
            }
            global::System.ComponentModel.LicenseManager.Validate(typeof(NrGps));
        }
    }
}
