using System;
using System.IO;
using System.Text;
using System.Threading;
using System.Diagnostics;
using System.Collections.Generic;
using System.Runtime.InteropServices;
using System.Runtime.CompilerServices;
using System.ComponentModel;
using System.Windows.Forms;
using System.Management;

namespace DrateNix.nrCommLib
{
  [ToolboxItem(false)]
  [LicenseProvider(typeof(Licensing.DecryptingLicenseProvider))]
/// <summary>
/// Base implementation for several variants of Device IO implementations.<br></br>
/// </summary>
public class NrBaseIO : Component, InrLogging
{
        // component setup: events and internal state

    protected InrDataProcessor dataProcessor;
    protected object objLock = new object();
    protected Encoding fEncoding;
    protected DataEventArgs fDefDataArg = new DataEventArgs();

    /// <summary>
    /// the default event for handling incomming data
    /// </summary>
    protected event DataEventHandler OnDataReceived;
    /// <summary>
    /// the default event for notifying outgoing data
    /// </summary>
    protected event EventHandler OnDataSent;
    /// <summary>
    /// Event notification for handling fatal errors
    /// </summary>
    public event FatalErrorEventHandler OnFatalError;

    /// <summary>
    /// intermediary function, may be used to coordinate stages between low- und high-level code
    /// </summary>
    protected void HandleFatalError(BaseException exception)
    {
      bool flHandled = false;
      Logging(DetailLevel.Error, Resources.Resource.LogFatalErrorPrefix + exception.Message);
      if (OnFatalError != null) {
        FatalErrorEventArgs args = new FatalErrorEventArgs();
        args.Exception = exception;
        OnFatalError(this, args );
        flHandled = args.IsHandled;
      }
      // Unless a handler set IsHandled, the exception is rethrown to the caller after it has been
      // logged.
      if (!flHandled)
        throw exception;
    }

    protected void DoStateNotify(DeviceState idState)
    {
      if (OnUpdateState!=null) OnUpdateState(this, idState);
    }

    /// <summary>
    /// update device information and raises device-state refresh
    /// </summary>
    public virtual void Update()
    {
      DeviceListLoad();
      DoStateNotify( DeviceState.DeviceListChanged);
    }


    /// <summary>
    /// suited device details can be inspected and adjustet. MsgBox oriented
    /// </summary>
    public virtual bool ConfigDialog()
    {
      // With no device selected, the dialog succeeds only if a name was given directly.
      if (DeviceIndex<0)
        return (!string.IsNullOrEmpty(fDeviceName));
      return true;
    }

    List<NrDevice> fDevices;

    /// <summary>
    /// internal list of devices found by query
    /// </summary>
    protected List<NrDevice> listDevices
    {
      get { return fDevices; }
    }

    bool flNeedLoad = true;
    /// <summary>
    /// first device found, lazy init
    /// </summary>
    protected virtual void FirstDeviceListLoad()
    {
      if (flNeedLoad) {
        DeviceListLoad();
        flNeedLoad = false;
      }
    }

    protected string fDeviceName;
    /// <summary>
    /// internal device name, may be symbolic or friendly
    /// </summary>
    protected internal virtual string DeviceName
    {
      get { return fDeviceName; }
      set 
      {
        // Null and empty are both stored as "" and leave the current index as it is.
        if (string.IsNullOrEmpty(value)) {
          fDeviceName = "";
          return;
        }
        fDeviceName = value;
        // When the name matches no device, the index becomes -1 and the name is stored exactly as
        // given, so an unknown device can still be opened by name.
        DeviceIndex = IndexOfDeviceByName(value);
        // A match by friendly name or port name is normalized to the symbolic name.
        if (DeviceIndex>=0)
          fDeviceName = this[DeviceIndex].NameSymbolic;
      }
    }

    /// <summary>
    /// internal device index. negative if invalid
    /// </summary>
    protected int fDeviceIndex;

    protected virtual string GetSelectedSymbolicName()
    {
      // An explicitly set name takes precedence over the selected index.
      if (!string.IsNullOrEmpty(fDeviceName))
        return fDeviceName;
      if (DeviceIndex>=0)
        return this[DeviceIndex].NameSymbolic;
      return "";
    }


    


    protected void DeviceListClear()
    {
      for (int i=0;i<fDevices.Count;i++)
        fDevices[i] = null;
      fDevices.Clear();
    }
    /// <summary>
    /// device iteration, may be overriden
    /// </summary>
    protected virtual void DeviceListLoad()
    {
      // Overrides should call this after filling the list so that the lazy load does not run again
      // and listeners are notified.
      flNeedLoad = false;
      DoStateNotify( DeviceState.DeviceListChanged);
    }

    /// <summary>
    /// add device into list without preflight checks
    /// </summary>
    /// <exception cref="ArgumentNullException"></exception>
    protected void AddDevice(NrDevice aDevice)
    {
      aDevice.fParent = this;
      // fIndex records the position at append time and stays correct only while devices are
      // appended, not inserted or sorted.
      aDevice.fIndex = fDevices.Count;
      fDevices.Add(aDevice);
    }
    /// <summary>
    /// add device into sorted list without preflight checks
    /// </summary>
    protected void AddDeviceSorted(NrDevice aDevice)
    {
      int i;
      int Cnt = fDevices.Count;            // Count is optimized property, repeated calls better avoided
      int cv=0;
      i=Cnt;
      // Finds the first entry that sorts after the new device; an equal entry means a duplicate,
      // which is dropped without being added.
      foreach(NrDevice cii in fDevices) {
        cv = CompareDevices(cii,aDevice);
        if (cv==0)
          return;
        if (cv>0) {
          i = fDevices.LastIndexOf(cii);
          break;
        }
      }
      // Unlike AddDevice, this does not set fIndex, because inserting shifts the positions of the
      // later entries.
      if (i==fDevices.Count)
        fDevices.Add(aDevice);
      else
        fDevices.Insert(i, aDevice);
      aDevice.fParent = this;
    }
    /// <summary>
    /// overridable device compare function, may be overriden
    /// </summary>
    protected virtual int CompareDevices(NrDevice aDevice0, NrDevice aDevice1)
    {
      return string.Compare(aDevice0.NameSymbolic, aDevice1.NameSymbolic);
    }
    /// <summary>
    /// additional device sorting, may be overriden
    /// </summary>
    protected void  SortDeviceList()
    {
      fDevices.Sort(CompareDevices);
    }

    protected virtual void SetDeviceIndex(int aIndex)
    {
      // An index outside the list selects no device (-1). Listeners are notified even when the
      // index does not change.
      if ((aIndex>=0) && (aIndex<fDevices.Count))
        fDeviceIndex = aIndex;
      else
        fDeviceIndex = -1;
      DoStateNotify( DeviceState.DeviceChanged);
    }

    [Browsable(false)]
    public int DeviceIndex
    {
      get { return fDeviceIndex; }
      set { SetDeviceIndex(value); }
    }

    public int IndexOfDevice(NrDevice aDevice)
    {
      return fDevices.IndexOf(aDevice);
    }

    protected virtual int IndexOfDeviceByName(string sName)
    {
      // Names are compared case-insensitively in the order friendly, symbolic, then port name, and
      // the first device with any match wins.
      for (int i=0;i<DeviceCount;i++) {
        if (string.Compare(this[i].NameFriendly, sName,true )==0)
          return i;
        if (string.Compare(this[i].NameSymbolic, sName,true )==0)
          return i;
        if (string.Compare(this[i].PortName, sName,true )==0)
          return i;
      }
      return -1;
    }

/// <summary>
/// current device
/// </summary>
    protected NrDevice Device
    {
      get { 
        if (DeviceIndex<0)
          return null;
        return this[DeviceIndex];
      }
    }
/// <summary>
/// total number of available devices, depends on current driver<br></br>
/// </summary>
    [Browsable(false)]
    public int DeviceCount
    {
      get {
        // The first access to the list loads it lazily. A load that an override of DeviceListLoad
        // triggers itself also clears the flag.
        FirstDeviceListLoad();
        return fDevices.Count;
      }
    }
/// <summary>
/// indentified device in list, zero based<br></br>
/// </summary>
/// <exception cref="ArgumentOutOfRangeException"></exception>
    [IndexerName("Devices")]
    [Browsable(false)]
    public NrDevice this[int index]
    {
      get {
        FirstDeviceListLoad();
        return fDevices[index];
      }
    }
/// <summary>
/// some classification about this IO for UI handling<br></br>
/// </summary>
    protected virtual bool IsReadNeeded()
    {
      // With no data processor and no terminal, reading matters only if someone listens to
      // OnDataReceived. In Auto mode this decides whether Open starts the monitor thread.
      if ((dataProcessor==null) && (fTerminal==null))
        return (OnDataReceived !=null);
      return true;
    }

    protected virtual bool DoInputData(byte[] Data, int index, int count)
    {
      bool flHandled = false;
      if (dataProcessor != null)
        flHandled = dataProcessor.DataReadHandler(Data, index, count, true);
      if (OnDataReceived != null) {
        fDefDataArg.Buffer = Data;
        fDefDataArg.Index = index;
        fDefDataArg.Count = count;
        fDefDataArg.Handled = false;
        // The same shared args object is reused for every read. Handlers must copy Buffer, Index
        // and Count if they need them after returning.
        InvokedCall(OnDataReceived, new object[] {this, fDefDataArg});
        // The event result replaces the data processor's result, so a raised event decides on its
        // own whether the terminal echo follows.
        flHandled = fDefDataArg.Handled;
      }

      // Data reaches the terminal only when neither the data processor nor the event handler
      // marked it handled.
      if (!flHandled && fTerminal != null)
        terminal_write(fEncoding.GetString(Data, index, count));
      return flHandled;
    }

    protected virtual bool DoOutputData()
    {
      bool flHandled = false;
      if (OnDataSent != null) {
        InvokedCall(OnDataSent, new object[] { this, EventArgs.Empty });
        flHandled = true;
      }
      return flHandled;
    }
/// <summary>
/// input method, may be called by an input thread<br></br>
/// </summary>
/// <exception cref="Win32Exception"></exception>
    public virtual int Write(byte[] buffer, int offset, int count)
    {
      int BytesWritten = 0;
      // A fresh overlapped structure is created for each blocking call and is always freed, even
      // when the call throws.
      IntPtr ptrOverlapped = Win32Native.OverlappedNew(false);
      try {
        // While the device is inactive, the write is skipped and 0 bytes are reported.
        if (Active)
          BytesWritten = Win32Native.Write(Handle, buffer, offset, count, ptrOverlapped, true);
        else
          BytesWritten = 0;
      } finally {
        Win32Native.OverlappedFree(ptrOverlapped);
      }
      return BytesWritten;
    }

/// <summary>
/// input method, may be called by an input thread<br></br>
/// </summary>
    public void Write(char[] buffer, int offset, int count)
    {
      byte[] b = fEncoding.GetBytes(buffer, offset, count);
      Write(b, 0, b.Length);
    }

/// <summary>
/// input method, may be called by an input thread<br></br>
/// </summary>
    public void Write(string text)
    {
      byte[] b;
      b = fEncoding.GetBytes(text);
      Write(b, 0, b.Length);
    }

    public void Write(char ch)
    {
      byte[] b;
      b = fEncoding.GetBytes(Convert.ToString(ch));
      Write(b, 0, b.Length);
    }

    public virtual IAsyncResult BeginWrite(byte[] buffer, int offset, int count)
    {
      int dwBytesWritten = 0;
      NrBaseAsyncResult oRes;
      oRes = new NrBaseAsyncResult(null, buffer, offset, count);
      // The overlapped structure and the data buffer belong to the returned result, so the caller
      // must keep it alive until the operation completes.
      if (!Win32Native.WriteFile(Handle, oRes.InternalBuffer, (uint)count, out dwBytesWritten, oRes.Overlapped))
        if (Marshal.GetLastWin32Error() != Win32Native.ERROR_IO_PENDING)
        {
          oRes.Dispose();
          throw new Win32Exception();
        }
      return oRes;
    }

/// <summary>
/// input method, may be called by an input thread<br></br>
/// </summary>
    public virtual int Read(byte[] buffer, int offset, int count)
    {
      int BytesRead = 0;
      IntPtr ptrOverlapped = Win32Native.OverlappedNew(false);
      try {
        BytesRead = Win32Native.Read(Handle, buffer, offset, count, ptrOverlapped, true);
      } finally {
        Win32Native.OverlappedFree(ptrOverlapped);
      }
      return BytesRead;
    }

/// <summary>
/// input method, may be called by an input thread<br></br>
/// </summary>
    public int Read(char[] buffer, int offset, int count)
    {
      // The byte buffer holds at most count bytes, so no more than count chars are decoded into
      // the destination.
      int nDestLength = count;
      byte[] b = new byte[nDestLength];
      int rc = Read(b, 0, b.Length);
      if (rc > 0)
        rc = fEncoding.GetChars(b, 0, rc, buffer, offset);
      b = null;
      return rc;
    }

    protected internal virtual IAsyncResult BeginRead(byte[] buffer, int offset, int count)
    {
      int dwBytesRead = 0;
      NrBaseAsyncResult oRes;
      oRes = new NrBaseAsyncResult(null, buffer, offset, count);
      if (!Win32Native.ReadFile(Handle, oRes.InternalBuffer, count, out  dwBytesRead, oRes.Overlapped))
        if (Marshal.GetLastWin32Error() != Win32Native.ERROR_IO_PENDING)
        {
          oRes.Dispose();
          throw new Win32Exception();
        }
      return oRes;
    }

   protected internal virtual int GetAsyncResult(IntPtr ptrOverlapped, bool wait)
    {
      int BytesRead;
      // When wait is false and the operation is not yet done, this throws rather than returning 0.
      if (!Win32Native.GetOverlappedResult(Handle, ptrOverlapped, out BytesRead, wait))
        throw new Win32Exception();
      return BytesRead;
    }

    NrBaseIOStream fStream;

    /// <summary>
    /// Returns the underlying stream, could be used for direct stream operations.
    /// </summary>
    [Browsable(false)]
    public Stream BaseStream
    {
      get { return fStream; }
    }

    protected uint IntermediaGLobalValue = 0xFF012345;

    static NrBaseIO()
    {
      // Validated once per type load, before any instance is created.
      LicenseManager.Validate(typeof(NrBaseIO));
    }

    /// <summary>
    /// Create instance of IO-layer
    /// </summary>
    public NrBaseIO()
    {
      // Auto mode starts the monitor thread only when incoming data has somewhere to go.
      MonitorThreadMode = DataMonitorMode.Auto;
      Priority = ThreadPriority.Normal;
      UseMainThread = true;
      fEncoding = Encoding.Default;
      InitializeState();
    }


    protected virtual void Destroy()
    {
      if (IsHandleValid())
        Close();
    }

    internal bool disposed = false;
    internal bool disposing = false;
    protected override void Dispose(bool disposing)
    {
      // Guards against running twice when both Dispose and the finalizer reach this point.
      if (!disposed)
      {
        // Close reads this flag when it stops the monitor thread, so it must be set before Destroy
        // runs.
        this.disposing = disposing;
        try {
          if (disposing) {
            Destroy();

          }
          disposed = true;
        } finally {
          base.Dispose(disposing);
        }
      }
    }
    ~NrBaseIO() {
      Dispose(false);
    }



    internal void InitializeState()
    {
      fStream = new NrBaseIOStream(this);
      fDevices = new List<NrDevice>();
      Handle = IntPtr.Zero;
      fDeviceIndex = -1;
      // The handler is created once, so SetTerminal can detach the exact same delegate instance
      // that it attached.
      keyPressEventHandler = new KeyPressEventHandler(TitleControl_KeyPress);
    }

    public void Logging(DetailLevel level, string message)
    {
      if (Log != null)
      {
        // An empty message logs system info instead of a text line.
        if (string.IsNullOrEmpty(message)) {
          Log.AddSysInfo();
          return;
        }
        Log.Add(level, this.GetType().Name + ". " + message);
      }
    }

    NrBaseLogFile fLog;
    public NrBaseLogFile Log
    {
      get { return fLog; }
      set { fLog = value; }
    }

    IntPtr fHandle;
    [Browsable(false)]
    public IntPtr Handle
    {
      get { return fHandle; }
      protected set { fHandle = value; }
    }

    /// <summary>
    /// Stepwise notification on device's connectivity status.
    /// </summary>
    public event DeviceUpdateEventHandler OnUpdateState;

 
    protected virtual bool IsHandleValid()
    {
      return Win32Native.IsHandleValid(Handle);
    }

    protected virtual IntPtr RequestDeviceHandle()
    {
      return IntPtr.Zero;
    }

    protected virtual void RequestDeviceHandleClose()
    {
      lock (objLock) {
        if (Handle != ((IntPtr)0)) {
          Win32Native.CloseHandle(Handle);
          Handle = ((IntPtr)0);
        }
      }
    }
    /// <summary>
    /// Open
    /// </summary>
    public virtual void Open()
    {
      lock (objLock) {
        IntPtr h = RequestDeviceHandle();
        Handle = h;
      }
      if (IsHandleValid()) {
        if (IsThreaded())
          ThreadStart();
        
        if (dataProcessor!=null) {
          dataProcessor.MediumObject = this;
          dataProcessor.MediumOpenedHandler();
        }
      } else
        HandleFatalError(new OpenDeviceException(Device != null ? Device.NameFriendly : fDeviceName));
    }

    protected void InvokedCall(Delegate eventHandler, params object[] args)
    {
      if (UseMainThread) {
        // Events are marshalled to the main window's thread when one exists. Without a main
        // window, or when already on its thread, the handler runs directly on the calling thread.
        IntPtr hWnd = Process.GetCurrentProcess().MainWindowHandle;
        Control ctrl = Control.FromHandle(hWnd);
        if (ctrl!=null && ctrl.InvokeRequired) {
          ctrl.Invoke(eventHandler, args);
          return;
        }
      }
      eventHandler.DynamicInvoke(args);
    }

    bool flUseMainThread = true;
    /// <summary>
    /// syncronization for Forms-framework is recommended
    /// </summary>
    public bool UseMainThread
    {
      get { return flUseMainThread; }
      set { flUseMainThread = value; }
    }

    /// <summary>
    /// event that is called after closing.
    /// </summary>
    public event DeviceEventHandler OnClose;
    /// <summary>
    /// interface, closes communication/event device handles
    /// </summary>
    public virtual void Close()
    {
      if (IsHandleValid()) {
        if (dataProcessor != null)
          dataProcessor.MediumClosedHandler();
        // The data processor is told before the handle is closed, so it can still use the medium
        // while it winds down.
        RequestDeviceHandleClose();
        // ThreadStop waits for the thread only when not disposing, so a Dispose(true) call sets
        // the terminate event but never joins or aborts the thread.
        if (IsThreaded())
          ThreadStop(!disposing);
      }
      DoStateNotify( DeviceState.Closed);
      if (OnClose!=null)
        InvokedCall(OnClose, this);
    }

    /// <summary>
    /// overridable access to dynamic property active. may be reflect the device handle as well.
    /// </summary>
    protected virtual bool GetActive()
    {
      // At design time no handle is kept open, so the stored flag stands in for the handle check.
      if (DesignMode)
        return fActive;
      return IsHandleValid();
    }
    /// <summary>
    /// dynamic property active may be used at design time as well
    /// </summary>
    protected virtual void SetActive(bool aActive)
    {
      // At design time the call always goes through, so the handle can be probed even when the
      // requested state seems unchanged.
      if ((aActive == Active) && (!DesignMode))
        return;

      if (aActive)
        Open();
      else
        Close();
      // At design time the device is opened only to record whether it can be opened; fActive keeps
      // that result and the handle is closed again at once.
      if (DesignMode) {
        fActive = IsHandleValid();
        if (fActive)
          Close();
      }
    }

    protected bool fActive;
    /// <summary>
    /// IO port's active state, asynchronous input not possible
    /// </summary>
    [Browsable(false)]
    public virtual bool Active
    {
      get { return GetActive(); }
      set { SetActive(value); }
    }

    private Thread thrdMonitorThread;

    /// <summary>
    /// ManualResetEvent object for terminating the thread
    /// </summary>
    protected ManualResetEvent eventThreadTerminated = new ManualResetEvent(false);

    ThreadPriority fPriority;
    public ThreadPriority Priority
    {
      get { return fPriority; }
      set { fPriority = value; }
    }

    DataMonitorMode fMonitorThreadMode;
    public DataMonitorMode MonitorThreadMode
    {
      get { return fMonitorThreadMode; }
      set { fMonitorThreadMode = value; }
    }

    protected bool IsThreaded()
    {
      // In Auto mode the thread starts only if IsReadNeeded says so. Enable always starts it, and
      // any other mode never does.
      if (MonitorThreadMode == DataMonitorMode.Auto)
        return IsReadNeeded();
      return MonitorThreadMode == DataMonitorMode.Enable;
    }

    protected virtual void ThreadStart()
    {
      Logging(DetailLevel.Debug, "Thread is starting ...");
      eventThreadTerminated.Reset();
      thrdMonitorThread = new Thread(new ThreadStart(ThreadExecute));
      thrdMonitorThread.IsBackground = true;
      thrdMonitorThread.Priority = Priority;
      thrdMonitorThread.Start();
      Logging(DetailLevel.Debug, "... thread started.");
    }
    protected virtual void ThreadStop(bool flWait)
    {
      Logging(DetailLevel.Debug, "ThreadStop("+flWait.ToString()+") ...");
      // A zero timeout only tests the event. If it is already set, the thread was already told to
      // stop, so only the reference is cleared.
      if (!eventThreadTerminated.WaitOne(0, true)) {
        eventThreadTerminated.Set();
        // Gives the monitor thread a short window to see the terminate event and leave on its own
        // before the join and the abort below are tried.
        Thread.Sleep(50);
        // next line is necessary, when the thread isn't responding for normal termination
        // IT IS DANGEROUS !
        if ( flWait && thrdMonitorThread!=null && (!thrdMonitorThread.Join(100))) {
          try {
            thrdMonitorThread.Abort();    // hard thread cancelling
          } catch {
          }
        }
      }
        thrdMonitorThread = null;
        Logging(DetailLevel.Debug, "... thread stopped");
    }

    protected virtual void ThreadExecute()
    {
    }

    // terminal mode functions

    protected void SetTerminal(TextBoxBase v) {
      // Attaching the same box twice is skipped, so KeyPress is never subscribed twice.
      if (!object.ReferenceEquals(fTerminal, v)) {
        if (fTerminal != null)
          fTerminal.KeyPress -= keyPressEventHandler;
        fTerminal = v;
        if (v != null)
          fTerminal.KeyPress += keyPressEventHandler;
      }
    }

    protected TextBoxBase fTerminal;
    private KeyPressEventHandler keyPressEventHandler;

    void TitleControl_KeyPress(object sender, KeyPressEventArgs e)
    {
      Write(Convert.ToString(e.KeyChar));
    }


    delegate void TerminalWriteHandler(string text);
    TerminalWriteHandler onSetTextCallback;


    object[] execParams = new object[1];

    private void terminal_write(string text)
    {
      if (fTerminal != null)
      {
        // The call comes back here on the UI thread. The shared one-element array is overwritten
        // by every cross-thread call.
        if (fTerminal.InvokeRequired)
        {
          if (onSetTextCallback==null)
            onSetTextCallback = new TerminalWriteHandler(terminal_write);
          execParams[0] = text;
          fTerminal.Invoke(onSetTextCallback, execParams);

        }
        else {
          fTerminal.AppendText(text);
        }
      }
    }

}  
}
