/*
 * Provides the shared base for file-transfer protocols. Send expands a comma- or
 * semicolon-separated list of paths and wildcards into listFiles, totals their sizes and sets the
 * overall progress range, and it raises a fatal error if nothing matched. Protected helpers let
 * subclasses open the file at fileIndex, report bytes through ProgressAdd and count recoverable
 * faults with DoError against ErrorLimit. A fatal error aborts any transfer not in the Listen
 * state, and DoAbort returns the state to Listen. Progress is shown on optional progress bars by
 * posting window messages to their cached handles.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.IO;
using System.Windows.Forms;
using System.Drawing.Design;
using DrateNix.nrCommLib;
using DrateNix.nrCommLib.Resources;

namespace DrateNix.nrCommLib.Protocols
{
	/// <summary>
	/// Описание: подкачка файлов
	/// </summary>
    [LicenseProvider(typeof(Licensing.DecryptingLicenseProvider))]
    public class NrBaseFileTransfer: NrDataProtocol
    {
        /// <summary>
        /// Aborts with an empty reason; State returns to Listen and the abort is logged.
        /// </summary>
        public virtual void Abort()
        {
            DoAbort(string.Empty);
        }

        public virtual void Send(string fileName)
        {
            // An inactive component raises ObjectInactiveException through HandleFatalError and
            // builds no list.
            if (!Active)
            {
                HandleFatalError(new ObjectInactiveException());
                return;
            }

            BuildFileList(fileName);

            // A pattern list that matches no file is a fatal error.
            if (listFiles.Count <= 0)
                HandleFatalError(new NoFilesTransmissionException());
        }
        /// <summary>
        /// Any state other than Listen means a transfer is in progress, so it is aborted with the
        /// exception's message before the base handling runs.
        /// </summary>
        protected override void HandleFatalError(BaseException exception)
        {
            if (State != FileTransferState.Listen)
                DoAbort(exception.Message);
            base.HandleFatalError(exception);
        }
        private int errorCount;
        private int errorLimit;
        public int ErrorCount
        {
            get { return errorCount; }
            protected set { errorCount = value; }
        }
        public int ErrorLimit
        {
            set { errorLimit = value; }
            get { return errorLimit; }
        }
        private DataErrorEventHandler dataErrorHandler;
        public event DataErrorEventHandler OnDataError
        {
            add { dataErrorHandler = (DataErrorEventHandler)Delegate.Combine(dataErrorHandler, value); }
            remove { dataErrorHandler = (DataErrorEventHandler)Delegate.Remove(dataErrorHandler, value); }
        }
        /// <summary>
        /// Counts one recoverable error and returns whether the transfer may continue; ErrorLimit 0
        /// means no limit. With ErrorLimit 3, the first two errors raise OnDataError and return
        /// true, and the third raises TooManyErrorsException as a fatal error and returns false.
        /// ErrorCount is not reset here.
        /// </summary>
        protected bool DoError(ErrorDetails error)
        {
            ErrorCount++;

            bool e = ErrorCount < ErrorLimit || ErrorLimit == 0;

            if (e)
            {
                if (dataErrorHandler != null)
                {
                    DataErrorEventArgs er = new DataErrorEventArgs();
                    er.Error = error;
                    er.ErrorCount = ErrorCount;
                    er.ErrorMax = ErrorLimit;
                    dataErrorHandler(this, er);
                }
            }
            else
                HandleFatalError(new TooManyErrorsException(ErrorCount));

            return e;
        }
        private FileTransferState state;
        public FileTransferState State
        {
            get { return state; }
            protected set { state = value; }
        }
        private DeviceEventHandler changeStateHandler;
        public event DeviceEventHandler OnChangeState
        {
            add { changeStateHandler = (DeviceEventHandler)Delegate.Combine(changeStateHandler, value); }
            remove { changeStateHandler = (DeviceEventHandler)Delegate.Remove(changeStateHandler, value); }
        }
        private DeviceEventHandler progressHandler;
        public event DeviceEventHandler OnProgress
        {
            add { progressHandler = (DeviceEventHandler)Delegate.Combine(progressHandler, value); }
            remove { progressHandler = (DeviceEventHandler)Delegate.Remove(progressHandler, value); }
        }

        /// <summary>
        /// Timeout для роботи метода Send, Get
        /// </summary>
        public uint Timeout
        {
            get { return defaultTimeout; }
            set { defaultTimeout = value; }
        }
        /// <summary>
        /// Raises OnChangeState through InvokedCall only when the state actually changes; DoAbort
        /// assigns State directly and so raises no event.
        /// </summary>
        protected void DoChangeState(FileTransferState newState)
        {
            if (newState != State)
            {
                State = newState;

                if (changeStateHandler != null)
                    InvokedCall(changeStateHandler, new object[] { this });
            }
        }
        /// <summary>
        /// Window handles are captured when a bar is assigned, so progress can be posted with
        /// PostMessage without touching the control; reading Handle creates the control's handle if
        /// needed.
        /// </summary>
        private IntPtr fileProgressHandle;
        private IntPtr totalProgressHandle;
        private System.Windows.Forms.ProgressBar fileProgressBar;
        protected System.Windows.Forms.ProgressBar progressBarFile
        {
            set { fileProgressBar = value; fileProgressHandle = value == null ? IntPtr.Zero : fileProgressBar.Handle; }
            get { return fileProgressBar; }
        }
        private System.Windows.Forms.ProgressBar totalProgressBar;
        protected System.Windows.Forms.ProgressBar progressBarTotal
        {
            set { totalProgressBar = value; totalProgressHandle = value == null ? IntPtr.Zero : totalProgressBar.Handle; }
            get { return totalProgressBar; }
        }
        /// <summary>
        /// Sets the file bar's range to 0..sizeFile and resets its position to 0; the bar's UI
        /// thread processes the posted messages later.
        /// </summary>
        protected void SetProgressMaxFile(uint sizeFile)
        {
            if (fileProgressHandle != IntPtr.Zero)
            {
                Win32Native.PostMessage((uint)fileProgressHandle.ToInt32(), Win32Native.PBM_SETRANGE32, 0, sizeFile);
                Win32Native.PostMessage((uint)fileProgressHandle.ToInt32(), Win32Native.PBM_SETPOS, 0, 0);
            }
        }
        protected void SetProgressMaxTotal(uint sizeTotal)
        {
            if (totalProgressHandle != IntPtr.Zero)
            {
                Win32Native.PostMessage((uint)totalProgressHandle.ToInt32(), Win32Native.PBM_SETRANGE32, 0, sizeTotal);
                Win32Native.PostMessage((uint)totalProgressHandle.ToInt32(), Win32Native.PBM_SETPOS, 0, 0);
            }
        }
        /// <summary>
        /// Advances both bars by delta, then calls OnProgress directly on the calling thread,
        /// unlike OnChangeState.
        /// </summary>
        protected void ProgressAdd(int delta)
        {
            if (fileProgressHandle != IntPtr.Zero)
                Win32Native.PostMessage((uint)fileProgressHandle.ToInt32(), Win32Native.PBM_DELTAPOS, (uint)delta, 0);
            if (totalProgressHandle != IntPtr.Zero)
                Win32Native.PostMessage((uint)totalProgressHandle.ToInt32(), Win32Native.PBM_DELTAPOS, (uint)delta, 0);

            if (progressHandler != null)
                progressHandler(this);
        }
        /// <summary>
        /// Rebuilds listFiles from a list split on commas and semicolons, where each entry is a
        /// path that may contain wildcards; an entry without a directory is searched in the current
        /// directory. For example, "C:\in\*.bin;readme.txt" lists every .bin file in C:\in plus
        /// readme.txt in the current directory, and TotalFileSize is the sum of their lengths.
        /// </summary>
        private void BuildFileList(string files)
        {
            // The counters and the total bar are reset first, so an empty or unmatched list leaves
            // everything at zero.
            TotalFileSize = 0;
            SetProgressMaxTotal(0);

            listFiles.Clear();
            fileIndex = 0;

            if (string.IsNullOrEmpty(files))
                return;

            string[] e = files.Split(new char[] { ',', ';' });

            if (e == null || e.Length ==0)
                return;

            string q;

            foreach (string f in e)
            if (!string.IsNullOrEmpty(f))
            {
                q = Path.GetDirectoryName(f.Trim());
                if (string.IsNullOrEmpty(q))
                    q = ".";

                // Directory.GetFiles uses the file-name part as a search pattern and throws if the
                // directory does not exist.
                foreach (string w in Directory.GetFiles(q, Path.GetFileName(f.Trim())))
                {
                    listFiles.Add(new FileInfo(w));
                    TotalFileSize += (uint)listFiles[listFiles.Count - 1].Length;
                }
            }

            SetProgressMaxTotal((uint)TotalFileSize);
        }
        private string defaultPath;
        public string DefaultPath
        {
            set { defaultPath = value; }
            get { return defaultPath; }
        }
        private string currentFileName;
        public string CurrentFileName
        {
            get { return currentFileName; }
            private set { currentFileName = value; }
        }
        protected List<FileInfo> listFiles;
        protected int fileIndex;
        private ulong totalFileSize;
        public ulong TotalFileSize
        {
            private set { totalFileSize = value; }
            get { return totalFileSize; }
        }
        private FileEventHandler fileOpenHandler;
        public event FileEventHandler OnFileOpen
        {
            add { fileOpenHandler = (FileEventHandler)Delegate.Combine(fileOpenHandler, value); }
            remove { fileOpenHandler = (FileEventHandler)Delegate.Remove(fileOpenHandler, value); }
        }
        private FileEventHandler fileCloseHandler;
        public event FileEventHandler OnFileClose
        {
            add { fileCloseHandler = (FileEventHandler)Delegate.Combine(fileCloseHandler, value); }
            remove { fileCloseHandler = (FileEventHandler)Delegate.Remove(fileCloseHandler, value); }
        }
        protected FileStream streamFile;
        /// <summary>
        /// Opens the file at fileIndex for reading and sets the file bar's range to its length;
        /// fileIndex must point inside listFiles.
        /// </summary>
        protected void OpenFile()
        {
            CloseFile();
            OpenFile(listFiles[fileIndex].FullName, FileMode.Open);
            SetProgressMaxFile((uint)listFiles[fileIndex].Length);
        }
        /// <summary>
        /// Any previous stream is closed first. A name with no directory is prefixed with
        /// DefaultPath by plain concatenation, so DefaultPath "D:\recv\" and "a.bin" give
        /// "D:\recv\a.bin".
        /// </summary>
        protected void OpenFile(string file, FileMode mode)
        {
            CloseFile();

            if (string.IsNullOrEmpty(Path.GetDirectoryName(file)))
                CurrentFileName = DefaultPath + file;
            else
                CurrentFileName = file;

            // An OnFileOpen handler can set Skip; SkipFile is then called and no stream is opened,
            // so streamFile stays null.
            if (fileOpenHandler != null)
            {
                FileEventArgs e = new FileEventArgs(CurrentFileName);
                fileOpenHandler(this, e);

                if (e.Skip)
                {
                    SkipFile(false, false);
                    return;
                }
            }

            streamFile = new FileStream(CurrentFileName, mode);
        }
        /// <summary>
        /// OnFileClose fires only if a stream was open; CurrentFileName is cleared either way.
        /// </summary>
        protected void CloseFile()
        {
            if (streamFile != null)
            {
                streamFile.Dispose();
                streamFile = null;

                if (fileCloseHandler != null)
                    fileCloseHandler(this, new FileEventArgs(CurrentFileName));
            }

            CurrentFileName = "";
        }
        /// <summary>
        /// The base version only logs the skip request, and only while a transfer is active.
        /// </summary>
        public virtual void SkipFile(bool skipAll, bool deleteFile)
        {
            // Log
            if (State != FileTransferState.Listen)
                Logging(DetailLevel.Info, string.Format(Resource.FileTransferSkipped, skipAll, deleteFile));
        }
        /// <summary>
        /// Sets State to Listen without raising OnChangeState and logs the abort with the given
        /// reason appended.
        /// </summary>
        protected virtual void DoAbort(string reason)
        {
            State = FileTransferState.Listen;
            Logging(DetailLevel.Info, Resource.ErrorAbort + reason);
        }
        /// <summary>
        /// When the base handler rejects the data, the call still reports it as handled while a
        /// transfer is active, that is, while State is not Listen.
        /// </summary>
        public override bool DataReadHandler(byte[] data, int index, int count, bool flWait)
        {
            if (!base.DataReadHandler(data, index, count, flWait))
                return State != FileTransferState.Listen;

            return true;
        }

        public NrBaseFileTransfer()
        {
            // Assigning null through the properties also clears the cached window handles, so no
            // progress messages are posted until bars are set.
            progressBarFile = null;
            progressBarTotal = null;
            listFiles = new List<FileInfo>();
        }

        /// <summary>
        /// Validates the license once, before the type is first used.
        /// </summary>
        static NrBaseFileTransfer()
        {
            LicenseManager.Validate(typeof(NrBaseFileTransfer));
        }
        
    }
}
