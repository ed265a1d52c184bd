using System.Collections.Generic;
using System.ComponentModel;

namespace DrateNix.nrCommLib.Usb
{
	/// <summary>
	/// Represents a collection of <b>NrUsbPipePair</b> objects, which are configured for an USB interface.
	/// </summary>
	[LicenseProvider(typeof(Licensing.DecryptingLicenseProvider))]
	public class NrUsbPipePairCollection: List<NrUsbPipePair>
	{
		private NrUsb fOwner;

		/// <summary>
		/// Create an instance of this class for specific owner.
		/// </summary>
		/// <param name="owner">Sets the owner of this collection.</param>
		public NrUsbPipePairCollection(NrUsb owner)
			: base()
		{
			fOwner = owner;
		}


		/// <summary>
		/// Adds an object to the end of this collection.
		/// </summary>
		/// <param name="item">Item to add.</param>
		public new void Add(NrUsbPipePair item)
		{
			// Setting the owner before the item is stored ensures every pair in the list refers to
			// this collection's NrUsb. Items added through the base List methods bypass this
			// hiding method and keep their old owner.
			item.Usb = fOwner;
			base.Add(item);
		}
	}
}
