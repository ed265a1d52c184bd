/*
 * Frames G-code commands for a CNC controller and tracks its replies through three incoming packet
 * types. SendGCommand goes through DoSend, which refuses a new command while one is pending, then
 * DoSendGCommand adds a line number and an XOR checksum and writes the bytes. Each recognised
 * reply clears the pending flag in DoHandlePacket. The start banner resets numbering and raises
 * OnPing, a resend request renumbers and repeats the last user command, and an ok renumbers once
 * the counter passes MAX_RESEND.
 */
using System;
using System.ComponentModel;
using System.Threading;
using System.Drawing;
using DrateNix.nrCommLib;
using Pen = System.Drawing.Pen;
using System.Drawing.Design;
using System.Text;

namespace DrateNix.nrCommLib.Protocols
{
    /// <summary>
    /// Represents a GCode protocol handler.
    /// </summary>
    [ToolboxBitmap(typeof(NrGCode), "Resources.nrGCode.bmp")]
    [ToolboxItem(false)]
    [LicenseProvider(typeof(Licensing.DecryptingLicenseProvider))]
    public class NrGCode : NrDataProtocol
    {
        /// <summary>
        /// Ceiling on line numbers; once mPacketIndex exceeds it, the next ok reply sends M110 so
        /// numbering restarts.
        /// </summary>
        private const int MAX_RESEND = 9999;
        private AutoResetEvent mSyncPing;
        private EventHandler mPing;
        /// <summary>
        /// Set to 1 on every send and back to 0 on every handled packet.
        /// </summary>
        private int mPendingCMD;
        /// <summary>
        /// DoSendGCommand increments this before use. After ReSendLine sets -1 the next line is
        /// number 0, sent without an N prefix. After DoGetPing sets 0 the next line is N1.
        /// </summary>
        private int mPacketIndex;
        /// <summary>
        /// Only commands from SendGCommand are stored. Bypass sends such as M110 and the repeat
        /// itself leave it unchanged, so a resend request repeats the user's command.
        /// </summary>
        private string mLastCMD;

        /// <summary>
        /// Creates a new instance of <see cref="NrGCode"/>.
        /// </summary>
        public NrGCode()
        {
            Utilities.Coordinator.Initialize();
            mSyncPing = new AutoResetEvent(false);
            ResetPackets();
        }

        /// <summary>
        /// The packet's position in fPackets becomes the index DoHandlePacket later receives for
        /// it.
        /// </summary>
        private NrDataPacket AddPacket(string packetCaption, string packetBegin, int packetLength)
        {
            NrDataPacket packet = new NrDataPacket();
            packet.Caption = packetCaption;
            packet.Active = true;
            packet.PacketBegin = packetBegin;
            packet.PacketLength = packetLength;
            packet.ResetOthers = true;
            fPackets.Add(packet);
            return packet;
        }
        /// <summary>
        /// Represents a packet with begin identifier, end identifier.
        /// </summary>
        NrDataPacket AddPacket(string packetCaption, string packetBegin, string packetEnd)
        {
            NrDataPacket packet = AddPacket(packetCaption, packetBegin, 0);
            packet.PacketEnd = packetEnd;
            return packet;
        }

        private void ResetPackets()
        {
            fPackets.Clear();
            // This order fixes the indexes 0, 1 and 2 that DoHandlePacket switches on. Moving a
            // line sends a reply to the wrong handler. The lengths match the begin strings, 6 for
            // "start\n" and 3 for "ok\n", while the resend reply is bounded by its end marker.
            AddPacket("GCode CNC Started", "start\n", 6);
            NrDataPacket packet = AddPacket("GCode CNC Resend error", "Resend:", 0);
            packet.PacketEnd = "\nok\n";
            AddPacket("GCode CNC ACK", "ok\n", 3);
        }

        /// <summary>
        /// Occurs when ping command is done.
        /// </summary>
        public event EventHandler OnPing
        {
            // The compare-exchange loop retries when another thread changed mPing between the read
            // and the swap, so no lock is needed.
            add
            {
                EventHandler handler = mPing;
                EventHandler handler2;
                do
                {
                    handler2 = handler;
                    EventHandler value2 = (EventHandler)Delegate.Combine(handler2, value);
                    handler = Interlocked.CompareExchange<EventHandler>(ref mPing, value2, handler2);
                } while (handler != handler2);
            }
            remove
            {
                EventHandler handler = mPing;
                EventHandler handler2;
                do
                {
                    handler2 = handler;
                    EventHandler value2 = (EventHandler)Delegate.Remove(handler2, value);
                    handler = Interlocked.CompareExchange<EventHandler>(ref mPing, value2, handler2);
                } while (handler != handler2);
            }
        }

        /// <summary>
        /// Indicates whether CNC controller is busy.
        /// </summary>
        public bool IsBusy
        {
            get
            {
                return mPendingCMD != 0;
            }
        }
        /// <summary>
        /// Handles the incoming packet.
        /// </summary>
        /// <param name="packetIndex">The index of packet in collection.</param>
        protected override void DoHandlePacket(int packetIndex)
        {
            base.DoHandlePacket(packetIndex);
            // Any recognised reply, including a resend request, ends the wait, so the next
            // SendGCommand is accepted.
            mPendingCMD = 0;
            switch (packetIndex)
            {
                case 0:
                    DoGetPing();
                    break;
                case 1:
                    DoResendRequest(fPackets[packetIndex]);
                    break;
                case 2:
                    // Example: after line N10000 is acknowledged, M110 N0 goes out and the
                    // following command becomes N1.
                    if (mPacketIndex > MAX_RESEND) ReSendLine();
                    break;
            }
        }

        private void DoResendRequest(NrDataPacket packet)
        {
            ReSendLine();
            // The failed line goes out again as N1 after the renumbering.
            if (mLastCMD != null) DoSend(mLastCMD, true);
        }

        private void ReSendLine()
        {
            // With -1, the increment in DoSendGCommand makes this line number 0, so it goes out
            // without an N prefix.
            mPacketIndex = -1;
            // Sent without the busy check, but marks the controller busy until its reply.
            DoSend("M110 N0", true);
        }

        private void DoGetPing()
        {
            mPacketIndex = 0;
            if (mPing != null) mPing(this, EventArgs.Empty);
        }

        private void DoSend(string cmd, bool bypass = false)
        {
            // A command sent while busy is logged and dropped, not queued. The caller must wait
            // for a reply before sending again.
            if (!bypass && IsBusy)
            {
                Logging(DetailLevel.Warning, "CNC is busy. Waits previous GCode command return.");
                return;
            }
            Interlocked.Exchange(ref mPendingCMD, 1);
            if (!bypass) mLastCMD = cmd;
            DoSendGCommand(cmd);
        }

        /// <summary>
        /// Sends a GCode command to CNC controller.
        /// </summary>
        public void SendGCommand(string cmd)
        {
            DoSend(cmd, false);
        }

        private void DoSendGCommand(string cmd)
        {
            byte cs = 0;

            mPacketIndex++;            // next packet number
            StringBuilder sbd = new StringBuilder();

            if (mPacketIndex > 0)
            {
                sbd.Append("N");
                sbd.Append(mPacketIndex);
                sbd.Append(" ");
            }
            sbd.Append(cmd);

            // build checksum and append to the command 
            string scmd = sbd.ToString();
            // XOR of each character's low byte. For "N1 G28": 0x4E^0x31^0x20^0x47^0x32^0x38 =
            // 0x12. The line becomes "N1 G28*18\r\n", with the checksum written in decimal.
            for (int i = 0; i < scmd.Length; i++)
            {
                char c = scmd[i];
                cs ^= (byte)c;
            }
            cs &= 0xff;  // make sure it is just a byte

            sbd.Append("*");
            sbd.Append(cs);
            sbd.Append("\r\n");

            Logging(DetailLevel.Debug, "Send:" + sbd.ToString());

            var buffer = Encoding.Default.GetBytes(sbd.ToString());
            DataWrite(buffer, 0, buffer.Length, false);
        }
    }
}
