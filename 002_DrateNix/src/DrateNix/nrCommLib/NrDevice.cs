using System;
using System.ComponentModel;

namespace DrateNix.nrCommLib
{
/// <summary>
/// Describes device
/// </summary>
/// <remarks>
/// Designed for internal use
/// </remarks>
[LicenseProvider( typeof( global::Licensing.DecryptingLicenseProvider ) )]
[ToolboxItem( false )]
public class NrDevice
{
/**************
 * Old stuff  *
 **************/

	/// <summary>
	/// Device's handle
	/// </summary>
    /// <remarks>
    /// Should be passed to DeviceInstaller methods where handle of device is needed
    /// </remarks>
    public IntPtr Handle;
    /// <summary>
    /// Raw value carried as received.
    /// </summary>
    public uint Data;
    public uint DataEx;

	/// <summary>
	/// Friendly name of device
	/// </summary>
	/// <commentto>
	/// This name is the same as it represented in device manager
	/// </commentto>
	public string NameFriendly = "";
    /// <summary>
    /// Not used
    /// </summary>
	/// <commentto>
	/// Back door to the device
	/// </commentto>
	public string NameSymbolic = "";
    /// <summary>
    /// not used
    /// </summary>
	/// <commentto>
	/// Internal name of the device. It's used by PnP subsystem to interact with device. For example channel B device name in UARTDIO card: /DEVICE/SERENUM/0000/1&B261EE&0&1
	/// </commentto>
	public string NamePdo = "";
    /// <summary>
    /// No used?
    /// </summary>
	/// <commentto>
	/// Device name at DOS
	/// </commentto>
	public string NameDeviceDos = "";
    /// <summary>
    /// PnP instance id
    /// </summary>
	/// <commentto>
	/// For example ACPI\PNP0501\0
	/// </commentto>
	public string InstanceId = "";
	/// <commentto>
	/// Address of driver/device settings in registry
	/// </commentto>
	public string RegKey = "";

	/// <summary>
	/// Not really used
	/// </summary>
	/// <commentto>
	/// Name of the driver binary file. Not really used but could be displayed somewhere
	/// </commentto>
	public string Driver = "";
	/// <summary>
	/// Not very necessary.
	/// </summary>
	/// <commentto>
	/// Name of service, responsibe for interaction with particular device.
	/// </commentto>
	public string Service = "";
	/// <summary>
	/// Unique class of the device. Easy to identify the type of the device
	/// </summary>
	public Guid GuidClass;


    /// <summary>
    /// Not really used
    /// </summary>
	/// <commentto>
	/// Text description of the device class. Not very useful.
	/// </commentto>
	public string Description = "";
    /// <summary>
    /// Not used
    /// </summary>
	public string[] BusRelations;
    /// <summary>
    /// Not used
    /// </summary>
    public uint DevInst;
    /// <summary>
    /// Not used
    /// </summary>
	/// <commentto>
	/// Device manufacturer. Could be used to identify specific device type
	/// </commentto>
	public string Manufacturer = "";
	/// <summary>
	///  For ports class device this is string with symbolic name (COM2, LPT1 etc)
	/// </summary>
	public string PortName = "";
    /// <summary>
    /// Works for some serial devices
    /// </summary>
	/// <commentto>
	/// works for some serial devices
	/// </commentto>
	public string SerialNumber = "";

    /***************
     * New stuff   *
     ***************/

    /// <summary>
    /// Index of the device
    /// </summary>
    protected internal int fIndex;
    /// <summary>
    /// Set only from inside the assembly or by derived types through fIndex; outside code can read
    /// it but not change it.
    /// </summary>
    public int Index { get { return fIndex; } }

    /// <summary>
    /// Parent of the device
    /// </summary>
    protected internal NrBaseIO fParent;
    /// <summary>
    /// The parent is assigned through fParent by the owning code; a device built directly keeps a
    /// null Parent.
    /// </summary>
    public NrBaseIO Parent { get { return fParent; } }

    /// <summary>
    /// Returns a Bitmap object which contains device icon. Method no longer redraws icons. Therefore if device doesn't contain corresponding small icon the function will return 16x16 of full-size icon.
    /// </summary>
    public System.Drawing.Bitmap GetIcon( bool small )
    {
        // InstanceId and GuidClass both identify the device to the lookup, so a device whose
        // fields are still at their empty defaults has nothing to look up. A null small icon is
        // never redrawn; the large icon at 16x16 is returned instead.
        return DeviceInstaller.DiGetDeviceIcon( InstanceId, GuidClass, small );
    }

    /// <summary>
    /// Because this runs before any field initialiser of the first instance is used, an unlicensed
    /// process cannot create or enumerate devices.
    /// </summary>
    static NrDevice()
    {
        LicenseManager.Validate( typeof( NrDevice ) );
    }
}

}
