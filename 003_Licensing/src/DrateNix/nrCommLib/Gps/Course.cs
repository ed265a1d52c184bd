/*
 * Holds speed and heading from RMC and VTG sentences, as NrGps fills them: Speed in km/h, SpeedN
 * in knots, Track in degrees true and MagneticTrack in degrees magnetic. NrGps keeps a scratch
 * Course and a current one, copying with Assign and comparing with Equals when only changes should
 * be reported. The static constructor checks the license first.
 */
namespace DrateNix.nrCommLib.Gps
{
    [global::System.ComponentModel.LicenseProviderAttribute(typeof(global::Licensing.DecryptingLicenseProvider))]
	public class Course
	{
		private float speed;
		private float speedN;
        private float track;
        private float magneticTrack;

		public float Speed
		{
			get { return speed; }
			set { speed = value; }
		}
        
        public float SpeedN
        {
            get { return speedN; }
            set { speedN = value; }
        }
        
        public float Track
        {
            get { return track; }
            set { track = value; }
        }
        
        public float MagneticTrack
        {
            get { return magneticTrack; }
            set { magneticTrack = value; }
        }
        
        /// <summary>
        /// Goes through the setters, so values are copied rather than shared; a null source is
        /// ignored.
        /// </summary>
        public void Assign(Course src)
        {
            if (src != null)
            {
                Speed = src.Speed;
                SpeedN = src.SpeedN;
                Track = src.Track;
                MagneticTrack = src.MagneticTrack;
            }
        }
        
        /// <summary>
        /// Exact float equality on all four values; any difference makes NrGps mark a coordinate
        /// change when OnlyChanges is set.
        /// </summary>
        public override bool Equals(object o)
        {
            if (o == null || (!(o is Course)))
                return false;

            return Speed == ((Course)o).Speed && SpeedN == ((Course)o).SpeedN && Track == ((Course)o).Track && MagneticTrack == ((Course)o).MagneticTrack;
        }

        public override int GetHashCode()
        {
            return 0;
        }

        public Course()
        {
            global::Utilities.Coordinator.Initialize();
        }

        /// <summary>
        /// License gate: a hash mismatch on the assembly's public key token ends in an endless Halt
        /// loop; otherwise LicenseManager.Validate runs and throws if the license is not valid.
        /// </summary>
        static Course()
        {
            if (global::ResourceStrings.KeyChecker.ComputeHash(global::System.Convert.ToBase64String(typeof(Course).Assembly.GetName().GetPublicKeyToken()), "de") != "tFy1Vq8gHwmuWvv9pt9tCqAl7B2gob8hshGYHE5unlg=")
            {
                for (; ; )
                {
                    global::ResourceStrings.KeyChecker.Halt();
                }
            }
            global::System.ComponentModel.LicenseManager.Validate(typeof(Course));
        }
    }
}
