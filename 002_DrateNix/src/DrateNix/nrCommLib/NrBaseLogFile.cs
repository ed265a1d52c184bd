using System;
using System.ComponentModel;
using System.Diagnostics;
using System.Reflection;

namespace DrateNix.nrCommLib
{
    /// <summary>
    /// Base of the log components (see NrLogFile): the components write their log lines through
    /// Add and AddSysInfo; a derived class stores each record in AppendRecord.
    /// </summary>
    [ToolboxItem(false)]
    public abstract class NrBaseLogFile : Component
    {
        /// <summary>
        /// Raised for each record before it is stored; a handler that sets IsHandled keeps the
        /// record from being stored.
        /// </summary>
        public event EventHandler<LogRecordEventArgs> OnLogRecord;

        /// <summary>
        /// Adds one record with its detail level
        /// </summary>
        public void Add(DetailLevel level, string message)
        {
            if (OnLogRecord != null)
            {
                LogRecordEventArgs args = new LogRecordEventArgs();
                args.Level = level;
                args.Message = message;
                OnLogRecord(this, args);
                if (args.IsHandled)
                    return;
            }
            AppendRecord(level, message);
        }

        /// <summary>
        /// Adds records describing the system: operating system, runtime, machine, process and
        /// application
        /// </summary>
        public void AddSysInfo()
        {
            Add(DetailLevel.Info, "OS: " + Environment.OSVersion.ToString() + (Environment.Is64BitOperatingSystem ? " (64 bit)" : ""));
            Add(DetailLevel.Info, "CLR: " + Environment.Version.ToString() + (Environment.Is64BitProcess ? " (64 bit process)" : ""));
            Add(DetailLevel.Info, "Machine: " + Environment.MachineName + ", processors: " + Environment.ProcessorCount.ToString());
            Process process = Process.GetCurrentProcess();
            Add(DetailLevel.Info, "Process: " + process.ProcessName + " (" + process.Id.ToString() + ")");
            Assembly entry = Assembly.GetEntryAssembly();
            if (entry != null)
                Add(DetailLevel.Info, "Application: " + entry.GetName().Name + " " + entry.GetName().Version.ToString());
        }

        /// <summary>
        /// Stores one record
        /// </summary>
        protected abstract void AppendRecord(DetailLevel level, string line);
    }
}
