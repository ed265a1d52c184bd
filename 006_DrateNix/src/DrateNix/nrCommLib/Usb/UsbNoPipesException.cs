using System.ComponentModel;
using App.Licensing2;

namespace DrateNix.nrCommLib.Usb
{
	/// <summary>
	/// It is raised, when there are no pipes in current interface.
	/// </summary>
	[LicenseProvider(typeof(KeyTokenLicenseProvider))]
	public class UsbNoPipesException : BaseException
	{ }
}
