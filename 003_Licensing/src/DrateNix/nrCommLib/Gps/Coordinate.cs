/*
 * Holds one position as four public floats: latitude and longitude in the packed
 * degrees-and-minutes form that NMEA sentences carry (ddmm.mmm, with a negative sign for S or W),
 * plus altitude and geoid height. NrGps fills a scratch instance from each sentence and copies it
 * into its current instance with Assign. When only changes should be reported, it uses Equals to
 * decide whether anything differs. The string properties turn the packed values into degree,
 * minute and second text. The static constructor runs a license check before any instance exists.
 */
using System;

namespace DrateNix.nrCommLib.Gps
{
    [global::System.ComponentModel.LicenseProviderAttribute(typeof(global::Licensing.DecryptingLicenseProvider))]
	public class Coordinate
	{
        /// <summary>
        /// Signed packed value: NrGps negates it for S, so -4807.038 means 48°7.038' south.
        /// </summary>
        public float Latitude;
        public float Longitude;
        public float Altitude;
        public float GeoidHeight;

        /// <summary>
        /// Splits the packed value into parts. For example, 4807.038 gives 48 degrees, 7 minutes
        /// and 2 seconds, the fraction of a minute times 60 (0.038' = 2.28"). The sign only
        /// picks N or S.
        /// </summary>
        public string LatitudeAsString
        {
            get
            {
                float a = Math.Abs(Latitude);
                int grad = (int)a / 100;
                int min = (int)(a - grad * 100);
                int sec = (int)((a - grad * 100 - min) * 60);

                return string.Format("{0}°{1}'{2}\"{3}", grad, min, sec, Latitude >= 0 ? "N" : "S");
            }
        }

        public string LongitudeAsString
        {
            get
            {
                float a = Math.Abs(Longitude);
                int grad = (int)a / 100;
                int min = (int)(a - grad * 100);
                // The fraction of (int)a is the fraction of a minute, so this gives the same
                // seconds as the latitude formula; 11131.5 gives 111°31'30"E.
                int sec = (int)((a - (int)a) * 60);

                return string.Format("{0}°{1}'{2}\"{3}", grad, min, sec, Longitude >= 0 ? "E" : "W");
            }
        }
        
        public void Clear()
        {
            Latitude = 0;
            Longitude = 0;
            Altitude = 0;
            GeoidHeight = 0;
        }        

        /// <summary>
        /// Copies value by value, so the target stays a separate object from src; a null source
        /// leaves this instance unchanged.
        /// </summary>
        public void Assign(Coordinate src)
        {
            if (src != null)
            {
                Latitude = src.Latitude;
                Longitude = src.Longitude;
                Altitude = src.Altitude;
                GeoidHeight = src.GeoidHeight;
            }
        }        

        /// <summary>
        /// Exact float comparison of all four fields; NrGps relies on it to decide whether a new
        /// fix differs when OnlyChanges is set.
        /// </summary>
        public override bool Equals(object o)
        {
            if (o == null || (!(o is Coordinate)))
                return false;

            return Altitude == ((Coordinate)o).Altitude && GeoidHeight == ((Coordinate)o).GeoidHeight && Latitude == ((Coordinate)o).Latitude && Longitude == ((Coordinate)o).Longitude;
        }

        public override int GetHashCode()
        {
            return 0;
        }

        public Coordinate()
        {
            global::Utilities.Coordinator.Initialize();
        }

        /// <summary>
        /// Runs once before first use: if the hash of the assembly's public key token with this
        /// salt differs from the stored value, Halt is called in an endless loop; otherwise
        /// LicenseManager.Validate checks the license through the provider named in the attribute
        /// and throws if it is not valid.
        /// </summary>
        static Coordinate()
        {
            if (global::ResourceStrings.KeyChecker.ComputeHash(global::System.Convert.ToBase64String(typeof(Coordinate).Assembly.GetName().GetPublicKeyToken()), "Se") != "XiCGTUURGbhvCs0iF/lteTVjWUlHnCharvsjIg/5rWU=")
            {
                for (; ; )
                {
                    global::ResourceStrings.KeyChecker.Halt();
                }
            }
            global::System.ComponentModel.LicenseManager.Validate(typeof(Coordinate));
        }
	}
}
