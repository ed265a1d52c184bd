/*
 * Trial reminder form with a static entry point, ShowMessage, that decides whether the form
 * appears at all. ShowMessage first searches a licenses folder under common application data for
 * license files and loads each one; if one reports OK, it is registered and no form is shown.
 * Otherwise a lock file in the temp folder keeps the form from appearing more than about once a
 * minute, and the static licenseAttempted flag stops any later call in the process from showing it
 * again. Inside the form, picking a license file loads it, copies it into the licenses folder and
 * registers it. A license waiting on a place ID instead shows the activation controls, where
 * Activate sends the picked file and the ID to a web service and loads the license it returns. The
 * Load handler shows the license, buy and activation buttons only at design time.
 */
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.Drawing;
using System.IO;
using System.Windows.Forms;
using Actions;
using LicenseService = be.HostApplication;

namespace NrLicensing
{
    [MarkerAttributes.SingleUse]
    internal class NagDialog : Form
    {
        /// <summary>
        /// Relative path; GetLicensesFolder joins it under the common application data folder, and
        /// every search and copy uses that joined path.
        /// </summary>
        const string licensesFloder = @"DrateNix\nrCommNET\Licenses";
        const string licensesSearchPattern = "*.license";
        const string nrCommNetWebUrl = "http://www.dratenix.example/nrcommnet/buy.html";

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
        /// Set as soon as any license file is loaded, whether by the folder search or by this form;
        /// from then on ShowMessage returns at once for the rest of the process, even if that
        /// license failed.
        /// </summary>
        private static bool licenseAttempted;
        /// <summary>
        /// Filled by the folder search with files whose status came back MISMATCH_HID; cleared when
        /// each search starts and again when a file is accepted.
        /// </summary>
        private static List<string> defaultlicenseFile;
        /// <summary>
        /// Set only by the license picker; OnlineActivate reads this file's bytes, so activation
        /// depends on a file having been picked first.
        /// </summary>
        private string licenseFile;
        /// <summary>
        /// Not null while an activation request is running; Activate_Click uses this to choose
        /// between starting and cancelling, and the completion handler disposes it and sets it back
        /// to null.
        /// </summary>
        private garroTec.WsLicensing.ActivationService _ws;

        static NagDialog()
        {
            // Same guard as IntegrityGuard: on a mismatch, Halt is called in an endless loop, so
            // the type never finishes initializing and ShowMessage can never run.
            if (global::ResourceStrings.KeyChecker.ComputeHash(System.Convert.ToBase64String(typeof(NagDialog).Assembly.GetName().GetPublicKeyToken()), "Ple") != "7AdxJ9ksNfyo2iNLQvj15tm13hH6459lRvD/hk3vxLY=")
                while (true)
                    global::ResourceStrings.KeyChecker.Halt();
            global::Utilities.Coordinator.Initialize();

            // Must exist before the first ShowMessage, because the folder search clears it before
            // anything else.
            defaultlicenseFile = new List<string>();
        }

        // Methods
        protected override void Dispose(bool disposing)
        {
            if (disposing && (components != null))
            {
                components.Dispose();
            }
            base.Dispose(disposing);
        }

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
            this.bLicense.Click += new System.EventHandler(this.bLicense_Click);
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
            this.bBuyNow.Click += new System.EventHandler(this.bBuyNow_Click);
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
            this.lbWarn.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Left | System.Windows.Forms.AnchorStyles.Right)));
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
            this.linkLabel1.Text = "http://www.dratenix.example/nrcommnet/";
            this.linkLabel1.LinkClicked += new System.Windows.Forms.LinkLabelLinkClickedEventHandler(this.linkLabel1_LinkClicked);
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
            this.linkLabel2.Text = "mailto:support@dratenix.example";
            this.linkLabel2.LinkClicked += new System.Windows.Forms.LinkLabelLinkClickedEventHandler(this.linkLabel1_LinkClicked);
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
            this.eHID.BackColor = System.Drawing.SystemColors.Window;
            this.eHID.BorderStyle = System.Windows.Forms.BorderStyle.FixedSingle;
            this.eHID.Location = new System.Drawing.Point(244, 125);
            this.eHID.Name = "eHID";
            this.eHID.ReadOnly = true;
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
            this.bActivate.Click += new System.EventHandler(this.Activate_Click);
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
            this.Load += new System.EventHandler(this.NrNagDialog_Load);
            ((System.ComponentModel.ISupportInitialize)(this.pictureBox1)).EndInit();
            this.ResumeLayout(false);
            this.PerformLayout();

        }

        /// <summary>
        /// Builds the licenses folder path and creates the folder if missing. Errors are only
        /// traced, so the caller may get a path that does not exist, or an empty string if building
        /// the path itself threw.
        /// </summary>
        private static string GetLicensesFolder()
        {
            string folder = String.Empty;
            try
            {
                folder = System.IO.Path.Combine(
                            Environment.GetFolderPath(Environment.SpecialFolder.CommonApplicationData),
                            licensesFloder);

                if (!String.IsNullOrEmpty(folder) && !System.IO.Directory.Exists(folder))
                    System.IO.Directory.CreateDirectory(folder);
            }
            catch (Exception e)
            {
                System.Diagnostics.Trace.WriteLine(e.Message);
            }
            return folder;
        }

        /// <summary>
        /// Created only by ShowMessage in this file; the form is shown modally and closes by
        /// setting DialogResult.
        /// </summary>
        public NagDialog()
        {
            global::Utilities.Coordinator.Initialize();

            components = null;            
            InitializeComponent();
        }

        /// <summary>
        /// Decides whether to show the form, in this order: already tried, a valid license on disk,
        /// shown too recently; only if none of these applies is the form shown.
        /// </summary>
        public static void ShowMessage(string message)
        {
            // Once any license has been loaded, the form is never shown again in this process,
            // whatever the license status was.
            if (licenseAttempted)
                return; // nag message is proceed

            // if any License file is ready the Nag dialog no need
            if (TryFindAndLoadLicense())
                return;
                        
            string lockFile = String.Empty;
            try
            {
                // GetTempPath ends with a directory separator, so plain concatenation yields a
                // file directly inside the temp folder.
                lockFile = Path.GetTempPath() + "nrCommNET.lock";
                if (!File.Exists(lockFile))
                    File.Create(lockFile).Dispose();
                else
                {
                    // Compares now with the lock file's last access plus one minute. Example: last
                    // access 10:00:00, now 10:00:30, against 10:01:00 gives a negative result, so
                    // the access time is refreshed and the form is skipped; at 10:01:10 it is
                    // shown. Because each skip refreshes the time, calls spaced under a minute
                    // apart keep suppressing it.
                    var result = DateTime.Compare(DateTime.Now, System.IO.File.GetLastAccessTime(lockFile).AddMinutes(1));
                    if (result < 0)
                    {
                        System.IO.File.SetLastAccessTime(lockFile, DateTime.Now);
                        return;
                    }
                }
            }
            catch (Exception ex)
            {
                // A failure with the lock file does not block the form; execution falls through
                // and shows it.
                System.Diagnostics.Trace.WriteLine("static Error0 ...." + ex.Message);
            }

            try
            {
                NagDialog nagDialog = new NagDialog();
                // Modal, so this call blocks until the form closes.
                nagDialog.ShowDialog();
            }
            catch (Exception ex)
            {
                System.Diagnostics.Debug.WriteLine("static Error1 ...." + ex.Message);
            }

            try
            {
                // Stamps the lock file after the form closes, so the next minute is suppressed;
                // skipped if the path was never built.
                if (!String.IsNullOrEmpty(lockFile))
                    System.IO.File.SetLastAccessTime(lockFile, DateTime.Now);
            }
            catch (Exception ex)
            {
                System.Diagnostics.Trace.WriteLine("static Error2 ...." + ex.Message);
            }
        }

        /// <summary>
        /// Searches the licenses folder and its subfolders and loads each file in turn; the first
        /// one whose status reads OK is registered, and true is returned. Files waiting on a place
        /// ID are collected in defaultlicenseFile, and any other status is passed over.
        /// licenseAttempted is set once a single file exists, so a folder holding only bad licenses
        /// still stops later calls after one showing.
        /// </summary>
        private static bool TryFindAndLoadLicense()
        {
            defaultlicenseFile.Clear();
            string[] licenseFiles = Directory.GetFiles(GetLicensesFolder(), licensesSearchPattern, SearchOption.AllDirectories);
            if (licenseFiles == null || licenseFiles.Length == 0)
                return false;

            foreach (string licenseFile in licenseFiles)
            {
                licenseAttempted = true;
                LicenseService.LoadLicenseFile(licenseFile);

                // The status is read right after each load, so the loop treats it as the result
                // for that file.
                if (LicenseService.GetInstance().GetStatus() == LicenseStatus.OK)
                {
                    System.Diagnostics.Trace.WriteLine("TryFindAndLoadLicense() ... OK " + licenseFile);
                    LicenseService.RegisterLicense(licenseFile);
                    defaultlicenseFile.Clear();
                    return true;
                }
                else if (LicenseService.GetInstance().GetStatus() == LicenseStatus.MISMATCH_HID)
                {
                    defaultlicenseFile.Add(licenseFile);
                }
            }
            return false;
        }

        // Event handling
        private void NrNagDialog_Load(object sender, EventArgs e)
        {
            // LicenseManager reports Designtime only inside the designer; at run time this is
            // false.
            bool designMode = System.ComponentModel.LicenseManager.UsageMode == System.ComponentModel.LicenseUsageMode.Designtime;
            Trace.WriteLine("Load dialog ...");
            // for design time
            bActivate.Visible = lHID.Visible = bLicense.Visible = bBuyNow.Visible = eHID.Visible = designMode;
            if (designMode)
            {
                Trace.WriteLine("Design mode !!!");
                CheckHIDMode();
            }
            else
            {
                Trace.WriteLine("Runtime mode!!!");
                lbWarn.Text = "This application uses trial version of nrComm NET.";                
            }
        }

        /// <summary>
        /// Loads the chosen file through LoadLicense and closes the form only if the status is then
        /// OK; otherwise the form stays open, for example so the place ID path can continue.
        /// </summary>
        private void bLicense_Click(object sender, EventArgs e)
        {
            OpenFileDialog openLicense = new OpenFileDialog();

            openLicense.InitialDirectory = "c:\\";
            openLicense.Filter = "license files (*.license)|*.license|All files (*.*)|*.*";
            openLicense.FilterIndex = 1;
            openLicense.CheckFileExists = true;
            openLicense.CheckPathExists = true;
            openLicense.RestoreDirectory = true;

            if (openLicense.ShowDialog() == DialogResult.OK)
            {
                // Kept for OnlineActivate, which sends this file's contents to the activation
                // service.
                licenseFile = openLicense.FileName;                

                LoadLicense(openLicense.FileName);
                if (LicenseService.GetInstance().GetStatus() == LicenseStatus.OK)
                {
                    DialogResult = DialogResult.OK;
                }
            }
            openLicense.Dispose();
        }

        /// <summary>
        /// Place ID mode applies when either the general status or the ID status is MISMATCH_HID.
        /// It fills the read-only ID box, changes the warning to a purple message and shows the ID
        /// and Activate controls. Otherwise it hides them.
        /// </summary>
        void CheckHIDMode()
        {
            Trace.WriteLine(" == == ===== ");
            // Traces every LicenseStatus value, for diagnostics only.
            foreach (LicenseStatus state in Enum.GetValues(typeof(LicenseStatus)))
            {
                Trace.WriteLine(state.ToString());
            }
            Trace.WriteLine(" --- --- ------ ");

            bool HIDMode = LicenseService.GetInstance().GetStatus() == LicenseStatus.MISMATCH_HID || LicenseService.GetInstance().GetHidStatus() == LicenseStatus.MISMATCH_HID;
            if(HIDMode)
            {
                Trace.WriteLine("CheckHIDMode: TRUE " + LicenseService.GetInstance().GetStatus());
                eHID.Text = Utilities2.ThreadSafeFormatter.FormatLocked(false, false, false, true, true, false);
                lbWarn.Text = garroTec.Properties.Resources.msg001;
                lbWarn.ForeColor = Color.Purple;
            }
            else
                Trace.WriteLine("CheckHIDMode: FALSE "+ LicenseService.GetInstance().GetStatus());
            
            lHID.Visible = eHID.Visible = bActivate.Visible =  HIDMode;
        }

        private void bClose_Click(object sender, EventArgs e)
        {
            DialogResult = DialogResult.OK;
        }

        private void bBuyNow_Click(object sender, EventArgs e)
        {
            System.Diagnostics.Process.Start(nrCommNetWebUrl);
        }

        /// <summary>
        /// Shared by both link labels: the clicked label's own text is handed to Process.Start, and
        /// any failure to open it is ignored.
        /// </summary>
        private void linkLabel1_LinkClicked(object sender, LinkLabelLinkClickedEventArgs e)
        {
            try
            {
                System.Diagnostics.Process.Start(((LinkLabel)sender).Text);
            }
            catch
            {
            }
        }
        
        /// <summary>
        /// Copies a license into the licenses folder under its own file name, overwriting a file of
        /// the same name, so the folder search at the next start finds it. Example: C:\x\a.license
        /// goes to the licenses folder as a.license; a file picked from that folder is not copied,
        /// because the two paths compare equal when case is ignored.
        /// </summary>
        private void CopyLicenseIfNeeded(string licensePath)
        {
            string outFile = System.IO.Path.Combine(GetLicensesFolder(),  Path.GetFileName(licensePath));
            if (String.Compare(outFile, licensePath, true) != 0)
            {
                Trace.WriteLine("Copy license file from " + licensePath + " to " + outFile);
                System.IO.File.Copy(licensePath, outFile, true);
            }
        }

        /// <summary>
        /// Three outcomes: OK shows the owner details, copies and registers the file; a place ID
        /// mismatch copies the file and switches to place ID mode; anything else shows an error
        /// message. Any exception, including a missing property, ends in an error box rather than
        /// leaving the handler.
        /// </summary>
        private void LoadLicense(string licensePath)
        {
            try
            {
                licenseAttempted = true;
                LicenseService.LoadLicenseFile(licensePath);

                if (LicenseService.GetInstance().GetStatus() == LicenseStatus.OK)
                {
                    System.Diagnostics.Trace.WriteLine(" license is OK and store now");
                    string msg;
                    msg = LicenseService.GetInstance().GetProperties()["Title"].ToString();
                    msg += Environment.NewLine;
                    msg += "Name: " + LicenseService.GetInstance().GetProperties()["Name"].ToString();
                    msg += Environment.NewLine;
                    msg += "Email: " + LicenseService.GetInstance().GetProperties()["Email"].ToString();
                    msg += Environment.NewLine;
                    // Copied before registering, and registered under the path as given, not the
                    // copy.
                    CopyLicenseIfNeeded(licensePath);
                    LicenseService.RegisterLicense(licensePath);
                    System.Windows.Forms.MessageBox.Show(msg, "Product is Licensed for", MessageBoxButtons.OK, MessageBoxIcon.Asterisk);
                }
                else if (LicenseService.GetInstance().GetHidStatus() == LicenseStatus.MISMATCH_HID || LicenseService.GetInstance().GetStatus() == LicenseStatus.MISMATCH_HID)
                {
                    System.Diagnostics.Trace.WriteLine(" license requests HID validation");
                    CopyLicenseIfNeeded(licensePath);
                    CheckHIDMode();
                }
                else
                {
                    System.Windows.Forms.MessageBox.Show(garroTec.Properties.Resources.msg004);
                }
            }
            catch (Exception ex)
            {
                System.Windows.Forms.MessageBox.Show(ex.Message+"\n\r"+ex.ToString(), "Error", MessageBoxButtons.OK, MessageBoxIcon.Error);
            }
        }

        /// <summary>
        /// One button toggles: with no request running it starts activation, otherwise it cancels
        /// the running one.
        /// </summary>
        private void Activate_Click(object sender, EventArgs e)
        {
            if (_ws == null)
                OnlineActivate();
            else
                CancelActivate();
        }

        /// <summary>
        /// Switches the button to Cancel and shows the progress bar, then starts the request
        /// asynchronously, so the wait cursor only covers setup. If the picked file cannot be read,
        /// only a message is shown.
        /// </summary>
        private void OnlineActivate()
        {
            Cursor.Current = Cursors.WaitCursor;
            bActivate.Text = "Cancel";
            pbActivate.Visible = true;

            try
            {                
                _ws = new garroTec.WsLicensing.ActivationService();
                _ws.Url = "http://licensing.nrcommlib.example/ActivationService.asmx";
                _ws.ActivateHIDCompleted += _ws_ActivateHIDCompleted;
                _ws.ActivateHIDAsync(System.IO.File.ReadAllBytes(licenseFile), eHID.Text);
            }
            catch(Exception ex)
            {
                MessageBox.Show("Online Activation error: " + ex.Message);
            }
            finally
            {
                Cursor.Current = Cursors.Default;
            }
        }

        /// <summary>
        /// Runs when the request finishes or is cancelled. On success, the returned bytes are
        /// written to a temp license file and loaded through LoadLicense, and the form closes only
        /// if the status reads OK. In every case the client is disposed and cleared and the
        /// progress bar hidden. The button text is reset only on cancel or error.
        /// </summary>
        private void _ws_ActivateHIDCompleted(object sender, garroTec.WsLicensing.ActivateHIDCompletedEventArgs e)
        {
            if (e.Cancelled)
                bActivate.Text = "Activate";
            else
            {
                if (e.Error != null)
                {
                    bActivate.Text = "Activate";
                    MessageBox.Show(e.Error.Message, "ERROR", MessageBoxButtons.OK, MessageBoxIcon.Error);
                }
                else
                {
                    // Example: place ID ABC gives nrCommNET_ABC.license in the temp folder;
                    // LoadLicense then copies it into the licenses folder under that name if it is
                    // accepted or waiting on a place ID.
                    string tmpLicenseFilename = Path.Combine(Path.GetTempPath(), "nrCommNET_" + eHID.Text + ".license");
                    File.WriteAllBytes(tmpLicenseFilename, e.Result);
                    LoadLicense(tmpLicenseFilename);
                    if (LicenseService.GetInstance().GetStatus() == LicenseStatus.OK)
                    {
                        try
                        {
                            // Deleted only after an OK status; any other result leaves the temp
                            // file in place.
                            File.Delete(tmpLicenseFilename);
                        }
                        catch { }
                        DialogResult = DialogResult.OK;
                    }
                }
            }

            if(_ws !=null)
                _ws.Dispose();
            _ws = null;

            pbActivate.Visible = false;
        }

        /// <summary>
        /// Does nothing when no request is running.
        /// </summary>
        private void CancelActivate()
        {
            if (_ws != null)
                _ws.CancelAsync(null);
        }
    }
}
