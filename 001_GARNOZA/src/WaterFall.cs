using System;
using System.Drawing;
using System.Windows.Forms;

namespace GARNOZA
{
    /// <summary>
    /// Shows the waterfall bitmap that MainForm draws into. MainForm calls Refresh() after each
    /// sweep to show the new line.
    /// </summary>
    public class WaterFall : Form
    {
        private Bitmap wfBmp;

        public WaterFall(ref Bitmap bmp)
        {
            wfBmp = bmp;
            this.DoubleBuffered = true;
            this.BackColor = Color.Black;
            this.ClientSize = new Size(bmp.Width, bmp.Height);
            this.FormBorderStyle = FormBorderStyle.FixedToolWindow;
            this.Text = "Water Fall";
        }

        protected override void OnPaint(PaintEventArgs e)
        {
            base.OnPaint(e);
            e.Graphics.DrawImage(wfBmp, 0, 0, wfBmp.Width, wfBmp.Height);
        }
    }
}
