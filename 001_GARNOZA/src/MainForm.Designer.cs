namespace GARNOZA
{
    partial class MainForm
    {
        /// <summary>
        /// Required designer variable.
        /// </summary>
        private System.ComponentModel.IContainer components = null;
        private DrateNix.nrCommLib.Hid.NrHid nrHid1;
        private System.Windows.Forms.ComboBox cbDevList;
        private System.Windows.Forms.Button bFullSpan;
        private System.Windows.Forms.TabControl tcControls;
        private System.Windows.Forms.TabPage tabPage1;
        private System.Windows.Forms.NumericUpDown numStop;
        private System.Windows.Forms.NumericUpDown numStart;
        private System.Windows.Forms.TabPage tabPage2;
        private System.Windows.Forms.Button bStart;
        private System.Windows.Forms.Button bSingleSwp;
        private Steema.TeeChart.TChart tChart1;
        private Steema.TeeChart.Styles.FastLine fastLine1;
        private System.Windows.Forms.TabPage tabPage3;
        private System.Windows.Forms.Timer timer1;
        private System.Windows.Forms.Button button4;
        private System.Windows.Forms.ComboBox cbBw;
        private System.Windows.Forms.ComboBox comboBoxRssiTarget;
        private System.Windows.Forms.Label label5;
        private System.Windows.Forms.Label label6;
        private System.Windows.Forms.ComboBox comboBoxLnaGain;
        private System.Windows.Forms.ComboBox cbBwAvg;
        private System.Windows.Forms.ComboBox comboBoxDVGA;
        private System.Windows.Forms.Label label7;
        private System.Windows.Forms.Label label12;
        private System.Windows.Forms.NumericUpDown numSpan;
        private System.Windows.Forms.NumericUpDown numCenter;
        private Steema.TeeChart.Styles.FastLine fastLine2;
        private System.Windows.Forms.TabPage tabPage4;
        private System.Windows.Forms.CheckBox chbTrace2;
        private System.Windows.Forms.CheckBox cbBwAuto;
        private System.Windows.Forms.GroupBox gbTrace1;
        private System.Windows.Forms.CheckBox chbTrace1;
        private System.Windows.Forms.CheckBox chkT1MaxHold;
        private System.Windows.Forms.CheckBox chkT1View;
        private System.Windows.Forms.GroupBox gbTrace2;
        private System.Windows.Forms.CheckBox chkT2View;
        private System.Windows.Forms.CheckBox chkT2MaxHold;
        private System.Windows.Forms.Button bExportData;
        private System.Windows.Forms.GroupBox groupBox1;
        private System.Windows.Forms.GroupBox groupBox2;
        private System.Windows.Forms.CheckBox chkMarker1;
        private System.Windows.Forms.CheckBox chkM1Max;
        private System.Windows.Forms.Button bM1Peak;
        private System.Windows.Forms.Button bM2Peak;
        private System.Windows.Forms.CheckBox chkM2Max;
        private System.Windows.Forms.CheckBox chkMarker2;
        private System.Windows.Forms.RadioButton radM1T2;
        private System.Windows.Forms.RadioButton radM1T1;
        private System.Windows.Forms.GroupBox groupBox4;
        private System.Windows.Forms.RadioButton radM2T1;
        private System.Windows.Forms.RadioButton radM2T2;
        private System.Windows.Forms.Button bM1PeakRight;
        private System.Windows.Forms.Button bM1PeakLeft;
        private System.Windows.Forms.Button bM2PeakRight;
        private System.Windows.Forms.Button bM2PeakLeft;
        private System.Windows.Forms.Label label1;
        private System.Windows.Forms.NumericUpDown numM1Freq;
        private RepeatButton bM1MoveLeft;
        private RepeatButton bM1MoveRight;
        private System.Windows.Forms.Button bM1Center;
        private RepeatButton bM2MoveRight;
        private RepeatButton bM2MoveLeft;
        private System.Windows.Forms.NumericUpDown numM2Freq;
        private System.Windows.Forms.Label label2;
        private System.Windows.Forms.Button bM2Center;
        private System.Windows.Forms.Button bSpanOut;
        private System.Windows.Forms.Button bSpanIn;
        private System.Windows.Forms.GroupBox groupBox3;
        private System.Windows.Forms.ComboBox cbLnaOnOff;
        private System.Windows.Forms.Label label8;
        private System.Windows.Forms.Label label9;
        private System.Windows.Forms.Label label4;
        private System.Windows.Forms.Label label3;
        private System.Windows.Forms.GroupBox groupBox6;
        private System.Windows.Forms.GroupBox groupBox5;
        private DrateNix.nrCommLib.Hid.NrHid nrHid2;
        private System.Windows.Forms.ComboBox cbDevLiistTx;
        private System.Windows.Forms.Button bTx;
        private System.Windows.Forms.Timer timerTx;
        private System.Windows.Forms.Button bCal;
        private Steema.TeeChart.Styles.FastLine fastLine3;
        private System.Windows.Forms.SaveFileDialog saveFileDialog1;
        private System.Windows.Forms.CheckBox cbTxCal;
        private System.Windows.Forms.Button bTest;
        private System.Windows.Forms.TabPage tabPage5;
        private System.Windows.Forms.ListBox listBox1;
        private System.Windows.Forms.Button bReadCal;
        private System.Windows.Forms.Button bWriteCal;
        private System.Windows.Forms.Button bEraseCal;
        private System.Windows.Forms.TextBox txtSwVer;
        private System.Windows.Forms.Button bReadTxCalFile;
        private System.Windows.Forms.OpenFileDialog openFileDialog1;
        private System.Windows.Forms.Button bSaveTxDevCal;
        private System.Windows.Forms.Button bReadTxCal;
        private System.Windows.Forms.NumericUpDown numStepStop;
        private System.Windows.Forms.Label label11;
        private System.Windows.Forms.Label label10;
        private System.Windows.Forms.NumericUpDown numStepStart;
        private System.Windows.Forms.NumericUpDown numStep;
        private System.Windows.Forms.Label label13;
        private System.Windows.Forms.NumericUpDown numCurrFreq;
        private System.Windows.Forms.NumericUpDown numTxtimer;
        private System.Windows.Forms.NumericUpDown numRefLevel;
        private System.Windows.Forms.Label label14;
        private System.Windows.Forms.StatusStrip statusStrip1;
        private System.Windows.Forms.ToolStripStatusLabel tslNumPts;
        private System.Windows.Forms.ToolStripStatusLabel tsDevLabel;
        private System.Windows.Forms.ComboBox cbDbPerDiv;
        private System.Windows.Forms.Label label15;
        private System.Windows.Forms.NumericUpDown numDelay;
        private System.Windows.Forms.Label label16;
        private System.Windows.Forms.ComboBox cbIfFreq;
        private System.Windows.Forms.ToolStripStatusLabel tsWebLink;
        private System.Windows.Forms.Button bWaterFall;
        private System.Windows.Forms.Label label18;
        private System.Windows.Forms.NumericUpDown numWfMax;
        private System.Windows.Forms.Label label17;
        private System.Windows.Forms.NumericUpDown numWfMin;
        private System.Windows.Forms.ComboBox cbWfColor;
        private System.Windows.Forms.GroupBox groupBox7;
        private System.Windows.Forms.Button bAbout;
        private System.Windows.Forms.CheckBox cbStepAuto;

        /// <summary>
        /// Clean up any resources being used.
        /// </summary>
        /// <param name="disposing">true if managed resources should be disposed; otherwise, false.</param>
        protected override void Dispose(bool disposing)
        {
            if (disposing && (components != null))
            {
                components.Dispose();
            }
            base.Dispose(disposing);
        }

        #region Windows Form Designer generated code

        /// <summary>
        /// Required method for Designer support - do not modify
        /// the contents of this method with the code editor.
        /// </summary>
        private void InitializeComponent()
        {
			this.components = new System.ComponentModel.Container();
			System.ComponentModel.ComponentResourceManager resources = new System.ComponentModel.ComponentResourceManager(typeof(MainForm));
			this.nrHid1 = new DrateNix.nrCommLib.Hid.NrHid();
			this.cbDevList = new System.Windows.Forms.ComboBox();
			this.bFullSpan = new System.Windows.Forms.Button();
			this.tcControls = new System.Windows.Forms.TabControl();
			this.tabPage1 = new System.Windows.Forms.TabPage();
			this.groupBox7 = new System.Windows.Forms.GroupBox();
			this.cbWfColor = new System.Windows.Forms.ComboBox();
			this.label18 = new System.Windows.Forms.Label();
			this.numWfMax = new System.Windows.Forms.NumericUpDown();
			this.label17 = new System.Windows.Forms.Label();
			this.numWfMin = new System.Windows.Forms.NumericUpDown();
			this.bWaterFall = new System.Windows.Forms.Button();
			this.cbDbPerDiv = new System.Windows.Forms.ComboBox();
			this.numRefLevel = new System.Windows.Forms.NumericUpDown();
			this.label14 = new System.Windows.Forms.Label();
			this.groupBox6 = new System.Windows.Forms.GroupBox();
			this.numCenter = new System.Windows.Forms.NumericUpDown();
			this.numSpan = new System.Windows.Forms.NumericUpDown();
			this.label8 = new System.Windows.Forms.Label();
			this.label9 = new System.Windows.Forms.Label();
			this.groupBox5 = new System.Windows.Forms.GroupBox();
			this.label3 = new System.Windows.Forms.Label();
			this.numStart = new System.Windows.Forms.NumericUpDown();
			this.numStop = new System.Windows.Forms.NumericUpDown();
			this.label4 = new System.Windows.Forms.Label();
			this.tabPage3 = new System.Windows.Forms.TabPage();
			this.label16 = new System.Windows.Forms.Label();
			this.cbIfFreq = new System.Windows.Forms.ComboBox();
			this.numDelay = new System.Windows.Forms.NumericUpDown();
			this.label15 = new System.Windows.Forms.Label();
			this.cbBwAuto = new System.Windows.Forms.CheckBox();
			this.button4 = new System.Windows.Forms.Button();
			this.cbBw = new System.Windows.Forms.ComboBox();
			this.comboBoxRssiTarget = new System.Windows.Forms.ComboBox();
			this.label5 = new System.Windows.Forms.Label();
			this.label6 = new System.Windows.Forms.Label();
			this.comboBoxLnaGain = new System.Windows.Forms.ComboBox();
			this.cbBwAvg = new System.Windows.Forms.ComboBox();
			this.comboBoxDVGA = new System.Windows.Forms.ComboBox();
			this.label7 = new System.Windows.Forms.Label();
			this.label12 = new System.Windows.Forms.Label();
			this.tabPage4 = new System.Windows.Forms.TabPage();
			this.bExportData = new System.Windows.Forms.Button();
			this.gbTrace2 = new System.Windows.Forms.GroupBox();
			this.chkT2View = new System.Windows.Forms.CheckBox();
			this.chkT2MaxHold = new System.Windows.Forms.CheckBox();
			this.chbTrace2 = new System.Windows.Forms.CheckBox();
			this.gbTrace1 = new System.Windows.Forms.GroupBox();
			this.chkT1View = new System.Windows.Forms.CheckBox();
			this.chkT1MaxHold = new System.Windows.Forms.CheckBox();
			this.chbTrace1 = new System.Windows.Forms.CheckBox();
			this.tabPage2 = new System.Windows.Forms.TabPage();
			this.groupBox4 = new System.Windows.Forms.GroupBox();
			this.radM2T1 = new System.Windows.Forms.RadioButton();
			this.radM2T2 = new System.Windows.Forms.RadioButton();
			this.groupBox3 = new System.Windows.Forms.GroupBox();
			this.radM1T1 = new System.Windows.Forms.RadioButton();
			this.radM1T2 = new System.Windows.Forms.RadioButton();
			this.groupBox1 = new System.Windows.Forms.GroupBox();
			this.bM2Center = new System.Windows.Forms.Button();
			this.numM2Freq = new System.Windows.Forms.NumericUpDown();
			this.label2 = new System.Windows.Forms.Label();
			this.bM2PeakRight = new System.Windows.Forms.Button();
			this.bM2PeakLeft = new System.Windows.Forms.Button();
			this.bM2Peak = new System.Windows.Forms.Button();
			this.chkM2Max = new System.Windows.Forms.CheckBox();
			this.chkMarker2 = new System.Windows.Forms.CheckBox();
			this.groupBox2 = new System.Windows.Forms.GroupBox();
			this.bM1Center = new System.Windows.Forms.Button();
			this.numM1Freq = new System.Windows.Forms.NumericUpDown();
			this.label1 = new System.Windows.Forms.Label();
			this.bM1PeakRight = new System.Windows.Forms.Button();
			this.bM1PeakLeft = new System.Windows.Forms.Button();
			this.bM1Peak = new System.Windows.Forms.Button();
			this.chkM1Max = new System.Windows.Forms.CheckBox();
			this.chkMarker1 = new System.Windows.Forms.CheckBox();
			this.tabPage5 = new System.Windows.Forms.TabPage();
			this.numTxtimer = new System.Windows.Forms.NumericUpDown();
			this.numStep = new System.Windows.Forms.NumericUpDown();
			this.label13 = new System.Windows.Forms.Label();
			this.numCurrFreq = new System.Windows.Forms.NumericUpDown();
			this.numStepStop = new System.Windows.Forms.NumericUpDown();
			this.label11 = new System.Windows.Forms.Label();
			this.label10 = new System.Windows.Forms.Label();
			this.numStepStart = new System.Windows.Forms.NumericUpDown();
			this.cbTxCal = new System.Windows.Forms.CheckBox();
			this.bTx = new System.Windows.Forms.Button();
			this.bReadTxCal = new System.Windows.Forms.Button();
			this.bCal = new System.Windows.Forms.Button();
			this.bSaveTxDevCal = new System.Windows.Forms.Button();
			this.cbDevLiistTx = new System.Windows.Forms.ComboBox();
			this.bReadTxCalFile = new System.Windows.Forms.Button();
			this.txtSwVer = new System.Windows.Forms.TextBox();
			this.bEraseCal = new System.Windows.Forms.Button();
			this.bReadCal = new System.Windows.Forms.Button();
			this.bWriteCal = new System.Windows.Forms.Button();
			this.listBox1 = new System.Windows.Forms.ListBox();
			this.bTest = new System.Windows.Forms.Button();
			this.bStart = new System.Windows.Forms.Button();
			this.bSingleSwp = new System.Windows.Forms.Button();
			this.tChart1 = new Steema.TeeChart.TChart();
			this.timer1 = new System.Windows.Forms.Timer(this.components);
			this.bSpanOut = new System.Windows.Forms.Button();
			this.bSpanIn = new System.Windows.Forms.Button();
			this.cbLnaOnOff = new System.Windows.Forms.ComboBox();
			this.nrHid2 = new DrateNix.nrCommLib.Hid.NrHid();
			this.timerTx = new System.Windows.Forms.Timer(this.components);
			this.saveFileDialog1 = new System.Windows.Forms.SaveFileDialog();
			this.openFileDialog1 = new System.Windows.Forms.OpenFileDialog();
			this.statusStrip1 = new System.Windows.Forms.StatusStrip();
			this.tsDevLabel = new System.Windows.Forms.ToolStripStatusLabel();
			this.tslNumPts = new System.Windows.Forms.ToolStripStatusLabel();
			this.tsWebLink = new System.Windows.Forms.ToolStripStatusLabel();
			this.bAbout = new System.Windows.Forms.Button();
			this.cbStepAuto = new System.Windows.Forms.CheckBox();
			this.fastLine2 = new Steema.TeeChart.Styles.FastLine();
			this.fastLine1 = new Steema.TeeChart.Styles.FastLine();
			this.fastLine3 = new Steema.TeeChart.Styles.FastLine();
			this.bM2MoveRight = new GARNOZA.RepeatButton();
			this.bM2MoveLeft = new GARNOZA.RepeatButton();
			this.bM1MoveRight = new GARNOZA.RepeatButton();
			this.bM1MoveLeft = new GARNOZA.RepeatButton();
			this.tcControls.SuspendLayout();
			this.tabPage1.SuspendLayout();
			this.groupBox7.SuspendLayout();
			((System.ComponentModel.ISupportInitialize)(this.numWfMax)).BeginInit();
			((System.ComponentModel.ISupportInitialize)(this.numWfMin)).BeginInit();
			((System.ComponentModel.ISupportInitialize)(this.numRefLevel)).BeginInit();
			this.groupBox6.SuspendLayout();
			((System.ComponentModel.ISupportInitialize)(this.numCenter)).BeginInit();
			((System.ComponentModel.ISupportInitialize)(this.numSpan)).BeginInit();
			this.groupBox5.SuspendLayout();
			((System.ComponentModel.ISupportInitialize)(this.numStart)).BeginInit();
			((System.ComponentModel.ISupportInitialize)(this.numStop)).BeginInit();
			this.tabPage3.SuspendLayout();
			((System.ComponentModel.ISupportInitialize)(this.numDelay)).BeginInit();
			this.tabPage4.SuspendLayout();
			this.gbTrace2.SuspendLayout();
			this.gbTrace1.SuspendLayout();
			this.tabPage2.SuspendLayout();
			this.groupBox4.SuspendLayout();
			this.groupBox3.SuspendLayout();
			this.groupBox1.SuspendLayout();
			((System.ComponentModel.ISupportInitialize)(this.numM2Freq)).BeginInit();
			this.groupBox2.SuspendLayout();
			((System.ComponentModel.ISupportInitialize)(this.numM1Freq)).BeginInit();
			this.tabPage5.SuspendLayout();
			((System.ComponentModel.ISupportInitialize)(this.numTxtimer)).BeginInit();
			((System.ComponentModel.ISupportInitialize)(this.numStep)).BeginInit();
			((System.ComponentModel.ISupportInitialize)(this.numCurrFreq)).BeginInit();
			((System.ComponentModel.ISupportInitialize)(this.numStepStop)).BeginInit();
			((System.ComponentModel.ISupportInitialize)(this.numStepStart)).BeginInit();
			this.statusStrip1.SuspendLayout();
			this.SuspendLayout();
			// 
			// nrHid1
			// 
			this.nrHid1.Active = false;
			this.nrHid1.DataProcessor = null;
			this.nrHid1.DeviceIndex = -1;
			this.nrHid1.EnumFullMode = true;
			this.nrHid1.Log = null;
			this.nrHid1.MonitorThreadMode = DrateNix.nrCommLib.DataMonitorMode.CallOutPollRead;
			this.nrHid1.Priority = System.Threading.ThreadPriority.AboveNormal;
			this.nrHid1.SharedMode = false;
			this.nrHid1.Terminal = null;
			this.nrHid1.UseMainThread = false;
			this.nrHid1.OnDataReceived += new DrateNix.nrCommLib.DataEventHandler(this.nrHid1_OnDataReceived);
			// 
			// cbDevList
			// 
			this.cbDevList.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Right)));
			this.cbDevList.DropDownStyle = System.Windows.Forms.ComboBoxStyle.DropDownList;
			this.cbDevList.FormattingEnabled = true;
			this.cbDevList.Location = new System.Drawing.Point(736, 12);
			this.cbDevList.Name = "cbDevList";
			this.cbDevList.Size = new System.Drawing.Size(63, 21);
			this.cbDevList.TabIndex = 5;
			this.cbDevList.DropDownClosed += new System.EventHandler(this.cbDevLiist_DropDownClosed);
			// 
			// bFullSpan
			// 
			this.bFullSpan.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Right)));
			this.bFullSpan.Enabled = false;
			this.bFullSpan.Location = new System.Drawing.Point(577, 410);
			this.bFullSpan.Name = "bFullSpan";
			this.bFullSpan.Size = new System.Drawing.Size(75, 23);
			this.bFullSpan.TabIndex = 11;
			this.bFullSpan.Text = "Full Span";
			this.bFullSpan.UseVisualStyleBackColor = true;
			this.bFullSpan.Click += new System.EventHandler(this.bFullSpan_Click);
			// 
			// tcControls
			// 
			this.tcControls.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Right)));
			this.tcControls.Controls.Add(this.tabPage1);
			this.tcControls.Controls.Add(this.tabPage3);
			this.tcControls.Controls.Add(this.tabPage4);
			this.tcControls.Controls.Add(this.tabPage2);
			this.tcControls.Controls.Add(this.tabPage5);
			this.tcControls.Location = new System.Drawing.Point(565, 39);
			this.tcControls.Name = "tcControls";
			this.tcControls.SelectedIndex = 0;
			this.tcControls.Size = new System.Drawing.Size(234, 336);
			this.tcControls.TabIndex = 10;
			// 
			// tabPage1
			// 
			this.tabPage1.BackColor = System.Drawing.Color.LightGray;
			this.tabPage1.Controls.Add(this.groupBox7);
			this.tabPage1.Controls.Add(this.cbDbPerDiv);
			this.tabPage1.Controls.Add(this.numRefLevel);
			this.tabPage1.Controls.Add(this.label14);
			this.tabPage1.Controls.Add(this.groupBox6);
			this.tabPage1.Controls.Add(this.groupBox5);
			this.tabPage1.Location = new System.Drawing.Point(4, 22);
			this.tabPage1.Name = "tabPage1";
			this.tabPage1.Padding = new System.Windows.Forms.Padding(3);
			this.tabPage1.Size = new System.Drawing.Size(226, 310);
			this.tabPage1.TabIndex = 0;
			this.tabPage1.Text = "Frequency";
			// 
			// groupBox7
			// 
			this.groupBox7.Controls.Add(this.cbWfColor);
			this.groupBox7.Controls.Add(this.label18);
			this.groupBox7.Controls.Add(this.numWfMax);
			this.groupBox7.Controls.Add(this.label17);
			this.groupBox7.Controls.Add(this.numWfMin);
			this.groupBox7.Controls.Add(this.bWaterFall);
			this.groupBox7.Location = new System.Drawing.Point(6, 214);
			this.groupBox7.Name = "groupBox7";
			this.groupBox7.Size = new System.Drawing.Size(214, 90);
			this.groupBox7.TabIndex = 21;
			this.groupBox7.TabStop = false;
			// 
			// cbWfColor
			// 
			this.cbWfColor.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Right)));
			this.cbWfColor.DropDownStyle = System.Windows.Forms.ComboBoxStyle.DropDownList;
			this.cbWfColor.FormattingEnabled = true;
			this.cbWfColor.Items.AddRange(new object[] {
            "Y",
            "Y & G"});
			this.cbWfColor.Location = new System.Drawing.Point(126, 19);
			this.cbWfColor.Name = "cbWfColor";
			this.cbWfColor.Size = new System.Drawing.Size(55, 21);
			this.cbWfColor.TabIndex = 20;
			// 
			// label18
			// 
			this.label18.AutoSize = true;
			this.label18.Location = new System.Drawing.Point(127, 45);
			this.label18.Name = "label18";
			this.label18.Size = new System.Drawing.Size(47, 13);
			this.label18.TabIndex = 19;
			this.label18.Text = "WF Max";
			// 
			// numWfMax
			// 
			this.numWfMax.DecimalPlaces = 1;
			this.numWfMax.Increment = new decimal(new int[] {
            5,
            0,
            0,
            0});
			this.numWfMax.Location = new System.Drawing.Point(122, 61);
			this.numWfMax.Maximum = new decimal(new int[] {
            120,
            0,
            0,
            0});
			this.numWfMax.Minimum = new decimal(new int[] {
            120,
            0,
            0,
            -2147483648});
			this.numWfMax.Name = "numWfMax";
			this.numWfMax.Size = new System.Drawing.Size(58, 20);
			this.numWfMax.TabIndex = 18;
			this.numWfMax.TextAlign = System.Windows.Forms.HorizontalAlignment.Right;
			this.numWfMax.Value = new decimal(new int[] {
            60,
            0,
            0,
            -2147483648});
			this.numWfMax.ValueChanged += new System.EventHandler(this.numWfGain_ValueChanged);
			// 
			// label17
			// 
			this.label17.AutoSize = true;
			this.label17.Location = new System.Drawing.Point(34, 45);
			this.label17.Name = "label17";
			this.label17.Size = new System.Drawing.Size(44, 13);
			this.label17.TabIndex = 17;
			this.label17.Text = "WF Min";
			// 
			// numWfMin
			// 
			this.numWfMin.DecimalPlaces = 1;
			this.numWfMin.Increment = new decimal(new int[] {
            5,
            0,
            0,
            0});
			this.numWfMin.Location = new System.Drawing.Point(32, 61);
			this.numWfMin.Maximum = new decimal(new int[] {
            120,
            0,
            0,
            0});
			this.numWfMin.Minimum = new decimal(new int[] {
            120,
            0,
            0,
            -2147483648});
			this.numWfMin.Name = "numWfMin";
			this.numWfMin.Size = new System.Drawing.Size(59, 20);
			this.numWfMin.TabIndex = 16;
			this.numWfMin.TextAlign = System.Windows.Forms.HorizontalAlignment.Right;
			this.numWfMin.Value = new decimal(new int[] {
            100,
            0,
            0,
            -2147483648});
			this.numWfMin.ValueChanged += new System.EventHandler(this.numWfOffset_ValueChanged);
			// 
			// bWaterFall
			// 
			this.bWaterFall.Location = new System.Drawing.Point(32, 19);
			this.bWaterFall.Name = "bWaterFall";
			this.bWaterFall.Size = new System.Drawing.Size(75, 23);
			this.bWaterFall.TabIndex = 15;
			this.bWaterFall.Text = "Water Fall";
			this.bWaterFall.UseVisualStyleBackColor = true;
			this.bWaterFall.Click += new System.EventHandler(this.bWaterFall_Click);
			// 
			// cbDbPerDiv
			// 
			this.cbDbPerDiv.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Right)));
			this.cbDbPerDiv.DropDownStyle = System.Windows.Forms.ComboBoxStyle.DropDownList;
			this.cbDbPerDiv.FormattingEnabled = true;
			this.cbDbPerDiv.Items.AddRange(new object[] {
            "10 dB/Div",
            "5 dB/Div",
            "1 dB/Div"});
			this.cbDbPerDiv.Location = new System.Drawing.Point(112, 187);
			this.cbDbPerDiv.Name = "cbDbPerDiv";
			this.cbDbPerDiv.Size = new System.Drawing.Size(71, 21);
			this.cbDbPerDiv.TabIndex = 14;
			this.cbDbPerDiv.SelectedIndexChanged += new System.EventHandler(this.cbDbPerDiv_SelectedIndexChanged);
			// 
			// numRefLevel
			// 
			this.numRefLevel.DecimalPlaces = 1;
			this.numRefLevel.Increment = new decimal(new int[] {
            10,
            0,
            0,
            0});
			this.numRefLevel.Location = new System.Drawing.Point(44, 188);
			this.numRefLevel.Maximum = new decimal(new int[] {
            120,
            0,
            0,
            0});
			this.numRefLevel.Minimum = new decimal(new int[] {
            120,
            0,
            0,
            -2147483648});
			this.numRefLevel.Name = "numRefLevel";
			this.numRefLevel.Size = new System.Drawing.Size(62, 20);
			this.numRefLevel.TabIndex = 12;
			this.numRefLevel.TextAlign = System.Windows.Forms.HorizontalAlignment.Right;
			this.numRefLevel.Value = new decimal(new int[] {
            20,
            0,
            0,
            -2147483648});
			this.numRefLevel.ValueChanged += new System.EventHandler(this.numRefLevel_ValueChanged);
			// 
			// label14
			// 
			this.label14.AutoSize = true;
			this.label14.Location = new System.Drawing.Point(46, 172);
			this.label14.Name = "label14";
			this.label14.Size = new System.Drawing.Size(53, 13);
			this.label14.TabIndex = 13;
			this.label14.Text = "Ref Level";
			// 
			// groupBox6
			// 
			this.groupBox6.Controls.Add(this.numCenter);
			this.groupBox6.Controls.Add(this.numSpan);
			this.groupBox6.Controls.Add(this.label8);
			this.groupBox6.Controls.Add(this.label9);
			this.groupBox6.Location = new System.Drawing.Point(6, 92);
			this.groupBox6.Name = "groupBox6";
			this.groupBox6.Size = new System.Drawing.Size(214, 77);
			this.groupBox6.TabIndex = 11;
			this.groupBox6.TabStop = false;
			// 
			// numCenter
			// 
			this.numCenter.DecimalPlaces = 3;
			this.numCenter.Location = new System.Drawing.Point(30, 36);
			this.numCenter.Maximum = new decimal(new int[] {
            3300,
            0,
            0,
            0});
			this.numCenter.Name = "numCenter";
			this.numCenter.Size = new System.Drawing.Size(71, 20);
			this.numCenter.TabIndex = 4;
			this.numCenter.TextAlign = System.Windows.Forms.HorizontalAlignment.Right;
			this.numCenter.Value = new decimal(new int[] {
            1650,
            0,
            0,
            0});
			this.numCenter.ValueChanged += new System.EventHandler(this.numCenter_ValueChanged);
			// 
			// numSpan
			// 
			this.numSpan.DecimalPlaces = 3;
			this.numSpan.Location = new System.Drawing.Point(113, 36);
			this.numSpan.Maximum = new decimal(new int[] {
            3300,
            0,
            0,
            0});
			this.numSpan.Minimum = new decimal(new int[] {
            325,
            0,
            0,
            327680});
			this.numSpan.Name = "numSpan";
			this.numSpan.Size = new System.Drawing.Size(71, 20);
			this.numSpan.TabIndex = 5;
			this.numSpan.TextAlign = System.Windows.Forms.HorizontalAlignment.Right;
			this.numSpan.Value = new decimal(new int[] {
            3300,
            0,
            0,
            0});
			this.numSpan.ValueChanged += new System.EventHandler(this.numSpan_ValueChanged);
			// 
			// label8
			// 
			this.label8.AutoSize = true;
			this.label8.Location = new System.Drawing.Point(132, 20);
			this.label8.Name = "label8";
			this.label8.Size = new System.Drawing.Size(32, 13);
			this.label8.TabIndex = 9;
			this.label8.Text = "Span";
			// 
			// label9
			// 
			this.label9.AutoSize = true;
			this.label9.Location = new System.Drawing.Point(46, 20);
			this.label9.Name = "label9";
			this.label9.Size = new System.Drawing.Size(38, 13);
			this.label9.TabIndex = 8;
			this.label9.Text = "Center";
			// 
			// groupBox5
			// 
			this.groupBox5.Controls.Add(this.label3);
			this.groupBox5.Controls.Add(this.numStart);
			this.groupBox5.Controls.Add(this.numStop);
			this.groupBox5.Controls.Add(this.label4);
			this.groupBox5.Location = new System.Drawing.Point(6, 9);
			this.groupBox5.Name = "groupBox5";
			this.groupBox5.Size = new System.Drawing.Size(214, 77);
			this.groupBox5.TabIndex = 10;
			this.groupBox5.TabStop = false;
			// 
			// label3
			// 
			this.label3.AutoSize = true;
			this.label3.Location = new System.Drawing.Point(49, 20);
			this.label3.Name = "label3";
			this.label3.Size = new System.Drawing.Size(29, 13);
			this.label3.TabIndex = 6;
			this.label3.Text = "Start";
			// 
			// numStart
			// 
			this.numStart.DecimalPlaces = 3;
			this.numStart.Location = new System.Drawing.Point(28, 36);
			this.numStart.Maximum = new decimal(new int[] {
            3300,
            0,
            0,
            0});
			this.numStart.Name = "numStart";
			this.numStart.Size = new System.Drawing.Size(71, 20);
			this.numStart.TabIndex = 0;
			this.numStart.TextAlign = System.Windows.Forms.HorizontalAlignment.Right;
			this.numStart.ValueChanged += new System.EventHandler(this.numStart_ValueChanged);
			// 
			// numStop
			// 
			this.numStop.DecimalPlaces = 3;
			this.numStop.Location = new System.Drawing.Point(115, 36);
			this.numStop.Maximum = new decimal(new int[] {
            3300,
            0,
            0,
            0});
			this.numStop.Minimum = new decimal(new int[] {
            1,
            0,
            0,
            0});
			this.numStop.Name = "numStop";
			this.numStop.Size = new System.Drawing.Size(71, 20);
			this.numStop.TabIndex = 1;
			this.numStop.TextAlign = System.Windows.Forms.HorizontalAlignment.Right;
			this.numStop.Value = new decimal(new int[] {
            3300,
            0,
            0,
            0});
			this.numStop.ValueChanged += new System.EventHandler(this.numStop_ValueChanged);
			// 
			// label4
			// 
			this.label4.AutoSize = true;
			this.label4.Location = new System.Drawing.Point(136, 20);
			this.label4.Name = "label4";
			this.label4.Size = new System.Drawing.Size(29, 13);
			this.label4.TabIndex = 7;
			this.label4.Text = "Stop";
			// 
			// tabPage3
			// 
			this.tabPage3.BackColor = System.Drawing.Color.LightGray;
			this.tabPage3.Controls.Add(this.cbStepAuto);
			this.tabPage3.Controls.Add(this.label16);
			this.tabPage3.Controls.Add(this.cbIfFreq);
			this.tabPage3.Controls.Add(this.numDelay);
			this.tabPage3.Controls.Add(this.label15);
			this.tabPage3.Controls.Add(this.cbBwAuto);
			this.tabPage3.Controls.Add(this.button4);
			this.tabPage3.Controls.Add(this.cbBw);
			this.tabPage3.Controls.Add(this.comboBoxRssiTarget);
			this.tabPage3.Controls.Add(this.label5);
			this.tabPage3.Controls.Add(this.label6);
			this.tabPage3.Controls.Add(this.comboBoxLnaGain);
			this.tabPage3.Controls.Add(this.cbBwAvg);
			this.tabPage3.Controls.Add(this.comboBoxDVGA);
			this.tabPage3.Controls.Add(this.label7);
			this.tabPage3.Controls.Add(this.label12);
			this.tabPage3.Location = new System.Drawing.Point(4, 22);
			this.tabPage3.Name = "tabPage3";
			this.tabPage3.Padding = new System.Windows.Forms.Padding(3);
			this.tabPage3.Size = new System.Drawing.Size(226, 310);
			this.tabPage3.TabIndex = 2;
			this.tabPage3.Text = "BW";
			// 
			// label16
			// 
			this.label16.AutoSize = true;
			this.label16.Location = new System.Drawing.Point(93, 198);
			this.label16.Name = "label16";
			this.label16.Size = new System.Drawing.Size(40, 13);
			this.label16.TabIndex = 169;
			this.label16.Text = "IF Freq";
			// 
			// cbIfFreq
			// 
			this.cbIfFreq.DropDownStyle = System.Windows.Forms.ComboBoxStyle.DropDownList;
			this.cbIfFreq.FormattingEnabled = true;
			this.cbIfFreq.Items.AddRange(new object[] {
            "2550 Mhz",
            "2600 Mhz"});
			this.cbIfFreq.Location = new System.Drawing.Point(78, 214);
			this.cbIfFreq.Name = "cbIfFreq";
			this.cbIfFreq.Size = new System.Drawing.Size(70, 21);
			this.cbIfFreq.TabIndex = 168;
			this.cbIfFreq.SelectedIndexChanged += new System.EventHandler(this.cbIfFreq_SelectedIndexChanged);
			// 
			// numDelay
			// 
			this.numDelay.Increment = new decimal(new int[] {
            50,
            0,
            0,
            0});
			this.numDelay.Location = new System.Drawing.Point(85, 72);
			this.numDelay.Maximum = new decimal(new int[] {
            10000,
            0,
            0,
            0});
			this.numDelay.Name = "numDelay";
			this.numDelay.Size = new System.Drawing.Size(66, 20);
			this.numDelay.TabIndex = 167;
			this.numDelay.TextAlign = System.Windows.Forms.HorizontalAlignment.Right;
			this.numDelay.Value = new decimal(new int[] {
            100,
            0,
            0,
            0});
			this.numDelay.ValueChanged += new System.EventHandler(this.numDelay_ValueChanged);
			// 
			// label15
			// 
			this.label15.AutoSize = true;
			this.label15.Location = new System.Drawing.Point(93, 148);
			this.label15.Name = "label15";
			this.label15.Size = new System.Drawing.Size(41, 13);
			this.label15.TabIndex = 166;
			this.label15.Text = "IF Gain";
			// 
			// cbBwAuto
			// 
			this.cbBwAuto.AutoSize = true;
			this.cbBwAuto.Checked = true;
			this.cbBwAuto.CheckState = System.Windows.Forms.CheckState.Checked;
			this.cbBwAuto.Location = new System.Drawing.Point(85, 98);
			this.cbBwAuto.Name = "cbBwAuto";
			this.cbBwAuto.Size = new System.Drawing.Size(69, 17);
			this.cbBwAuto.TabIndex = 165;
			this.cbBwAuto.Text = "BW Auto";
			this.cbBwAuto.UseVisualStyleBackColor = true;
			this.cbBwAuto.CheckedChanged += new System.EventHandler(this.cbBwAuto_CheckedChanged);
			// 
			// button4
			// 
			this.button4.Location = new System.Drawing.Point(14, 284);
			this.button4.Name = "button4";
			this.button4.Size = new System.Drawing.Size(95, 23);
			this.button4.TabIndex = 164;
			this.button4.Text = "Write Gain Reg";
			this.button4.UseVisualStyleBackColor = true;
			this.button4.Visible = false;
			this.button4.Click += new System.EventHandler(this.button4_Click);
			// 
			// cbBw
			// 
			this.cbBw.DropDownStyle = System.Windows.Forms.ComboBoxStyle.DropDownList;
			this.cbBw.FormattingEnabled = true;
			this.cbBw.Location = new System.Drawing.Point(84, 18);
			this.cbBw.Name = "cbBw";
			this.cbBw.Size = new System.Drawing.Size(67, 21);
			this.cbBw.TabIndex = 153;
			this.cbBw.SelectedIndexChanged += new System.EventHandler(this.cbBw_SelectedIndexChanged);
			// 
			// comboBoxRssiTarget
			// 
			this.comboBoxRssiTarget.DropDownStyle = System.Windows.Forms.ComboBoxStyle.DropDownList;
			this.comboBoxRssiTarget.FormattingEnabled = true;
			this.comboBoxRssiTarget.Items.AddRange(new object[] {
            "24",
            "27",
            "30",
            "33",
            "36",
            "38",
            "40",
            "42"});
			this.comboBoxRssiTarget.Location = new System.Drawing.Point(14, 257);
			this.comboBoxRssiTarget.Name = "comboBoxRssiTarget";
			this.comboBoxRssiTarget.Size = new System.Drawing.Size(75, 21);
			this.comboBoxRssiTarget.TabIndex = 162;
			this.comboBoxRssiTarget.Visible = false;
			// 
			// label5
			// 
			this.label5.AutoSize = true;
			this.label5.Location = new System.Drawing.Point(31, 21);
			this.label5.Name = "label5";
			this.label5.Size = new System.Drawing.Size(47, 13);
			this.label5.TabIndex = 151;
			this.label5.Text = "Res BW";
			// 
			// label6
			// 
			this.label6.AutoSize = true;
			this.label6.Location = new System.Drawing.Point(31, 47);
			this.label6.Name = "label6";
			this.label6.Size = new System.Drawing.Size(47, 13);
			this.label6.TabIndex = 152;
			this.label6.Text = "BW Avg";
			// 
			// comboBoxLnaGain
			// 
			this.comboBoxLnaGain.DropDownStyle = System.Windows.Forms.ComboBoxStyle.DropDownList;
			this.comboBoxLnaGain.FormattingEnabled = true;
			this.comboBoxLnaGain.Items.AddRange(new object[] {
            "Max",
            "-2.6",
            "-6.1",
            "-7.4",
            "-9.2",
            "-11.5",
            "-14.6",
            "-17.1"});
			this.comboBoxLnaGain.Location = new System.Drawing.Point(84, 164);
			this.comboBoxLnaGain.Name = "comboBoxLnaGain";
			this.comboBoxLnaGain.Size = new System.Drawing.Size(58, 21);
			this.comboBoxLnaGain.TabIndex = 160;
			this.comboBoxLnaGain.SelectedIndexChanged += new System.EventHandler(this.comboBoxLnaGain_SelectedIndexChanged);
			// 
			// cbBwAvg
			// 
			this.cbBwAvg.DropDownStyle = System.Windows.Forms.ComboBoxStyle.DropDownList;
			this.cbBwAvg.FormattingEnabled = true;
			this.cbBwAvg.Items.AddRange(new object[] {
            "8",
            "16",
            "32",
            "64"});
			this.cbBwAvg.Location = new System.Drawing.Point(84, 45);
			this.cbBwAvg.Name = "cbBwAvg";
			this.cbBwAvg.Size = new System.Drawing.Size(67, 21);
			this.cbBwAvg.TabIndex = 154;
			this.cbBwAvg.SelectedIndexChanged += new System.EventHandler(this.cbBwAvg_SelectedIndexChanged);
			// 
			// comboBoxDVGA
			// 
			this.comboBoxDVGA.DropDownStyle = System.Windows.Forms.ComboBoxStyle.DropDownList;
			this.comboBoxDVGA.FormattingEnabled = true;
			this.comboBoxDVGA.Items.AddRange(new object[] {
            "All",
            "Don\'t use highest.",
            "Don\'t use 2 highest.",
            "Don\'t use 3 highest."});
			this.comboBoxDVGA.Location = new System.Drawing.Point(92, 257);
			this.comboBoxDVGA.Name = "comboBoxDVGA";
			this.comboBoxDVGA.Size = new System.Drawing.Size(128, 21);
			this.comboBoxDVGA.TabIndex = 158;
			this.comboBoxDVGA.Visible = false;
			// 
			// label7
			// 
			this.label7.AutoSize = true;
			this.label7.Location = new System.Drawing.Point(158, 21);
			this.label7.Name = "label7";
			this.label7.Size = new System.Drawing.Size(26, 13);
			this.label7.TabIndex = 155;
			this.label7.Text = "kHz";
			// 
			// label12
			// 
			this.label12.AutoSize = true;
			this.label12.Location = new System.Drawing.Point(19, 75);
			this.label12.Name = "label12";
			this.label12.Size = new System.Drawing.Size(59, 13);
			this.label12.TabIndex = 156;
			this.label12.Text = "Step Delay";
			// 
			// tabPage4
			// 
			this.tabPage4.BackColor = System.Drawing.Color.LightGray;
			this.tabPage4.Controls.Add(this.bExportData);
			this.tabPage4.Controls.Add(this.gbTrace2);
			this.tabPage4.Controls.Add(this.gbTrace1);
			this.tabPage4.Location = new System.Drawing.Point(4, 22);
			this.tabPage4.Name = "tabPage4";
			this.tabPage4.Padding = new System.Windows.Forms.Padding(3);
			this.tabPage4.Size = new System.Drawing.Size(226, 310);
			this.tabPage4.TabIndex = 3;
			this.tabPage4.Text = "Trace";
			// 
			// bExportData
			// 
			this.bExportData.Location = new System.Drawing.Point(67, 154);
			this.bExportData.Name = "bExportData";
			this.bExportData.Size = new System.Drawing.Size(75, 23);
			this.bExportData.TabIndex = 6;
			this.bExportData.Text = "Export Data";
			this.bExportData.UseVisualStyleBackColor = true;
			this.bExportData.Click += new System.EventHandler(this.bExportData_Click);
			// 
			// gbTrace2
			// 
			this.gbTrace2.Controls.Add(this.chkT2View);
			this.gbTrace2.Controls.Add(this.chkT2MaxHold);
			this.gbTrace2.Controls.Add(this.chbTrace2);
			this.gbTrace2.Location = new System.Drawing.Point(107, 9);
			this.gbTrace2.Name = "gbTrace2";
			this.gbTrace2.Size = new System.Drawing.Size(90, 87);
			this.gbTrace2.TabIndex = 5;
			this.gbTrace2.TabStop = false;
			this.gbTrace2.Text = "Trace 2";
			// 
			// chkT2View
			// 
			this.chkT2View.AutoSize = true;
			this.chkT2View.Location = new System.Drawing.Point(6, 65);
			this.chkT2View.Name = "chkT2View";
			this.chkT2View.Size = new System.Drawing.Size(49, 17);
			this.chkT2View.TabIndex = 4;
			this.chkT2View.Text = "View";
			this.chkT2View.UseVisualStyleBackColor = true;
			this.chkT2View.CheckedChanged += new System.EventHandler(this.chkT2View_CheckedChanged);
			// 
			// chkT2MaxHold
			// 
			this.chkT2MaxHold.AutoSize = true;
			this.chkT2MaxHold.Location = new System.Drawing.Point(6, 42);
			this.chkT2MaxHold.Name = "chkT2MaxHold";
			this.chkT2MaxHold.Size = new System.Drawing.Size(68, 17);
			this.chkT2MaxHold.TabIndex = 3;
			this.chkT2MaxHold.Text = "MaxHold";
			this.chkT2MaxHold.UseVisualStyleBackColor = true;
			this.chkT2MaxHold.CheckedChanged += new System.EventHandler(this.chkT2MaxHold_CheckedChanged);
			// 
			// chbTrace2
			// 
			this.chbTrace2.AutoSize = true;
			this.chbTrace2.Location = new System.Drawing.Point(6, 19);
			this.chbTrace2.Name = "chbTrace2";
			this.chbTrace2.Size = new System.Drawing.Size(65, 17);
			this.chbTrace2.TabIndex = 2;
			this.chbTrace2.Text = "Enabled";
			this.chbTrace2.UseVisualStyleBackColor = true;
			this.chbTrace2.CheckedChanged += new System.EventHandler(this.chbTrace2_CheckedChanged);
			// 
			// gbTrace1
			// 
			this.gbTrace1.Controls.Add(this.chkT1View);
			this.gbTrace1.Controls.Add(this.chkT1MaxHold);
			this.gbTrace1.Controls.Add(this.chbTrace1);
			this.gbTrace1.Location = new System.Drawing.Point(11, 9);
			this.gbTrace1.Name = "gbTrace1";
			this.gbTrace1.Size = new System.Drawing.Size(90, 87);
			this.gbTrace1.TabIndex = 3;
			this.gbTrace1.TabStop = false;
			this.gbTrace1.Text = "Trace 1";
			// 
			// chkT1View
			// 
			this.chkT1View.AutoSize = true;
			this.chkT1View.Location = new System.Drawing.Point(6, 65);
			this.chkT1View.Name = "chkT1View";
			this.chkT1View.Size = new System.Drawing.Size(49, 17);
			this.chkT1View.TabIndex = 4;
			this.chkT1View.Text = "View";
			this.chkT1View.UseVisualStyleBackColor = true;
			this.chkT1View.CheckedChanged += new System.EventHandler(this.chkT1View_CheckedChanged);
			// 
			// chkT1MaxHold
			// 
			this.chkT1MaxHold.AutoSize = true;
			this.chkT1MaxHold.Location = new System.Drawing.Point(6, 42);
			this.chkT1MaxHold.Name = "chkT1MaxHold";
			this.chkT1MaxHold.Size = new System.Drawing.Size(68, 17);
			this.chkT1MaxHold.TabIndex = 3;
			this.chkT1MaxHold.Text = "MaxHold";
			this.chkT1MaxHold.UseVisualStyleBackColor = true;
			this.chkT1MaxHold.CheckedChanged += new System.EventHandler(this.chkT1MaxHold_CheckedChanged);
			// 
			// chbTrace1
			// 
			this.chbTrace1.AutoSize = true;
			this.chbTrace1.Checked = true;
			this.chbTrace1.CheckState = System.Windows.Forms.CheckState.Checked;
			this.chbTrace1.Location = new System.Drawing.Point(6, 19);
			this.chbTrace1.Name = "chbTrace1";
			this.chbTrace1.Size = new System.Drawing.Size(65, 17);
			this.chbTrace1.TabIndex = 2;
			this.chbTrace1.Text = "Enabled";
			this.chbTrace1.UseVisualStyleBackColor = true;
			this.chbTrace1.CheckedChanged += new System.EventHandler(this.chbTrace1_CheckedChanged_1);
			// 
			// tabPage2
			// 
			this.tabPage2.BackColor = System.Drawing.Color.LightGray;
			this.tabPage2.Controls.Add(this.groupBox4);
			this.tabPage2.Controls.Add(this.groupBox3);
			this.tabPage2.Controls.Add(this.groupBox1);
			this.tabPage2.Controls.Add(this.groupBox2);
			this.tabPage2.Location = new System.Drawing.Point(4, 22);
			this.tabPage2.Name = "tabPage2";
			this.tabPage2.Padding = new System.Windows.Forms.Padding(3);
			this.tabPage2.Size = new System.Drawing.Size(226, 310);
			this.tabPage2.TabIndex = 1;
			this.tabPage2.Text = "Marker";
			// 
			// groupBox4
			// 
			this.groupBox4.Controls.Add(this.radM2T1);
			this.groupBox4.Controls.Add(this.radM2T2);
			this.groupBox4.Location = new System.Drawing.Point(120, 249);
			this.groupBox4.Name = "groupBox4";
			this.groupBox4.Size = new System.Drawing.Size(100, 55);
			this.groupBox4.TabIndex = 14;
			this.groupBox4.TabStop = false;
			// 
			// radM2T1
			// 
			this.radM2T1.AutoSize = true;
			this.radM2T1.Checked = true;
			this.radM2T1.Location = new System.Drawing.Point(6, 10);
			this.radM2T1.Name = "radM2T1";
			this.radM2T1.Size = new System.Drawing.Size(62, 17);
			this.radM2T1.TabIndex = 11;
			this.radM2T1.TabStop = true;
			this.radM2T1.Text = "Trace 1";
			this.radM2T1.UseVisualStyleBackColor = true;
			this.radM2T1.CheckedChanged += new System.EventHandler(this.radM2T1_CheckedChanged);
			// 
			// radM2T2
			// 
			this.radM2T2.AutoSize = true;
			this.radM2T2.Location = new System.Drawing.Point(6, 33);
			this.radM2T2.Name = "radM2T2";
			this.radM2T2.Size = new System.Drawing.Size(62, 17);
			this.radM2T2.TabIndex = 12;
			this.radM2T2.TabStop = true;
			this.radM2T2.Text = "Trace 2";
			this.radM2T2.UseVisualStyleBackColor = true;
			this.radM2T2.CheckedChanged += new System.EventHandler(this.radM2T2_CheckedChanged);
			// 
			// groupBox3
			// 
			this.groupBox3.Controls.Add(this.radM1T1);
			this.groupBox3.Controls.Add(this.radM1T2);
			this.groupBox3.Location = new System.Drawing.Point(6, 249);
			this.groupBox3.Name = "groupBox3";
			this.groupBox3.Size = new System.Drawing.Size(100, 55);
			this.groupBox3.TabIndex = 13;
			this.groupBox3.TabStop = false;
			// 
			// radM1T1
			// 
			this.radM1T1.AutoSize = true;
			this.radM1T1.Checked = true;
			this.radM1T1.Location = new System.Drawing.Point(6, 10);
			this.radM1T1.Name = "radM1T1";
			this.radM1T1.Size = new System.Drawing.Size(62, 17);
			this.radM1T1.TabIndex = 11;
			this.radM1T1.TabStop = true;
			this.radM1T1.Text = "Trace 1";
			this.radM1T1.UseVisualStyleBackColor = true;
			this.radM1T1.CheckedChanged += new System.EventHandler(this.radM1T1_CheckedChanged);
			// 
			// radM1T2
			// 
			this.radM1T2.AutoSize = true;
			this.radM1T2.Location = new System.Drawing.Point(6, 33);
			this.radM1T2.Name = "radM1T2";
			this.radM1T2.Size = new System.Drawing.Size(62, 17);
			this.radM1T2.TabIndex = 12;
			this.radM1T2.TabStop = true;
			this.radM1T2.Text = "Trace 2";
			this.radM1T2.UseVisualStyleBackColor = true;
			this.radM1T2.CheckedChanged += new System.EventHandler(this.radM1T2_CheckedChanged);
			// 
			// groupBox1
			// 
			this.groupBox1.Controls.Add(this.bM2Center);
			this.groupBox1.Controls.Add(this.bM2MoveRight);
			this.groupBox1.Controls.Add(this.bM2MoveLeft);
			this.groupBox1.Controls.Add(this.numM2Freq);
			this.groupBox1.Controls.Add(this.label2);
			this.groupBox1.Controls.Add(this.bM2PeakRight);
			this.groupBox1.Controls.Add(this.bM2PeakLeft);
			this.groupBox1.Controls.Add(this.bM2Peak);
			this.groupBox1.Controls.Add(this.chkM2Max);
			this.groupBox1.Controls.Add(this.chkMarker2);
			this.groupBox1.Location = new System.Drawing.Point(120, 6);
			this.groupBox1.Name = "groupBox1";
			this.groupBox1.Size = new System.Drawing.Size(100, 237);
			this.groupBox1.TabIndex = 7;
			this.groupBox1.TabStop = false;
			this.groupBox1.Text = "Marker 2";
			// 
			// bM2Center
			// 
			this.bM2Center.Location = new System.Drawing.Point(25, 94);
			this.bM2Center.Name = "bM2Center";
			this.bM2Center.Size = new System.Drawing.Size(50, 23);
			this.bM2Center.TabIndex = 28;
			this.bM2Center.Text = "Center";
			this.bM2Center.UseVisualStyleBackColor = true;
			this.bM2Center.Click += new System.EventHandler(this.bM2Center_Click);
			// 
			// numM2Freq
			// 
			this.numM2Freq.DecimalPlaces = 3;
			this.numM2Freq.Location = new System.Drawing.Point(16, 158);
			this.numM2Freq.Maximum = new decimal(new int[] {
            3300,
            0,
            0,
            0});
			this.numM2Freq.Name = "numM2Freq";
			this.numM2Freq.Size = new System.Drawing.Size(69, 20);
			this.numM2Freq.TabIndex = 26;
			this.numM2Freq.TextAlign = System.Windows.Forms.HorizontalAlignment.Right;
			this.numM2Freq.Value = new decimal(new int[] {
            3300000,
            0,
            0,
            196608});
			this.numM2Freq.KeyPress += new System.Windows.Forms.KeyPressEventHandler(this.numM2Freq_KeyPress);
			// 
			// label2
			// 
			this.label2.AutoSize = true;
			this.label2.Location = new System.Drawing.Point(22, 142);
			this.label2.Name = "label2";
			this.label2.Size = new System.Drawing.Size(57, 13);
			this.label2.TabIndex = 25;
			this.label2.Text = "Frequency";
			// 
			// bM2PeakRight
			// 
			this.bM2PeakRight.Location = new System.Drawing.Point(75, 65);
			this.bM2PeakRight.Name = "bM2PeakRight";
			this.bM2PeakRight.Size = new System.Drawing.Size(19, 23);
			this.bM2PeakRight.TabIndex = 18;
			this.bM2PeakRight.Text = ">";
			this.bM2PeakRight.UseVisualStyleBackColor = true;
			this.bM2PeakRight.Click += new System.EventHandler(this.bM2PeakRight_Click);
			// 
			// bM2PeakLeft
			// 
			this.bM2PeakLeft.Location = new System.Drawing.Point(6, 65);
			this.bM2PeakLeft.Name = "bM2PeakLeft";
			this.bM2PeakLeft.Size = new System.Drawing.Size(19, 23);
			this.bM2PeakLeft.TabIndex = 17;
			this.bM2PeakLeft.Text = "<";
			this.bM2PeakLeft.UseVisualStyleBackColor = true;
			this.bM2PeakLeft.Click += new System.EventHandler(this.bM2PeakLeft_Click);
			// 
			// bM2Peak
			// 
			this.bM2Peak.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Right)));
			this.bM2Peak.Location = new System.Drawing.Point(25, 65);
			this.bM2Peak.Name = "bM2Peak";
			this.bM2Peak.Size = new System.Drawing.Size(50, 23);
			this.bM2Peak.TabIndex = 15;
			this.bM2Peak.Text = "Peak";
			this.bM2Peak.UseVisualStyleBackColor = true;
			this.bM2Peak.Click += new System.EventHandler(this.bM2Peak_Click);
			// 
			// chkM2Max
			// 
			this.chkM2Max.AutoSize = true;
			this.chkM2Max.Location = new System.Drawing.Point(6, 42);
			this.chkM2Max.Name = "chkM2Max";
			this.chkM2Max.Size = new System.Drawing.Size(46, 17);
			this.chkM2Max.TabIndex = 14;
			this.chkM2Max.Text = "Max";
			this.chkM2Max.UseVisualStyleBackColor = true;
			this.chkM2Max.CheckedChanged += new System.EventHandler(this.chkM2Max_CheckedChanged);
			// 
			// chkMarker2
			// 
			this.chkMarker2.AutoSize = true;
			this.chkMarker2.Location = new System.Drawing.Point(6, 19);
			this.chkMarker2.Name = "chkMarker2";
			this.chkMarker2.Size = new System.Drawing.Size(40, 17);
			this.chkMarker2.TabIndex = 11;
			this.chkMarker2.Text = "On";
			this.chkMarker2.UseVisualStyleBackColor = true;
			this.chkMarker2.CheckedChanged += new System.EventHandler(this.chkMarker2_CheckedChanged);
			// 
			// groupBox2
			// 
			this.groupBox2.Controls.Add(this.bM1Center);
			this.groupBox2.Controls.Add(this.bM1MoveRight);
			this.groupBox2.Controls.Add(this.bM1MoveLeft);
			this.groupBox2.Controls.Add(this.numM1Freq);
			this.groupBox2.Controls.Add(this.label1);
			this.groupBox2.Controls.Add(this.bM1PeakRight);
			this.groupBox2.Controls.Add(this.bM1PeakLeft);
			this.groupBox2.Controls.Add(this.bM1Peak);
			this.groupBox2.Controls.Add(this.chkM1Max);
			this.groupBox2.Controls.Add(this.chkMarker1);
			this.groupBox2.Location = new System.Drawing.Point(6, 6);
			this.groupBox2.Name = "groupBox2";
			this.groupBox2.Size = new System.Drawing.Size(100, 237);
			this.groupBox2.TabIndex = 6;
			this.groupBox2.TabStop = false;
			this.groupBox2.Text = "Marker 1";
			// 
			// bM1Center
			// 
			this.bM1Center.Location = new System.Drawing.Point(25, 94);
			this.bM1Center.Name = "bM1Center";
			this.bM1Center.Size = new System.Drawing.Size(50, 23);
			this.bM1Center.TabIndex = 24;
			this.bM1Center.Text = "Center";
			this.bM1Center.UseVisualStyleBackColor = true;
			this.bM1Center.Click += new System.EventHandler(this.bM1Center_Click);
			// 
			// numM1Freq
			// 
			this.numM1Freq.DecimalPlaces = 3;
			this.numM1Freq.Location = new System.Drawing.Point(16, 158);
			this.numM1Freq.Maximum = new decimal(new int[] {
            3300,
            0,
            0,
            0});
			this.numM1Freq.Name = "numM1Freq";
			this.numM1Freq.Size = new System.Drawing.Size(69, 20);
			this.numM1Freq.TabIndex = 22;
			this.numM1Freq.TextAlign = System.Windows.Forms.HorizontalAlignment.Right;
			this.numM1Freq.Value = new decimal(new int[] {
            3300000,
            0,
            0,
            196608});
			this.numM1Freq.KeyPress += new System.Windows.Forms.KeyPressEventHandler(this.numM1Freq_KeyPress);
			// 
			// label1
			// 
			this.label1.AutoSize = true;
			this.label1.Location = new System.Drawing.Point(22, 142);
			this.label1.Name = "label1";
			this.label1.Size = new System.Drawing.Size(57, 13);
			this.label1.TabIndex = 18;
			this.label1.Text = "Frequency";
			// 
			// bM1PeakRight
			// 
			this.bM1PeakRight.Location = new System.Drawing.Point(75, 65);
			this.bM1PeakRight.Name = "bM1PeakRight";
			this.bM1PeakRight.Size = new System.Drawing.Size(19, 23);
			this.bM1PeakRight.TabIndex = 16;
			this.bM1PeakRight.Text = ">";
			this.bM1PeakRight.UseVisualStyleBackColor = true;
			this.bM1PeakRight.Click += new System.EventHandler(this.bM1PeakRight_Click);
			// 
			// bM1PeakLeft
			// 
			this.bM1PeakLeft.Location = new System.Drawing.Point(6, 65);
			this.bM1PeakLeft.Name = "bM1PeakLeft";
			this.bM1PeakLeft.Size = new System.Drawing.Size(19, 23);
			this.bM1PeakLeft.TabIndex = 15;
			this.bM1PeakLeft.Text = "<";
			this.bM1PeakLeft.UseVisualStyleBackColor = true;
			this.bM1PeakLeft.Click += new System.EventHandler(this.bM1PeakLeft_Click);
			// 
			// bM1Peak
			// 
			this.bM1Peak.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Right)));
			this.bM1Peak.Location = new System.Drawing.Point(25, 65);
			this.bM1Peak.Name = "bM1Peak";
			this.bM1Peak.Size = new System.Drawing.Size(50, 23);
			this.bM1Peak.TabIndex = 10;
			this.bM1Peak.Text = "Peak";
			this.bM1Peak.UseVisualStyleBackColor = true;
			this.bM1Peak.Click += new System.EventHandler(this.bM1Peak_Click);
			// 
			// chkM1Max
			// 
			this.chkM1Max.AutoSize = true;
			this.chkM1Max.Location = new System.Drawing.Point(6, 42);
			this.chkM1Max.Name = "chkM1Max";
			this.chkM1Max.Size = new System.Drawing.Size(46, 17);
			this.chkM1Max.TabIndex = 5;
			this.chkM1Max.Text = "Max";
			this.chkM1Max.UseVisualStyleBackColor = true;
			this.chkM1Max.CheckedChanged += new System.EventHandler(this.chkM1Max_CheckedChanged);
			// 
			// chkMarker1
			// 
			this.chkMarker1.AutoSize = true;
			this.chkMarker1.Location = new System.Drawing.Point(6, 19);
			this.chkMarker1.Name = "chkMarker1";
			this.chkMarker1.Size = new System.Drawing.Size(40, 17);
			this.chkMarker1.TabIndex = 2;
			this.chkMarker1.Text = "On";
			this.chkMarker1.UseVisualStyleBackColor = true;
			this.chkMarker1.CheckedChanged += new System.EventHandler(this.chkMarker1_CheckedChanged);
			// 
			// tabPage5
			// 
			this.tabPage5.BackColor = System.Drawing.Color.LightGray;
			this.tabPage5.Controls.Add(this.numTxtimer);
			this.tabPage5.Controls.Add(this.numStep);
			this.tabPage5.Controls.Add(this.label13);
			this.tabPage5.Controls.Add(this.numCurrFreq);
			this.tabPage5.Controls.Add(this.numStepStop);
			this.tabPage5.Controls.Add(this.label11);
			this.tabPage5.Controls.Add(this.label10);
			this.tabPage5.Controls.Add(this.numStepStart);
			this.tabPage5.Controls.Add(this.cbTxCal);
			this.tabPage5.Controls.Add(this.bTx);
			this.tabPage5.Controls.Add(this.bReadTxCal);
			this.tabPage5.Controls.Add(this.bCal);
			this.tabPage5.Controls.Add(this.bSaveTxDevCal);
			this.tabPage5.Controls.Add(this.cbDevLiistTx);
			this.tabPage5.Controls.Add(this.bReadTxCalFile);
			this.tabPage5.Controls.Add(this.txtSwVer);
			this.tabPage5.Controls.Add(this.bEraseCal);
			this.tabPage5.Controls.Add(this.bReadCal);
			this.tabPage5.Controls.Add(this.bWriteCal);
			this.tabPage5.Controls.Add(this.listBox1);
			this.tabPage5.Controls.Add(this.bTest);
			this.tabPage5.Location = new System.Drawing.Point(4, 22);
			this.tabPage5.Name = "tabPage5";
			this.tabPage5.Padding = new System.Windows.Forms.Padding(3);
			this.tabPage5.Size = new System.Drawing.Size(226, 310);
			this.tabPage5.TabIndex = 4;
			this.tabPage5.Text = "CAL";
			// 
			// numTxtimer
			// 
			this.numTxtimer.Location = new System.Drawing.Point(167, 155);
			this.numTxtimer.Maximum = new decimal(new int[] {
            3000,
            0,
            0,
            0});
			this.numTxtimer.Name = "numTxtimer";
			this.numTxtimer.Size = new System.Drawing.Size(56, 20);
			this.numTxtimer.TabIndex = 34;
			this.numTxtimer.TextAlign = System.Windows.Forms.HorizontalAlignment.Right;
			this.numTxtimer.Value = new decimal(new int[] {
            45,
            0,
            0,
            0});
			this.numTxtimer.ValueChanged += new System.EventHandler(this.numTxtimer_ValueChanged);
			// 
			// numStep
			// 
			this.numStep.DecimalPlaces = 3;
			this.numStep.Location = new System.Drawing.Point(154, 103);
			this.numStep.Maximum = new decimal(new int[] {
            3500,
            0,
            0,
            0});
			this.numStep.Name = "numStep";
			this.numStep.Size = new System.Drawing.Size(71, 20);
			this.numStep.TabIndex = 32;
			this.numStep.TextAlign = System.Windows.Forms.HorizontalAlignment.Right;
			this.numStep.Value = new decimal(new int[] {
            100,
            0,
            0,
            0});
			// 
			// label13
			// 
			this.label13.AutoSize = true;
			this.label13.Location = new System.Drawing.Point(173, 87);
			this.label13.Name = "label13";
			this.label13.Size = new System.Drawing.Size(29, 13);
			this.label13.TabIndex = 33;
			this.label13.Text = "Step";
			// 
			// numCurrFreq
			// 
			this.numCurrFreq.DecimalPlaces = 3;
			this.numCurrFreq.Location = new System.Drawing.Point(154, 129);
			this.numCurrFreq.Maximum = new decimal(new int[] {
            3500,
            0,
            0,
            0});
			this.numCurrFreq.Name = "numCurrFreq";
			this.numCurrFreq.Size = new System.Drawing.Size(69, 20);
			this.numCurrFreq.TabIndex = 31;
			this.numCurrFreq.TextAlign = System.Windows.Forms.HorizontalAlignment.Right;
			this.numCurrFreq.Value = new decimal(new int[] {
            1650,
            0,
            0,
            0});
			this.numCurrFreq.ValueChanged += new System.EventHandler(this.numCurrFreq_ValueChanged_1);
			// 
			// numStepStop
			// 
			this.numStepStop.DecimalPlaces = 3;
			this.numStepStop.Location = new System.Drawing.Point(154, 63);
			this.numStepStop.Maximum = new decimal(new int[] {
            3500,
            0,
            0,
            0});
			this.numStepStop.Name = "numStepStop";
			this.numStepStop.Size = new System.Drawing.Size(71, 20);
			this.numStepStop.TabIndex = 29;
			this.numStepStop.TextAlign = System.Windows.Forms.HorizontalAlignment.Right;
			this.numStepStop.Value = new decimal(new int[] {
            3300,
            0,
            0,
            0});
			// 
			// label11
			// 
			this.label11.AutoSize = true;
			this.label11.Location = new System.Drawing.Point(175, 47);
			this.label11.Name = "label11";
			this.label11.Size = new System.Drawing.Size(29, 13);
			this.label11.TabIndex = 30;
			this.label11.Text = "Stop";
			// 
			// label10
			// 
			this.label10.AutoSize = true;
			this.label10.Location = new System.Drawing.Point(173, 3);
			this.label10.Name = "label10";
			this.label10.Size = new System.Drawing.Size(29, 13);
			this.label10.TabIndex = 28;
			this.label10.Text = "Start";
			// 
			// numStepStart
			// 
			this.numStepStart.DecimalPlaces = 3;
			this.numStepStart.Location = new System.Drawing.Point(152, 19);
			this.numStepStart.Maximum = new decimal(new int[] {
            3500,
            0,
            0,
            0});
			this.numStepStart.Name = "numStepStart";
			this.numStepStart.Size = new System.Drawing.Size(71, 20);
			this.numStepStart.TabIndex = 27;
			this.numStepStart.TextAlign = System.Windows.Forms.HorizontalAlignment.Right;
			this.numStepStart.Value = new decimal(new int[] {
            1,
            0,
            0,
            0});
			// 
			// cbTxCal
			// 
			this.cbTxCal.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Right)));
			this.cbTxCal.AutoSize = true;
			this.cbTxCal.Checked = true;
			this.cbTxCal.CheckState = System.Windows.Forms.CheckState.Checked;
			this.cbTxCal.Location = new System.Drawing.Point(61, 269);
			this.cbTxCal.Name = "cbTxCal";
			this.cbTxCal.Size = new System.Drawing.Size(58, 17);
			this.cbTxCal.TabIndex = 17;
			this.cbTxCal.Text = "Cal On";
			this.cbTxCal.UseVisualStyleBackColor = true;
			this.cbTxCal.Visible = false;
			// 
			// bTx
			// 
			this.bTx.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Right)));
			this.bTx.Location = new System.Drawing.Point(159, 265);
			this.bTx.Name = "bTx";
			this.bTx.Size = new System.Drawing.Size(49, 23);
			this.bTx.TabIndex = 15;
			this.bTx.Text = "Sweep";
			this.bTx.UseVisualStyleBackColor = true;
			this.bTx.Click += new System.EventHandler(this.bTx_Click);
			// 
			// bReadTxCal
			// 
			this.bReadTxCal.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Right)));
			this.bReadTxCal.Location = new System.Drawing.Point(150, 213);
			this.bReadTxCal.Name = "bReadTxCal";
			this.bReadTxCal.Size = new System.Drawing.Size(58, 34);
			this.bReadTxCal.TabIndex = 26;
			this.bReadTxCal.Text = "Read TX Cal";
			this.bReadTxCal.UseVisualStyleBackColor = true;
			this.bReadTxCal.Click += new System.EventHandler(this.bReadTxCal_Click);
			// 
			// bCal
			// 
			this.bCal.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Right)));
			this.bCal.Location = new System.Drawing.Point(17, 265);
			this.bCal.Name = "bCal";
			this.bCal.Size = new System.Drawing.Size(38, 23);
			this.bCal.TabIndex = 16;
			this.bCal.Text = "Cal";
			this.bCal.UseVisualStyleBackColor = true;
			this.bCal.Click += new System.EventHandler(this.bCal_Click);
			// 
			// bSaveTxDevCal
			// 
			this.bSaveTxDevCal.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Right)));
			this.bSaveTxDevCal.Location = new System.Drawing.Point(72, 213);
			this.bSaveTxDevCal.Name = "bSaveTxDevCal";
			this.bSaveTxDevCal.Size = new System.Drawing.Size(72, 34);
			this.bSaveTxDevCal.TabIndex = 25;
			this.bSaveTxDevCal.Text = "Save to TX devoce";
			this.bSaveTxDevCal.UseVisualStyleBackColor = true;
			this.bSaveTxDevCal.Click += new System.EventHandler(this.bSaveTxDevCal_Click);
			// 
			// cbDevLiistTx
			// 
			this.cbDevLiistTx.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Right)));
			this.cbDevLiistTx.DropDownStyle = System.Windows.Forms.ComboBoxStyle.DropDownList;
			this.cbDevLiistTx.FormattingEnabled = true;
			this.cbDevLiistTx.Location = new System.Drawing.Point(143, 183);
			this.cbDevLiistTx.Name = "cbDevLiistTx";
			this.cbDevLiistTx.Size = new System.Drawing.Size(65, 21);
			this.cbDevLiistTx.TabIndex = 12;
			this.cbDevLiistTx.DropDownClosed += new System.EventHandler(this.cbDevLiistTx_DropDownClosed);
			// 
			// bReadTxCalFile
			// 
			this.bReadTxCalFile.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Right)));
			this.bReadTxCalFile.Location = new System.Drawing.Point(8, 213);
			this.bReadTxCalFile.Name = "bReadTxCalFile";
			this.bReadTxCalFile.Size = new System.Drawing.Size(58, 34);
			this.bReadTxCalFile.TabIndex = 24;
			this.bReadTxCalFile.Text = "Read TX Cal File";
			this.bReadTxCalFile.UseVisualStyleBackColor = true;
			this.bReadTxCalFile.Click += new System.EventHandler(this.bReadTxCalFile_Click);
			// 
			// txtSwVer
			// 
			this.txtSwVer.Location = new System.Drawing.Point(72, 183);
			this.txtSwVer.Name = "txtSwVer";
			this.txtSwVer.Size = new System.Drawing.Size(47, 20);
			this.txtSwVer.TabIndex = 23;
			this.txtSwVer.Text = "010000";
			// 
			// bEraseCal
			// 
			this.bEraseCal.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Right)));
			this.bEraseCal.Location = new System.Drawing.Point(8, 76);
			this.bEraseCal.Name = "bEraseCal";
			this.bEraseCal.Size = new System.Drawing.Size(47, 23);
			this.bEraseCal.TabIndex = 22;
			this.bEraseCal.Text = "Erase";
			this.bEraseCal.UseVisualStyleBackColor = true;
			this.bEraseCal.Click += new System.EventHandler(this.bEraseCal_Click);
			// 
			// bReadCal
			// 
			this.bReadCal.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Right)));
			this.bReadCal.Location = new System.Drawing.Point(8, 47);
			this.bReadCal.Name = "bReadCal";
			this.bReadCal.Size = new System.Drawing.Size(47, 23);
			this.bReadCal.TabIndex = 21;
			this.bReadCal.Text = "Read";
			this.bReadCal.UseVisualStyleBackColor = true;
			this.bReadCal.Click += new System.EventHandler(this.bReadCal_Click);
			// 
			// bWriteCal
			// 
			this.bWriteCal.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Right)));
			this.bWriteCal.Location = new System.Drawing.Point(8, 18);
			this.bWriteCal.Name = "bWriteCal";
			this.bWriteCal.Size = new System.Drawing.Size(47, 23);
			this.bWriteCal.TabIndex = 20;
			this.bWriteCal.Text = "Write";
			this.bWriteCal.UseVisualStyleBackColor = true;
			this.bWriteCal.Click += new System.EventHandler(this.bWriteCal_Click);
			// 
			// listBox1
			// 
			this.listBox1.FormattingEnabled = true;
			this.listBox1.Location = new System.Drawing.Point(61, 18);
			this.listBox1.Name = "listBox1";
			this.listBox1.Size = new System.Drawing.Size(87, 147);
			this.listBox1.TabIndex = 19;
			// 
			// bTest
			// 
			this.bTest.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Right)));
			this.bTest.Location = new System.Drawing.Point(8, 181);
			this.bTest.Name = "bTest";
			this.bTest.Size = new System.Drawing.Size(58, 23);
			this.bTest.TabIndex = 18;
			this.bTest.Text = "Write SN";
			this.bTest.UseVisualStyleBackColor = true;
			this.bTest.Click += new System.EventHandler(this.bTest_Click);
			// 
			// bStart
			// 
			this.bStart.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Right)));
			this.bStart.Enabled = false;
			this.bStart.Location = new System.Drawing.Point(569, 381);
			this.bStart.Name = "bStart";
			this.bStart.Size = new System.Drawing.Size(44, 23);
			this.bStart.TabIndex = 9;
			this.bStart.Text = "Start";
			this.bStart.UseVisualStyleBackColor = true;
			this.bStart.Click += new System.EventHandler(this.bStart_Click);
			// 
			// bSingleSwp
			// 
			this.bSingleSwp.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Right)));
			this.bSingleSwp.Location = new System.Drawing.Point(618, 381);
			this.bSingleSwp.Name = "bSingleSwp";
			this.bSingleSwp.Size = new System.Drawing.Size(44, 23);
			this.bSingleSwp.TabIndex = 12;
			this.bSingleSwp.Text = "Single";
			this.bSingleSwp.UseVisualStyleBackColor = true;
			this.bSingleSwp.Click += new System.EventHandler(this.bSingleSwp_Click);
			// 
			// tChart1
			// 
			this.tChart1.Anchor = ((System.Windows.Forms.AnchorStyles)((((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Bottom) 
            | System.Windows.Forms.AnchorStyles.Left) 
            | System.Windows.Forms.AnchorStyles.Right)));
			// 
			// 
			// 
			this.tChart1.Aspect.ElevationFloat = 345F;
			this.tChart1.Aspect.RotationFloat = 345F;
			this.tChart1.Aspect.View3D = false;
			// 
			// Bottom Axis
			// 
			this.tChart1.Axes.Bottom.AutomaticMaximum = false;
			this.tChart1.Axes.Bottom.AutomaticMinimum = false;
			this.tChart1.Axes.Bottom.Grid.Color = System.Drawing.Color.FromArgb(((int)(((byte)(64)))), ((int)(((byte)(64)))), ((int)(((byte)(64)))));
			this.tChart1.Axes.Bottom.Grid.Style = System.Drawing.Drawing2D.DashStyle.Dash;
			this.tChart1.Axes.Bottom.Grid.ZPosition = 0D;
			this.tChart1.Axes.Bottom.Labels.Font.Brush.Color = System.Drawing.Color.FromArgb(((int)(((byte)(0)))), ((int)(((byte)(192)))), ((int)(((byte)(0)))));
			this.tChart1.Axes.Bottom.Labels.Font.Shadow.Visible = false;
			this.tChart1.Axes.Bottom.Labels.Font.Unit = System.Drawing.GraphicsUnit.World;
			this.tChart1.Axes.Bottom.Labels.Shadow.Visible = false;
			this.tChart1.Axes.Bottom.Maximum = 3300D;
			this.tChart1.Axes.Bottom.Minimum = 0D;
			this.tChart1.Axes.Bottom.MinorTickCount = 4;
			this.tChart1.Axes.Bottom.MinorTicks.Color = System.Drawing.Color.FromArgb(((int)(((byte)(64)))), ((int)(((byte)(64)))), ((int)(((byte)(64)))));
			this.tChart1.Axes.Bottom.Ticks.Color = System.Drawing.Color.FromArgb(((int)(((byte)(64)))), ((int)(((byte)(64)))), ((int)(((byte)(64)))));
			this.tChart1.Axes.Bottom.Title.Caption = "Frequency (MHz)";
			this.tChart1.Axes.Bottom.Title.Font.Brush.Color = System.Drawing.Color.FromArgb(((int)(((byte)(0)))), ((int)(((byte)(192)))), ((int)(((byte)(0)))));
			this.tChart1.Axes.Bottom.Title.Font.Shadow.Visible = false;
			this.tChart1.Axes.Bottom.Title.Font.Unit = System.Drawing.GraphicsUnit.World;
			this.tChart1.Axes.Bottom.Title.Lines = new string[] {
        "Frequency (MHz)"};
			this.tChart1.Axes.Bottom.Title.Shadow.Visible = false;
			// 
			// Depth Axis
			// 
			this.tChart1.Axes.Depth.Automatic = true;
			this.tChart1.Axes.Depth.Grid.Style = System.Drawing.Drawing2D.DashStyle.Dash;
			this.tChart1.Axes.Depth.Grid.ZPosition = 0D;
			this.tChart1.Axes.Depth.Labels.Font.Shadow.Visible = false;
			this.tChart1.Axes.Depth.Labels.Font.Unit = System.Drawing.GraphicsUnit.World;
			this.tChart1.Axes.Depth.Labels.Shadow.Visible = false;
			this.tChart1.Axes.Depth.Title.Font.Shadow.Visible = false;
			this.tChart1.Axes.Depth.Title.Font.Unit = System.Drawing.GraphicsUnit.World;
			this.tChart1.Axes.Depth.Title.Shadow.Visible = false;
			// 
			// DepthTop Axis
			// 
			this.tChart1.Axes.DepthTop.Automatic = true;
			this.tChart1.Axes.DepthTop.Grid.Style = System.Drawing.Drawing2D.DashStyle.Dash;
			this.tChart1.Axes.DepthTop.Grid.ZPosition = 0D;
			this.tChart1.Axes.DepthTop.Labels.Font.Shadow.Visible = false;
			this.tChart1.Axes.DepthTop.Labels.Font.Unit = System.Drawing.GraphicsUnit.World;
			this.tChart1.Axes.DepthTop.Labels.Shadow.Visible = false;
			this.tChart1.Axes.DepthTop.Title.Font.Shadow.Visible = false;
			this.tChart1.Axes.DepthTop.Title.Font.Unit = System.Drawing.GraphicsUnit.World;
			this.tChart1.Axes.DepthTop.Title.Shadow.Visible = false;
			// 
			// Left Axis
			// 
			this.tChart1.Axes.Left.AutomaticMaximum = false;
			this.tChart1.Axes.Left.AutomaticMinimum = false;
			this.tChart1.Axes.Left.Grid.Color = System.Drawing.Color.FromArgb(((int)(((byte)(64)))), ((int)(((byte)(64)))), ((int)(((byte)(64)))));
			this.tChart1.Axes.Left.Grid.Style = System.Drawing.Drawing2D.DashStyle.Dash;
			this.tChart1.Axes.Left.Grid.ZPosition = 0D;
			this.tChart1.Axes.Left.Increment = 10D;
			this.tChart1.Axes.Left.Labels.Font.Brush.Color = System.Drawing.Color.FromArgb(((int)(((byte)(0)))), ((int)(((byte)(192)))), ((int)(((byte)(0)))));
			this.tChart1.Axes.Left.Labels.Font.Shadow.Visible = false;
			this.tChart1.Axes.Left.Labels.Font.Unit = System.Drawing.GraphicsUnit.World;
			this.tChart1.Axes.Left.Labels.Shadow.Visible = false;
			this.tChart1.Axes.Left.Maximum = -20D;
			this.tChart1.Axes.Left.MaximumOffset = 1;
			this.tChart1.Axes.Left.Minimum = -120D;
			this.tChart1.Axes.Left.MinimumOffset = 2;
			this.tChart1.Axes.Left.MinorTickCount = 4;
			this.tChart1.Axes.Left.MinorTicks.Color = System.Drawing.Color.FromArgb(((int)(((byte)(64)))), ((int)(((byte)(64)))), ((int)(((byte)(64)))));
			this.tChart1.Axes.Left.Ticks.Color = System.Drawing.Color.FromArgb(((int)(((byte)(64)))), ((int)(((byte)(64)))), ((int)(((byte)(64)))));
			this.tChart1.Axes.Left.Title.Caption = "Amplitude (dBm)";
			this.tChart1.Axes.Left.Title.Font.Brush.Color = System.Drawing.Color.FromArgb(((int)(((byte)(0)))), ((int)(((byte)(192)))), ((int)(((byte)(0)))));
			this.tChart1.Axes.Left.Title.Font.Shadow.Visible = false;
			this.tChart1.Axes.Left.Title.Font.Unit = System.Drawing.GraphicsUnit.World;
			this.tChart1.Axes.Left.Title.Lines = new string[] {
        "Amplitude (dBm)"};
			this.tChart1.Axes.Left.Title.Shadow.Visible = false;
			// 
			// Right Axis
			// 
			this.tChart1.Axes.Right.Automatic = true;
			this.tChart1.Axes.Right.Grid.Style = System.Drawing.Drawing2D.DashStyle.Dash;
			this.tChart1.Axes.Right.Grid.ZPosition = 0D;
			this.tChart1.Axes.Right.Labels.Font.Shadow.Visible = false;
			this.tChart1.Axes.Right.Labels.Font.Unit = System.Drawing.GraphicsUnit.World;
			this.tChart1.Axes.Right.Labels.Shadow.Visible = false;
			this.tChart1.Axes.Right.Title.Font.Shadow.Visible = false;
			this.tChart1.Axes.Right.Title.Font.Unit = System.Drawing.GraphicsUnit.World;
			this.tChart1.Axes.Right.Title.Shadow.Visible = false;
			this.tChart1.Axes.Right.Visible = false;
			// 
			// Top Axis
			// 
			this.tChart1.Axes.Top.Automatic = true;
			this.tChart1.Axes.Top.Grid.Style = System.Drawing.Drawing2D.DashStyle.Dash;
			this.tChart1.Axes.Top.Grid.ZPosition = 0D;
			this.tChart1.Axes.Top.Labels.Font.Shadow.Visible = false;
			this.tChart1.Axes.Top.Labels.Font.Unit = System.Drawing.GraphicsUnit.World;
			this.tChart1.Axes.Top.Labels.Shadow.Visible = false;
			this.tChart1.Axes.Top.Title.Font.Shadow.Visible = false;
			this.tChart1.Axes.Top.Title.Font.Unit = System.Drawing.GraphicsUnit.World;
			this.tChart1.Axes.Top.Title.Shadow.Visible = false;
			// 
			// 
			// 
			this.tChart1.BackColor = System.Drawing.Color.Transparent;
			// 
			// 
			// 
			this.tChart1.Footer.Font.Shadow.Visible = false;
			this.tChart1.Footer.Font.Unit = System.Drawing.GraphicsUnit.World;
			this.tChart1.Footer.Shadow.Visible = false;
			// 
			// 
			// 
			this.tChart1.Header.Font.Brush.Color = System.Drawing.Color.FromArgb(((int)(((byte)(0)))), ((int)(((byte)(192)))), ((int)(((byte)(0)))));
			this.tChart1.Header.Font.Shadow.Visible = false;
			this.tChart1.Header.Font.Size = 9;
			this.tChart1.Header.Font.SizeFloat = 9F;
			this.tChart1.Header.Font.Unit = System.Drawing.GraphicsUnit.World;
			this.tChart1.Header.Lines = new string[] {
        "Spectrum Analyzer"};
			this.tChart1.Header.Shadow.Visible = false;
			// 
			// 
			// 
			this.tChart1.Legend.Brush.Color = System.Drawing.Color.FromArgb(((int)(((byte)(64)))), ((int)(((byte)(64)))), ((int)(((byte)(64)))));
			this.tChart1.Legend.Font.Brush.Color = System.Drawing.Color.FromArgb(((int)(((byte)(255)))), ((int)(((byte)(255)))), ((int)(((byte)(255)))));
			this.tChart1.Legend.Font.Shadow.Visible = false;
			this.tChart1.Legend.Font.Unit = System.Drawing.GraphicsUnit.World;
			// 
			// 
			// 
			this.tChart1.Legend.Symbol.Visible = false;
			// 
			// 
			// 
			this.tChart1.Legend.Title.Font.Bold = true;
			this.tChart1.Legend.Title.Font.Shadow.Visible = false;
			this.tChart1.Legend.Title.Font.Unit = System.Drawing.GraphicsUnit.World;
			this.tChart1.Legend.Title.Pen.Visible = false;
			this.tChart1.Legend.Title.Shadow.Visible = false;
			this.tChart1.Legend.Visible = false;
			this.tChart1.Location = new System.Drawing.Point(-3, -1);
			this.tChart1.Name = "tChart1";
			// 
			// 
			// 
			this.tChart1.Panel.Brush.Color = System.Drawing.Color.FromArgb(((int)(((byte)(0)))), ((int)(((byte)(0)))), ((int)(((byte)(0)))));
			this.tChart1.Panel.Shadow.Visible = false;
			this.tChart1.Series.Add(this.fastLine2);
			this.tChart1.Series.Add(this.fastLine1);
			this.tChart1.Series.Add(this.fastLine3);
			this.tChart1.Size = new System.Drawing.Size(562, 435);
			// 
			// 
			// 
			this.tChart1.SubFooter.Font.Shadow.Visible = false;
			this.tChart1.SubFooter.Font.Unit = System.Drawing.GraphicsUnit.World;
			this.tChart1.SubFooter.Shadow.Visible = false;
			// 
			// 
			// 
			this.tChart1.SubHeader.Font.Brush.Color = System.Drawing.Color.FromArgb(((int)(((byte)(0)))), ((int)(((byte)(192)))), ((int)(((byte)(0)))));
			this.tChart1.SubHeader.Font.Shadow.Visible = false;
			this.tChart1.SubHeader.Font.Unit = System.Drawing.GraphicsUnit.World;
			this.tChart1.SubHeader.Lines = new string[] {
        "RBW = "};
			this.tChart1.SubHeader.Shadow.Visible = false;
			this.tChart1.TabIndex = 13;
			// 
			// 
			// 
			this.tChart1.Walls.Back.AutoHide = false;
			this.tChart1.Walls.Back.Shadow.Visible = false;
			// 
			// 
			// 
			this.tChart1.Walls.Bottom.AutoHide = false;
			this.tChart1.Walls.Bottom.Shadow.Visible = false;
			// 
			// 
			// 
			this.tChart1.Walls.Left.AutoHide = false;
			this.tChart1.Walls.Left.Shadow.Visible = false;
			// 
			// 
			// 
			this.tChart1.Walls.Right.AutoHide = false;
			this.tChart1.Walls.Right.Shadow.Visible = false;
			this.tChart1.Scroll += new System.EventHandler(this.tChart1_Scroll);
			this.tChart1.Zoomed += new System.EventHandler(this.tChart1_Zoomed);
			this.tChart1.UndoneZoom += new System.EventHandler(this.tChart1_UndoneZoom);
			this.tChart1.AfterDraw += new Steema.TeeChart.PaintChartEventHandler(this.tChart1_AfterDraw);
			// 
			// fastLine2
			// 
			this.fastLine2.LinePen.Color = System.Drawing.Color.Red;
			this.fastLine2.Marks.Callout.ArrowHead = Steema.TeeChart.Styles.ArrowHeadStyles.None;
			this.fastLine2.Marks.Callout.ArrowHeadSize = 8;
			this.fastLine2.Marks.Callout.Brush.Color = System.Drawing.Color.Black;
			this.fastLine2.Marks.Callout.Distance = 0;
			this.fastLine2.Marks.Callout.Draw3D = false;
			this.fastLine2.Marks.Callout.Length = 10;
			this.fastLine2.Marks.Callout.Style = Steema.TeeChart.Styles.PointerStyles.Rectangle;
			this.fastLine2.Marks.Font.Shadow.Visible = false;
			this.fastLine2.Marks.Font.Unit = System.Drawing.GraphicsUnit.World;
			this.fastLine2.Title = "fastLine2";
			this.fastLine2.XValues.DataMember = "X";
			this.fastLine2.XValues.Order = Steema.TeeChart.Styles.ValueListOrder.Ascending;
			this.fastLine2.YValues.DataMember = "Y";
			// 
			// timer1
			// 
			this.timer1.Enabled = true;
			this.timer1.Tick += new System.EventHandler(this.timer1_Tick);
			// 
			// bSpanOut
			// 
			this.bSpanOut.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Right)));
			this.bSpanOut.Enabled = false;
			this.bSpanOut.Location = new System.Drawing.Point(701, 381);
			this.bSpanOut.Name = "bSpanOut";
			this.bSpanOut.Size = new System.Drawing.Size(67, 23);
			this.bSpanOut.TabIndex = 10;
			this.bSpanOut.Text = "Span Out";
			this.bSpanOut.UseVisualStyleBackColor = true;
			this.bSpanOut.Click += new System.EventHandler(this.bSpanOut_Click);
			// 
			// bSpanIn
			// 
			this.bSpanIn.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Right)));
			this.bSpanIn.Enabled = false;
			this.bSpanIn.Location = new System.Drawing.Point(701, 410);
			this.bSpanIn.Name = "bSpanIn";
			this.bSpanIn.Size = new System.Drawing.Size(67, 23);
			this.bSpanIn.TabIndex = 11;
			this.bSpanIn.Text = "Span In";
			this.bSpanIn.UseVisualStyleBackColor = true;
			this.bSpanIn.Click += new System.EventHandler(this.bSpanIn_Click);
			// 
			// cbLnaOnOff
			// 
			this.cbLnaOnOff.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Right)));
			this.cbLnaOnOff.DropDownStyle = System.Windows.Forms.ComboBoxStyle.DropDownList;
			this.cbLnaOnOff.FormattingEnabled = true;
			this.cbLnaOnOff.Items.AddRange(new object[] {
            "LNA ON",
            "LNA OFF"});
			this.cbLnaOnOff.Location = new System.Drawing.Point(565, 12);
			this.cbLnaOnOff.Name = "cbLnaOnOff";
			this.cbLnaOnOff.Size = new System.Drawing.Size(70, 21);
			this.cbLnaOnOff.TabIndex = 14;
			this.cbLnaOnOff.SelectedIndexChanged += new System.EventHandler(this.cbLnaOnOff_SelectedIndexChanged);
			// 
			// nrHid2
			// 
			this.nrHid2.Active = false;
			this.nrHid2.DataProcessor = null;
			this.nrHid2.DeviceIndex = -1;
			this.nrHid2.EnumFullMode = false;
			this.nrHid2.Log = null;
			this.nrHid2.MonitorThreadMode = DrateNix.nrCommLib.DataMonitorMode.CallOutPollRead;
			this.nrHid2.Priority = System.Threading.ThreadPriority.AboveNormal;
			this.nrHid2.SharedMode = false;
			this.nrHid2.Terminal = null;
			this.nrHid2.UseMainThread = false;
			// 
			// timerTx
			// 
			this.timerTx.Interval = 45;
			this.timerTx.Tick += new System.EventHandler(this.timerTx_Tick);
			// 
			// saveFileDialog1
			// 
			this.saveFileDialog1.Filter = "Cal files|*.txt";
			// 
			// openFileDialog1
			// 
			this.openFileDialog1.FileName = "openFileDialog1";
			// 
			// statusStrip1
			// 
			this.statusStrip1.BackColor = System.Drawing.SystemColors.ActiveBorder;
			this.statusStrip1.Items.AddRange(new System.Windows.Forms.ToolStripItem[] {
            this.tsDevLabel,
            this.tslNumPts,
            this.tsWebLink});
			this.statusStrip1.Location = new System.Drawing.Point(0, 437);
			this.statusStrip1.Name = "statusStrip1";
			this.statusStrip1.Size = new System.Drawing.Size(811, 22);
			this.statusStrip1.TabIndex = 16;
			this.statusStrip1.Text = "statusStrip1";
			// 
			// tsDevLabel
			// 
			this.tsDevLabel.Name = "tsDevLabel";
			this.tsDevLabel.Size = new System.Drawing.Size(265, 17);
			this.tsDevLabel.Spring = true;
			this.tsDevLabel.Text = "DevStatus";
			this.tsDevLabel.TextAlign = System.Drawing.ContentAlignment.MiddleLeft;
			// 
			// tslNumPts
			// 
			this.tslNumPts.Name = "tslNumPts";
			this.tslNumPts.Size = new System.Drawing.Size(265, 17);
			this.tslNumPts.Spring = true;
			this.tslNumPts.Text = "NumPts";
			// 
			// tsWebLink
			// 
			this.tsWebLink.IsLink = true;
			this.tsWebLink.Name = "tsWebLink";
			this.tsWebLink.Size = new System.Drawing.Size(265, 17);
			this.tsWebLink.Spring = true;
			this.tsWebLink.Tag = "http://www.zentrix.example";
			this.tsWebLink.Text = "www.zentrix.example";
			this.tsWebLink.TextAlign = System.Drawing.ContentAlignment.MiddleRight;
			this.tsWebLink.Click += new System.EventHandler(this.tsWebLink_Click);
			// 
			// bAbout
			// 
			this.bAbout.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Right)));
			this.bAbout.Location = new System.Drawing.Point(681, 12);
			this.bAbout.Name = "bAbout";
			this.bAbout.Size = new System.Drawing.Size(49, 21);
			this.bAbout.TabIndex = 17;
			this.bAbout.Text = "About";
			this.bAbout.UseVisualStyleBackColor = true;
			this.bAbout.Click += new System.EventHandler(this.bAbout_Click);
			// 
			// cbStepAuto
			// 
			this.cbStepAuto.AutoSize = true;
			this.cbStepAuto.Checked = true;
			this.cbStepAuto.CheckState = System.Windows.Forms.CheckState.Checked;
			this.cbStepAuto.Location = new System.Drawing.Point(84, 121);
			this.cbStepAuto.Name = "cbStepAuto";
			this.cbStepAuto.Size = new System.Drawing.Size(103, 17);
			this.cbStepAuto.TabIndex = 170;
			this.cbStepAuto.Text = "Step Delay Auto";
			this.cbStepAuto.UseVisualStyleBackColor = true;
			// 
			// fastLine1
			// 
			this.fastLine1.LinePen.Color = System.Drawing.Color.Green;
			this.fastLine1.Marks.Callout.ArrowHead = Steema.TeeChart.Styles.ArrowHeadStyles.None;
			this.fastLine1.Marks.Callout.ArrowHeadSize = 8;
			this.fastLine1.Marks.Callout.Brush.Color = System.Drawing.Color.Black;
			this.fastLine1.Marks.Callout.Distance = 0;
			this.fastLine1.Marks.Callout.Draw3D = false;
			this.fastLine1.Marks.Callout.Length = 10;
			this.fastLine1.Marks.Callout.Style = Steema.TeeChart.Styles.PointerStyles.Rectangle;
			this.fastLine1.Marks.Font.Shadow.Visible = false;
			this.fastLine1.Marks.Font.Unit = System.Drawing.GraphicsUnit.World;
			this.fastLine1.Title = "fastLine1";
			this.fastLine1.XValues.DataMember = "X";
			this.fastLine1.XValues.Order = Steema.TeeChart.Styles.ValueListOrder.Ascending;
			this.fastLine1.YValues.DataMember = "Y";
			// 
			// fastLine3
			// 
			this.fastLine3.LinePen.Color = System.Drawing.Color.Yellow;
			this.fastLine3.Marks.Callout.ArrowHead = Steema.TeeChart.Styles.ArrowHeadStyles.None;
			this.fastLine3.Marks.Callout.ArrowHeadSize = 8;
			this.fastLine3.Marks.Callout.Brush.Color = System.Drawing.Color.Black;
			this.fastLine3.Marks.Callout.Distance = 0;
			this.fastLine3.Marks.Callout.Draw3D = false;
			this.fastLine3.Marks.Callout.Length = 10;
			this.fastLine3.Marks.Callout.Style = Steema.TeeChart.Styles.PointerStyles.Rectangle;
			this.fastLine3.Marks.Font.Shadow.Visible = false;
			this.fastLine3.Marks.Font.Unit = System.Drawing.GraphicsUnit.World;
			this.fastLine3.Title = "fastLine3";
			this.fastLine3.XValues.DataMember = "X";
			this.fastLine3.XValues.Order = Steema.TeeChart.Styles.ValueListOrder.Ascending;
			this.fastLine3.YValues.DataMember = "Y";
			// 
			// bM2MoveRight
			// 
			this.bM2MoveRight.Location = new System.Drawing.Point(53, 184);
			this.bM2MoveRight.Name = "bM2MoveRight";
			this.bM2MoveRight.RepeatInterval = 10;
			this.bM2MoveRight.Size = new System.Drawing.Size(19, 23);
			this.bM2MoveRight.TabIndex = 27;
			this.bM2MoveRight.Text = ">";
			this.bM2MoveRight.UseVisualStyleBackColor = true;
			this.bM2MoveRight.MouseDown += new System.Windows.Forms.MouseEventHandler(this.bM2MoveRight_MouseDown);
			// 
			// bM2MoveLeft
			// 
			this.bM2MoveLeft.Location = new System.Drawing.Point(28, 184);
			this.bM2MoveLeft.Name = "bM2MoveLeft";
			this.bM2MoveLeft.RepeatInterval = 10;
			this.bM2MoveLeft.Size = new System.Drawing.Size(19, 23);
			this.bM2MoveLeft.TabIndex = 24;
			this.bM2MoveLeft.Text = "<";
			this.bM2MoveLeft.UseVisualStyleBackColor = true;
			this.bM2MoveLeft.MouseDown += new System.Windows.Forms.MouseEventHandler(this.bM2MoveLeft_MouseDown);
			// 
			// bM1MoveRight
			// 
			this.bM1MoveRight.Location = new System.Drawing.Point(53, 184);
			this.bM1MoveRight.Name = "bM1MoveRight";
			this.bM1MoveRight.RepeatInterval = 10;
			this.bM1MoveRight.Size = new System.Drawing.Size(19, 23);
			this.bM1MoveRight.TabIndex = 23;
			this.bM1MoveRight.Text = ">";
			this.bM1MoveRight.UseVisualStyleBackColor = true;
			this.bM1MoveRight.MouseDown += new System.Windows.Forms.MouseEventHandler(this.bM1MoveRight_MouseDown);
			// 
			// bM1MoveLeft
			// 
			this.bM1MoveLeft.Location = new System.Drawing.Point(28, 184);
			this.bM1MoveLeft.Name = "bM1MoveLeft";
			this.bM1MoveLeft.RepeatInterval = 10;
			this.bM1MoveLeft.Size = new System.Drawing.Size(19, 23);
			this.bM1MoveLeft.TabIndex = 14;
			this.bM1MoveLeft.Text = "<";
			this.bM1MoveLeft.UseVisualStyleBackColor = true;
			this.bM1MoveLeft.MouseDown += new System.Windows.Forms.MouseEventHandler(this.bM1MoveLeft_MouseDown);
			// 
			// MainForm
			// 
			this.AutoScaleDimensions = new System.Drawing.SizeF(6F, 13F);
			this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
			this.BackColor = System.Drawing.SystemColors.ControlDark;
			this.ClientSize = new System.Drawing.Size(811, 459);
			this.Controls.Add(this.bAbout);
			this.Controls.Add(this.statusStrip1);
			this.Controls.Add(this.cbLnaOnOff);
			this.Controls.Add(this.bSpanIn);
			this.Controls.Add(this.tChart1);
			this.Controls.Add(this.bSpanOut);
			this.Controls.Add(this.bSingleSwp);
			this.Controls.Add(this.bFullSpan);
			this.Controls.Add(this.tcControls);
			this.Controls.Add(this.bStart);
			this.Controls.Add(this.cbDevList);
			this.Icon = ((System.Drawing.Icon)(resources.GetObject("$this.Icon")));
			this.MinimumSize = new System.Drawing.Size(827, 497);
			this.Name = "MainForm";
			this.StartPosition = System.Windows.Forms.FormStartPosition.CenterScreen;
			this.Text = "Zentrix SA0314 Spectrum Analyzer";
			this.FormClosing += new System.Windows.Forms.FormClosingEventHandler(this.MainForm_FormClosing);
			this.Load += new System.EventHandler(this.MainForm_Load);
			this.tcControls.ResumeLayout(false);
			this.tabPage1.ResumeLayout(false);
			this.tabPage1.PerformLayout();
			this.groupBox7.ResumeLayout(false);
			this.groupBox7.PerformLayout();
			((System.ComponentModel.ISupportInitialize)(this.numWfMax)).EndInit();
			((System.ComponentModel.ISupportInitialize)(this.numWfMin)).EndInit();
			((System.ComponentModel.ISupportInitialize)(this.numRefLevel)).EndInit();
			this.groupBox6.ResumeLayout(false);
			this.groupBox6.PerformLayout();
			((System.ComponentModel.ISupportInitialize)(this.numCenter)).EndInit();
			((System.ComponentModel.ISupportInitialize)(this.numSpan)).EndInit();
			this.groupBox5.ResumeLayout(false);
			this.groupBox5.PerformLayout();
			((System.ComponentModel.ISupportInitialize)(this.numStart)).EndInit();
			((System.ComponentModel.ISupportInitialize)(this.numStop)).EndInit();
			this.tabPage3.ResumeLayout(false);
			this.tabPage3.PerformLayout();
			((System.ComponentModel.ISupportInitialize)(this.numDelay)).EndInit();
			this.tabPage4.ResumeLayout(false);
			this.gbTrace2.ResumeLayout(false);
			this.gbTrace2.PerformLayout();
			this.gbTrace1.ResumeLayout(false);
			this.gbTrace1.PerformLayout();
			this.tabPage2.ResumeLayout(false);
			this.groupBox4.ResumeLayout(false);
			this.groupBox4.PerformLayout();
			this.groupBox3.ResumeLayout(false);
			this.groupBox3.PerformLayout();
			this.groupBox1.ResumeLayout(false);
			this.groupBox1.PerformLayout();
			((System.ComponentModel.ISupportInitialize)(this.numM2Freq)).EndInit();
			this.groupBox2.ResumeLayout(false);
			this.groupBox2.PerformLayout();
			((System.ComponentModel.ISupportInitialize)(this.numM1Freq)).EndInit();
			this.tabPage5.ResumeLayout(false);
			this.tabPage5.PerformLayout();
			((System.ComponentModel.ISupportInitialize)(this.numTxtimer)).EndInit();
			((System.ComponentModel.ISupportInitialize)(this.numStep)).EndInit();
			((System.ComponentModel.ISupportInitialize)(this.numCurrFreq)).EndInit();
			((System.ComponentModel.ISupportInitialize)(this.numStepStop)).EndInit();
			((System.ComponentModel.ISupportInitialize)(this.numStepStart)).EndInit();
			this.statusStrip1.ResumeLayout(false);
			this.statusStrip1.PerformLayout();
			this.ResumeLayout(false);
			this.PerformLayout();

        }

        #endregion
    }
}
