namespace DrateNix.nrCommLib
{
    #region Enums

    /// <summary>
    /// Parity type.
    /// </summary>
    public enum Parity
    {
        None = 0,	// No parity check occurs. 
        /// <summary>
        /// Odd and Even take the implicit values 1 and 2, so Mark and Space at 3 and 4 follow on
        /// without a gap; inserting a member here shifts the numbering.
        /// </summary>
        Odd, Even,
        Mark = 3,	// Leaves the parity bit set to 1. 
        Space = 4,	// Leaves the parity bit set to 0. 
    }

    /// <summary>
    /// StopBits type.
    /// </summary>
    public enum StopBits
    {
        One = 0,	// One stop bit is used. 
        /// <summary>
        /// OneAndHalf takes the implicit value 1, between One = 0 and Two = 2.
        /// </summary>
        OneAndHalf,	// 1.5 stop bits are used.
        Two = 2,	// Two stop bits are used. 
    }

    /// <summary>
    /// SerialPort Signals
    /// </summary>
    [System.FlagsAttribute()]
    public enum SerialPortSignals : uint
    {
        /// <summary>
        /// Each signal is a single distinct bit (16, 32, 64, 128), so values can be combined with
        /// bitwise OR and tested with AND.
        /// </summary>
        CTS = 16u,
        DSR = 32u,
        Ring = 64u,
        RLSD = 128u,
    }

    /// <summary>
    /// Detail level of Logging.
    /// </summary>
    public enum DetailLevel
    {
        /// <summary>
        /// Levels rise from Error = 0 to Best = 5, so a larger value means more detail.
        /// </summary>
        Error = 0,				// Only Errors
        Warning,				// Warning
        Info,					// Information 
        Detail,					// Details
        Debug,					// Debug
        Best,					// Best (every detail)
        Commands				// Commands and thread steps
    }

    /// <summary>
    /// Modus of Data-Monitor
    /// </summary>
    public enum DataMonitorMode
    {
        Auto = 0,
        Enable,
        Disable,
        Always = Enable,			// the monitor thread always runs
        CallOutPollRead = Enable	// the monitor thread polls reads and calls the events out
    }

    /// <summary>
    /// RS-485-Modes
    /// </summary>
    public enum RS485Modes
    {
        None = 0,
        RTSHigh,
        RTSLow,
        DTRHigh,
        DTRLow
    }

    /// <summary>
    /// Modus of EnumPorts
    /// </summary>
    public enum EnumPortsType
    {
        /// <summary>
        /// QuickAll, FullInfo and FullPresent keep the values 0, 1 and 2 in this order.
        /// </summary>
        QuickAll = 0,			// only Com0Com-Devices. no detail description
        FullInfo,				// DeviceState of all Comm-Ports
        FullPresent,			// only Com0Com-Devices with details
        None = 3				// only the registry's port list, no device enumeration
    }

    public enum DeviceState
    {
        None = 0,
        Closed,
        Opened,
        DeviceChanged,
        DeviceListChanged
    }

    #endregion

    #region Interfaces

    /// <summary>
    /// Interface for Logging
    /// </summary>
    public interface InrLogging
    {
        void Logging(DetailLevel level, string message);
        NrBaseLogFile Log { get; set; }
    }

    /// <summary>
    /// Interface for DataProcessor
    /// </summary>
    public interface InrDataProcessor
    {
        void MediumOpenedHandler();
        void MediumClosedHandler();
        /// <summary>
        /// The bool result reports back to the caller; index and count select the range within data
        /// to process.
        /// </summary>
        bool DataReadHandler(byte[] data, int index, int count, bool flWait);
        void DataWrite(byte[] data, int index, int count, bool flWait);
        bool Active { get; set; }
        object MediumObject { get; set; }
    }

    /// <summary>
    /// Interface for SMS
    /// </summary>
    public interface InrSmsTransfer
    {
        void SmsSend(string address, string text, bool confirm, bool alert);
    }

    /// <summary>
    /// Interface for Diagnostic
    /// </summary>
    public interface InrDiagnostic
    {
        void RunDiagnostic();
    }

    #endregion
}
