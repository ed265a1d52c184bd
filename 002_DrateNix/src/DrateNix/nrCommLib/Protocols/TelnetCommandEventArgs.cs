/*
 * Carries a recognized telnet command to OnCommand subscribers. Setting Packet derives Command
 * from the packet Tag and Option from its third data byte.
 */
namespace DrateNix.nrCommLib.Protocols
{
    using System;
    using System.Runtime.CompilerServices;
    using System.ComponentModel;

    [LicenseProvider(typeof(Licensing.DecryptingLicenseProvider))]
    public class TelnetCommandEventArgs : EventArgs
    {
        public TelnetCommandEventArgs()
        {
        }

        static TelnetCommandEventArgs()
        {
            LicenseManager.Validate(typeof(TelnetCommandEventArgs));
        }

        private NrDataPacket fPacket;
        public TelnetCommands Command;
        public TelnetOptions Option;

        public NrDataPacket Packet
        {
            get { return fPacket; }
            set
            {
                fPacket = value;
                Command = (TelnetCommands)fPacket.Tag;
                // A packet of two bytes or fewer has no option byte, so 0x100 is used. That value
                // fails the range test and becomes UnknownOptions, as does any code from 42 to
                // 254, or any command whose value is above SBSE.
                int optionCode = (fPacket.DataLength <= 2) ? 0x100 : fPacket.Data[2];
                if ((int)Command <= (int)TelnetCommands.SBSE && (optionCode <= 41  || optionCode == 0xFF))
                    Option = (TelnetOptions)optionCode;
                else
                    Option = TelnetOptions.UnknownOptions;
            }
        }
    }
}
