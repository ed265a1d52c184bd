/*
 * Shows a trial reminder form and tries to put a license into effect, either from license files
 * already stored under the common application-data folder or from a file the user picks.
 * ShowMessage is the entry point. It first scans the stored files, then uses a lock file in the
 * temp folder so the modal form appears only when a minute has passed since that file was last
 * touched. Inside the form, a picked file that reports OK is copied into the license folder and
 * closes the form, while one reporting ActionKind.HID is stored and switches the form into a
 * place-ID mode. In that mode, Activate sends the file bytes and the shown ID to a web service
 * asynchronously, and the license bytes it returns are loaded the same way.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Windows.Forms;
using System.Diagnostics;
using garroTec.WsLicensing;
using System.IO;
using System.Text;
using LicenseStatus = LicenseState.LicenseStatus;
using ActionKind = De.ActionKind;

namespace Licensing2
{
	[Markers.Marker]
	class NagDialog:Form
    {
        private const string LicenseFolder = "DrateNix\\nrCommNET\\Licenses";
        private const string LicenseFilePattern = "*.license";
        private const string BuyUrl = "http://www.vendor.example/nrcommnet/buy.html";
        private System.ComponentModel.IContainer components = null;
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
        /// Set by TryFindAndLoadLicense and LoadLicense before activating a file; once true,
        /// ShowMessage returns at once for the rest of the process.
        /// </summary>
        static bool licenseAttempted;
        /// <summary>
        /// Collects stored files whose check reported ActionKind.HID; it is emptied at the start of
        /// each scan and again when a file reports OK.
        /// </summary>
        private static List<string> hidLicenses;
        /// <summary>
        /// Path of the file last picked in BLicenseClick; ActivateNow reads its bytes, so a file
        /// must have been picked before Activate is pressed.
        /// </summary>
        private string licensePath;
        /// <summary>
        /// Non-null only while an activation request is pending; BActivateClick uses this to choose
        /// between starting and cancelling.
        /// </summary>
        private ActivationService activationService;

        protected override void Dispose(bool disposing) {
            bool skip = !disposing || components == null;
            if (!skip) {
                components.Dispose();
            }
            base.Dispose(disposing);
        }

        void InitializeComponent() {
            this.bLicense = new System.Windows.Forms.Button();
            bBuyNow = new System.Windows.Forms.Button();
            bClose = new System.Windows.Forms.Button();
            lbWarn = new System.Windows.Forms.Label();
            this.linkLabel1 = new System.Windows.Forms.LinkLabel();
            pictureBox1 = new System.Windows.Forms.PictureBox();
            label2 = new System.Windows.Forms.Label();
            linkLabel2 = new System.Windows.Forms.LinkLabel();
            this.label3 = new System.Windows.Forms.Label();
            eHID = new System.Windows.Forms.TextBox();
            this.lHID = new System.Windows.Forms.Label();
            bActivate = new System.Windows.Forms.Button();
            pbActivate = new System.Windows.Forms.ProgressBar();
            ((System.ComponentModel.ISupportInitialize)(pictureBox1)).BeginInit();
            this.SuspendLayout();
            // 
            // bLicense
            // 
            this.bLicense.Anchor = ((System.Windows.Forms.AnchorStyles.Bottom | System.Windows.Forms.AnchorStyles.Left));
            this.bLicense.BackColor = System.Drawing.SystemColors.Control;
            this.bLicense.Location = new System.Drawing.Point(281, 211);
            this.bLicense.Name = "bLicense";
            this.bLicense.Size = new System.Drawing.Size(90, 32);
            this.bLicense.TabIndex = 1;
            this.bLicense.Text = "License file ...";
            this.bLicense.UseVisualStyleBackColor = false;
            this.bLicense.Click += new System.EventHandler(this.BLicenseClick);
            // 
            // bBuyNow
            // 
            bBuyNow.Anchor = ((System.Windows.Forms.AnchorStyles.Bottom | System.Windows.Forms.AnchorStyles.Right));
            bBuyNow.BackColor = System.Drawing.SystemColors.Control;
            bBuyNow.Location = new System.Drawing.Point(180, 211);
            bBuyNow.Name = "bBuyNow";
            bBuyNow.Size = new System.Drawing.Size(90, 32);
            bBuyNow.TabIndex = 0;
            bBuyNow.Text = "Buy Now!";
            bBuyNow.UseVisualStyleBackColor = false;
            bBuyNow.Click += new System.EventHandler(BBuyNowClick);
            // 
            // bClose
            // 
            bClose.Anchor = ((System.Windows.Forms.AnchorStyles.Bottom | System.Windows.Forms.AnchorStyles.Right));
            bClose.BackColor = System.Drawing.SystemColors.Control;
            bClose.Location = new System.Drawing.Point(383, 211);
            bClose.Name = "bClose";
            bClose.Size = new System.Drawing.Size(90, 32);
            bClose.TabIndex = 2;
            bClose.Text = "Close";
            bClose.UseVisualStyleBackColor = false;
            bClose.Click += new System.EventHandler(BCloseClick);
            // 
            // lbWarn
            // 
            lbWarn.Anchor = ((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Left | System.Windows.Forms.AnchorStyles.Right));
            lbWarn.Font = new System.Drawing.Font("Microsoft Sans Serif", 9.75F, System.Drawing.FontStyle.Bold, System.Drawing.GraphicsUnit.Point, ((byte)(204)));
            lbWarn.ForeColor = System.Drawing.Color.Red;
            lbWarn.Location = new System.Drawing.Point(175, 57);
            lbWarn.Name = "lbWarn";
            lbWarn.Size = new System.Drawing.Size(301, 62);
            lbWarn.TabIndex = 3;
            lbWarn.Text = "You are using trial version. Please register. Legal copy does not show this nag d" +
                "ialog.";
            // 
            // linkLabel1
            // 
            this.linkLabel1.Anchor = ((System.Windows.Forms.AnchorStyles.Bottom | System.Windows.Forms.AnchorStyles.Right));
            this.linkLabel1.AutoSize = true;
            this.linkLabel1.Location = new System.Drawing.Point(262, 166);
            this.linkLabel1.Name = "linkLabel1";
            this.linkLabel1.Size = new System.Drawing.Size(214, 13);
            this.linkLabel1.TabIndex = 4;
            this.linkLabel1.TabStop = true;
            this.linkLabel1.Text = "http://www.vendor.example/nrcommnet/";
            this.linkLabel1.LinkClicked += new System.Windows.Forms.LinkLabelLinkClickedEventHandler(this.LinkLabelClicked);
            // 
            // pictureBox1
            // 
            pictureBox1.BackColor = System.Drawing.Color.White;
            pictureBox1.Image = ((System.Drawing.Image)(global::garroTec.Properties.Resources.nrCommNetNag));
            pictureBox1.Location = new System.Drawing.Point(12, 4);
            pictureBox1.Name = "pictureBox1";
            pictureBox1.Size = new System.Drawing.Size(150, 190);
            pictureBox1.SizeMode = System.Windows.Forms.PictureBoxSizeMode.AutoSize;
            pictureBox1.TabIndex = 5;
            pictureBox1.TabStop = false;
            // 
            // label2
            // 
            label2.AutoSize = true;
            label2.Font = new System.Drawing.Font("Microsoft Sans Serif", 11.25F, System.Drawing.FontStyle.Bold, System.Drawing.GraphicsUnit.Point, ((byte)(204)));
            label2.Location = new System.Drawing.Point(177, 11);
            label2.Name = "label2";
            label2.Size = new System.Drawing.Size(111, 18);
            label2.TabIndex = 6;
            label2.Text = "nrComm NET";
            // 
            // linkLabel2
            // 
            linkLabel2.Anchor = ((System.Windows.Forms.AnchorStyles.Bottom | System.Windows.Forms.AnchorStyles.Right));
            linkLabel2.AutoSize = true;
            linkLabel2.Location = new System.Drawing.Point(306, 181);
            linkLabel2.Name = "linkLabel2";
            linkLabel2.Size = new System.Drawing.Size(170, 13);
            linkLabel2.TabIndex = 7;
            linkLabel2.TabStop = true;
            linkLabel2.Text = "mailto:support@vendor.example";
            linkLabel2.LinkClicked += new System.Windows.Forms.LinkLabelLinkClickedEventHandler(this.LinkLabelClicked);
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
            eHID.BackColor = System.Drawing.SystemColors.Window;
            eHID.BorderStyle = System.Windows.Forms.BorderStyle.FixedSingle;
            eHID.Location = new System.Drawing.Point(244, 125);
            eHID.Name = "eHID";
            eHID.ReadOnly = true;
            eHID.Size = new System.Drawing.Size(231, 20);
            eHID.TabIndex = 9;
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
            bActivate.BackColor = System.Drawing.SystemColors.Control;
            bActivate.ForeColor = System.Drawing.SystemColors.ControlText;
            bActivate.Location = new System.Drawing.Point(12, 211);
            bActivate.Name = "bActivate";
            bActivate.Size = new System.Drawing.Size(90, 32);
            bActivate.TabIndex = 11;
            bActivate.Text = "Activate";
            bActivate.UseVisualStyleBackColor = false;
            bActivate.Click += new System.EventHandler(BActivateClick);
            // 
            // pbActivate
            // 
            pbActivate.Location = new System.Drawing.Point(108, 211);
            pbActivate.Name = "pbActivate";
            pbActivate.Size = new System.Drawing.Size(66, 32);
            pbActivate.Style = System.Windows.Forms.ProgressBarStyle.Marquee;
            pbActivate.TabIndex = 12;
            pbActivate.Visible = false;
            // 
            // NrNagDialog
            // 
            this.AutoScaleDimensions = new System.Drawing.SizeF(6F, 13F);
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
            this.BackColor = System.Drawing.Color.White;
            this.ClientSize = new System.Drawing.Size(488, 255);
            this.Controls.Add(pbActivate);
            this.Controls.Add(bActivate);
            this.Controls.Add(this.lHID);
            this.Controls.Add(eHID);
            this.Controls.Add(this.label3);
            this.Controls.Add(linkLabel2);
            this.Controls.Add(label2);
            this.Controls.Add(pictureBox1);
            this.Controls.Add(this.linkLabel1);
            this.Controls.Add(lbWarn);
            this.Controls.Add(bClose);
            this.Controls.Add(bBuyNow);
            this.Controls.Add(this.bLicense);
            this.FormBorderStyle = System.Windows.Forms.FormBorderStyle.FixedDialog;
            this.MaximizeBox = false;
            this.MinimizeBox = false;
            this.Name = "NrNagDialog";
            this.ShowIcon = false;
            this.ShowInTaskbar = false;
            this.StartPosition = System.Windows.Forms.FormStartPosition.CenterScreen;
            this.Text = "nrComm NET Trial";
            this.Load += new System.EventHandler(this.NagDialogLoad);
            ((System.ComponentModel.ISupportInitialize)(pictureBox1)).EndInit();
            this.ResumeLayout(false);
            this.PerformLayout();

        }

        /// <summary>
        /// Combines the common application-data folder with LicenseFolder and creates the folder if
        /// it is absent. Errors are traced and swallowed, so the combined path is still returned
        /// when creation failed, or an empty string if combining threw.
        /// </summary>
        static string GetLicenseFolder()
        {
            string dir = string.Empty;
            string ret;
            try
            {
                dir = System.IO.Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.CommonApplicationData), LicenseFolder);
                if (!string.IsNullOrEmpty(dir))
                {
                    if (!Directory.Exists(dir))
                        Directory.CreateDirectory(dir);
                }
            }
            catch (Exception ex)
            {
                Trace.WriteLine(ex.Message);
            }
            ret = dir;
            return ret;
        }

		public NagDialog()
		{
			InitializeComponent();
		}


		public static void ShowMessage(string message)
		{
			if (licenseAttempted)
				return;

			if (TryFindAndLoadLicense())
			{
				return;
			}
            string lockFileName = "";
            try
            {
                lockFileName = Path.GetTempPath() + "nrCommNET.lock";
                if (!File.Exists(lockFileName))
                { File.Create(lockFileName).Dispose(); }
                else
                {
                    // The result is negative when now is earlier than the last access plus one
                    // minute. For example, if the file was touched at time t, a call at t plus 40
                    // seconds returns without showing the form and moves the access time to that
                    // call, which restarts the quiet window.
                    int iDiff = DateTime.Compare(DateTime.Now, File.GetLastAccessTime(lockFileName).AddMinutes(1));
                    // if not last 1 minute, we can continue, else we store and exit 
                    if (iDiff < 0)
                    { File.SetLastAccessTime(lockFileName, DateTime.Now);return; }
                }
            }
            catch (Exception e)
            { Trace.WriteLine("static Error0 ...."+ e.Message); }
            try
            {
            var dlg = new NagDialog();
            dlg.ShowDialog();
            }
            catch (Exception e)
            { Debug.WriteLine("static Error1 ...." + e.Message); }
            // Touching the lock after the form closes starts the one-minute quiet window from the
            // close; this is skipped when the lock path was never built.
            try
            {
                if (!string.IsNullOrEmpty(lockFileName))
                { File.SetLastAccessTime(lockFileName, DateTime.Now); }
            }
            catch (Exception e)
            { Trace.WriteLine("static Error2 ...." + e.Message); }
		}

        /// <summary>
        /// Searches the license folder and its subfolders, activating each file in turn. The first
        /// file whose check reports OK becomes the current key and ends the scan with true. An
        /// empty folder returns false without marking an attempt.
        /// </summary>
        static bool TryFindAndLoadLicense()
        {
            hidLicenses.Clear();
            string[] arr = Directory.GetFiles(GetLicenseFolder(), LicenseFilePattern, SearchOption.AllDirectories);
            if ((arr == null) || (arr.Length == 0))
            { return false; }
            foreach (var licenseFile in arr)
            {
                licenseAttempted = true;
                LicenseStatus.ActivateLicenseKey(licenseFile);
                if (LicenseStatus.GetLicense().dle() == ActionKind.OK)
                {
                    Trace.WriteLine("TryFindAndLoadLicense() ... OK "+licenseFile);
                    LicenseStatus.SetLicenseKey(licenseFile);
                    hidLicenses.Clear();
                    return true;
                }
                if (LicenseStatus.GetLicense().dle() == ActionKind.HID)
                { hidLicenses.Add(licenseFile); }
            }
            return false;
        }

        /// <summary>
        /// The licensing controls are visible only when LicenseManager reports design-time use. At
        /// runtime only the warning and the links remain. In design time, CheckHIDMode may hide the
        /// place-ID controls again.
        /// </summary>
        void NagDialogLoad(object sender, EventArgs e)
        {
            Trace.WriteLine("Load dialog ...");
            bool designTime = LicenseManager.UsageMode == LicenseUsageMode.Designtime;
            lHID.Visible = 
            eHID.Visible =
			bLicense.Visible = 
			bBuyNow.Visible =
			bActivate.Visible = designTime;

			if (designTime)
            {
                Trace.WriteLine("Design mode !!!");
                CheckHIDMode();
			}
            else
            {
                lbWarn.Text = "This application uses trial version of nrComm NET.";
                Trace.WriteLine("Runtime mode!!!");
            }
		}

		/// <summary>
		/// The picked path is kept for a later online activation. The form closes with OK only when
		/// the loaded license reports OK.
		/// </summary>
		void BLicenseClick(object sender, EventArgs e)
		{
			OpenFileDialog dlg = new OpenFileDialog();
			dlg.InitialDirectory = "c:\\" ;
			dlg.Filter = "license files (*.license)|*.license|All files (*.*)|*.*" ;
			dlg.FilterIndex = 1;
			dlg.CheckFileExists = true;
			dlg.CheckPathExists = true;
			dlg.RestoreDirectory = true;

			if(dlg.ShowDialog() == DialogResult.OK)
			{
				licensePath = dlg.FileName;
				LoadLicense(dlg.FileName);
				if(LicenseStatus.GetLicense().dle()==ActionKind.OK)
					DialogResult = DialogResult.OK;
			}
			dlg.Dispose();
		}

		/// <summary>
		/// Listing the enum values only writes them to the trace. If either check reports HID, the
		/// read-only box is filled with a key from SyncKeyBuilder and the warning turns purple. The
		/// ID label, box and Activate button then follow that result.
		/// </summary>
		void CheckHIDMode()
		{
            Trace.WriteLine(" == == ===== ");
            foreach (var s in Enum.GetValues(typeof(ActionKind)))
                Trace.WriteLine(s.ToString());
            Trace.WriteLine(" --- --- ------ ");
            bool bvalid = LicenseStatus.GetLicense().dle() == ActionKind.HID || LicenseStatus.GetLicense().fh() == ActionKind.HID;
			if (bvalid)
			{
                Trace.WriteLine("CheckHIDMode: TRUE " + LicenseStatus.GetLicense().dle());
				eHID.Text = KeyBuilding.SyncKeyBuilder.BuildKey(false, false, false, true, true, false);
                lbWarn.Text = garroTec.Properties.Resources.msg001;
                lbWarn.ForeColor = System.Drawing.Color.Purple;
			}
            else
            {
                Trace.WriteLine("CheckHIDMode: FALSE " + LicenseStatus.GetLicense().dle());
            }
			lHID.Visible = bvalid;
			eHID.Visible = bvalid;
			bActivate.Visible = bvalid;
		}

		/// <summary>
		/// Setting DialogResult on a modal form closes it; ShowMessage does not read the result.
		/// </summary>
		void BCloseClick(object sender, EventArgs e)
		{
			DialogResult = DialogResult.OK;
		}

		void BBuyNowClick(object sender, EventArgs e)
		{
			Process.Start(BuyUrl);
		}

		void LinkLabelClicked(object sender, LinkLabelLinkClickedEventArgs e)
		{
			// The link's own text is launched, so each link label's Text must be something
			// Process.Start can open; failures are ignored.
			try{Process.Start(((Control)sender).Text);}catch{}
		}

		/// <summary>
		/// The case-insensitive comparison skips copying a file onto itself, for example when the
		/// picked file already lies in the license folder. Otherwise, a file with the same name is
		/// overwritten so the next scan finds the new one.
		/// </summary>
		void StoreLicenseFile(string fileName)
		{
			string target = Path.Combine(GetLicenseFolder(), Path.GetFileName(fileName));
            bool same = string.Compare(target, fileName, true) == 0;
            if (!same)
			{
				Trace.WriteLine("Copy license file from "+fileName+" to "+target);
				File.Copy(fileName, target, true);
			}
		}

		/// <summary>
		/// There are three outcomes. OK shows Title, Name and Email from the license, stores the
		/// file and makes it the current key. HID stores the file and switches to place-ID mode.
		/// Anything else shows a resource message. Exceptions are shown and not rethrown, so
		/// callers check the status themselves.
		/// </summary>
		void LoadLicense(string fileName)
		{
			try
			{
                licenseAttempted = true;
                LicenseStatus.ActivateLicenseKey(fileName);
                
				if(LicenseStatus.GetLicense().dle()==ActionKind.OK)
				{
					Trace.WriteLine(" license is OK and store now");
					StringBuilder msg = new StringBuilder();
					var p = LicenseStatus.GetLicense();

					msg.AppendLine(p.OLe()["Title"].ToString());
					msg.AppendLine("Name: "+p.OLe()["Name"].ToString());
					msg.AppendLine("Email: "+p.OLe()["Email"].ToString());
					StoreLicenseFile(fileName);
					LicenseStatus.SetLicenseKey(fileName);

					MessageBox.Show(msg.ToString(), "Product is Licensed for", MessageBoxButtons.OK, MessageBoxIcon.Information);
				}
				else if
					(
						(LicenseStatus.GetLicense().fh() == ActionKind.HID) ||
						(LicenseStatus.GetLicense().dle() == ActionKind.HID)
					)
				{
					Trace.WriteLine(" license requests HID validation");
					StoreLicenseFile(fileName);
					CheckHIDMode();
				}
				else
					MessageBox.Show(garroTec.Properties.Resources.msg004);
			}
			catch(Exception ex)
			{
				MessageBox.Show(ex.Message+"\n\r"+ex.ToString(), "Error", MessageBoxButtons.OK, MessageBoxIcon.Error);
			}
		}

		void BActivateClick (object sender,EventArgs e)
		{
			if (activationService == null)
				ActivateNow();
			else
				CancelActivation();
		}

		/// <summary>
		/// The request runs asynchronously, so the wait cursor covers only setup; the button stays
		/// as Cancel until HandleActivateHIDCompleted runs.
		/// </summary>
		void ActivateNow()
		{
			Cursor.Current = Cursors.WaitCursor;
			bActivate.Text = "Cancel";
			pbActivate.Visible = true;
			try
			{
				activationService = new ActivationService();
				activationService.Url = "http://licensing.vendor.example/ActivationService.asmx";
				activationService.ActivateHIDCompleted += HandleActivateHIDCompleted;
				activationService.ActivateHIDAsync(File.ReadAllBytes(licensePath), eHID.Text);
			}
			catch(Exception ex)
			{
				MessageBox.Show("Online Activation error: "+ex.Message);
			}
			finally
			{
				Cursor.Current = Cursors.Default;
			}
		}

		void HandleActivateHIDCompleted(object sender, ActivateHIDCompletedEventArgs args)
		{
			if (args.Cancelled)
			{
				bActivate.Text = "Activate";
			}
			else if (args.Error != null) 
			{
				bActivate.Text = "Activate";
				MessageBox.Show(args.Error.Message, "ERROR", MessageBoxButtons.OK, MessageBoxIcon.Error);
			} 
			else 
			{
                // The temp name is built from the place ID; an ID of ABC gives
                // nrCommNET_ABC.license in the temp folder. LoadLicense then also copies it into
                // the license folder.
                string tmpLicensePath=Path.Combine( Path.GetTempPath(), "nrCommNET_" + eHID.Text + ".license");
				File.WriteAllBytes(tmpLicensePath, args.Result);
                LoadLicense(tmpLicensePath);
                // The temp copy is deleted only on OK, with deletion errors ignored; the form
                // closes either way through the finally block.
                if (LicenseStatus.GetLicense().dle() == ActionKind.OK)
                {
                    try
                    { File.Delete(tmpLicensePath); }
                    catch{}
                    finally
                    { DialogResult = DialogResult.OK; }
                }
			}
			// Clearing the service in every outcome lets the next Activate click start a fresh
			// request.
			if (activationService != null)
				activationService.Dispose();
			activationService = null;
			pbActivate.Visible = false;
		}

		/// <summary>
		/// The request was started without a user state, so cancelling with null targets it; the
		/// completion handler then sees Cancelled and resets the button text.
		/// </summary>
		void CancelActivation()
		{
			if (activationService != null)
				activationService.CancelAsync(null);
		}

        /// <summary>
        /// Creates the list before any static method can clear or fill it.
        /// </summary>
        static NagDialog() {
            hidLicenses= new List<string>();
        }
    }
}
