 
namespace DrateNix.nrCommLib.Protocols
{
    #region KERMIT ENUM

    /// <summary>
    /// Error details
    /// </summary>
    public enum ErrorDetails
    {
        /// <summary>
        /// Unknown error
        /// </summary>
        Unknown,
        /// <summary>
        /// Bad CRC
        /// </summary>
        BadCrc,
        /// <summary>
        /// Packet timeout error
        /// </summary>
        Timeout,
        /// <summary>
        /// Access is denied
        /// </summary>
        AccessDenied,
        /// <summary>
        /// Unexpected reply
        /// </summary>
        UnexpectedReply
    }

    #endregion
}
