 
namespace DrateNix.nrCommLib.Protocols
{
    #region ANSI ENUM

    /// <summary>
    /// ANSI commands
    /// </summary>
    public enum AnsiCommands
    {
        /// <summary>
        /// Query device code
        /// </summary>
        QueryDeviceCode,
        /// <summary>
        /// Report device code
        /// </summary>
        ReportDeviceCode,
        /// <summary>
        /// Query device status
        /// </summary>
        QueryDeviceStatus,
        /// <summary>
        /// Report device OK
        /// </summary>
        ReportDeviceOK,
        /// <summary>
        /// Report device failure
        /// </summary>
        ReportDeviceFailure,
        /// <summary>
        /// Query cursor position
        /// </summary>
        QueryCursorPosition,
        /// <summary>
        /// Report cursor position
        /// </summary>
        ReportCursorPosition,
        /// <summary>
        /// Reset device
        /// </summary>
        ResetDevice,
        /// <summary>
        /// Cursor home
        /// </summary>
        CursorHome,
        /// <summary>
        /// Cursor up
        /// </summary>
        CursorUp,
        /// <summary>
        /// Cursor down
        /// </summary>
        CursorDown,
        /// <summary>
        /// Cursor forward
        /// </summary>
        CursorForward,
        /// <summary>
        /// Cursor backward
        /// </summary>
        CursorBack,
        /// <summary>
        /// Cursor line
        /// </summary>
        CursorLine,
        /// <summary>
        /// Cursor column
        /// </summary>
        CursorColumn,
        /// <summary>
        /// Save cursor
        /// </summary>
        SaveCursor,
        /// <summary>
        /// Restore cursor
        /// </summary>
        UnsaveCursor,
        /// <summary>
        /// Save cursor and attributes
        /// </summary>
        SaveCursorAndAttrs,
        /// <summary>
        /// Restore cursor and attributes
        /// </summary>
        RestoreCursorAndAttrs,
        /// <summary>
        /// Line feed with view roll
        /// </summary>
        LineFeed,
        /// <summary>
        /// Reverse line feed with view roll
        /// </summary>
        ReverseLineFeed,
        /// <summary>
        /// Set tab
        /// </summary>
        SetTab,
        /// <summary>
        /// Clear tab
        /// </summary>
        ClearTab,
        /// <summary>
        /// Erase line
        /// </summary>
        EraseLine,
        /// <summary>
        /// Erase lines
        /// </summary>
        EraseLines,
        /// <summary>
        /// Erase characters
        /// </summary>
        EraseChars,
        /// <summary>
        /// Delete line
        /// </summary>
        DeleteLine,
        /// <summary>
        /// Inserts line
        /// </summary>
        InsertLine,
        /// <summary>
        /// Print a character
        /// </summary>
        Print,
        /// <summary>
        /// Set key definition
        /// </summary>
        SetKeyDefinition,
        /// <summary>
        /// Set attribute mode
        /// </summary>
        SetAttributeMode,
        /// <summary>
        /// Keypad application mode
        /// </summary>
        KeypadModeApp,
        /// <summary>
        /// Keypad normal mode
        /// </summary>
        KeypadModeNormal,
        /// <summary>
        /// Virtual terminal window
        /// </summary>
        VTWindow,
        /// <summary>
        /// Set private modes
        /// </summary>
        SetModePrivate,
        /// <summary>
        /// Reset private modes
        /// </summary>
        ResetModePrivate,
        /// <summary>
        /// Set mode
        /// </summary>
        SetMode,
        /// <summary>
        /// Reset mode
        /// </summary>
        ResetMode,
        /// <summary>
        /// Control LEDs
        /// </summary>
        LEDs,
        /// <summary>
        /// Scroll region
        /// </summary>
        SetScrollRegion,
        /// <summary>
        /// Set default character set
        /// </summary>
        SetDefaultCharSet,
        /// <summary>
        /// Set UTF8 character set
        /// </summary>
        SetUTF8CharSet,
        /// <summary>
        /// Set national character set into G0.
        /// </summary>
        /// <remarks>
        /// Sets G0 character set: ESC(B - ASCII (default), ESC(0 - line drawing.
        /// </remarks>
        FontSetG0,
        /// <summary>
        /// Set national character set into G1.
        /// </summary>
        /// <remarks>
        /// Sets G1 character set: ESC)B - ASCII, ESC)0 - line drawing (default).
        /// </remarks>
        FontSetG1,
        /// <summary>
        /// Set national character set into G2.
        /// </summary>
        /// <remarks>
        /// Sets G2 character set: ESC* - ASCII (default)
        /// </remarks>
        FontSetG2,
        /// <summary>
        /// Set national character set into G3.
        /// </summary>
        /// <remarks>
        /// Sets G3 character set: ESC+ - ASCII (default)
        /// </remarks>
        FontSetG3,
        /// <summary>
        /// New line command
        /// </summary>
        NewLine,

        ///<summary>
        ///Unknown protocol command
        ///</summary>
        Unknown,
        /// <summary>
        /// Scroll up
        /// </summary>
        ScrollUp,
        /// <summary>
        /// Scroll down
        /// </summary>
        ScrollDown,
        /// <summary>
        /// Ring the bell
        /// </summary>
        RingBell,
        /// <summary>
        /// Insert space characters
        /// </summary>
        InsertSpace,
        /// <summary>
        /// Backspace
        /// </summary>
        Backspace,
        /// <summary>
        /// Shift in (G0 character set)
        /// </summary>
        ShiftInCharset,
        /// <summary>
        /// Shift out (G1 character set)
        /// </summary>
        ShiftOutCharset,
        /// <summary>
        /// Identify the operating system
        /// </summary>
        OsIdentify,
        /// <summary>
        /// Soft terminal reset
        /// </summary>
        SoftReset
    }
    #endregion
}
