using System;

namespace DrateNix.nrCommLib
{
    /// <summary>
    /// One AT command of a driver (INF) file: its text, name, group id, order within the group,
    /// the reply id expected for it and up to eight data bytes.
    /// </summary>
    public class NrATCommand
    {
        public string Command = string.Empty;
        public string Name = string.Empty;
        public int idCmd;
        public int idOrder;
        public int idExpectedReply;
        public byte[] Data = new byte[8];

        public NrATCommand()
        {
        }

        /// <summary>
        /// Copies all values of the given command; Data is copied, not shared.
        /// </summary>
        public void Assign(NrATCommand source)
        {
            Command = source.Command;
            Name = source.Name;
            idCmd = source.idCmd;
            idOrder = source.idOrder;
            idExpectedReply = source.idExpectedReply;
            Array.Copy(source.Data, Data, Data.Length);
        }
    }
}
