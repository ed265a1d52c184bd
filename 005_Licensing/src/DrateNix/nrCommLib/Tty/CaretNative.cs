using System;
using System.Runtime.InteropServices;

namespace DrateNix.nrCommLib.Tty
{
    /// <summary>
    /// Caret functions of user32
    /// </summary>
    internal static class CaretNative
    {
        [DllImport("user32.dll")]
        public static extern bool CreateCaret(uint hWnd, IntPtr hBitmap, int nWidth, int nHeight);

        [DllImport("user32.dll")]
        public static extern bool ShowCaret(uint hWnd);

        [DllImport("user32.dll")]
        public static extern bool SetCaretPos(int x, int y);

        [DllImport("user32.dll", EntryPoint = "HideCaret")]
        private static extern bool HideCaret(uint hWnd);

        /// <summary>
        /// Hides the caret of the window that owns it in the current task (hWnd NULL)
        /// </summary>
        public static bool HideCaret()
        {
            return HideCaret(0);
        }
    }
}
