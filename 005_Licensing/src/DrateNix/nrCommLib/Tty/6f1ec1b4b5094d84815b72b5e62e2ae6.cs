namespace DrateNix.nrCommLib.Tty
{
    #region Enums
    /// <summary>
    /// Values are the xterm private mode numbers for each tracking mode, so they must not be
    /// renumbered.
    /// </summary>
    public enum MouseTrackingMode
    {
        /// <summary>
        /// None.
        /// </summary>
        None = 0,
        /// <summary>
        /// X10.
        /// </summary>
        X10 = 9,
        /// <summary>
        /// VT200.
        /// </summary>
        VT200 = 1000,
        /// <summary>
        /// VT200 'Highlight'
        /// </summary>
        VT200Highlight = 1001,
        /// <summary>
        /// Cell motion.
        /// </summary>
        Cell = 1002,
        /// <summary>
        /// Any motion.
        /// </summary>
        Any = 1003
    }

    public enum TerminalMouseMode
    {
        Auto,
        /// <summary>
        /// MoveCursor.
        /// </summary>
        MoveCursor,
        None
    }
    /// <summary>
    /// Shape used to draw the caret.
    /// </summary>
    public enum CaretStyle
    {
        /// <summary>
        /// Vertical caret.
        /// </summary>
        Vertical,
        /// <summary>
        /// Horizontal caret.
        /// </summary>
        Horizontal,
        /// <summary>
        /// Rectangle caret.
        /// </summary>
        Rectangle
    }
    /// <summary>
    /// Chooses the bytes sent when Enter is pressed.
    /// </summary>
    public enum EnterKeyStyle
    {
        /// <summary>
        /// Transmit "\r"
        /// </summary>
        Cr,
        /// <summary>
        /// Transmit "\n"
        /// </summary>
        Lf,
        /// <summary>
        /// Transmit "\r\n"
        /// </summary>
        CrLf,
        /// <summary>
        /// Transmit "\n\r
        /// </summary>
        LfCr
    }
    /// <summary>
    /// Numeric keypad mode; Application sends escape sequences instead of digits.
    /// </summary>
    public enum KeypadMode
    {
        /// <summary>
        /// Normal application keypad.
        /// </summary>
        Normal,
        /// <summary>
        /// Application mode keypad.
        /// </summary>
        Application,
    }
    /// <summary>
    /// Cursor key mode; Application changes the prefix of the arrow key sequences.
    /// </summary>
    public enum CursorKeysMode
    {
        /// <summary>
        /// ANSI Cursor Key Mode.
        /// </summary>
        Normal,
        /// <summary>
        /// Application Cursor Key Mode.
        /// </summary>
        Application,
    }
    #endregion Enums
}
