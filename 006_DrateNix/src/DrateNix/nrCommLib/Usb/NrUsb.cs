using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Drawing;
using System.Runtime.InteropServices;
using w32 = DrateNix.nrCommLib.Win32Native;
using w32Di = DrateNix.nrCommLib.DeviceInstaller;
using WinUsb;
using Generic;

namespace DrateNix.nrCommLib.Usb
{
	/// <summary>
	/// An object used for the access to the USB device.
	/// </summary>
	/// <remarks>
	/// <para/>
	/// You need to know VendorID and ProductID values of your device.
	/// <para/>
	/// The <see cref="NrUsb"/> object class provide communication with an USB device. These USB devices
	/// will be connected through the <see cref="NrUsb.UsbDevice"/> object. You can specify and enumerate
	/// more devices you are using. In every time you can have connect only one of enumerated devices.
	/// Every object is associated with a specific hub and can handle transfer with devices which are connected to it's ports.
	/// <para/>
	/// Methods for input/output access can be used by <see cref="NrUsbPipe">Pipe</see>.
	/// Enpoints can be configured by providing of <see cref="NrUsbPipePair"/> collection.
	/// </remarks>
	[LicenseProvider(typeof(Licensing.DecryptingLicenseProvider))]
	[Description("Works with USB device")]
	[ToolboxItem(true)]
	[ToolboxBitmap(typeof(NrUsb), "Resources.nrUsb.bmp")]
	public class NrUsb: NrBaseIO
	{
		#region Private Fields
		private NrUsbManager fUsbManager;
		private NrUsbDevice fCurrentDevice;
		private NrUsbPipePairCollection fPipePairs;
		private uint fIdVendor;
		private uint fIdProduct;
		private UsbInterop.ITransport fhDevice;
		#endregion

		#region Public Constructor & Destructor
		/// <summary>
		/// The constructor of this class
		/// </summary>
		public NrUsb()
			: base()
		{
			this.fUsbManager = NrUsbManager.UsbManager;
			// The device list is filled at construction time. At that point IdVendor and IdProduct
			// are still 0, so every non-hub device is listed.
			this.DeviceListLoad();
		}
		#endregion

		#region Public properties & methods

		/// <summary>
		/// Gets a collection of host controller objects which are available on the current device.
		/// </summary>
		/// <value>Collection of <see cref="NrUsbHost"/> objects.</value>
		[Browsable(false)]
		public IEnumerable<NrUsbHost> Hosts
		{
			get { return this.fUsbManager.Hosts; }
		}

		/// <summary>
		/// Hubs are walked recursively and are not themselves added. A filter value of 0 matches
		/// any vendor or product.
		/// </summary>
		private void GetHub(NrUsbHub rHub)
		{
			foreach (NrUsbPort item in rHub.Ports)
			{
				foreach (NrUsbDevice item2 in item.Devices)
				{
					if (item2 is NrUsbHub)
					{
						GetHub((NrUsbHub)item2);
					}
					else if (IdProduct == 0 || (IdProduct == item2.ProductID))
					{
						if (IdVendor == 0 || (IdVendor == item2.VendorID))
						{
							this.AddDevice(item2);
						}
					}
				}
			}
		}

		protected override void DeviceListLoad()
		{
			// The list is cleared and the manager's tree is refreshed, so entries reflect the
			// current bus state.
			base.DeviceListClear();

			this.fUsbManager.Update();
			foreach (NrUsbHost item1 in this.fUsbManager.Hosts)
			{
				foreach (NrUsbHub item2 in item1.Hubs)
				{
					this.GetHub(item2);
				}
			}
		}

		/// <summary>
		/// Gets or sets a vendor identification number used to configuration of the current device which can be an USB device.
		/// </summary>
		public uint IdVendor
		{
			get { return fIdVendor; }
			set { fIdVendor = value; }
		}

		/// <summary>
		/// Gets or sets a product identification number used to configuration of the current device which can be an USB device.
		/// </summary>
		public uint IdProduct
		{
			get { return fIdProduct; }
			set { fIdProduct = value; }
		}

		/// <summary>
		/// Gets a reference to the current USB device.
		/// </summary>
		[Browsable(false)]
		public NrUsbDevice UsbDevice
		{
			get { return this.fCurrentDevice; }
		}

		/// <summary>
		/// Index of device with specific identification numbers.
		/// </summary>
		/// <param name="VendorId">Vendor identification number.</param>
		/// <param name="ProductId">Product identification number.</param>
		/// <returns>Index of device in object collection of devices.</returns>
		public int IndexOfDevice(uint VendorId, uint ProductId)
		{
			int result = -1;
			for (int i = 0; i < this.DeviceCount; i++)
			{
				if (this[i] is NrUsbDevice)
				{
					if (((NrUsbDevice)this[i]).VendorID == VendorId
							&& ((NrUsbDevice)this[i]).ProductID == ProductId)
					{
						result = i;
						break;
					}
				}
			}
			return result;
		}
		#endregion

		#region Protected methods
		protected override void SetDeviceIndex(int aIndex)
		{
			// The current device is cleared first, so an out-of-range index leaves no device
			// selected. In that case the stored device index is not changed before the base class
			// is called.
			this.fCurrentDevice = null;
			if ((aIndex >= 0) && (aIndex < this.DeviceCount))
			{
				this.fDeviceIndex = aIndex;
				if (this[aIndex] is NrUsbDevice)
				{
					this.fCurrentDevice = ((NrUsbDevice)this[aIndex]);
				}
			}

			base.SetDeviceIndex(aIndex);
		}

		/// <summary>
		/// Provide I/O Pipe object for the communication
		/// </summary>
		/// <returns>Returns the I/O Pipe object.</returns>
		internal virtual UsbInterop.ITransport CreateTransport()
		{
			// Devices bound to the WinUSB service use the WinUSB transport, and all other devices
			// use UsbIoChannel. fCurrentDevice must be non-null here.
			if (this.fCurrentDevice.Service.Equals("winusb", StringComparison.CurrentCultureIgnoreCase))
			{
				return new WinUsbDevice();
			}
			return new UsbIoChannel();
		}

		/// <summary>
		/// Gets the I/O Pipe object used for the communication.
		/// </summary>
		/// <returns>The I/O Pipe object or null.</returns>
		internal UsbInterop.ITransport GetTransport()
		{
			return this.fhDevice;
		}
		
		/// <summary>
		/// Connect to USB device
		/// </summary>
		public override void Open()
		{
			base.Open();
			// Pipe pairs are opened only after the base class has produced a valid transport
			// handle. On Close they are closed before the handle is released.
			if (this.IsHandleValid())
			{
				foreach (NrUsbPipePair item in this.PipePairs)
				{
					item.Open();
				}
			}
		}

		/// <summary>
		/// Close USB device
		/// </summary>
		public override void Close()
		{
			if (this.IsHandleValid())
			{
				foreach (NrUsbPipePair item in this.PipePairs)
				{
					item.Close();
				}
			}
			base.Close();
		}

		protected override nint RequestDeviceHandle()
		{
			base.RequestDeviceHandle();
			
			if (!CheckDeviceNull()) return IntPtr.Zero;
			string aName = this.fCurrentDevice.NameSymbolic;

			// A registry symbolic name with the "\??" prefix is rewritten to the "\\." form that
			// CreateFile accepts.
			if (aName.IndexOf("\\??") == 0)
			{
				aName = "\\\\." + aName.Substring(3);
			}
			this.fhDevice = CreateTransport();
			return this.fhDevice.Open(aName, this.fCurrentDevice);
		}

		protected override void RequestDeviceHandleClose()
		{
			// This assumes a transport was created by RequestDeviceHandle, and it clears the
			// reference so that IsHandleValid reports false afterwards.
			this.fhDevice.Close();
			this.fhDevice = null;
			base.RequestDeviceHandleClose();
		}

		private bool CheckDeviceNull()
		{
			bool result = false;
			// When no device is selected, the error goes to HandleFatalError and false is
			// returned, so the callers below skip their action.
			if (this.fCurrentDevice == null)
			{
				HandleFatalError(new NoSelectedDeviceException());
			}
			else {
				result = true;
			}
			return result;
		}

		/// <summary>
		/// Removes USB device.
		/// </summary>
		public void Eject()
		{
			Logging(DetailLevel.Info, "Eject USB device ...");
			if (!CheckDeviceNull()) return;
			w32Di.DiEjectDevice(this.fCurrentDevice.DevInst);
			Logging(DetailLevel.Info, "... USB device ejected.");
		}

		/// <summary>
		/// Enables USB device using hardware.
		/// </summary>
		public void Enable()
		{
			Logging(DetailLevel.Info, "Enable USB device ...");
			if (!CheckDeviceNull()) return;
			w32Di.DiChangeDeviceInstallParams(this.fCurrentDevice.InstanceId, this.fCurrentDevice.GuidClass, w32Di.DICS_ENABLE);
			Logging(DetailLevel.Info, "... USB device enabled.");
		}

		/// <summary>
		/// Disables USB device using hardware.
		/// </summary>
		public void Disable()
		{
			Logging(DetailLevel.Info, "Disable USB device ...");
			if (!CheckDeviceNull()) return;
			w32Di.DiChangeDeviceInstallParams(this.fCurrentDevice.InstanceId, this.fCurrentDevice.GuidClass, w32Di.DICS_DISABLE);
			Logging(DetailLevel.Info, "... USB device disabled.");
		}

		/// <summary>
		/// Changes the setting for the USB device in the USB system.
		/// </summary>
		public void Restart()
		{
			Logging(DetailLevel.Info, "Restart USB device ...");
			if (!CheckDeviceNull()) return;
			w32Di.DiChangeDeviceInstallParams(this.fCurrentDevice.InstanceId, this.fCurrentDevice.GuidClass, w32Di.DICS_PROPCHANGE);
			Logging(DetailLevel.Info, "... USB device restarted.");
		}

		/// <summary>
		/// Checks the opened USB hadle.
		/// </summary>
		/// <returns>Checks if the handle is valid.</returns>
		protected override bool IsHandleValid()
		{
			// The handle counts as valid only when the base handle is valid, a transport exists,
			// and that transport reports itself open.
			return (base.IsHandleValid() && (fhDevice != null) && fhDevice.IsOpen());
		}

		/// <summary>
		/// Sends a control request to the default control endpoint.
		/// </summary>
		/// <param name="request">Control request structure.</param>
		/// <returns>Request was successfully sent.</returns>
		/// <exception cref="ObjectInactiveException"></exception>
		/// <exception cref="Win32Exception"></exception>
		public bool ControlRequest(NrUsbRequest request)
		{
			int bytesWritten = 0;
			bool result = false;
			if (IsHandleValid())
			{
				// Each call allocates its own OVERLAPPED structure and frees it below on every
				// path except a throw from the transport.
				nint overlapPtr = w32.OverlappedNew(false);
				result = fhDevice.ControlTransfer(ref request, ref bytesWritten, overlapPtr);
				// treat like an asynchronous call
				if (!result && (Marshal.GetLastWin32Error() == w32.ERROR_IO_PENDING))
				{
					result = fhDevice.GetOverlappedResult(overlapPtr, out bytesWritten, -1);
				}
				w32.OverlappedFree(overlapPtr);
				if (!result)
				{
					// The message comes from the last Win32 error. Because of the throws above, a
					// returned value is always true.
					throw new Win32Exception();
				}
			}
			else
			{
				throw new ObjectInactiveException();
			}
			Logging(DetailLevel.Info, "Send USB control request: " + result);
			return result;
		}
		#endregion

		#region Public properties
		/// <summary>
		/// Gets a collection of <b>NrUsbPipePair</b> objects.
		/// </summary>
		/// <value>A collection of <b>NrUsbPipePair</b> objects.</value>
		[DesignerSerializationVisibility(DesignerSerializationVisibility.Content)]
		public NrUsbPipePairCollection PipePairs
		{
			get {
				if (this.fPipePairs == null)
				{
					this.fPipePairs = new NrUsbPipePairCollection(this);
				}
				return this.fPipePairs;
			}
		}
		#endregion
	}
}
