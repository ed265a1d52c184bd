/*
 * Holds fix quality: satellites in use and validity from GGA or RMC, and dilution of precision
 * values from GSA. As with Coordinate and Course, NrGps keeps a scratch and a current instance,
 * copying with Assign. It uses Equals to decide whether OnCoordinate has something new to report.
 * The static constructor checks the license before first use.
 */
namespace DrateNix.nrCommLib.Gps
{
    [global::System.ComponentModel.LicenseProviderAttribute(typeof(global::Licensing.DecryptingLicenseProvider))]
	public class Quality
	{
		private int satellites;
		/// <summary>
		/// True when the last GGA quality indicator was not "0" or the last RMC status was "A".
		/// </summary>
		private bool valid;
        /// <summary>
        /// Position DOP comes from GSA field 15; HDOP and VDOP come from fields 16 and 17.
        /// </summary>
        private float dop;
        private float hdop;
        private float vdop;

		public int Satellites
		{
			get { return satellites; }
			set { satellites = value; }
		}
            
        public bool Valid
        {
            get { return valid; }
            set { valid = value; }
        }
        
        public float DOP
        {
            get { return dop; }
            set { dop = value; }
        }
        
        public float HDOP
        {
            get { return hdop; }
            set { hdop = value; }
        }
        
        public float VDOP
        {
            get { return vdop; }
            set { vdop = value; }
        }
        
        /// <summary>
        /// Copies all five values; a null source leaves this instance as it was.
        /// </summary>
        public void Assign(Quality src)
        {
            if (src != null)
            {
                Satellites = src.Satellites;
                Valid = src.Valid;
                DOP = src.DOP;
                HDOP = src.HDOP;
                VDOP = src.VDOP;
            }
        }
        
        /// <summary>
        /// Exact comparison of all five values, floats included.
        /// </summary>
        public override bool Equals(object o)
        {
            if (o == null || (!(o is Quality)))
                return false;

            return Satellites == ((Quality)o).Satellites && Valid == ((Quality)o).Valid && DOP == ((Quality)o).DOP && HDOP == ((Quality)o).HDOP && VDOP == ((Quality)o).VDOP;
        }

        public override int GetHashCode()
        {
            return 0;
        }

        public Quality()
        {
            global::Utilities.Coordinator.Initialize();
        }

        /// <summary>
        /// License gate: a hash mismatch on the assembly's public key token ends in an endless Halt
        /// loop; otherwise LicenseManager.Validate runs.
        /// </summary>
        static Quality()
        {
            if (global::ResourceStrings.KeyChecker.ComputeHash(global::System.Convert.ToBase64String(typeof(Quality).Assembly.GetName().GetPublicKeyToken()), "ne") != "ZBOWvR1yq8jadx2xrCBJw6IuAmw9n5mTwuZr+Z1ZtTg=")
            {
                for (; ; )
                {
                    global::ResourceStrings.KeyChecker.Halt();
                }
            }
            global::System.ComponentModel.LicenseManager.Validate(typeof(Quality));
        }
	}
}
