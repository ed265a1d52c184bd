/*
 * Handles the client side of telnet negotiation on top of NrDataProtocol, registering one packet
 * matcher per IAC command in the constructor. When IsPacket recognizes a command, it fills the
 * shared TelnetCommandEventArgs, answers negotiation and subnegotiation requests through
 * DataWrite, and then raises OnCommand. DO for terminal type, terminal speed, window size and new
 * environment is accepted with WILL; every other DO is refused with WONT, and WILL Status is
 * answered with DONT. Subnegotiation SEND requests get the terminal type, speed, X display
 * location or an empty environment list, and window size comes from TerminalWidth and
 * TerminalHeight.
 */
using System;
using System.Text;
using System.ComponentModel;
using DrateNix.nrCommLib;
using System.Windows.Forms;
using System.Drawing;
using System.Diagnostics;
using DrateNix.nrCommLib.Resources;
using DrateNix.nrCommLib.Protocols;
using System.Runtime.CompilerServices;

namespace DrateNix.nrCommLib.Protocols
{
    [LicenseProvider(typeof(Licensing.DecryptingLicenseProvider))]
    public class NrTelnet : NrDataProtocol
    {
        /// <summary>
        /// These defaults are sent when the matching property is null or empty.
        /// </summary>
        const string DefTerminalType = "XTERM";
        const string DefTerminalSpeed = "19200,19200";
        const string DefXDisplayLocation = "NrTerminal:0.0";
        private TelnetCommandEventArgs fCommandArgs;
        public event TelnetCommandHandler OnCommand;
        /// <summary>
        /// A shared 46-byte buffer holds every subnegotiation reply: 4 header bytes, up to 40 text
        /// bytes and the 2-byte IAC SE trailer.
        /// </summary>
        byte[] SetTerminalSizeCommand;
        /// <summary>
        /// I will – indicates the desire to begin doing something.
        /// IAC DO – indicates the request that the other party perform, or confirmation that you are expecting the other party to perform, the indicated option.
        /// IAC DONT – indicates the demand that the other party stop performing, or confirmation that you are no longer expecting the other party to perform, the indicated option.
        /// I won’t – indicates the refusal to perform, or continue performing, the indicated option.
        /// I am refusing to perform the requested option – IAC WONT &lt;option code&gt;
        /// Accepting or performing an option – IAC WILL &lt;option code&gt;
        /// </summary>
        byte[] WillCommand;
        /// <summary>
        /// As with WillCommand, the third byte is overwritten with the option code before each
        /// send, so the initial 24 is replaced on use.
        /// </summary>
        byte[] WontCommand;
        byte[] DontCommand;
        private string fTerminalType;
        private string fTerminalSpeed;
        private string fXDisplayLocation;
        private int fTerminalWidth;
        private int fTerminalHeight;

        public string TerminalType
        {
            get { return fTerminalType; }
            set { fTerminalType = value; }
        }

        public string TerminalSpeed
        {
            get { return fTerminalSpeed; }
            set { fTerminalSpeed = value; }
        }

        public string XDisplayLocation
        {
            get { return fXDisplayLocation; }
            set { fXDisplayLocation = value; }
        }

        /// <summary>
        /// Only SetTerminalSize changes the size. Both values start at 0, so a window size reply
        /// sent before it is called reports 0 by 0.
        /// </summary>
        public int TerminalWidth
        {
            get { return fTerminalWidth; }
            private set { fTerminalWidth = value; }
        }

        public int TerminalHeight
        {
            get { return fTerminalHeight; }
            private set { fTerminalHeight = value; }
        }

        /// <summary>
        /// When sendCommand is true, the new size is pushed to the peer at once as a NAWS
        /// subnegotiation, without waiting for a request.
        /// </summary>
        public void SetTerminalSize(int width, int height, bool sendCommand)
        {
            TerminalWidth = width;
            TerminalHeight = height;
            if (sendCommand)
                TerminalSizeAnswer();
        }

        public NrTelnet()
        {
            fCommandArgs = new TelnetCommandEventArgs();
            SetTerminalSizeCommand = new byte[46];
            WillCommand = new byte[] { 255, 251, 24 };//255 (0xFF) - IAC, 251 (0xFB) - WILL
            WontCommand = new byte[] { 255, 252, 24 };//255 (0xFF) - IAC, 252 (0xFC) - WONT
            DontCommand = new byte[] { 255, 254, 24 };//255 (0xFF) - IAC, 254 (0xFE) - DONT

            NrDataPacket dataPacket;

            // The order of adding matters, because the base IsPacket returns the first matcher
            // that reports a match.
            dataPacket = new NrDataPacket();
            dataPacket.Caption = "DO";
            dataPacket.Tag = (int)TelnetCommands.DO;
            dataPacket.PacketBegin = "\xFF\xFD";
            // Negotiation commands are three bytes: IAC, the command byte and the option code,
            // which TelnetCommandEventArgs reads from Data[2].
            dataPacket.PacketLength = 3;
            fPackets.Add(dataPacket);

            dataPacket = new NrDataPacket();
            dataPacket.Caption = "WILL";
            dataPacket.Tag = (int)TelnetCommands.WILL;
            dataPacket.PacketBegin = "\xFF\xFB";
            dataPacket.PacketLength = 3;
            fPackets.Add(dataPacket);

            dataPacket = new NrDataPacket();
            dataPacket.Caption = "WONT";
            dataPacket.Tag = (int)TelnetCommands.WONT;
            dataPacket.PacketBegin = "\xFF\xFC";
            dataPacket.PacketLength = 3;
            fPackets.Add(dataPacket);

            dataPacket = new NrDataPacket();
            dataPacket.Caption = "DONT";
            dataPacket.Tag = (int)TelnetCommands.DONT;
            dataPacket.PacketBegin = "\xFF\xFE";
            dataPacket.PacketLength = 3;
            fPackets.Add(dataPacket);

            dataPacket = new NrDataPacket();
            dataPacket.Caption = "SB-SE";
            dataPacket.Tag = (int)TelnetCommands.SBSE;
            dataPacket.PacketBegin = "\xFF\xFA";
            // Subnegotiation has variable length, so it is closed by IAC SE instead of a fixed
            // PacketLength.
            dataPacket.PacketEnd = "\xFF\xF0";
            fPackets.Add(dataPacket);

            dataPacket = new NrDataPacket();
            dataPacket.Caption = "NOP";
            dataPacket.Tag = (int)TelnetCommands.NOP;
            dataPacket.PacketBegin = "\xFF\xF1";
            // The remaining commands carry no option and are two bytes long.
            dataPacket.PacketLength = 2;
            fPackets.Add(dataPacket);
            
            dataPacket = new NrDataPacket();
            dataPacket.Caption = "DM";
            dataPacket.Tag = (int)TelnetCommands.DM;
            dataPacket.PacketBegin = "\xFF\xF2";
            dataPacket.PacketLength = 2;
            fPackets.Add(dataPacket);

            dataPacket = new NrDataPacket();
            dataPacket.Caption = "BRK";
            dataPacket.Tag = (int)TelnetCommands.BRK;
            dataPacket.PacketBegin = "\xFF\xF3";
            dataPacket.PacketLength = 2;
            fPackets.Add(dataPacket);

            dataPacket = new NrDataPacket();
            dataPacket.Caption = "IP";
            dataPacket.Tag = (int)TelnetCommands.IP;
            dataPacket.PacketBegin = "\xFF\xF4";
            dataPacket.PacketLength = 2;
            fPackets.Add(dataPacket);

            dataPacket = new NrDataPacket();
            dataPacket.Caption = "AO";
            dataPacket.Tag = (int)TelnetCommands.AO;
            dataPacket.PacketBegin = "\xFF\xF5";
            dataPacket.PacketLength = 2;
            fPackets.Add(dataPacket);

            dataPacket = new NrDataPacket();
            dataPacket.Caption = "AYT";
            dataPacket.Tag = (int)TelnetCommands.AYT;
            dataPacket.PacketBegin = "\xFF\xF6";
            dataPacket.PacketLength = 2;
            fPackets.Add(dataPacket);

            dataPacket = new NrDataPacket();
            dataPacket.Caption = "EC";
            dataPacket.Tag = (int)TelnetCommands.EC;
            dataPacket.PacketBegin = "\xFF\xF7";
            dataPacket.PacketLength = 2;
            fPackets.Add(dataPacket);

            dataPacket = new NrDataPacket();
            dataPacket.Caption = "EL";
            dataPacket.Tag = (int)TelnetCommands.EL;
            dataPacket.PacketBegin = "\xFF\xF8";
            dataPacket.PacketLength = 2;
            fPackets.Add(dataPacket);

            dataPacket = new NrDataPacket();
            dataPacket.Caption = "GA";
            dataPacket.Tag = (int)TelnetCommands.GA;
            dataPacket.PacketBegin = "\xFF\xF9";
            dataPacket.PacketLength = 2;
            fPackets.Add(dataPacket);

            // Reset runs last so that all matchers start clean and ExistsTimeoutPacket is computed
            // from the full list.
            Active = true;
            Reset();
        }

        static NrTelnet()
        {
            LicenseManager.Validate(typeof(NrTelnet));
        }

        /// <summary>
        /// On a match, any protocol reply is written before OnCommand is raised. The same args
        /// object is reused for every command, so its values change with the next one.
        /// </summary>
        public int IsPacket(byte ch)
        {
            int pIndex = base.IsPacket(ch);
            if (pIndex >= 0)
            {
                NrDataPacket packet = fPackets[pIndex];
                fCommandArgs.Packet=packet;
                // Only commands whose enum value is not above SBSE are answered here; the others
                // are only reported through OnCommand.
                if ((int)fCommandArgs.Command <= (int)TelnetCommands.SBSE)
                    DoCommandProcess(fCommandArgs);
                if (OnCommand != null)
                    OnCommand(this, fCommandArgs);
            }
            return pIndex;
        }

        private void DoCommandProcess(TelnetCommandEventArgs commandArgs)
        {
            switch (commandArgs.Command)
            {
                case TelnetCommands.DO:
                    // These four options are accepted with WILL; any other option requested with
                    // DO is refused with WONT.
                    if (commandArgs.Option == TelnetOptions.TerminalType
                        || commandArgs.Option == TelnetOptions.TerminalSpeed
                        || commandArgs.Option == TelnetOptions.NegotiateAboutWindowSize
                        || commandArgs.Option == TelnetOptions.NewEnvironmentOption)
                    {
                        WillCommand[2] = (byte)commandArgs.Option;
                        DataWrite(WillCommand, 0, WillCommand.Length, true);
                        // After agreeing to window size negotiation, the current size is sent
                        // straight away.
                        if (commandArgs.Option == TelnetOptions.NegotiateAboutWindowSize)
                            TerminalSizeAnswer();
                    }
                    else
                    {
                        WontCommand[2] = (byte)commandArgs.Option;
                        DataWrite(WontCommand, 0, WontCommand.Length, true);
                    }
                    break;
                case TelnetCommands.WILL:
                    // Only WILL Status gets a reply, DONT Status; other WILL offers are left
                    // unanswered.
                    DontCommand[2] = (byte)commandArgs.Option;
                    if (commandArgs.Option == TelnetOptions.Status)
                        DataWrite(DontCommand, 0, WillCommand.Length, true);
                    break;
                case TelnetCommands.SBSE:
                    // Data[3] is the subnegotiation verb, and 1 (SEND) is the only one answered. A
                    // packet too short to hold it is ignored.
                    if (commandArgs.Packet.DataLength > 3 && commandArgs.Packet.Data[3] == 1)
                        switch (commandArgs.Option)
                        {
                            case TelnetOptions.TerminalType:
                                TerminalTypeAnswer(commandArgs);
                                break;
                            case TelnetOptions.TerminalSpeed:
                                TerminalSpeadAnswer(commandArgs);
                                break;
                            case TelnetOptions.XDisplayLocation:
                                XDisplayLocationAnswer(commandArgs);
                                break;
                            case TelnetOptions.NewEnvironmentOption:
                                NewEnvironmentAnswer(commandArgs);
                                break;
                        }
                    break;
                case TelnetCommands.DONT:
                    break;
                case TelnetCommands.WONT:
                    break;
            }
        }
        /// <summary>
        /// Sends IAC SB NAWS, then width high and low bytes, height high and low bytes, then IAC
        /// SE. For example, 80 by 24 gives data bytes 0 80 0 24, and a width of 300 gives 1 44.
        /// </summary>
        private void TerminalSizeAnswer()
        {
            SetTerminalSizeCommand[0] = 255;//IAC Interpret As Command
            SetTerminalSizeCommand[1] = 250;//SB Subnegotiation Begin
            SetTerminalSizeCommand[2] = (byte)31;//NAWS (Negotiate About Window Size)
            SetTerminalSizeCommand[3] = (byte)(TerminalWidth / 256);
            SetTerminalSizeCommand[4] = (byte)(TerminalWidth % 256);
            SetTerminalSizeCommand[5] = (byte)(TerminalHeight / 256);
            SetTerminalSizeCommand[6] = (byte)(TerminalHeight % 256);
            SetTerminalSizeCommand[7] = 255;//IAC Interpret As Command
            SetTerminalSizeCommand[8] = 240;//SE Subnegotiation Ends
            DataWrite(SetTerminalSizeCommand, 0, 9, true);
        }
        /// <summary>
        /// Builds IAC SB code IS text IAC SE in the shared buffer, where the 0 in byte 3 is IS.
        /// Text longer than MaxLength is cut, and a null or empty value uses defVal. For example, a
        /// null TerminalType sends XTERM: 5 text bytes plus 6 framing bytes make 11 bytes.
        /// </summary>
        private void SetResponseAndWrite(byte commandByte, string val, string defVal, int MaxLength)
        {
            SetTerminalSizeCommand[0] = 255;
            SetTerminalSizeCommand[1] = 250;
            SetTerminalSizeCommand[2] = commandByte;
            SetTerminalSizeCommand[3] = 0;
            string strAnswer = "";
            if (string.IsNullOrEmpty(val))
                strAnswer = defVal;
            else
                strAnswer = val.Substring(0, Math.Min(val.Length, MaxLength));
            int length = strAnswer.Length;
            System.Array.Copy(Encoding.GetBytes(strAnswer), 0, SetTerminalSizeCommand, 4, length);
            SetTerminalSizeCommand[4 + length] = 255;
            SetTerminalSizeCommand[4 + length + 1] = 240;
            // The six framing bytes are the four before the text and the two-byte IAC SE after it.
            length += 6;
            DataWrite(SetTerminalSizeCommand, 0, length, true);
        }
        private void TerminalTypeAnswer(TelnetCommandEventArgs commandArgs)
        {
            Logging(DetailLevel.Debug, "Answer SB-SE TerminalType");
            // 0x18 is the terminal type option code.
            SetResponseAndWrite(0x18, TerminalType, DefTerminalType, 40);
        }
        private void TerminalSpeadAnswer(TelnetCommandEventArgs commandArgs)
        {
            Logging(DetailLevel.Debug, "Answer SB-SE TerminalSpeed");
            SetResponseAndWrite(0x20, TerminalSpeed, DefTerminalSpeed, 40);
        }
        private void XDisplayLocationAnswer(TelnetCommandEventArgs commandArgs)
        {
            Logging(DetailLevel.Debug, "Answer X Display Location");
            // 0x23 is the X display location option code.
            SetResponseAndWrite(0x23, XDisplayLocation, DefXDisplayLocation, 40);
        }
        private void NewEnvironmentAnswer(TelnetCommandEventArgs commandArgs)
        {
            Logging(DetailLevel.Debug, "Answer Environment Variable (none)");
            // Both value and default are empty, so the reply is IAC SB 0x27 IS IAC SE with no
            // variables, six bytes in all.
            SetResponseAndWrite(0x27, "", "", 40);
        }
        /// <summary>
        /// These make the protected IsPacketPossible flag and the base Reset callable from outside
        /// the class.
        /// </summary>
        public bool IsPacketPossible { get { return base.IsPacketPossible; } }
        public new void Reset() { base.Reset(); }
    }
}
