using System.ComponentModel;

namespace DrateNix.nrCommLib
{
///<summary>
/// Occurs when something is wrong with "OpenDevice" request (device is absent or already in use)
///</summary>
[LicenseProvider( typeof( global::Licensing.DecryptingLicenseProvider ) )]
public class OpenDeviceException : BaseException
{
    /// <summary>
    /// Each exception type validates on its own, so the first throw of any of these types triggers
    /// the licence check before the exception object exists. If that check fails, the caller
    /// receives TypeInitializationException instead of the intended exception.
    /// </summary>
    static OpenDeviceException() { LicenseManager.Validate( typeof( OpenDeviceException ) ); }
    public OpenDeviceException( string deviceName ) : base( string.Format( Resources.Resource.ErrorOpenPort, deviceName ) ) { }
}
///<summary>
/// Occurs when some error encountered during the write operation
///</summary>
[LicenseProvider( typeof( global::Licensing.DecryptingLicenseProvider ) )]
public class WriteOperationException : BaseException
{
    static WriteOperationException() { LicenseManager.Validate( typeof( WriteOperationException ) ); }
}
///<summary>
///Occurs when some error encountered during the read operation
///</summary>
[LicenseProvider( typeof( global::Licensing.DecryptingLicenseProvider ) )]
public class ReadOperationException : BaseException
{
    static ReadOperationException() { LicenseManager.Validate( typeof( ReadOperationException ) ); }
}
///<summary>
/// Occurs when method requested the object's usage that is not initialized yet
///</summary>
[LicenseProvider( typeof( global::Licensing.DecryptingLicenseProvider ) )]
public class ObjectInactiveException : BaseException
{
    /// <summary>
    /// Raising this type also depends on the licence check, so an unlicensed caller never sees
    /// ObjectInactiveException itself.
    /// </summary>
    static ObjectInactiveException() { LicenseManager.Validate( typeof( ObjectInactiveException ) ); }
}

/// <summary>
/// Occurs when no all declared files have been send
/// </summary>
[LicenseProvider( typeof( global::Licensing.DecryptingLicenseProvider ) )]
public class NoFilesTransmissionException : BaseException
{
    static NoFilesTransmissionException() { LicenseManager.Validate( typeof( NoFilesTransmissionException ) ); }
}

/// <summary>
/// Occurs when some internal error have been encountered during the notification
/// </summary>
[LicenseProvider( typeof( global::Licensing.DecryptingLicenseProvider ) )]
public class DataPacketHandlerException : BaseException
{
    static DataPacketHandlerException() { LicenseManager.Validate( typeof( DataPacketHandlerException ) ); }
    public DataPacketHandlerException( string packetCaption, System.Exception innerException ) : base( string.Format( Resources.Resource.ErrorPacketHandler, packetCaption ), innerException ) { }
}

/// <summary>
/// Occurs when some internal error encountered during timer's timeout processing
/// </summary>
[LicenseProvider( typeof( global::Licensing.DecryptingLicenseProvider ) )]
public class TimeoutHandlerException : BaseException
{
    static TimeoutHandlerException() { LicenseManager.Validate( typeof( TimeoutHandlerException ) ); }
    public TimeoutHandlerException( System.Exception innerException ) : base( Resources.Resource.ErrorTimeoutHandler, innerException ) { }
}

/// <summary>
/// Occurs when too many errors has occured
/// </summary>
[LicenseProvider( typeof( global::Licensing.DecryptingLicenseProvider ) )]
public class TooManyErrorsException : BaseException
{
    /// <summary>
    /// The same rule applies here: the first use of the type runs Validate, and a failure replaces
    /// this exception with a type-initialisation error.
    /// </summary>
    static TooManyErrorsException() { LicenseManager.Validate( typeof( TooManyErrorsException ) ); }
    public TooManyErrorsException( int errorCount ) : base( string.Format( Resources.Resource.ErrorTooManyErrors, errorCount ) ) { }
}

/// <summary>
/// The exception indicates that no device has been selected yet
/// </summary>
[LicenseProvider( typeof( global::Licensing.DecryptingLicenseProvider ) )]
public class NoSelectedDeviceException : BaseException
{
    static NoSelectedDeviceException() { LicenseManager.Validate( typeof( NoSelectedDeviceException ) ); }
}

/// <summary>
/// Occurs when an AT reply template has no part or more than two parts around "&lt;*&gt;"
/// </summary>
public class WrongCommandPatternException : BaseException
{
    public WrongCommandPatternException() : base( Resources.Resource.ErrorWrongCommandPattern ) { }
}

/// <summary>
/// Occurs when the text of an include of an AT driver cannot be found
/// </summary>
public class IncludeException : BaseException
{
    public IncludeException( string nameInclude ) : base( string.Format( Resources.Resource.ErrorInclude, nameInclude ) ) { }
}
}
