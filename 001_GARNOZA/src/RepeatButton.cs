using System;
using System.Windows.Forms;

namespace GARNOZA
{
    /// <summary>
    /// A button that, while it is held down, raises MouseDown again every RepeatInterval ms.
    /// </summary>
    public class RepeatButton : Button
    {
        private readonly Timer repeatTimer = new Timer();
        private MouseEventArgs heldArgs;

        public RepeatButton()
        {
            repeatTimer.Tick += new EventHandler(repeatTimer_Tick);
        }

        /// <summary>
        /// Time in ms between the repeated MouseDown events while the button is held.
        /// </summary>
        public int RepeatInterval { get; set; } = 100;

        protected override void OnMouseDown(MouseEventArgs mevent)
        {
            base.OnMouseDown(mevent);
            heldArgs = mevent;
            repeatTimer.Interval = RepeatInterval;
            repeatTimer.Start();
        }

        protected override void OnMouseUp(MouseEventArgs mevent)
        {
            repeatTimer.Stop();
            base.OnMouseUp(mevent);
        }

        private void repeatTimer_Tick(object sender, EventArgs e)
        {
            base.OnMouseDown(heldArgs);
        }

        protected override void Dispose(bool disposing)
        {
            if (disposing)
                repeatTimer.Dispose();
            base.Dispose(disposing);
        }
    }
}
