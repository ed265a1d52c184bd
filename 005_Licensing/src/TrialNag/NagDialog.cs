using System;
using System.Collections.Generic;
using System.Windows.Forms;
using System.IO;
using System.Diagnostics;
using System.Drawing;
using System.Text;
using System.ComponentModel;

using garroTec;
using garroTec.WsLicensing;

#pragma warning disable 1591

namespace TrialNag
{
    /// <summary>
    /// nrComm NET Nag
    /// </summary>
    [CopyProtection]
    class NagDialog : Form
    {
        const string LicenseFolder = @"DrateNix\nrCommNET\Licenses";
        const string LicenseMask = "*.license";
        const string BuyUrl = "http://www.vendor.example/nrcommnet/buy.html";

        private global::System.ComponentModel.IContainer components = null;
        protected override void Dispose( bool disposing )
        {
            if( disposing && components != null ) components.Dispose();
            base.Dispose( disposing );
        }

        private Button bLicense;
        private Button bBuyNow;
        private Button bClose;
        private Label lbWarn;
        private LinkLabel lnkHome;
        private PictureBox pictureBox;
        private Label lbTitle;
        private LinkLabel lnkSupport;
        private Label lbCopyright;
        private TextBox eHID;
        private Label lHID;
        private Button bActivate;
        private ProgressBar pbActivate;

        #region Initialization
        void InitializeComponent()
        {
            this.bLicense = new Button();
            this.bBuyNow = new Button();
            this.bClose = new Button();
            this.lbWarn = new Label();
            this.lnkHome = new LinkLabel();
            this.pictureBox = new PictureBox();
            this.lbTitle = new Label();
            this.lnkSupport = new LinkLabel();
            this.lbCopyright = new Label();
            this.eHID = new TextBox();
            this.lHID = new Label();
            this.bActivate = new Button();
            this.pbActivate = new ProgressBar();
            ( (global::System.ComponentModel.ISupportInitialize)this.pictureBox ).BeginInit();
            this.SuspendLayout();
            // 
            // bLicense
            // 
            this.bLicense.Anchor = AnchorStyles.Bottom | AnchorStyles.Left;
            this.bLicense.BackColor = global::System.Drawing.SystemColors.Control;
            this.bLicense.Location = new global::System.Drawing.Point( 281, 211 );
            this.bLicense.Name = "bLicense";
            this.bLicense.Size = new global::System.Drawing.Size( 90, 32 );
            this.bLicense.TabIndex = 1;
            this.bLicense.Text = "License file ...";
            this.bLicense.UseVisualStyleBackColor = false;
            this.bLicense.Click += new EventHandler( this.bLicense_Click );
            // 
            // bBuyNow
            // 
            this.bBuyNow.Anchor = ( (global::System.Windows.Forms.AnchorStyles)( ( global::System.Windows.Forms.AnchorStyles.Bottom | global::System.Windows.Forms.AnchorStyles.Right ) ) );
            this.bBuyNow.BackColor = global::System.Drawing.SystemColors.Control;
            this.bBuyNow.Location = new global::System.Drawing.Point( 180, 211 );
            this.bBuyNow.Name = "bBuyNow";
            this.bBuyNow.Size = new global::System.Drawing.Size( 90, 32 );
            this.bBuyNow.TabIndex = 0;
            this.bBuyNow.Text = "Buy Now!";
            this.bBuyNow.UseVisualStyleBackColor = false;
            this.bBuyNow.Click += new global::System.EventHandler( this.bBuyNow_Click );
            // 
            // bClose
            // 
            this.bClose.Anchor = ( (global::System.Windows.Forms.AnchorStyles)( ( global::System.Windows.Forms.AnchorStyles.Bottom | global::System.Windows.Forms.AnchorStyles.Right ) ) );
            this.bClose.BackColor = global::System.Drawing.SystemColors.Control;
            this.bClose.Location = new global::System.Drawing.Point( 383, 211 );
            this.bClose.Name = "bClose";
            this.bClose.Size = new global::System.Drawing.Size( 90, 32 );
            this.bClose.TabIndex = 2;
            this.bClose.Text = "Close";
            this.bClose.UseVisualStyleBackColor = false;
            this.bClose.Click += new global::System.EventHandler( this.bClose_Click );
            // 
            // lbWarn
            // 
            this.lbWarn.Anchor = ( (global::System.Windows.Forms.AnchorStyles)( ( ( global::System.Windows.Forms.AnchorStyles.Top | global::System.Windows.Forms.AnchorStyles.Left )
            | global::System.Windows.Forms.AnchorStyles.Right ) ) );
            this.lbWarn.Font = new global::System.Drawing.Font( "Microsoft Sans Serif", 9.75F, global::System.Drawing.FontStyle.Bold, global::System.Drawing.GraphicsUnit.Point, ( (byte)( 204 ) ) );
            this.lbWarn.ForeColor = System.Drawing.Color.Red;
            this.lbWarn.Location = new global::System.Drawing.Point( 175, 57 );
            this.lbWarn.Name = "lbWarn";
            this.lbWarn.Size = new System.Drawing.Size( 301, 62 );
            this.lbWarn.TabIndex = 3;
            this.lbWarn.Text = "You are using trial version. Please register. Legal copy does not show this nag di" +
                "alog.";
            // 
            // linkLabel1
            // 
            this.lnkHome.Anchor = ( (global::System.Windows.Forms.AnchorStyles)( ( global::System.Windows.Forms.AnchorStyles.Bottom | global::System.Windows.Forms.AnchorStyles.Right ) ) );
            this.lnkHome.AutoSize = true;
            this.lnkHome.Location = new global::System.Drawing.Point( 262, 166 );
            this.lnkHome.Name = "linkLabel1";
            this.lnkHome.Size = new System.Drawing.Size( 214, 13 );
            this.lnkHome.TabIndex = 4;
            this.lnkHome.TabStop = true;
            this.lnkHome.Text = "http://www.vendor.example/nrcommnet/";
            this.lnkHome.LinkClicked += new LinkLabelLinkClickedEventHandler( this.link_LinkClicked );
            // 
            // pictureBox1
            // 
            this.pictureBox.BackColor = global::System.Drawing.Color.White;
            this.pictureBox.Image = global::garroTec.Properties.Resources.nrCommNetNag;
            this.pictureBox.Location = new global::System.Drawing.Point( 12, 4 );
            this.pictureBox.Name = "pictureBox1";
            this.pictureBox.Size = new global::System.Drawing.Size( 150, 190 );
            this.pictureBox.SizeMode = PictureBoxSizeMode.AutoSize;
            this.pictureBox.TabIndex = 5;
            this.pictureBox.TabStop = false;
            // 
            // label2
            // 
            this.lbTitle.AutoSize = true;
            this.lbTitle.Font = new global::System.Drawing.Font( "Microsoft Sans Serif", 11.25F, global::System.Drawing.FontStyle.Bold, global::System.Drawing.GraphicsUnit.Point, ( (byte)( 204 ) ) );
            this.lbTitle.Location = new System.Drawing.Point( 177, 11 );
            this.lbTitle.Name = "label2";
            this.lbTitle.Size = new System.Drawing.Size( 111, 18 );
            this.lbTitle.TabIndex = 6;
            this.lbTitle.Text = "nrComm NET";
            // 
            // linkLabel2
            // 
            this.lnkSupport.Anchor = ( (global::System.Windows.Forms.AnchorStyles)( ( global::System.Windows.Forms.AnchorStyles.Bottom | global::System.Windows.Forms.AnchorStyles.Right ) ) );
            this.lnkSupport.AutoSize = true;
            this.lnkSupport.Location = new System.Drawing.Point( 306, 181 );
            this.lnkSupport.Name = "linkLabel2";
            this.lnkSupport.Size = new System.Drawing.Size( 170, 13 );
            this.lnkSupport.TabIndex = 7;
            this.lnkSupport.TabStop = true;
            this.lnkSupport.Text = "mailto:support@vendor.example";
            this.lnkSupport.LinkClicked += new LinkLabelLinkClickedEventHandler( this.link_LinkClicked );
            // 
            // label3
            // 
            this.lbCopyright.AutoSize = true;
            this.lbCopyright.Location = new System.Drawing.Point( 176, 34 );
            this.lbCopyright.Name = "label3";
            this.lbCopyright.Size = new System.Drawing.Size( 202, 13 );
            this.lbCopyright.TabIndex = 8;
            this.lbCopyright.Text = "Copyright(C) 2007-2014 DrateNix llc";
            // 
            // eHID
            // 
            this.eHID.BackColor = global::System.Drawing.SystemColors.Window;
            this.eHID.BorderStyle = BorderStyle.FixedSingle;
            this.eHID.Location = new global::System.Drawing.Point( 244, 125 );
            this.eHID.Name = "eHID";
            this.eHID.ReadOnly = true;
            this.eHID.Size = new System.Drawing.Size( 231, 20 );
            this.eHID.TabIndex = 9;
            // 
            // lHID
            // 
            this.lHID.AutoSize = true;
            this.lHID.Location = new global::System.Drawing.Point( 177, 127 );
            this.lHID.Name = "lHID";
            this.lHID.Size = new System.Drawing.Size( 48, 13 );
            this.lHID.TabIndex = 10;
            this.lHID.Text = "Place ID";
            // 
            // bActivate
            // 
            this.bActivate.BackColor = global::System.Drawing.SystemColors.Control;
            this.bActivate.ForeColor = global::System.Drawing.SystemColors.ControlText;
            this.bActivate.Location = new global::System.Drawing.Point( 12, 211 );
            this.bActivate.Name = "bActivate";
            this.bActivate.Size = new global::System.Drawing.Size( 90, 32 );
            this.bActivate.TabIndex = 11;
            this.bActivate.Text = "Activate";
            this.bActivate.UseVisualStyleBackColor = false;
            this.bActivate.Click += new global::System.EventHandler( this.bActivate_Click );
            // 
            // pbActivate
            // 
            this.pbActivate.Location = new global::System.Drawing.Point( 108, 211 );
            this.pbActivate.Name = "pbActivate";
            this.pbActivate.Size = new global::System.Drawing.Size( 66, 32 );
            this.pbActivate.Style = ProgressBarStyle.Marquee;
            this.pbActivate.TabIndex = 12;
            this.pbActivate.Visible = false;
            // 
            // NrNagDialog
            // 
            this.AutoScaleDimensions = new global::System.Drawing.SizeF( 6F, 13F );
            this.AutoScaleMode = global::System.Windows.Forms.AutoScaleMode.Font;
            this.BackColor = global::System.Drawing.Color.White;
            this.ClientSize = new global::System.Drawing.Size( 488, 255 );
            this.Controls.Add( this.pbActivate );
            this.Controls.Add( this.bActivate );
            this.Controls.Add( this.lHID );
            this.Controls.Add( this.eHID );
            this.Controls.Add( this.lbCopyright );
            this.Controls.Add( this.lnkSupport );
            this.Controls.Add( this.lbTitle );
            this.Controls.Add( this.pictureBox );
            this.Controls.Add( this.lnkHome );
            this.Controls.Add( this.lbWarn );
            this.Controls.Add( this.bClose );
            this.Controls.Add( this.bBuyNow );
            this.Controls.Add( this.bLicense );
            this.FormBorderStyle = FormBorderStyle.FixedDialog;
            this.MaximizeBox = false;
            this.MinimizeBox = false;
            this.Name = "NrNagDialog";
            this.ShowIcon = false;
            this.ShowInTaskbar = false;
            this.StartPosition = global::System.Windows.Forms.FormStartPosition.CenterScreen;
            this.Text = "nrComm NET Trial";
            this.Load += new global::System.EventHandler( this.NagDialog_Load );
            ( (global::System.ComponentModel.ISupportInitialize)this.pictureBox ).EndInit();
            this.ResumeLayout( false );
            this.PerformLayout();
        }
        #endregion

        static string GetLicenseFolder()
        {

            string fn = string.Empty;
            try
            {
                fn = Path.Combine( Environment.GetFolderPath( Environment.SpecialFolder.CommonApplicationData ), LicenseFolder );
                if( !string.IsNullOrEmpty( fn ) && !Directory.Exists( fn ) ) Directory.CreateDirectory( fn ); //c:\\ProgramData\\Dratenix\\nrCommNET\\Licenses
            }
            catch( Exception e )
            {
                Trace.WriteLine( e.Message );
            }

            return fn;
        }

        public NagDialog()
        {
            ProtectionGuard.Verify();

            components = null;

            InitializeComponent();
        }

        static bool licenseFound;
        static List<string> pendingLicenses;

#if !__NOSTERM__

        /// <summary>
        /// Nag Show
        /// </summary>
        public static void ShowMessage( string message )
        {
            if( licenseFound ) return; //some license already found

            if( TryFindAndLoadLicense() ) return; //some license

            string fl = string.Empty;
            try
            {
                fl = Path.GetTempPath() + @"nrCommNET.lock";
                if( !File.Exists( fl ) ) File.Create( fl );
                else
                {
                    int l0 = DateTime.Compare( DateTime.Now, File.GetLastAccessTime( fl ).AddMinutes( 1 ) );
                    if( l0 < 0 ) { File.SetLastAccessTime( fl, DateTime.Now ); return; }
                }
            }
            catch( Exception er )
            {
                Trace.WriteLine( "static Error0 ...." + er.Message );
            }

            try
            {
                new NagDialog().ShowDialog();
            }
            catch( Exception er )
            {
                Debug.WriteLine( "static Error1 ...." + er.Message );
            }
            
            try
            {
                if( !string.IsNullOrEmpty( fl ) ) File.SetLastAccessTime( fl, DateTime.Now );
            }
            catch( Exception er )
            {
                Trace.WriteLine( "static Error2 ...." + er.Message );
            }
        }

        static bool TryFindAndLoadLicense()
        {
            pendingLicenses.Clear();
            string[] files = Directory.GetFiles( GetLicenseFolder(), LicenseMask, SearchOption.AllDirectories );
            if(files==null||files.Length==0) return false;

            foreach( string fn in files )
            {
                licenseFound = true;
                LicenseController.Load( fn );
                if(LicenseController.GetLicense().GetStatus()==LicenseStatus.NL_Trial_OK)
                {
                    Trace.WriteLine("TryFindAndLoadLicense() ... OK " + fn );
                    LicenseController.Install( fn );
                    pendingLicenses.Clear();
                    return true;
                }
                else if(LicenseController.GetLicense().GetStatus()==LicenseStatus.NL_Request_HardwareID_Activation)
                {
                    pendingLicenses.Add( fn );
                }
            }
            return false;
        }


        void NagDialog_Load( object sender, EventArgs e )
        {
            Trace.WriteLine( "Load dialog ..." );
            this.lHID.Visible = this.eHID.Visible = this.bLicense.Visible = this.bBuyNow.Visible =this.bActivate.Visible = ( LicenseManager.UsageMode == LicenseUsageMode.Designtime );
            if( LicenseManager.UsageMode == LicenseUsageMode.Designtime )
            {
                Trace.WriteLine("Design mode !!!");

                this.CheckHIDMode();
            }
            else
            {
                this.lbWarn.Text = "This application uses trial version of nrComm NET.";
                Trace.WriteLine("Runtime mode!!!");
            }
        }

        void bLicense_Click( object sender, EventArgs e )
        {
            OpenFileDialog l0 = new OpenFileDialog();
            l0.InitialDirectory = @"c:\";
            l0.Filter = "license files (*.license)|*.license|All files (*.*)|*.*";
            l0.FilterIndex = 1;
            l0.CheckFileExists = true;
            l0.CheckPathExists = true;

            l0.RestoreDirectory = true;

            if( l0.ShowDialog() == DialogResult.OK )
            {
                this.licenseFile = l0.FileName;
                this.LoadLicenseFile( l0.FileName );
                if(LicenseController.GetLicense().GetStatus()==LicenseStatus.NL_Trial_OK)
                    DialogResult = DialogResult.OK;
            }
            l0.Dispose();
        }

        void CheckHIDMode()
        {
            Trace.WriteLine( " == == ===== " );
            foreach( var fe in Enum.GetValues( typeof( LicenseStatus ) ) )
            {
                Trace.WriteLine( fe.ToString() );
            }
            Trace.WriteLine( " --- --- ------ " );

            bool l0 = ( ( LicenseController.GetLicense().GetStatus() == LicenseStatus.NL_Request_HardwareID_Activation )
                || (LicenseController.GetLicense().GetHardwareStatus()== LicenseStatus.NL_Request_HardwareID_Activation));
            
            if( l0 )
            {
                Trace.WriteLine( "CheckHIDMode: TRUE " + LicenseController.GetLicense().GetStatus() );

                this.eHID.Text = HardwareIdentity.GetId( false, false, false, true, true, false );

                this.lbWarn.Text = garroTec.Properties.Resources.msg001;
                this.lbWarn.ForeColor = Color.Purple;
            }
            else
            {
                Trace.WriteLine( "CheckHIDMode: FALSE " + LicenseController.GetLicense().GetStatus() );
            }

            this.lHID.Visible = l0;
            this.eHID.Visible = l0;
            this.bActivate.Visible = l0;
        }

        void bClose_Click( object e, EventArgs a )
        {
            this.DialogResult = DialogResult.OK;
        }

        void bBuyNow_Click( object e, EventArgs a )
        {
            Process.Start( BuyUrl );
        }

        void link_LinkClicked( object e, LinkLabelLinkClickedEventArgs a )
        {
            try { Process.Start( ( (LinkLabel)e ).Text ); }
            catch{}
        }

        void StoreLicenseFile( string src )
        {
            string l0 = Path.Combine( GetLicenseFolder(), Path.GetFileName( src ) );
            bool l1 = string.Compare( l0, src, true ) == 0;
            if(!l1)
            {
                Trace.WriteLine( "Copy license file from " + src + " to " + l0 );

                File.Copy( src, l0, true );
            }
        }

        void LoadLicenseFile( string srcFile )
        {
            try
            {
                licenseFound = true;

                LicenseController.Load( srcFile );
                if(LicenseController.GetLicense().GetStatus()==LicenseStatus.NL_Trial_OK)
                {
                    Trace.WriteLine( " license is OK and store now" );

                    StringBuilder l0 = new StringBuilder();
                    l0.AppendLine(LicenseController.GetLicense().GetProperties()["Title"].ToString());
                    
                    l0.AppendLine("Name: " + LicenseController.GetLicense().GetProperties()["Name"].ToString() );
                    l0.AppendLine("Email: " + LicenseController.GetLicense().GetProperties()["Email"].ToString() );

                    this.StoreLicenseFile( srcFile );

                    LicenseController.Install( srcFile );
                    MessageBox.Show( l0.ToString(), "Product is Licensed for",
                        MessageBoxButtons.OK, MessageBoxIcon.Asterisk );
                }
                else if( ( LicenseController.GetLicense().GetHardwareStatus() == LicenseStatus.NL_Request_HardwareID_Activation || LicenseController.GetLicense().GetStatus() == LicenseStatus.NL_Request_HardwareID_Activation ))
                {
                    Trace.WriteLine( " license requests HID validation" );

                    this.StoreLicenseFile( srcFile );

                    this.CheckHIDMode();
                }
                else
                {
                    MessageBox.Show( garroTec.Properties.Resources.msg004 );
                }
            }
            catch( Exception e )
            {
                MessageBox.Show( e.Message + "\n\r" + e.ToString(),
                    "Error", MessageBoxButtons.OK, MessageBoxIcon.Hand );
            }
        }

        void bActivate_Click( object sender, EventArgs e )
        {
            if( this.activationService == null )
                this.StartActivation();
            else
                this.CancelActivation();
        }

        ActivationService activationService = null;
        string licenseFile;

        void StartActivation()
        {
            Cursor.Current = Cursors.WaitCursor;
            this.bActivate.Text = @"Cancel";
            this.pbActivate.Visible = true;
            try
            {         
                this.activationService = new ActivationService();
                this.activationService.Url = "http://licensing.vendor.example/ActivationService.asmx";
                this.activationService.ActivateHIDCompleted +=new ActivateHIDCompletedEventHandler( this.ActivationCompleted );
                this.activationService.ActivateHIDAsync( File.ReadAllBytes( this.licenseFile ), eHID.Text );
            }
            catch( Exception e )
            {
                MessageBox.Show( "Online Activation error: " + e.Message );
            }
            finally
            {
                Cursor.Current = Cursors.Default;
            }
        }

        void ActivationCompleted( object sender, ActivateHIDCompletedEventArgs e )
        {
            if( e.Cancelled )
            {
                this.bActivate.Text = @"Activate";
            }
            else if( e.Error != null )
            {
                this.bActivate.Text = @"Activate";
                MessageBox.Show( e.Error.Message, "ERROR", MessageBoxButtons.OK, MessageBoxIcon.Hand );
            }
            else
            {
                string fileName = Path.Combine(Path.GetTempPath(),"nrCommNET_" + eHID.Text + ".license");
                File.WriteAllBytes( fileName, e.Result );
                this.LoadLicenseFile( fileName );
                if( LicenseController.GetLicense().GetStatus() == LicenseStatus.NL_Trial_OK )
                {
                    try { File.Delete( fileName ); }
                    catch { }

                    this.DialogResult = DialogResult.OK;
                }
            }

            if( activationService != null ) activationService.Dispose();
            activationService = null;
            pbActivate.Visible = false;
        }

        private void CancelActivation()
        {
            if( activationService != null ) activationService.CancelAsync(null);
        }

#endif
        static NagDialog()
        {
            if( KeyChecker.Hash( System.Convert.ToBase64String( typeof( NagDialog ).Assembly.GetName().GetPublicKeyToken() ), "7e" ) != "D7KuehkU8QGX0YoaAFeZR8ZPsCAa53VHH3jR/wHHNmE=" )
            {
                while( true ) KeyChecker.Stall();
            }
            ProtectionGuard.Verify();


            pendingLicenses = new List<string>();
        }

    }//NagDialog
}
