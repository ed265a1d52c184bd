/*
 * Wraps a Windows serial port as an NrBaseIO device: it opens the port, applies DCB and timeout
 * settings, runs an event loop that reads incoming bytes and reports line changes, and lists the
 * ports the machine has. Settings such as baud rate or flow control are kept in commConfig and
 * fTimeouts, and a setter applies them at once if the port is open. RequestDeviceHandle applies
 * them again when the port opens. In an RS485 mode, Write and BeginWrite raise the chosen RTS or
 * DTR line before sending, and DoOutputData on EV_TXEMPTY waits for the output queue to drain and
 * then drops the line again. DeviceListLoad merges the registry port list with Plug and Play
 * details.
 */
using System;
using System.Collections.Generic;
using System.Runtime.InteropServices;
using System.ComponentModel;
using System.Threading;
using Microsoft.Win32;
using CommNative;

namespace DrateNix.nrCommLib
{
    /// <summary>
	/// a comm port class
	/// </summary>
	[LicenseProvider(typeof(Licensing.DecryptingLicenseProvider))]
    public class NrBaseSerialComm : NrBaseIO
	{
        private ManualResetEvent fWaitEventThread;
        private NativeOverlapped fOverlappedThread;
        private ManualResetEvent fWaitEventWriteThread;
        private NativeOverlapped fOverlappedWriteThread;
        internal CommConfig commConfig;
        internal ComStat inputStatus;
        internal ComStat outputStatus;

        private CommTimeouts fTimeouts;
        internal EnumPortsType portsFilter;
        internal byte[] readBuffer;
        private StreamProtocol fStreamProtocol;

        /// <summary>
        /// Any mode other than None makes ApplyDcbSettings ignore the flow protocol, because the
        /// RTS or DTR line is driven by hand around each send.
        /// </summary>
        private RS485Modes fRS485Mode = RS485Modes.None;

        private uint dwBufferInSize;
        private uint dwBufferOutSize;

        /// <summary>
        /// Reads the decimal digits right after a leading "COM". "COM12" gives 12 and "COM3x" gives
        /// 3. A name with no digits after COM, or one not starting with COM, gives 0.
        /// </summary>
        private int ZZExtractPortNumber(string sDevNAme)
        {
            int i = 0;
            if (sDevNAme.IndexOf("COM") == 0)
            {
                string s = "";
                for (int n = 3; n < sDevNAme.Length; n++)
                {
                    if ((sDevNAme[n] > '9') || (sDevNAme[n] < '0')) break;
                    s = s + sDevNAme[n];
                }
                if (s != "") int.TryParse(s, out i);
            }
            return i;
        }

        /// <summary>
        /// COM names sort before all other names. Two COM names sort by number, so COM2 comes
        /// before COM10, which a plain text order would reverse. Two non-COM names use the base
        /// comparison.
        /// </summary>
        protected override int CompareDevices(NrDevice aDevice0, NrDevice aDevice1)
        {
            bool c0 = aDevice0.PortName.IndexOf("COM") == 0;
            bool c1 = aDevice1.PortName.IndexOf("COM") == 0;

            if (c0 != c1)
            {
                return (c0 == false) ? 1 : -1;
            }
            else if (c0 == false)
                return base.CompareDevices(aDevice0, aDevice1);
            else
                return ZZExtractPortNumber(aDevice0.PortName) - ZZExtractPortNumber(aDevice1.PortName);
        }

        /// <summary>
        /// overrided execute procedure in parent class
        /// </summary>
        protected override void ThreadExecute()
        {
            uint err;
            uint evMask;
            int bytesUsed;
            // A single overlapped structure with its own event serves every WaitCommEvent call in
            // the loop. It is cleared before each call and freed once the loop ends.
            IntPtr pOVL = Win32Native.OverlappedNew(true);

            // Runs until another thread signals eventThreadTerminated or the handle becomes
            // invalid. The zero wait only polls the flag, so a pending comm wait must finish
            // before the flag is seen.
            while (!eventThreadTerminated.WaitOne(0, true) && this.IsHandleValid() == true)
            {
                evMask = 0;

                Win32Native.OverlappedClear(pOVL);

                // Waiting for incoming events
                if (NativeSerialApi.WaitCommEvent(Handle, out evMask, pOVL) != true)
                {

                    // error detected
                    err = (uint)Marshal.GetLastWin32Error();

                    // if the Thread has created deliberately some events, it will not be handled as an error
                    if (err == 0 || err == 997)
                    {
                        // asynchronous mode begins
                        bytesUsed = 0;

                        // wait until the origin state has been restored
                        Win32Native.GetOverlappedResult(Handle, pOVL, out bytesUsed, true);
                    }
                    else
                    {
                        // Any other error code ends the thread. It sets the terminate flag first
                        // so the loop condition and other waiters see the stop, and it closes the
                        // port only if the handle is still open.
                        Logging(DetailLevel.Debug, "thread BREAKS ");
                        eventThreadTerminated.Set();

                        //if the connection is broken the result will be false and handle = null
                        if (this.IsHandleValid() != true)
                        {
                            break;
                        }
                        else
                        {
                            this.Close();
                            break;
                        }
                    }
                }

                // treats occurred events
                DispatchEvents((EventMask)evMask);
            }

            // Set again here so the flag is also raised when the loop ends because the handle
            // became invalid rather than through an error.
            eventThreadTerminated.Set();
            Win32Native.OverlappedFree(pOVL);
        }

        internal virtual void OnThreadBreak()
        {
            this.Close();
        }

        internal virtual void RaiseCommError(uint errCode)
        {
            if (this.OnCommError != null)
                OnCommError(this, (int)errCode);
        }

        /// <summary>
        /// committed event-treatment
        /// </summary>
        /// <param name="aMask"> identifies an event that occurred </param>
        internal virtual void DispatchEvents(EventMask aMask)
        {
            // ClearCommError both reads the line error bits and fills inputStatus, whose InQueue
            // field is used below as the number of bytes waiting. Any error bit is reported before
            // the data, TX and signal flags in the same mask are acted on.
            uint dwErrors = 0;
            // Any exception from the reads or the event handlers goes to HandleFatalError, so the
            // event thread is not torn down by a handler fault.
            try
            {
                if (NativeSerialApi.ClearCommError(Handle, out dwErrors, ref inputStatus) == true)
                {
                    if (dwErrors != 0)
                    {
                        RaiseCommError(dwErrors);
                    }

                    //char read event was detected
                    if (((aMask & EventMask.EV_RXCHAR) != 0) || (inputStatus.InQueue > 0))
                    {
                        // The byte count comes from inputStatus.InQueue, at most the size of readBuffer.
                        int count;
                        // Data is read whenever bytes are queued, even if EV_RXCHAR is not in the
                        // mask. For example, with 200000 bytes queued, one pass reads 131072,
                        // which is the size of readBuffer.
                        if (IsReadNeeded())
                            if ((count = Read(readBuffer, 0, Math.Min((int)inputStatus.InQueue, readBuffer.Length))) > 0)
                                DoInputData(readBuffer, 0, count);
                    }

                    //transmitted event
                    if ((aMask & EventMask.EV_TXEMPTY) != 0)
                        DoOutputData();

                    //error detected
                    if ((aMask & EventMask.EV_ERR) != 0)
                        RaiseCommError((uint)EventMask.EV_ERR);

                    //line signals changed
                    if ((aMask & (EventMask.EV_RING | EventMask.EV_RLSD | EventMask.EV_CTS | EventMask.EV_DSR)) != 0 && OnSignals != null)
                        InvokedCall(OnSignals, new object[] { this, GetLinesState() });
                }
            }
            catch (Exception e)
            {
                HandleFatalError(new BaseException(e.Message, e));
            }
        }
        #region internal settings storage

        /// <summary>
        /// The AND keeps only the parity, DTR, DSR, TX-continue, error-char, null and abort flags
        /// from the current DCB. It clears Binary and every CTS, RTS, OutX and InX bit, so a flow
        /// mode left over from an earlier call cannot survive. With an invalid handle the values
        /// are only stored, and RequestDeviceHandle applies them when the port opens.
        /// </summary>
        internal void ApplyDcbSettings(IntPtr handle)
        {

            // initialize flag fields
            commConfig.Dcb.Flags &= DcbFlags.Parity | DcbFlags.OutxDsrFlow |
                DcbFlags.DtrControlEnable | DcbFlags.DtrControlHandshake |
                DcbFlags.DsrSensitivity | DcbFlags.TXContinueOnXoff |
                DcbFlags.ErrorChar | DcbFlags.Null | DcbFlags.AbortOnError;

            // RS485 is checked first, so choosing an RS485 mode leaves only binary mode set, even
            // if a hardware or XonXoff protocol is stored.
            if (fRS485Mode != RS485Modes.None)
            {
                commConfig.Dcb.Flags |= DcbFlags.Binary;
            }
            else if (this.fStreamProtocol == StreamProtocol.Hardware)
            {
                commConfig.Dcb.Flags |= DcbFlags.Binary | DcbFlags.OutxCtsFlow | DcbFlags.RtsControlHandshake;
            }
            else if (this.fStreamProtocol == StreamProtocol.XonXoff)
            {
                commConfig.Dcb.Flags |= DcbFlags.Binary | DcbFlags.OutX | DcbFlags.InX;
            }
            else
            {
                commConfig.Dcb.Flags |= DcbFlags.Binary;
            }

            // Windows checks this length field, so it is set again before every SetCommState call.
            commConfig.Dcb.Length = (uint)Marshal.SizeOf(commConfig.Dcb);

            // Xon limit
            commConfig.Dcb.XonLim = 80;
            // Xoff limit
            commConfig.Dcb.XoffLim = 200;
            // using XON character
            commConfig.Dcb.XonChar = 17;
            // using XOFF character
            commConfig.Dcb.XoffChar = 19;
            // check if handle is valid

            if (Win32Native.IsHandleValid(handle))
            {
                // A setting the driver rejects raises an exception. The rejected value stays in
                // commConfig, so later setters send it again until it is changed.
                if (!NativeSerialApi.SetCommState(handle, out commConfig.Dcb))
                    throw new Exception("Apply setting is failed! Possible is wrong combination of serial port settings.");
            }
        }

        /// <summary>
        /// Does the reverse of ApplyDcbSettings: it maps the DCB flags back to a StreamProtocol.
        /// XonXoff is tested first. A DCB with neither complete set of flags, for example CTS flow
        /// without RTS handshake, counts as None. With an invalid handle it reads whatever
        /// commConfig already holds.
        /// </summary>
        internal void LoadFlowProtocol(IntPtr Handle)
        {
            // check if handle is valid
            if (Win32Native.IsHandleValid(Handle))
                NativeSerialApi.GetCommState(Handle, out commConfig.Dcb);

            if ((commConfig.Dcb.Flags & (DcbFlags.Binary | DcbFlags.OutX | DcbFlags.InX)) == (DcbFlags.Binary | DcbFlags.OutX | DcbFlags.InX))
            {
                fStreamProtocol = StreamProtocol.XonXoff;
            }
            else if ((commConfig.Dcb.Flags & (DcbFlags.Binary | DcbFlags.OutxCtsFlow | DcbFlags.RtsControlHandshake)) == (DcbFlags.Binary | DcbFlags.OutxCtsFlow | DcbFlags.RtsControlHandshake))
            {
                fStreamProtocol = StreamProtocol.Hardware;
            }
            else
            {
                fStreamProtocol = StreamProtocol.None;
            }
        }

        internal void ApplyTimeouts(IntPtr Handle)
        {
            // check if handle is valid
            if (Win32Native.IsHandleValid(Handle))
            {
                if ((NativeSerialApi.SetCommTimeouts(Handle, ref fTimeouts)) != true)
                {
                    throw new Exception("Apply timeouts is failed!");
                }
            }

        }
        #endregion

        internal uint GetBaudRate()
        {
            return commConfig.Dcb.BaudRate;
        }

        /// <summary>
        /// Each setter below changes one DCB field and then calls ApplyDcbSettings, so an open port
        /// takes the value at once and a failure shows up as an exception from the setter.
        /// </summary>
        internal void SetBaudRate(uint value)
        {
            commConfig.Dcb.BaudRate = value;
            ApplyDcbSettings(Handle);
        }

        internal byte GetDataBits()
        {
            return commConfig.Dcb.ByteSize;
        }

        internal void SetDataBits(byte value)
        {
            commConfig.Dcb.ByteSize = value;
            ApplyDcbSettings(Handle);
        }

        internal Parity GetParity()
        {
            return (Parity)commConfig.Dcb.Parity;
        }

        /// <summary>
        /// The DCB parity-check flag follows the parity value, and the mask in ApplyDcbSettings
        /// keeps it.
        /// </summary>
        internal void SetParity(Parity value)
        {
            commConfig.Dcb.Parity = (byte)value;
            if (value != Parity.None)
            {
                //odd or even set check -  true
                commConfig.Dcb.Flags |= DcbFlags.Parity;
            }
            else
            {
                //none set check - false
                commConfig.Dcb.Flags &= ~DcbFlags.Parity;
            }
            //call the sate function
            ApplyDcbSettings(Handle);
        }

        internal StopBits GetStopBits()
        {
            return (StopBits)commConfig.Dcb.StopBits;
        }

        internal void SetStopBits(StopBits value)
        {
            commConfig.Dcb.StopBits = (byte)value;
            ApplyDcbSettings(Handle);
        }

        internal StreamProtocol GetFlowProtocol()
        {
            return fStreamProtocol;
        }

        internal void SetFlowProtocol(StreamProtocol value)
        {
            fStreamProtocol = value;
            ApplyDcbSettings(Handle);
        }

        internal RS485Modes GetRs485Mode()
        {
            return fRS485Mode;
        }

        internal void SetRs485Mode(RS485Modes value)
        {
            fRS485Mode = value;
            ApplyDcbSettings(Handle);
        }

        /// <summary>
        /// simulation of additional RS485 mode - before send
        /// </summary>
        private void RS485TurnBeforeSend()
        {
            // RTSHigh raises RTS and RTSLow lowers it. Every other non-None mode sets DTR, high
            // only for DTRHigh.
            if (this.GetRs485Mode() != RS485Modes.None)
            {
                if (this.GetRs485Mode() == RS485Modes.RTSHigh || this.GetRs485Mode() == RS485Modes.RTSLow)
                {
                    SetStateRTS(this.GetRs485Mode() == RS485Modes.RTSHigh);
                }
                else
                {
                    SetStateDTR(this.GetRs485Mode() == RS485Modes.DTRHigh);
                }
            }
        }

        /// <summary>
        /// simulation of additional RS485 mode - after send
        /// </summary>
        private void RS485TurnAfterSend()
        {
            // Polls the driver output queue every 50 ms until it is empty. The deadline restarts
            // whenever the queued count changes, so only a stall longer than WriteTotalTimeout
            // gives up. On that early return the line stays in its transmit state.
            if (this.GetRs485Mode() != RS485Modes.None)
            {
                int len = 0;
                int lastCount = 0;
                int timeOout;

                timeOout = Environment.TickCount + (int)GetWriteTotalTimeout();

                // With a write timeout of 0, a queue that has not moved between two polls fails
                // after about 50 ms. The first pass does not count, because lastCount starts at 0.
                while ((len = this.SizeNotYetSent) > 0)
                {
                    if (lastCount != len)
                    {
                        lastCount = len;
                        timeOout = Environment.TickCount + (int)GetWriteTotalTimeout();
                    }
                    else if (Environment.TickCount > timeOout)
                    {
                        Logging(DetailLevel.Debug, "RS485 mode fails in waiting buffer underrun");
                        return;
                    }

                    Thread.Sleep(50);
                }

                // Sets the opposite level to the one used before sending, so the transceiver goes
                // back to receive.
                if (this.GetRs485Mode() == RS485Modes.RTSHigh || this.GetRs485Mode() == RS485Modes.RTSLow)
                {
                    SetStateRTS(!(this.GetRs485Mode() == RS485Modes.RTSHigh));
                }
                else
                {
                    SetStateDTR(!(this.GetRs485Mode() == RS485Modes.DTRHigh));
                }
            }
        }

        internal uint GetReadTotalTimeout()
        {
            return fTimeouts.ReadTotalTimeoutConstant;
        }

        /// <summary>
        /// The interval and multiplier are zeroed, so a read's timeout is just this constant in
        /// milliseconds, whatever the read size.
        /// </summary>
        internal void SetReadTotalTimeout(uint value)
        {
            fTimeouts.ReadTotalTimeoutConstant = value;
            fTimeouts.ReadIntervalTimeout = 0;
            fTimeouts.ReadTotalTimeoutMultiplier = 0;
            ApplyTimeouts(Handle);
        }

        internal uint GetWriteTotalTimeout()
        {
            return fTimeouts.WriteTotalTimeoutConstant;
        }

        /// <summary>
        /// The multiplier is zeroed, so RS485TurnAfterSend and the driver both treat this value as
        /// a fixed wait.
        /// </summary>
        internal void SetWriteTotalTimeout(uint value)
        {
            fTimeouts.WriteTotalTimeoutConstant = value;
            fTimeouts.WriteTotalTimeoutMultiplier = 0;
            ApplyTimeouts(Handle);
        }

        public NrBaseSerialComm()
            : base()
        {
            // These are the queue sizes passed to SetupComm when the port opens. Changing them
            // later has no effect until the next open.
            BufferInSize = BufferOutSize = 4096;

            commConfig = new CommConfig();

            // size of parameters, used by windows functions
            commConfig.Size = (uint)Marshal.SizeOf(commConfig);
            // Windows reads these size fields to check the structures, so they are filled in
            // before any call that uses commConfig.
            commConfig.Dcb.Length = (uint)Marshal.SizeOf(commConfig.Dcb);

            // notification of received events
            inputStatus = new ComStat();
            outputStatus = new ComStat();

            fTimeouts = new CommTimeouts();

            // Fixed 128 KiB receive buffer. It caps how many bytes one DispatchEvents pass can
            // read.
            readBuffer = new byte[128 * 1024];

            fOverlappedThread = new NativeOverlapped();
            fOverlappedWriteThread = new NativeOverlapped();

            fWaitEventWriteThread = new ManualResetEvent(false);
            fWaitEventThread = new ManualResetEvent(false);

            fOverlappedThread.EventHandle = fWaitEventThread.SafeWaitHandle.DangerousGetHandle();
            fOverlappedWriteThread.EventHandle = fWaitEventWriteThread.SafeWaitHandle.DangerousGetHandle();
        }

        /// <summary>
        /// buffer size for data to be read 
        /// </summary>
        public uint BufferInSize { get { return dwBufferInSize; } set { dwBufferInSize = value; } }

        /// <summary>
        /// buffer size for data to be written 
        /// </summary>
        public uint BufferOutSize { get { return dwBufferOutSize; } set { dwBufferOutSize = value; } }

        /// <summary>
        /// The order matters. Pending errors are cleared, the queue sizes, timeouts and DCB are
        /// applied, and then the event mask is set. Handle is assigned before RS485TurnAfterSend
        /// because that method reads the queue and drives the lines through Handle. With an empty
        /// queue it only sets the receive level.
        /// </summary>
        protected override IntPtr RequestDeviceHandle()
        {
            // get the port symbolic name
            string sPortName = GetSelectedSymbolicName();

            IntPtr port = Win32Native.OpenHandle(sPortName);

            if (Win32Native.IsHandleValid(port) == true)
            {
                uint dwErrors;
                // Passes IntPtr.Zero for the status, so only the stored error state is cleared.
                NativeSerialApi.ClearCommError(port, out dwErrors, IntPtr.Zero);
                NativeSerialApi.SetupComm(port, BufferInSize, BufferOutSize);

                ApplyTimeouts(port);

                ApplyDcbSettings(port);

                //setup the all EvenHandlers
                NativeSerialApi.SetCommMask(port, EventMask.EV_ERR | EventMask.EV_BREAK |
                    EventMask.EV_RING | EventMask.EV_RLSD |
                    EventMask.EV_DSR | EventMask.EV_CTS |
                    EventMask.EV_RXFLAG | EventMask.EV_RXCHAR |
                    EventMask.EV_TXEMPTY);

                Handle = port;
                RS485TurnAfterSend();
            }
            return port;
        }

        /// <summary>
        /// OutQueue is read as the number of bytes still queued for transmission, and InQueue as the
        /// number of bytes received but not yet read. Both return 0 when the handle is invalid or
        /// the query fails.
        /// </summary>
        public int SizeNotYetSent
        {
            get
            {
                uint dwError = 0;

                if (IsHandleValid() && NativeSerialApi.ClearCommError(Handle, out dwError, ref outputStatus))
                    return (int)outputStatus.OutQueue;

                return 0;
            }
        }

        /// <summary>
        /// Uses the same ClearCommError call as SizeNotYetSent but returns the receive count. It
        /// also clears any pending error bits as a side effect.
        /// </summary>
        public int SizeNotYetRead
        {
            get
            {
                uint dwError;

                if (IsHandleValid() && NativeSerialApi.ClearCommError(Handle, out dwError, ref outputStatus))
                    return (int)outputStatus.InQueue;

                return 0;
            }
        }

        /// <summary>
        /// check which lines are switched on and which lines are switched of
        /// </summary>
        /// <returns>See Win32 API update</returns>
        public SerialPortSignals GetLinesState()
        {
            // Returns zero, meaning no line is active, when the port is closed or the status call
            // leaves the value unchanged.
            SerialPortSignals modemState = (SerialPortSignals)0;
            if (IsHandleValid())
                NativeSerialApi.GetCommModemStatus(Handle, out modemState);

            return modemState;
        }

        /// <summary>
        /// Adds the "\\?\" prefix to the base name when it is missing, so "COM3" becomes
        /// "\\?\COM3". A name that already has the prefix is left as it is.
        /// </summary>
        protected override string GetSelectedSymbolicName()
        {
            string s = base.GetSelectedSymbolicName();
            if (s.IndexOf(@"\\?\") != 0)
                s = @"\\?\" + s;
            return s;
        }

        /// <summary>
        /// Name of the port, which is open for use
        /// </summary>
        public string PortName
        {
            get
            {
                // Gives the name without the "\\?\" prefix. The setter stores the value as given,
                // so both forms are accepted.
                if (String.IsNullOrEmpty(DeviceName)) return "";
                return DeviceName.Replace(@"\\?\", "");
            }
            set
            {
                DeviceName = value;
            }
        }

        /// <summary>
        /// event appears ones the line signal is changing
        /// </summary>
        public event SignalsEventHandler OnSignals;
        /// <summary>
        /// event appears when an error is detected
        /// </summary>
        public event CommErrorEventHandler OnCommError;

        /// <summary>
        /// set DTR on or off
        /// </summary>
        /// <param name="state"></param>
        /// <returns> True when successful otherwise False</returns>
        public bool SetStateDTR(bool state)
        {
            // Returns false while the port is closed, so RS485 switching does nothing before the
            // port opens.
            if (IsHandleValid() == true)
                return NativeSerialApi.EscapeCommFunction(Handle, state ? LineSignal.SETDTR : LineSignal.CLRDTR);

            return false;
        }

        /// <summary>
        /// set RTS on or off
        /// </summary>
        /// <param name="state"></param>
        /// <returns> True when successful otherwise False</returns>
        public bool SetStateRTS(bool state)
        {
            if (IsHandleValid() == true)
                return NativeSerialApi.EscapeCommFunction(Handle, state ? LineSignal.SETRTS : LineSignal.CLRRTS);
            return false;
        }

#region public methods

        /// <summary>
        /// write as much bytes as is contained in the buffer. Function blocks the thread
        /// until all data is successfully written or IO thread error occurs
        /// </summary>
        public override int Write(byte[] buffer, int offset, int count)
        {
            // Switches the RS485 line before queuing the data. The line is switched back later, on
            // the event thread, when EV_TXEMPTY reaches DoOutputData.
            this.RS485TurnBeforeSend();
            return base.Write(buffer, offset, count);
        }

        /// <summary>
        /// write as much bytes as is contained in the buffer. After complete write,
        /// the writeCallback is called
        /// </summary>
        public override IAsyncResult BeginWrite(byte[] buffer, int offset, int count)
        {
            this.RS485TurnBeforeSend();
            return base.BeginWrite(buffer, offset, count);
        }

        protected override bool DoOutputData()
        {
            // Runs on the event thread. It blocks that thread for up to the write timeout while
            // the queue drains, and only after that does base processing run.
            this.RS485TurnAfterSend();
            return base.DoOutputData();
        }

        #endregion

        /// <summary>
        /// Each value under SERIALCOMM holds a port's DOS name, such as COM1. The value names
        /// themselves are not used. An empty list results when the key is absent.
        /// </summary>
        private List<string> EnumSerialPorts()
        {
            List<string> result = new List<string>();
            RegistryKey key = Registry.LocalMachine.OpenSubKey(@"HARDWARE\DEVICEMAP\SERIALCOMM");
            if (key != null)
            {
                for (int i = 0; i < key.ValueCount; i++)
                {
                    result.Add(key.GetValue(key.GetValueNames()[i]).ToString());
                }
            }
            return result;
        }

        /// <summary>
        /// build a list, which serial ports are available
        /// </summary>
        protected override void DeviceListLoad()
        {
            DeviceListClear();

            List<string> ports = EnumSerialPorts();
            List<NrDevice> devices = new List<NrDevice>();
            // FullPresent also asks for devices that are not present and drops registry ports that
            // no device matches. None skips the Plug and Play search completely and lists registry
            // ports without details.
            bool allPorts = (portsFilter == EnumPortsType.FullPresent);
            if (portsFilter != EnumPortsType.None)
            {

                DeviceInstaller.EnumDevices(DeviceInstaller.GUID_DEVINTERFACE_MODEM, allPorts, false, true, devices);
                DeviceInstaller.EnumDevices(DeviceInstaller.GUID_DEVINTERFACE_COMPORT, allPorts, false, true, devices);
                DeviceInstaller.EnumDevices(DeviceInstaller.GUID_DEVINTERFACE_SERENUM_BUS_ENUMERATOR, allPorts, false, true, devices);
                DeviceInstaller.EnumDevices(DeviceInstaller.GUID_DEVCLASS_PORTS, allPorts, true, false, devices);
                DeviceInstaller.EnumDevices(DeviceInstaller.GUID_DEVCLASS_INFRARED, allPorts, true, false, devices);
                DeviceInstaller.EnumDevices(DeviceInstaller.GUID_DEVCLASS_ADAPTER, allPorts, true, false, devices);
                DeviceInstaller.EnumDevices(DeviceInstaller.GUID_DEVCLASS_BLUETOOTH, allPorts, true, false, devices);
                DeviceInstaller.EnumDevices(DeviceInstaller.GUID_DEVCLASS_MODEM, allPorts, true, false, devices);
                DeviceInstaller.EnumDevices(DeviceInstaller.GUID_DEVCLASS_MULTIFUNCTION, allPorts, true, false, devices);
                DeviceInstaller.EnumDevices(DeviceInstaller.GUID_DEVCLASS_MULTIPORTSERIAL, allPorts, true, false, devices);
                DeviceInstaller.EnumDevices(DeviceInstaller.GUID_DEVCLASS_LEGACYDRIVER, allPorts, true, false, devices);
                DeviceInstaller.EnumDevices(DeviceInstaller.GUID_DEVCLASS_COM0COM, allPorts, true, false, devices);
            }

            bool founded = false;
            NrDevice d;
            foreach (string port in ports)
            {
                d = new NrDevice();
                d.NameFriendly = port;
                d.NameDeviceDos = d.NameFriendly;
                d.PortName = d.NameFriendly;
                d.NameSymbolic = @"\\?\" + d.NameFriendly;
                if (portsFilter != EnumPortsType.None)
                {
                    founded = false;
                    // A device matches if its port name equals the registry name exactly, with a
                    // case-sensitive compare, or if its description contains the name in brackets,
                    // such as "(COM3)". A matched device is removed so it is not added again in
                    // the second pass. Only the first match is used.
                    foreach (NrDevice item in devices)
                    {
                        if (String.Compare(item.PortName, d.NameDeviceDos) == 0 ||
                            item.Description.IndexOf("(" + d.NameDeviceDos + ")", System.StringComparison.InvariantCultureIgnoreCase) >= 0)
                        {
                            d.Service = item.Service;
                            d.Description = item.Description;
                            if (!String.IsNullOrEmpty(d.Description))
                                d.NameFriendly = d.NameFriendly + " (" + item.Description + ")";
                            d.Driver = item.Driver;
                            d.Manufacturer = item.Manufacturer;
                            d.PortName = item.PortName;
                            d.RegKey = item.RegKey;
                            d.DevInst = item.DevInst;
                            d.InstanceId = item.InstanceId;
                            d.NamePdo = item.NamePdo;
                            founded = true;
                            // Removing the item while iterating is safe only because the loop
                            // breaks right after.
                            devices.Remove(item);
                            break;
                        }
                    }

                    if (allPorts && founded == false)
                        d = null;
                }
                if (d != null)
                    AddDeviceSorted(d);
            }


            if (portsFilter != EnumPortsType.None)
            {
                // Devices still left after matching are added when their port name starts with
                // COM. Data holds the port number, so "COM7" gives 7 and an unparsable suffix
                // gives 0.
                foreach (NrDevice dnp in devices)
                {
                    //only COM port inscribed items
                    if (dnp.PortName.IndexOf("COM") == 0)
                    {

                        d = new NrDevice();
                        d.NameFriendly = dnp.PortName;
                        d.NameDeviceDos = d.NameFriendly;
                        d.Data = (uint)NrUtils.StrToIntDef(dnp.PortName.Substring(3), 0);

                        d.Service = dnp.Service;
                        d.Description = dnp.Description;
                        if (!String.IsNullOrEmpty(d.Description))
                            d.NameFriendly = d.NameFriendly + " (" + dnp.Description + ")";
                        d.Driver = dnp.Driver;
                        d.Manufacturer = dnp.Manufacturer;
                        d.PortName = dnp.PortName;

                        d.RegKey = dnp.RegKey;

                        AddDeviceSorted(d);
                    }
                }
            }

            devices.Clear();

            // Runs after both passes so that the base processing sees the finished, sorted list.
            base.DeviceListLoad();

        }

        public override bool ConfigDialog()
        {
            // The base dialog may pick another device, so the port name is read only after it
            // returns true. The flow protocol is loaded first so that commConfig holds the current
            // DCB before the Windows dialog edits it.
            bool okClick = base.ConfigDialog();

            if (okClick == true)
            {
                LoadFlowProtocol(Handle);

                string portNum = GetSelectedSymbolicName().Replace(@"\\?\", "");

                // The Windows dialog fills commConfig directly. On OK, an open port gets the new
                // DCB, and fStreamProtocol is read back from it, or from the dialog's values if
                // the port is closed.
                okClick = NativeSerialApi.CommConfigDialog(portNum, Win32Native.GetMainWindowHandle(), out commConfig);
                if (okClick == true)
                {
                    if (this.IsHandleValid())
                        NativeSerialApi.SetCommState(Handle, out commConfig.Dcb);

                    LoadFlowProtocol(Handle);
                }
            }

            return okClick;
        }

        static NrBaseSerialComm()
        {
            // Checks the license once, before the type is first used. LicenseManager.Validate
            // throws if the check fails, and then the type cannot be used.
            LicenseManager.Validate(typeof(NrBaseSerialComm));
        }

    }
}
