using System;
using System.Runtime.InteropServices;
using System.Threading;
using System.ComponentModel;
using System.Drawing;
using System.Windows.Forms;
using w32 = DrateNix.nrCommLib.Win32Native;

namespace DrateNix.nrCommLib.Usb
{
    [LicenseProvider(typeof(Licensing.DecryptingLicenseProvider))]
    [ToolboxBitmap(typeof(NrUsbPipePair), "Resources.nrUsbPipePair.bmp")]
    [ToolboxItem(true)]
    [Description("I/O operations with USB pipes")]
    public class NrUsbPipePair : NrBaseIO
    {
        #region Private

        private const int ErrorIoPending = 997;

        private int outSize;
        private int inSize;

        private byte pipeIN;
        private byte pipeOUT;

        private AutoResetEvent eventOverlapDone = new AutoResetEvent(false);

        private IntPtr overlappedRead;

        #endregion

        #region Constructors.

        public NrUsbPipePair()
        {
            global::Utilities.Coordinator.Initialize();
            TimeoutRead = 1000;
            TimeoutWrite = 1000;
        }

        public NrUsbPipePair(NrUsb usb)
        {
            global::Utilities.Coordinator.Initialize();
            TimeoutRead = 1000;
            TimeoutWrite = 1000;
            this.Usb = usb;
        }

        static NrUsbPipePair()
        {
            LicenseManager.Validate(typeof(NrUsbPipePair));
        }

        #endregion

        #region Public - Properties

        /// <summary>
        /// Selected USB Hub/Device.
        /// </summary>
        [Browsable(false)]
        public NrUsb Usb { get; set; }

        /// <summary>
        /// Input pipe.
        /// </summary>
        public int PipeInput { get; set; }

        /// <summary>
        /// Output pipe.
        /// </summary>
        public int PipeOutput { get; set; }

        /// <summary>
        /// Connection timeout for read operations in ms.
        /// </summary>
        public int TimeoutRead { get; set; }

        /// <summary>
        /// Connection timeout for write operations in ms.
        /// </summary>
        public int TimeoutWrite { get; set; }

        #endregion

        private void InitializePipes()
        {
            pipeIN = 0;
            pipeOUT = 0;

            if (null != Usb && null != Usb.UsbDevice)
            {
                if (PipeInput >= 0 && PipeInput < Usb.UsbDevice.PipeCount)
                {
                    pipeIN = Usb.UsbDevice[PipeInput].ID;
                    inSize = (int)Usb.UsbDevice[PipeInput].MaxPacketSize;
                }
                if (PipeOutput >= 0 && PipeOutput < Usb.UsbDevice.PipeCount)
                {
                    pipeOUT = Usb.UsbDevice[PipeOutput].ID;
                    outSize = (int)Usb.UsbDevice[PipeOutput].MaxPacketSize;
                }
            }

            // At least one valid pipe must be selected. A pipe index out of range leaves its ID at
            // 0, which means unused.
            if (pipeOUT == 0 && pipeIN == 0)
                throw new UsbNoPipesException();
        }

        protected override IntPtr RequestDeviceHandle()
        {
            if (null == Usb)
                throw new NoSelectedDeviceException();

            InitializePipes();

            return Usb.Handle;
        }

        protected override void RequestDeviceHandleClose()
        {
            // This wakes anything waiting on the overlap event before the handle is marked
            // invalid.
            eventOverlapDone.Set();
            Handle = w32.INVALID_HANDLE_VALUE;
        }

        public void Abort()
        {
            if (Usb.GetTransport().IsOpen())
            {
                if (pipeOUT != 0)
                    Usb.GetTransport().AbortPipe(pipeOUT);
                if (pipeIN != 0)
                    Usb.GetTransport().AbortPipe(pipeIN);
            }
        }

        public void Reset()
        {
            if (IsHandleValid())
            {
                if (pipeOUT != 0)
                    Usb.GetTransport().ResetPipe(pipeOUT);
                if (pipeIN != 0)
                    Usb.GetTransport().ResetPipe(pipeIN);
            }
        }

        public void Flush()
        {
            if (IsHandleValid())
            {
                if (pipeOUT != 0)
                    Usb.GetTransport().FlushPipe(pipeOUT);
                if (pipeIN != 0)
                    Usb.GetTransport().FlushPipe(pipeIN);
            }
        }

        public override int Write(byte[] buffer, int offset, int count)
        {
            int returned = 0;
            IntPtr ptrOverlapped = w32.OverlappedNew(false);
            IntPtr ptrBuffer = Marshal.AllocHGlobal(count);
            // The data is copied from the offset into a fresh buffer, yet the offset is still
            // passed on; Transport.Write does not use it.
            Marshal.Copy(buffer, offset, ptrBuffer, count);
            try
            {
                Usb.GetTransport().SetPipeTimeout(pipeOUT, TimeoutWrite);
                returned = Usb.GetTransport().Write(pipeOUT, ptrBuffer, offset, count, ptrOverlapped);
                if (returned <= 0 && Marshal.GetLastWin32Error() != ErrorIoPending)
                    throw new Win32Exception();
                // Write always returns 0, so the wait runs whenever the last error is 997.
                if (returned <= 0 && Marshal.GetLastWin32Error() == ErrorIoPending)
                {
                    if (!Usb.GetTransport().WaitOverlapped(ptrOverlapped, out returned, TimeoutWrite))
                    {
                        int errorCode = Marshal.GetLastWin32Error();
                        Usb.GetTransport().AbortPipe(pipeOUT);
                        throw new Win32Exception(errorCode);
                    }
                }
            }
            finally
            {
                w32.OverlappedFree(ptrOverlapped);
                Marshal.FreeHGlobal(ptrBuffer);
            }

            return returned;
        }
        public override IAsyncResult BeginWrite(byte[] buffer, int offset, int count)
        {
            NrBaseAsyncResult result = new NrBaseAsyncResult(null, buffer, offset, count);
            Usb.GetTransport().SetPipeTimeout(pipeOUT, TimeoutWrite);
            if (Usb.GetTransport().Write(pipeOUT, result.InternalBuffer, offset, count, result.Overlapped) <= 0 && Marshal.GetLastWin32Error() != ErrorIoPending)
            {
                result.Dispose();
                throw new Win32Exception();
            }

            return result;
        }

        public override int Read(byte[] buffer, int offset, int count)
        {
            int returned = 0;
            IntPtr ptrOverlapped = w32.OverlappedNew(false);
            IntPtr ptrBuffer = Marshal.AllocHGlobal(count);
            try
            {
                Usb.GetTransport().SetPipeTimeout(pipeIN, TimeoutRead);
                returned = Usb.GetTransport().Read(pipeIN, ptrBuffer, offset, count, ptrOverlapped);
                if (returned <= 0 && Marshal.GetLastWin32Error() == ErrorIoPending)
                {
                    // On timeout the IN pipe is aborted so the pending read does not complete
                    // later into freed memory.
                    if (!Usb.GetTransport().WaitOverlapped(ptrOverlapped, out returned, TimeoutRead))
                    {
                        int errorCode = Marshal.GetLastWin32Error();
                        Usb.GetTransport().AbortPipe(pipeIN);

                        throw new Win32Exception(errorCode);
                    }
                }
                // count bytes are copied back even when fewer arrived, so the tail holds whatever
                // the unmanaged buffer contained.
                Marshal.Copy(ptrBuffer, buffer, offset, count);
            }
            finally
            {
                w32.OverlappedFree(ptrOverlapped);
                Marshal.FreeHGlobal(ptrBuffer);
            }

            return returned;
        }

        protected internal override IAsyncResult BeginRead(byte[] buffer, int offset, int count)
        {
            NrBaseAsyncResult result = new NrBaseAsyncResult(null, buffer, offset, count);
            Usb.GetTransport().SetPipeTimeout(pipeIN, TimeoutRead);
            if (Usb.GetTransport().Read(pipeIN, result.InternalBuffer, offset, count, result.Overlapped) <= 0 && Marshal.GetLastWin32Error() != ErrorIoPending)
            {
                result.Dispose();
                throw new Win32Exception();
            }

            return result;
        }

        protected internal override int GetAsyncResult(IntPtr ptrOverlapped, bool wait)
        {
            int returned = 0;
            if (!Usb.GetTransport().WaitOverlapped(ptrOverlapped, out returned, -1))
                throw new Win32Exception();

            return returned;
        }

        /// <summary>
        /// The buffer is one max packet of the IN pipe, so each iteration delivers at most inSize
        /// bytes.
        /// </summary>
        protected override void ThreadExecute()
        {
            byte[] readBuffer = new byte[inSize];
            IntPtr lpBuffer = Marshal.AllocHGlobal(inSize);
            overlappedRead = w32.OverlappedNew(false);
            while (!eventThreadTerminated.WaitOne(0) && IsHandleValid())
            {
                int res;
                try
                {
                    // A timeout of 0 is sent for background reads, and the wait below is unbounded
                    // (-1); stopping relies on the terminate event and on aborting the pipe.
                    Usb.GetTransport().SetPipeTimeout(pipeIN, 0);
                    res = Usb.GetTransport().Read(pipeIN, lpBuffer, 0, readBuffer.Length, overlappedRead);
                    // Termination is checked again after each blocking step, so no data is
                    // delivered after a stop request.
                    if (eventThreadTerminated.WaitOne(0))
                        break;

                    if (res <= 0 && Marshal.GetLastWin32Error() == ErrorIoPending)
                    {
                        bool bSuccess = Usb.GetTransport().WaitOverlapped(overlappedRead, out res, -1);
                        if (eventThreadTerminated.WaitOne(0) || (!bSuccess && Marshal.GetLastWin32Error() != ErrorIoPending))
                            break;
                    }

                    // The overlapped is reset so its event can be reused by the next read.
                    w32.OverlappedClear(overlappedRead);
                }
                catch (Exception)
                {
                    break;
                }
                if (res > 0)
                {
                    Marshal.Copy(lpBuffer, readBuffer, 0, res);
                    DoInputData(readBuffer, 0, res);
                }
            }
            w32.OverlappedFree(overlappedRead);
            Marshal.FreeHGlobal(lpBuffer);
            // This is set on exit so that ThreadStop waiting on the event is released even when
            // the loop ended because of an error.
            eventThreadTerminated.Set();
        }

        protected override void ThreadStop(bool flWait)
        {
            eventThreadTerminated.Set();
            // Aborting the IN pipe ends a pending read; the thread frees the overlapped itself.
            if (null != Usb && pipeIN != 0 && Usb.GetTransport().IsOpen())
                Usb.GetTransport().AbortPipe(pipeIN);
            base.ThreadStop(flWait);
        }

        public event DataEventHandler OnDataReceived
        {
            // Subscriptions go through objLock because the reader thread raises this event.
            add { lock (objLock) base.OnDataReceived += value; }
            remove { lock (objLock) base.OnDataReceived -= value; }
        }

        public NrBaseDataProcessor DataProcessor { get { return (NrBaseDataProcessor)dataProcessor; } set { dataProcessor = value; } }

        public TextBoxBase Terminal { get { return fTerminal; } set { SetTerminal(value); } }
    }
}
