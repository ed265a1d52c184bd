 
namespace DrateNix.nrCommLib.Protocols
{
    #region TELNET ENUM

    /// <summary>
    /// Telnet commands
    /// </summary>
    public enum TelnetCommands
    {
        /// <summary>
        /// Do something
        /// </summary>
        DO,
        /// <summary>
        /// Donot do something
        /// </summary>
        DONT,
        /// <summary>
        /// (I will now) do something
        /// </summary>
        WILL,
        /// <summary>
        /// (I will now) not do something
        /// </summary>
        WONT,
        /// <summary>
        /// Subnegotiation
        /// </summary>
        SBSE,
        /// <summary>
        /// No operation
        /// </summary>
        NOP,
        /// <summary>
        /// Data mark
        /// </summary>
        DM,
        /// <summary>
        /// Break
        /// </summary>
        BRK,
        /// <summary>
        /// Interrupt process
        /// </summary>
        IP,
        /// <summary>
        /// Abort output
        /// </summary>
        AO,
        /// <summary>
        /// Are you there?
        /// </summary>
        AYT,
        /// <summary>
        /// Erase character
        /// </summary>
        EC,
        /// <summary>
        /// Erase line
        /// </summary>
        EL,
        /// <summary>
        /// Go ahead
        /// </summary>
        GA,
        /// <summary>
        /// Escape
        /// </summary>
        ESC,
    }
    #endregion
}
