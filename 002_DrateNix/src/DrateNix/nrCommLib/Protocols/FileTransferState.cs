 
namespace DrateNix.nrCommLib.Protocols
{
    #region KERMIT ENUM

    /// <summary>
    /// Kermit state
    /// </summary>
    public enum FileTransferState
    {
        /// <summary>
        /// Listening for file transfer
        /// </summary>
        Listen,
        /// <summary>
        /// Sending packets
        /// </summary>
        Send,
        /// <summary>
        /// Receiving packets
        /// </summary>
        Receive,
        /// <summary>
        /// Initiating a command
        /// </summary>
        Command
    }
    #endregion
}
