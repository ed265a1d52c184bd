using System;
using System.Collections.Generic;
using System.Runtime.InteropServices;
using System.ComponentModel;
using w32 = DrateNix.nrCommLib.Win32Native;
using w32Di = DrateNix.nrCommLib.DeviceInstaller;
using DeviceInterop;

namespace DrateNix.nrCommLib.Usb
{
	[LicenseProvider(typeof(Licensing.DecryptingLicenseProvider))]
	public class NrUsbDevice: NrDevice
	{
		#region Private Field
		private NrUsbPort fParentPort;
		private string fDriveLetter;
		private KernelDeviceIo.PortConnectionInfo fInfoEx;
		private KernelDeviceIo.ConfigurationDescriptor fDescriptor;
		private List<string> fStringDescriptors;
		private List<NrUsbPipe> fPipes;
		#endregion

		#region Public Constructor-Destructor
		/// <summary>
		/// constructor of <see cref="NrUsbDevice"/> object class
		/// </summary>
		/// <param name="aPort">Port owner</param>
		public NrUsbDevice(NrUsbPort aPort)
			: base()
		{
			this.fDriveLetter = "";
			this.fDescriptor = new KernelDeviceIo.ConfigurationDescriptor();
			this.fStringDescriptors = new List<string>();
			this.fPipes = new List<NrUsbPipe>();
			this.fParentPort = aPort;
		}

		#endregion

		#region Private & Internal & Protected Methods
		internal virtual uint GetMaxPower()
		{
			// Bit 7 of the configuration attributes gates the result. MaxPower is stored in 2 mA
			// units, so a raw value of 50 gives 100.
			if ((fDescriptor.Attributes & 0x80) != 0)
				return (uint)fDescriptor.MaxPower * 2u;
			else
				return 0;
		}

		internal void ClearCollections()
		{
			fPipes.Clear();
			fStringDescriptors.Clear();
		}

		internal void Initialize(KernelDeviceIo.PortConnectionInfo aInfoEx)
		{
			this.fInfoEx = aInfoEx;
			// The pipe and string lists are cleared first so that re-initialising the same device
			// does not append duplicates.
			ClearCollections();
			NrUsbPipe aPipe;
			// One pipe object is created for each open pipe reported for the port, in the order of
			// PipeList.
			for (int i = 0; i < aInfoEx.NumberOfOpenPipes; i++)
			{
				aPipe = new NrUsbPipe(this);
				aPipe.Initialize(aInfoEx.PipeList[i], i);
				fPipes.Add(aPipe);
			}

			nint handle;
			nint p;
			// Descriptors are requested through the parent hub's handle, addressed by port index,
			// not through the device itself.
			handle = w32.CreateFile(fParentPort.Hub.NameSymbolic,
						w32.GENERIC_READ | w32.GENERIC_WRITE,
						0,
						IntPtr.Zero,
						w32.OPEN_EXISTING,
						0,
						0);
			if (w32.IsHandleValid(handle))
			{
				// Descriptor type 2 is the configuration descriptor, index 0. If the request
				// fails, fDescriptor keeps the empty structure from the constructor.
				p = KernelDeviceIo.AllocateDescriptorRequest(handle, (int)fParentPort.PortIndex, 2, 0);
				if (p != IntPtr.Zero)
				{
					this.fDescriptor = (KernelDeviceIo.ConfigurationDescriptor)Marshal.PtrToStructure(p, typeof(KernelDeviceIo.ConfigurationDescriptor));
					KernelDeviceIo.FreeDescriptorRequest(p);
				}
				w32.CloseHandle(handle);
			}

			// find out names
			NrDevice aDevice = fParentPort.Hub.Host.Manager.FindDeviceByDriver(fParentPort.RegKey);
			if (aDevice != null)
			{
				RegKey = aDevice.RegKey;
				InstanceId = aDevice.InstanceId;
				GuidClass = aDevice.GuidClass;

				nint HKEY_LOCAL_MACHINE = (nint)w32.HKEY_LOCAL_MACHINE;
				NameSymbolic = w32.RegReadString(HKEY_LOCAL_MACHINE, RegKey, "SymbolicName");
				Service = aDevice.Service;
				BusRelations = aDevice.BusRelations;
				DevInst = aDevice.DevInst;

				// handling specific devices
				if (String.Compare(Service, "USBSTOR", true) == 0)
				{
					// Only devices served by the USBSTOR service get drive letters resolved.
					WhenUsbStorage();
				}
			}
		}

		private void WhenUsbStorage()
		{
			fDriveLetter = "";
			// Each related volume contributes "X:", so a device with two volumes yields a string
			// such as "E:F:".
			foreach (string item in BusRelations)
			{
				string[] s1 = w32Di.DiGetRelations(item, true);
				// The first query is retried with false when it returns null.
				if (s1 == null) s1 = w32Di.DiGetRelations(item, false);
				if (s1 != null)
				{
					foreach (string item2 in s1)
					{
						fDriveLetter += fParentPort.Hub.Host.Manager.FindVolumeLetter(item2) + ":";
					}
				}
			}
		}

		protected string GetDescriptorString(nint handle, int index)
		{
			string aResult = string.Empty;
			try
			{
				// Descriptor type 3 is a string descriptor. Any failure yields an empty string,
				// because exceptions are swallowed below.
				nint p = KernelDeviceIo.AllocateDescriptorRequest(handle, (int)fParentPort.PortIndex, 3, (byte)index);
				if (p != IntPtr.Zero)
				{
					// Byte 0 is the descriptor length in bytes and includes the 2-byte header, and
					// the UTF-16 text starts at offset 2.
					int size = Marshal.ReadByte(p);
					if (size > 0)
					{
						// quick fix for correct computation of length
						size = size / 2 - 1;
						aResult = Marshal.PtrToStringUni(p + 2, size);
					}
					KernelDeviceIo.FreeDescriptorRequest(p);
				}
			}
			catch
			{
				// do nothing
			}
			return aResult;
		}

		public void UpdateDescriptors()
		{
			fStringDescriptors.Clear();
			nint handle;
			handle = w32.CreateFile(fParentPort.Hub.NameSymbolic,
						w32.GENERIC_READ | w32.GENERIC_WRITE,
						0,
						IntPtr.Zero,
						w32.OPEN_EXISTING,
						0,
						0);
			if (w32.IsHandleValid(handle))
			{
				int currindex = 1;
				// String indexes 1 to 15 are read in order, and reading stops at the first empty
				// string. The list position is therefore the string index minus 1 only while no
				// index is skipped.
				while (currindex < 16)
				{
					string s = GetDescriptorString(handle, currindex);
					if (String.IsNullOrEmpty(s))
					{
						break;
					}
					else
					{
						fStringDescriptors.Add(s);
					}
					currindex++;
				}

				currindex = fParentPort.PortInfo.DeviceDescriptor.ManufacturerIndex;
				if (currindex > 0)
				{
					// An index already read is taken from the list. A higher index is requested
					// directly from the device.
					if (currindex <= fStringDescriptors.Count)
						this.Manufacturer = fStringDescriptors[currindex - 1];
					else
						this.Manufacturer = GetDescriptorString(handle, currindex);
				}

				currindex = fParentPort.PortInfo.DeviceDescriptor.ProductIndex;
				if (currindex > 0)
				{
					if (currindex <= fStringDescriptors.Count)
						this.Description = fStringDescriptors[currindex - 1];
					else
						this.Description = GetDescriptorString(handle, currindex);
				}

				currindex = fParentPort.PortInfo.DeviceDescriptor.SerialNumberIndex;
				if (currindex > 0)
				{
					if (currindex <= fStringDescriptors.Count)
						this.SerialNumber = fStringDescriptors[currindex - 1];
					else
						this.SerialNumber = GetDescriptorString(handle, currindex);
				}
				w32.CloseHandle(handle);
			}
		}
		#endregion

		#region Public Properties

		/// <summary>
		/// Gets a pipe of this device according to specified index.
		/// </summary>
		/// <value>Returns an <see cref="NrUsbPipe"/> object according specified index.</value>
		[System.Runtime.CompilerServices.IndexerName("Pipe")]
		public NrUsbPipe this[int index]
		{
			// Throws ArgumentOutOfRangeException when index is outside 0 to PipeCount - 1.
			get { return (NrUsbPipe)fPipes[index]; }
		}

		/// <summary>
		/// Gets the number of allocated pipe objects.
		/// </summary>
		/// <remarks>
		/// The number of pipes corresponds to the number of the interfaces of the USB device configuration.
		/// </remarks>
		/// <value>Number of pipe objects.</value>
		public int PipeCount
		{
			get { return fPipes.Count; }
		}

		/// <summary>
		/// Gets the letter of the drive associated to this device.
		/// </summary>
		/// <remarks>
		/// Applicable only for Storage Devices. Other devices has empty string.
		/// </remarks>
		/// <value>A null or empty string if the device is not an storage device.</value>
		public string DriveLetter
		{
			get { return fDriveLetter; }
		}

		/// <summary>
		/// Gets the USB port object where is this device connected to.
		/// </summary>
		/// <value>Port object.</value>
		public NrUsbPort ParentPort
		{
			get { return fParentPort; }
		}

		/// <summary>
		/// Gets an collection of endpoints.
		/// </summary>
		/// <value>An collection of endpoints.</value>
		public IEnumerable<NrUsbPipe> Pipes
		{
			get { return this.fPipes; }
		}

		/// <summary>
		/// Vendor ID value of this device.
		/// </summary>
		public uint VendorID
		{
			get { return (uint)fInfoEx.DeviceDescriptor.VendorId; }
		}

		/// <summary>
		/// Product ID value of this device.
		/// </summary>
		public uint ProductID
		{
			get { return (uint)fInfoEx.DeviceDescriptor.ProductId; }
		}

		/// <summary>
		/// The maximum value of the data bytes, which can be transfered at one transaction of the endopoint EP0.
		/// </summary>
		/// <remarks>
		/// This value is used for configurating of endopoint EP0 of this device.
		/// </remarks>
		public uint MaxPacketSize
		{
			get { return fInfoEx.DeviceDescriptor.MaxPacketSize; }
		}

		/// <summary>
		/// Minor revision number of the USB Specification Release which this device supports.
		/// 16-bit value in little endian with BCD format (4.4)
		/// </summary>
		public byte VerLo
		{
			get { return (byte)(fInfoEx.DeviceDescriptor.UsbVersion & 0xFF); }
		}

		/// <summary>
		/// Major revision number of the USB Specification Release which this device supports.
		/// 16-bit value in little endian with BCD format (4.4)
		/// </summary>
		public byte VerHi
		{
			// The high byte of bcdUSB is returned as stored, so for 0x0210 it returns 0x02.
			get { return (byte)(fInfoEx.DeviceDescriptor.UsbVersion >> 8); }
		}

		/// <summary>
		/// A value of speed of this device.
		/// </summary>
		public NrUSBSpeed Speed
		{
			// The raw LowSpeed value from the connection info is cast directly to the enum.
			get { return (NrUSBSpeed)(fInfoEx.LowSpeed); }
		}

		/// <summary>
		/// Maximal power consumption on this port.
		/// </summary>
		public uint MaxPower
		{
			get { return GetMaxPower(); }
		}

		/// <summary>
		/// Gets whether the device is self powered.
		/// </summary>
		public bool IsSelfPower
		{
			// Bit 6 of the configuration attributes marks a self-powered device, and bit 5 marks
			// remote wake-up.
			get { return ((this.fDescriptor.Attributes & 0x40) != 0); }
		}

		/// <summary>
		/// Gets whether the device supports wake up function.
		/// </summary>
		public bool IsWakeUp
		{
			get { return ((this.fDescriptor.Attributes & 0x20) != 0); }
		}

		/// <summary>
		/// Gets whether the device is bus powered.
		/// </summary>
		public bool IsBusPower
		{
			// Bit 6 clear means the device is not self-powered and draws its power from the bus.
			get { return ((this.fDescriptor.Attributes & 0x40) == 0); }
		}

		/// <summary>
		/// Gets a collection of device descriptor strings.
		/// </summary>
		public List<string> Descriptors
		{
			get { return fStringDescriptors; }
		}
		#endregion
	}
}
