 
namespace DrateNix.nrCommLib.Protocols
{
    #region KERMIT ENUM

    /// <summary>
    /// Checksum computation method
    /// </summary>
    public enum KermitCrc
    {
        /// <summary>
        /// 6 bit checksum
        /// </summary>
        crc6bit,
        /// <summary>
        /// 12 bit checksum
        /// </summary>
        crc12bit,
        /// <summary>
        /// 16 bit checksum
        /// </summary>
        crc16bit
    }
    #endregion
}
