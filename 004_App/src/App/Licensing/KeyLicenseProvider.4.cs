using System;
using System.CodeDom.Compiler;
using System.ComponentModel;
using System.Collections;
using System.Diagnostics;
using System.Web.Services;
using System.Web.Services.Protocols;
using System.Xml.Serialization;
using System.IO;
using System.Threading;
using System.Windows.Forms;
using System.Management;
using System.Reflection;
using System.Runtime.CompilerServices;
using System.Security.Cryptography;
using Microsoft.Win32;
using System.Runtime.InteropServices;

#region LicenceOverrides
namespace App.Licensing
{
    partial class KeyLicenseProvider : LicenseProvider
    {
        #region Class Methods

        /// <summary>
        /// Joins values of several basic types into one text, each value preceded by a separator.
        /// </summary>
        internal partial class LicenseKeyBuilder
        {
            internal void AppendValue(object Arg)
            {
                this.content += "&";
                if (Arg is int)
                {
                    this.content += ((int)Arg).ToString();
                }
                else if (Arg is DateTime)
                {
                    this.content += ((DateTime)Arg).Year.ToString("0000") + ((DateTime)Arg).Month.ToString("00") + ((DateTime)Arg).Day.ToString("00");                    
                }
                else if (Arg is ulong)
                {
                    this.content += ((ulong)Arg).ToString();
                    
                }
                else if (Arg is string)
                {
                    this.content += Arg.ToString();                    
                }
                else if (Arg is bool)
                {
                    if ((bool)Arg == true)
                    {
                        this.content += "true";
                    }
                    else
                    {
                        this.content += "false";
                    }
                }
                else
                {
                    throw new System.Exception("Wrong type");
                }
            }
        }

        /// <summary>
        /// Parser to take concatenated string with license contents and parse it into absic types and into hashtable for additional entries.
        /// </summary>
        private class LicenseSettings
        {
            internal string ProductName;
            internal ArrayList Entries;
            internal bool ShowWelcome;
            internal bool AllowOffline;
            internal bool IsRegistered;
            internal bool IsTrial;
            internal bool ExpiryWarning;
            internal string Owner;
            internal bool AutoRenew;
            internal bool ValidateOnStart;
            internal bool AllowExtension;
            internal bool RequireNetwork;
            internal bool ShowDialog;
            internal bool LogActivity;
            internal bool UseProxy;
            internal bool UseAlternateStatus;
            internal string Contact;
            internal bool ShowReminder;
            internal bool EnableTelemetry;
            internal bool CheckUpdates;
            internal string Edition;
            internal bool LockDevice;
            internal int GraceDays;
            internal string Product;
            internal int WarningDays;
            internal int MaxDevices;
            internal bool Activated;
            internal bool IsExpired;
            internal int TrialDays;
            internal bool IsBlocked;
            internal DateTime ExpiryDate;
            internal bool IsLocked;
            internal int RetryLimit;
            internal bool IsOffline;
            internal int TimeoutSeconds;
            internal bool IsSigned;
            internal int IntervalMinutes;
            internal bool IsRevoked;
            internal int Revision;
            internal bool ForceRestart;
            internal bool ShowNotice;
            internal bool IsMaster;
            internal bool ShowHelp;
            internal bool ShowMainWindow;
            internal bool ReportFailures;
            internal bool AllowRetry;
            internal bool Notify;
            internal bool TrackUsage;
            internal bool ShowAlert;
            internal bool CacheResults;
            internal bool ShowBanner;
            internal bool EnableOverride;
            internal bool AllowExport;
            internal bool AllowImport;
            internal bool ShowMessageOnFailure;
            internal bool ShowTray;
            internal string ServerName;
            internal string ServerAddress;
            internal string ClientId;
            internal string ProductKey;
            internal string LicenseKey3;
            internal string LicenseType;
            internal string AlertMessage;
            internal string ExpiredMessage;
            internal string SupportEmail;
            internal string FailureMessage;
            internal string SupportUrl;
            internal string Footer;
            internal string Notes;
            internal Hashtable ExtraValues;
            public LicenseSettings()
            {
                this.ProductName = "";
                this.Entries = new ArrayList();
                this.ShowWelcome = true;
                this.AllowOffline = true;
                this.Owner = "";
                this.ValidateOnStart = true;
                this.ShowDialog = true;
                this.Contact = "";
                this.ShowReminder = true;
                this.Edition = oe.LicenseValidator.a5e(5684);
                this.GraceDays = 28;
                this.Product = LicenseStrings.OVe;
                this.WarningDays = 5;
                this.TrialDays = 31;
                this.ExpiryDate = DateTime.Now.AddDays(1);
                this.RetryLimit = 20;
                this.TimeoutSeconds = 10;
                this.IntervalMinutes = 60;
                this.Revision = 1;
                this.ShowNotice = true;
                this.IsMaster = true;
                this.ShowHelp = true;
                this.ShowMainWindow = true;
                this.ReportFailures = true;
                this.AllowRetry = true;
                this.Notify = true;
                this.TrackUsage = true;
                this.ShowAlert = true;
                this.CacheResults = true;
                this.ShowBanner = true;
                this.EnableOverride = true;
                this.AllowImport = true;
                this.ShowMessageOnFailure = true;
                this.ShowTray = true;
                this.ServerName = oe.LicenseValidator.a5e(5702);
                this.ServerAddress = oe.LicenseValidator.a5e(6014);
                this.ClientId = oe.LicenseValidator.a5e(6236);
                this.ProductKey = oe.LicenseValidator.a5e(6664);
                this.LicenseKey3 = oe.LicenseValidator.a5e(6934);
                this.LicenseType = oe.LicenseValidator.a5e(7108);
                this.AlertMessage = oe.LicenseValidator.a5e(7442);
                this.ExpiredMessage = oe.LicenseValidator.a5e(7496);
                this.SupportEmail = oe.LicenseValidator.a5e(7658);
                this.FailureMessage = oe.LicenseValidator.a5e(7850);
                this.SupportUrl = oe.LicenseValidator.a5e(8036);
                this.Footer = "";
                this.Notes = oe.LicenseValidator.a5e(8146);
                this.ExtraValues = new Hashtable();
            }

            internal bool VerifyPayload(byte[] ht)
            {
                try
                {
                    MemoryStream ms = new MemoryStream(ht);
                    BinaryReader br = new BinaryReader(ms);
                    ms.Position = 0;
                    byte[] rsaSig = br.ReadBytes(br.ReadInt32());
                    byte[] data = br.ReadBytes((int)(ms.Length - 4 - rsaSig.Length));
                    br.Close();
                    if (KeyLicenseProvider.LIe(KeyLicenseProvider.LOe(oe.LicenseValidator.a5e(8168)), data, rsaSig))
                    {
                        return true;
                    }
                    return false;
                }
                catch
                {
                    return false;
                }            
            }


            internal bool LoadSettings(byte[] ht)
            {
                try
                {
                    MemoryStream ms = new MemoryStream(ht);
                    BinaryReader br = new BinaryReader(ms);
                    ms.Position = 0;
                    byte[] rsaSig = br.ReadBytes(br.ReadInt32());
                    byte[] hash = br.ReadBytes((int)(ms.Length - 4 - rsaSig.Length));
                    br.Close();

                    string sht = System.Text.Encoding.Unicode.GetString(hash, 0, hash.Length);

                    this.Entries.Clear();
                    this.ExtraValues.Clear();

                    string[] entries = sht.Split('|');
                    for (int i = 0; i < entries.Length / 2; i++)
                    {
                        string key = entries[i * 2];
                        string value = entries[i * 2 + 1];

                        if (key == oe.LicenseValidator.a5e(9002))
                            this.IsTrial = this.ParseBool(value);
                        else if (key == oe.LicenseValidator.a5e(9046))
                            this.ExpiryWarning = this.ParseBool(value);
                        else if (key == oe.LicenseValidator.a5e(9080))
                            this.Owner = this.DecodeText(value);
                        else if (key == oe.LicenseValidator.a5e(9122))
                            this.ShowWelcome = this.ParseBool(value);
                        else if (key == oe.LicenseValidator.a5e(9144))
                            this.AllowOffline = this.ParseBool(value);
                        else if (key == oe.LicenseValidator.a5e(9166))
                            this.IsRegistered = this.ParseBool(value);
                        else if (key == oe.LicenseValidator.a5e(9192))
                            this.AutoRenew = this.ParseBool(value);
                        else if (key == oe.LicenseValidator.a5e(9220))
                            this.ValidateOnStart = this.ParseBool(value);
                        else if (key == oe.LicenseValidator.a5e(9230))
                            this.AllowExtension = this.ParseBool(value);
                        else if (key == oe.LicenseValidator.a5e(9240))
                            this.ShowDialog = this.ParseBool(value);
                        else if (key == oe.LicenseValidator.a5e(9252))
                            this.LogActivity = this.ParseBool(value);
                        else if (key == oe.LicenseValidator.a5e(9260))
                            this.UseProxy = this.ParseBool(value);
                        else if (key == oe.LicenseValidator.a5e(9284))
                            this.UseAlternateStatus = this.ParseBool(value);
                        else if (key == oe.LicenseValidator.a5e(9310))
                            this.Contact = this.DecodeText(value);
                        else if (key == oe.LicenseValidator.a5e(9336))
                            this.RequireNetwork = this.ParseBool(value);
                        else if (key == oe.LicenseValidator.a5e(9346))
                            this.ShowReminder = this.ParseBool(value);
                        else if (key == oe.LicenseValidator.a5e(9368))
                            this.EnableTelemetry = this.ParseBool(value);
                        else if (key == oe.LicenseValidator.a5e(9396))
                            this.CheckUpdates = this.ParseBool(value);
                        else if (key == oe.LicenseValidator.a5e(9416))
                            this.Edition = this.DecodeText(value);
                        else if (key == oe.LicenseValidator.a5e(9446))
                            this.LockDevice = this.ParseBool(value);
                        else if (key == oe.LicenseValidator.a5e(9480))
                            this.GraceDays = this.ParseInt(value);
                        else if (key == oe.LicenseValidator.a5e(9514))
                            this.Product = this.DecodeText(value);
                        else if (key == oe.LicenseValidator.a5e(9538))
                            this.WarningDays = this.ParseInt(value);
                        else if (key == oe.LicenseValidator.a5e(9582))
                            this.MaxDevices = this.ParseInt(value);
                        else if (key == oe.LicenseValidator.a5e(9614))
                            this.Activated = this.ParseBool(value);
                        else if (key == oe.LicenseValidator.a5e(9652))
                            this.IsExpired = this.ParseBool(value);
                        else if (key == oe.LicenseValidator.a5e(9684))
                            this.TrialDays = this.ParseInt(value);
                        else if (key == oe.LicenseValidator.a5e(9728))
                            this.IsBlocked = this.ParseBool(value);
                        else if (key == oe.LicenseValidator.a5e(9760))
                            this.ExpiryDate = this.ParseDate(value);
                        else if (key == oe.LicenseValidator.a5e(9804))
                            this.IsLocked = this.ParseBool(value);
                        else if (key == oe.LicenseValidator.a5e(9828))
                            this.RetryLimit = this.ParseInt(value);
                        else if (key == oe.LicenseValidator.a5e(9864))
                            this.IsOffline = this.ParseBool(value);
                        else if (key == oe.LicenseValidator.a5e(9882))
                            this.TimeoutSeconds = this.ParseInt(value);
                        else if (key == oe.LicenseValidator.a5e(9912))
                            this.IsSigned = this.ParseBool(value);
                        else if (key == oe.LicenseValidator.a5e(9936))
                            this.IntervalMinutes = this.ParseInt(value);
                        else if (key == oe.LicenseValidator.a5e(9972))
                            this.IsRevoked = this.ParseBool(value);
                        else if (key == oe.LicenseValidator.a5e(9994))
                            this.Revision = this.ParseInt(value);
                        else if (key == oe.LicenseValidator.a5e(10028))
                            this.ForceRestart = this.ParseBool(value);
                        else if (key == oe.LicenseValidator.a5e(10044))
                            this.ShowNotice = this.ParseBool(value);
                        else if (key == oe.LicenseValidator.a5e(10092))
                            this.IsMaster = this.ParseBool(value);
                        else if (key == oe.LicenseValidator.a5e(10146))
                            this.ShowHelp = this.ParseBool(value);
                        else if (key == oe.LicenseValidator.a5e(10172))
                            this.ShowMainWindow = this.ParseBool(value);
                        else if (key == oe.LicenseValidator.a5e(10206))
                            this.ReportFailures = this.ParseBool(value);
                        else if (key == oe.LicenseValidator.a5e(10254))
                            this.AllowRetry = this.ParseBool(value);
                        else if (key == oe.LicenseValidator.a5e(10280))
                            this.Notify = this.ParseBool(value);
                        else if (key == oe.LicenseValidator.a5e(10306))
                            this.TrackUsage = this.ParseBool(value);
                        else if (key == oe.LicenseValidator.a5e(10344))
                            this.CacheResults = this.ParseBool(value);
                        else if (key == oe.LicenseValidator.a5e(10390))
                            this.ShowBanner = this.ParseBool(value);
                        else if (key == oe.LicenseValidator.a5e(10426))
                            this.EnableOverride = this.ParseBool(value);
                        else if (key == oe.LicenseValidator.a5e(10456))
                            this.AllowExport = this.ParseBool(value);
                        else if (key == oe.LicenseValidator.a5e(10480))
                            this.AllowImport = this.ParseBool(value);
                        else if (key == oe.LicenseValidator.a5e(10520))
                            this.ShowTray = this.ParseBool(value);
                        else if (key == oe.LicenseValidator.a5e(10560))
                            this.ShowMessageOnFailure = this.ParseBool(value);
                        else if (key == oe.LicenseValidator.a5e(10604))
                            this.ShowAlert = this.ParseBool(value);
                        else if (key == oe.LicenseValidator.a5e(10636))
                            this.ServerName = this.DecodeText(value);
                        else if (key == oe.LicenseValidator.a5e(10674))
                            this.ServerAddress = this.DecodeText(value);
                        else if (key == oe.LicenseValidator.a5e(10712))
                            this.ClientId = this.DecodeText(value);
                        else if (key == oe.LicenseValidator.a5e(10762))
                            this.ProductKey = this.DecodeText(value);
                        else if (key == oe.LicenseValidator.a5e(10820))
                            this.LicenseKey3 = this.DecodeText(value);
                        else if (key == oe.LicenseValidator.a5e(10868))
                            this.LicenseType = this.DecodeText(value);
                        else if (key == oe.LicenseValidator.a5e(10910))
                            this.ExpiredMessage = this.DecodeText(value);
                        else if (key == oe.LicenseValidator.a5e(10946))
                            this.SupportEmail = this.DecodeText(value);
                        else if (key == oe.LicenseValidator.a5e(10998))
                            this.FailureMessage = this.DecodeText(value);
                        else if (key == oe.LicenseValidator.a5e(11054))
                            this.SupportUrl = this.DecodeText(value);
                        else if (key == oe.LicenseValidator.a5e(11106))
                            this.AlertMessage = this.DecodeText(value);
                        else if (key == oe.LicenseValidator.a5e(11150))
                            this.Footer = this.DecodeText(value);
                        else if (key == oe.LicenseValidator.a5e(11194))
                            this.Notes = this.DecodeText(value);
                        else if (key == oe.LicenseValidator.a5e(11220))
                        {
                            string[] htEntries = this.DecodeText(value).Split('|');
                            for (int j = 0; j < htEntries.Length / 2; j++)
                            {
                                this.ExtraValues.Add(htEntries[j * 2].Replace(oe.LicenseValidator.a5e(11250), oe.LicenseValidator.a5e(11266)), htEntries[j * 2 + 1].Replace(oe.LicenseValidator.a5e(11272), oe.LicenseValidator.a5e(11288)));
                            }
                        }
                    }
                    if (this.IsExpired | this.IsBlocked | this.IsLocked | this.IsOffline | this.IsSigned | this.IsRevoked)
                    {
                        this.ForceRestart = false;
                    }
                }
                catch
                {
                    return false;
                }           

                return true;
            }

            internal bool ParseBool(string valid)
            {
                if (valid == oe.LicenseValidator.a5e(11294))
                {
                    return true;
                }
                else
                {
                    return false;
                }
            }

            internal int ParseInt(string val)
            {
                return Convert.ToInt32(val);
            }

            internal string DecodeText(string val)
            {
                if (val.Length == 0)
                {
                    return "";
                }

                byte[] bYtes = Convert.FromBase64String(val);

                return System.Text.Encoding.Unicode.GetString(bYtes, 0, bYtes.Length).Trim();
            }

            internal DateTime ParseDate(string d)
            {
                string year = d.Substring(0, 4);
                string month = d.Substring(4, 2);
                string day = d.Substring(6, 2);

                return new DateTime(Convert.ToInt32(year), Convert.ToInt32(month), Convert.ToInt32(day));
            }
        }

        internal class ActivationGateway
        {
            private object proxy;
            public ActivationGateway(string url)
            {
                this.proxy = new ActivationSoapClient(url);
            }

            /// <summary>
            /// Sends the data to the activation service and returns its reply.
            /// </summary>
            public byte[] Exchange(byte[] license)
            {
                return ((ActivationSoapClient)(this.proxy)).Activate(license);
            }
        }

        [WebServiceBinding(Name = "ActivationServiceSoap", Namespace = "http://tempuri.org/")]
        [DesignerCategory("code")]
        [DebuggerStepThrough]
        [GeneratedCode("wsdl", "2.0.50727.42")]
        internal class ActivationSoapClient : SoapHttpClientProtocol
        {
            private System.Threading.SendOrPostCallback sendOrPostCallback;
            private ActivateCompletedHandler completedHandler;
            public ActivationSoapClient(string url)
            {
                this.Url = url;          
            }

            public event ActivateCompletedHandler ActivateCompleted
            {
                [MethodImpl(MethodImplOptions.Synchronized)]
                add
                {
                    this.completedHandler += value;
                }
                [MethodImpl(MethodImplOptions.Synchronized)]
                remove
                {
                    this.completedHandler -= value;
                }
            }
  
            [SoapDocumentMethod("http://tempuri.org/Activate", RequestNamespace = "http://tempuri.org/", ResponseNamespace = "http://tempuri.org/", Use = System.Web.Services.Description.SoapBindingUse.Literal, ParameterStyle = System.Web.Services.Protocols.SoapParameterStyle.Wrapped)]
            [return: XmlElement(DataType = "base64Binary")]
            public byte[] Activate([XmlElement(DataType = "base64Binary")] byte[] license)
            {
                object[] results = this.Invoke(oe.LicenseValidator.a5e(11300), new object[] { license});
                return ((byte[])(results[0]));
            }

            public System.IAsyncResult BeginActivate(byte[] license, System.AsyncCallback callback, object asyncState)
            {
                return this.BeginInvoke(oe.LicenseValidator.a5e(11320), new object[] { license}, callback, asyncState);
            }

            public byte[] EndActivate(System.IAsyncResult asyncResult)
            {
                object[] results = this.EndInvoke(asyncResult);
                return ((byte[])(results[0]));
            }

            public void ActivateAsync(byte[] license)
            {
                this.ActivateAsyncWithState(license, null);
            }

            public void ActivateAsyncWithState(byte[] license, object userState)
            {
                if ((this.sendOrPostCallback == null))
                {
                    this.sendOrPostCallback = new System.Threading.SendOrPostCallback(this.OnActivateCompleted);
                }
                this.InvokeAsync(oe.LicenseValidator.a5e(11340), new object[] { license}, this.sendOrPostCallback, userState);
            }

            private void OnActivateCompleted(object arg)
            {
                if ((this.completedHandler != null))
                {
                    InvokeCompletedEventArgs invokeArgs = ((InvokeCompletedEventArgs)(arg));
                    this.completedHandler(this, new ActivateCompletedEventArgs(invokeArgs.Results, invokeArgs.Error, invokeArgs.Cancelled, invokeArgs.UserState));
                }
            }

            public void CancelActivate(object userState)
            {
                this.CancelAsync(userState);
            }
        }

        [GeneratedCode("wsdl", "2.0.50727.42")]
        [DesignerCategory("code")]
        [DebuggerStepThrough]
        internal class ActivateCompletedEventArgs : AsyncCompletedEventArgs
        {
            private object[] results;
            internal ActivateCompletedEventArgs(object[] results, Exception exception, bool cancelled, object userState)
                : base(exception, cancelled, userState)
            {
                this.results = results;
            }

            public byte[] GetResult()
            {
                this.RaiseExceptionIfNecessary();
                return ((byte[])(this.results[0]));
            }
        }

        private class ActiveLicense
        {
            internal static ActiveLicense Current;
            internal System.Threading.Timer HeartbeatTimer;
            private ulong licenseId;
            private byte[] payload;
            private int timeoutSeconds;
            private string serverUrl;
            private DateTime lastCheck;
            private Guid sessionId;
            private int checkInterval;
            private LicenseSettings settings;
            private static void ShowExpiryNotice(LicenseSettings pl)
            {
                if (pl.ShowMessageOnFailure)
                {
                    string s = pl.FailureMessage;
                    if (pl.ShowMainWindow)
                    {
                        //start app close watchdog.
                        CallbackHost k = new CallbackHost();
                        CallbackHost.ReminderTimer = new System.Threading.Timer(new System.Threading.TimerCallback(k.OnReminderTick), null, 90000, 30000);

                        //take care window manager
                        try
                        {
                            KeyLicenseProvider.EnableWindow(Process.GetCurrentProcess().MainWindowHandle, false);
                        }
                        catch { }
                    }
                    //display Error
                    ShowMessage(s);

                }

                if (pl.ShowMainWindow)
                {
                    //close Application
                    try
                    {
                        KeyLicenseProvider.TerminateProcess(KeyLicenseProvider.GetCurrentProcess(), 1);
                    }
                    catch { }
                }
            }

            public ActiveLicense(ulong nr, byte[] key, Guid g, int timeout, string url, int interval, LicenseSettings settings)
            {
                this.licenseId = nr;
                this.payload = key;
                this.sessionId = g;
                this.timeoutSeconds = timeout;
                this.serverUrl = url;
                this.checkInterval = interval;
                this.settings = settings;
                this.lastCheck = DateTime.Now;
               
            }

            public void Stop()
            {
                if (this.HeartbeatTimer != null)
                {
                    this.HeartbeatTimer.Dispose();
                }
                Current = null;
            }

            internal void ValidateHeartbeat(object state)
            {
                if ((DateTime.Now - this.lastCheck).TotalSeconds > this.timeoutSeconds)
                {
                    if (LicenseSession.AppHost.dq().bj() == a.LicenseState.a)
                    {
                        LicenseSession.AppHost.dq().bi(Xe.MessageStyle.J);
                    }

                    if (LicenseSession.AppHost.dq().bj() == a.LicenseState.b)
                    {
                        LicenseSession.AppHost.dq().bg(Xe.MessageStyle.J);
                    }

                    this.Stop();
                    LicenseSession.AppHost.dl();

                    ShowExpiryNotice(this.settings);                
                
                    return;
                }

                try
                {
                    byte[] bSrlNr = BitConverter.GetBytes(this.licenseId);
                    byte[] randomValue = new byte[8];
                    using (RNGCryptoServiceProvider r = new RNGCryptoServiceProvider())
                    {
                        r.GetBytes(randomValue);
                    }
                    byte[] toSend = new byte[1 + 8 + 8 + 16 + this.payload.Length];
                    toSend[0] = (byte)1;
                    System.Array.Copy(bSrlNr, 0, toSend, 1, 8);
                    System.Array.Copy(randomValue, 0, toSend, 9, 8);
                    System.Array.Copy(this.sessionId.ToByteArray(), 0, toSend, 17, 16);
                   
                    System.Array.Copy(this.payload, 0, toSend, 33, this.payload.Length);

                    ActivationGateway rs = new ActivationGateway(this.serverUrl);
                    byte[] res = rs.Exchange(toSend);
                    if (res != null && res.Length >= 8)
                    {
                        byte[] decrypted = new byte[0];
                        RijndaelManaged tdes = new RijndaelManaged();
                        tdes.Mode = CipherMode.CBC;
                        ICryptoTransform cryptoTransform = tdes.CreateDecryptor(KeyLicenseProvider.LicenseData, KeyLicenseProvider.SignatureData);
                        MemoryStream memStream = new MemoryStream();
                        CryptoStream cryptoStream = new CryptoStream(memStream, cryptoTransform, CryptoStreamMode.Write);
                        cryptoStream.Write(res, 0, res.Length);
                        cryptoStream.FlushFinalBlock();
                        decrypted = memStream.ToArray();
                        memStream.Close();
                        cryptoStream.Close();

                        if (decrypted != null && decrypted.Length == 8 && KeyLicenseProvider.BytesEqualAt(decrypted, randomValue, 0, 0, 8))
                        {
                            this.lastCheck = DateTime.Now;
                        }
                    }
                }
                catch
                {
                }
            }
        }

        private class ExpiryNotifier
        {
            internal static ExpiryNotifier Current;
            internal System.Threading.Timer Timer;
            private LicenseSettings settings;
            private Assembly assembly;
            public ExpiryNotifier(LicenseSettings settings, Assembly assembly)
            {
                this.assembly = assembly;
                this.settings = settings;
            }

            public void StopNotifier()
            {
                if (this.Timer != null)
                {
                    this.Timer.Dispose();
                }
                Current = null;
            }

            internal void OnNotifyTick(object state)
            {
                try
                {
                    this.Timer.Dispose();
                }
                catch { }
 

                try
                {                     
                    if (this.settings != null && this.settings.UseAlternateStatus)
                    {
                        LicenseSession.AppHost.dq().bd(Xe.MessageStyle.X);
                    }
                    else
                    {
                        LicenseSession.AppHost.dq().bd(Xe.MessageStyle.N);
                    }

                    if (LicenseSession.AppHost.dq().bj() == a.LicenseState.a)
                    {
                        LicenseSession.AppHost.dq().bi(LicenseSession.AppHost.dq().bc());
                    }

                    if (LicenseSession.AppHost.dq().bj() == a.LicenseState.b)
                    {
                        LicenseSession.AppHost.dq().bg(LicenseSession.AppHost.dq().bc());
                    }
                    
                    if (this.settings.ShowAlert)
                    {
                        //start app close watchdog.
                        CallbackHost k = new CallbackHost();
                        CallbackHost.ReminderTimer = new System.Threading.Timer(new System.Threading.TimerCallback(k.OnReminderTick), null, 90000, 30000);

                        if (this.settings.ShowMainWindow)
                        {
                            //take care window manager
                            try
                            {
                                KeyLicenseProvider.EnableWindow(Process.GetCurrentProcess().MainWindowHandle, false);
                            }
                            catch { }
                        }

                        String s = this.settings.AlertMessage;
                        //display Error
                        ShowMessage(s);                        
                    }

                    if (this.settings.ShowMainWindow)
                    {
                        //close Application
                        try
                        {
                            KeyLicenseProvider.TerminateProcess(KeyLicenseProvider.GetCurrentProcess(), 1);
                        }
                        catch { }
                    }
                }
                catch
                {
                }              
            }
        }

        private class CallbackHost
        {
            internal static System.Threading.Timer ReminderTimer;

            internal void OnReminderTick(object state)
            {
                ReminderTimer.Dispose();
                try
                {
                    KeyLicenseProvider.TerminateProcess(KeyLicenseProvider.GetCurrentProcess(), 1);
                }
                catch { }
            }
        }

        private partial class ExpiryWatcher
        {
            internal static ExpiryWatcher Current;
            internal System.Threading.Timer Timer;
            internal int RetryCount;
            internal int MaxRetries;
            private LicenseSettings settings;
            private LicenseKeyBuilder keyBuilder;
            private System.Type hostType;
            private byte[] expectedHash;
            private byte[] keyPartB;

            public ExpiryWatcher(LicenseSettings settings, LicenseKeyBuilder keyBuilder, Type hostType, byte[] expectedHash, byte[] keyPartB)
            {
                this.expectedHash = new byte[0];
                this.keyPartB = new byte[0];
                this.settings = settings;
                this.keyBuilder = keyBuilder;
                this.hostType = hostType;
                this.expectedHash = expectedHash;
                this.keyPartB = keyPartB;
            }

            public void StopCheck()
            {
                if (this.Timer != null)
                {
                    this.Timer.Dispose();
                }
                Current = null;
            }
        }
   
        #endregion
    }
}
#endregion
