/*
 * Formats log records and sends each one to up to three outputs: the debugger through
 * OutputDebugString, a text file, and the Windows event log. AppendRecord builds one line from an
 * optional timestamp, an optional level prefix and the message with control characters escaped. It
 * writes that line under fileLock to a FileStream that is opened on first write in append mode and
 * stays open until CloseFile. The file path is resolved from FileName each time that property
 * changes, outside design mode. Event-log records are filtered by SysEventLevel and written
 * through a cached EventLog whose source defaults to the entry assembly's name.
 */
using System;
using System.Text;
using System.IO;
using System.Diagnostics;
using System.Runtime.InteropServices;
using System.Drawing;
using System.ComponentModel;
using System.Reflection;
using DrateNix.nrCommLib.Resources;

namespace DrateNix.nrCommLib
{
    /// <summary>
    /// nrLogFile - це компонент, що призначений для ведення логу системних подій і записування його в текстовий файл.
    /// </summary>
    [ToolboxBitmap(typeof(NrLogFile), @"Resources.nrLogFile.bmp"), DescriptionAttribute("Logging into file and system events"), ToolboxItem(true), LicenseProvider(typeof(Licensing.DecryptingLicenseProvider))]
    public class NrLogFile: NrBaseLogFile
    {
        private const string DefaultDateTimeFormat = "yyyy-MM-dd HH:mm:ss";
        private const string DefaultEventLogName = "Application";
        private FileStream fileStream;
        /// <summary>
        /// Guards fileStream so that AppendRecord, CloseFile and FileName changes never write to
        /// the stream and dispose it at the same time.
        /// </summary>
        private object fileLock;
        /// <summary>
        /// Reused buffer for the formatted line; each AppendRecord clears it before building the
        /// next line.
        /// </summary>
        private StringBuilder lineBuilder;
        private EventLog eventLog;
        private string fileName;
        /// <summary>
        /// Absolute path that ResolveFileName derives from FileName; while it is empty, the
        /// FileName setter always re-resolves.
        /// </summary>
        private string fullFileName;
        private string dateTimeFormat;
        private bool utf8;
        private bool enableFileOutput;
        private bool enableDebugOutput;
        private bool enableSysEventOutput;
        private string sysEventSource;
        private string sysEventLogName;
        private DetailLevel sysEventLevel;
        private bool prefix;
        [DllImport("kernel32.dll")]
        internal static extern void OutputDebugString(string lpOutputString);
        // Public methods
        public NrLogFile()
        {
            fileLock = new object();
            lineBuilder = new StringBuilder();
            // Set before FileName so that the setter sees an empty fullFileName and resolves the
            // default path, even though the name is empty.
            fullFileName = "";
            FileName = "";
            DateTimeFormat = DefaultDateTimeFormat;
            EnableDebugOutput = true;
            EnableFileOutput = true;
            SysEventLogName = DefaultEventLogName;
        }
        static NrLogFile()
        {
            LicenseManager.Validate(typeof(NrLogFile));
        }
        /// <summary>
        /// The finalizer releases the open log file through CloseFile.
        /// </summary>
        ~NrLogFile()
        {
            CloseFile();
        }
        private string GetTimestamp()
        {
            // A null or empty format turns the timestamp off entirely.
            if (string.IsNullOrEmpty(DateTimeFormat))
                return "";

            // An invalid format string makes ToString throw, and the catch turns that into an
            // empty timestamp so the record is still written.
            try
            {
                return System.DateTime.Now.ToString(DateTimeFormat);
            }
            catch
            {
                return "";
            }
        }
        /// <summary>
        /// Builds the line from the timestamp, a space, an optional "Level. " prefix when Prefix is
        /// set, and the escaped message. For example, with Prefix on, level Warning and message
        /// "a&lt;TAB&gt;b", the text after the timestamp is " Warning. a\09hb".
        /// </summary>
        protected override void AppendRecord(DetailLevel level, string line)
        {
            // Timestamp
            string sLine = " " + (this.Prefix ? (level.ToString() + ". ") : "");
            lineBuilder.Length = 0;

            lineBuilder.Append(GetTimestamp());
            lineBuilder.Append(sLine);
            
            char symbol;
            //replace non-printable symbols to "\00h"
            foreach (char s in line)
            {
                symbol = s;
                // Every character below space, such as tab (9) or line feed (10), becomes a
                // backslash, two hex digits and h, as in "\0Ah", so one record always stays on one
                // line of the file.
                if (symbol < ' ')
                    lineBuilder.Append(string.Format(@"\{0:X2}h", (int)symbol));
                else
                    lineBuilder.Append(symbol);
            }

            string sz = lineBuilder.ToString();

            // The debugger receives the line without the trailing CRLF that the file gets.
            if (EnableDebugOutput)
                OutputDebugString(sz);

            // Access to file by Thread
            if (EnableFileOutput)
            lock (fileLock)
            {
                // The stream is opened on the first write and again after each CloseFile;
                // FileShare.ReadWrite lets other processes open the file while it stays open here.
                if (fileStream == null)
                    fileStream = new FileStream(fullFileName, FileMode.Append, FileAccess.Write, FileShare.ReadWrite);

                // Each record ends with CRLF and is encoded as UTF-8 when UTF8 is set, otherwise
                // with the system default encoding.
                byte[] sd = UTF8 ? Encoding.UTF8.GetBytes(sz + "\r\n") : Encoding.Default.GetBytes(sz + "\r\n");

                if (sd.Length > 0)
                {
                    fileStream.Write(sd, 0, sd.Length);
                    // Flushing after every record makes each line visible to readers at once.
                    fileStream.Flush();
                }
            }

            // Only records whose level value is at most SysEventLevel reach the event log, and
            // they get the raw message, not the escaped and timestamped line.
            if (EnableSysEventOutput && level <= SysEventLevel)
                AppendRecordToEventLog(level, line);
        }
        /// <summary>
        /// Writes one entry to the Windows event log, registering the source under the configured
        /// log first if it does not exist yet.
        /// </summary>
        private void AppendRecordToEventLog(DetailLevel level, string line)
        {
            // Source
            string se = string.IsNullOrEmpty(SysEventSource) ? System.Reflection.Assembly.GetEntryAssembly().GetName().Name : SysEventSource;
            string sl = string.IsNullOrEmpty(SysEventLogName) ? DefaultEventLogName : SysEventLogName;

            // The source is the entry assembly's name when SysEventSource is empty. A missing
            // source is registered under log sl, and the write below happens only if the source
            // exists after that step.
            if (!EventLog.SourceExists(se))
                EventLog.CreateEventSource(se, sl);

            if (EventLog.SourceExists(se))
            {
                // Event Log
                if (eventLog != null && string.Compare(eventLog.Source, se) != 0)
                {
                    // A cached EventLog bound to a different source is disposed, so that a new one
                    // is created for the current source.
                    eventLog.Dispose();
                    eventLog = null;
                }

                if (eventLog == null)
                {
                    EventLog mySysEventLog = new EventLog();
                    mySysEventLog.Source = se;
                    mySysEventLog.Log = sl;
                    eventLog = mySysEventLog;
                }

                // And write line
                EventLogEntryType evl = new EventLogEntryType();

                // Error and Warning map to the matching entry types; every other level is written
                // as Information.
                switch (level)
                {
                    case DetailLevel.Error:
                        evl = EventLogEntryType.Error;
                        break;
                    case DetailLevel.Warning:
                        evl = EventLogEntryType.Warning;
                        break;
                    default:
                        evl = EventLogEntryType.Information;
                        break;
                }

                eventLog.WriteEntry(line, evl);
            }
        }
        /// <summary>
        /// Flushes and disposes the stream under fileLock. Exceptions during disposal are swallowed
        /// and the field is cleared anyway, so the next record reopens the file.
        /// </summary>
        private void CloseFile()
        {
            lock (fileLock)
            {
                if (fileStream != null)
                {
                    try { fileStream.Flush(); fileStream.Dispose(); }
                    catch { }
                    fileStream = null;
                }
            }
        }
        /// <summary>
        /// Turns FileName into fullFileName, using the entry assembly's location for the first two
        /// cases. An empty name gives the executable path with extension log, so C:\App\tool.exe
        /// becomes C:\App\tool.log. A name without a root, such as logs\a.txt, becomes
        /// C:\App\logs\a.txt. A rooted name is used as is.
        /// </summary>
        private void ResolveFileName()
        {
            if (string.IsNullOrEmpty(FileName))
            {
                fullFileName = System.IO.Path.ChangeExtension(System.Reflection.Assembly.GetEntryAssembly().Location, "log");
                return;
            }

            if (string.IsNullOrEmpty(System.IO.Path.GetPathRoot(FileName)))
            {
                fullFileName = System.IO.Path.Combine(System.IO.Path.GetDirectoryName(System.Reflection.Assembly.GetEntryAssembly().Location), FileName);
                return;
            }

            fullFileName = FileName;
        }
        // Public properties

        /// <summary>
        /// Файл для ведення логу. При його зміні попередній файл закривається.
        /// </summary>
        public string FileName
        {
            get { return fileName; }
            set
            {
                // The comparison ignores case, so setting the same name with different casing
                // keeps the open file; otherwise the current file is closed before the new name
                // takes effect.
                if (string.Compare(value, fileName, true) != 0 || string.IsNullOrEmpty(fullFileName))
                {
                    CloseFile();
                    fileName = value;

                    // In design mode the path is not resolved, and fullFileName stays as it was.
                    if (!DesignMode)
                        ResolveFileName();
                }
            }
        }

        /// <summary>
        /// Format datetime string. Empty string for disable output datetime.
        /// </summary>
        public string DateTimeFormat
        {
            get { return dateTimeFormat; }
            set { dateTimeFormat = value; }
        }
        public bool UTF8
        {
            get { return utf8; }
            set { utf8 = value; }
        }
        public bool EnableFileOutput
        {
            get { return enableFileOutput; }
            set { enableFileOutput = value; }
        }
        public bool EnableDebugOutput
        {
            get { return enableDebugOutput; }
            set { enableDebugOutput = value; }
        }
        public bool EnableSysEventOutput
        {
            get { return enableSysEventOutput; }
            set { enableSysEventOutput = value; }
        }
        public string SysEventSource
        {
            get { return sysEventSource; }
            set { sysEventSource = value; }
        }
        public string SysEventLogName
        {
            get { return sysEventLogName; }
            set { sysEventLogName = value; }
        }
        /// <summary>
        /// Threshold for event-log output, compared against each record's level in AppendRecord.
        /// </summary>
        public DetailLevel SysEventLevel
        {
            get { return sysEventLevel; }
            set { sysEventLevel = value; }
        }
        /// <summary>
        /// When true, each line carries the level name followed by a period, right after the
        /// timestamp.
        /// </summary>
        public bool Prefix
        {
            get { return prefix; }
            set { prefix = value; }
        }
    }
}
