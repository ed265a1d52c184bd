using System.ComponentModel;
using App.Licensing2;

namespace DrateNix.nrCommLib.Usb
{
	/// <summary>
	/// It is raised, when the device driver cannot be loaded.
	/// </summary>
	[LicenseProvider(typeof(KeyTokenLicenseProvider))]
	public class UsbDriverInstallException : BaseException
	{ }
}
