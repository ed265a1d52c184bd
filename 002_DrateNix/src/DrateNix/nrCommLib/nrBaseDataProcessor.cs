/*
 * Common base for the data processors. It routes outgoing bytes either to OnDataWrite subscribers
 * or to a DataStreamHelper, holds one thread-pool timer for timeouts, and forwards logging and
 * fatal errors. The timer starts stopped; ResetTimeout arms it, and DoAsyncTimeout, which derived
 * classes extend, logs and stops it. DataReadHandler only returns false here, and Active,
 * DataStream and MediumObject pass straight through to the helper.
 */
namespace DrateNix.nrCommLib
{
    using System;
    using System.Text;
    using System.Threading;
    using System.ComponentModel;
    using System.IO;
    using System.Windows.Forms;
    using System.Diagnostics;
    using DrateNix.nrCommLib.Resources;
    using DrateNix.nrCommLib.Protocols;
    using System.Runtime.CompilerServices;

    [LicenseProvider(typeof(Licensing.DecryptingLicenseProvider))]
    [ToolboxItem(false)]
    public class NrBaseDataProcessor : Component, InrDataProcessor, InrLogging
    {
        private System.Threading.Timer fTimer;
        /// <summary>
        /// Milliseconds used by subclasses when re-arming the timer; 10000 by default.
        /// </summary>
        protected uint defaultTimeout;
        private DataStreamHelper fDataHelper;
        public event FatalErrorEventHandler OnFatalError;
        public event DataEventHandler OnDataWrite;
        /// <summary>
        /// A single args object reused by every DataWrite call.
        /// </summary>
        DataEventArgs fDataReadArgs;
        Encoding fEncoding;
        protected Encoding Encoding { get { return fEncoding; } set { fEncoding = value; } }

        public NrBaseDataProcessor()
            : base()
        {
            fDataReadArgs = new DataEventArgs();
            defaultTimeout = 10000;
            fDataHelper = new DataStreamHelper(this);
            Encoding = Encoding.Default;
            // A due time of Infinite creates the timer stopped. Nothing fires until ResetTimeout
            // is given a non-zero value.
            fTimer = new System.Threading.Timer(new TimerCallback(DoAsyncTimeout), null, Timeout.Infinite, 0);
        }

        static NrBaseDataProcessor()
        {
            LicenseManager.Validate(typeof(NrBaseDataProcessor));
        }

        #region InrLogging Members

        public void Logging(DetailLevel level, string message)
        {
            if(Log != null)
            {
                // A null or empty message writes system information instead of a log line. Other
                // messages are prefixed with the runtime type name, so NrTelnet logs "NrTelnet.
                // Medium Opened".
                if (string.IsNullOrEmpty(message))
                {
                    Log.AddSysInfo();
                    return;
                }
                Log.Add(level, GetType().Name + ". " + message);
            }
        }

        private NrBaseLogFile fLog;
        public NrBaseLogFile Log
        {
            get { return fLog; }
            set { fLog = value; }
        }

        #endregion

        /// <summary>
        /// Logs the error, then lets OnFatalError subscribers decide. The exception is thrown
        /// unless one of them sets IsHandled, so with no subscribers it is always thrown.
        /// </summary>
        protected virtual void HandleFatalError(BaseException exception)
        {
            bool handled = false;//no message handled
            if(Log != null)
                Log.Add(DetailLevel.Error, Resource.LogFatalErrorPrefix + exception.Message);
            if(OnFatalError != null)
            {
                FatalErrorEventArgs handlerArgs = new FatalErrorEventArgs()
                {
                    Exception = exception
                };
                OnFatalError(this, handlerArgs);
                handled = handlerArgs.IsHandled;
            }
            if (!handled)
                throw exception;

        }

        #region InrDataProcessor Members

        public Stream DataStream
        {
            get { return fDataHelper.DataStream; }
            set { fDataHelper.DataStream = value; }
        }

        public bool Active
        {
            get { return fDataHelper.Active; }
            set { fDataHelper.Active = value; }
        }

        public object MediumObject
        {
            get { return fDataHelper.MediumObject; }
            set { fDataHelper.MediumObject = value; }
        }
       
        public virtual bool DataReadHandler(byte[] data, int index, int count, bool flWait)
        {
            return false;//no message handled
        }

        #endregion

        public virtual void DataWrite(byte[] data, int index, int count, bool flWait)
        {
            // Handled is cleared first so that a value left from an earlier call cannot skip the
            // stream write. A subscriber that sets it takes over the write entirely.
            fDataReadArgs.Handled = false;
            if (OnDataWrite != null)
            {
                fDataReadArgs.Buffer = data;
                fDataReadArgs.Index = index;
                fDataReadArgs.Count = count;
                fDataReadArgs.Wait = flWait;
                OnDataWrite(this, fDataReadArgs);
            }
            if(!fDataReadArgs.Handled)
                fDataHelper.DataWrite(data, index, count, flWait);
        }
        
        #region NrMedium events handlers

        public virtual void MediumClosedHandler()
        {
            ResetTimeout(0);
            Logging(DetailLevel.Debug, "Medium Closed"); 
        }

        public virtual void MediumOpenedHandler()
        {
            Logging(DetailLevel.Debug, "Medium Opened");
        }

        #endregion

        protected virtual void DoAsyncTimeout(object stateInfo)
        {
            Logging(DetailLevel.Debug, " TIMEOUT ");
            ResetTimeout(0);
        }

        /// <summary>
        /// Zero stops the timer. Any other value sets both due time and period, so the timer would
        /// repeat, but the base DoAsyncTimeout stops it on the first tick.
        /// </summary>
        protected virtual void ResetTimeout(uint aTimeout)
        {
            if (aTimeout == 0)
                fTimer.Change(Timeout.Infinite, Timeout.Infinite);
            else
                fTimer.Change(aTimeout, aTimeout);
        }

        protected virtual bool IsDeviceEnable() { return fDataHelper.IsDeviceEnable(); }

        /// <summary>
        /// With UseMainThread set and a main window that needs invoking, the delegate runs
        /// synchronously on the UI thread through Control.Invoke. Otherwise, including when the
        /// process has no main window control, it runs on the calling thread.
        /// </summary>
        protected void InvokedCall(System.Delegate eventHandler, params object[] args)
        {
            if (UseMainThread)
            {
                Control ctrl = Control.FromHandle(Process.GetCurrentProcess().MainWindowHandle);
                if (ctrl != null && ctrl.InvokeRequired)
                {
                    ctrl.Invoke(eventHandler, args);
                    return;
                }
            }
            eventHandler.DynamicInvoke(args);
        }
        private bool fUseMainThread;

        public bool UseMainThread
        {
            get { return fUseMainThread; }
            set { fUseMainThread = value; }
        }

    }
}
