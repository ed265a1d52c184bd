using System;
using System.Collections;
using System.Collections.Generic;
using System.ComponentModel;
using System.Diagnostics;
using System.IO;
using System.Reflection;
using System.Security.Cryptography;
using System.Text;
using System.Threading;
using a;
using b;
using be;

namespace Licensing
{
    internal partial class DecryptingLicenseProvider : System.ComponentModel.LicenseProvider
    {
        // Builds the licence key string that is sent for activation.
        internal partial class LicenseState
        {
            internal void AppendValue(Object o)
            {
                buffer += "|";

                if (o is int)
                {
                    buffer += ((int)o).ToString();
                    return;
                }

                if (o is DateTime)
                {
                    buffer += ((DateTime)o).Year.ToString("0000") + ((DateTime)o).Month.ToString("00") + ((DateTime)o).Day.ToString("00");
                    return;
                }

                if (o is UInt64)
                {
                    buffer += ((UInt64)o).ToString();
                    return;
                }

                if (o is string)
                {
                    buffer += o.ToString();
                    return;
                }

                if (o is bool)
                {
                    if ((bool)o)
                    {
                        buffer += "T";
                    }
                    else
                    {
                        buffer += "F";
                    }

                    return;
                }

                throw new Exception("Unknown type");
            }
        }

        // Settings read from the licence data.
        private class LicenseData
        {
            private static readonly int[] KeyIds =
            {
                9002, 9046, 9080, 9122, 9144, 9166, 9192, 9220, 9230, 9240,
                9252, 9260, 9284, 9310, 9336, 9346, 9368, 9396, 9416, 9446,
                9480, 9514, 9538, 9582, 9614, 9652, 9684, 9728, 9760, 9804,
                9828, 9864, 9882, 9912, 9936, 9972, 9994, 10028, 10044, 10092,
                10146, 10172, 10206, 10254, 10280, 10306, 10344, 10390, 10426, 10456,
                10480, 10520, 10560, 10604, 10636, 10674, 10712, 10762, 10820, 10868,
                10910, 10946, 10998, 11054, 11106, 11150, 11194, 11220
            };

            private static Dictionary<string, int> keyIndexes;

            internal string Title;
            internal ArrayList Entries;
            internal bool AllowTrial;
            internal bool AllowFree;
            internal bool AllowOnline;
            internal bool IsPrepaid;
            internal bool IsEvaluation;
            internal string Message;
            internal bool IsPerpetual;
            internal bool AllowCopy;
            internal bool AllowNetwork;
            internal bool AllowPrint;
            internal bool AllowExport;
            internal bool AllowEdit;
            internal bool AllowSave;
            internal bool ShowWarning;
            internal string Footer;
            internal bool AllowRemote;
            internal bool IsSubscription;
            internal bool IsTimeLimited;
            internal string Caption;
            internal bool IsAutoRenew;
            internal int GracePeriodDays;
            internal string ServerUrl;
            internal int WarningDays;
            internal int MaxUsers;
            internal bool IsLocked;
            internal bool HasExpired;
            internal int RenewDays;
            internal bool IsBlocked;
            internal DateTime ExpiryDate;
            internal bool IsDeactivated;
            internal int MaxSessions;
            internal bool IsHardwareBound;
            internal int RetryLimit;
            internal bool IsRoaming;
            internal int TimeoutMinutes;
            internal bool IsVerified;
            internal int LicenseCount;
            internal bool IsFresh;
            internal bool AllowOffline;
            internal bool AllowDebug;
            internal bool AllowExtensions;
            internal bool ShowNotification;
            internal bool AllowBackup;
            internal bool AllowImport;
            internal bool AllowSharing;
            internal bool AllowUpdates;
            internal bool ShowExpiryDialog;
            internal bool AllowRestore;
            internal bool AllowReporting;
            internal bool AllowPlugins;
            internal bool AllowLogging;
            internal bool AllowThemes;
            internal bool ShowMessageOnStart;
            internal bool AllowLocalization;
            internal string ProductCode;
            internal string CompanyName;
            internal string SupportEmail;
            internal string SupportUrl;
            internal string PurchaseUrl;
            internal string ActivationKey;
            internal string ExpiredMessage;
            internal string ContactInfo;
            internal string BuildNumber;
            internal string ShutdownMessage;
            internal string WarningMessage;
            internal string Notes;
            internal string Version;
            internal Hashtable Attributes;

            public LicenseData()
            {
                Utilities.Coordinator.Initialize();
                Title = "";
                Entries = new ArrayList();
                AllowTrial = true;
                AllowFree = true;
                Message = "";
                AllowCopy = true;
                AllowExport = true;
                Footer = "";
                AllowRemote = true;
                Caption = ResourceStrings.KeyChecker.GetString(5684);
                GracePeriodDays = 28;
                ServerUrl = LicenseKeys.ResultKey;
                WarningDays = 5;
                RenewDays = 31;
                ExpiryDate = DateTime.Now.AddDays(1);
                MaxSessions = 20;
                RetryLimit = 10;
                TimeoutMinutes = 60;
                LicenseCount = 1;
                AllowOffline = true;
                AllowDebug = true;
                AllowExtensions = true;
                ShowNotification = true;
                AllowBackup = true;
                AllowImport = true;
                AllowSharing = true;
                AllowUpdates = true;
                ShowExpiryDialog = true;
                AllowRestore = true;
                AllowReporting = true;
                AllowPlugins = true;
                AllowThemes = true;
                ShowMessageOnStart = true;
                AllowLocalization = true;
                ProductCode = ResourceStrings.KeyChecker.GetString(5702);
                CompanyName = ResourceStrings.KeyChecker.GetString(6014);
                SupportEmail = ResourceStrings.KeyChecker.GetString(6236);
                SupportUrl = ResourceStrings.KeyChecker.GetString(6664);
                PurchaseUrl = ResourceStrings.KeyChecker.GetString(6934);
                ActivationKey = ResourceStrings.KeyChecker.GetString(7108);
                ExpiredMessage = ResourceStrings.KeyChecker.GetString(7442);
                ContactInfo = ResourceStrings.KeyChecker.GetString(7496);
                BuildNumber = ResourceStrings.KeyChecker.GetString(7658);
                ShutdownMessage = ResourceStrings.KeyChecker.GetString(7850);
                WarningMessage = ResourceStrings.KeyChecker.GetString(8036);
                Notes = "";
                Version = ResourceStrings.KeyChecker.GetString(8146);
                Attributes = new Hashtable();
            }

            internal bool VerifySignature(byte[] data)
            {
                try
                {
                    MemoryStream ms = new MemoryStream(data);
                    BinaryReader br = new BinaryReader(ms);

                    ms.Position = 0;
                    byte[] signature = br.ReadBytes(br.ReadInt32());

                    byte[] body = br.ReadBytes((int)(ms.Length - 4 - signature.Length));
                    br.Close();

                    return DecryptingLicenseProvider.VerifySignature(LoadRsaKey(ResourceStrings.KeyChecker.GetString(8168)), body, signature);
                }
                catch
                {
                    return false;
                }
            }

            internal bool ParseLicenseData(byte[] data)
            {
                try
                {
                    MemoryStream ms = new MemoryStream(data);
                    BinaryReader br = new BinaryReader(ms);

                    ms.Position = 0;
                    byte[] signature = br.ReadBytes(br.ReadInt32());

                    byte[] body = br.ReadBytes((int)(ms.Length - 4 - signature.Length));
                    br.Close();

                    string text = Encoding.Unicode.GetString(body, 0, body.Length);

                    this.Entries.Clear();
                    this.Attributes.Clear();

                    string[] parts = text.Split('|');
                    for (int i = 0; i < parts.Length / 2; i++)
                    {
                        if (keyIndexes == null)
                        {
                            Dictionary<string, int> indexes = new Dictionary<string, int>(KeyIds.Length);
                            for (int k = 0; k < KeyIds.Length; k++)
                            {
                                indexes.Add(ResourceStrings.KeyChecker.GetString(KeyIds[k]), k);
                            }
                            keyIndexes = indexes;
                        }

                        int index;
                        if (!keyIndexes.TryGetValue(parts[i * 2], out index))
                            continue;

                        string value = parts[i * 2 + 1];
                        switch (index)
                        {
                            case 0: this.IsPrepaid = ParseBool(value); break;
                            case 1: this.IsEvaluation = ParseBool(value); break;
                            case 2: this.Message = DecodeText(value); break;
                            case 3: this.AllowTrial = ParseBool(value); break;
                            case 4: this.AllowFree = ParseBool(value); break;
                            case 5: this.AllowOnline = ParseBool(value); break;
                            case 6: this.IsPerpetual = ParseBool(value); break;
                            case 7: this.AllowCopy = ParseBool(value); break;
                            case 8: this.AllowNetwork = ParseBool(value); break;
                            case 9: this.AllowExport = ParseBool(value); break;
                            case 10: this.AllowEdit = ParseBool(value); break;
                            case 11: this.AllowSave = ParseBool(value); break;
                            case 12: this.ShowWarning = ParseBool(value); break;
                            case 13: this.Footer = DecodeText(value); break;
                            case 14: this.AllowPrint = ParseBool(value); break;
                            case 15: this.AllowRemote = ParseBool(value); break;
                            case 16: this.IsSubscription = ParseBool(value); break;
                            case 17: this.IsTimeLimited = ParseBool(value); break;
                            case 18: this.Caption = DecodeText(value); break;
                            case 19: this.IsAutoRenew = ParseBool(value); break;
                            case 20: this.GracePeriodDays = ParseInt(value); break;
                            case 21: this.ServerUrl = DecodeText(value); break;
                            case 22: this.WarningDays = ParseInt(value); break;
                            case 23: this.MaxUsers = ParseInt(value); break;
                            case 24: this.IsLocked = ParseBool(value); break;
                            case 25: this.HasExpired = ParseBool(value); break;
                            case 26: this.RenewDays = ParseInt(value); break;
                            case 27: this.IsBlocked = ParseBool(value); break;
                            case 28: this.ExpiryDate = ParseDate(value); break;
                            case 29: this.IsDeactivated = ParseBool(value); break;
                            case 30: this.MaxSessions = ParseInt(value); break;
                            case 31: this.IsHardwareBound = ParseBool(value); break;
                            case 32: this.RetryLimit = ParseInt(value); break;
                            case 33: this.IsRoaming = ParseBool(value); break;
                            case 34: this.TimeoutMinutes = ParseInt(value); break;
                            case 35: this.IsVerified = ParseBool(value); break;
                            case 36: this.LicenseCount = ParseInt(value); break;
                            case 37: this.IsFresh = ParseBool(value); break;
                            case 38: this.AllowOffline = ParseBool(value); break;
                            case 39: this.AllowDebug = ParseBool(value); break;
                            case 40: this.AllowExtensions = ParseBool(value); break;
                            case 41: this.ShowNotification = ParseBool(value); break;
                            case 42: this.AllowBackup = ParseBool(value); break;
                            case 43: this.AllowImport = ParseBool(value); break;
                            case 44: this.AllowSharing = ParseBool(value); break;
                            case 45: this.AllowUpdates = ParseBool(value); break;
                            case 46: this.AllowRestore = ParseBool(value); break;
                            case 47: this.AllowReporting = ParseBool(value); break;
                            case 48: this.AllowPlugins = ParseBool(value); break;
                            case 49: this.AllowLogging = ParseBool(value); break;
                            case 50: this.AllowThemes = ParseBool(value); break;
                            case 51: this.AllowLocalization = ParseBool(value); break;
                            case 52: this.ShowMessageOnStart = ParseBool(value); break;
                            case 53: this.ShowExpiryDialog = ParseBool(value); break;
                            case 54: this.ProductCode = DecodeText(value); break;
                            case 55: this.CompanyName = DecodeText(value); break;
                            case 56: this.SupportEmail = DecodeText(value); break;
                            case 57: this.SupportUrl = DecodeText(value); break;
                            case 58: this.PurchaseUrl = DecodeText(value); break;
                            case 59: this.ActivationKey = DecodeText(value); break;
                            case 60: this.ContactInfo = DecodeText(value); break;
                            case 61: this.BuildNumber = DecodeText(value); break;
                            case 62: this.ShutdownMessage = DecodeText(value); break;
                            case 63: this.WarningMessage = DecodeText(value); break;
                            case 64: this.ExpiredMessage = DecodeText(value); break;
                            case 65: this.Notes = DecodeText(value); break;
                            case 66: this.Version = DecodeText(value); break;
                            case 67:
                                string[] pairs = DecodeText(value).Split('|');
                                for (int k = 0; k < pairs.Length / 2; k++)
                                {
                                    this.Attributes.Add(pairs[k * 2].Replace("%LINE%", "|"), pairs[k * 2 + 1].Replace("%BAR%", "|"));
                                }
                                break;
                        }
                    }

                    if (this.HasExpired | this.IsBlocked | this.IsDeactivated | this.IsHardwareBound | this.IsRoaming | this.IsVerified)
                    {
                        this.IsFresh = false;
                    }

                    return true;
                }
                catch
                {
                    return false;
                }
            }

            internal bool ParseBool(string val)
            {
                return val == "T";
            }

            internal int ParseInt(string val)
            {
                return Convert.ToInt32(val);
            }

            internal string DecodeText(string val)
            {
                if (val.Length == 0) return "";

                byte[] buffer = Convert.FromBase64String(val);
                return System.Text.Encoding.Unicode.GetString(buffer, 0, buffer.Length).Trim();
            }

            internal DateTime ParseDate(string val)
            {
                string year = val.Substring(0, 4);
                string month = val.Substring(4, 2);
                string day = val.Substring(6, 2);

                return new System.DateTime(Convert.ToInt32(year), Convert.ToInt32(month), Convert.ToInt32(day));
            }
        }

        internal class ActivationRequestSender
        {
            private object activator;

            public ActivationRequestSender(string url)
            {
                Utilities.Coordinator.Initialize();
                this.activator = new ActivationServiceProxy(url);
            }

            public byte[] SendRequest(byte[] license)
            {
                return ((ActivationServiceProxy)(this.activator)).Activate(license);
            }
        }

        [System.ComponentModel.DesignerCategoryAttribute("code")]
        [System.Diagnostics.DebuggerStepThrough]
        [System.CodeDom.Compiler.GeneratedCodeAttribute("wsdl", "2.0.50727.42")]
        [System.Web.Services.WebServiceBindingAttribute(Name = "ActivationServiceSoap", Namespace = "http://tempuri.org/")]
        internal class ActivationServiceProxy : System.Web.Services.Protocols.SoapHttpClientProtocol
        {
            private System.Threading.SendOrPostCallback activateCompletedCallback;

            public ActivationServiceProxy(string url)
            {
                Utilities.Coordinator.Initialize();
                this.Url = url;
            }

            public event ActivateCompletedEventHandler ActivateCompleted;

            [System.Web.Services.Protocols.SoapDocumentMethodAttribute("http://tempuri.org/Activate", RequestNamespace = "http://tempuri.org/", ResponseNamespace = "http://tempuri.org/", Use = System.Web.Services.Description.SoapBindingUse.Literal, ParameterStyle = System.Web.Services.Protocols.SoapParameterStyle.Wrapped)]
            [return: System.Xml.Serialization.XmlElementAttribute(DataType = "base64Binary")]
            public byte[] Activate([System.Xml.Serialization.XmlElementAttribute(DataType = "base64Binary")] byte[] license)
            {
                object[] results = this.Invoke("Activate", new object[] {
                        license});
                return ((byte[])(results[0]));
            }

            public System.IAsyncResult BeginActivate(byte[] license, System.AsyncCallback callback, object asyncState)
            {
                return this.BeginInvoke("Activate", new object[] {
                        license}, callback, asyncState);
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
                if ((this.activateCompletedCallback == null))
                {
                    this.activateCompletedCallback = new System.Threading.SendOrPostCallback(this.OnActivateCompleted);
                }
                this.InvokeAsync("Activate", new object[] {
                        license}, this.activateCompletedCallback, userState);
            }

            private void OnActivateCompleted(object arg)
            {
                if ((this.ActivateCompleted != null))
                {
                    System.Web.Services.Protocols.InvokeCompletedEventArgs invokeArgs = ((System.Web.Services.Protocols.InvokeCompletedEventArgs)(arg));
                    this.ActivateCompleted(this, new ActivateCompletedEventArgs(invokeArgs.Results, invokeArgs.Error, invokeArgs.Cancelled, invokeArgs.UserState));
                }
            }

            public void CancelActivation(object userState)
            {
                this.CancelAsync(userState);
            }
        }

        [System.ComponentModel.DesignerCategoryAttribute("code")]
        [System.CodeDom.Compiler.GeneratedCodeAttribute("wsdl", "2.0.50727.42")]
        [System.Diagnostics.DebuggerStepThroughAttribute()]
        internal class ActivateCompletedEventArgs : System.ComponentModel.AsyncCompletedEventArgs
        {
            private object[] results;

            internal ActivateCompletedEventArgs(object[] results, System.Exception exception, bool cancelled, object userState) :
                    base(exception, cancelled, userState)
            {
                Utilities.Coordinator.Initialize();
                this.results = results;
            }

            public byte[] GetResult()
            {
                this.RaiseExceptionIfNecessary();
                return ((byte[])(this.results[0]));
            }
        }

        // Checks the licence with the server at regular intervals.
        private class LicenseCheckTimer
        {
            internal static LicenseCheckTimer Current;

            internal Timer CheckTimer;

            private ulong licenseId;
            private byte[] payload;
            private int timeoutSeconds;
            private string endpointUrl;
            private DateTime lastCheck;
            private Guid machineId;
            private int version;
            private LicenseData license;

            private static void HandleExpiry(LicenseData settings)
            {
                if (settings.ShowMessageOnStart)
                {
                    string message = settings.ShutdownMessage;

                    if (settings.ShowNotification)
                    {
                        RefreshTimerHandler.RefreshTimer = new Timer(new TimerCallback(new RefreshTimerHandler().OnRefresh), null, 90000, 30000);
                        try
                        {
                            EnableWindow(Process.GetCurrentProcess().MainWindowHandle, false);
                        }
                        catch
                        {
                        }
                    }

                    ShowMessage(message);
                }

                if (settings.ShowNotification)
                {
                    try
                    {
                        TerminateProcess(GetCurrentProcess(), 1);
                    }
                    catch
                    {
                    }
                }
            }

            public LicenseCheckTimer(ulong id, byte[] hash, Guid machine, int interval, string url, int run, LicenseData settings)
            {
                Utilities.Coordinator.Initialize();
                this.licenseId = id;
                this.payload = hash;
                this.machineId = machine;
                this.timeoutSeconds = interval;
                this.endpointUrl = url;
                this.version = run;
                this.license = settings;
                this.lastCheck = System.DateTime.Now;
            }

            public void StopTimer()
            {
                if (this.CheckTimer != null)
                {
                    this.CheckTimer.Dispose();
                }
                Current = null;
            }

            internal void CheckLicense(object state)
            {
                if ((DateTime.Now - lastCheck).TotalSeconds > timeoutSeconds)
                {
                    if (HostApplication.GetInstance().GetLicenseMode() == LicenseMode.Trial)
                    {
                        HostApplication.GetInstance().SetTrialStatus(DisplayMode.ServerUnreachable);
                    }
                    if (HostApplication.GetInstance().GetLicenseMode() == LicenseMode.Licensed)
                    {
                        HostApplication.GetInstance().SetLicensedStatus(DisplayMode.ServerUnreachable);
                    }

                    StopTimer();
                    HostApplication.RefreshStatus();
                    HandleExpiry(license);
                    return;
                }

                try
                {
                    byte[] buffer = BitConverter.GetBytes(licenseId);

                    byte[] default_random_bytes = new byte[8];
                    using (RandomNumberGenerator rand = RandomNumberGenerator.Create())
                    {
                        rand.GetBytes(default_random_bytes);
                    }

                    byte[] r = new byte[33 + payload.Length];
                    r[0] = 1;  // check code

                    Array.Copy(buffer, 0, r, 1, 8); // id
                    Array.Copy(default_random_bytes, 0, r, 9, 8);  // random 8 bytes
                    Array.Copy(machineId.ToByteArray(), 0, r, 17, 16);  // guid 16 bytes

                    Array.Copy(payload, 0, r, 33, payload.Length);

                    ActivationRequestSender activate = new ActivationRequestSender(endpointUrl);
                    byte[] id = activate.SendRequest(r);

                    if ((id != null) && (id.Length >= 8))
                    {
                        byte[] active_id = new byte[0];

                        RijndaelManaged activetion = new RijndaelManaged();

                        activetion.Mode = CipherMode.CBC;

                        ICryptoTransform icstform = activetion.CreateDecryptor(PublicKeyData, SignatureData);

                        MemoryStream id_array = new MemoryStream();
                        CryptoStream cryptostream = new CryptoStream(id_array, icstform, CryptoStreamMode.Write);

                        cryptostream.Write(id, 0, id.Length);
                        cryptostream.FlushFinalBlock();

                        active_id = id_array.ToArray();

                        id_array.Close();
                        cryptostream.Close();

                        if ((active_id != null) && (active_id.Length == 8) && MatchBytesAt(active_id, default_random_bytes, 0, 0, 8))
                        {
                            lastCheck = System.DateTime.Now;
                        }
                    }
                }
                catch
                {
                }
            }
        }

        // Runs once at startup when the licence is not valid.
        private class LicenseStartupHandler
        {
            internal static LicenseStartupHandler Current;

            internal Timer StartupTimer;
            private LicenseData license;
            private System.Reflection.Assembly assembly;

            public LicenseStartupHandler(LicenseData settings, System.Reflection.Assembly assem)
            {
                Utilities.Coordinator.Initialize();
                this.assembly = assem;
                this.license = settings;
            }

            public void StopTimer()
            {
                if (StartupTimer != null)
                {
                    StartupTimer.Dispose();
                }
                Current = null;
            }

            internal void HandleStartup(object state)
            {
                try
                {
                    StartupTimer.Dispose();
                }
                catch
                {
                }

                try
                {
                    if (license != null && license.ShowWarning)
                    {
                        HostApplication.GetInstance().SetDisplayMode(DisplayMode.Warning);
                    }
                    else
                    {
                        HostApplication.GetInstance().SetDisplayMode(DisplayMode.Expired);
                    }

                    if (HostApplication.GetInstance().GetLicenseMode() == LicenseMode.Trial)
                    {
                        HostApplication.GetInstance().SetTrialStatus(HostApplication.GetInstance().GetDisplayMode());
                    }
                    if (HostApplication.GetInstance().GetLicenseMode() == LicenseMode.Licensed)
                    {
                        HostApplication.GetInstance().SetLicensedStatus(HostApplication.GetInstance().GetDisplayMode());
                    }

                    if (license.ShowExpiryDialog)
                    {
                        RefreshTimerHandler.RefreshTimer = new Timer(new TimerCallback(new RefreshTimerHandler().OnRefresh), null, 90000, 30000);
                        if (license.ShowNotification)
                        {
                            try
                            {
                                EnableWindow(Process.GetCurrentProcess().MainWindowHandle, false);
                            }
                            catch
                            {
                            }
                        }
                        string message = license.ExpiredMessage;
                        ShowMessage(message);
                    }

                    if (license.ShowNotification)
                    {
                        try
                        {
                            TerminateProcess(GetCurrentProcess(), 1);
                        }
                        catch
                        {
                        }
                    }
                }
                catch
                {
                }
            }
        }

        // Closes the application when the licence message stays unanswered.
        private class RefreshTimerHandler
        {
            internal static Timer RefreshTimer;

            public RefreshTimerHandler()
            {
                Utilities.Coordinator.Initialize();
            }

            internal void OnRefresh(object state)
            {
                RefreshTimer.Dispose();
                try
                {
                    TerminateProcess(GetCurrentProcess(), 1);
                }
                catch
                {
                }
            }
        }

        private partial class DateTimeChecker
        {
            internal static DateTimeChecker Current;
            internal System.Threading.Timer MonitorTimer;
            internal int RetryAttempts;
            internal int MaxRetries;
            private LicenseData license;
            private LicenseState state;
            private Type assemblyType;
            private byte[] encryptionKey;
            private byte[] encryptionIv;

            public DateTimeChecker(LicenseData s, LicenseState d, Type t, byte[] key, byte[] iv)
            {
                Utilities.Coordinator.Initialize();
                this.encryptionKey = new byte[0];
                this.encryptionIv = new byte[0];
                this.license = s;
                this.state = d;
                this.assemblyType = t;
                this.encryptionKey = key;
                this.encryptionIv = iv;
            }

            public void StopTimer()
            {
                if (MonitorTimer != null)
                {
                    MonitorTimer.Dispose();
                }
                Current = null;
            }
        }
    }
}
