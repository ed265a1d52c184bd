using System;
using System.ComponentModel;
using DeviceInterop;

namespace DrateNix.nrCommLib.Usb
{
	/// <summary>
	/// Represents an USB endpoint.
	/// </summary>
	/// <remarks>
	/// Object of this class represents an USB endpoint, which is configured for an USB interface.
	/// USB endpoints are an important part of the USB communication. For every endpoint can be fire an async operation,
	/// or can be used an timeout value for more simple read and write operations.
	/// <para/>
	/// To specify the desired endpoints for opening an <see cref="NrUsb"/> device, you have to add
	/// one or more <see cref="NrUsbPipePair"/> objects to the <see cref="NrUsb.PipePairs">PipePairs</see> collection
	/// of an <see cref="NrUsb"/> object.
	/// </remarks>
	[LicenseProvider(typeof(Licensing.DecryptingLicenseProvider))]
	public class NrUsbPipe: NrDevice
	{
		private NrUsbDevice fDevice;
		private KernelDeviceIo.PipeInfo fPipeInfo;

		/// <summary>
		/// Gets the maximum number of data bytes, which can be send in one transaction.
		/// </summary>
		public uint MaxPacketSize
		{
			get { return (uint)fPipeInfo.Endpoint.MaxPacketSize; }
		}

		/// <summary>
		/// Gets the <see cref="NrUsbTransferType">transfer type</see> of this endpoint.
		/// </summary>
		public NrUsbTransferType TransferType
		{
			// Only the low two bits of the endpoint attributes select the transfer type, so bits
			// such as isochronous sync or usage flags are masked off before the cast.
			get { return (NrUsbTransferType)((fPipeInfo.Endpoint.Attributes & 0x3) + 1);	}
		}

		/// <summary>
		/// Gets if the endpoint can send data out from the USB device.
		/// </summary>
		/// <seealso cref="DirectionIn"/>
		/// <seealso cref="ID"/>
		public bool DirectionOut
		{
			// Bit 7 of the endpoint address is the direction bit. A clear bit means OUT, so
			// exactly one of DirectionOut and DirectionIn is true for any address.
			get {return ((fPipeInfo.Endpoint.EndpointAddress & 0x80) == 0);}
		}

		/// <summary>
		/// Gets if the endpoint can get data from the USB device.
		/// </summary>
		/// <seealso cref="DirectionOut"/>
		/// <seealso cref="ID"/>
		public bool DirectionIn
		{
			get {return ((fPipeInfo.Endpoint.EndpointAddress & 0x80) != 0);}
		}

		/// <summary>
		/// Gets the identification number of this endpoint. This corresponds to the 
		/// endpoint number specified by the USB device firmware.
		/// </summary>
		/// <seealso cref="DirectionIn"/>
		/// <seealso cref="DirectionOut"/>
		public byte ID
		{
			// This returns the raw address with the direction bit still set. For example, IN
			// endpoint 1 gives 0x81, not 1.
			get {return fPipeInfo.Endpoint.EndpointAddress;}
		}

		/// <summary>
		/// Create a new instance of this class.
		/// </summary>
		/// <param name="aDevice">The owner of this endpoint.</param>
		public NrUsbPipe(NrUsbDevice aDevice)
			: base()
		{
			fDevice = aDevice;
		}

		/// <summary>
		/// The index is zero based, while the friendly name shows it one based, so index 0 becomes
		/// "Pipe [1]".
		/// </summary>
		internal void Initialize(KernelDeviceIo.PipeInfo aInfo, int aIndex)
		{
			this.fPipeInfo = aInfo;
			fIndex = aIndex;
			NameFriendly = String.Format("Pipe [{0}]", aIndex + 1);
			Description  = NameFriendly;
			// The direction bit makes both flags exclusive, so this first branch never matches and
			// the description always ends in either IN or OUT.
			if (DirectionOut && DirectionIn) Description += " (IN/OUT endpoint)";
			else if (DirectionIn) Description += " (IN endpoint)";
			else if (DirectionOut) Description += " (OUT endpoint)";
		}

		/// <summary>
		/// Provides access to the USB device object.
		/// </summary>
		public NrUsbDevice aDevice
		{
			get { return fDevice; }
		}
	}
}
