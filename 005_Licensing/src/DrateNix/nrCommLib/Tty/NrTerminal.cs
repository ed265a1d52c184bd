/*
 * Implements a Windows Forms terminal control that turns a received byte stream into a grid of
 * character cells, and turns keys and mouse clicks into byte sequences sent back out. Incoming
 * bytes enter through DataReadHandler and ProcessReceived. Each byte is offered first to the
 * Telnet parser, then to the ANSI parser, and otherwise is decoded and written at the caret with
 * the active attributes. Cells live in a main and an alternate grid, with mp_Screen pointing at
 * the active one. Every cell change is painted into an off-screen bitmap that OnPaint copies to
 * the window. BeginUpdate and EndUpdate nest a counter that defers painting and caret placement
 * until it returns to zero.
 */
using System;
using System.Collections.Generic;
using System.Text;
using System.Windows.Forms;
using System.Drawing;
using System.ComponentModel;
using DrateNix.nrCommLib.Protocols;
using Licensing;

namespace DrateNix.nrCommLib.Tty
{
    [ToolboxBitmap(typeof(NrTerminal),"Resources.NrTerminal.bmp")]
    [LicenseProvider(typeof(DecryptingLicenseProvider))]
    [Description("Terminal emulator VT/ANSI")]
    [ToolboxItemAttribute(true)]
    public partial class NrTerminal : Control, InrDataProcessor, InrLogging
    {
        #region Member variables

        /// <summary>
        /// Current APDU color values
        /// </summary>
        private CellAttributes c_ActiveApdu = new CellAttributes();
        /// <summary>
        /// Current saved APDU color values
        /// </summary>
        private CellAttributes c_SavedApdu = new CellAttributes();
        /// <summary>
        /// Default APDU color values
        /// </summary>
        private CellAttributes c_DefaultApdu = new CellAttributes();
        /// <summary>
        /// Current saved caret X position
        /// </summary>
        private int m_SavedCaretX;
        /// <summary>
        /// Current saved caret Y position
        /// </summary>
        private int m_SavedCaretY;

        /// <summary>
        /// List of APDU color for ANSI
        /// </summary>
        private Color[] m_Colors = new Color[20];
        /// <summary>
        /// Current screen text values
        /// </summary>
        private Cell[,] mp_Screen;
        /// <summary>
        /// Current screen text values (for 2 sets of video buffers)
        /// </summary>
        private Cell[,] m_ScreenMain;
        /// <summary>
        /// Current screen text values (for 2 sets of video buffers)
        /// </summary>
        private Cell[,] m_ScreenAlt;

        /// <summary>
        /// True terminal image
        /// </summary>
        private Bitmap m_Image;
        /// <summary>
        /// True terminal graphics
        /// </summary>
        private Graphics m_ImageGraphics;
        /// <summary>
        /// Screen UI graphics
        /// </summary>
        private Graphics mp_DeviceContext;

        /// <summary>
        /// Character decoder
        /// </summary>
        private Decoder m_Decoder;

        /// <summary>
        /// Used to control view service
        /// </summary>
        private Timer m_Timer = new Timer();

        /// <summary>
        /// Data stream
        /// </summary>
        private DataStreamHelper m_DataStreamHelper;

        /// <summary>
        /// TELNET protocol
        /// </summary>
        private NrTelnet m_Telnet = new NrTelnet();

        /// <summary>
        /// ANSI Protocol
        /// </summary>
        private NrAnsi m_Ansi = new NrAnsi();

        /// <summary>
        /// First row in scrolling region
        /// </summary>
        private int m_ScrollRegionFirstRow;

        /// <summary>
        /// Last row in scrolling region
        /// </summary>
        private int m_ScrollRegionLastRow;

        /// <summary>
        /// Answer format for the cursor position report
        /// </summary>
        private string m_DeviceCursorPositionReport = "\u001b[{0};{1}R";

        /// <summary>
        /// Number of columns
        /// </summary>
        private int m_Columns = 1;

        /// <summary>
        /// Number of rows
        /// </summary>
        private int m_Rows = 1;

        /// <summary>
        /// Byte buffer for decoding
        /// </summary>
        private byte[] m_temp = new byte[1];

        /// <summary>
        /// Char buffer for decoding
        /// </summary>
        private char[] m_tempChars = new char[1];

        /// <summary>
        /// Window handle
        /// </summary>
        private uint m_WindowId;

        /// <summary>
        /// Nesting counter of updates
        /// </summary>
        private int m_BeginUpdateCount;

        /// <summary>
        /// Cached brushes
        /// </summary>
        private Dictionary<Color, Brush> m_Brushes = new Dictionary<Color, Brush>();

        /// <summary>
        /// Rectangle to redraw
        /// </summary>
        private Rectangle m_View_UpdateRect = new Rectangle();

        /// <summary>
        /// Log
        /// </summary>
        private NrBaseLogFile m_Log;

        #endregion


        #region Interface implementation - InrDataProcessor

        /// <summary>
        /// Handler which handles the situation when a new connection has been opened
        /// </summary>
        public void MediumOpenedHandler()
        {
            // Each opened connection gets a fresh decoder, so no partial multi-byte state from
            // earlier data is carried over. With no Encoding, m_Decoder stays null and
            // IsCharacterPossible maps each byte straight to a char.
            if (this.Encoding != null)
            {
                this.m_Decoder = this.Encoding.GetDecoder();
                this.m_Decoder.Reset();
            }
            else
                this.m_Decoder = null;
        }
        /// <summary>
        /// Handler which handles the situation after the connection has been closed
        /// </summary>
        public void MediumClosedHandler()
        {
        }

        /// <summary>
        /// Handler of incoming data
        /// </summary>
        /// <param name="data">Data received</param>
        /// <param name="index">Start index</param>
        /// <param name="count">Size</param>
        /// <param name="flWait">Wait flag</param>
        /// <returns>Handled flag</returns>
        public bool DataReadHandler(byte[] data, int index, int count, bool flWait)
        {
            // The whole chunk runs inside one update block. The per-byte drawing only paints the
            // bitmap and invalidates regions, and the window is repainted once, when EndUpdate
            // brings the counter back to zero.
            this.BeginUpdate();
            // The loop covers index through index+count-1, and a count of 0 processes nothing.
            // Example: index 4 and count 3 process data[4], data[5] and data[6].
            for (int i = index; i < count + index; i++)
            {
                this.ProcessReceived(data[i]);
            }//for
            this.EndUpdate();
            // The handled flag returned is false for every input.
            return false;
        }
        /// <summary>
        /// Data sender
        /// </summary>
        /// <param name="data">Data to send</param>
        /// <param name="index">Start index</param>
        /// <param name="count">Size</param>
        /// <param name="flWait">Wait flag</param>
        public void DataWrite(byte[] data, int index, int count, bool flWait)
        {
            // Key sequences, mouse reports, ANSI status replies and Telnet replies all leave
            // through this method into DataStreamHelper.
            this.m_DataStreamHelper.DataWrite(data, index, count, flWait);
        }

        /// <summary>
        /// Read/write flag client is active
        /// </summary>
        public bool Active { get { return this.m_DataStreamHelper.Active; } set { this.m_DataStreamHelper.Active = value; } }
        /// <summary>
        /// Used transmission medium
        /// </summary>
        public object MediumObject { get { return this.m_DataStreamHelper.MediumObject; } set { this.m_DataStreamHelper.MediumObject = value; } }

        #endregion


        #region Interface implementation - InrLogging

        /// <summary>
        /// Implementation of InrLogging interface
        /// </summary>
        /// <param name="level">Detail level</param>
        /// <param name="message">Message</param>
        public void Logging(DetailLevel level,string message)
        {
            // Nothing is logged when no log file is attached.
            if (this.Log != null) 
            { 
                // A null or empty message records system information instead of a text line.
                if (string.IsNullOrEmpty(message))
                { 
                    this.Log.AddSysInfo(); 
                } 
                else 
                { 
                    // Messages are prefixed with the runtime type name, so a derived control logs
                    // under its own class name, e.g. "NrTerminal. connected".
                    this.Log.Add(level,this.GetType().Name + ". "+ message); 
                }
            }
        }

        /// <summary>
        /// Log
        /// </summary>
        public NrBaseLogFile Log { get { return this.m_Log; } set { this.m_Log = value; } }
        
        #endregion


        #region Event processing

        /// <summary>
        /// Window will be paint
        /// </summary>
        /// <param name="e">event handler</param>
        protected override void OnPaint(PaintEventArgs e)
        {
            // While an update block is open, the bitmap may be only partly drawn, so the region is
            // invalidated again instead of painted. The paint that follows once the counter is
            // zero draws it.
            if (this.m_BeginUpdateCount != 0)
            {
                this.Invalidate(e.ClipRectangle);
                return;
            }

            // The clip rectangle is copied at identical pixel coordinates. FontChanged keeps the
            // bitmap at least as large as the control and laid out like its client area.
            e.Graphics.DrawImage(this.m_Image, e.ClipRectangle, e.ClipRectangle, GraphicsUnit.Pixel);
        }

        /// <summary>
        /// Back color changed
        /// </summary>
        /// <param name="e">event handler</param>
        protected override void OnBackColorChanged(EventArgs e)
        {
            // A color change resets the active attributes to the new defaults, discarding
            // attributes set by earlier SGR commands. Every cell is then redrawn with the colors
            // stored in it, so only text written afterwards picks up the new default.
            if (this.c_DefaultApdu != null)
            {
                this.c_DefaultApdu.background = this.BackColor;
                this.c_ActiveApdu.CopyFrom(this.c_DefaultApdu);
                this.RecreateTerminalImage();
            }
        }

        /// <summary>
        /// Fore color changed
        /// </summary>
        /// <param name="e">event handler</param>
        protected override void OnForeColorChanged(EventArgs e)
        {
            // The same sequence as OnBackColorChanged, applied to the default foreground.
            if (this.c_DefaultApdu != null)
            {
                this.c_DefaultApdu.foreground = this.ForeColor;
                this.c_ActiveApdu.CopyFrom(this.c_DefaultApdu);
                this.RecreateTerminalImage();
            }
        }

        /// <summary>
        /// Font changed
        /// </summary>
        /// <param name="e">event handler</param>
        protected override void OnFontChanged(EventArgs e)
        {
            base.OnFontChanged(e);

            // FontChanged re-measures the cell size and may replace the bitmap with one holding
            // only the background, so all cells are repainted into it inside a single update
            // block.
            this.BeginUpdate();
            this.FontChanged();
            this.RecreateTerminalImage();
            this.EndUpdate();
        }

        /// <summary>
        /// Need processing special key
        /// </summary>
        /// <param name="keyData">Key</param>
        /// <returns>Result flag</returns>
        protected override bool IsInputKey(Keys keyData)
        {
            // Returning true for every key makes arrows, Tab and other navigation keys reach
            // OnKeyDown instead of being used by the form for focus movement.
            return true;
        }

        /// <summary>
        /// Need processing special char
        /// </summary>
        /// <param name="charCode">Char</param>
        /// <returns>Result flag</returns>
        protected override bool IsInputChar(char charCode)
        {
            return base.IsInputChar(charCode);
        }

        /// <summary>
        /// Gets focus
        /// </summary>
        /// <param name="e">event handler</param>
        protected override void OnGotFocus(EventArgs e)
        {
            // The caret is recreated with the current cell size and style each time focus arrives.
            this.UpdateCaretPosition();
        }

        /// <summary>
        /// Loses focus
        /// </summary>
        /// <param name="e">event handler</param>
        protected override void OnLostFocus(EventArgs e)
        {
            // The caret is hidden on focus loss and rebuilt by OnGotFocus.
            CaretNative.HideCaret();
        }

        /// <summary>
        /// Size changed
        /// </summary>
        /// <param name="e">event handler</param>
        protected override void OnResize(EventArgs e)
        {
            // A resize only re-measures the cells and possibly reallocates the bitmap. Columns and
            // Rows stay as they are, and the bitmap is never smaller than the control.
            this.FontChanged();
        }

        /// <summary>
        /// Mouse down
        /// </summary>
        /// <param name="e">event handler</param>
        protected override void OnMouseDown(MouseEventArgs e)
        {
            base.OnMouseDown(e);
            // A click also takes focus, so the keys that follow reach the terminal.
            if (!this.Focused)
            {
                this.Focus();
            }
            // Button codes sent to the host are 0 for left, 1 for middle and 2 for right. Any
            // other button is reported as 0.
            int button = 0; // left

            if (e.Button == MouseButtons.Middle)
                button = 1;
            else if (e.Button == MouseButtons.Right)
                button = 2;
            // The pixel position becomes a 1-based cell position by integer division. Example:
            // with CharWidth 8 and CharHeight 16, a click at (20, 40) is column 3, row 3. The
            // report is sent on every press, whatever m_MouseMode holds.
            this.SendMouseEvent(e.X / this.CharWidth + 1, e.Y / this.CharHeight + 1, button);
        }

        /// <summary>
        /// Mouse up
        /// </summary>
        /// <param name="e">event handler</param>
        protected override void OnMouseUp(MouseEventArgs e)
        {
            base.OnMouseUp(e);
            // A release always uses code 3, whichever button went up.
            int button = 3; // release

            this.SendMouseEvent(e.X / this.CharWidth + 1, e.Y / this.CharHeight + 1, button);
        }

        protected override void OnMouseDoubleClick(MouseEventArgs e)
        {
            bool x10Mode;
            // TryGetValue returns false for a mode SetMode never stored, so a double click becomes
            // an Enter key only after the X10 entry has been set to true.
            if (this.m_MouseMode.TryGetValue(MouseTrackingMode.X10, out x10Mode) && x10Mode)
                this.ProcessKeyboardEvent(Keys.Return, (char)0);
        }
        protected override void OnKeyDown(KeyEventArgs e)
        {
            // The key is looked up in the key map. When a sequence is sent, the key is marked
            // handled and the base class never sees it.
            e.Handled = this.ProcessKeyboardEvent(e.KeyData, (char)0);
            if (!e.Handled)
            {
                base.OnKeyDown(e);
            }
        }
        protected override void OnKeyPress(KeyPressEventArgs e)
        {
            // Typed characters arrive here with Keys.None. Enter and Esc characters are dropped in
            // ProcessKeyboardEvent because OnKeyDown already sent their mapped bytes.
            e.Handled = this.ProcessKeyboardEvent(Keys.None, e.KeyChar);
            if (!e.Handled)
            {
                base.OnKeyPress(e);
            }
        }
        #endregion


        #region Properties

        /// <summary>
        /// Validates the component license
        /// </summary>
        static NrTerminal()
        {
            // LicenseManager.Validate throws a LicenseException when no valid license is granted.
            // Since this runs in the static constructor, that failure makes the type unusable for
            // the rest of the process.
            LicenseManager.Validate(typeof(NrTerminal));
        }

        /// <summary>
        /// Creates the terminal control
        /// </summary>
        public NrTerminal()
        {
            // Telnet output produced by the parser is routed back through DataWrite, and the ANSI
            // parser reports each parsed control sequence to m_Ansi_OnCommand.
            this.m_Telnet.OnCommand += new TelnetCommandHandler(this.m_Telnet_OnCommand);
            ((NrBaseDataProcessor)this.m_Telnet).OnDataWrite += new DataEventHandler(this.m_Telnet_OnDataWrite);
            this.m_Ansi.OnCommand += new AnsiCommandHandler(this.m_Ansi_OnCommand);

            // DataStreamHelper must exist before anything touches DataWrite, Active or
            // MediumObject, which all dereference it.
            this.m_DataStreamHelper = new DataStreamHelper(this);
            // These three setters fill m_CharacterToByteArray with the Esc, F1-F10 and Enter
            // entries as a side effect, so the key map is populated before any key arrives.
            this.FuncKeysToEscape = true;
            this.DoubleEscape = true;
            this.EnterKey = EnterKeyStyle.Cr;

            // The timer is configured but left disabled, and its Tick handler does nothing.
            this.m_Timer.Enabled = false;
            this.m_Timer.Interval = 750;
            this.m_Timer.Tick += new EventHandler(this.m_Timer_Tick);

            // Get screen context
            this.mp_DeviceContext = CreateGraphics();

            // Allocate new terminal
            InitColorTable();
            // Fills the cursor and paging key entries for the initial values of CursorKeysMode and
            // KeypadMode. Their setters only rebuild the map when the value actually changes, so
            // this first fill is needed.
            UpdateModeKeys();
            // Opaque skips background erasing, since OnPaint draws the bitmap over the clip
            // rectangle.
            SetStyle(ControlStyles.Opaque, true);
            // The grids must exist before Font and the colors are set. Setting Font runs
            // OnFontChanged, which measures against the grid size and repaints every cell, and the
            // color setters also repaint all cells.
            this.AllocTerminal(80, 25);
            this.Font = new Font(FontFamily.GenericMonospace, 10, FontStyle.Regular);
            this.BackColor = Color.Black;
            this.ForeColor = Color.Silver;
            // With an Encoding set, MediumOpenedHandler creates a matching decoder when a
            // connection opens. Until then, m_Decoder is null and bytes map directly to chars.
            this.Encoding = System.Text.Encoding.ASCII;
            // Sets an initial size of 120 by 96 pixels. FontChanged still sizes the bitmap for the
            // full 80 by 25 grid, because it takes the larger of the grid size and the control
            // size.
            this.SetBounds(0, 0, 120, 96);
        }

        /// <summary>
        ///   Allocates available colors
        /// </summary>
        private void InitColorTable()
        {
            // Indices 0-7 hold the normal palette and 10-17 the bright one. SGR 30-37 and 40-47
            // select 0-7, while a bold foreground or codes 90-97 and 100-107 add 10. Slots 8, 9,
            // 18 and 19 are Empty, so codes ending in 8 or 9 fall back to the default color.
            this.m_Colors[0] = Color.Black;
            this.m_Colors[1] = Color.Maroon;
            this.m_Colors[2] = Color.Green;
            this.m_Colors[3] = Color.Olive;
            this.m_Colors[4] = Color.Navy;
            this.m_Colors[5] = Color.Purple;
            this.m_Colors[6] = Color.Teal;
            this.m_Colors[7] = Color.Silver;
            this.m_Colors[8] = Color.Empty;
            this.m_Colors[9] = Color.Empty;
            this.m_Colors[10] = Color.Black;
            this.m_Colors[11] = Color.Red;
            this.m_Colors[12] = Color.Lime;
            this.m_Colors[13] = Color.Yellow;
            this.m_Colors[14] = Color.Blue;
            this.m_Colors[15] = Color.Fuchsia;
            this.m_Colors[16] = Color.Aqua;
            this.m_Colors[17] = Color.White;
            this.m_Colors[18] = Color.Empty;
            this.m_Colors[19] = Color.Empty;
        }
        /// <summary>
        /// The tick handler performs no work.
        /// </summary>
        void m_Timer_Tick(object sender, EventArgs e)
        {
            //nop
        }
        #endregion


        #region Keyboard functions

        private EnterKeyStyle m_EnterKey;
        /// <summary>
        /// Enter key behavior
        /// </summary>
        public EnterKeyStyle EnterKey
        {
            get { return this.m_EnterKey; }
            set
            {
                this.m_EnterKey = value;
                // Rewrites the Enter entry of the key map at once. An enum value outside the four
                // handled cases leaves the previous entry in place.
                this.UpdateEnterKey();
            }
        }

        private bool m_DoubleEscape;
        /// <summary>
        /// Send two esc (0x1b) on esc keypress
        /// </summary>
        public bool DoubleEscape
        {
            get { return this.m_DoubleEscape; }
            set
            {
                this.m_DoubleEscape = value;
                // With DoubleEscape on, pressing Esc sends two 27 bytes; with it off, one.
                this.UpdateDoubleEscape();
            }
        }

        private bool m_FuncKeysToEscape;
        /// <summary>
        /// Sends funcion keys to escape sequences
        /// </summary>
        public bool FuncKeysToEscape
        {
            get { return this.m_FuncKeysToEscape; }
            set
            {
                this.m_FuncKeysToEscape = value;
                // The F1-F10 entries are rebuilt whenever the flag is assigned, even when the
                // value is unchanged.
                this.UpdateFuncKeysToEscape();
            }
        }

        private KeypadMode m_KeypadMode;
        /// <summary>
        /// Terminal's Keypad mode
        /// </summary>
        public KeypadMode KeypadMode
        {
            get { return this.m_KeypadMode; }
            protected set
            {
                if (this.m_KeypadMode != value)
                {
                    this.m_KeypadMode = value;
                    // The keypad mode is only changed from ANSI commands, and the map is rebuilt
                    // only on a real change.
                    this.UpdateModeKeys();
                }
            }
        }

        private CursorKeysMode m_CursorKeysMode;
        /// <summary>
        /// Terminal's Cursor keys mode
        /// </summary>
        public CursorKeysMode CursorKeysMode
        {
            get { return this.m_CursorKeysMode; }
            protected set
            {
                if (this.m_CursorKeysMode != value)
                {
                    this.m_CursorKeysMode = value;
                    // The cursor keys mode is set by private mode 1 in SetMode, and the map is
                    // rebuilt only on a real change.
                    this.UpdateModeKeys();
                }
            }
        }

        #endregion

        #region Update keyboard actions

        private void UpdateDoubleEscape()
        {
            // Replaces the Escape entry with a new array each time the flag changes.
            if (DoubleEscape)
                this.m_CharacterToByteArray[Keys.Escape] = new byte[] { 27, 27 };
            else
                this.m_CharacterToByteArray[Keys.Escape] = new byte[] { 27 };
        }
        private void UpdateFuncKeysToEscape()
        {
            if (m_FuncKeysToEscape)
            {
                // F1 to F9 map to 27 followed by 0x31 plus the key's distance from F1, and F10
                // maps to 27, 0x30. For example, F3 gives 27, 0x33. This relies on F1 through F10
                // having consecutive Keys values.
                for (Keys Key = Keys.F1; Key < Keys.F10; Key++)
                    this.m_CharacterToByteArray[Key] = new byte[] { 27, (byte)(0x31 + (Key - Keys.F1)) };
                this.m_CharacterToByteArray[Keys.F10] = new byte[] { 27, 0x30 };
            }
            else
                for (Keys Key = Keys.F1; Key <= Keys.F10; Key++)
                    this.m_CharacterToByteArray.Remove(Key);
        }
        private void UpdateEnterKey()
        {
            // Example: CrLf makes Enter send 13 followed by 10.
            switch (this.EnterKey)
            {
                case EnterKeyStyle.Cr:
                    this.m_CharacterToByteArray[Keys.Enter] = new byte[] { 13 };
                    break;
                case EnterKeyStyle.CrLf:
                    this.m_CharacterToByteArray[Keys.Enter] = new byte[] { 13, 10 };
                    break;
                case EnterKeyStyle.Lf:
                    this.m_CharacterToByteArray[Keys.Enter] = new byte[] { 10 };
                    break;
                case EnterKeyStyle.LfCr:
                    this.m_CharacterToByteArray[Keys.Enter] = new byte[] { 10, 13 };
                    break;
            }
        }



        /// <summary>
        /// Recalculates the cursor key and numpad key keyboard maps.
        /// </summary>
        private void UpdateModeKeys()
        {
            // Up, Down, Left, Right, Home and End follow CursorKeysMode, and PageUp, PageDown,
            // Insert and Delete follow KeypadMode. The paging arrays hold the same bytes in both
            // keypad modes.
            switch (this.CursorKeysMode)
            {
                case CursorKeysMode.Application:
                    this.m_CharacterToByteArray[Keys.Up] = this.APP_CUP;
                    this.m_CharacterToByteArray[Keys.Down] = this.APP_CDOWN;
                    this.m_CharacterToByteArray[Keys.Left] = this.APP_CLEFT;
                    this.m_CharacterToByteArray[Keys.Right] = this.APP_CRIGHT;
                    this.m_CharacterToByteArray[Keys.Home] = this.APP_KHOME;
                    this.m_CharacterToByteArray[Keys.End] = this.APP_KEND;
                    break;
                case CursorKeysMode.Normal:
                    this.m_CharacterToByteArray[Keys.Home] = this.NOR_CHOME;
                    this.m_CharacterToByteArray[Keys.End] = this.NOR_CEND;
                    this.m_CharacterToByteArray[Keys.Up] = this.NOR_CUP;
                    this.m_CharacterToByteArray[Keys.Down] = this.NOR_CDOWN;
                    this.m_CharacterToByteArray[Keys.Left] = this.NOR_CLEFT;
                    this.m_CharacterToByteArray[Keys.Right] = this.NOR_CRIGHT;
                    break;
            }
            switch (this.KeypadMode)
            {
                case KeypadMode.Application:
                    this.m_CharacterToByteArray[Keys.Prior] = this.APP_KPAGEUP;
                    this.m_CharacterToByteArray[Keys.Next] = this.APP_KPAGEDN;
                    this.m_CharacterToByteArray[Keys.Insert] = this.APP_KINSERT;
                    this.m_CharacterToByteArray[Keys.Delete] = this.APP_KDELETE;
                    break;
                case KeypadMode.Normal:
                    this.m_CharacterToByteArray[Keys.Prior] = this.NOR_KPAGEUP;
                    this.m_CharacterToByteArray[Keys.Next] = this.NOR_KPAGEDN;
                    this.m_CharacterToByteArray[Keys.Insert] = this.NOR_KINSERT;
                    this.m_CharacterToByteArray[Keys.Delete] = this.NOR_KDELETE;
                    break;
            }
        }

        #endregion

        #region Keyboard processing

        /// <summary>
        /// Maps an exact Keys value, including modifier bits, to the bytes sent. A modified key
        /// such as Shift+Up therefore has no entry and sends nothing.
        /// </summary>
        private Dictionary<Keys, byte[]> m_CharacterToByteArray
            = new Dictionary<Keys, byte[]>();

        /// <summary>
        /// The map stores these arrays by reference. A KeyConvert handler that changes bytes in the
        /// Sequence it receives changes them for every later press of that key.
        /// </summary>
        private byte[] APP_KHOME = new byte[] { 0x1b, 0x4f, 0x48 };

        private byte[] APP_KEND = new byte[] { 0x1b, 0x4f, 0x46 };

        private byte[] APP_KPAGEUP = new byte[] { 0x1b, 0x5b, 0x35, 0x7e };

        private byte[] APP_KPAGEDN = new byte[] { 0x1b, 0x5b, 0x36, 0x7e };

        private byte[] APP_KINSERT = new byte[] { 0x1b, 0x5b, 0x32, 0x7e };

        private byte[] APP_KDELETE = new byte[] { 0x1b, 0x5b, 0x33, 0x7e };

        private byte[] NOR_CHOME = new byte[] { 0x1b, 0x5b, 0x48 };

        private byte[] NOR_CEND = new byte[] { 0x1b, 0x5b, 0x46 };

        private byte[] NOR_KPAGEUP = new byte[] { 0x1b, 0x5b, 0x35, 0x7e };

        private byte[] NOR_KPAGEDN = new byte[] { 0x1b, 0x5b, 0x36, 0x7e };

        private byte[] NOR_KINSERT = new byte[] { 0x1b, 0x5b, 0x32, 0x7e };

        private byte[] NOR_KDELETE = new byte[] { 0x1b, 0x5b, 0x33, 0x7e };

        private byte[] APP_CUP = new byte[] { 0x1b, 0x4f, 0x41 };

        private byte[] APP_CDOWN = new byte[] { 0x1b, 0x4f, 0x42 };

        private byte[] APP_CLEFT = new byte[] { 0x1b, 0x4f, 0x44 };

        private byte[] APP_CRIGHT = new byte[] { 0x1b, 0x4f, 0x43 };

        private byte[] NOR_CUP = new byte[] { 0x1b, 0x5b, 0x41 };

        private byte[] NOR_CDOWN = new byte[] { 0x1b, 0x5b, 0x42 };

        private byte[] NOR_CLEFT = new byte[] { 0x1b, 0x5b, 0x44 };

        private byte[] NOR_CRIGHT = new byte[] { 0x1b, 0x5b, 0x43 };

        /// <summary>
        /// One args object is reused for every key event, so handlers must not keep it after
        /// returning.
        /// </summary>
        private KeyConvertEventArgs m_keyConvertEventArgs = new KeyConvertEventArgs();

        /// <summary>
        /// Holds the mouse tracking modes set through SetMode. A mode with no entry counts as off.
        /// </summary>
        private Dictionary<MouseTrackingMode, bool> m_MouseMode = new Dictionary<MouseTrackingMode, bool>();

        #endregion

        #region Custom key conversation

        KeyConvertEventHandler m_KeyConvert;
        /// <summary>
        /// Event to convert keys
        /// </summary>
        public event KeyConvertEventHandler OnKeyConvert
        {
            // Adds the handler without a lock: the CompareExchange is retried until no other
            // thread replaced the delegate between the read and the swap.
            add
            {
                KeyConvertEventHandler curHandler, newHandler;
                do
                {
                    curHandler = this.m_KeyConvert;
                    newHandler = (KeyConvertEventHandler)Delegate.Combine(curHandler, value);
                } while (curHandler != System.Threading.Interlocked.CompareExchange(ref this.m_KeyConvert, newHandler, curHandler));
            }
            // Removes the handler with the same retry loop as add.
            remove
            {
                KeyConvertEventHandler curHandler, newHandler;
                do
                {
                    curHandler = this.m_KeyConvert;
                    newHandler = (KeyConvertEventHandler)Delegate.Remove(curHandler, value);
                } while (curHandler != System.Threading.Interlocked.CompareExchange(ref this.m_KeyConvert, newHandler, curHandler));
            }
        }

        #endregion
        #region Processing of keyboard events

        private bool ProcessKeyboardEvent(Keys keys, char keyChar)
        {
            // Returns true only when a byte sequence was written for the key.
            bool result = false;
            // Clears the reused args so a sequence left from the previous key can never be sent
            // again.
            this.m_keyConvertEventArgs.Sequence = null;
            this.m_keyConvertEventArgs.PressedKeys = keys;
            this.m_keyConvertEventArgs.KeyChar = keyChar;
            // Convert actual charactered key
            if (keyChar == (char)0)
            {
                // Non-character keys go through the key map. When a key is missing, TryGetValue
                // writes null into Sequence. When it is present, the stored array itself is handed
                // on.
                if (this.m_CharacterToByteArray.TryGetValue(keys, out this.m_keyConvertEventArgs.Sequence))
                {   // This is used for keys like up/down/left/right, home, end, etc...
                }
            }
            else
            {
                // Carriage return and Esc characters are dropped because OnKeyDown already sent
                // the mapped Enter and Escape bytes. Sending them here too would send them twice.
                switch (keyChar)
                {
                    case '\r':	// keys that have special meanings for terminal
                    case (char)27:	// Esc. keys are handled above.
                        this.m_keyConvertEventArgs.Sequence = null;		// Already passed though the WM_KEYDOWN
                        break;
                    default:
                        // Any other character is sent as one byte by truncating the char, e.g. 'a'
                        // becomes 0x61. A char above 255 keeps only its low byte.
                        this.m_keyConvertEventArgs.Sequence = new byte[] { (byte)keyChar };
                        break;
                }//switch
            }

            // Send an event if required
            if (this.m_KeyConvert != null)
            {
                // A subscriber may set, replace or clear Sequence. If it is null afterwards,
                // nothing is sent and the key is reported unhandled.
                this.m_KeyConvert(this, m_keyConvertEventArgs);
            }
            result = (this.m_keyConvertEventArgs.Sequence != null);
            // send the sequence to the remote host
            if (result)
            {
                // Key sequences are written with the wait flag true, while the status replies in
                // m_Ansi_OnCommand use false.
                this.DataWrite(this.m_keyConvertEventArgs.Sequence, 0, this.m_keyConvertEventArgs.Sequence.Length, true);
                this.m_keyConvertEventArgs.Sequence = null;
            }

            return result;
        }

        /// <summary>
        /// Send mouse event
        /// </summary>
        /// <param name="x">X pos</param>
        /// <param name="y">Y pos</param>
        /// <param name="button">Button id</param>
        private void SendMouseEvent(int x, int y, int button)
        {
            // The report is three fixed bytes, then button, column and row, each added to a base
            // of 0x20. Example: a left press at column 5, row 3 ends in 0x20, 0x25, 0x23. Byte
            // addition wraps for a column or row above 223.
            byte[] seq = new byte[] {27,0x5b,0x4d,0x20,0x20,0x20};
            seq[3] += (byte) button;
            seq[4] += (byte) x;
            seq[5] += (byte) y;
            DataWrite(seq,0,seq.Length,true);
        }

        #endregion

        #region Processing of TELNET

        /// <summary>
        /// Telnet commands raised by the parser are accepted without action.
        /// </summary>
        private void m_Telnet_OnCommand(object sender, TelnetCommandEventArgs e)
        {
        }

        private void m_Telnet_OnDataWrite(object sender, DataEventArgs e)
        {
            // Telnet replies are written straight to the medium, and Handled is set after the
            // write.
            this.DataWrite(e.Buffer, e.Index, e.Count, e.Wait);
            e.Handled = true;
        }

        #endregion

        #region Processing of ANSI

        /// <summary>
        ///   Called for each control sequence processed by the ANSI commands parser.
        /// </summary>
        /// <param name="sender">Ansi object</param>
        /// <param name="e">Event arguments</param>
        private void m_Ansi_OnCommand(object sender, AnsiCommandEventArgs e)
        {
            // Note: string indexing like e.Args is zero-based.
            int newX, newY, p;
            int oldScrollRegionFirstRow, oldScrollRegionLastRow;
            string answer;
            AnsiCommands f = e.Command;
            // Dispatches each parsed sequence, with e.Args holding the raw parameter strings.
            // Caret coordinates are 0-based while host parameters are 1-based, which explains the
            // -1 and +1 adjustments below.
            switch (f)
            {
                case AnsiCommands.SetAttributeMode:
                    this.m_Colors_SGR_SetColorFromParams(e.Args);
                    break;

                case AnsiCommands.NewLine:
                    // Moves to column 0 of the next row with wrapping on, which scrolls the region
                    // when the caret is on its last row.
                    this.SetCaretPosition(0, this.CaretY + 1, true);
                    break;

                case AnsiCommands.CursorForward:
                case AnsiCommands.CursorBack:
                case AnsiCommands.CursorUp:
                case AnsiCommands.CursorDown:
                    {
                        // The step starts at 1 and is the fallback handed to StrToIntDef, so a
                        // sequence with no argument moves one cell.
                        p = 1;
                        if (e.Args.Length > 0)
                        {
                            p = NrUtils.StrToIntDef(e.Args[0], p);
                        }
                        newX = this.CaretX;
                        newY = this.CaretY;

                        switch (e.Command)
                        {
                            case AnsiCommands.CursorForward:
                                newX = newX + p;
                                break;

                            case AnsiCommands.CursorBack:
                                newX = newX - p;
                                break;

                            case AnsiCommands.CursorUp:
                                newY = newY - p;
                                break;

                            case AnsiCommands.CursorDown:
                                newY = newY + p;
                                break;

                        }//switch
                        // Negative results are clamped here. Overruns to the right or bottom are
                        // clamped by SetCaretPosition, without wrapping or scrolling, to the last
                        // column and the scroll region's last row. Example: CursorDown 5 at row
                        // index 22 with a region ending at row 25 lands on index 24.
                        if (newX < 0) 
                            newX = 0;
                        if (newY < 0) 
                            newY = 0;

                        this.SetCaretPosition(newX, newY, false);
                        break;
                    }

                case AnsiCommands.CursorHome:
                    {
                        // Host row and column are 1-based and default to 1. Example: args "5" and
                        // "10" put the caret at row index 4, column index 9. A zero value becomes
                        // -1 and is clamped to 0.
                        newY = 0;
                        newX = 0;
                        if (e.Args.Length > 0)
                        {
                            newY = NrUtils.StrToIntDef(e.Args[0], newY);
                            newY = newY - 1;
                            if (e.Args.Length > 1)
                            {
                                newX = NrUtils.StrToIntDef(e.Args[1], newX);
                                newX = newX - 1;
                            }//if
                        }//if
                        if (newX < 0) 
                            newX = 0;
                        if (newY < 0) 
                            newY = 0;

                        this.SetCaretPosition(newX, newY, false);
                        break;
                    }

                case AnsiCommands.CursorLine:
                    {
                        // Only a single argument is used; none or several move the caret to the
                        // first row.
                        if (e.Args.Length == 1)
                        {
                            newY = NrUtils.StrToIntDef(e.Args[0], 1);
                            newY = newY - 1;
                        }
                        else
                        {
                            newY = 0;
                        }
                        this.SetCaretPosition(this.CaretX, newY, false);
                        break;
                    }

                case AnsiCommands.CursorColumn:
                    {
                        // Only a single argument is used; none or several move the caret to the
                        // first column.
                        if (e.Args.Length == 1)
                        {
                            newX = NrUtils.StrToIntDef(e.Args[0], 1);
                            newX = newX - 1;
                        }
                        else
                        {
                            newX = 0;
                        }
                        this.SetCaretPosition(newX, this.CaretY, false);
                        break;
                    }

                case AnsiCommands.EraseLine:
                    // Erases part or all of the caret's line, depending on the first parameter.
                    this.EraseCharInLine(e.Args);
                    break;

                case AnsiCommands.EraseLines:
                    // Erases rows above or below the caret, plus part of the caret row.
                    this.EraseLines(e.Args);
                    break;

                case AnsiCommands.EraseChars:
                    // Blanks characters at the caret without shifting the rest of the line.
                    this.RemoveCharacterDeleteChar(e.Args);
                    break;

                case AnsiCommands.ScrollUp:
                case AnsiCommands.ScrollDown:
                    // A positive count moves content up and a negative one moves it down. Example:
                    // ScrollDown with "3" calls m_Screen_MoveLines(-3).
                    if (e.Args.Length == 1)
                        p = NrUtils.StrToIntDef(e.Args[0], 1);
                    else
                        p = 1;
                    if (e.Command == AnsiCommands.ScrollDown)
                        p = -p;
                    this.m_Screen_MoveLines(p);
                    break;

                case AnsiCommands.LineFeed:
                    // A line feed scrolls the region up one line without moving the caret.
                    this.m_Screen_MoveLines(1);
                    break;

                case AnsiCommands.ReverseLineFeed:
                    // A reverse line feed scrolls the region down one line without moving the
                    // caret.
                    this.m_Screen_MoveLines(-1);
                    break;

                case AnsiCommands.SetScrollRegion:
                    // Defaults cover the whole screen in 1-based rows. The region is applied only
                    // with no arguments, one empty argument, or two parsable numbers. Example on
                    // 25 rows: "5","20" sets rows 5-20, "0","30" is clamped to 1-25, and "20","5"
                    // is rejected, keeping the old region. The caret is not moved.
                    oldScrollRegionFirstRow = 1;
                    oldScrollRegionLastRow = Rows;
                    if (e.Args.Length == 0 || (e.Args.Length == 1 && e.Args[0].Length == 0) || (e.Args.Length == 2 && NrUtils.TryParse(e.Args[0], out oldScrollRegionFirstRow) && NrUtils.TryParse(e.Args[1], out oldScrollRegionLastRow)))
                    {
                        if (oldScrollRegionFirstRow < 1)
                            oldScrollRegionFirstRow = 1;
                        if (oldScrollRegionLastRow > Rows)
                            oldScrollRegionLastRow = Rows;
                        if (oldScrollRegionFirstRow <= oldScrollRegionLastRow)
                        {
                            m_ScrollRegionFirstRow = oldScrollRegionFirstRow;
                            m_ScrollRegionLastRow = oldScrollRegionLastRow;
                        }//if

                    }//if
                    break;

                case AnsiCommands.SaveCursor:
                    // Position and attributes are saved together. There is one save slot, shared
                    // with mode 1049, so a later save overwrites it.
                    this.SaveCursorPosition();
                    this.c_SavedApdu.CopyFrom(this.c_ActiveApdu);
                    break;

                case AnsiCommands.UnsaveCursor:
                    // Attributes are restored before the caret moves; both come from the single
                    // save slot.
                    this.c_ActiveApdu.CopyFrom(this.c_SavedApdu);
                    this.RestoreCursorPosition();
                    break;

                case AnsiCommands.QueryCursorPosition:
                    // Reports the 1-based row first, then the column. Example: CaretX 4 and CaretY
                    // 9 give the values 10 and 5. The byte count equals answer.Length because
                    // ASCII encodes one byte per char.
                    answer = string.Format(this.m_DeviceCursorPositionReport, this.CaretY + 1, this.CaretX + 1);
                    this.DataWrite(System.Text.Encoding.ASCII.GetBytes(answer), 0, answer.Length, false);
                    break;

                case AnsiCommands.QueryDeviceStatus:
                    // The fixed status reply is sent every time. The count 4 matches the four
                    // ASCII bytes of the string.
                    this.DataWrite(System.Text.Encoding.ASCII.GetBytes("\u001b[0n"), 0, 4, false);
                    break;

                case AnsiCommands.SetModePrivate:
                case AnsiCommands.ResetModePrivate:
                    // Only a single numeric parameter is handled. A sequence carrying several
                    // modes at once is ignored.
                    if (e.Args.Length == 1 && NrUtils.TryParse(e.Args[0], out p))
                    {
                        this.SetMode(p, e.Command == AnsiCommands.SetModePrivate);
                    }
                    break;

                case AnsiCommands.KeypadModeApp:
                    // Switches the paging keys to the application sequences.
                    this.KeypadMode = KeypadMode.Application;
                    break;

                case AnsiCommands.KeypadModeNormal:
                    this.KeypadMode = KeypadMode.Normal;
                    break;

                case AnsiCommands.VTWindow:
                    // Sets the terminal title or icon name from the selector and text arguments.
                    this._WindowsIT_SetPASSAPD(e.Args);
                    break;

                // Bell and InsertSpace, like the commands listed after them, produce no action.
                case AnsiCommands.RingBell:
                    break;

                case AnsiCommands.InsertSpace:
                    break;

                case AnsiCommands.Backspace:
                case AnsiCommands.ShiftInCharset:
                case AnsiCommands.ShiftOutCharset:
                case AnsiCommands.QueryDeviceCode:
                case AnsiCommands.OsIdentify:
                case AnsiCommands.SoftReset:
                    // NOP
                    break;
            }//switch
        }

        #endregion

        #region Video mode

        public MouseTrackingMode MouseModeDetected {get;protected set;}

        /// <summary>
        /// Set or reset a terminal mode
        /// </summary>
        /// <param name="mode">Mode number</param>
        /// <param name="enable">Set flag</param>
        private void SetMode(int mode, bool enable)
        {
            // Handles private modes: 1 switches the cursor key sequences, 25 shows or hides the
            // caret, 9 and 1000-1003 are stored in m_MouseMode, and 47, 1047 and 1049 switch
            // between the main and alternate grids. Other numbers are ignored.
            switch (mode)
            {
                case 1:
                    this.CursorKeysMode = enable ? CursorKeysMode.Application : CursorKeysMode.Normal;
                    break;

                case 25:
                    this.CaretVisible = enable;
                    break;

                case 9:
                case 1000:
                case 1001:
                case 1002:
                case 1003:
                    // The number is cast directly to the enum key, and OnMouseDoubleClick looks
                    // entries up by the same key.
                    this.m_MouseMode[(MouseTrackingMode)mode] = enable;
                    break;

                case 47:
                case 1047:
                case 1049:
                    // The buffer switch runs inside one update block so the window repaints once,
                    // at the end.
                    this.BeginUpdate();
                    if (enable)
                    {
                        // Entering only repoints mp_Screen. For 47 and 1047, the alternate grid
                        // keeps what it held and is repainted. For 1049, the caret is saved and
                        // AllClear blanks the grid and fills the bitmap itself, so no separate
                        // repaint is needed.
                        this.mp_Screen = this.m_ScreenAlt;
                        if (mode == 1049)
                        {
                            this.SaveCursorPosition();
                            this.AllClear();
                        }
                        else
                        {
                            this.RecreateTerminalImage();
                        }
                    }
                    else
                    {
                        // The alternate grid is cleared while mp_Screen still points at it, so the
                        // next switch finds it blank. Leaving while already on the main grid
                        // clears nothing.
                        if (this.mp_Screen == this.m_ScreenAlt)
                        {
                            this.AllClear();
                        }
                        this.mp_Screen = this.m_ScreenMain;
                        if (mode == 1049)
                        {
                            // Mode 1049 restores the caret saved on entry, unless a SaveCursor in
                            // between overwrote the shared slot.
                            this.RestoreCursorPosition();
                        }
                        // The bitmap still shows the alternate content, so the main grid is
                        // redrawn into it.
                        this.RecreateTerminalImage();
                    }
                    this.EndUpdate();
                    break;
            }//switch
        }

        public TerminalMouseMode MouseMode {get;set;}

        /// <summary>
        /// Fills the single slot shared by ANSI SaveCursor and mode 1049.
        /// </summary>
        private void SaveCursorPosition()
        {
            this.m_SavedCaretX = this.CaretX;
            this.m_SavedCaretY = this.CaretY;
        }

        private void RestoreCursorPosition()
        {
            // Restores without wrapping, so a saved row below the current scroll region is clamped
            // to its last row.
            this.SetCaretPosition(this.m_SavedCaretX, this.m_SavedCaretY, false);
        }

        #endregion

        #region Window icon and title operations

        public event EventHandler OnTerminalIcon;
        public event EventHandler OnTerminalTitle;
        public string TerminalIcon { get; private set; }

        public string TerminalTitle { get; private set; }

        /// <summary>
        /// Set title and icon name
        /// </summary>
        /// <param name="args">Title and icon</param>
        private void _WindowsIT_SetPASSAPD(string[] args)
        {
            // Expects exactly two arguments: a selector and the text. Selector "0" sets both icon
            // name and title, "1" the icon only, and "2" the title only; anything else does
            // nothing. Example: "2","build" sets TerminalTitle and raises OnTerminalTitle.
            if (args.Length != 2)
                return;
            if (args[0] == "1" || args[0] == "0")
            {
                this.TerminalIcon = args[1];
                // The event is raised after the property changes, so handlers read the new value.
                if (this.OnTerminalIcon != null)
                {
                    this.OnTerminalIcon(this, EventArgs.Empty);
                }
            }
            if (args[0] == "2" || args[0] == "0")
            {
                this.TerminalTitle = args[1];
                if (this.OnTerminalTitle != null)
                {
                    this.OnTerminalTitle(this, EventArgs.Empty);
                }
            }
        }
        #endregion

        private void EraseLines(string[] args)
        {
            // With parameter 0 or none, rows below the caret row are cleared to the bottom. With
            // 1, rows from the top to the one above the caret are cleared. Any other first digit
            // clears every row. Only the first character is checked, so "12" acts like "1".
            int start = CaretY + 1;
            int end = Rows - 1;

            if (args.Length > 0 && args[0].Length > 0 && args[0][0] != '0')
            {
                start = 0;
                if (args[0][0] == '1')
                    end = CaretY - 1;
                else
                    end = Rows - 1;
            }
            // When the caret is on the last row and the parameter is 0, start exceeds end, so no
            // rows change and the filled rectangle has zero height. EraseCharInLine then applies
            // the same parameter to the caret row.
            this.Terminal_ClearBlockEx(start, end, 0, Columns - 1);
            this.EraseCharInLine(args);
        }

        /// <summary>
        /// Erase characters from line
        /// </summary>
        /// <param name="args">Erase arguments</param>
        private void EraseCharInLine(string[] args)
        {
            // Parameter 0 or none clears from the caret to the end of the line, 1 from the line
            // start through the caret, and any other first digit the whole line. Example: caret
            // column 10 with "1" clears columns 0-10.
            int left = CaretX;
            int right = Columns - 1;

            if (args.Length > 0 && args[0].Length > 0 && args[0][0] != '0')
            {
                left = 0;
                if (args[0][0] == '1')
                    right = CaretX;
                else
                    right = Columns - 1;
            }

            this.Terminal_ClearBlockEx(CaretY, CaretY, left, right);
        }
        private void RemoveCharacterDeleteChar(string[] args)
        {
            // Blanks count cells from the caret, limited to the last column. Example: caret 78 and
            // count 5 on 80 columns clears 78-79. A count of 0 gives an end before the start, and
            // nothing changes.
            int right = Columns - 1;
            int i = 1;
            if (args.Length > 0)
            {
                i = NrUtils.StrToIntDef(args[0], i);
            }
            this.Terminal_ClearBlockEx(CaretY, CaretY, CaretX, Math.Min(CaretX + i - 1, right));
        }

        private void m_Colors_SGR_SetColorFromParams(string[] args)
        {
            int p, i = 0;
            // No parameters, or one empty parameter, mean reset. Otherwise parameters apply in
            // order, so later ones override earlier ones, and unparsable ones are skipped.
            if (args.Length == 0 || (args.Length == 1 && args[0].Length == 0))
            {
                this.m_Colors_ResetColors();

            }//if
            else
            {
                foreach (string s in args)
                {
                    if (NrUtils.TryParse(s,out p))
                    {
                        switch (p)
                        {
                            // For 0 and 10, the defaults are restored and continue moves to the
                            // next parameter, skipping the color arithmetic below.
                            case 0:
                            case 10:
                                m_Colors_ResetColors();
                                continue;

                            case 1:
                            case 2:
                            case 22:
                                // 1 sets bold, and 2 and 22 clear it. Bold only shows through the
                                // bright foreground chosen below for later codes: "1;31" gives
                                // Red, while "31;1" gives Maroon.
                                c_ActiveApdu.bold = (p == 1);
                                continue;

                            case 3:
                                c_ActiveApdu.italic = true;
                                continue;

                            case 4:
                            case 24:
                                // 4 sets underline and 24 clears it. Like blink and italic, it is
                                // stored but not drawn by RedrawCharacter.
                                c_ActiveApdu.underline = p == 4;
                                continue;

                            case 5:
                            case 6:
                            case 25:
                                // 5 and 6 set blink, and 25 clears it.
                                c_ActiveApdu.blink = !(p == 25);
                                continue;

                            case 7:
                                // Reverse video swaps the default colors, not the current ones, so
                                // a previously selected color is lost.
                                this.c_ActiveApdu.background = this.c_DefaultApdu.foreground;
                                this.c_ActiveApdu.foreground = this.c_DefaultApdu.background;
                                continue;
                            case 8:
                                // Conceal sets both colors to the default background.
                                this.c_ActiveApdu.background = this.c_DefaultApdu.background;
                                this.c_ActiveApdu.foreground = this.c_DefaultApdu.background;
                            continue;

                            case 27:
                            case 28:
                                // 27 and 28 return both colors to the defaults.
                                this.c_ActiveApdu.background = this.c_DefaultApdu.background;
                                this.c_ActiveApdu.foreground = this.c_DefaultApdu.foreground;
                                continue;
                        }//switch
                        // Other codes are split into tens and units. For example, 34 gives p 3 and
                        // i 4 (Navy foreground), 102 gives p 10 and i 12 (Lime background), and 95
                        // gives p 9 and i 15 (Fuchsia). In every case reaching the table, i stays
                        // within 0-19.
                        i = p % 10;
                        p = p / 10;
                        if (p >= 9)
                        {
                            i = i + 10;
                        }//if
                        // Tens values other than 3, 4, 9 and 10, e.g. from code 51, leave the
                        // colors unchanged.
                        switch (p)
                        {
                            case 3:
                            case 9:
                                // Bold brightens only 30-37; for 90-97, i is already in the bright
                                // range.
                                if (p == 3 && this.c_ActiveApdu.bold)
                                {
                                    i = i + 10;
                                }
                                this.c_ActiveApdu.foreground = this.m_Colors[i];
                                break;

                            case 4:
                            case 10:
                                this.c_ActiveApdu.background = this.m_Colors[i];
                                break;

                        }//switch
                        // Empty slots, from codes ending in 8 or 9, resolve to the default color
                        // here.
                        if (this.c_ActiveApdu.foreground == Color.Empty)
                        {
                            this.c_ActiveApdu.foreground = this.c_DefaultApdu.foreground;
                        }//if
                        if (this.c_ActiveApdu.background == Color.Empty)
                        {
                            this.c_ActiveApdu.background = this.c_DefaultApdu.background;
                        }//if

                    }//if
                }//foreach

            }//else

		}


        /// <summary>
        /// Number of columns
        /// </summary>
        public int Columns
        {
            get
            {
                return this.m_Columns; 
            }
            set
            {
                // Setting Columns or Rows reallocates both grids. All screen content is lost and
                // the scroll region resets to the full screen.
                this.AllocTerminal(value, this.Rows);
            }
        }

        /// <summary>
        /// Number of rows
        /// </summary>
        public int Rows
        {
            get { return this.m_Rows; }
            // Reallocates both grids with the new row count, with the same effects as setting
            // Columns.
            set { this.AllocTerminal(this.Columns, value); }
        }


        #region Size stuff

        /// <summary>
        /// Average width of a row
        /// </summary>
        public int CharWidth { get; protected set; }

        /// <summary>
        /// Average height of a row
        /// </summary>
        public int CharHeight { get; protected set; }

        /// <summary>
        /// Total width in pixels
        /// </summary>
        public int TerminalWidth { get; protected set; }

        /// <summary>
        /// Total height in pixels
        /// </summary>
        public int TerminalHeight { get; protected set; }

        /// <summary>
        ///  Lefmost column of the screen
        /// </summary>
        public int LeftColumn
        {
            get;protected set;
        }
        /// <summary>
        /// Topmost row of the screen
        /// </summary>
        public int TopRow 
        {
            get;protected set;
        }

        #endregion
        #region internals for sizes

        private void FontChanged()
        {
            // Cell width is the typographic width of "W", and cell height is the height of a
            // string with tall and descending letters. Both are truncated to whole pixels.
            CharWidth = (int)this.mp_DeviceContext.MeasureString("W", this.Font, new PointF(0, 0), StringFormat.GenericTypographic).Width;
            CharHeight = (int)this.mp_DeviceContext.MeasureString("JqQj", this.Font).Height;

            this.TerminalWidth = this.m_Columns * this.CharWidth;
            this.TerminalHeight = this.m_Rows * this.CharHeight;
            if (CharWidth <= 0) CharWidth = 1;
            if (CharHeight <= 0) CharHeight = 1;
            // The bitmap is the grid in pixels plus margins, but never smaller than the control.
            // Example: 80x25 cells of 8x16 with no margins give 640x400; on a 700x300 control the
            // bitmap is 700x400.
            int Width = m_Columns * CharWidth;
            int Height = m_Rows * CharHeight;

            Width += this.Margin.Left + this.Margin.Right;
            Height += this.Margin.Top + this.Margin.Bottom;

            if (Width <= 0) Width = 1;
            if (Height <= 0) Height = 1;
            if (Width < this.Width) Width = this.Width;
            if (Height < this.Height) Height = this.Height;

            // Regenerate terminal bitmap
            if (m_Image != null && this.Width > 0 && this.Height > 0)
            {
                // A size change disposes the bitmap and the Graphics drawing into it together. The
                // replacement holds only the back color until a repaint such as the one in
                // OnFontChanged draws the cells.
                if (m_Image.Width != Width || m_Image.Height != Height)
                {
                    m_Image.Dispose();
                    m_Image = null;
                    m_ImageGraphics.Dispose();
                    m_ImageGraphics = null;
                }
            }
            if (m_Image == null)
            {
                // The bitmap is also created here on the first call, from the constructor's
                // AllocTerminal.
                m_Image = new Bitmap(Width, Height);
                m_ImageGraphics = Graphics.FromImage(m_Image);
                m_ImageGraphics.FillRectangle(GetBrush(this.BackColor), 0, 0, Width, Height);
            }
        }

        private void AllocTerminal(int columns, int rows)
        {
            // Sizes below 1 are raised to 1, so both grids always hold at least one cell.
            if (columns < 1) columns = 1;
            if (rows < 1) rows = 1;
            // Which buffer was active is recorded before the new arrays replace the old ones,
            // since afterwards mp_Screen matches neither.
            bool wasMainScreen = this.mp_Screen == this.m_ScreenMain;
            this.m_Columns = columns;
            this.m_Rows = rows;
            this.m_ScrollRegionLastRow = rows;
            this.m_ScrollRegionFirstRow = 1;
            // Grids are indexed [column, row]. Each cell gets its own Cell and attributes object,
            // because cells are later changed in place through CopyFrom.
            this.m_ScreenMain = new Cell[this.m_Columns, this.m_Rows];
            this.m_ScreenAlt = new Cell[this.m_Columns, this.m_Rows];
            for (int y = 0; y < this.m_Rows; y++)
                for (int x = 0; x < this.m_Columns; x++)
                {
                    this.m_ScreenMain[x, y] = new Cell();
                    this.m_ScreenAlt[x, y] = new Cell();
                }
            // On the first call mp_Screen is null and the main grid is chosen; later calls keep
            // the same kind of buffer active.
            if (this.mp_Screen == null || wasMainScreen)
                this.mp_Screen = this.m_ScreenMain;
            else
                this.mp_Screen = this.m_ScreenAlt;

            // Re-measures pixel sizes for the new grid, then passes the new size to the Telnet
            // handler.
            this.FontChanged();
            this.m_Telnet.SetTerminalSize(this.m_Columns, this.m_Rows, false);
        }
        #endregion

        #region Terminal emulation
        /// <summary>
        /// Reset screen to default color
        /// </summary>
        private void m_Colors_ResetColors()
        {
            // Copies values, so later changes to the active set never touch the defaults.
            this.c_ActiveApdu.CopyFrom(this.c_DefaultApdu);
        }

        /// <summary>
        ///   Define charset conversion
        /// </summary>
        public System.Text.Encoding Encoding { get; set; }

        /// <summary>
        ///   Repaint whole terminal image
        /// </summary>
        private void RecreateTerminalImage()
        {
            // Redraws every cell of the active grid into the bitmap.
            this.Terminal_RepaintEx(0, Rows - 1, 0, Columns - 1);
        }

        /// <summary>
        ///   Store incoming data into screen
        /// </summary>
        /// <param name="incoming">Received byte</param>
        void ProcessReceived(byte incoming)
        {
            // Each byte goes to the Telnet parser first. A non-negative result is treated as a
            // finished Telnet command, and the ANSI parser is reset so a partial ANSI sequence
            // does not span it.
            if (this.m_Telnet.IsPacket(incoming) >= 0)
            {	// Got a telnet command.
                this.m_Ansi.Reset();
                return;
            }
            // A finished ANSI command resets the Telnet parser in the same way.
            if (this.m_Ansi.IsPacket(incoming) >= 0)
            {	// Got an ANSI command.
                this.m_Telnet.Reset();
                return;
            }
            // While either parser reports that a sequence may still be forming, the byte is not
            // drawn.
            if (this.m_Telnet.IsPacketPossible || this.m_Ansi.IsPacketPossible)
            {	// Wait more information, this may be control command
                return;
            }
            char decodeChar;
            switch (incoming)
            {
                // Control bytes move the caret directly. CR goes to column 0, LF goes down a row
                // and scrolls at the region's bottom, and BS goes one column left, stopping at 0.
                case (byte)'\r':
                    this.SetCaretPosition(0, this.CaretY, false);
                    break;
                case (byte)'\n':
                    this.SetCaretPosition(this.CaretX, this.CaretY + 1, true);
                    break;
                case (byte)'\b':
                    this.SetCaretPosition(this.CaretX - 1, this.CaretY,false);
                    break;
                case (byte)'\a':
                // BEL and byte 15 are ignored.
                case 15: //Shift-in
                    // NOP
                    break;
                default:
                    // Decode this character
                    if (IsCharacterPossible(incoming, out decodeChar))
                    {
                        // The character is drawn at the caret, then the caret advances without
                        // wrapping, so at the last column further characters overwrite that cell.
                        // A zero char, e.g. a NUL byte with no decoder, only sets the cell's
                        // attributes and leaves the caret in place.
                        this.BeginUpdate();
                        this.OutputCharacter(this.CaretX, this.CaretY, decodeChar, this.c_ActiveApdu);
                        if (decodeChar != 0)
                        {
                            this.SetCaretPosition(this.CaretX + 1, this.CaretY,false);
                        }
                        this.EndUpdate();
                    }//if
                    break;
            }//switch
        }

        /// <summary>
        /// Converts incoming byte into character
        /// </summary>
        /// <param name="incoming">Byte</param>
        /// <param name="decodeChar">Decoded character</param>
        /// <returns>Ok flag</returns>
        private bool IsCharacterPossible(byte incoming, out char decodeChar)
        {
            bool ok;
            // Without a decoder, each byte becomes the char with the same code, e.g. 0xE9 becomes
            // U+00E9.
            if (this.m_Decoder == null)
            {
                decodeChar = (char)incoming;
                ok = true;     // All cases are possible in ASCII
            }
            else
            {
                this.m_temp[0] = incoming;
                int used, charsUsed;
                bool completed;
                // The decoder keeps state between calls because flush is false. In UTF-8, for
                // example, 0xC3 yields no char, and the following 0xA9 yields U+00E9.
                m_Decoder.Convert(m_temp, 0, 1, m_tempChars, 0, 1, false, out used, out charsUsed, out completed);
                ok = charsUsed > 0;
                if (charsUsed > 0)
                {
                    decodeChar = m_tempChars[0];
                }
                else
                {
                    decodeChar = (char)(0);		// just invalid value to leave that decodeChar is used.
                }
            }
            return ok;
        }
        #endregion


        #region Window style

        /// <summary>
        /// Win32 style bits for the sunken client edge and the thin border line.
        /// </summary>
        private const int WS_EX_CLIENTEDGE = 0x200;
        private const int WS_BORDER = 0x800000;

        protected override CreateParams CreateParams
        {
            get
            {
                CreateParams createParams = base.CreateParams;

                // Both border bits are cleared first, so the result reflects only the current
                // BorderStyle; None leaves both off.
                createParams.ExStyle &= ~(WS_EX_CLIENTEDGE);
                createParams.Style &= ~(WS_BORDER);
                switch (BorderStyle)
                {
                    case BorderStyle.Fixed3D:
                        createParams.ExStyle |= WS_EX_CLIENTEDGE;
                        break;
                    case BorderStyle.FixedSingle:
                        createParams.Style |= WS_BORDER;
                        break;
                }
                return createParams;
            }
        }

        BorderStyle m_BorderStyle = BorderStyle.Fixed3D;
        /// <summary>
        /// Window border style
        /// </summary>
        [DefaultValue(BorderStyle.Fixed3D)]
        public BorderStyle BorderStyle
        {
            get { return m_BorderStyle; }
            set
            {
                if (m_BorderStyle != value)
                {
                    m_BorderStyle = value;
                    // Style bits are read from CreateParams only when the window is created, so a
                    // new handle is needed. m_WindowId then stores its value.
                    UpdateStyles();
                    RecreateHandle();
                    this.m_WindowId = (uint)Handle.ToInt32();
                }
            }
        }
        #endregion

        #region Caret

        CaretStyle m_CaretStyle;
        /// <summary>
        /// Style of cursor
        /// </summary>
        [DefaultValue(CaretStyle.Vertical)]
        public CaretStyle CaretStyle
        {
            get { return this.m_CaretStyle; }
            set
            {
                if (this.m_CaretStyle != value)
                {
                    this.m_CaretStyle = value;
                    // A new caret shape rebuilds the system caret at once.
                    UpdateCaretPosition();
                }
            }
        }

        bool m_IsCaretVisible = true;
        /// <summary>
        /// Caret visible flag
        /// </summary>
        public bool CaretVisible
        {
            get { return this.m_IsCaretVisible; }
            set
            {
                if (value != this.m_IsCaretVisible)
                {
                    this.m_IsCaretVisible = value;
                    // Showing or hiding repositions the caret through UpdateCaretVisible.
                    this.UpdateCaretVisible();
                }
            }
        }

        private EventHandler m_CaretMove;
        /// <summary>
        /// Event handler for caret move
        /// </summary>
        public event EventHandler OnCaretMove
        {
            // Adds the handler with the same lock-free CompareExchange retry as OnKeyConvert.
            add 
            {
                EventHandler curHandler, newHandler;
                do
                {
                    curHandler = this.m_CaretMove;
                    newHandler = (EventHandler)Delegate.Combine(curHandler, value);
                } while (curHandler != System.Threading.Interlocked.CompareExchange(ref this.m_CaretMove, newHandler, curHandler));
            }
            remove 
            {
                EventHandler curHandler, newHandler;
                do
                {
                    curHandler = this.m_CaretMove;
                    newHandler = (EventHandler)Delegate.Remove(curHandler, value);
                } while (curHandler != System.Threading.Interlocked.CompareExchange(ref this.m_CaretMove, newHandler, curHandler));
            }
        }
        /// <summary>
        /// Horizontal caret position
        /// </summary>
        public int CaretX { get; protected set; }

        /// <summary>
        /// Vertical caret position
        /// </summary>
        public int CaretY {get;protected set;}

        /// <summary>
        /// Update caret style
        /// </summary>
        private void UpdateCaretPosition()
        {
            // The caret is hidden, then recreated at the cell size. Vertical gives a bar one pixel
            // wider than the system border, Horizontal a line of that height, and any other style
            // a full cell block.
            CaretNative.HideCaret();
            int height = this.CharHeight;
            int width = this.CharWidth;
            switch (this.m_CaretStyle)
            {
                case CaretStyle.Vertical:
                    width = SystemInformation.BorderSize.Width + 1;
                    break;
                case CaretStyle.Horizontal:
                    height = SystemInformation.BorderSize.Height + 1;
                    break;
            }//switch
            CaretNative.CreateCaret((uint)Handle.ToInt32(), IntPtr.Zero, width, height);
            UpdateCaretVisible();
            // Shown only with focus; OnLostFocus hides it again.
            if (this.Focused)
            {
                CaretNative.ShowCaret((uint)Handle.ToInt32());
            }
        }

        private void UpdateCaretVisible()
        {
            // Placement waits while an update block is open. The Update call from the outermost
            // EndUpdate places the caret once.
            if (this.m_BeginUpdateCount == 0 && this.Focused)
            {
                // Cell to pixel: CaretX 10, CharWidth 8 and left margin 2 give x 82. A Horizontal
                // caret is moved down to the cell's bottom pixel row.
                int x = (CaretX - LeftColumn) * CharWidth;
                int y = (CaretY - TopRow) * CharHeight;
                x += this.Margin.Left;
                y += this.Margin.Top;
                if (this.m_CaretStyle == CaretStyle.Horizontal && this.CharHeight > 0)
                {
                    y = y + (this.CharHeight - 1);
                }//if
                CaretNative.SetCaretPos(x, y);
                if (this.m_CaretMove != null)
                {
                    // OnCaretMove fires only when a position is actually pushed to the caret, not
                    // on every SetCaretPosition.
                    this.m_CaretMove(this, EventArgs.Empty);
                }//if
            }//if
        }
        #endregion

        #region Caret and screen manipulation
        /// <summary>
        /// Set caret's position
        /// </summary>
        /// <param name="col">Col</param>
        /// <param name="row">Row</param>
        /// <param name="wrapIt">Wrap flag</param>
        private void SetCaretPosition(int col, int row, bool wrapIt)
        {
            // Only the column gets a lower bound here; the ANSI handlers clamp rows themselves.
            if (col < 0)
                col = 0;
            if (col >= this.Columns)
            {
                if (wrapIt)
                {
                    // With wrapping, overflow carries into later rows: column 85 on 80 columns
                    // becomes the next row, column 5.
                    row = row + col / this.Columns; ;
                    col = col % this.Columns;
                }
                else
                {
                    col = this.Columns - 1;
                }
            }//if
            // The bottom bound is the scroll region's last row, which is 1-based, not the
            // screen's. With wrapping, the region scrolls by the overshoot: for a region ending at
            // 25 and row index 26, 26-25+1 = 2 lines scroll and the caret lands on index 24.
            if (row >= m_ScrollRegionLastRow)
            {
                if (wrapIt)
                {
                    this.m_Screen_MoveLines(row - m_ScrollRegionLastRow + 1);
                }
                row = (int)(m_ScrollRegionLastRow - 1);
            }//if
            this.CaretX = col;
            this.CaretY = row;
            this.UpdateCaretVisible();
        }

        #endregion

        /// <summary>
        /// Begin updating
        /// </summary>
        public void BeginUpdate()
        {
            // Calls may nest. Each BeginUpdate needs a matching EndUpdate, or painting and caret
            // placement stay deferred.
            this.m_BeginUpdateCount++;
        }

        /// <summary>
        /// End updating
        /// </summary>
        public void EndUpdate()
        {
            this.m_BeginUpdateCount--;
            // Only closing the outermost block triggers the redraw.
            if (this.m_BeginUpdateCount == 0)
                this.Update();
        }

        /// <summary>
        /// Redraw in thread-safe manner
        /// </summary>
        public new void Update()
        {
            // Without a parent nothing happens, which includes every call made during
            // construction.
            if (this.Parent != null)
            {
                // Calls from another thread are marshalled to the UI thread with a blocking Invoke
                // and run this method again there.
                if (this.InvokeRequired)
                {
                    UpdateDelegate upd = new UpdateDelegate(this.Update);
                    this.Invoke(upd, null);
                    return;
                }//if
                UpdateCaretVisible();
                // Caret first, then base.Update paints the invalidated regions immediately.
                base.Update();
            }//if
        }


        #region Redrawing internals

        /// <summary>
        /// Keeps one SolidBrush per color in m_Brushes and reuses it for every later fill.
        /// </summary>
        private Brush GetBrush(Color color)
        {
            Brush result = null;
            if (!this.m_Brushes.TryGetValue(color, out result))
            {
                result = new SolidBrush(color);
                this.m_Brushes[color] = result;
            }
            return result;
        }
        /// <summary>
        ///   Redraw one chracter in UI
        /// </summary>
        /// <param name="v_x"></param>
        /// <param name="v_y"></param>
        private void RedrawCharacter(int v_x, int v_y)
        {
            // Draws one cell into the bitmap and invalidates its rectangle; OnPaint later copies
            // it to the window.
            this.BeginUpdate();
            this.m_View_UpdateRect.X = v_x * this.CharWidth;
            m_View_UpdateRect.Y = v_y * this.CharHeight;
            m_View_UpdateRect.X += this.Margin.Left;
            m_View_UpdateRect.Y += this.Margin.Top;
            m_View_UpdateRect.Width = this.CharWidth;
            m_View_UpdateRect.Height = this.CharHeight;
            // Positions outside the grid draw a fresh Cell, a space in white on black per the
            // CellAttributes defaults.
            Cell s = v_x < Columns && v_y < Rows ? this.mp_Screen[v_x, v_y] : new Cell();
            Color bck = s != null ? s.attributes.background : this.BackColor;
            m_ImageGraphics.FillRectangle(this.GetBrush(bck), m_View_UpdateRect);
            // Spaces get only their background. Text uses the control Font, so bold, italic,
            // underline and blink are not rendered here.
            if (s != null && s.character != ' ')
            {
                m_ImageGraphics.DrawString(
                    s.character.ToString(), this.Font, this.GetBrush(s.attributes.foreground),
                    m_View_UpdateRect.X, m_View_UpdateRect.Y,
                    StringFormat.GenericTypographic);
            }//if
            this.Invalidate(m_View_UpdateRect);
            this.EndUpdate();
        }
        /// <summary>
        ///   Draw char into screen
        /// </summary>
        /// <param name="x">X</param>
        /// <param name="y">Y</param>
        /// <param name="value">Char</param>
        private void OutputCharacter(int x, int y, char value)
        {
            // The three-argument form writes with the active attributes.
            this.OutputCharacter(x, y, value, this.c_ActiveApdu);
        }

        /// <summary>
        /// Set attributes of one character
        /// </summary>
        /// <param name="x">X</param>
        /// <param name="y">Y</param>
        /// <param name="color">Attributes</param>
        private void Terminal_ClearBlock(int x, int y, CellAttributes color)
        {
            // Passing NUL changes only the cell's attributes and keeps its character.
            this.OutputCharacter(x, y, '\0', color);
        }

        private void OutputCharacter(int x, int y, char value, CellAttributes color)
        {
            // Coordinates past the grid are ignored; callers pass non-negative values.
            if (x >= this.m_Columns || y >= m_Rows)
            {
                return;
            }//if
            // Update screen
            if (color != null)
            {
                // Values are copied into the cell's own attributes object, so later changes to the
                // source do not reach the cell.
                this.mp_Screen[x, y].attributes.CopyFrom(color);
            }
            if (value != (char)0)
            {
                // A zero value keeps the existing character.
                this.mp_Screen[x, y].character = value;
            }//if
            // Redraw one character
            this.RedrawCharacter(x, y);
        }

        private void Terminal_ClearBlockEx(int y1, int y2, int x1, int x2)
        {
            // Clears the inclusive block x1..x2 by y1..y2 to spaces in the active attributes, then
            // fills the same area of the bitmap in one call instead of drawing cell by cell.
            this.BeginUpdate();
            // Update screen
            for (int y = y1; y <= y2; y++)
            {
                for (int x = x1; x <= x2; x++)
                {
                    if (y < Rows)
                    {
                        this.mp_Screen[x, y].attributes.CopyFrom(this.c_ActiveApdu);
                        this.mp_Screen[x, y].character = ' ';
                    }
                }//for
            }//for
            // Example: x 0-79 and y 5-5 with 8x16 cells give a 640x16 strip at y 80, offset by the
            // margins.
            m_View_UpdateRect.X = x1 * CharWidth;
            m_View_UpdateRect.Y = y1 * CharHeight;
            m_View_UpdateRect.X += this.Margin.Left;
            m_View_UpdateRect.Y += this.Margin.Top;
            m_View_UpdateRect.Width = (x2 - x1 + 1) * CharWidth;
            m_View_UpdateRect.Height = (y2 - y1 + 1) * CharHeight;
            m_ImageGraphics.FillRectangle(this.GetBrush(this.c_ActiveApdu.background), m_View_UpdateRect);
            this.Invalidate(m_View_UpdateRect);
            this.EndUpdate();
        }
        private void AllClear()
        {
            // Uses the active background, so after a blue background SGR the whole screen turns
            // blue.
            this.Terminal_ClearBlockEx(0, Rows - 1, 0, Columns - 1);
        }

        private void Terminal_RepaintEx(int y1, int y2, int x1, int x2)
        {
            // Redraws each cell in the block, with the window repainted once when the update block
            // closes.
            this.BeginUpdate();
            // Update screen
            for (int y = y1; y <= y2; y++)
            {
                for (int x = x1; x <= x2; x++)
                    this.RedrawCharacter(x, y);

            }//for
            this.EndUpdate();
        }

        private void m_Screen_MoveLines(int numberOfLines)
        {
            if (numberOfLines == 0)
            {
                return;
            }

            // len is the region height minus one, and a count larger than len clears the whole
            // region. Example: region 1-25 has len 24, so 30 clears it, while 24 moves one row up
            // and blanks the rest.
            int len = this.m_ScrollRegionLastRow - m_ScrollRegionFirstRow;
            if (Math.Abs(numberOfLines) > len)
            {	// if nLines exceeds the number of scroll lines, clear it out
                this.Terminal_ClearBlockEx(this.m_ScrollRegionFirstRow - 1, m_ScrollRegionLastRow - 1, 0, Columns - 1);
                return;
            }

            int start, stop, step;
            // Moving content up walks top-down and moving it down walks bottom-up, so each source
            // row is read before it is overwritten.
            if (numberOfLines > 0)
            {
                start = m_ScrollRegionFirstRow;
                stop = m_ScrollRegionLastRow;
                step = 1;
            }
            else
            {
                start = m_ScrollRegionLastRow;
                stop = m_ScrollRegionFirstRow;
                step = -1;
            }
            // The region bounds are 1-based; these decrements turn start and stop into 0-based
            // indices.
            stop--;
            start--;
            bool skipThis = false;
            for (int y = start; y != stop + step; y += step)
            {
                for (int x = 0; x < Columns; x++)
                {
                    // Rows at the far end of the walk have no source inside the region and are
                    // blanked. Example for region 1-25: with 1, indices 0-23 copy from 1-24 and
                    // index 24 is blanked; with -1, indices 24 down to 1 copy from 23-0 and index
                    // 0 is blanked.
                    skipThis = (step > 0 && y > (stop - numberOfLines)) || (step < 0 && y < (stop - numberOfLines));
                    if (!skipThis && y + numberOfLines >= 0 && y + numberOfLines < Rows)
                    {
                        this.mp_Screen[x, y].CopyFrom(this.mp_Screen[x, y + numberOfLines]);
                    }//if
                    else if (y < Rows)
                    {
                        this.mp_Screen[x, y].character = ' ';
                        // Blanked rows take the default attributes, unlike the erase commands,
                        // which use the active ones.
                        this.mp_Screen[x, y].attributes.CopyFrom(this.c_DefaultApdu);
                    }//else if
                }//for
            }//for
            // The whole region is then redrawn cell by cell into the bitmap.
            this.Terminal_RepaintEx(this.m_ScrollRegionFirstRow - 1, m_ScrollRegionLastRow - 1, 0, Columns - 1);
        }

        #endregion

    }
}
