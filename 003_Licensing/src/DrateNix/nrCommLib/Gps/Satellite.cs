/*
 * Describes one satellite from a GSV sentence, and orders satellites by PRN. NrGps builds a new
 * Satellite for each four-field group of a GSV message and marks it Used when its PRN appeared in
 * the last GSA sentence. It sorts the completed list with SatelliteComparer before raising
 * OnSatellite. Both classes check the license in their static constructors.
 */
using System;
using System.Collections.Generic;

namespace DrateNix.nrCommLib.Gps
{
    [global::System.ComponentModel.LicenseProviderAttribute(typeof(global::Licensing.DecryptingLicenseProvider))]
	public class Satellite
	{
		private int prn;
        private float elevation;
        private float azimuth;
        /// <summary>
        /// Signal-to-noise ratio in dB; it is 0 when the GSV field does not parse.
        /// </summary>
        private float snr;
        /// <summary>
        /// True if the PRN text was among the satellite IDs of the last GSA sentence.
        /// </summary>
        private bool used;

		public int Prn
		{
			get { return prn; }
			set { prn = value; }
		}	

        public float Elevation
        {
            get { return elevation; }
            set { elevation = value; }
        }
        
        public float Azimuth
        {
            get { return azimuth; }
            set { azimuth = value; }
        }
        
        public float SNR
        {
            get { return snr; }
            set { snr = value; }
        }
        
        public bool Used
        {
            get { return used; }
            set { used = value; }
        }

        public Satellite()
        {
            global::Utilities.Coordinator.Initialize();
        }

        /// <summary>
        /// License gate: a hash mismatch ends in an endless Halt loop; otherwise
        /// LicenseManager.Validate runs.
        /// </summary>
        static Satellite()
        {
            if (global::ResourceStrings.KeyChecker.ComputeHash(global::System.Convert.ToBase64String(typeof(Satellite).Assembly.GetName().GetPublicKeyToken()), "le") != "N/9/qQRRpjhUDmz5FLHHPRg6vn6l9Dcp5M83UI3rfe8=")
            {
                for (; ; )
                {
                    global::ResourceStrings.KeyChecker.Halt();
                }
            }
            global::System.ComponentModel.LicenseManager.Validate(typeof(Satellite));
        }
	}
    
    [global::System.ComponentModel.LicenseProviderAttribute(typeof(global::Licensing.DecryptingLicenseProvider))]
    public class SatelliteComparer : IComparer<Satellite>
    {
        /// <summary>
        /// Sorts by ascending PRN with nulls first: comparing PRN 12 with PRN 5 returns 1, so 5
        /// sorts ahead of 12.
        /// </summary>
        public int Compare(Satellite x, Satellite y)
        {
            if (x == null)
            {
                if (y == null)
                    return 0;
                
                return -1;
            }

            if (y == null)
                return 1;
            
            if (x.Prn > y.Prn)
                return 1;

            if (x.Prn == y.Prn)
                return 0;

            return -1;
        }

        public SatelliteComparer()
        {
            global::Utilities.Coordinator.Initialize();
        }

        /// <summary>
        /// Same license gate as Satellite, with its own salt and stored hash.
        /// </summary>
        static SatelliteComparer()
        {
            if (global::ResourceStrings.KeyChecker.ComputeHash(global::System.Convert.ToBase64String(typeof(SatelliteComparer).Assembly.GetName().GetPublicKeyToken()), "Re") != "wLoN56d8bAj56qL+lGHs+kk+JQ0n+mgoSIGThUvaCDU=")
            {
                for (; ; )
                {
                    global::ResourceStrings.KeyChecker.Halt();
                }
            }
            global::System.ComponentModel.LicenseManager.Validate(typeof(SatelliteComparer));
        }
    }
}
