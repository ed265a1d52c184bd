/*
 * Drives a USB HID sweeping receiver and plots what it returns on three chart lines. Commands go
 * out as 64-byte feature or output reports through nrHid1, and a second device on nrHid2 is tuned
 * by SetTxFreq for the stepped tracking mode. Sample packets arrive in nrHid1_OnDataReceived,
 * which converts raw bytes to amplitudes, subtracts a cubic-spline correction and stores the
 * points by index swpPt. Range and bandwidth changes are not applied mid-sweep: handlers set
 * swpStopped and send the stop command, and the packet flagged as end of sweep calls StartSweep
 * with the new settings. Correction tables of 34 frequency/amplitude pairs are moved byte by byte
 * between device memory and splines, and markers and waterfall rows are computed from the traces
 * after each paint or sweep.
 */
using System;
using System.Collections.Generic;
using System.Drawing;
using System.Windows.Forms;
using SmartMathLibrary;
using Steema.TeeChart;
using Steema.TeeChart.Drawing;
using System.Threading;
using DrateNix.nrCommLib;
using System.IO;
using DrateNix.nrCommLib.Hid;
using Microsoft.Win32.SafeHandles;
using System.Runtime.InteropServices;

namespace GARNOZA
{
    public partial class MainForm : Form
    {
        #region Members

        /// <summary>
        /// Scales a dB value above the waterfall floor to a 0..255 alpha. It is recomputed as 255
        /// divided by (WF Max - WF Min), so the default range of -100 to -60 gives 6.375.
        /// </summary>
        private decimal wfGain = 6;
        /// <summary>
        /// Entries per correction table. 34 covers 0 to 3300 in steps of 100, matching txFreq, and
        /// each entry takes 4 bytes of device memory.
        /// </summary>
        private const int numCalPts = 34;
        /// <summary>
        /// 512 by 512 waterfall buffers. Each sweep draws a new bottom row into srcBmp and copies
        /// it into dstBmp, which the WaterFall window shows. It then copies dstBmp back into srcBmp
        /// two pixels higher, so older rows scroll up.
        /// </summary>
        private Bitmap srcBmp;
        private Bitmap dstBmp;
        /// <summary>
        /// Drawing surfaces on the two bitmaps, created once in the constructor and reused for
        /// every row.
        /// </summary>
        private Graphics srcG;
        private Graphics dstG;
        /// <summary>
        /// wfOffset is -(WF Min) - 100. DrawWaterFall adds the 100 back, so the value it adds to
        /// each amplitude is just -(WF Min).
        /// </summary>
        private decimal wfOffset, wfRange;
        private WaterFall frm;
        /// <summary>
        /// Receiver correction points with the LNA on and with it off. ReadDeviceCal or a
        /// calibration run fills them, and bWriteCal_Click stores them in the device.
        /// </summary>
        private List<Point2D> rxCalPts = new List<Point2D>();
        private List<Point2D> rxCalLnaOffPts = new List<Point2D>();
        /// <summary>
        /// Correction points for tracking mode, read from the second device or from a file, and
        /// turned into poly.
        /// </summary>
        private List<Point2D> txCalPts = new List<Point2D>();
        /// <summary>
        /// Four slots, but only markers[0] and markers[1] are created, and only those two are used
        /// by the marker handlers and DrawMarker.
        /// </summary>
        Marker[] markers = new Marker[4];
        bool[] markerState = new bool[4];
        /// <summary>
        /// One entry per matching HID device, in enumeration order. The index selected in cbDevList
        /// or cbDevLiistTx is also the index into this list.
        /// </summary>
        List<SG2714> sgDevices = new List<SG2714>();

        /// <summary>
        /// Written by MaximCalcRegs and passed to the next WriteRfSettings call, so MaximCalcRegs
        /// has to run first.
        /// </summary>
        private uint pllN, pllF;
        /// <summary>
        /// Running maximum between stored samples. -300 and 0 mean that nothing is held, and both
        /// are reset each time a point is stored.
        /// </summary>
        private byte decCnt;
        private double decMaxAmp = -300, decMaxFreq = 0;
        /// <summary>
        /// Index of the next point within the current sweep. It advances with every stored point
        /// and returns to 0 when the end-of-sweep packet arrives.
        /// </summary>
        private ushort swpPt;
        private byte rfBw;

        private symedorCC2500 RF = new symedorCC2500();

        /// <summary>
        /// Range used by the last StartSweep. When a new range differs from it, the traces are
        /// cleared and rebuilt by appending.
        /// </summary>
        private double startSaved, stopSaved;
        private double startFreq, stopFreq;
        private double MaxFreq = 3300.0;
        private int maxYposSaved;
        /// <summary>
        /// Set while a restart is pending. Range handlers set it and send the stop command, and the
        /// end-of-sweep packet calls StartSweep and clears it. While it is set those handlers
        /// return at once, which keeps their updates of each other's controls from cascading.
        /// </summary>
        private bool swpStopped = false;
        /// <summary>
        /// True for the first sweep after the traces are cleared. During that sweep points are
        /// appended to the series instead of written by index. The end-of-sweep packet clears it.
        /// </summary>
        private bool swpAdd = false;
        /// <summary>
        /// Stays false while code rather than the user changes cbBw. cbBw_SelectedIndexChanged acts
        /// only when it is true.
        /// </summary>
        private bool setBw = false;
        /// <summary>
        /// Set by bSingleSwp_Click and cleared by the end-of-sweep packet. While it is set, another
        /// single-sweep click does nothing.
        /// </summary>
        private bool isSingle = false;
        /// <summary>
        /// Selects the stepped mode driven by timerTx. Received points take their frequency from
        /// numCurrFreq, and the end-of-sweep handling is skipped.
        /// </summary>
        private bool trackingGen = false;
        /// <summary>
        /// MaxHold keeps the highest value seen at each point. View freezes the trace so new data
        /// leaves it unchanged. The T2 fields do the same for trace 2.
        /// </summary>
        private bool T1MaxHold = false;
        private bool T1View = false;
        private bool T2MaxHold = false;
        private bool T2View = false;
        /// <summary>
        /// Set by bCal_Click so that timerTx_Tick copies the finished trace into a receiver
        /// correction table.
        /// </summary>
        private bool cal = false;

        /// <summary>
        /// Scratch collection that feeds CubicSplineInterpolation. ReadDeviceCal clears and refills
        /// it, and the tracking-mode loaders replace it, so its contents only mean something right
        /// after a spline is built.
        /// </summary>
        Point2DCollection pts = new Point2DCollection();
        /// <summary>
        /// Default receiver correction in dB, one value per txFreq entry. The constructor turns it
        /// into polySpec until a device table is read.
        /// </summary>
        double[] txAmp = {  8.60, 1.80, -0.10, -0.40, 0.10, 0.70, -0.20, -0.30, -0.30, -1.00, -3.30, -3.50, -3.30, 
                                   -3.50, -2.60, -3.00, -2.60, -3.60, -5.20, -4.70, -3.10, -3.60, -3.60, -5.60, -4.80, 
                                  -4.90, -6.40, -5.20, -7.60, -8.30, -8.90, -10.80, -10.50, -9.60 };

        double[] txFreq = { 0.0, 100, 200, 300, 400, 500, 600, 700, 800, 900, 
                                                1000, 1100, 1200, 1300, 1400, 1500, 1600, 1700, 1800, 1900, 
                                                 2000, 2100, 2200, 2300, 2400, 2500, 2600, 2700, 2800, 2900, 3000, 3100, 3200, 3300};

        /// <summary>
        /// poly corrects tracking-mode readings when cbTxCal is checked. polySpec corrects spectrum
        /// readings with the LNA on, and polySpecLnaOff with it off. Each is rebuilt whenever its
        /// table is reloaded.
        /// </summary>
        CubicSpline poly = new CubicSpline();
        CubicSpline polySpec = new CubicSpline();
        CubicSpline polySpecLnaOff = new CubicSpline();

        byte[] dataToSend = new byte[64];
        int tmpCnt;

        /// <summary>
        /// Count of matching devices found by ListDevices. SetRxFreq, SetTxFreq and StartSweep do
        /// nothing while it is 0.
        /// </summary>
        int devCnt = 0;
        int devMode = 0;

        /// <summary>
        /// Points per sweep, chosen by StartSweep from the span. It changes only when the range
        /// changes, so other restarts reuse the previous count.
        /// </summary>
        short numPts = 3500;

        private ushort maxNumPts = 512;

        /// <summary>
        /// Registration handle for device-change notifications, released in MainForm_FormClosing.
        /// </summary>
        IntPtr usb_event_handle, handle;
        private Guid device_class;

        /// <summary>
        /// lnaOn mirrors the LNA state last sent by SetLna and picks the spline that corrects
        /// spectrum data. While bwAuto is true, StartSweep picks the cbBw entry itself.
        /// </summary>
        bool lnaOn = true;
        bool bwAuto = true;

        #endregion

        /// <summary>
        /// Builds the default receiver correction before the controls exist, then creates the chart
        /// handlers and the waterfall buffers.
        /// </summary>
        public MainForm()
        {
            pts = new Point2DCollection();

            // Example: at i = 33, txFreq is 3300 but X becomes 3400. The spline therefore also
            // covers readings up to 3400, the highest frequency nrHid1_OnDataReceived produces.
            // The same Point2D objects go into both pts and rxCalPts.
            for (int i = 0; i < numCalPts; i++)
            {
                Point2D temp = new Point2D();
                temp.X = txFreq[i];
                temp.Y = txAmp[i];
                if (i == (numCalPts - 1))
                    temp.X = 3400;
                pts.Add(temp);
                rxCalPts.Add(temp);
            }
            CubicSplineInterpolation spline = new CubicSplineInterpolation(pts);
            polySpec = spline.Interpolate();

            markers[0] = new Marker();
            markers[1] = new Marker();

            // Set before the window handle exists, because OnHandleCreated registers for device
            // notifications with this class.
            device_class = Win32Usb.HIDGuid;


            InitializeComponent();

            // A wheel turn over the chart widens or narrows the span through tChart1_MouseWheel.
            tChart1.MouseWheel += new MouseEventHandler(tChart1_MouseWheel);

            // 512 pixels wide, two for each of the 256 points DrawWaterFall draws per row.
            srcBmp = new Bitmap(512, 512);
            dstBmp = new Bitmap(512, 512);
            srcG = Graphics.FromImage(srcBmp);
            dstG = Graphics.FromImage(dstBmp);
        }

        /// <summary>
        /// Handles one sample packet from nrHid1. It converts the packet's samples to corrected
        /// points, stores them in the chart series, and at the end of a sweep draws the waterfall
        /// row and starts any pending restart.
        /// </summary>
        private void nrHid1_OnDataReceived(object sender, DataEventArgs e)
        {
            // nrHid1 is set up with UseMainThread false, so this can run on its monitor thread.
            // Invoke runs it again on the UI thread, which owns the chart and the controls. If
            // Invoke throws, the exception is written to the console and the packet is dropped.
            if (this.InvokeRequired)
            {
                try
                {
                    this.Invoke(new DataEventHandler(nrHid1_OnDataReceived), new object[] { sender, e });
                }
                catch (Exception Ex)
                {
                    Console.WriteLine(Ex.ToString());
                }
            }
            else
            {

                int cnt = e.Count;
                double tmpF = 0;
                // Packet layout: bytes 1..4 hold the start frequency in thousandths and bytes 5..7
                // the step in millionths, both little-endian. Byte 8 holds the sample count,
                // samples start at byte 9, and byte 63 equal to 255 ends a sweep.
                byte[] localBuf = new byte[64];

                tmpCnt++;

                for (int k = 0; k < cnt; k++)
                    localBuf[k] = e.Buffer[k];

                if (localBuf[0] == 1)
                    localBuf[0] = 1;

                // Example: bytes 1..4 of 0x60 0xE3 0x16 0x00 give 1500000, which becomes 1500.0
                // after the division below.
                uint tmpN = localBuf[1];
                tmpN |= ((uint)localBuf[2] << 8);
                tmpN |= ((uint)localBuf[3] << 16);
                tmpN |= ((uint)localBuf[4] << 24);

                // Example: bytes 5..7 of 0xB2 0x0C 0x00 give 3250, so each sample lies 0.00325
                // above the one before it.
                uint tmpF1 = localBuf[5];
                tmpF1 |= ((uint)localBuf[6] << 8);
                tmpF1 |= ((uint)localBuf[7] << 16);

                double tmpF2 = tmpF1 / 1000000.0;

                byte itmp = localBuf[8];

                double tmpF_1 = tmpN / 1000.0;

                // Limited to 3400, the top X of the correction splines.
                if (tmpF_1 > 3400)
                    tmpF_1 = 3400;

                for (int k = 0; k < itmp; k++)
                {
                    // Raw byte b becomes (b - 255) / 2 - 6.5, raised by 1.5 below -77. Examples: b
                    // = 135 gives -66.5, and b = 95 gives -86.5, which becomes -85.0.
                    double tmpAmp = localBuf[k + 9];
                    tmpAmp = (tmpAmp - 255.0) / (2.0);
                    tmpAmp = (tmpAmp - 6.5);
                    if (tmpAmp < -77)
                        tmpAmp += 1.5;
                    decCnt++;

                    if (decCnt < 1)
                    {
                        if (tmpAmp > decMaxAmp)
                        {
                            decMaxAmp = tmpAmp;
                            decMaxFreq = tmpF_1;
                        }
                    }

                    else
                    {
                        // Storing a point. The sample's own frequency is saved in tmpF and
                        // restored below. Swapping in the held maximum's frequency or the tracking
                        // frequency therefore does not shift the frequencies of the samples that
                        // follow.
                        tmpF = tmpF_1;

                        if (decMaxFreq != 0)
                            tmpF_1 = decMaxFreq;

                        if (decMaxAmp != -300)
                            tmpAmp = decMaxAmp;

                        decMaxAmp = -300;
                        decMaxFreq = 0;
                        decCnt = 0;

                        // Tracking mode uses the frequency the second device is tuned to and, when
                        // cbTxCal is checked, the poly correction. Otherwise the spline matching
                        // the current LNA state is subtracted.
                        if (trackingGen)
                        {
                            tmpF_1 = (double)numCurrFreq.Value;
                            if (cbTxCal.Checked)
                                tmpAmp -= poly.SolveAt(tmpF_1);
                        }
                        else if (lnaOn)
                            tmpAmp -= polySpec.SolveAt(tmpF_1);
                        else
                            tmpAmp -= polySpecLnaOff.SolveAt(tmpF_1);

                        // On the first sweep after a range change, all three series grow together.
                        // Later sweeps write by index swpPt into the points created then.
                        if (swpAdd)
                        {
                            fastLine1.Add(tmpF_1, tmpAmp);
                            fastLine2.Add(tmpF_1, tmpAmp);
                            fastLine3.Add(tmpF_1, tmpAmp);
                        }
                        else
                        {
                            // The reference curve recorded in fastLine3 during bCal_Click's run is
                            // subtracted at the same index. A reading equal to that reference
                            // shows as 0 dB.
                            if (trackingGen)
                            {
                                tmpAmp -= fastLine3.YValues[swpPt];
                            }
                            // A frozen trace is left untouched. Max hold only replaces a stored
                            // value that is lower.
                            if (!(T1View))
                            {
                                if (T1MaxHold)
                                {
                                    fastLine1.XValues.Value[swpPt] = tmpF_1;
                                    if (tmpAmp > fastLine1.YValues.Value[swpPt])
                                        fastLine1.YValues.Value[swpPt] = tmpAmp;
                                }
                                else
                                {
                                    fastLine1.XValues.Value[swpPt] = tmpF_1;
                                    fastLine1.YValues.Value[swpPt] = tmpAmp;
                                }
                            }

                            if (!(T2View))
                            {
                                if (T2MaxHold)
                                {
                                    fastLine2.XValues.Value[swpPt] = tmpF_1;
                                    if (tmpAmp > fastLine2.YValues.Value[swpPt])
                                        fastLine2.YValues.Value[swpPt] = tmpAmp;
                                }
                                else
                                {
                                    fastLine2.XValues.Value[swpPt] = tmpF_1;
                                    fastLine2.YValues.Value[swpPt] = tmpAmp;
                                }
                            }
                        }
                        tmpF_1 = tmpF;
                        swpPt++;
                    }
                    // Frequency of the next sample. For example, 1500 + 0.00325 gives 1500.00325.
                    tmpF_1 += tmpF2;
                }

                // Repainted once per packet rather than once per point.
                fastLine1.Repaint();

                // In tracking mode, timerTx_Tick steps the frequency, so there is no end of sweep
                // to handle.
                if (trackingGen)
                    return;

                // End of sweep. The next sweep writes from index 0 again, and the end of the
                // single or append pass is recorded.
                if (localBuf[63] == 255)
                {
                    swpPt = 0;
                    if (isSingle)
                        isSingle = false;
                    if (swpAdd)
                        swpAdd = false;

                    // One waterfall row per completed sweep.
                    DrawWaterFall();
                    // Applies the pending range change. swpStopped is cleared only after
                    // StartSweep returns. The numCenter and numSpan updates that StartSweep makes
                    // through CalcCenterSpan therefore reach handlers that still see swpStopped
                    // set and do nothing.
                    if (swpStopped)
                    {
                        StartSweep();
                        swpStopped = false;
                    }
                }
            }
        }

        #region USB Detection

        /// <summary>
        /// Registration needs the window handle, which exists only after base.OnHandleCreated.
        /// </summary>
        protected override void OnHandleCreated(EventArgs e)
        {
            base.OnHandleCreated(e);
            usb_event_handle = Win32Usb.RegisterForUsbEvents(Handle, device_class);
            handle = Handle;
        }


        /// <summary>
        /// Both an arrival and a completed removal rebuild the device list, whichever device
        /// changed.
        /// </summary>
        protected override void WndProc(ref System.Windows.Forms.Message m)
        {
            if (m.Msg == Win32Usb.WM_DEVICECHANGE)
            {
                // WParam contains the event type.
                switch (m.WParam.ToInt32())
                {
                    case Win32Usb.DBT_DEVICEARRIVAL:
                        ListDevices();
                        break;

                    case Win32Usb.DBT_DEVICEREMOVECOMPLETE:
                        // Find out if it's our device.
                        ListDevices();
                        break;
                }
            }
            base.WndProc(ref m);
        }

        /// <summary>
        /// Re-enumerates HID devices, keeps those whose vendor and product IDs match, fills both
        /// device selectors, and opens the first match when nothing is open. The status label shows
        /// the count either way.
        /// </summary>
        private void ListDevices()
        {
            nrHid1.Update();

            // Find our device is present.
            int count = nrHid1.DeviceCount;
            int devId;
            bool devFound = false;
            int tmpId = 0;

            devCnt = 0;
            sgDevices.Clear();
            cbDevList.Items.Clear();

            for (devId = 0; devId < count; devId++)
            {

                // HidDevice describes the device at DeviceIndex, so the index has to be set before
                // each ID check.
                nrHid1.DeviceIndex = devId;

                if (nrHid1.HidDevice.VendorId == 0x10C4 && nrHid1.HidDevice.ProductId == 0x897A)
                {
                    sgDevices.Add(new SG2714());
                    tmpId = devId;
                    devFound = true;
                    sgDevices[devCnt].id = tmpId;
                    sgDevices[devCnt].sn = nrHid1.HidDevice.SerialNumber;
                    devCnt++;
                }
            }

            // Both selectors list serial numbers in sgDevices order. Opening happens only when
            // nrHid1 is inactive, so a device already in use stays selected.
            if (devFound)
            {
                tsDevLabel.Text = devCnt.ToString() + " Devs Detected";

                cbDevList.Items.Clear();
                cbDevLiistTx.Items.Clear();
                for (devId = 0; devId < devCnt; devId++)
                {
                    cbDevList.Items.Add(sgDevices[devId].sn.ToString());
                    cbDevLiistTx.Items.Add(sgDevices[devId].sn.ToString());
                }
                cbDevList.SelectedIndex = 0;
                cbDevLiistTx.SelectedIndex = 0;
                if (!nrHid1.Active)
                {
                    DeviceFound(sgDevices[0].id);
                }

            }
            else
            {
                tsDevLabel.Text = devCnt.ToString() + " Devs Detected";
            }
        }

        #endregion


        /// <summary>
        /// Reopens nrHid1 on the given enumeration index, then reads the firmware version, sends
        /// the LNA setting and loads the device's correction tables. Start stays disabled until all
        /// of that succeeds. An exception propagates to the caller and leaves Start disabled.
        /// </summary>
        private void DeviceFound(int devId)
        {
            nrHid1.Active = false;
            nrHid1.Update();
            nrHid1.DeviceIndex = devId;
            this.nrHid1.Active = false;
            try
            {
                bStart.Enabled = false;
                this.nrHid1.Active = true;

                // GetSwVer returns 0 when the feature exchange fails, so a failure shows as "Ver
                // 0x00".
                tsDevLabel.Text += " Ver 0x" + GetSwVer().ToString("X2");

                SetLna();
                ReadDeviceCal();
                bStart.Enabled = true;
            }
            catch
            {
                throw;
            }
        }

        /// <summary>
        /// Opens nrHid2 on the given index and loads its tracking-mode correction into poly.
        /// Exceptions propagate to the caller.
        /// </summary>
        private void DeviceFoundTx(int devId)
        {
            nrHid2.Active = false;
            nrHid2.Update();
            nrHid2.DeviceIndex = devId;
            this.nrHid2.Active = false;
            try
            {
                this.nrHid2.Active = true;
                ReadTxCal();
            }
            catch
            {
                throw;
            }
        }

        /// <summary>
        /// Tunes nrHid1 to a single point for the stepped mode, at numCurrFreq above a 2500 offset.
        /// Step delay and gain register are refreshed first, and the mode byte is 2.
        /// </summary>
        private void SetRxFreq()
        {
            if (devCnt == 0)
                return;

            byte[] data2HCA = new byte[64];

            double startR = 2500.0;
            double f0;
            ushort N = 1;
            byte rfBwAvg = (byte)cbBwAvg.SelectedIndex;
            byte bw;
            short adc0 = 1;
            byte mode = (byte)(0x2);

            RF.CC2500Freq = startR;
            f0 = RF.CC2500Freq + (double)numCurrFreq.Value;

            adc0 = 1;
            N = 1;

            // fillBwSelector lists entries so that 15 - index equals den * 4 + num. For example,
            // index 10 gives 5, which is den 1 and num 1.
            bw = (byte)(15 - cbBw.SelectedIndex);

            AutoDelay();
            SendGainReg();
            // Must come before WriteRfSettings, which reads the pllN and pllF results.
            MaximCalcRegs(f0);
            RF.WriteRfSettings(f0,//Start Freq
                               (3.25 * N),//Freq Step
                               bw,//RF Bandwidth
                               rfBwAvg,//RF BW Avg
                               adc0,//ADC->0:3.1K,1:14K,2:27K,3:41K,4:55K,5:69K,6:82K,7:96K
                               mode,//mode: 0 for normal,1 for tracking gen
                               pllN,
                               pllF,
                               N,//Points
                               data2HCA);//Data2HCA

            nrHid1.SetOutputReport(data2HCA);
        }

        /// <summary>
        /// Tunes the second device to numCurrFreq above a 2600 offset, with mode 1. Delay and gain
        /// are not sent because those commands go to nrHid1.
        /// </summary>
        private void SetTxFreq()
        {
            if (devCnt == 0)
                return;

            byte[] data2HCA = new byte[64];

            double startR = 2600.0;
            double f0;
            ushort N = 1;
            byte rfBwAvg = (byte)cbBwAvg.SelectedIndex;
            byte bw;
            short adc0 = 1;
            byte mode = 0x01;

            RF.CC2500Freq = startR;
            f0 = RF.CC2500Freq + (double)numCurrFreq.Value;
            adc0 = 1;
            N = 1;

            bw = (byte)(15 - cbBw.SelectedIndex);

            MaximCalcRegs(f0);

            RF.WriteRfSettings(f0,//Start Freq
                              (3.25 * N),//Freq Step
                              bw,//RF Bandwidth
                              rfBwAvg,//RF BW Avg
                              adc0,//ADC->0:3.1K,1:14K,2:27K,3:41K,4:55K,5:69K,6:82K,7:96K
                              mode,//mode: 0 for normal,1 for tracking gen
                              pllN,
                              pllF,
                              N,//Points
                              data2HCA);//Data2HCA

            nrHid2.SetOutputReport(data2HCA);
        }

        /// <summary>
        /// Configures and starts a spectrum sweep on nrHid1 from numStart to numStop. It chooses
        /// the point count and step from the span, picks a bandwidth when auto is on, sets up the
        /// tuning registers and the chart range, and then sends the settings report.
        /// </summary>
        private void StartSweep()
        {
            if (devCnt == 0)
                return;

            byte[] data2HCA = new byte[64];

            trackingGen = false;
            SetDevMode(0);

            startFreq = (double)numStart.Value;
            stopFreq = (double)numStop.Value;

            // An empty or reversed range becomes one unit wide, ending at stopFreq.
            if (startFreq >= stopFreq)
                startFreq = stopFreq - 1;
            if (stopFreq <= startFreq)
                stopFreq = startFreq + 1;

            cbDevList.Enabled = false;
            // IF offset added to every tuning frequency. Index 0 uses 2549.99875, and any other
            // index uses 2400.0.
            if (cbIfFreq.SelectedIndex == 0)
                RF.CC2500Freq = 2549.99875;
            else
                RF.CC2500Freq = 2400.0;

            double f0 = RF.CC2500Freq + startFreq;

            // Point count by span. 3300 keeps 3584, 1000 gives 1000 / 0.79625 = 1255, 300 gives
            // 599, 200 gives 799, 100 gives 512 and 50 gives 256.
            double Span = stopFreq - startFreq;
            ushort tmp2 = 3584;

            if (Span <= 2048)
                tmp2 = (ushort)(Span / 0.79625);
            if (Span <= 512)
                tmp2 = (ushort)(Span / 0.5005);
            if (Span <= 256)
                tmp2 = (ushort)(Span / 0.25025);
            if (Span <= 168)
                tmp2 = 512;
            if (Span <= 84)
                tmp2 = 256;
            if (Span == 0)
                tmp2 = 1;

            // Only a changed range rebuilds the traces and the point count. swpAdd then makes the
            // next packets append.
            if (startSaved != startFreq || stopSaved != stopFreq)
            {
                numPts = (short)tmp2;
                fastLine1.Clear();
                fastLine2.Clear();
                swpAdd = true;
            }

            // Step per point in units of 3.25. For a 3300 span with 3584 points, 3300 / 3584 /
            // 0.00325 rounds to 283, plus 1 gives 284, or 923 kHz per step. A 50 span with 256
            // points gives 61, or 198.25.
            ushort adc0 = (ushort)System.Math.Round((stopFreq - startFreq) / numPts / (0.00325), 0);
            adc0++;

            // setBw is cleared so these selections are not taken as user choices. A step under 350
            // picks index 10, one under 75 picks index 5, and anything else picks 15. For example,
            // 198.25 picks index 10.
            if (bwAuto)
            {
                setBw = false;
                cbBw.SelectedIndex = 15;
                if (adc0 * 3.25 < 350)
                    cbBw.SelectedIndex = 10;
                if (adc0 * 3.25 < 75)
                    cbBw.SelectedIndex = 5;
                setBw = true;
            }

            byte bw = (byte)(15 - cbBw.SelectedIndex);

            double tmpf = 0.00325 * (double)adc0 * (double)numPts;

            // The tuned start plus the whole sweep width (0.00325 * adc0 * numPts) is kept at or
            // below 6000.
            if ((f0 + tmpf) > 6000)
                f0 = 6000 - tmpf;

            MaximCalcRegs(f0);
            AutoDelay();
            SendGainReg();

            RF.WriteRfSettings(f0,//Start Freq
                (3.25 * adc0),//Freq Step
                bw,//RF Bandwidth
                (byte)cbBwAvg.SelectedIndex,//RF BW Avg
                numPts,//ADC->0:3.1K,1:14K,2:27K,3:41K,4:55K,5:69K,6:82K,7:96K
                1,//mode: 0 for normal,1 for tracking gen
                pllN,
                pllF,
                adc0,//Points
                data2HCA);//Data2HCA

            // Recorded so that the next call can tell whether the range changed.
            startSaved = startFreq;
            stopSaved = stopFreq;

            tChart1.Axes.Bottom.Automatic = false;
            tChart1.Axes.Bottom.Minimum = startFreq;
            tChart1.Axes.Bottom.Maximum = stopFreq;

            tslNumPts.Text = numPts.ToString() + "pts  ";
            tslNumPts.Text += (3.25 * adc0).ToString() + "KHz/Step";

            // Brings numCenter and numSpan in line with the range just used.
            CalcCenterSpan();

            timer1.Enabled = false;

            nrHid1.SetOutputReport(data2HCA);
            // For a single sweep, the stop command follows the start report at once. isSingle
            // itself is cleared by the end-of-sweep packet.
            if (isSingle)
                StopSweep();
        }

        /// <summary>
        /// Sends deviceCmds.swpOff (0x85) with zero arguments, the same report MainForm_FormClosing
        /// sends.
        /// </summary>
        private void StopSweep()
        {
            byte[] data2HCA = new byte[64];
            data2HCA[0] = 0x01;
            data2HCA[1] = 0x85;
            data2HCA[2] = 0;
            data2HCA[3] = 0;

            nrHid1.WriteFeature(data2HCA);
        }

        /// <summary>
        /// Sends deviceCmds.setMode (0x88) with the mode in byte 2. StartSweep and bStart_Click
        /// send 0, and bCal_Click sends 1.
        /// </summary>
        private void SetDevMode(byte mode)
        {
            byte[] data2HCA = new byte[64];
            data2HCA[0] = 0x01;
            data2HCA[1] = 0x88;
            data2HCA[2] = mode;
            data2HCA[3] = 0x00;

            nrHid1.WriteFeature(data2HCA);
        }
        #region read write device cal

        /// <summary>
        /// Reads two tables of numCalPts 4-byte records from nrHid1's correction memory: LNA on at
        /// addresses 0..135 and LNA off at 136..271. Each record is a big-endian unsigned frequency
        /// followed by a big-endian signed amplitude in tenths. Example: 0x05 0xDC 0xFF 0xCE gives
        /// X 1500 and Y -50 / 10 = -5.0. A failed byte read counts as 0.
        /// </summary>
        private void ReadDeviceCal()
        {
            ushort intTemp = 0;
            ushort intTemp2;
            short shortTemp;

            rxCalPts.Clear();
            rxCalLnaOffPts.Clear();
            listBox1.Items.Clear();

            for (int i = 0; i < numCalPts; i++)
            {
                intTemp2 = (ushort)(RdCalByte(intTemp++) << 8);
                intTemp2 |= (ushort)(RdCalByte(intTemp++));
                shortTemp = (short)(RdCalByte(intTemp++) << 8);
                shortTemp = (short)((shortTemp) | (short)RdCalByte(intTemp++));
                rxCalPts.Add(new Point2D((double)intTemp2, (double)shortTemp / 10.0));
                listBox1.Items.Add(rxCalPts[i].X.ToString() + ": " + rxCalPts[i].Y.ToString());
            }

            for (int i = 0; i < numCalPts; i++)
            {
                intTemp2 = (ushort)(RdCalByte(intTemp++) << 8);
                intTemp2 |= (ushort)(RdCalByte(intTemp++));
                shortTemp = (short)(RdCalByte(intTemp++) << 8);
                shortTemp = (short)((shortTemp) | (short)RdCalByte(intTemp++));
                rxCalLnaOffPts.Add(new Point2D((double)intTemp2, (double)shortTemp / 10.0));
                listBox1.Items.Add(rxCalLnaOffPts[i].X.ToString() + ": " + rxCalLnaOffPts[i].Y.ToString());
            }

            // Both splines get a last X of 3400, whatever was stored, so they cover every
            // frequency the data handler can produce.
            pts.Clear();
            for (int i = 0; i < numCalPts; i++)
            {
                Point2D temp = new Point2D();

                temp.X = rxCalPts[i].X;
                if (i == (numCalPts - 1))
                    temp.X = 3400;
                temp.Y = rxCalPts[i].Y;
                pts.Add(temp);
            }
            CubicSplineInterpolation spline = new CubicSplineInterpolation(pts);
            polySpec = spline.Interpolate();

            pts.Clear();
            for (int i = 0; i < numCalPts; i++)
            {
                Point2D temp = new Point2D();

                temp.X = rxCalLnaOffPts[i].X;
                if (i == (numCalPts - 1))
                    temp.X = 3400;
                temp.Y = rxCalLnaOffPts[i].Y;
                pts.Add(temp);
            }
            spline = new CubicSplineInterpolation(pts);
            polySpecLnaOff = spline.Interpolate();
        }
        /// <summary>
        /// Reads one table of numCalPts records, in the same 4-byte layout, from nrHid2 and builds
        /// poly from it as stored, without raising the last X to 3400.
        /// </summary>
        private void ReadTxCal()
        {
            ushort intTemp = 0;
            ushort intTemp2;
            short shortTemp;

            txCalPts.Clear();
            listBox1.Items.Clear();
            for (int i = 0; i < numCalPts; i++)
            {
                intTemp2 = (ushort)(RdTxCalByte(intTemp++) << 8);
                intTemp2 |= (ushort)(RdTxCalByte(intTemp++));
                shortTemp = (short)(RdTxCalByte(intTemp++) << 8);
                shortTemp = (short)((shortTemp) | (short)RdTxCalByte(intTemp++));
                txCalPts.Add(new Point2D((double)intTemp2, (double)shortTemp / 10.0));
                listBox1.Items.Add(txCalPts[i].X.ToString("f0") + ": " + txCalPts[i].Y.ToString("f1"));
            }

            pts = new Point2DCollection();
            for (int i = 0; i < numCalPts; i++)
                pts.Add(txCalPts[i]);

            CubicSplineInterpolation spline = new CubicSplineInterpolation(pts);
            poly = spline.Interpolate();
        }

        /// <summary>
        /// Sends deviceCmds.eraseCal (0x8c) to nrHid1. bWriteCal_Click calls it before rewriting
        /// the tables.
        /// </summary>
        private void EraseCal()
        {
            byte[] data2HCA = new byte[64];
            data2HCA[0] = 0x01;
            data2HCA[1] = 0x8c;
            data2HCA[2] = 0;
            data2HCA[3] = 0;

            nrHid1.WriteFeature(data2HCA);
        }

        /// <summary>
        /// Writes one byte of correction memory. The address goes big-endian in bytes 2..3 and the
        /// value in byte 4; address 136, for example, is sent as 0x00 0x88.
        /// </summary>
        private void WrCalByte(ushort pos, byte value)
        {
            byte[] data2HCA = new byte[64];
            data2HCA[0] = 0x01;
            data2HCA[1] = 0x8a;
            data2HCA[2] = (byte)(pos >> 8);
            data2HCA[3] = (byte)pos;
            data2HCA[4] = value;

            nrHid1.WriteFeature(data2HCA);
        }

        /// <summary>
        /// Sends the address with rdCalByte (0x8b), waits 1 ms and reads the reply, whose byte 1
        /// holds the value. It returns 0 when either exchange fails, which looks the same as a
        /// stored 0.
        /// </summary>
        private byte RdCalByte(ushort pos)
        {

            byte value = 0;
            byte[] data2HCA = new byte[64];
            data2HCA[0] = 0x01;
            data2HCA[1] = 0x8b;
            data2HCA[2] = (byte)(pos >> 8);
            data2HCA[3] = (byte)pos;

            if (nrHid1.WriteFeature(data2HCA))
            {
                Thread.Sleep(1);
                data2HCA[0] = 0x01;//Report ID
                if (nrHid1.ReadFeature(data2HCA))
                {
                    value = data2HCA[1];
                    return value;
                }
            }
            return 0;
        }

        /// <summary>
        /// Same command as EraseCal, sent to nrHid2.
        /// </summary>
        private void EraseTxCal()
        {
            byte[] data2HCA = new byte[64];
            data2HCA[0] = 0x01;
            data2HCA[1] = 0x8c;
            data2HCA[2] = 0;
            data2HCA[3] = 0;

            nrHid2.WriteFeature(data2HCA);
        }

        /// <summary>
        /// Same request layout as WrCalByte, sent to nrHid2.
        /// </summary>
        private void WrTxCalByte(ushort pos, byte value)
        {
            byte[] data2HCA = new byte[64];
            data2HCA[0] = 0x01;
            data2HCA[1] = 0x8a;
            data2HCA[2] = (byte)(pos >> 8);
            data2HCA[3] = (byte)pos;
            data2HCA[4] = value;

            nrHid2.WriteFeature(data2HCA);
        }

        /// <summary>
        /// Same request as RdCalByte, sent to nrHid2 with no pause between write and read. It
        /// returns 0 on failure.
        /// </summary>
        private byte RdTxCalByte(ushort pos)
        {

            byte value = 0;
            byte[] data2HCA = new byte[64];
            data2HCA[0] = 0x01;
            data2HCA[1] = 0x8b;
            data2HCA[2] = (byte)(pos >> 8);
            data2HCA[3] = (byte)pos;

            if (nrHid2.WriteFeature(data2HCA))
            {
                data2HCA[0] = 0x01;//Report ID
                if (nrHid2.ReadFeature(data2HCA))
                {
                    value = data2HCA[1];
                    return value;
                }
            }
            return 0;
        }

        /// <summary>
        /// A second memory area with its own commands: eraseEE 0x8f, wrEEByte 0x8d and rdEEByte
        /// 0x8e. bTest_Click writes to it.
        /// </summary>
        private void EraseEE()
        {
            byte[] data2HCA = new byte[64];
            data2HCA[0] = 0x01;
            data2HCA[1] = 0x8f;
            data2HCA[2] = 0;
            data2HCA[3] = 0;

            nrHid1.WriteFeature(data2HCA);
        }

        /// <summary>
        /// Address big-endian in bytes 2..3, value in byte 4.
        /// </summary>
        private void WrEEByte(ushort pos, byte value)
        {
            byte[] data2HCA = new byte[64];
            data2HCA[0] = 0x01;
            data2HCA[1] = 0x8d;
            data2HCA[2] = (byte)(pos >> 8);
            data2HCA[3] = (byte)pos;
            data2HCA[4] = value;

            nrHid1.WriteFeature(data2HCA);
        }

        /// <summary>
        /// Reads one byte of that area from byte 1 of the reply, or returns 0 when the exchange
        /// fails.
        /// </summary>
        private byte RdEEByte(ushort pos)
        {

            byte value = 0;
            byte[] data2HCA = new byte[64];
            data2HCA[0] = 0x01;
            data2HCA[1] = 0x8e;
            data2HCA[2] = (byte)(pos >> 8);
            data2HCA[3] = (byte)pos;

            if (nrHid1.WriteFeature(data2HCA))
            {
                data2HCA[0] = 0x01;//Report ID
                if (nrHid1.ReadFeature(data2HCA))
                {
                    value = data2HCA[1];
                    return value;
                }
            }
            return 0;
        }

        /// <summary>
        /// Sends getSwVer (0x90) and returns byte 1 of the reply, or 0 on failure.
        /// </summary>
        private byte GetSwVer()
        {

            byte value = 0;
            byte[] data2HCA = new byte[64];
            data2HCA[0] = 0x01;
            data2HCA[1] = 0x90;
            data2HCA[2] = 0;
            data2HCA[3] = 0;
            if (nrHid1.WriteFeature(data2HCA))
            {
                data2HCA[0] = 0x01;//Report ID
                if (nrHid1.ReadFeature(data2HCA))
                {
                    value = data2HCA[1];
                    return value;
                }
            }
            return 0;
        }
        #endregion

        /// <summary>
        /// Does nothing unless Step Delay Auto is checked. Otherwise it updates the RBW caption and
        /// picks a step delay from the bandwidth index: 11 and up gives 100, 10 gives 200, 5..9
        /// gives 400 and 0..4 gives 600. The explicit SetDelay sends the value even when numDelay
        /// did not change and raised no ValueChanged.
        /// </summary>
        private void AutoDelay()
        {
            if (!cbStepAuto.Checked)
                return;

            tChart1.SubHeader.Text = "RBW = " + cbBw.SelectedItem + "KHz";
            double tmp = 100.0;

            if (cbBw.SelectedIndex < 11)
                tmp = 200;
            if (cbBw.SelectedIndex < 10)
                tmp = 400;
            if (cbBw.SelectedIndex < 5)
                tmp = 600;
            numDelay.Value = (decimal)tmp;
            SetDelay();
        }

        /// <summary>
        /// Selector index 1 sends feature 0x4C and marks the LNA off. Any other index sends 0x48
        /// and marks it on, which also picks the correction spline.
        /// </summary>
        private void SetLna()
        {
            byte[] data2HCA = new byte[64];

            if (cbLnaOnOff.SelectedIndex == 1)
            {
                data2HCA[0] = 0x01;
                data2HCA[1] = 0x4C;
                data2HCA[2] = 0x00;
                data2HCA[3] = 0x00;
                nrHid1.WriteFeature(data2HCA);
                lnaOn = false;
            }
            else
            {
                data2HCA[0] = 0x01;
                data2HCA[1] = 0x48;
                data2HCA[2] = 0x00;
                data2HCA[3] = 0x00;
                nrHid1.WriteFeature(data2HCA);
                lnaOn = true;
            }

        }

        /// <summary>
        /// Sends setRfBw (0x89) with the rfBw field in byte 2.
        /// </summary>
        private void SetRfBw()
        {
            byte[] data2HCA = new byte[64];

            data2HCA[0] = 0x01;
            data2HCA[1] = 0x89;
            data2HCA[2] = rfBw;
            data2HCA[3] = 0x00;

            nrHid1.WriteFeature(data2HCA);
        }

        /// <summary>
        /// Sends getSN (0x81) and returns bytes 1..2 of the reply as a little-endian 16-bit value,
        /// or 0 on failure.
        /// </summary>
        private ushort GetSN()
        {
            ushort value = 0;
            byte[] data2HCA = new byte[64];
            data2HCA[0] = 0x01;
            data2HCA[1] = 0x81;
            data2HCA[2] = 0;
            data2HCA[3] = 0;
            if (nrHid1.WriteFeature(data2HCA))
            {
                data2HCA[0] = 0x01;//Report ID
                if (nrHid1.ReadFeature(data2HCA))
                {
                    value = data2HCA[1];
                    value |= (ushort)(data2HCA[2] << 8);
                    return value;
                }
            }
            return 0;
        }

        /// <summary>
        /// Sends the step delay as little-endian bytes 2..3 under command 0x53, with 0 raised to 1.
        /// For example, 400 is sent as 0x90 0x01.
        /// </summary>
        private void SetDelay()
        {
            byte[] data2HCA = new byte[64];

            ushort tmp = (ushort)numDelay.Value;

            if (tmp == 0)
                tmp++;

            data2HCA[0] = 0x01;
            data2HCA[1] = 0x53;
            data2HCA[2] = (byte)(tmp & 0xff);
            data2HCA[3] = (byte)((tmp >> 8) & 0xff);

            nrHid1.WriteFeature(data2HCA);
        }

        /// <summary>
        /// Splits the tuning frequency into the integer and fraction of frf / 13, with the fraction
        /// in units of 1/4000. Example: 2649.99875 / 13 = 203.846..., so pllN is 203 and pllF is
        /// round(0.846058 * 4000) = 3384.
        /// </summary>
        private void MaximCalcRegs(double frf)
        {
            int rangei = 0;
            double Douttmp, VCO_PFD_FACT = 13.0;
            UInt32 Outtmp, pllfract = 0;
            double OutFloat;
            int pll_m1_div = 4000;

            if (frf < (3000))
                rangei = 1;
            if (frf < (1500))
                rangei = 2;
            if (frf < (750))
                rangei = 3;
            if (frf < (375))
                rangei = 4;
            if (frf < (187))
                rangei = 5;
            if (frf < (93))
                rangei = 6;
            if (frf < (46))
                rangei = 7;

            Douttmp = frf;

            Outtmp = (UInt32)(Douttmp / VCO_PFD_FACT);

            OutFloat = (double)Douttmp / (double)VCO_PFD_FACT;
            OutFloat -= Outtmp;
            OutFloat /= (1.0 / pll_m1_div);
            pllfract = (UInt32)System.Math.Round(OutFloat);

            pllN = Outtmp;
            pllF = pllfract;
        }

        /// <summary>
        /// Fills 16 bandwidth entries, with den going 3..0 in the outer loop and num going 3..0
        /// inside. Entry k * 4 + i therefore belongs to den 3 - k and num 3 - i. setBw is still
        /// false when this runs from MainForm_Load, so the final selection counts as code.
        /// </summary>
        private void fillBwSelector()
        {
            cbBw.Items.Clear();
            byte num;
            byte den = 3;
            for (int k = 0; k < 4; k++)
            {
                num = 3;
                for (int i = 0; i < 4; i++)
                {
                    cbBw.Items.Add((RF.CalcBW(num, den) * 1000.0).ToString("0"));
                    num--;
                }
                den--;
            }
            cbBw.SelectedIndex = 15;
        }

        /// <summary>
        /// Derives start and stop from center and span and keeps them within 0..MaxFreq by
        /// narrowing around the center. Example: center 100 with span 300 gives 0..200, and center
        /// 3200 with span 400 gives 3100..3300. Callers set swpStopped first, so the numStart and
        /// numStop handlers raised here do nothing.
        /// </summary>
        private void CalcStartStop()
        {
            double c, s;
            double start, stop;

            c = (double)numCenter.Value;
            s = (double)numSpan.Value;
            start = c - s / 2.0;
            stop = c + s / 2.0;

            if (start < 0)
            {
                start = 0;
                stop = start + c * 2;
            }
            if (stop > MaxFreq)
            {
                stop = MaxFreq;
                start = stop - (MaxFreq - c) * 2;
            }
            tChart1.Axes.Bottom.Minimum = start;
            tChart1.Axes.Bottom.Maximum = stop;

            numStart.Value = (decimal)start;
            numStop.Value = (decimal)stop;
        }

        /// <summary>
        /// Derives center and span from start and stop, moving start to stop - 1 when the range is
        /// empty or reversed. Example: start 100 and stop 300 give center 200 and span 200.
        /// </summary>
        private void CalcCenterSpan()
        {
            double c, s;
            double start, stop;

            start = (double)numStart.Value;
            stop = (double)numStop.Value;
            if (start >= stop)
            {
                start = stop - 1.0;
                numStart.Value = (decimal)start;
                numStop.Value = (decimal)stop;
            }


            c = start + ((stop - start) / 2.0);
            s = stop - start;

            numCenter.Value = (decimal)c;
            numSpan.Value = (decimal)s;
        }

        /// <summary>
        /// Packs three selector indexes into one byte: DVGA (0..3) in bits 6..7, LNA gain (0..7) in
        /// bits 3..5 and RSSI target (0..7) in bits 0..2. The defaults 3, 4 and 0 give 0xC0 | 0x20
        /// = 0xE0, sent as output report 0x03 with 0x1B.
        /// </summary>
        private void SendGainReg()
        {
            byte[] data2HCA = new byte[64];

            byte tmpDVGA = (byte)(comboBoxDVGA.SelectedIndex << 6);
            byte tmpLNAGain = (byte)(comboBoxLnaGain.SelectedIndex << 3);
            byte tmpRSSI = (byte)comboBoxRssiTarget.SelectedIndex;
            byte controlByte = (byte)(tmpDVGA | tmpLNAGain | tmpRSSI);

            data2HCA[0] = 0x03;
            data2HCA[1] = 0x1B;
            data2HCA[2] = controlByte;
            data2HCA[3] = 0x00;

            nrHid1.SetOutputReport(data2HCA);
        }

        private int FindNearestFreq(double freq)
        {
            int n = 0;
            double tmp1 = 0;
            double tmp2 = 0;
            // This relies on fastLine1.XValues being in ascending order. It returns the closer of
            // the two points around freq, the last point when freq lies above it, and 0 when freq
            // lies below the first point or when the series is empty.
            for (int i = 0; i < fastLine1.Count; i++)
            {
                if (fastLine1.XValues[i] == freq)
                {
                    n = i;
                    return n;
                }
                if (fastLine1.XValues[i] > freq)
                {
                    if (i == 0)
                        return 0;
                    tmp1 = fastLine1.XValues[i] - freq;
                    tmp2 = freq - fastLine1.XValues[i - 1];
                    if (tmp1 < tmp2)
                        n = i;
                    else
                        n = i - 1;
                    return n;
                }
            }
            return fastLine1.Count > 0 ? fastLine1.Count - 1 : 0;
        }

        /// <summary>
        /// Runs after every chart paint. For each active marker it resolves the point index its
        /// mode asks for, stores the frequency, value and index, and draws the readout text and an
        /// "x" at the point. It draws nothing during an append sweep or with 10 points or fewer.
        /// </summary>
        private void DrawMarker(Graphics3D g)
        {
            double yVal;            /* y value of X,Y pair                    */

            yVal = 0;
            if (swpAdd)
                return;

            Steema.TeeChart.Styles.Series ser = fastLine1;
            int n = 0;

            if ((tChart1.Series.Count > 0) && (ser.Count > 10))
            {
                if (markers[0].active)
                {
                    if (markers[0].trace == 2)
                        ser = fastLine2;
                    switch (markers[0].mode)
                    {
                        // Peak is a one-time jump to the highest point (the first one on ties),
                        // after which the mode returns to Normal. -300 lies below any amplitude
                        // the data handler produces.
                        case (int)Marker.modes.Peak:
                            yVal = -300;
                            for (int i = 0; i < ser.YValues.Count; i++)
                                if (ser.YValues[i] > yVal)
                                    yVal = ser.YValues[i];
                            n = ser.YValues.IndexOf(yVal);
                            if (n < 0)
                                n = 0;
                            markers[0].mode = (int)Marker.modes.Normal;
                            markers[0].freq = ser.XValues[n];
                            markers[0].value = yVal;

                            break;
                        // Jumps to the highest point right of the current index. With no point to
                        // its right the marker stays where it is.
                        case (int)Marker.modes.PkRight:
                            yVal = -300;
                            n = markers[0].pos;
                            for (int i = markers[0].pos + 1; i < ser.YValues.Count; i++)
                                if (ser.YValues[i] > yVal)
                                {
                                    yVal = ser.YValues[i];
                                    n = i;
                                }
                            if (n < 0)
                                n = 0;
                            markers[0].mode = (int)Marker.modes.Normal;
                            markers[0].freq = ser.XValues[n];
                            markers[0].value = yVal;

                            break;
                        // Jumps to the highest point left of the current index, then returns to
                        // Normal.
                        case (int)Marker.modes.PkLeft:
                            yVal = -300;
                            for (int i = markers[0].pos - 1; i >= 0; i--)
                                if (ser.YValues[i] > yVal)
                                {
                                    yVal = ser.YValues[i];
                                    n = i;
                                }
                            if (n < 0)
                                n = 0;
                            markers[0].mode = (int)Marker.modes.Normal;
                            markers[0].freq = ser.XValues[n];
                            markers[0].value = yVal;

                            break;
                        // Max stays in effect and follows the highest point on every repaint.
                        case (int)Marker.modes.Max:
                            yVal = -300;
                            for (int i = 0; i < ser.YValues.Count; i++)
                                if (ser.YValues[i] > yVal)
                                    yVal = ser.YValues[i];
                            n = ser.YValues.IndexOf(yVal);
                            if (n < 0)
                                n = 0;
                            markers[0].freq = ser.XValues[n];
                            markers[0].value = yVal;

                            break;
                        // The move buttons set pos directly. The marker takes that index once and
                        // then returns to Normal.
                        case (int)Marker.modes.SetPos:
                            n = markers[0].pos;
                            markers[0].freq = ser.XValues[n];
                            markers[0].mode = (int)Marker.modes.Normal;
                            break;
                        // Normal snaps the stored frequency to the nearest point of trace 1, so a
                        // typed frequency lands on a real point.
                        case (int)Marker.modes.Normal:
                            n = FindNearestFreq(markers[0].freq);
                            markers[0].freq = ser.XValues[n];
                            break;
                    }
                    if (markers[0].freq < 0)
                        markers[0].freq = 0;
                    if (markers[0].freq > MaxFreq)
                        markers[0].freq = MaxFreq;

                    // Whatever the mode, the shown value is read from the series at the final
                    // index.
                    markers[0].value = ser.YValues[n];
                    markers[0].pos = n;
                    numM1Freq.Value = (decimal)(markers[0].freq);

                    g.Font.Color = Color.Yellow;
                    g.Font.Size = (int)(g.Font.Size * 1.0);

                    int txth = (int)g.TextHeight("H");
                    int txtw = (int)g.TextWidth("M1");
                    Point screenP = new Point(ser.CalcXPos(n), ser.CalcYPos(n));

                    // The readout lines start at the left edge of the plot area. M1 takes the
                    // first line, M2 the next, and the delta line the third.
                    int pos = tChart1.Axes.Left.IStartPos;
                    g.TextOut(pos, 10, "M1: " + ser.XValues[n].ToString("F3") + "Mhz  " + ser.YValues[n].ToString("F1") + "dBm");
                    g.TextOut(screenP.X - txtw / 2, screenP.Y - txth, "M1");
                    txtw = (int)g.TextWidth("x");
                    txth = (int)g.TextHeight("x");
                    g.TextOut(screenP.X - txtw / 2, screenP.Y - txth / 2, "x");

                    g.Font.Shadow.Visible = false;

                }

                // ser may have been switched to trace 2 for marker 1, so marker 2 starts again
                // from trace 1.
                if (markers[1].active)
                {
                    ser = fastLine1;
                    if (markers[1].trace == 2)
                        ser = fastLine2;
                    switch (markers[1].mode)
                    {
                        case (int)Marker.modes.Peak:
                            yVal = -300;
                            for (int i = 0; i < ser.YValues.Count; i++)
                                if (ser.YValues[i] > yVal)
                                    yVal = ser.YValues[i];
                            n = ser.YValues.IndexOf(yVal);
                            if (n < 0)
                                n = 0;
                            markers[1].mode = (int)Marker.modes.Normal;
                            markers[1].freq = ser.XValues[n];
                            markers[1].value = yVal;

                            break;
                        case (int)Marker.modes.PkRight:
                            yVal = -300;
                            n = markers[1].pos;
                            for (int i = markers[1].pos + 1; i < ser.YValues.Count; i++)
                                if (ser.YValues[i] > yVal)
                                {
                                    yVal = ser.YValues[i];
                                    n = i;
                                }
                            if (n < 0)
                                n = 0;
                            markers[1].mode = (int)Marker.modes.Normal;
                            markers[1].freq = ser.XValues[n];
                            markers[1].value = yVal;

                            break;
                        case (int)Marker.modes.PkLeft:
                            yVal = -300;
                            n = markers[1].pos;
                            for (int i = markers[1].pos - 1; i >= 0; i--)
                                if (ser.YValues[i] > yVal)
                                {
                                    yVal = ser.YValues[i];
                                    n = i;
                                }
                            if (n < 0)
                                n = 0;
                            markers[1].mode = (int)Marker.modes.Normal;
                            markers[1].freq = ser.XValues[n];
                            markers[1].value = yVal;

                            break;
                        case (int)Marker.modes.Max:
                            yVal = -300;
                            for (int i = 0; i < ser.YValues.Count; i++)
                                if (ser.YValues[i] > yVal)
                                    yVal = ser.YValues[i];
                            n = ser.YValues.IndexOf(yVal);
                            if (n < 0)
                                n = 0;
                            markers[1].freq = ser.XValues[n];
                            markers[1].value = yVal;

                            break;
                        case (int)Marker.modes.SetPos:
                            n = markers[1].pos;
                            markers[1].freq = ser.XValues[n];
                            markers[1].mode = (int)Marker.modes.Normal;
                            break;
                        case (int)Marker.modes.Normal:
                            n = FindNearestFreq(markers[1].freq);
                            markers[1].freq = ser.XValues[n];
                            break;
                    }

                    if (markers[1].freq < 0)
                        markers[1].freq = 0;
                    if (markers[1].freq > MaxFreq)
                        markers[1].freq = MaxFreq;

                    markers[1].value = ser.YValues[n];
                    markers[1].pos = n;
                    numM2Freq.Value = (decimal)(markers[1].freq);

                    g.Font.Color = Color.Yellow;
                    g.Font.Size = (int)(g.Font.Size * 1.0);


                    int pos = tChart1.Axes.Left.IStartPos;

                    int txth = (int)g.TextHeight("H");
                    int txtw = (int)g.TextWidth("M1");
                    Point screenP = new Point(ser.CalcXPos(n), ser.CalcYPos(n));

                    g.TextOut(screenP.X - txtw / 2, screenP.Y - txth, "M2");
                    g.TextOut(pos, 10 + txth, "M2: " + ser.XValues[n].ToString("F3") + "Mhz  " + ser.YValues[n].ToString("F1") + "dBm");
                    // The delta is M2 minus M1, in frequency and in dB, and is shown only when
                    // both markers are active.
                    if (markers[0].active)
                    {
                        double dfreq = (markers[1].freq - markers[0].freq);
                        double dvalue = (markers[1].value - markers[0].value);
                        g.TextOut(pos, 10 + txth * 2, "Delta: " + dfreq.ToString("F3") + "Mhz  " + dvalue.ToString("F1") + "dB");
                    }
                    txtw = (int)g.TextWidth("x");
                    txth = (int)g.TextHeight("x");
                    g.TextOut(screenP.X - txtw / 2, screenP.Y - txth / 2, "x");

                }

            }
        }

        /// <summary>
        /// Writes a CSV file with one line per point of trace 1: trace 1 frequency, trace 1
        /// amplitude and trace 2 amplitude, to three decimals. Both traces are cleared and appended
        /// together, so their counts match.
        /// </summary>
        private void ExportTraces()
        {
            saveFileDialog1.DefaultExt = "*.txt";
            saveFileDialog1.Filter = "Trace files|*.txt";

            if (saveFileDialog1.ShowDialog() != DialogResult.OK)
                return;

            if (saveFileDialog1.FileName != "")
            {
                double tmpF1, tmpA1;
                double tmpF2, tmpA2;

                System.IO.StreamWriter writer = new System.IO.StreamWriter(saveFileDialog1.OpenFile());
                writer.WriteLine("Trace1 Freq,Trace1 Amp,Trace2 Amp");
                for (int x = 0; x < fastLine1.Count; x++)
                {
                    tmpF1 = fastLine1.XValues[x];
                    tmpA1 = fastLine1.YValues[x];

                    tmpF2 = fastLine2.XValues[x];
                    tmpA2 = fastLine2.YValues[x];

                    writer.WriteLine(tmpF1.ToString("f3") + "," + tmpA1.ToString("f3") + "," + tmpA2.ToString("f3"));
                }
                writer.Close();
            }
        }

        /// <summary>
        /// Loads a tracking-mode correction from a text file with one "frequency,amplitude" line
        /// per point and builds poly from numCalPts lines. With fewer lines it returns after the
        /// partial list, leaving poly unchanged. A line without a comma makes Substring throw.
        /// Numbers are parsed with the current culture.
        /// </summary>
        private void GetTxCalFile()
        {
            openFileDialog1.Filter = "Cal files|*.cal";
            openFileDialog1.ShowDialog();
            if (openFileDialog1.FileName != "")
            {
                listBox1.Items.Clear();
                txCalPts.Clear();

                string tmps;
                string tmps1;
                int tmpi;
                double tmpd1, tmpd2;
                System.IO.StreamReader sr = new System.IO.StreamReader(openFileDialog1.OpenFile());

                for (int i = 0; i < numCalPts; i++)
                {
                    tmps = sr.ReadLine();
                    if (tmps == null)
                    {
                        sr.Close();
                        return;
                    }
                    int len = tmps.Length;
                    tmpi = tmps.IndexOf(',');
                    tmps1 = tmps.Substring(0, tmpi);
                    tmpd1 = System.Convert.ToDouble(tmps1);
                    tmps1 = tmps.Substring(tmpi + 1);
                    tmpd2 = System.Convert.ToDouble(tmps1);
                    txCalPts.Add(new Point2D(tmpd1, tmpd2));
                    listBox1.Items.Add(txCalPts[i].X.ToString() + ": " + txCalPts[i].Y.ToString());
                }
                sr.Close();
                pts = new Point2DCollection();
                for (int x = 0; x < numCalPts; x++)
                    pts.Add(txCalPts[x]);

                CubicSplineInterpolation spline = new CubicSplineInterpolation(pts);
                poly = spline.Interpolate();

            }
        }

        /// <summary>
        /// Sends gotoBL (0x91) to nrHid1.
        /// </summary>
        private void GotoBootLoader()
        {
            byte[] data2HCA = new byte[64];
            data2HCA[0] = 0x01;
            data2HCA[1] = 0x91;
            data2HCA[2] = 0;
            data2HCA[3] = 0;

            nrHid1.WriteFeature(data2HCA);
        }

        /// <summary>
        /// Draws one waterfall row from the first 256 points of trace 1. Each point becomes a
        /// 2-pixel segment whose alpha is (amplitude - WF Min) * wfGain, limited to 0..255. Example
        /// with the defaults: -80 gives 20 * 6.375, which truncates to 127. Index 1 of cbWfColor
        /// also sets red to the same value, so weak points lean green. Sweeps with fewer than 256
        /// points draw nothing.
        /// </summary>
        private void DrawWaterFall()
        {
            int lineThickness = 4;

            Pen p1 = new Pen(Color.Red, lineThickness);
            Pen p2 = new Pen(Color.Black, lineThickness);
            int ampl = 0;
            int ofs = (int)wfOffset;
            ofs+=100;

            if (fastLine1.Count < 256)
                return;

            srcG.DrawLine(p2, 0, 511, 512, 511);
            int k = 0;
            for (int i = 0; i < 256; i++)
            {
                ampl = (int)(fastLine1.YValues[i] + ofs);
                ampl = (int)(ampl * wfGain);
                if (ampl < 0)
                    ampl = 0;
                if (ampl > 255)
                    ampl = 255;
                Pen pen = new Pen(Color.FromArgb(ampl, 255, 255, 0), lineThickness);
                if (cbWfColor.SelectedIndex == 1)
                pen = new Pen(Color.FromArgb(ampl, ampl, 255, 0), lineThickness);
                srcG.DrawLine(pen, k, 511, k + 2, 511);
                k += 2;
            }
            // Copying into dstBmp and then back two pixels higher scrolls the image up by one row.
            dstG.DrawImage(srcBmp, 0, 0);
            srcG.DrawImage(dstBmp, 0, -lineThickness / 2);
            if (frm != null)
                frm.Refresh();
        }

        #region Form Events
        /// <summary>
        /// Hides the CAL tab and sets the initial control states, some of which send commands
        /// through their handlers. It then looks for devices and sends a stop.
        /// </summary>
        private void MainForm_Load(object sender, EventArgs e)
        {
            tcControls.TabPages.Remove(tabPage5);

            // With the defaults of -100 and -60, wfOffset is 0 and wfGain is 255 / 40.
            wfOffset = (-numWfMin.Value);
            wfOffset -= 100;
            decimal tmp_d1 = numWfMax.Value - numWfMin.Value;
            wfGain = (255 / tmp_d1);
            wfRange = numWfMax.Value - numWfMin.Value;
            cbWfColor.SelectedIndex = 0;

            tsDevLabel.Text = "0 Devs Detected  ";
            cbIfFreq.SelectedIndex = 0;
            markers[0].active = false;
            markers[1].active = false;

            cbDbPerDiv.SelectedIndex = 0;
            cbLnaOnOff.SelectedIndex = 0;

            // Must come before cbBwAvg is set: that handler sets setBw, after which cbBw changes
            // count as user choices.
            fillBwSelector();
            comboBoxDVGA.SelectedIndex = 3;
            comboBoxLnaGain.SelectedIndex = 4;
            comboBoxRssiTarget.SelectedIndex = 0;
            cbBwAvg.SelectedIndex = 2;
            rfBw = 0;
            SetRfBw();
            AutoDelay();
            chbTrace1.Checked = true;
            CalcCenterSpan();
            tChart1.Axes.Bottom.Automatic = false;

            startFreq = 0;
            stopFreq = MaxFreq;
            fastLine1.Clear();
            fastLine2.Clear();
            fastLine3.Clear();
            fastLine1.LinePen.Color = Color.Lime;
            fastLine2.LinePen.Color = Color.CadetBlue;
            fastLine2.Visible = false;
            fastLine3.Visible = false;
            tslNumPts.Text = (3300).ToString() + "pts";
            tslNumPts.Text += "  " + (1004.25).ToString() + "KHz/Step";

            ListDevices();
            if (devCnt > 0)
            {
                StopSweep();
            }
            StopSweep();
        }

        /// <summary>
        /// Unregisters device notifications and sends the same swpOff report as StopSweep.
        /// </summary>
        private void MainForm_FormClosing(object sender, FormClosingEventArgs e)
        {
            Win32Usb.UnregisterForUsbEvents(usb_event_handle);
            byte[] data2HCA = new byte[64];
            data2HCA[0] = 0x01;
            data2HCA[1] = 0x85;
            data2HCA[2] = 0;
            data2HCA[3] = 0;

            nrHid1.WriteFeature(data2HCA);

        }

        /// <summary>
        /// Starts one sweep unless one is already pending. isSingle is set first so that StartSweep
        /// sends the stop right after starting.
        /// </summary>
        private void bSingleSwp_Click(object sender, EventArgs e)
        {
            if (!isSingle)
            {
                if (bStart.Text == "Stop")
                {
                    bStart.Text = "Start";
                    StopSweep();
                }
                else
                {
                    isSingle = true;
                    StartSweep();
                }
            }
        }

        /// <summary>
        /// The button caption is the run state: "Start" means idle and "Stop" means running.
        /// Starting enables the span buttons and disables Single, and stopping reverses that and
        /// enables the device list again.
        /// </summary>
        private void bStart_Click(object sender, EventArgs e)
        {
            trackingGen = false;
            SetDevMode(0);
            swpStopped = false;
            if (bStart.Text == "Start")
            {
                bStart.Text = "Stop";
                bSingleSwp.Enabled = false;
                bFullSpan.Enabled = true;
                bSpanIn.Enabled = true;
                bSpanOut.Enabled = true;
                StartSweep();
            }
            else
            {
                cbDevList.Enabled = true;
                bFullSpan.Enabled = false;
                bSpanIn.Enabled = false;
                bSpanOut.Enabled = false;
                bStart.Text = "Start";
                bSingleSwp.Enabled = true;
                StopSweep();
            }
        }

        /// <summary>
        /// Applies a new start on the next restart: it syncs center and span and stops the sweep,
        /// and the end-of-sweep packet then runs StartSweep.
        /// </summary>
        private void numStart_ValueChanged(object sender, EventArgs e)
        {
            if (!swpStopped)
            {
                swpStopped = true;
                CalcCenterSpan();
                StopSweep();
            }
        }

        private void numStop_ValueChanged(object sender, EventArgs e)
        {
            if (!swpStopped)
            {
                swpStopped = true;
                CalcCenterSpan();
                StopSweep();
            }
        }

        /// <summary>
        /// A zoom while running becomes the new sweep range. The range is limited to 0..MaxFreq and
        /// rounded to 0.1 when narrower than 15, otherwise to whole units; for example,
        /// 100.37..108.92 becomes 100.4..108.9.
        /// </summary>
        private void tChart1_Zoomed(object sender, EventArgs e)
        {
            if (bStart.Text == "Stop")
            {
                if (swpStopped == false)
                {
                    double tmpStart = 0;
                    double tmpStop = 0;
                    tmpStart = tChart1.Axes.Bottom.Minimum;
                    tmpStop = tChart1.Axes.Bottom.Maximum;

                    if (tmpStart < 0)
                    {
                        tChart1.Axes.Bottom.Minimum = 0;
                        tmpStart = 0;
                    }
                    if (tmpStop > MaxFreq)
                    {
                        tChart1.Axes.Bottom.Maximum = MaxFreq;
                        tmpStop = MaxFreq;
                    }

                    double tmpDiff = tmpStop - tmpStart;
                    if (tmpDiff < 15)
                    {
                        tmpStart = System.Math.Round(tmpStart, 1);
                        tmpStop = System.Math.Round(tmpStop, 1);
                    }
                    else
                    {
                        tmpStart = System.Math.Round(tmpStart, 0);
                        tmpStop = System.Math.Round(tmpStop, 0);
                    }

                    numStart.Value = (decimal)tmpStart;
                    numStop.Value = (decimal)tmpStop;
                    CalcCenterSpan();
                    swpStopped = true;
                    StopSweep();
                }
            }
        }

        /// <summary>
        /// Applies a scrolled axis as the new range, with the same limits and rounding as a zoom.
        /// Stop is raised to at least 1 because numStop's Minimum is 1 and a lower value would
        /// throw.
        /// </summary>
        private void tChart1_Scroll(object sender, EventArgs e)
        {
            double tmpStart = 0;
            double tmpStop = 0;
            tmpStart = tChart1.Axes.Bottom.Minimum;
            tmpStop = tChart1.Axes.Bottom.Maximum;
            if (tmpStart < 0)
            {
                tChart1.Axes.Bottom.Minimum = 0;
                tmpStart = 0;
            }
            if (tmpStop > MaxFreq)
            {
                tChart1.Axes.Bottom.Maximum = MaxFreq;
                tmpStop = MaxFreq;
            }

            double tmpDiff = tmpStop - tmpStart;
            if (tmpDiff < 15)
            {
                tmpStart = System.Math.Round(tmpStart, 1);
                tmpStop = System.Math.Round(tmpStop, 1);
            }
            else
            {
                tmpStart = System.Math.Round(tmpStart, 0);
                tmpStop = System.Math.Round(tmpStop, 0);
            }
            numStart.Value = (decimal)tmpStart;
            if (tmpStop < 1)
                tmpStop = 1;
            numStop.Value = (decimal)tmpStop;
            CalcCenterSpan();
            swpStopped = true;
            StopSweep();

        }

        /// <summary>
        /// Keeps the bottom axis on the active range: the step range in tracking mode, otherwise
        /// the sweep range unless a restart is pending.
        /// </summary>
        private void timer1_Tick(object sender, EventArgs e)
        {
            if (this.InvokeRequired)
            {
                try
                {
                    this.Invoke(new EventHandler(timer1_Tick), new object[] { sender, e });
                }
                catch (Exception Ex)
                {
                    Console.WriteLine(Ex.ToString());
                }
            }

            else
            {
                if (trackingGen)
                {
                    tChart1.Axes.Bottom.Automatic = false;
                    tChart1.Axes.Bottom.Minimum = (double)numStepStart.Value;
                    tChart1.Axes.Bottom.Maximum = (double)numStepStop.Value;
                }
                else if (!swpStopped)
                {
                    tChart1.Axes.Bottom.Automatic = false;
                    tChart1.Axes.Bottom.Minimum = startFreq;
                    tChart1.Axes.Bottom.Maximum = stopFreq;
                }
            }
        }

        /// <summary>
        /// swpStopped is set before the values change, so the numStart and numStop handlers do
        /// nothing. The full range takes effect at the next restart.
        /// </summary>
        private void bFullSpan_Click(object sender, EventArgs e)
        {
            swpStopped = true;
            numStart.Value = 0;
            numStop.Value = (decimal)MaxFreq;
            StopSweep();
        }

        private void button4_Click(object sender, EventArgs e)
        {
            SendGainReg();
        }

        private void comboBoxLnaGain_SelectedIndexChanged(object sender, EventArgs e)
        {
            SendGainReg();
        }

        /// <summary>
        /// Acts only on user changes. It turns off auto bandwidth, updates the delay and restarts a
        /// running spectrum sweep with the new bandwidth.
        /// </summary>
        private void cbBw_SelectedIndexChanged(object sender, EventArgs e)
        {
            if (setBw)
            {
                bwAuto = false;
                cbBwAuto.Checked = false;
                AutoDelay();
                if (!trackingGen && (bStart.Text == "Stop"))
                {
                    swpStopped = true;
                    StartSweep();
                }
            }
        }

        /// <summary>
        /// Applies a new center: it recomputes start and stop and stops the sweep for a restart.
        /// </summary>
        private void numCenter_ValueChanged(object sender, EventArgs e)
        {
            if (!swpStopped)
            {
                swpStopped = true;
                CalcStartStop();
                StopSweep();
            }
        }

        private void numSpan_ValueChanged(object sender, EventArgs e)
        {
            if (!swpStopped)
            {
                swpStopped = true;
                CalcStartStop();
                StopSweep();
            }
        }

        /// <summary>
        /// setBw is set so later cbBw changes count as user choices. swpStopped stays set after the
        /// direct restart, so the next end-of-sweep packet starts once more and clears it.
        /// </summary>
        private void cbBwAvg_SelectedIndexChanged(object sender, EventArgs e)
        {
            setBw = true;
            if (bStart.Text == "Stop")
            {
                swpStopped = true;
                StartSweep();
            }
        }

        private void chbTrace1_CheckedChanged(object sender, EventArgs e)
        {
            if (chbTrace1.Checked)
                fastLine1.Visible = true;
            else
                fastLine1.Visible = false;
        }

        private void chbTrace2_CheckedChanged(object sender, EventArgs e)
        {
            if (chbTrace2.Checked)
                fastLine2.Visible = true;
            else
                fastLine2.Visible = false;
        }

        /// <summary>
        /// Turning auto back on restarts a running sweep so StartSweep picks the bandwidth again.
        /// </summary>
        private void cbBwAuto_CheckedChanged(object sender, EventArgs e)
        {
            if (cbBwAuto.Checked)
            {
                bwAuto = true;
                if (bStart.Text == "Stop")
                {
                    swpStopped = true;
                    StartSweep();
                }
            }
            else
                bwAuto = false;
        }

        private void chkT1MaxHold_CheckedChanged(object sender, EventArgs e)
        {
            if (chkT1MaxHold.Checked)
                T1MaxHold = true;
            else
                T1MaxHold = false;
        }

        private void chbTrace1_CheckedChanged_1(object sender, EventArgs e)
        {
            if (chbTrace1.Checked)
                fastLine1.Visible = true;
            else
                fastLine1.Visible = false;
        }

        private void chkT2MaxHold_CheckedChanged(object sender, EventArgs e)
        {
            if (chkT2MaxHold.Checked)
                T2MaxHold = true;
            else
                T2MaxHold = false;
        }

        private void chkT1View_CheckedChanged(object sender, EventArgs e)
        {
            if (chkT1View.Checked)
                T1View = true;
            else
                T1View = false;
        }

        private void chkT2View_CheckedChanged(object sender, EventArgs e)
        {
            if (chkT2View.Checked)
                T2View = true;
            else
                T2View = false;
        }

        /// <summary>
        /// Markers are drawn over the finished chart on every paint.
        /// </summary>
        private void tChart1_AfterDraw(object sender, Graphics3D g)
        {
            DrawMarker(g);
        }

        /// <summary>
        /// Restores the axis to the numeric range after a zoom is undone.
        /// </summary>
        private void tChart1_UndoneZoom(object sender, EventArgs e)
        {
            decimal tmpStart = numStart.Value;
            decimal tmpStop = numStop.Value;

            tChart1.Axes.Bottom.Minimum = (double)tmpStart;
            tChart1.Axes.Bottom.Maximum = (double)tmpStop;
        }

        /// <summary>
        /// Widens the span by 25%, up to MaxFreq. For example, 1000 becomes 1250, and 3000 becomes
        /// 3300 rather than 3750. The change is applied at the next restart.
        /// </summary>
        private void bSpanOut_Click(object sender, EventArgs e)
        {
            if (!swpStopped)
            {
                swpStopped = true;
                decimal span25 = numSpan.Value * 0.25M;
                if ((numSpan.Value + span25) > (decimal)MaxFreq)
                    numSpan.Value = (decimal)MaxFreq;
                else
                    numSpan.Value += span25;
                CalcStartStop();
                StopSweep();
            }
        }

        /// <summary>
        /// swpStopped is set first, so the numSpan assignment below does not run its handler.
        /// </summary>
        private void bSpanIn_Click(object sender, EventArgs e)
        {
            if (!swpStopped)
            {
                swpStopped = true;
                decimal span25 = numSpan.Value * 0.25M;
                // The span shrinks to 75% and stops at numSpan's minimum, below which setting it throws.
                if ((numSpan.Value - span25) < numSpan.Minimum)
                    numSpan.Value = numSpan.Minimum;
                else
                    numSpan.Value -= span25;
                CalcStartStop();
                StopSweep();
            }
        }

        private void cbLnaOnOff_SelectedIndexChanged(object sender, EventArgs e)
        {
            SetLna();
        }

        /// <summary>
        /// The selected index maps to sgDevices because both were filled in the same order.
        /// </summary>
        private void cbDevLiist_DropDownClosed(object sender, EventArgs e)
        {
            if (cbDevList.SelectedIndex < 0)
                return;
            int id = sgDevices[cbDevList.SelectedIndex].id;
            DeviceFound(id);
        }

        private void cbDevLiistTx_DropDownClosed(object sender, EventArgs e)
        {
            if (cbDevLiistTx.SelectedIndex < 0)
                return;
            int id = sgDevices[cbDevLiistTx.SelectedIndex].id;
            DeviceFoundTx(id);
        }

        /// <summary>
        /// Toggles the stepped tracking run. Starting tunes both devices to numStepStart and lets
        /// timerTx step them. swpAdd is false, so points overwrite by index and are normalised
        /// against the reference in fastLine3.
        /// </summary>
        private void bTx_Click(object sender, EventArgs e)
        {
            if (timerTx.Enabled)
            {
                timerTx.Enabled = false;
                return;
            }

            trackingGen = true;
            swpAdd = false;
            swpPt = 0;
            numCurrFreq.Value = numStepStart.Value;
            SetTxFreq();
            SetRxFreq();
            timerTx.Enabled = true;
            timer1.Enabled = true;
        }

        private void numCurrFreq_ValueChanged(object sender, EventArgs e)
        {
            SetTxFreq();
        }

        /// <summary>
        /// Advances both devices by one step per tick. The last step lands exactly on the stop
        /// value, and the tick after it ends the run. Example with start 1, stop 3300 and step 100:
        /// 1, 101, ... 3201 and then 3300, which is 34 frequencies. Changing numCurrFreq also
        /// retunes through numCurrFreq_ValueChanged_1.
        /// </summary>
        private void timerTx_Tick(object sender, EventArgs e)
        {
            double spanStart = (double)numStepStart.Value;
            double spanStop = (double)numStepStop.Value;
            double step = (double)numStep.Value;
            double currFreq = (double)numCurrFreq.Value;
            if ((currFreq + step) < spanStop)
            {
                currFreq += step;
                numCurrFreq.Value = (decimal)currFreq;
                numCenter.Value = (decimal)currFreq;
                SetTxFreq();
                SetRxFreq();
                return;
            }
            else if (currFreq != spanStop)
            {
                currFreq = spanStop;
                numCurrFreq.Value = (decimal)currFreq;
                numCenter.Value = (decimal)currFreq;
                SetTxFreq();
                SetRxFreq();
                currFreq += step;
                return;
            }
            timerTx.Enabled = false;
            timer1.Enabled = false;
            currFreq = spanStart;
            numCurrFreq.Value = (decimal)currFreq;
            numCenter.Value = (decimal)currFreq;
            // After a calibration run, trace 1 becomes the correction table for the current LNA
            // state. Each X is lowered by 1, turning 1, 101, ... 3201 into 0, 100, ... 3200, and
            // entry numCalPts - 1 is set to 3300.
            if (cal)
            {
                listBox1.Items.Clear();
                if (cbLnaOnOff.SelectedIndex == 0)
                {
                    rxCalPts.Clear();
                    for (int i = 0; i < fastLine1.Count; i++)
                    {
                        rxCalPts.Add(new Point2D(fastLine1.XValues[i] - 1, fastLine1.YValues[i]));
                        if (i == numCalPts - 1)
                            rxCalPts[i].X = 3300;
                        listBox1.Items.Add(rxCalPts[i].X.ToString("f0") + ": " + rxCalPts[i].Y.ToString("f1"));
                    }
                }
                else
                {
                    rxCalLnaOffPts.Clear();
                    for (int i = 0; i < fastLine1.Count; i++)
                    {
                        rxCalLnaOffPts.Add(new Point2D(fastLine1.XValues[i] - 1, fastLine1.YValues[i]));
                        if (i == numCalPts - 1)
                            rxCalLnaOffPts[i].X = 3300;
                        listBox1.Items.Add(rxCalLnaOffPts[i].X.ToString("f0") + ": " + rxCalLnaOffPts[i].Y.ToString("f1"));
                    }
                }
            }
        }

        /// <summary>
        /// Starts a calibration run in the stepped mode. All traces are cleared and swpAdd is set,
        /// so each step appends a new point to all three series. fastLine3 is kept as the reference
        /// but hidden. A second click while the timer runs stops it.
        /// </summary>
        private void bCal_Click(object sender, EventArgs e)
        {
            if (timerTx.Enabled)
            {
                timerTx.Enabled = false;
                return;
            }
            numRefLevel.Value = 10;
            fastLine1.Clear();
            fastLine2.Clear();
            fastLine3.Clear();
            fastLine3.Active = false;
            cal = true;
            swpAdd = true;
            trackingGen = true;
            SetDevMode(0x01);
            numCurrFreq.Value = numStepStart.Value;
            SetTxFreq();
            SetRxFreq();
            timerTx.Enabled = true;
            timer1.Enabled = true;
        }

        private void bExportData_Click(object sender, EventArgs e)
        {
            ExportTraces();
        }

        private void bTest_Click(object sender, EventArgs e)
        {
            string str = txtSwVer.Text.Substring(0, 6);
            EraseEE();
            // EEPROM byte 0 is a marker value, and bytes 1..6 hold the first six characters of the
            // text box. A shorter string throws above, before the EEPROM is erased.
            WrEEByte(0, 0xA6);
            WrEEByte(1, (byte)str[0]);
            WrEEByte(2, (byte)str[1]);
            WrEEByte(3, (byte)str[2]);
            WrEEByte(4, (byte)str[3]);
            WrEEByte(5, (byte)str[4]);
            WrEEByte(6, (byte)str[5]);
            System.Windows.Forms.MessageBox.Show("Serial Number Written!");
        }
        /// <summary>
        /// Sets the top of the amplitude axis to the reference level and the bottom 100 below it.
        /// For example, -20 shows -20 down to -120.
        /// </summary>
        private void numRefLevel_ValueChanged(object sender, EventArgs e)
        {
            tChart1.Axes.Left.Automatic = false;
            tChart1.Axes.Left.Maximum = (double)numRefLevel.Value;
            tChart1.Axes.Left.Minimum = (double)numRefLevel.Value - 100;
        }

        private void cbDbPerDiv_SelectedIndexChanged(object sender, EventArgs e)
        {
            if (cbDbPerDiv.SelectedIndex == 0)
            {
                tChart1.Axes.Left.Increment = 10;
            }
            if (cbDbPerDiv.SelectedIndex == 1)
            {
                tChart1.Axes.Left.Increment = 5;
            }
            if (cbDbPerDiv.SelectedIndex == 2)
            {
                tChart1.Axes.Left.Increment = 1;
            }
        }

        private void numDelay_ValueChanged(object sender, EventArgs e)
        {
            SetDelay();
        }

        /// <summary>
        /// A new IF offset only matters to StartSweep, so a running sweep is restarted.
        /// </summary>
        private void cbIfFreq_SelectedIndexChanged(object sender, EventArgs e)
        {
            if (bStart.Text == "Stop")
            {
                swpStopped = true;
                StartSweep();
            }
        }

        private void tsWebLink_Click(object sender, EventArgs e)
        {
            System.Diagnostics.Process.Start("IEXPLORE.EXE", tsWebLink.Tag.ToString());
        }

        /// <summary>
        /// Opens a window showing dstBmp, which DrawWaterFall updates after every sweep.
        /// </summary>
        private void bWaterFall_Click(object sender, EventArgs e)
        {
            frm = new WaterFall(ref dstBmp);
            frm.Show();
            MessageBox.Show(this, "Only valid for spans of 84MHz or less.", "A Work in Progess!");
        }

        /// <summary>
        /// Wired to WF Min. It recomputes the offset and then the gain, which depends on both
        /// limits.
        /// </summary>
        private void numWfOffset_ValueChanged(object sender, EventArgs e)
        {
            wfOffset = (-numWfMin.Value);
            wfOffset -= 100;
            numWfGain_ValueChanged(sender, e);
        }

        /// <summary>
        /// Keeps WF Max above WF Min by moving it to min + 5 when needed, so the divisor stays
        /// positive. Example: min -100 and max -60 give 255 / 40 = 6.375.
        /// </summary>
        private void numWfGain_ValueChanged(object sender, EventArgs e)
        {
            if (numWfMax.Value <= numWfMin.Value)
                numWfMax.Value = numWfMin.Value + 5;
            decimal tmp_d1 = numWfMax.Value - numWfMin.Value;
            wfGain = (255 / tmp_d1);
        }

        private void bAbout_Click(object sender, EventArgs e)
        {
            AboutSYMEDOR0314 tmpFrm = new AboutSYMEDOR0314();
            tmpFrm.ShowDialog(this);
        }

        /// <summary>
        /// Wheel up widens the span and wheel down narrows it.
        /// </summary>
        private void tChart1_MouseWheel(object sender, MouseEventArgs e)
        {
            if (e.Delta > 0)
                bSpanOut_Click(sender, e);
            else
                bSpanIn_Click(sender, e);
        }

        /// <summary>
        /// Turning a marker on puts it in Normal mode at its stored frequency.
        /// </summary>
        private void chkMarker1_CheckedChanged(object sender, EventArgs e)
        {
            if (chkMarker1.Checked)
            {
                markers[0].mode = (int)Marker.modes.Normal;
                markers[0].active = true;
            }
            else
                markers[0].active = false;
            tChart1.Refresh();
        }

        /// <summary>
        /// Checking chkMarker1 runs its handler, which sets Normal. Max is therefore assigned after
        /// it so it is not overwritten.
        /// </summary>
        private void chkM1Max_CheckedChanged(object sender, EventArgs e)
        {
            if (chkM1Max.Checked)
            {
                markers[0].active = true;
                chkMarker1.Checked = true;
                markers[0].mode = (int)Marker.modes.Max;
            }
            else
                markers[0].mode = (int)Marker.modes.Normal;
            tChart1.Refresh();
        }

        /// <summary>
        /// Both checkbox handlers set the mode, so Peak is assigned last.
        /// </summary>
        private void bM1Peak_Click(object sender, EventArgs e)
        {
            chkM1Max.Checked = false;
            chkMarker1.Checked = true;
            markers[0].active = true;
            markers[0].mode = (int)Marker.modes.Peak;
            tChart1.Refresh();
        }

        private void chkMarker2_CheckedChanged(object sender, EventArgs e)
        {
            if (chkMarker2.Checked)
            {
                markers[1].mode = (int)Marker.modes.Normal;
                markers[1].active = true;
            }
            else
                markers[1].active = false;
            tChart1.Refresh();
        }

        private void chkM2Max_CheckedChanged(object sender, EventArgs e)
        {
            if (chkM2Max.Checked)
            {
                markers[1].active = true;
                chkMarker2.Checked = true;
                markers[1].mode = (int)Marker.modes.Max;
            }
            else
                markers[1].mode = (int)Marker.modes.Normal;
            tChart1.Refresh();
        }

        private void bM2Peak_Click(object sender, EventArgs e)
        {
            chkMarker2.Checked = true;
            markers[1].active = true;
            chkM2Max.Checked = false;
            markers[1].mode = (int)Marker.modes.Peak;
            tChart1.Refresh();
        }

        /// <summary>
        /// Clearing Max first matters because its handler would otherwise leave the marker in
        /// Normal mode after this.
        /// </summary>
        private void bM1PeakRight_Click(object sender, EventArgs e)
        {
            chkM1Max.Checked = false;
            markers[0].mode = (int)Marker.modes.PkRight;
            tChart1.Refresh();
        }

        private void bM1PeakLeft_Click(object sender, EventArgs e)
        {
            chkM1Max.Checked = false;
            markers[0].mode = (int)Marker.modes.PkLeft;
            tChart1.Refresh();
        }

        /// <summary>
        /// Enter (0x0d) moves the marker to the typed frequency. DrawMarker then snaps it to the
        /// nearest point.
        /// </summary>
        private void numM1Freq_KeyPress(object sender, KeyPressEventArgs e)
        {
            if (e.KeyChar == 0x0d)
            {
                markers[0].freq = (double)numM1Freq.Value;
                markers[0].mode = (int)Marker.modes.Normal;
                tChart1.Refresh();
            }
        }

        /// <summary>
        /// Moves one point left, not below index 0. DrawMarker applies the index through SetPos
        /// mode.
        /// </summary>
        private void bM1MoveLeft_MouseDown(object sender, MouseEventArgs e)
        {
            int tmpPos = markers[0].pos;
            tmpPos--;
            if (tmpPos < 0)
                tmpPos = 0;
            markers[0].pos = tmpPos;
            markers[0].mode = (int)Marker.modes.SetPos;
            chkM1Max.Checked = false;
            tChart1.Refresh();
        }

        /// <summary>
        /// Moves one point right, limited to the last index of trace 1.
        /// </summary>
        private void bM1MoveRight_MouseDown(object sender, MouseEventArgs e)
        {
            int tmpPos = markers[0].pos;
            tmpPos++;
            if (tmpPos > fastLine1.Count - 1)
                tmpPos = fastLine1.Count - 1;
            markers[0].pos = tmpPos;
            markers[0].mode = (int)Marker.modes.SetPos;
            chkM1Max.Checked = false;
            tChart1.Refresh();
        }

        /// <summary>
        /// Centers the range on marker 1. Assigning numCenter first lets its handler act when no
        /// restart is pending, and the calls below recompute the range and send the stop in either
        /// case.
        /// </summary>
        private void bM1Center_Click(object sender, EventArgs e)
        {
            numCenter.Value = (decimal)markers[0].freq;
            swpStopped = true;
            CalcStartStop();
            StopSweep();
        }

        private void bM2PeakLeft_Click(object sender, EventArgs e)
        {
            chkM2Max.Checked = false;
            markers[1].mode = (int)Marker.modes.PkLeft;
            tChart1.Refresh();
        }

        private void bM2PeakRight_Click(object sender, EventArgs e)
        {
            chkM2Max.Checked = false;
            markers[1].mode = (int)Marker.modes.PkRight;
            tChart1.Refresh();
        }

        private void numM2Freq_KeyPress(object sender, KeyPressEventArgs e)
        {
            if (e.KeyChar == 0x0d)
            {
                markers[1].freq = (double)numM2Freq.Value;
                markers[1].mode = (int)Marker.modes.Normal;
                tChart1.Refresh();
            }
        }

        private void bM2MoveLeft_MouseDown(object sender, MouseEventArgs e)
        {
            int tmpPos = markers[1].pos;
            tmpPos--;
            if (tmpPos < 0)
                tmpPos = 0;
            markers[1].pos = tmpPos;
            markers[1].mode = (int)Marker.modes.SetPos;
            chkM2Max.Checked = false;
            tChart1.Refresh();
        }

        private void bM2MoveRight_MouseDown(object sender, MouseEventArgs e)
        {
            int tmpPos = markers[1].pos;
            tmpPos++;
            if (tmpPos > fastLine1.Count - 1)
                tmpPos = fastLine1.Count - 1;
            markers[1].pos = tmpPos;
            markers[1].mode = (int)Marker.modes.SetPos;
            chkM2Max.Checked = false;
            tChart1.Refresh();
        }

        private void bM2Center_Click(object sender, EventArgs e)
        {
            numCenter.Value = (decimal)markers[1].freq;
            swpStopped = true;
            CalcStartStop();
            StopSweep();
        }

        /// <summary>
        /// Selects the trace the marker reads. The paired radio buttons set the same field.
        /// </summary>
        private void radM1T1_CheckedChanged(object sender, EventArgs e)
        {
            if (radM1T1.Checked)
                markers[0].trace = 1;
            else
                markers[0].trace = 2;
        }

        private void radM1T2_CheckedChanged(object sender, EventArgs e)
        {
            if (radM1T2.Checked)
                markers[0].trace = 2;
            else
                markers[0].trace = 1;
        }

        private void radM2T1_CheckedChanged(object sender, EventArgs e)
        {
            if (radM2T1.Checked)
                markers[1].trace = 1;
            else
                markers[1].trace = 2;
        }

        private void radM2T2_CheckedChanged(object sender, EventArgs e)
        {
            if (radM2T2.Checked)
                markers[1].trace = 2;
            else
                markers[1].trace = 1;
        }

        private void bEraseCal_Click(object sender, EventArgs e)
        {
            EraseCal();
        }

        /// <summary>
        /// Erases the correction memory, then writes both receiver tables in the layout
        /// ReadDeviceCal reads. Amplitudes are stored in tenths, truncated toward zero, so -5.07 is
        /// stored as -50. Both lists need at least numCalPts entries.
        /// </summary>
        private void bWriteCal_Click(object sender, EventArgs e)
        {
            ushort tmpi;
            short tmps;
            ushort tmpc = 0;
            EraseCal();
            for (int x = 0; x < numCalPts; x++)
            {
                tmpi = (ushort)rxCalPts[x].X;
                tmps = (short)(rxCalPts[x].Y * 10);
                WrCalByte(tmpc++, (byte)(tmpi >> 8));
                WrCalByte(tmpc++, (byte)(tmpi));
                WrCalByte(tmpc++, (byte)(tmps >> 8));
                WrCalByte(tmpc++, (byte)(tmps));
            }

            for (int x = 0; x < numCalPts; x++)
            {
                tmpi = (ushort)rxCalLnaOffPts[x].X;
                tmps = (short)(rxCalLnaOffPts[x].Y * 10);
                WrCalByte(tmpc++, (byte)(tmpi >> 8));
                WrCalByte(tmpc++, (byte)(tmpi));
                WrCalByte(tmpc++, (byte)(tmps >> 8));
                WrCalByte(tmpc++, (byte)(tmps));
            }
            System.Windows.Forms.MessageBox.Show("Cal Write Complete!");
        }

        private void bReadCal_Click(object sender, EventArgs e)
        {
            ReadDeviceCal();
        }

        private void bReadTxCalFile_Click(object sender, EventArgs e)
        {
            GetTxCalFile();
        }

        /// <summary>
        /// Writes the tracking-mode table to nrHid2 in the same 4-byte layout, after erasing it.
        /// </summary>
        private void bSaveTxDevCal_Click(object sender, EventArgs e)
        {
            ushort tmpi;
            short tmps;
            ushort tmpc = 0;
            EraseTxCal();
            for (int x = 0; x < numCalPts; x++)
            {
                tmpi = (ushort)txCalPts[x].X;
                tmps = (short)(txCalPts[x].Y * 10);
                WrTxCalByte(tmpc++, (byte)(tmpi >> 8));
                WrTxCalByte(tmpc++, (byte)(tmpi));
                WrTxCalByte(tmpc++, (byte)(tmps >> 8));
                WrTxCalByte(tmpc++, (byte)(tmps));
            }

        }

        private void bReadTxCal_Click(object sender, EventArgs e)
        {
            ReadTxCal();
        }

        private void numCurrFreq_ValueChanged_1(object sender, EventArgs e)
        {
            SetTxFreq();
        }

        /// <summary>
        /// Sets the step period of the tracking run in milliseconds.
        /// </summary>
        private void numTxtimer_ValueChanged(object sender, EventArgs e)
        {
            timerTx.Interval = (int)numTxtimer.Value;
        }

        #endregion

        #region Defines

        /// <summary>
        /// Command codes sent in byte 1 of feature reports. The helpers above write them as
        /// literals, for example swpOff 0x85 in StopSweep and setMode 0x88 in SetDevMode.
        /// </summary>
        enum deviceCmds
        {
            isCaled = 0x80,
            getSN = 0x81,
            getGainChange = 0x82,
            getGain = 0x83,
            getLoss = 0x84,
            swpOff = 0x85,
            setSN = 0x86,
            storeCal = 0x87,
            setMode = 0x88,
            setRfBw=0x89,
            wrCalByte = 0x8a,
            rdCalByte = 0x8b,
            eraseCal = 0x8c,
            wrEEByte = 0x8d,
            rdEEByte = 0x8e,
            eraseEE = 0x8f,
            getSwVer = 0x90,
            gotoBL=0x91
        }

        private const Byte MODESPEC = 0, MODEDET = 1, MODETX = 2;

        /// <summary>
        /// Marker state used by DrawMarker. mode holds a modes value cast to int, pos is a point
        /// index into the selected series, and trace is 1 or 2.
        /// </summary>
        class Marker
        {
            public bool active = false;
            public bool selected = false;
            public int mode = 0;

            public double freq;
            public double value;
            public int pos;
            public int trace = 1;
            public enum modes { Normal, Max, Peak, Hold, PkLeft, PkRight, SetPos };

        }

        /// <summary>
        /// Pairs an HID enumeration index with the device's serial number.
        /// </summary>
        class SG2714
        {
            public int id;
            public string sn;
        }

        #endregion
    }
}
