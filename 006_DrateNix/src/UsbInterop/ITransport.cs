/*
 * Declares an internal transport contract: open a device path to a handle, then read, write,
 * flush, reset, abort or time out per pipe, issue control requests, and wait on overlapped
 * handles.
 */
using System;
using System.Management;
using System.Security.Cryptography;
using DrateNix.nrCommLib;
using DrateNix.nrCommLib.Usb;

namespace UsbInterop
{
    internal interface ITransport
    {
        IntPtr Open(string devPath, object dev);
        void Close();

        int Write(Int32 pipeNum, IntPtr buffer, int offset, int count, IntPtr oVerlap);
        int Read(Int32 pipeNum, IntPtr buffer, int offset, int count, IntPtr oVerlap);
        bool IsOpen();
        bool FlushPipe(Int32 pipeNum);
        bool ResetPipe(Int32 pipeNum);
        bool AbortPipe(Int32 pipeNum);

        /// <summary>
        /// Both req and buffLen are passed by reference, so an implementation can change the
        /// caller's values.
        /// </summary>
        bool ControlTransfer(ref NrUsbRequest req, ref Int32 buffLen, IntPtr dataPtr);
        bool GetOverlappedResult(IntPtr oVerlap, out int byteTransferred, int waitCondition);
        bool WaitOverlapped(IntPtr oVerlap, out int byteTransferred, int timeOutMs);
        void SetPipeTimeout(Int32 pipeNum, Int32 timeOutMs);
    }
}
