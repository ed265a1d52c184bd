/*
 * Shows a trial reminder dialog unless a usable license file is found. The static ShowMessage
 * entry point returns early if an earlier load attempt already ran or if a license file in the
 * shared license folder loads with an OK status. Otherwise it shows the dialog, at most once per
 * minute, using a lock file in the temp folder. The dialog lets the user load a license file,
 * which is copied into that folder so later runs find it. When the license asks for a hardware ID,
 * a web service call trades the file and the ID for an activated license, which is loaded the same
 * way. The static TryExecution flag is shared by every load path.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Diagnostics;
using System.Drawing;
using System.IO;
using System.Text;
using System.Windows.Forms;

namespace Licensing.Dialogs
{
    internal class NagDialog : Form
    {
        /// <summary>
        /// Path relative to the common application data folder where accepted license files are
        /// kept and searched for.
        /// </summary>
        private const String LICENSE_SUBDIR = "DrateNix\\nrCommNET\\Licenses";
        private const String LICENSE_SUFFIX = "*.license";
        private const String BuyPage = "http://www.vendor.example/nrcommnet/buy.html";

        private System.ComponentModel.IContainer components;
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
        /// Set only by bLicense_Click and read by BeginActivateHid, which uploads this file for
        /// online activation.
        /// </summary>
        private string _lastLicenseFile;
        /// <summary>
        /// Non-null only while an activation request is in flight, so the Activate button acts as
        /// Cancel.
        /// </summary>
        private garroTec.WsLicensing.ActivationService _lHidWs;

        #region Windows Form Designer generated code

        /// <summary>
        /// Designer layout: wires the click, link and Load handlers; the marquee progress bar
        /// starts hidden and is shown only during activation.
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
            this.lbWarn.Anchor = ((System.Windows.Forms.AnchorStyles)(((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Left) | System.Windows.Forms.AnchorStyles.Right)));
            this.lbWarn.Font = new System.Drawing.Font("Microsoft Sans Serif", 9.75F, System.Drawing.FontStyle.Bold, System.Drawing.GraphicsUnit.Point, ((byte)(204)));
            this.lbWarn.ForeColor = System.Drawing.Color.Red;
            this.lbWarn.Location = new System.Drawing.Point(175, 57);
            this.lbWarn.Name = "lbWarn";
            this.lbWarn.Size = new System.Drawing.Size(301, 62);
            this.lbWarn.TabIndex = 3;
            this.lbWarn.Text = "You are using trial version. Please register. Legal copy does not show this nag dialog.";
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
            this.linkLabel1.Text = "http://www.vendor.example/nrcommnet/";
            this.linkLabel1.LinkClicked += new System.Windows.Forms.LinkLabelLinkClickedEventHandler(this.LinkClicked);
            // 
            // pictureBox1
            // 
            this.pictureBox1.BackColor = System.Drawing.Color.White;
            this.pictureBox1.Image = garroTec.Properties.Resources.nrCommNetNag;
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
            this.linkLabel2.Text = "mailto:support@vendor.example";
            this.linkLabel2.LinkClicked += new System.Windows.Forms.LinkLabelLinkClickedEventHandler(this.LinkClicked);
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
            this.bActivate.Click += new System.EventHandler(this.bActivate_Click);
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
            // NagDialog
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

        #endregion

        #region "LIC FILE Mgmt"

        /// <summary>
        /// Returns the license folder path, creating it if missing. On an exception it still
        /// returns whatever path was built: the combined path if Combine succeeded, or an empty
        /// string.
        /// </summary>
        private static string CreateLicenseSubdir()
        {
            var ret = string.Empty;
            try
            {
                ret = Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.CommonApplicationData), LICENSE_SUBDIR);
                if (!String.IsNullOrEmpty(ret))
                {
                    if (!Directory.Exists(ret))
                    {
                        Directory.CreateDirectory(ret);
                    }
                }

            }
            catch (Exception ex)
            {
                System.Diagnostics.Trace.WriteLine(ex.Message);
            }
            return ret;
        }
        #endregion

        protected override void Dispose(bool disposing)
        {
            if (disposing	&&  (components != null))
                components.Dispose();
            base.Dispose(disposing);
        }

        public NagDialog()
        {
            components = null;
            InitializeComponent();
        }

         
        
        /// <summary>
        /// The message argument is not read; the dialog text comes from the form itself.
        /// </summary>
        public static void ShowMessage( String message)
        {
            // TryExecution becomes true once any license load has been attempted and is never
            // reset here, so every later call returns at once.
            if (TryExecution)
            {
                return;
            }
            if (TryFindAndLoadLicense())
            {
                return;
            }

            var lockFile = string.Empty;

            try
            {
                // The lock file's last access time records when the dialog was last shown or
                // suppressed.
                lockFile = Path.GetTempPath() + "nrCommNET.lock";
                if (File.Exists(lockFile))
                {
                    // Suppresses the dialog if it was touched less than a minute ago, for example
                    // closed at T and called again at T+40s. Touching it again moves the window,
                    // so calls made every 40s keep it hidden.
                    if (DateTime.Compare(DateTime.Now, File.GetLastAccessTime(lockFile).AddMinutes(1)) < 0)
                    {
                        File.SetLastAccessTime(lockFile, DateTime.Now);
                        return;
                    }
                }
                else
                {
                    File.Create(lockFile).Dispose();
                }
            }
            catch (Exception ex)
            {
                Trace.WriteLine("static Error0 ...." + ex.Message);
            }

            try
            {
             
                // ShowDialog blocks until the user closes the form.
                var dialog = new NagDialog();
                dialog.ShowDialog();
            }
            catch (Exception ex)
            {
                System.Diagnostics.Debug.WriteLine("static Error1 ...." + ex.Message);
            }
            try
            {
                if (!string.IsNullOrEmpty(lockFile))
                {
                    // Stamps the close time, so the one-minute window starts after the dialog is
                    // dismissed, not when it opened.
                    File.SetLastAccessTime(lockFile, DateTime.Now);
                }
            }
            catch (Exception ex)
            {
                Trace.WriteLine("static Error2 ...." + ex.Message);
            }
        }

        #region "LIC FILE TEST"

        /// <summary>
        /// Also set when candidate files exist but none loads OK. The dialog is still shown that
        /// time, and later calls return early.
        /// </summary>
        private static bool TryExecution;

        /// <summary>
        /// Files whose status asked for hardware ID validation during the last search; cleared at
        /// the start of each search and on success.
        /// </summary>
        private static List<string> PossibleLicenseFiles = new List<string>();

        /// <summary>
        /// Searches the license folder and its subfolders and stops at the first file that gives an
        /// OK status, registering it. Returns false when the folder is empty, leaving TryExecution
        /// unchanged.
        /// </summary>
        private static bool TryFindAndLoadLicense()
        {
            PossibleLicenseFiles.Clear();
            var candidates = Directory.GetFiles(CreateLicenseSubdir(), LICENSE_SUFFIX,
                                                SearchOption.AllDirectories);
            if (candidates == null || candidates.Length == 0)
            {
                return false;
            }
            foreach (var file in candidates)
            {
                TryExecution = true;
                OEe.One.ActivateWithKey(file);
                if (OEe.One.GetHost().GetLicenseStatus() == OKe.ActivationRecord.kKOK)
                {
                    Trace.WriteLine("TryFindAndLoadLicense() ... OK " + file);
                    OEe.One.RegisterLicenseKey(file);
                    PossibleLicenseFiles.Clear();
                    return true;
                }
                if (OEe.One.GetHost().GetLicenseStatus() == OKe.ActivationRecord.kKRequestHID)
                {
                    PossibleLicenseFiles.Add(file);
                }
            }
            return false;
        }

        #endregion

        #region "GUI"

        /// <summary>
        /// License controls are visible only at design time. At runtime the user sees the warning,
        /// the links and Close only.
        /// </summary>
        private void NrNagDialog_Load(object sender, EventArgs e)
        {
            Trace.WriteLine("Load dialog ...");
            lHID.Visible = eHID.Visible = bLicense.Visible = bBuyNow.Visible = bActivate.Visible =
               LicenseManager.UsageMode == LicenseUsageMode.Designtime;
            if (LicenseManager.UsageMode == LicenseUsageMode.Designtime)
            {
                Trace.WriteLine("Design mode !!!");
               // Can hide the HID controls again or show them, depending on the license status.
               CheckHIDMode();
            }
            else
            {
                lbWarn.Text = "This application uses trial version of nrComm NET.";
                Trace.WriteLine("Runtime mode!!!");
            }
        }

        /// <summary>
        /// A file that loads with an OK status closes the dialog with OK. Other outcomes leave it
        /// open so the user can retry or activate.
        /// </summary>
        private void bLicense_Click(object sender, EventArgs e)
        {
            var dlg = new OpenFileDialog();
            dlg.InitialDirectory = @"c:\";
            dlg.Filter = "license files (*.license)|*.license|All files (*.*)|*.*";
            dlg.FilterIndex = 1;
            dlg.CheckFileExists = true;
            dlg.CheckPathExists = true;
            dlg.RestoreDirectory = true;
            if (dlg.ShowDialog() == DialogResult.OK)
            {
                _lastLicenseFile = dlg.FileName;
                TryFileLoadLicense(dlg.FileName);
                if (OEe.One.GetHost().GetLicenseStatus() == OKe.ActivationRecord.kKOK)
                {
                    DialogResult = DialogResult.OK;
                }
            }
            dlg.Dispose();
        }

        /// <summary>
        /// HID mode applies when either the license status or the internal status asks for a
        /// hardware ID. It fills the read-only ID box, replaces the warning with a resource message
        /// and shows the ID controls.
        /// </summary>
        private void CheckHIDMode()
        {
            Trace.WriteLine(" == == ===== ");
            // Writes every enum value to the trace output, which helps when reading the status
            // values logged below.
            foreach (var value in Enum.GetValues(typeof(OKe.ActivationRecord)))
            {
                Trace.WriteLine(value.ToString());    
            }
            Trace.WriteLine(" --- --- ------ ");
            var hidMode = OEe.One.GetHost().GetLicenseStatus() == OKe.ActivationRecord.kKRequestHID
                          || OEe.One.GetHost().GetInternalStatus() == OKe.ActivationRecord.kKRequestHID;
             
            if (hidMode)
            {
                Trace.WriteLine("CheckHIDMode: TRUE " + OEe.One.GetHost().GetLicenseStatus());
                eHID.Text = DeviceTools.Classes.SIDGenerator.GetID(false, false, false, true, true, false);

                lbWarn.Text = garroTec.Properties.Resources.msg001;
                lbWarn.ForeColor = Color.Purple;
            }
            else
            {
                Trace.WriteLine("CheckHIDMode: FALSE " + OEe.One.GetHost().GetLicenseStatus());
            }

            lHID.Visible = hidMode;
            eHID.Visible = hidMode;
            bActivate.Visible = hidMode;
        }

        /// <summary>
        /// Setting DialogResult on a modal form closes it.
        /// </summary>
        private void bClose_Click(object sender, EventArgs e)
        {
            DialogResult = DialogResult.OK;
        }


        private void bBuyNow_Click(object sender, EventArgs e)
        {
            System.Diagnostics.Process.Start(BuyPage);
        }

        /// <summary>
        /// Shared by both link labels: the label text itself is launched. A failure to launch is
        /// ignored so the dialog stays usable.
        /// </summary>
        private void LinkClicked(object sender, LinkLabelLinkClickedEventArgs e)
        {
            try
            {
                System.Diagnostics.Process.Start(((Control)sender).Text);
            }
            catch (Exception)
            {
            }
        }
        #endregion


        /// <summary>
        /// Copies the file into the license folder under the same name, overwriting any existing
        /// copy. The case-insensitive compare skips the copy when the file already is that copy.
        /// </summary>
        private void CopyLicFile(string file)
        {
            
            var copyName = Path.Combine(CreateLicenseSubdir(),Path.GetFileName(file));
            if (String.Compare(copyName, file, true) != 0)
            {
            Trace.WriteLine("Copy license file from " + file + " to " + copyName);
                File.Copy(file, copyName, true);
            }
        }

        /// <summary>
        /// An OK status shows the Title, Name and Email license entries, copies and registers the
        /// file. A hardware ID request copies the file and switches to HID mode; any other status
        /// shows a resource message. Exceptions, such as a missing data key, are shown in an error
        /// box.
        /// </summary>
        private void TryFileLoadLicense(string file)
        {
            try
            {
                TryExecution = true;
                OEe.One.ActivateWithKey(file);
                if (OEe.One.GetHost().GetLicenseStatus() == OKe.ActivationRecord.kKOK)
                {
                    Trace.WriteLine(" license is OK and store now");
                    StringBuilder strb = new StringBuilder();
                    strb.AppendLine(OEe.One.GetHost().GetLicenseData()["Title"].ToString());
                    strb.AppendLine("Name: "+OEe.One.GetHost().GetLicenseData()["Name"].ToString());
                    strb.AppendLine("Email: "+OEe.One.GetHost().GetLicenseData()["Email"].ToString());
                    CopyLicFile(file);
                    OEe.One.RegisterLicenseKey(file);   
                    MessageBox.Show(strb.ToString(), "Product is Licensed for", MessageBoxButtons.OK, MessageBoxIcon.Asterisk);
                    return;
                }
                if (OEe.One.GetHost().GetLicenseStatus() == OKe.ActivationRecord.kKRequestHID
                    || OEe.One.GetHost().GetInternalStatus() == OKe.ActivationRecord.kKRequestHID)
                {
                    Trace.WriteLine(" license requests HID validation");
                    CopyLicFile(file);
                    CheckHIDMode();
                }
                else
                {
                    MessageBox.Show(garroTec.Properties.Resources.msg004); 
                }
            }catch (Exception ex)
            {
                MessageBox.Show(ex.Message+"\n\r"+ex.ToString(),
                    "Error",MessageBoxButtons.OK,MessageBoxIcon.Error);
            }

        }

        #region " ACTIVATE HID"
           /// <summary>
           /// Toggles between starting and cancelling, based on whether a request is in flight.
           /// </summary>
           private void bActivate_Click(object sender, EventArgs e)
           {
               if (_lHidWs == null)
               {
                   BeginActivateHid();
               }
               else
               {
                   CancelActivateHid();
               }
           }

        private void BeginActivateHid()
        {
            // The wait cursor covers only the setup, because the call below returns before the
            // service answers.
            Cursor.Current = Cursors.WaitCursor;
            bActivate.Text = "Cancel";
            pbActivate.Visible = true;
                try 
                {
                    _lHidWs = new garroTec.WsLicensing.ActivationService();

                    _lHidWs.Url = "http://licensing.vendor.example/ActivationService.asmx";
 
                      
                    _lHidWs.ActivateHIDCompleted += _lHidWs_ActivateHIDCompleted;
                    // Sends the raw bytes of the last chosen license file with the displayed ID.
                    // The result arrives in _lHidWs_ActivateHIDCompleted.
                    _lHidWs.ActivateHIDAsync(File.ReadAllBytes(_lastLicenseFile), eHID.Text);
                }
                catch (Exception ex)
                {
                    MessageBox.Show("Online Activation error: " + ex.Message);
                }
            Cursor.Current = Cursors.Default;
        }

        /// <summary>
        /// Updates controls directly, relying on the event-based async pattern raising completion
        /// on the UI thread that started the call.
        /// </summary>
        void _lHidWs_ActivateHIDCompleted(object sender, garroTec.WsLicensing.ActivateHIDCompletedEventArgs e)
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
                    MessageBox.Show(e.Error.Message,"ERROR",MessageBoxButtons.OK,MessageBoxIcon.Error);
                }
                else
                {
                    // The file name includes the hardware ID. TryFileLoadLicense copies it into
                    // the license folder, so the temp copy can be deleted once it loads OK.
                    var f = Path.Combine(Path.GetTempPath(), "nrCommNET_"+eHID.Text+".license");
                    File.WriteAllBytes(f,e.Result);
                    TryFileLoadLicense(f);
                    if (OEe.One.GetHost().GetLicenseStatus() == OKe.ActivationRecord.kKOK)
                    {
                        try
                        {
                            File.Delete(f); 
                        }
                        catch
                        {
                        }
                        DialogResult = DialogResult.OK;
                    }
                 }
            }

            // Dropping the service on every outcome lets the next Activate click start a fresh
            // request.
            if (_lHidWs != null)
            {
                _lHidWs.Dispose();
            }
            _lHidWs = null;
            pbActivate.Visible = false;

        }

        private void CancelActivateHid()
        {
            if (_lHidWs != null)
            {
                // Passing null matches the user state of the call started without one. The
                // completion handler then runs with Cancelled set and restores the button.
                _lHidWs.CancelAsync(null);
            }

        }
        #endregion
    }

}
