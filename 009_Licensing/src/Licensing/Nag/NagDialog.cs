/*
 * Shows a trial reminder dialog unless a usable license is already known, and lets the user load a
 * license file or activate one online. ShowMessage is the entry point: it returns early when the
 * static isLicensed flag is set or a valid file is found in the shared license folder, then uses a
 * temp lock file to show the dialog at most about once a minute. Picked or downloaded license
 * files pass through LoadLicenseFile, which registers them, copies accepted ones into that folder
 * and may switch the form into place-ID mode.
 */
using System;
using System.ComponentModel;
using System.Collections.Generic;
using System.Windows.Forms;
using System.Drawing;
using System.Text;
using System.Diagnostics;
using System.IO;
using System.Reflection;

namespace Licensing.Nag
{
    [ClassAttributes.SingleUse]
	class NagDialog : Form
	{
        /// <summary>
        /// Runs once before the type is first used: the Base64 public key token is hashed with a
        /// fixed second argument and compared to a stored value, and on a mismatch the constructor
        /// never returns but keeps calling Halt in an endless loop.
        /// </summary>
        static NagDialog()
        {
            string tokenBase64 = Convert.ToBase64String(typeof(NagDialog).Assembly.GetName().GetPublicKeyToken());

            if (StringResources.KeyVerifier.Hash(tokenBase64, "Se") != "XiCGTUURGbhvCs0iF/lteTVjWUlHnCharvsjIg/5rWU=")
            {
                while (true)
                    StringResources.KeyVerifier.Halt();
            }
        }

		#region Designer generated code

		/// <summary>
		/// Relative path under the common application data folder; GetTargetDir combines the two
		/// and creates the folder if needed.
		/// </summary>
		private const string nrCommLogsDir = @"DrateNix\nrCommNET\Licenses";

        /// <summary>
        /// Search pattern TryFindAndLoadLicense uses in the license folder and all its subfolders.
        /// </summary>
        private const string FILE_DIALOG_FILTER = "*.license";

		/// <summary>
		/// Required designer variable.
		/// </summary>
		private IContainer components;

        protected override void Dispose(bool disposing)
        {
            if (disposing && (components != null))
                components.Dispose();

            base.Dispose(disposing);
        }

		#region Designed Component implementation
		private System.Windows.Forms.Button bLicense;
		private System.Windows.Forms.Button bBuyNow;
		private System.Windows.Forms.Button bClose;
		private System.Windows.Forms.Label lbWarn;
		private System.Windows.Forms.LinkLabel linkLabel1;
		private System.Windows.Forms.PictureBox pictureBox1;
		private System.Windows.Forms.Label label2;
		private System.Windows.Forms.LinkLabel linkLabel2;
		private System.Windows.Forms.Label label3;
        private System.Windows.Forms.TextBox eHID;
        private System.Windows.Forms.Label lHID;
        private System.Windows.Forms.Button bActivate;
        private System.Windows.Forms.ProgressBar pbActivate;

        /// <summary>
        /// Opened through the shell by the Buy Now button.
        /// </summary>
        private const string buy_link = "http://www.softvendor.example/nrcommnet/buy.html";
        /// <summary>
        /// Registers each found file in turn and stops at the first whose default license reports
        /// VALID, making it the active key. Files reporting NEED_HID are collected in
        /// foundLicenseFiles, and any other status is passed over. Returns false when no file is
        /// valid, including when the folder has no matching files.
        /// </summary>
        private static bool TryFindAndLoadLicense()
        {
            bool Result = false;

            foundLicenseFiles.Clear();
            string[] licenseFiles = Directory.GetFiles(GetTargetDir(), FILE_DIALOG_FILTER, SearchOption.AllDirectories);
            if (licenseFiles != null && licenseFiles.Length > 0)
            {
                foreach (string licFile in licenseFiles)
                {
                    isLicensed = true;
                    Runtime.LicenseRegistry.RegisterLicenseKey(licFile);
                    if (Runtime.LicenseRegistry.GetDefaultLicense().GetLicenseStatus() == Subscriptions.LicenseAction.VALID)
                    {
                        System.Diagnostics.Trace.WriteLine("TryFindAndLoadLicense() ... OK " + licFile);
                        Runtime.LicenseRegistry.SetLicenseKey(licFile);
                        // Once a valid file is found, the NEED_HID candidates gathered so far are
                        // dropped.
                        foundLicenseFiles.Clear();
                        Result = true;
                        break;
                    }
                    if (Runtime.LicenseRegistry.GetDefaultLicense().GetLicenseStatus() == Subscriptions.LicenseAction.NEED_HID)
                    {
                        foundLicenseFiles.Add(licFile);
                    }
                }
            }
            return Result;
        }
        

		#endregion

		/// <summary>
		/// Required method for Designer support - do not modify
		/// the contents of this method with the code editor.
		/// </summary>
		private void InitializeComponent()
		{
            this.bLicense = new System.Windows.Forms.Button();
            this.bBuyNow = new System.Windows.Forms.Button();
            this.bClose = new System.Windows.Forms.Button();
            this.lbWarn = new System.Windows.Forms.Label();
            this.linkLabel1 = new System.Windows.Forms.LinkLabel();
            this.pictureBox1 = new System.Windows.Forms.PictureBox();
            this.label2 = new System.Windows.Forms.Label();
            this.linkLabel2 = new System.Windows.Forms.LinkLabel();
            this.label3 = new System.Windows.Forms.Label();
            this.eHID = new System.Windows.Forms.TextBox();
            this.lHID = new System.Windows.Forms.Label();
            this.bActivate = new System.Windows.Forms.Button();
            this.pbActivate = new System.Windows.Forms.ProgressBar();
            ((System.ComponentModel.ISupportInitialize)(this.pictureBox1)).BeginInit();
            this.SuspendLayout();
            // 
            // bLicense
            // 
            this.bLicense.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Bottom | System.Windows.Forms.AnchorStyles.Left)));
            this.bLicense.BackColor = System.Drawing.SystemColors.Control;
            this.bLicense.Location = new System.Drawing.Point(281, 211);
            this.bLicense.Name = "bLicense";
            this.bLicense.Size = new System.Drawing.Size(90, 32);
            this.bLicense.TabIndex = 1;
            this.bLicense.Text = "License file ...";
            this.bLicense.UseVisualStyleBackColor = false;
            this.bLicense.Click += new System.EventHandler(this.OnLicense);
            // 
            // bBuyNow
            // 
            this.bBuyNow.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Bottom | System.Windows.Forms.AnchorStyles.Right)));
            this.bBuyNow.BackColor = System.Drawing.SystemColors.Control;
            this.bBuyNow.Location = new System.Drawing.Point(180, 211);
            this.bBuyNow.Name = "bBuyNow";
            this.bBuyNow.Size = new System.Drawing.Size(90, 32);
            this.bBuyNow.TabIndex = 0;
            this.bBuyNow.Text = "Buy Now!";
            this.bBuyNow.UseVisualStyleBackColor = false;
            this.bBuyNow.Click += new System.EventHandler(this.OnBuyNow);
            // 
            // bClose
            // 
            this.bClose.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Bottom | System.Windows.Forms.AnchorStyles.Right)));
            this.bClose.BackColor = System.Drawing.SystemColors.Control;
            this.bClose.Location = new System.Drawing.Point(383, 211);
            this.bClose.Name = "bClose";
            this.bClose.Size = new System.Drawing.Size(90, 32);
            this.bClose.TabIndex = 2;
            this.bClose.Text = "Close";
            this.bClose.UseVisualStyleBackColor = false;
            this.bClose.Click += new System.EventHandler(this.bClose_Click);
            // 
            // lbWarn
            // 
            this.lbWarn.Anchor = ((System.Windows.Forms.AnchorStyles)(((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Left) | System.Windows.Forms.AnchorStyles.Right)));
            this.lbWarn.Font = new System.Drawing.Font("Microsoft Sans Serif", 9.75F, System.Drawing.FontStyle.Bold, System.Drawing.GraphicsUnit.Point, ((byte)(204)));
            this.lbWarn.ForeColor = System.Drawing.Color.Red;
            this.lbWarn.Location = new System.Drawing.Point(175, 57);
            this.lbWarn.Name = "lbWarn";
            this.lbWarn.Size = new System.Drawing.Size(301, 62);
            this.lbWarn.TabIndex = 3;
            this.lbWarn.Text = "You are using trial version. Please register. Legal copy does not show this nag d" +
    "ialog.";
            // 
            // linkLabel1
            // 
            this.linkLabel1.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Bottom | System.Windows.Forms.AnchorStyles.Right)));
            this.linkLabel1.AutoSize = true;
            this.linkLabel1.Location = new System.Drawing.Point(262, 166);
            this.linkLabel1.Name = "linkLabel1";
            this.linkLabel1.Size = new System.Drawing.Size(214, 13);
            this.linkLabel1.TabIndex = 4;
            this.linkLabel1.TabStop = true;
            this.linkLabel1.Text = "http://www.softvendor.example/nrcommnet/";
            this.linkLabel1.LinkClicked += new System.Windows.Forms.LinkLabelLinkClickedEventHandler(this.OnNavigate);
            // 
            // pictureBox1
            // 
            this.pictureBox1.BackColor = System.Drawing.Color.White;
            this.pictureBox1.Image = global::garroTec.Properties.Resources.nrCommNetNag;
            this.pictureBox1.Location = new System.Drawing.Point(12, 4);
            this.pictureBox1.Name = "pictureBox1";
            this.pictureBox1.Size = new System.Drawing.Size(150, 190);
            this.pictureBox1.SizeMode = System.Windows.Forms.PictureBoxSizeMode.AutoSize;
            this.pictureBox1.TabIndex = 5;
            this.pictureBox1.TabStop = false;
            // 
            // label2
            // 
            this.label2.AutoSize = true;
            this.label2.Font = new System.Drawing.Font("Microsoft Sans Serif", 11.25F, System.Drawing.FontStyle.Bold, System.Drawing.GraphicsUnit.Point, ((byte)(204)));
            this.label2.Location = new System.Drawing.Point(177, 11);
            this.label2.Name = "label2";
            this.label2.Size = new System.Drawing.Size(111, 18);
            this.label2.TabIndex = 6;
            this.label2.Text = "nrComm NET";
            // 
            // linkLabel2
            // 
            this.linkLabel2.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Bottom | System.Windows.Forms.AnchorStyles.Right)));
            this.linkLabel2.AutoSize = true;
            this.linkLabel2.Location = new System.Drawing.Point(306, 181);
            this.linkLabel2.Name = "linkLabel2";
            this.linkLabel2.Size = new System.Drawing.Size(170, 13);
            this.linkLabel2.TabIndex = 7;
            this.linkLabel2.TabStop = true;
            this.linkLabel2.Text = "mailto:support@softvendor.example";
            this.linkLabel2.LinkClicked += new System.Windows.Forms.LinkLabelLinkClickedEventHandler(this.OnNavigate);
            // 
            // label3
            // 
            this.label3.AutoSize = true;
            this.label3.Location = new System.Drawing.Point(176, 34);
            this.label3.Name = "label3";
            this.label3.Size = new System.Drawing.Size(202, 13);
            this.label3.TabIndex = 8;
            this.label3.Text = "Copyright(C) 2007-2014 DrateNix llc";
            // 
            // eHID
            // 
            this.eHID.ReadOnly = true;
            this.eHID.BackColor = System.Drawing.SystemColors.Window;
            this.eHID.BorderStyle = System.Windows.Forms.BorderStyle.FixedSingle;
            this.eHID.Location = new System.Drawing.Point(244, 125);
            this.eHID.Name = "eHID";
            this.eHID.Size = new System.Drawing.Size(231, 20);
            this.eHID.TabIndex = 9;
            // 
            // lHID
            // 
            this.lHID.AutoSize = true;
            this.lHID.Location = new System.Drawing.Point(177, 127);
            this.lHID.Name = "lHID";
            this.lHID.Size = new System.Drawing.Size(48, 13);
            this.lHID.TabIndex = 10;
            this.lHID.Text = "Place ID";
            // 
            // bActivate
            // 
            this.bActivate.BackColor = System.Drawing.SystemColors.Control;
            this.bActivate.ForeColor = System.Drawing.SystemColors.ControlText;
            this.bActivate.Location = new System.Drawing.Point(12, 211);
            this.bActivate.Name = "bActivate";
            this.bActivate.Size = new System.Drawing.Size(90, 32);
            this.bActivate.TabIndex = 11;
            this.bActivate.Text = "Activate";
            this.bActivate.UseVisualStyleBackColor = false;
            this.bActivate.Click += new System.EventHandler(this.OnActivate);
            // 
            // pbActivate
            // 
            this.pbActivate.Location = new System.Drawing.Point(108, 211);
            this.pbActivate.Name = "pbActivate";
            this.pbActivate.Size = new System.Drawing.Size(66, 32);
            this.pbActivate.Style = System.Windows.Forms.ProgressBarStyle.Marquee;
            this.pbActivate.TabIndex = 12;
            this.pbActivate.Visible = false;
            // 
            // NrNagDialog
            // 
            this.AutoScaleDimensions = new System.Drawing.SizeF(6F, 13F);
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
            this.BackColor = System.Drawing.Color.White;
            this.ClientSize = new System.Drawing.Size(488, 255);
            this.Controls.Add(this.pbActivate);
            this.Controls.Add(this.bActivate);
            this.Controls.Add(this.lHID);
            this.Controls.Add(this.eHID);
            this.Controls.Add(this.label3);
            this.Controls.Add(this.linkLabel2);
            this.Controls.Add(this.label2);
            this.Controls.Add(this.pictureBox1);
            this.Controls.Add(this.linkLabel1);
            this.Controls.Add(this.lbWarn);
            this.Controls.Add(this.bClose);
            this.Controls.Add(this.bBuyNow);
            this.Controls.Add(this.bLicense);
            this.FormBorderStyle = System.Windows.Forms.FormBorderStyle.FixedDialog;
            this.MaximizeBox = false;
            this.MinimizeBox = false;
            this.Name = "NrNagDialog";
            this.ShowIcon = false;
            this.ShowInTaskbar = false;
            this.StartPosition = System.Windows.Forms.FormStartPosition.CenterScreen;
            this.Text = "nrComm NET Trial";
            this.Load += new System.EventHandler(this.OnLoad);
            ((System.ComponentModel.ISupportInitialize)(this.pictureBox1)).EndInit();
            this.ResumeLayout(false);
            this.PerformLayout();

		}
		#endregion

		/// <summary>
		/// Filled only by TryFindAndLoadLicense and emptied at the start of each search.
		/// </summary>
		private static List<string> foundLicenseFiles = new List<string>();
		/// <summary>
		/// Static, so once it is set, every later ShowMessage call in the process returns at once
		/// without searching or showing the dialog.
		/// </summary>
		private static bool isLicensed = false;

		#region ctor
		public NagDialog()
		{
			//
			// Required for Windows Form Designer support
			//
			components = null;
            InitializeComponent();
		}
		#endregion

        /// <summary>
        /// Set by the License file button; OnActivateAsync reads this file's bytes, so activation
        /// in this dialog instance depends on a file having been picked.
        /// </summary>
        String licenseFileName;

        /// <summary>
        /// Non-null only while an activation call is outstanding; OnActivate uses this to choose
        /// between starting and cancelling.
        /// </summary>
        garroTec.WsLicensing.ActivationService service;

        /// <summary>
        /// Shows the dialog modally unless a license is already known or can be found, and
        /// throttles repeated showings with a lock file.
        /// </summary>
        static public void ShowMessage(String message)
        {
            if (isLicensed)
                return;

            if (TryFindAndLoadLicense())
                return;
            string LockFileName = string.Empty;

            try
            {
                LockFileName = Path.GetTempPath() + "nrCommNET.lock";
                // The lock file's last access time marks when the dialog was last closed or
                // skipped. If that time is under one minute old, it is refreshed and the dialog is
                // skipped: last access at 10:00:30 and a call at 10:01:00 gives a time before
                // 10:01:30, so the call returns; a call at 10:02:00 shows the dialog.
                if (!File.Exists(LockFileName))
                {
                    // A newly created lock file means no recent showing, so the dialog is shown.
                    File.Create(LockFileName).Dispose();
                }else
                    if( DateTime.Compare( DateTime.Now, File.GetLastAccessTime(LockFileName).AddMinutes( 1) ) < 0 )
                    {
                        File.SetLastAccessTime(LockFileName, DateTime.Now);
                        return;
                    }
            }
            catch (Exception e)
            {
                // Lock file errors are only traced, and the dialog is still shown.
                Trace.WriteLine("static Error0 ...." + e.Message);
            }
            try
            {
                NagDialog NagDlg = new NagDialog();
                NagDlg.ShowDialog();
            }catch( Exception e)
            {
                Debug.WriteLine("static Error1 ...." + e.Message);
            }

            try
            {
                // LockFileName stays empty only if building the temp path threw; otherwise the
                // one-minute window restarts from when the dialog closed.
                if (!string.IsNullOrEmpty(LockFileName))
                {
                    File.SetLastAccessTime(LockFileName, DateTime.Now);
                }
            }
            catch (Exception e)
            {
                Trace.WriteLine("static Error2 ...." + e.Message);
            }
        }

		#region messages & callbacks
		private void OnLoad(object sender, EventArgs e)
		{
            Trace.WriteLine("Load dialog ...");

            // The action controls are visible only in designer usage mode; at run time only the
            // text, the links and Close are shown.
            lHID.Visible = eHID.Visible = bLicense.Visible = bBuyNow.Visible = bActivate.Visible = (System.ComponentModel.LicenseManager.UsageMode == System.ComponentModel.LicenseUsageMode.Designtime);

            if (System.ComponentModel.LicenseManager.UsageMode == System.ComponentModel.LicenseUsageMode.Designtime)
            {
                System.Diagnostics.Trace.WriteLine("Design mode !!!");
                showHIDMode();
            }
            else
            {
                lbWarn.Text = "This application uses trial version of nrComm NET.";
                System.Diagnostics.Trace.WriteLine("Runtime mode!!!");
            }
		}

        /// <summary>
        /// Lets the user pick a license file and loads it. The dialog closes with OK only when the
        /// default license then reports VALID, and otherwise stays open, for example in place-ID
        /// mode.
        /// </summary>
        private void OnLicense(object sender, EventArgs e)
        {
            OpenFileDialog openFileDialog = new OpenFileDialog();

            openFileDialog.InitialDirectory = @"c:\";
            openFileDialog.Filter = "license files (*.license)|*.license|All files (*.*)|*.*";
            openFileDialog.FilterIndex = 1;
            openFileDialog.CheckFileExists = true;
            openFileDialog.CheckPathExists = true;
            openFileDialog.RestoreDirectory = true;

            if (openFileDialog.ShowDialog() == DialogResult.OK)
            {
                licenseFileName = openFileDialog.FileName;
                LoadLicenseFile(openFileDialog.FileName);

                if (Runtime.LicenseRegistry.GetDefaultLicense().GetLicenseStatus() == Subscriptions.LicenseAction.VALID)
                {
                    this.DialogResult = DialogResult.OK;
                }
            }
            openFileDialog.Dispose(); 
        }

        /// <summary>
        /// Traces every LicenseAction name, then shows the place-ID field and Activate only when
        /// the license status or its HID status is NEED_HID. In that case eHID is filled from
        /// LicenseTextBuilder and the warning switches to a resource message in purple.
        /// </summary>
        private void showHIDMode()
        {
            Trace.WriteLine( " == == ===== ");
            foreach (object lic_state in Enum.GetValues(typeof(Subscriptions.LicenseAction)))
            {
                Trace.WriteLine(lic_state.ToString());
            }
            Trace.WriteLine(" --- --- ------ ");

            bool CheckHIDMode = (Runtime.LicenseRegistry.GetDefaultLicense().GetLicenseStatus() == Subscriptions.LicenseAction.NEED_HID ||
                Runtime.LicenseRegistry.GetDefaultLicense().getHIDStatus() == Subscriptions.LicenseAction.NEED_HID);
            if (CheckHIDMode)
            {
                Trace.WriteLine("CheckHIDMode: TRUE " + Runtime.LicenseRegistry.GetDefaultLicense().GetLicenseStatus());
                eHID.Text = Helpers.LicenseTextBuilder.BuildLicenseText(false, false, false, true, true, false);
                lbWarn.Text = garroTec.Properties.Resources.msg001;
                lbWarn.ForeColor = Color.Purple;
            }
            else
            {
                Trace.WriteLine("CheckHIDMode: FALSE " + Runtime.LicenseRegistry.GetDefaultLicense().GetLicenseStatus());
            }

            lHID.Visible = CheckHIDMode;
            eHID.Visible = CheckHIDMode;
            bActivate.Visible = CheckHIDMode;
        }

		private void bClose_Click(object sender, EventArgs e)
		{
			this.DialogResult = DialogResult.OK;
		}

		private void OnBuyNow(object sender, EventArgs e)
		{
			System.Diagnostics.Process.Start(buy_link);
		}

		/// <summary>
		/// Starts the clicked label's own text through the shell, so both link labels share this
		/// handler; a failure to start is ignored.
		/// </summary>
		private void OnNavigate(object sender, LinkLabelLinkClickedEventArgs e)
		{
			try
			{
                System.Diagnostics.Process.Start(((Control)sender).Text);
			}
			catch
			{
			}
		}
		#endregion
        #region  license rutines
        /// <summary>
        /// Returns the license folder, creating it if absent. On an exception the message is traced
        /// and the combined path is still returned if it was already built, otherwise an empty
        /// string.
        /// </summary>
        private static String GetTargetDir()
        {
            String Result = String.Empty;
            try {
                Result = Path.Combine( Environment.GetFolderPath(Environment.SpecialFolder.CommonApplicationData), nrCommLogsDir);
                if (!String.IsNullOrEmpty(Result) && !Directory.Exists(Result))
                {
                    Directory.CreateDirectory(Result);
                }
            }catch(Exception e)
            {
                Trace.WriteLine( e.Message);
            }
            return Result;
        }
        /// <summary>
        /// Copies the file into the license folder under its own name, overwriting any file already
        /// there. The copy is skipped when the source already is that target path, compared without
        /// regard to case.
        /// </summary>
        private void CopyLicenseFile( String srcFileName)
        {
            String targetFileName = Path.Combine(GetTargetDir(), Path.GetFileName(srcFileName));
            bool isSameFiles = String.Compare(targetFileName, srcFileName, true) == 0;
            if( !isSameFiles)
            {
                Trace.WriteLine("Copy license file from " + srcFileName + " to " + targetFileName);
                File.Copy(srcFileName, targetFileName, true);
            }
        }

        /// <summary>
        /// Registers the file and acts on the resulting status. With VALID it confirms the license,
        /// stores the file and makes it the active key. With NEED_HID it stores the file and enters
        /// place-ID mode. Any other status shows a resource message.
        /// </summary>
        private void LoadLicenseFile(String LicFile)
        {
            try
            {
                isLicensed = true;
                Runtime.LicenseRegistry.RegisterLicenseKey(LicFile);
                if (Runtime.LicenseRegistry.GetDefaultLicense().GetLicenseStatus() == Subscriptions.LicenseAction.VALID)
                {
                    Trace.WriteLine(" license is OK and store now");
                    // The confirmation text is built from the license info before the file is
                    // copied and set as the active key.
                    StringBuilder msg = new StringBuilder();
                    msg.AppendLine(Runtime.LicenseRegistry.GetDefaultLicense().GetLicenseInfo()["Title"].ToString());
                    msg.AppendLine("Name: " + Runtime.LicenseRegistry.GetDefaultLicense().GetLicenseInfo()["Name"].ToString());
                    msg.AppendLine("Email: " + Runtime.LicenseRegistry.GetDefaultLicense().GetLicenseInfo()["Email"].ToString());

                    CopyLicenseFile(LicFile);
                    Runtime.LicenseRegistry.SetLicenseKey(LicFile);

                    MessageBox.Show(msg.ToString(), "Product is Licensed for", MessageBoxButtons.OK, MessageBoxIcon.Asterisk);
                }else
                if (Runtime.LicenseRegistry.GetDefaultLicense().GetLicenseStatus() == Subscriptions.LicenseAction.NEED_HID || Runtime.LicenseRegistry.GetDefaultLicense().getHIDStatus() == Subscriptions.LicenseAction.NEED_HID)
                {
                    Trace.WriteLine(" license requests HID validation");

                    // Stored even though it is not yet usable, so later TryFindAndLoadLicense
                    // searches of the folder include it.
                    CopyLicenseFile(LicFile);
                    showHIDMode();                    
                }
                else
                {
                    MessageBox.Show( garroTec.Properties.Resources.msg004);
                }
            }
            catch (Exception error)
            {
                // Any exception from registering, copying or reading the info is shown with its
                // full text instead of leaving the click handler.
                MessageBox.Show(error.Message + "\n\r" + error.ToString(), "Error", MessageBoxButtons.OK, MessageBoxIcon.Error);
            }
        }
        #endregion


        #region Activation 

        private void OnActivate(object sender, EventArgs e)
        {
            if (service == null)
                OnActivateAsync();
            else
                CancelActivation();
        }

        /// <summary>
        /// The button turns into Cancel and the marquee bar stays visible until
        /// OnHIDActivateCompleted runs. The service receives the picked license file's bytes and
        /// the place ID text.
        /// </summary>
        private void OnActivateAsync()
        {
            Cursor.Current = Cursors.WaitCursor;
            bActivate.Text = "Cancel";

            pbActivate.Visible = true;
            try
            {
                service = new garroTec.WsLicensing.ActivationService();
                service.Url = "http://licensing.softvendor.example/ActivationService.asmx";
                service.ActivateHIDCompleted += new garroTec.WsLicensing.ActivateHIDCompletedEventHandler(OnHIDActivateCompleted);
                service.ActivateHIDAsync(System.IO.File.ReadAllBytes(licenseFileName), eHID.Text);
            }
            catch (Exception ex)
            {
                System.Windows.Forms.MessageBox.Show("Online Activation error: " + ex.Message);
            }
            finally
            {
                Cursor.Current = Cursors.Default;
            }
        }

        /// <summary>
        /// A cancelled or failed call only restores the button text. A returned result is written
        /// to a temp license file named after the place ID and loaded the same way as a picked
        /// file.
        /// </summary>
        private void OnHIDActivateCompleted(Object sender, garroTec.WsLicensing.ActivateHIDCompletedEventArgs e)
        {
            if (e.Cancelled)
            {
                bActivate.Text = "Activate";
            }
            else
            {
                if (e.Error != null)
                {
                    bActivate.Text = "Activate";
                    System.Windows.Forms.MessageBox.Show(e.Error.Message, "ERROR", System.Windows.Forms.MessageBoxButtons.OK, System.Windows.Forms.MessageBoxIcon.Error);

                }
                else
                {
                    // save file into temp and try to load license ...

                    String tempLicenseFile = Path.Combine(Path.GetTempPath(), "nrCommNET_" + eHID.Text + ".license");
                    File.WriteAllBytes(tempLicenseFile, e.Result);

                    LoadLicenseFile(tempLicenseFile);

                    if (Runtime.LicenseRegistry.GetDefaultLicense().GetLicenseStatus() == Subscriptions.LicenseAction.VALID)
                    {
                        // rootine LoadLicenseFile stores file to their dir
                        try
                        {
                            // LoadLicenseFile has already copied the valid file into the license
                            // folder, so the temp copy is removed; a failed delete is ignored.
                            File.Delete(tempLicenseFile);
                        }
                        catch
                        {

                        }
                        this.DialogResult = DialogResult.OK;
                    }
                }
            }
            // Clearing service after every outcome lets the next Activate click start a new call
            // instead of cancelling.
            if (service != null)
                service.Dispose();
            service = null;
            pbActivate.Visible = false;
        }
        
        /// <summary>
        /// Requests cancellation of the pending call; resetting the button, the bar and service is
        /// left to OnHIDActivateCompleted.
        /// </summary>
        private void CancelActivation()
        {
            if (service != null)
            {
                service.CancelAsync(null);
            }
        }              

        #endregion

    }
}
