using System;
using System.Collections.Generic;
using System.Text;
using System.Threading;
using DrateNix.nrCommLib.Protocols;
using System.ComponentModel;

namespace DrateNix.nrCommLib
{
    /// <summary>
    /// Comunication class used for talking to device via AT commands
    /// </summary>
    [LicenseProvider(typeof(Licensing.DecryptingLicenseProvider))]
    public class NrBaseATProcessor : NrDataProtocol
    {
        /// <summary>
        /// The reply ids must match the ids in INF_Buffer and in driver response tables: OK is 0
        /// and ERROR is 3.
        /// </summary>
        public const int CID_RESPONSE_OK = 0;
        public const int CID_RESPONSE_ERROR = CID_RESPONSE_OK + 3;

        /// <summary>
        /// Built-in driver used when no valid driver index is selected. It knows only the OK and
        /// ERROR replies.
        /// </summary>
        private String INF_Buffer = "HKR, Responses, \"<cr><lf>OK<cr><lf>\",                      1, 00, 00, 00,00,00,00, 00,00,00,00\n\r" +
            "HKR, Responses, \"<cr><lf>ERROR<cr><lf>\",                   1, 03, 00, 00,00,00,00, 00,00,00,00\n\r";

        protected NrATCommand lastCommand;
        private List<NrATCommand> commandsToDo;
        private ManualResetEvent evtCommandFinished;
        private int DriverIdx;
        private NrCustomATDriver driver;
        private List<NrCustomATDriver> Drivers;
        private NrCustomATDriver BufferDriver;
        private Dictionary<ManualResetEvent,NrATReply> lastReplies;

        public NrBaseATProcessor()
            : base()
        {
            commandsToDo = new List<NrATCommand>();
            Drivers = new List<NrCustomATDriver>();
            lastReplies = new Dictionary<ManualResetEvent,NrATReply>();
            evtCommandFinished = new ManualResetEvent(false);
            BufferDriver = new NrCustomATDriver();
            BufferDriver.LoadFromString(INF_Buffer);
            SetDriver(BufferDriver);
        }

        protected override void DoHandlePacket(int i)
        {
            base.DoHandlePacket(i);

            NrATReply reply = (NrATReply)this.fPackets[i];
            DoProcessReply(reply);
        }

        protected virtual void DoProcessReply(NrATReply reply)
        {
            if (this.lastCommand == null)
                return;

            if (IsErrorReply(reply) == true)
            {
                DoError(reply);
            }
            else
            {
                DoNextCommand(reply);
            }
        }

        protected internal void DoNextCommand(NrATReply reply)
        {
            DoCommandFinished(reply);

            // Sends the first queued command before removing it. DoCommandsFinished is called only
            // once the queue is empty.
            if (this.commandsToDo.Count > 0)
            {
                CmdSend(this.commandsToDo[0]);
                this.commandsToDo.RemoveAt(0);
            }
            else
                DoCommandsFinished();

        }

        protected virtual bool DoCommandFinished(NrATReply reply)
        {
            // A null reply is stored but does not signal the event. CmdRun passes null, so
            // starting a run never wakes a waiter.
            lastReplies[evtCommandFinished] = reply;
            if (reply != null)
                evtCommandFinished.Set();

            return true;
        }

        protected virtual void DoCommandsFinished()
        {
        }

        protected bool IsErrorReply(NrATReply reply)
        {
            return reply.Tag == CID_RESPONSE_ERROR;
        }

        private void DoError(NrATReply e)
        {
            Logging(DetailLevel.Detail, "ERROR Returned !!! Encoding.Default.GetString(fReply.Data)");
            lastReplies[evtCommandFinished] = e;
            evtCommandFinished.Set();
        }


        protected override void DoAsyncTimeout(object stateInfo)
        {
            ResetTimeout(0);
            Logging(DetailLevel.Detail, "Timeout!!! " + this.Timeout.ToString() + " ms Encoding.Default.GetString(fReply.Data)");

            // A timeout stores no reply (null) for the event before signalling it.
            lastReplies[evtCommandFinished] = null;
            evtCommandFinished.Set();
        }

        protected virtual string ReplaceMacros(string aTemplate)
        {
            string result = aTemplate.Replace(@"<cr>", "\r");
            result = result.Replace(@"<lf>", "\n");
            result = result.Replace(@"<#26>", "\x1A");
            result = result.Replace(@"<q>", "\"");
            result = result.Replace(@"<sem>", ";");
            return result;
        }

        #region Driver (INF file) handling
        public NrCustomATDriver Driver
        {
            get
            {
                return driver;
            }
        }

        public int DriverCount
        {
            get
            {
                return this.Drivers.Count;
            }
        }

        public int DriverIndex
        {
            get
            {
                return this.DriverIdx;
            }
            set
            {
                this.DriverIdx = value;
                // An index outside the driver list falls back to the built-in driver, but the
                // out-of-range index is still stored.
                this.SetDriver((value < 0 || value >= Drivers.Count) ? this.BufferDriver : this.Drivers[value]);
            }
        }

        private void SetDriver(NrCustomATDriver aValue)
        {
            this.driver = aValue;
            if (this.driver == null)
                this.fPackets = new List<NrDataPacket>();
            else
                this.fPackets = driver.Responses;
            Reset();
        }

        protected NrCustomATDriver AddDriver(string aCaption, string aText)
        {
            NrCustomATDriver driver = new NrCustomATDriver();
            driver.OnInclude += new EventHandler<IncludeArgs>(LoadInclude);
            driver.Caption = aCaption;
            driver.LoadFromString(aText);
            this.Drivers.Add(driver);

            // setup Driver.Command.idCmd according First 2 values after the double backslash ';\\'
            foreach (NrATCommand item in driver.Commands)
                item.idCmd = GetDriverCmdId(item);
            foreach (NrATCommand item in driver.Settings)
                item.idCmd = GetDriverCmdId(item);

            // Response priorities are set so that OK and ERROR are matched ahead of other replies.
            // CmdSend later raises the expected reply of each command.
            driver.SetResponsePriority(CID_RESPONSE_ERROR, CID_RESPONSE_OK);
            driver.SetResponsePriority(CID_RESPONSE_OK, 1);

            return driver;
        }

        protected virtual void LoadInclude(object sender, IncludeArgs arg)
        {
            System.Resources.ResourceManager manager = new System.Resources.ResourceManager(@"Resources", this.GetType().Assembly);
            arg.InclueContent = manager.GetString(arg.InclueName, System.Globalization.CultureInfo.CurrentCulture);
        }

        protected virtual int GetDriverCmdId(NrATCommand cmd) { return 0; }

        /// <summary>
        /// Add AT Command to be sent for execution
        /// </summary>
        /// <param name="sAT"></param>
        protected internal void CmdAdd(String sAT)
        {
            NrATCommand cmd = new NrATCommand();
            cmd.Command = ReplaceMacros(sAT ?? cmd.Command);
            cmd.idExpectedReply = -1;
            this.commandsToDo.Add(cmd);
        }

        protected internal void CmdAddByDriverId(int aCmdId)
        {
            int atCommandIdx;
            int iCount = 1;
            // Queues every command that shares aCmdId in driver order. iCount is the 1-based
            // occurrence, and the loop ends when IndexOf2 returns a negative index.
            while ((atCommandIdx = driver.IndexOf2(driver.Commands, aCmdId, iCount)) >= 0)
            {
                NrATCommand cmd = new NrATCommand();
                cmd.Assign(driver.Commands[atCommandIdx]);
                
                cmd.Command = ReplaceMacros(cmd.Command);
                commandsToDo.Add(cmd);
                iCount++;
            }
        }

        /// <summary>
        /// Send AT command
        /// </summary>
        /// <param name="cmdAT"></param>
        protected internal void CmdSend(NrATCommand cmdAT)
        {
            if (cmdAT == null || this.IsDeviceEnable() == false)
                return;

            // The event is reset before sending, so a reply left over from an earlier command
            // cannot satisfy the next wait.
            this.evtCommandFinished.Reset();

            this.lastCommand = cmdAT;

            string s = ReplaceMacros(cmdAT.Command);
            Logging(DetailLevel.Debug, "send:" + s);
            // Async write with no waiting
            DataWrite(this.Encoding.GetBytes(s), 0, this.Encoding.GetByteCount(s), true);
            // all responses finished except each waiting cmdAT.idExpectedReply response
            // For AT_CREG? response must need set fStates fields with new values and trigger events.
            driver.SetResponsePriority(cmdAT.idExpectedReply, 1);

            // Idea is to use different timeout, but some command have big different timeout
            //      example OK 500ms, but intoo_etc...... 60000ms
            // Alternativy way is to use even AT commands error response instead of waiting for Time out
            ResetTimeout(Timeout);
        }

        /// <summary>
        /// Clear list of command to be sent
        /// </summary>
        protected internal void CmdClear()
        {
            this.commandsToDo.Clear();
            this.lastCommand = null;
        }

        /// <summary>
        /// Run Send operation list
        /// </summary>
        protected internal void CmdRun()
        {
            this.lastCommand = null;
            DoNextCommand(null);
        } 

        protected internal bool CmdSendAndWait(string cmdAT)
        {
            this.lastCommand = new NrATCommand();
            this.lastCommand.Command = cmdAT;
            this.CmdSend(this.lastCommand);
            var s = WaitEvent(null, 0);

            return s != null && !IsErrorReply(s);
        }

        private NrATReply WaitEvent(ManualResetEvent aEvent, uint mseconds)
        {
            NrATReply result = null;
            if (aEvent == null) aEvent = this.evtCommandFinished;
            if (mseconds == 0) mseconds = this.defaultTimeout;
            uint nTimer;
            // The time left is the deadline less the tick count, read as signed, so the wait ends on
            // time also when TickCount turns negative or wraps.
            nTimer = (uint)Environment.TickCount + mseconds;

            while (unchecked((int)(nTimer - (uint)Environment.TickCount)) > 0 && this.IsDeviceEnable())
            {
                try
                {
                    // Short 50 ms waits let the loop notice when the device is disabled. A null
                    // result means a timeout, a disabled device or an error.
                    if (aEvent.WaitOne(50, false))
                    {
                        result = lastReplies[aEvent];
                        break;
                    }
                }
                catch
                {
                    break;
                }
            }
            return result;
        }

        /// <summary>
        /// Sending AT commands by CommandId in cmd driver file (commands folder) and
        /// waiting until all replies are returned</summary>
        /// <param name= "aCmdId">CommandId stored in the string xxxx :%1 ;AT+CMD =1,2,3 first two hex digits</param>
        protected bool CmdSendAndWaitByDriver(int aCmdId)
        {
            if (!this.IsDeviceEnable())
                return false;

            int atCommandIdx;
            int iCount = 1;
            NrATReply lastReply = null;
            // Loop for each command of this group of commands
            while ((atCommandIdx = driver.IndexOf2(driver.Commands, aCmdId, iCount)) >= 0 && this.IsDeviceEnable())
            {
                // Send command
                CmdSend(driver.Commands[atCommandIdx]);
                // Wait for its response
                lastReply = WaitEvent(this.evtCommandFinished, 0);
                // Stop processing responses if Error happen or
                if (lastReply == null || IsErrorReply(lastReply) || lastReply.Tag != driver.Commands[atCommandIdx].idExpectedReply)
                    return false;
                //             Expected response to current command does not equal to response received earlier
                iCount++;
            }
            return true;
        }

        protected void DriversClearAll()
        {
            this.Drivers.Clear();
            // Only the index is reset. The driver that is currently selected stays in use until
            // DriverIndex is set again.
            this.DriverIdx = -1;
        }

        public NrCustomATDriver this[ int Index]
        {
            get { return Drivers[Index]; }
        }
        #endregion

        public virtual void Diagnostic() { }

        public uint Timeout
        {
            get { return this.defaultTimeout; }
            set { this.defaultTimeout = value; }
        }

        static NrBaseATProcessor()
        {
            LicenseManager.Validate(typeof(NrBaseATProcessor));
        }
    }
}
