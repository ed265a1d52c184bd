/*
 * Carries an include name out to a handler and its text back; the static constructor validates
 * this type's license before first use.
 */
using System;
using System.ComponentModel;

namespace DrateNix.nrCommLib
{
	[LicenseProviderAttribute(typeof(Licensing.DecryptingLicenseProvider))]
    public class IncludeArgs : EventArgs
    {
        public IncludeArgs()
        {
        }
        public string InclueName;
		public string InclueContent;

		static IncludeArgs()
		{
			System.ComponentModel.LicenseManager.Validate(typeof(IncludeArgs));
		}
    }
}
