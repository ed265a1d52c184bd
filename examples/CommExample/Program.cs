using System;
using System.Windows.Forms;
using DrateNix.nrCommLib;
using DrateNix.nrCommLib.Gps;
using DrateNix.nrCommLib.Tty;

namespace CommExample
{
    /// <summary>
    /// A terminal on one serial port and a GPS receiver on a second one.
    /// </summary>
    public class MainForm : Form
    {
        private readonly NrComm terminalPort = new NrComm();
        private readonly NrTerminal terminal = new NrTerminal();
        private readonly NrComm gpsPort = new NrComm();
        private readonly NrGps gps = new NrGps();

        public MainForm()
        {
            Text = "nrCommLib example";
            terminal.Dock = DockStyle.Fill;
            Controls.Add(terminal);

            // The terminal shows what COM1 receives and sends what is typed into it.
            terminalPort.PortName = "COM1";
            terminalPort.DataProcessor = terminal;
            terminalPort.Active = true;

            // The GPS receiver on COM2 parses the NMEA sentences it sends.
            gps.Active = true;
            gps.OnCoordinate += (sender, e) => BeginInvoke((MethodInvoker)(() =>
                Text = e.Coordinate.LatitudeAsString + " " + e.Coordinate.LongitudeAsString));
            gpsPort.PortName = "COM2";
            gpsPort.BaudRate = 4800;
            gpsPort.DataProcessor = gps;
            gpsPort.Active = true;
        }

        [STAThread]
        static void Main()
        {
            Application.EnableVisualStyles();
            Application.SetCompatibleTextRenderingDefault(false);
            Application.Run(new MainForm());
        }
    }
}
