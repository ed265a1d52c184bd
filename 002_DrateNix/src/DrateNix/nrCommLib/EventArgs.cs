using System;

namespace DrateNix.nrCommLib
{
    /// <summary>
    /// Data passed with OnDataReceived and OnDataWrite: the bytes Buffer[Index .. Index+Count-1].
    /// A handler sets Handled when it has taken care of the data.
    /// </summary>
    public class DataEventArgs : EventArgs
    {
        public byte[] Buffer;
        public int Index;
        public int Count;
        public bool Handled;
        public bool Wait;

        public DataEventArgs()
        {
        }
    }

    /// <summary>
    /// Passed with OnFatalError; a handler sets IsHandled to keep the exception from being rethrown.
    /// </summary>
    public class FatalErrorEventArgs : EventArgs
    {
        public Exception Exception;
        public bool IsHandled;

        public FatalErrorEventArgs()
        {
        }
    }

    public delegate void DataEventHandler(object sender, DataEventArgs e);
    public delegate void FatalErrorEventHandler(object sender, FatalErrorEventArgs e);
    public delegate void DeviceEventHandler(object sender);
    public delegate void DeviceUpdateEventHandler(object sender, DeviceState state);
    public delegate void SignalsEventHandler(object sender, SerialPortSignals signals);
    public delegate void CommErrorEventHandler(object sender, int errorCode);
}
