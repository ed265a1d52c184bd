using System.ComponentModel;

namespace DrateNix.nrCommLib.Usb
{
	/// <summary>
	/// It is raised, when the device driver cannot be loaded.
	/// </summary>
	[LicenseProvider(typeof(Licensing.DecryptingLicenseProvider))]
	public class UsbDriverInstallException : BaseException
	{
		/// <summary>
		/// Wraps the failure that stopped the installation; the message says the driver could not
		/// be loaded.
		/// </summary>
		public UsbDriverInstallException(System.Exception e)
			: base(Resource.ErrorDriverInstall, e)
		{ }
	}
}
