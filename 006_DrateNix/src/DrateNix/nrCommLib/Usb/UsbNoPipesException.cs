using System.ComponentModel;

namespace DrateNix.nrCommLib.Usb
{
	/// <summary>
	/// It is raised, when there are no pipes in current interface.
	/// </summary>
	[LicenseProvider(typeof(Licensing.DecryptingLicenseProvider))]
	public class UsbNoPipesException : BaseException
	{ }
}
