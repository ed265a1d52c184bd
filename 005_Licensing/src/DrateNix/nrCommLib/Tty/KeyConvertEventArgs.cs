using System;
using System.Windows.Forms;

namespace DrateNix.nrCommLib.Tty
{
    /// <summary>
    /// Key conversion data: the pressed key or character and the byte sequence that will be sent
    /// for it. A handler may replace Sequence, or set it to null to send nothing.
    /// </summary>
    public class KeyConvertEventArgs : EventArgs
    {
        /// <summary>
        /// Bytes sent to the remote host (null: nothing is sent)
        /// </summary>
        public byte[] Sequence;
        /// <summary>
        /// Pressed keys (Keys.None when a character was typed)
        /// </summary>
        public Keys PressedKeys;
        /// <summary>
        /// Typed character ((char)0 when a key was pressed)
        /// </summary>
        public char KeyChar;
    }

    /// <summary>
    /// Handler of the key conversion event
    /// </summary>
    /// <param name="sender">Terminal</param>
    /// <param name="e">Key conversion data</param>
    public delegate void KeyConvertEventHandler(object sender, KeyConvertEventArgs e);
}
