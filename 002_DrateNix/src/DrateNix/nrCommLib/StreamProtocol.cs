namespace DrateNix.nrCommLib
{
    /// <summary>
    /// Serial communication type
    /// </summary>
    public enum StreamProtocol
    {
        /// <summary>None</summary>
        None,

        /// <summary>XonXoff</summary>
        XonXoff,

        /// <summary>Hardware</summary>
        Hardware
    }
}
