using System;
using System.Threading;
using System.ComponentModel;
using System.Runtime.InteropServices;

using Microsoft.Win32.SafeHandles;

namespace DrateNix.nrCommLib
{
	// asynchronous mode communication object
	[LicenseProvider(typeof(Licensing.DecryptingLicenseProvider))]
	public class NrBaseAsyncResult : IAsyncResult, IDisposable
	{
		#region local variables
		private IntPtr fOverlapped;

        internal AsyncCallback asyncCallback;
        internal ManualResetEvent completedEvent;
		internal object asyncState;
        private bool fFreeEvent;
        private IntPtr fInternalBuffer;
        private int fSize;
        private int fOffset;
        private byte[] fBuffer;
		#endregion

		// each new asynchronous result shall have a service event (fOverlapped) assigned
		// the overlapped structure's sub-structure has its space for storing such an event

		public NrBaseAsyncResult(object userData, IntPtr pov)
		{
            asyncState = userData;
			fOverlapped = pov;

			completedEvent = new ManualResetEvent(false);

			// take over the event stored in the overlapped structure
            completedEvent.SafeWaitHandle = new SafeWaitHandle(Marshal.ReadIntPtr(pov, (Marshal.SizeOf(typeof(IntPtr)) * 2) + 8), false);
        }

		// a result for one read or write of count bytes at buffer[offset]: it owns its overlapped
		// structure (a manual-reset event, freed on Dispose) and an unmanaged buffer of count bytes,
		// filled from buffer[offset..] for a write, that CommitReadOperation copies back into buffer
		public NrBaseAsyncResult(object userData, byte[] buffer, int offset, int count)
			: this(userData, Win32Native.OverlappedNew(true))
		{
			fFreeEvent = true;
			fBuffer = buffer;
			fOffset = offset;
			fSize = count;
			fInternalBuffer = Marshal.AllocHGlobal(count);
			Marshal.Copy(buffer, offset, fInternalBuffer, count);
		}

		#region IDisposable
		public void Dispose()
		{
			completedEvent.Close();
			completedEvent = null;

            if (fInternalBuffer != IntPtr.Zero)
            {
                Marshal.FreeHGlobal(fInternalBuffer);
                fInternalBuffer = IntPtr.Zero;
            }

            // The overlapped block is freed only when fFreeEvent is set. Otherwise the block stays
            // owned by whoever created it.
            if (fFreeEvent)
                Win32Native.OverlappedFree(fOverlapped);

            fFreeEvent = false;
        }
		#endregion

		#region public properties
        public IntPtr InternalBuffer { get { return this.fInternalBuffer; } }

        public System.Threading.WaitHandle AsyncWaitHandle
		{
			get { return completedEvent; }
		}
		public object AsyncState
		{
			get { return asyncState; }
		}
		public bool CompletedSynchronously
		{
			get { return false; }
		}
		public bool IsCompleted
		{
            get { return this.completedEvent.WaitOne(0, false); }
		}
		public IntPtr Overlapped
		{
			get { return fOverlapped; }
		}
		#endregion

        internal virtual bool WaitOne(uint mseconds) => Win32Native.WaitForSingleObject(completedEvent.SafeWaitHandle.DangerousGetHandle(), mseconds) == 0;
        internal bool WaitForCompletion() => WaitOne(uint.MaxValue);

        /// <summary>
        /// Copies fSize bytes from the unmanaged buffer into fBuffer, starting at fOffset. The
        /// caller's array is filled only when this is called.
        /// </summary>
        public virtual byte[] CommitReadOperation() {
            if (this.fInternalBuffer != IntPtr.Zero)
                Marshal.Copy(this.fInternalBuffer, this.fBuffer, this.fOffset, this.fSize);

            return this.fBuffer;
        }

        static NrBaseAsyncResult()
        {
            LicenseManager.Validate(typeof(NrBaseAsyncResult));
        }
    }

}
