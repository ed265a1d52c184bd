using System;
using System.Drawing;
using System.Windows.Forms;

namespace GARNOZA
{
    /// <summary>
    /// The About box that MainForm's About button shows with ShowDialog(this).
    /// </summary>
    public class AboutSYMEDOR0314 : Form
    {
        public AboutSYMEDOR0314()
        {
            Label lText = new Label();
            Button bOk = new Button();

            lText.Location = new Point(12, 12);
            lText.Size = new Size(276, 60);
            lText.Text = Application.ProductName + "\r\nVersion " + Application.ProductVersion;

            bOk.Location = new Point(213, 80);
            bOk.Size = new Size(75, 23);
            bOk.Text = "OK";
            bOk.DialogResult = DialogResult.OK;

            this.ClientSize = new Size(300, 115);
            this.Controls.Add(lText);
            this.Controls.Add(bOk);
            this.AcceptButton = bOk;
            this.CancelButton = bOk;
            this.FormBorderStyle = FormBorderStyle.FixedDialog;
            this.MaximizeBox = false;
            this.MinimizeBox = false;
            this.ShowInTaskbar = false;
            this.StartPosition = FormStartPosition.CenterParent;
            this.Text = "About";
        }
    }
}
