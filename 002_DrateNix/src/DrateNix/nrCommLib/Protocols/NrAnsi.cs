/*
 * Turns incoming terminal bytes into ANSI command notifications. NrAnsi's constructor registers
 * NrDataPacket descriptors in fPackets. Each descriptor is either fixed-length (PacketBegin plus a
 * total PacketLength) or delimited (PacketBegin up to PacketEnd), and its Tag is cast to an
 * AnsiCommands value. IsPacket passes each byte to the base matcher and takes the packet index it
 * returns. If an OnCommand handler is attached, it fills the reused AnsiCommandEventArgs with the
 * packet, command and ';'-separated arguments and calls the handler before returning the index.
 * The other argument classes only carry data for file and error events.
 */
using System;
using System.Collections.Generic;
using System.Text;
using System.ComponentModel;

namespace DrateNix.nrCommLib.Protocols
{
    /// <summary>
    /// Information on an incoming file
    /// </summary>
    [LicenseProvider(typeof(Licensing.DecryptingLicenseProvider))]
    public class FileEventArgs : EventArgs
    {
        public System.IO.FileInfo Info;
        public int Index;
        public bool Skip;

        public FileEventArgs()
        {
        }

        public FileEventArgs(string fileName)
        {
            // The System.IO.FileInfo constructor throws for a null or empty name, so this overload
            // does too.
            Info = new System.IO.FileInfo(fileName);
        }

        static FileEventArgs()
        {
            LicenseManager.Validate(typeof(FileEventArgs));
        }
    }

    /// <summary>
    /// Information on wrong data
    /// </summary>
    [LicenseProvider(typeof(Licensing.DecryptingLicenseProvider))]
    public class DataErrorEventArgs : EventArgs
    {
        public ErrorDetails Error;
        public int ErrorCount;
        public int ErrorMax;
        public DataErrorEventArgs()
        {
        }

        static DataErrorEventArgs()
        {
            LicenseManager.Validate(typeof(DataErrorEventArgs));
        }
    }

    [LicenseProvider(typeof(Licensing.DecryptingLicenseProvider))]
    public class AnsiCommandEventArgs : EventArgs
    {
        /// <summary>
        /// The fPackets entry that matched.
        /// </summary>
        public NrDataPacket Packet;
        public AnsiCommands Command;
        /// <summary>
        /// Null for fixed-length packets; otherwise the payload split on ';'.
        /// </summary>
        public string[] Args;

        public AnsiCommandEventArgs()
        {
        }

        static AnsiCommandEventArgs()
        {
            LicenseManager.Validate(typeof(AnsiCommandEventArgs));
        }
    }

    /// <summary>
    /// Procesor of Ansi
    /// </summary>
    [LicenseProvider(typeof(Licensing.DecryptingLicenseProvider))]
    public class NrAnsi : NrDataProtocol
    {
        AnsiCommandEventArgs fAnsiCommandArgs;
        AnsiCommandHandler fAnsiCommand;  // OnCommand event holder
        /// <summary>
        /// The only argument separator, ';'.
        /// </summary>
        char[] fArgsSplit;

        /// <summary>
        /// Called when command parsing is OK
        /// </summary>
        /// <remarks>AnsiCommandEventArgs are the same all time - so save it if you want to store some data </remarks>
        public event AnsiCommandHandler OnCommand
        {
            // Lock-free add. It combines the handler with the delegate it read and stores the
            // result only if the field still holds that delegate. If another thread changed the
            // field in between, it retries with the value CompareExchange returned.
            add
            {
                AnsiCommandHandler curr_handler = fAnsiCommand;
                for (;;)
                {
                    AnsiCommandHandler handlerWas = curr_handler;
                    AnsiCommandHandler handlerNow = (AnsiCommandHandler)Delegate.Combine(handlerWas, value);
                    curr_handler = System.Threading.Interlocked.CompareExchange<AnsiCommandHandler>(ref fAnsiCommand, handlerNow, handlerWas);
                    if(curr_handler == handlerWas)
                        return;
                }
            }
            // The same retry loop for removal; removing a handler that is not in the list stores
            // an unchanged list.
            remove
            {
                AnsiCommandHandler curr_handler = fAnsiCommand;
                for (;;)
                {
                    AnsiCommandHandler handlerWas = curr_handler;
                    AnsiCommandHandler handlerNow = (AnsiCommandHandler)Delegate.Remove(handlerWas, value);
                    curr_handler = System.Threading.Interlocked.CompareExchange<AnsiCommandHandler>(ref fAnsiCommand, handlerNow, handlerWas);
                    if(curr_handler == handlerWas)
                        return;
                }
            }
        }

        public NrAnsi()
        {
            fAnsiCommandArgs = new AnsiCommandEventArgs();
            fArgsSplit = new char[] { ';' };

            // Be shure all ANSI strings are in shortest form - otherwise parser could
            // fail on some data 
            fPackets.Add(new NrDataPacket() { Caption = "^[?{}h", Tag = 34, PacketBegin = ((char)27) + "[?", PacketEnd = "h" });
            fPackets.Add(new NrDataPacket() { Caption = "^[?{}l", Tag = 35, PacketBegin = ((char)27) + "[?", PacketEnd = "l" });  
            fPackets.Add(new NrDataPacket() { Caption = "^[..h", Tag = 36, PacketBegin = ((char)27) + "[", PacketEnd = "h" });  
            fPackets.Add(new NrDataPacket() { Caption = "^[..l", Tag = 37, PacketBegin = ((char)27) + "[", PacketEnd = "l" });  
                        
            // Control Sequence Introducer commands (CSI)
            fPackets.Add(new NrDataPacket() { Caption = "^[{}m", Tag = 30, Active = true, ResetOthers = true, PacketBegin = ((char)27)+"[", PacketEnd = "m" });  // ANSI escape sequence
            fPackets.Add(new NrDataPacket() { Caption = "^[{};{}H", Tag = 8, PacketBegin = ((char)27)+"[", PacketEnd = "H" });    // Cursor position 
            fPackets.Add(new NrDataPacket() { Caption = "^[{}A", Tag = 9, PacketBegin = ((char)27)+"[", PacketEnd = "A" });       // Cursor up
            fPackets.Add(new NrDataPacket() { Caption = "^[{}B", Tag = 10, PacketBegin = ((char)27)+"[", PacketEnd = "B" });      // Cursor down
            fPackets.Add(new NrDataPacket() { Caption = "^[{}C", Tag = 11, PacketBegin = ((char)27)+"[", PacketEnd = "C" });      // Cursor right
            fPackets.Add(new NrDataPacket() { Caption = "^[{}D", Tag = 12, PacketBegin = ((char)27)+"[", PacketEnd = "D" });      // Cursor left
            fPackets.Add(new NrDataPacket() { Caption = "^[{}d", Tag = 13, PacketBegin = ((char)27) + "[", PacketEnd = "d" });     // Cursor vertical abs
            fPackets.Add(new NrDataPacket() { Caption = "^[{}G", Tag = 14, PacketBegin = ((char)27) + "[", PacketEnd = "G" });     // Cursor horizontal abs
            fPackets.Add(new NrDataPacket() { Caption = "^[{};{}f", Tag = 8, PacketBegin = ((char)27)+"[", PacketEnd = "f" });     // Cursor position 
            // PacketLength counts the whole sequence including ESC; for example, ESC [ s is 3
            // bytes.
            fPackets.Add(new NrDataPacket() { Caption = "^[s", Tag = 15, PacketBegin = ((char)27) + "[s", PacketLength = 3});    // Save cursor pos
            fPackets.Add(new NrDataPacket() { Caption = "^[u", Tag = 16, PacketBegin = ((char)27) + "[u", PacketLength = 3});    // Restore cursor pos
            fPackets.Add(new NrDataPacket() { Caption = "^7", Tag = 17, PacketBegin = "" + (char)27 + "7", PacketLength = 2});   // Save Attributes and Cursor pos
            fPackets.Add(new NrDataPacket() { Caption = "^8", Tag = 18, PacketBegin = "" + (char)27 + "8", PacketLength = 2});   // Restore Attributes and Cursor pos
            fPackets.Add(new NrDataPacket() { Caption = "^=", Tag = 31, PacketBegin = "" + (char)27 + "=", PacketLength = 2});   // Lock Host Keyboard
            fPackets.Add(new NrDataPacket() { Caption = "^>", Tag = 32, PacketBegin = "" + (char)27 + ">", PacketLength = 2});   // Unlock Host Keyboard
            fPackets.Add(new NrDataPacket() { Caption = "^E", Tag = 46, PacketBegin = "" + (char)27 + "E", PacketLength = 2});   // Next line
            fPackets.Add(new NrDataPacket() { Caption = "^[{};{}r", Tag = 39, PacketBegin = ((char)27)+"[", PacketEnd = "r" });   // Specify view
            fPackets.Add(new NrDataPacket() { Caption = "^D", Tag = 19, PacketBegin = "" + (char)27 + "D", PacketLength = 2});   // Lf with view roll 
            fPackets.Add(new NrDataPacket() { Caption = "^M", Tag = 20, PacketBegin = "" + (char)27 + "M", PacketLength = 2});   // RI with view roll
            fPackets.Add(new NrDataPacket() { Caption = "^H", Tag = 21, PacketBegin = "" + (char)27 + "H", PacketLength = 2});   // HTS Horizontal Tab Set
            fPackets.Add(new NrDataPacket() { Caption = "^[{}g", Tag = 22, PacketBegin = ((char)27) + "[", PacketEnd = "g" });   // Tabulation
            fPackets.Add(new NrDataPacket() { Caption = "^[{}K", Tag = 23, PacketBegin = ((char)27) + "[", PacketEnd = "K" });   // Erase in line
            fPackets.Add(new NrDataPacket() { Caption = "^[{}J", Tag = 24, PacketBegin = ((char)27) + "[", PacketEnd = "J" });   // Erase in page
            fPackets.Add(new NrDataPacket() { Caption = "^[{}X", Tag = 25, PacketBegin = ((char)27) + "[", PacketEnd = "X" });   // Erase chars
            fPackets.Add(new NrDataPacket() { Caption = "^[{}M", Tag = 26, PacketBegin = ((char)27) + "[", PacketEnd = "M" });   // Delete lines
            fPackets.Add(new NrDataPacket() { Caption = "^[{}M", Tag = 27, PacketBegin = ((char)27) + "[", PacketEnd = "L" });   // Insert lines
            fPackets.Add(new NrDataPacket() { Caption = "^[c", Tag = 0, PacketBegin = ((char)27) + "[c", PacketLength = 3});     // Terminal ID
            // PacketEnd may be more than one character; here the sequence ends at "0c".
            fPackets.Add(new NrDataPacket() { Caption = "^[{}0c", Tag = 1, PacketBegin = ((char)27) + "[", PacketEnd = "0c" });  // Terminal ID
            fPackets.Add(new NrDataPacket() { Caption = "^[5n", Tag = 2, PacketBegin = ((char)27) + "[5n", PacketLength = 4});   // Status report
            fPackets.Add(new NrDataPacket() { Caption = "^[0n", Tag = 3, PacketBegin = ((char)27) + "[0n", PacketLength = 4});   // Status report 
            fPackets.Add(new NrDataPacket() { Caption = "^[3n", Tag = 4, PacketBegin = ((char)27) + "[3n", PacketLength = 4});   // Status report 
            fPackets.Add(new NrDataPacket() { Caption = "^[6n", Tag = 5, PacketBegin = ((char)27) + "[6n", PacketLength = 4});   // Cursor position request 
            fPackets.Add(new NrDataPacket() { Caption = "^[{};{}R", Tag = 6, PacketBegin = ((char)27)+"[", PacketEnd = "R" });   // Cursor position report
            fPackets.Add(new NrDataPacket() { Caption = "^c", Tag = 7, PacketBegin = "" + (char)27 + "c", PacketLength = 2});    // RIS Terminal reset
            // The prefix is 2 characters and the length is 3, so exactly one byte after the prefix
            // belongs to the packet, as for the G0 to G3 designators below.
            fPackets.Add(new NrDataPacket() { Caption = "^(", Tag = 40, PacketBegin = "" + (char)27 + "%@", PacketLength = 3});   // Set ANSI char set
            fPackets.Add(new NrDataPacket() { Caption = "^(", Tag = 41, PacketBegin = "" + (char)27 + "%G", PacketLength = 3});   // Set UTF-8 char set
            fPackets.Add(new NrDataPacket() { Caption = "^(", Tag = 42, PacketBegin = "" + (char)27 + "(", PacketLength = 3});    // Select G0 char-set
            fPackets.Add(new NrDataPacket() { Caption = "^)", Tag = 43, PacketBegin = "" + (char)27 + ")", PacketLength = 3});    // Select G1 char-set
            fPackets.Add(new NrDataPacket() { Caption = "^(", Tag = 44, PacketBegin = "" + (char)27 + "*", PacketLength = 3});    // Select G2 char-set
            fPackets.Add(new NrDataPacket() { Caption = "^)", Tag = 45, PacketBegin = "" + (char)27 + "+", PacketLength = 3});    // Select G3 char-set
            fPackets.Add(new NrDataPacket() { Caption = "^[{}J", Tag = 28, PacketBegin = ((char)27)+"[", PacketEnd = "i" });      // Aux port ctrl
            fPackets.Add(new NrDataPacket() { Caption = "^[{}p", Tag = 29, PacketBegin = ((char)27)+"[", PacketEnd = "p" });      // Custom banner
            // Ended by BEL (char 7) rather than a letter.
            fPackets.Add(new NrDataPacket() { Caption = "^]", Tag = 33, PacketBegin = "" + (char)27+ ']', PacketEnd = "" + (char)7 }); // OS COMMAND
            fPackets.Add(new NrDataPacket() { Caption = "^[{}q", Tag = 38, PacketBegin = ((char)27)+"[", PacketEnd = "q" });     // Fonts
            // ESC followed by any three bytes, 4 in total.
            fPackets.Add(new NrDataPacket() { Caption = "^xxxxxx", Tag = 47, PacketBegin = "" + (char)27, PacketLength = 4, ResetOthers = false });     // Mouse
            Active = true;
            Reset();
        }

        public new bool IsPacketPossible
        {
            get { return base.IsPacketPossible; }
        }

        /// <summary>
        /// Because this hides the base method with new, a call made through an NrDataProtocol
        /// reference reaches the base version and raises no OnCommand.
        /// </summary>
        public new int IsPacket(byte ch)
        {
            int packetType = base.IsPacket(ch);
            // Arguments are built only when a handler is attached; otherwise only the index is
            // returned.
            if (packetType >= 0 && fAnsiCommand != null)
            {
                fAnsiCommandArgs.Packet = fPackets[packetType];
                fAnsiCommandArgs.Command = (AnsiCommands)fAnsiCommandArgs.Packet.Tag;
                // The DataOnly bytes are ASCII-decoded and split on ';'. A payload of "12;40"
                // gives {"12", "40"}, and an empty payload gives one empty string.
                if (!String.IsNullOrEmpty(fAnsiCommandArgs.Packet.PacketEnd))
                    fAnsiCommandArgs.Args = Encoding.ASCII.GetString(fAnsiCommandArgs.Packet.DataOnly).Split(fArgsSplit);
                else
                    fAnsiCommandArgs.Args = null;
                // Runs synchronously on the thread that fed the byte, before IsPacket returns.
                fAnsiCommand(this, fAnsiCommandArgs);
            }
            return packetType;
        }

        public new void Reset()
        {
            base.Reset();
        }

        /// <summary>
        /// LicenseManager.Validate throws a LicenseException if the provider refuses. Because it
        /// runs in a static constructor, the type's first use then fails with a
        /// TypeInitializationException.
        /// </summary>
        static NrAnsi()
        {
            LicenseManager.Validate(typeof(NrAnsi));
        }
    }
}
