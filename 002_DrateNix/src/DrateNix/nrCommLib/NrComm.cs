using System;
using System.ComponentModel.Design;
using System.Drawing;
using System.Windows.Forms;
using System.IO.Ports;
using System.ComponentModel;

namespace DrateNix.nrCommLib
{
    /// <summary>
    /// Component for working with Serial communication devices
    /// </summary>
    [ToolboxItem(true)]
    [ToolboxBitmapAttribute(typeof(NrComm), "Resources.nrComm.bmp")]
    [LicenseProvider(typeof(Licensing.DecryptingLicenseProvider))]
    [System.ComponentModel.Description("Works with serial port (RS232)")]
    public class NrComm : NrBaseSerialComm
    {
        static NrComm()
        {
            LicenseManager.Validate(typeof(NrComm));
        }

        /// <summary>
        /// Constructor
        /// </summary>
        public NrComm()
            : base()
        {
            // Defaults are 19200 baud, 8 data bits, no parity, 1 stop bit, hardware flow control.
            Protocol = DrateNix.nrCommLib.StreamProtocol.Hardware;
            ByteSize = 8;
            BaudRate = 19200;
            Parity = DrateNix.nrCommLib.Parity.None;
            StopBits = DrateNix.nrCommLib.StopBits.One;
        }

        [Browsable(true)]
        public override bool Active
        {
            get { return base.Active; }
            set { base.Active = value; }
        }

        /// <summary>
        /// Correct DataHandler for serial stream
        /// </summary>
        public new InrDataProcessor DataProcessor
        {
            // Exposes the base field directly; any processor, including null, is stored as given.
            get { return dataProcessor; }
            set { dataProcessor = value; }
        }

        /// <summary>
        /// Provide a connection to terminal 
        /// </summary>
        public TextBoxBase Terminal
        {
            get { return fTerminal; }
            // Goes through SetTerminal rather than assigning fTerminal, so the base class can
            // attach to the control.
            set { this.SetTerminal(value); }
        }

        /// <summary>
        /// Provide comport the same way as Windows does it
        /// </summary>
        public uint BaudRate
        {
            get { return base.GetBaudRate(); }
            set { base.SetBaudRate(value); }
        }

        /// <summary>
        /// Provide comport the same way as Windows does it
        /// </summary>
        public byte ByteSize
        {
            get { return base.GetDataBits(); }
            set { base.SetDataBits(value); }
        }

        /// <summary>
        /// Provide comport the same way as Windows does it
        /// </summary>
        public DrateNix.nrCommLib.Parity Parity
        {
            get { return base.GetParity(); }
            set { base.SetParity(value); }
        }

        /// <summary>
        /// Provide comport the same way as Windows does it
        /// </summary>
        public DrateNix.nrCommLib.StopBits StopBits
        {
            get { return base.GetStopBits(); }
            set { base.SetStopBits(value); }
        }
        
        /// <summary>
        /// Provide protocol of communication channel - few pre-configured parameters that seem to be suitable
        /// for certain commands in control software but sometimes it is smarter to provide custom configuration
        /// </summary>
        public DrateNix.nrCommLib.StreamProtocol Protocol
        {
            get { return base.GetFlowProtocol(); }
            set { base.SetFlowProtocol(value); }
        }

        /// <summary>
        /// Port enumeration method - use .Net or use Windows API
        /// </summary>
        public EnumPortsType EnumPorts
        {
            get { return portsFilter; }
            set 
            { 
                // Re-enumeration happens only on a real change, so assigning the same value does
                // not trigger Update.
                if (portsFilter != value)
                {
                    portsFilter = value;
                    Update();
                }
            }
        }


        /// <summary>
        /// Timeout in msecs from read command passed to device until all data is received
        /// </summary>
        public uint TimeoutRead
        {
            // The value is in milliseconds and covers the whole read, not a single byte.
            get { return base.GetReadTotalTimeout(); }
            set { base.SetReadTotalTimeout(value); }
        }

        /// <summary>
        /// Timeout in msecs from write command passed to device until all data is send
        /// </summary>
        public uint TimeoutWrite
        {
            get { return base.GetWriteTotalTimeout(); }
            set { base.SetWriteTotalTimeout(value); }
        }

        /// <summary>
        /// RS485 direction (channel) selection mode
        /// </summary>
        public RS485Modes RS485Mode
        {
            get { return base.GetRs485Mode(); }
            set { base.SetRs485Mode(value); }
        }
         
        /// <summary>
        /// Called when new data is need to receive  
        /// </summary>
        public new event DataEventHandler OnDataReceived
        {
            add
            {
                // Subscription is done under objLock, so adding and removing handlers from several
                // threads cannot interleave.
                lock(objLock)
                {
                    base.OnDataReceived += value;
                }
            }
            remove
            {
                lock(objLock)
                {
                    base.OnDataReceived -= value;
                }
            }
        }

        /// <summary>
        /// Called when passed buffer was sent
        /// </summary>
        public new event EventHandler OnDataSent
        {
            add
            {
                // Same locking as OnDataReceived, for the same reason.
                lock (objLock)
                {
                    base.OnDataSent += value;
                }
            }
            remove
            {
                lock (objLock)
                {
                    base.OnDataSent -= value;
                }
            }
        }
    }
}
