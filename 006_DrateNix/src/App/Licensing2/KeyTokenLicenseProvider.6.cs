using System;
using System.Xml;
using System.IO;
using System.Collections;
using System.Collections.Generic;
using System.Threading;
using System.Management;
using System.Reflection;
using System.Diagnostics;
using System.ComponentModel;
using System.Security.Cryptography;
using System.Web.Services;
using System.Web.Services.Protocols;
using System.Xml.Serialization;
using System.Runtime.CompilerServices;

namespace App.Licensing2
{
	#region LicenseProvider
	internal partial class KeyTokenLicenseProvider : LicenseProvider
	{
		#region LicenseInformation
		internal partial class LicenseRecord
		{
			internal string EncryptToBase64(byte[] key, byte[] iv)
			{
				PendingData = "";

				AppendSection(StoreNames.ExpirationDaysKey);
				AppendValue(Edition);

				AppendSection(StoreNames.InstancesKey);
				AppendValue(Instances);
				
				AppendSection(StoreNames.ExecutionsKey);
				AppendValue(Executions);

				AppendSection(StoreNames.RuntimeKey);
				AppendValue(MaxUsers);

				AppendSection(StoreNames.HardwareKeyKey);
				AppendValue(HardwareKey);
				
				AppendSection(StoreNames.StartDateKey);
				AppendValue(ActivationDate);
				
				AppendSection(StoreNames.EndDateKey);
				AppendValue(EndDate);

				AppendSection(StoreNames.LastCheckDateKey);
				AppendValue(ExpiryDate);
				
				AppendSection(StoreNames.FloatingLicenseKey);
				AppendValue(FloatingLicense);
				
				AppendSection(StoreNames.LicenseServerKey);
				AppendValue(LicenseServer);
				
				byte[] plain = System.Text.Encoding.Unicode.GetBytes(PendingData);
				RijndaelManaged cipher = new RijndaelManaged();
				cipher.Mode = CipherMode.CBC;
				ICryptoTransform encryptor = cipher.CreateEncryptor(key, iv);
				MemoryStream buffer = new MemoryStream();
				CryptoStream crypto = new CryptoStream(buffer, encryptor, CryptoStreamMode.Write);
				crypto.Write(plain, 0, plain.Length);
				crypto.FlushFinalBlock();
				byte[] encrypted = buffer.ToArray();
				buffer.Close();
				crypto.Close();
				PendingData = Convert.ToBase64String(encrypted);
				return PendingData;
			}

			internal void AppendSection(string name)
			{
				if(PendingData.Length > 0) { PendingData += Support.StringCodec.MVe(5600); }
				PendingData += name;
			}

			internal void AppendValue(Object value)
			{
				PendingData += Support.StringCodec.MVe(5606);
				
				if (value is int)
				{ PendingData += ((int) value).ToString(); }
				else if (value is DateTime)
				{ PendingData += ((DateTime) value).Year.ToString(Support.StringCodec.MVe(5612)) + ((DateTime) value).Month.ToString(Support.StringCodec.MVe(5620)) + ((DateTime) value).Day.ToString(Support.StringCodec.MVe(5628)); }
				else if (value is ulong)
				{ PendingData += ((ulong) value).ToString(); }
				else if (value is string)
				{ PendingData += (String) value; }
				else if (value is bool)
				{ if((bool) value) { PendingData += Support.StringCodec.MVe(5636); } else { PendingData += Support.StringCodec.MVe(5642); } }
				else
				{ throw new Exception(Support.StringCodec.MVe(5648)); }
			}
	
			static LicenseRecord()
			{
				byte[] token = typeof(LicenseRecord).Assembly.GetName().GetPublicKeyToken();
				string encoded = Convert.ToBase64String(token);
				if(Support.StringCodec.dSe(encoded, "lle") != "IEn4RiTgiAhryrSQ5IQyv2EmJ2e/WBfuX1jwNIcFW1k=")
				{
					while(true)
					{
						Support.StringCodec.ce4DmfsmSrOT856tDgfrkMb();
					}
				}
			}
		}
		private class LicenseSettings
		{
			internal string Notes;
			internal Hashtable CustomValues;
			internal ArrayList ParsedEntries;
			internal bool AllowOffline;
			internal bool ShowWarnings;
			internal bool EnableLogging;
			internal bool CheckOnStartup;
			internal bool RequireRegistration;
			internal string Organization;
			internal bool UseProxy;
			internal bool EnableTelemetry;
			internal bool ShowSplash;
			internal bool AutoUpdate;
			internal bool AllowTrialExtension;
			internal bool IsCommercial;
			internal bool NotifyBeforeExpiry;
			internal bool UseAlternateServer;
			internal string ContactEmail;
			internal bool ShowAboutDialog;
			internal bool AllowReactivation;
			internal bool RunAtStartup;
			internal string ProductTitle;
			internal bool ShowExpiryBanner;
			internal int GracePeriodDays;
			internal string LicenseKey3;
			internal int WarningDays;
			internal int CheckIntervalSeconds;
			internal bool LogToFile;
			internal bool ExitOnFailure;
			internal int MaxTrialDays;
			internal bool IsExpired;
			internal DateTime ExpirationDate;
			internal bool ReadOnlyMode;
			internal int MaxSeats;
			internal bool ShowErrorDetails;
			internal int RetryCount;
			internal bool UseHardwareId;
			internal int TimeoutSeconds;
			internal bool SendUsageData;
			internal int LicenseVersion;
			internal bool IsValid;
			internal bool EnableHeartbeat;
			internal bool AllowNetworkCheck;
			internal bool ShowTrayIcon;
			internal bool ShowMessages;
			internal bool AutoRegister;
			internal bool AllowDemoMode;
			internal bool EnableOfflineGrace;
			internal bool ShowRenewalPrompt;
			internal bool RestartAfterActivation;
			internal bool IsFloating;
			internal bool ShowUpgradeNotice;
			internal bool CheckClockSkew;
			internal bool EnableAudit;
			internal bool AllowExport;
			internal bool ShowWelcome;
			internal bool ShowCopyright;
			internal string ApplicationName;
			internal string CompanyName;
			internal string SupportUrl;
			internal string ActivationUrl;
			internal string ProductVersion;
			internal string Publisher;
			internal string ActivationMessage;
			internal string PurchaseUrl;
			internal string RenewUrl;
			internal string ExpiredMessage;
			internal string SupportEmail;
			internal string AdditionalNotes;
			internal string Footer;

			public LicenseSettings()
			{
				Bootstrap.Initializer.Reset();
				Notes = "";
				ParsedEntries = new ArrayList();
				AllowOffline = true;
				ShowWarnings = true;
				Organization = "";
				EnableTelemetry = true;
				AllowTrialExtension = true;
				ContactEmail = "";
				ShowAboutDialog = true;
				ProductTitle = Support.StringCodec.MVe(5684);
				GracePeriodDays = 28;
				LicenseKey3 = StoreNames.ConfigKey13;
				WarningDays = 5;
				MaxTrialDays = 31;
				ExpirationDate = DateTime.Now.AddDays(1);
				MaxSeats = 20;
				RetryCount = 10;
				TimeoutSeconds = 60;
				LicenseVersion = 1;
				EnableHeartbeat = true;
				AllowNetworkCheck = true;
				ShowTrayIcon = true;
				ShowMessages = true;
				AutoRegister = true;
				AllowDemoMode = true;
				EnableOfflineGrace = true;
				ShowRenewalPrompt = true;
				RestartAfterActivation = true;
				IsFloating = true;
				ShowUpgradeNotice = true;
				CheckClockSkew = true;
				AllowExport = true;
				ShowWelcome = true;
				ShowCopyright = true;
				ApplicationName = Support.StringCodec.MVe(5702);
				CompanyName = Support.StringCodec.MVe(6014);
				SupportUrl = Support.StringCodec.MVe(6236);
				ActivationUrl = Support.StringCodec.MVe(6664);
				ProductVersion = Support.StringCodec.MVe(6934);
				Publisher = Support.StringCodec.MVe(7108);
				ActivationMessage = Support.StringCodec.MVe(7442);
				PurchaseUrl = Support.StringCodec.MVe(7496);
				RenewUrl = Support.StringCodec.MVe(7658);
				ExpiredMessage = Support.StringCodec.MVe(7850);
				SupportEmail = Support.StringCodec.MVe(8036);
				AdditionalNotes = "";
				Footer = Support.StringCodec.MVe(8146);
				CustomValues = new Hashtable();
			}

			internal bool VerifyLicenseBlob(byte[] blob)
			{
				try
				{
					MemoryStream stream = new MemoryStream(blob);
					BinaryReader reader = new BinaryReader(stream);
					stream.Position = 0;
					byte[] signature = reader.ReadBytes(reader.ReadInt32());
					byte[] payload = reader.ReadBytes((int) (stream.Length - 4 - signature.Length));
					reader.Close();
						
					if(KeyTokenLicenseProvider.VerifySignature(KeyTokenLicenseProvider.LoadKeyFromXml(Support.StringCodec.MVe(8168)), payload, signature))
					{ return true; }
					else
					{ return false; }
				}
				catch
				{ return false; }
			}
	
			internal bool LoadSettings(byte[] blob)
			{
				try
				{
					MemoryStream stream = new MemoryStream(blob);
					BinaryReader reader = new BinaryReader(stream);
					stream.Position = 0;
					byte[] signature = reader.ReadBytes(reader.ReadInt32());
					byte[] payload = reader.ReadBytes((int) (stream.Length - 4 - signature.Length));
					reader.Close();

					String text = System.Text.Encoding.Unicode.GetString(payload, 0, payload.Length);
					
					ParsedEntries.Clear();
					CustomValues.Clear();

					if(LicenseCheck2.NameIndex == null)
					{
						int[] nameIds = new int[] {
							9002, 9046, 9080, 9122, 9144, 9166, 9192, 9220, 9230, 9240,
							9252, 9260, 9284, 9310, 9336, 9346, 9368, 9396, 9416, 9446,
							9480, 9514, 9538, 9582, 9614, 9652, 9684, 9728, 9760, 9804,
							9828, 9864, 9882, 9912, 9936, 9972, 9994, 10028, 10044, 10092,
							10146, 10172, 10206, 10254, 10280, 10306, 10344, 10390, 10426, 10456,
							10480, 10520, 10560, 10604, 10636, 10674, 10712, 10762, 10820, 10868,
							10910, 10946, 10998, 11054, 11106, 11150, 11194, 11220 };
						Dictionary<string, int> names = new Dictionary<string, int>(nameIds.Length);
						for(int nameIndex = 0; nameIndex < nameIds.Length; nameIndex++)
						{ names.Add(Support.StringCodec.MVe(nameIds[nameIndex]), nameIndex); }
						LicenseCheck2.NameIndex = names;
					}
					
					String[] entries = text.Split('|');
					for(int index = 0; index < entries.Length / 2; index++)
					{
						int position;
						if(!LicenseCheck2.NameIndex.TryGetValue(entries[index * 2], out position))
						{ continue; }

						switch(position)
						{
							case 0:
								CheckOnStartup = ParseBool(entries[index * 2 + 1]);
								break;
							case 1:
								RequireRegistration = ParseBool(entries[index * 2 + 1]);
								break;
							case 2:
								Organization = DecodeString(entries[index * 2 + 1]);
								break;
							case 3:
								AllowOffline = ParseBool(entries[index * 2 + 1]);
								break;
							case 4:
								ShowWarnings = ParseBool(entries[index * 2 + 1]);
								break;
							case 5:
								EnableLogging = ParseBool(entries[index * 2 + 1]);
								break;
							case 6:
								UseProxy = ParseBool(entries[index * 2 + 1]);
								break;
							case 7:
								EnableTelemetry = ParseBool(entries[index * 2 + 1]);
								break;
							case 8:
								ShowSplash = ParseBool(entries[index * 2 + 1]);
								break;
							case 9:
								AllowTrialExtension = ParseBool(entries[index * 2 + 1]);
								break;
							case 10:
								IsCommercial = ParseBool(entries[index * 2 + 1]);
								break;
							case 11:
								NotifyBeforeExpiry = ParseBool(entries[index * 2 + 1]);
								break;
							case 12:
								UseAlternateServer = ParseBool(entries[index * 2 + 1]);
								break;
							case 13:
								ContactEmail = DecodeString(entries[index * 2 + 1]);
								break;
							case 14:
								AutoUpdate = ParseBool(entries[index * 2 + 1]);
								break;
							case 15:
								ShowAboutDialog = ParseBool(entries[index * 2 + 1]);
								break;
							case 16:
								AllowReactivation = ParseBool(entries[index * 2 + 1]);
								break;
							case 17:
								RunAtStartup = ParseBool(entries[index * 2 + 1]);
								break;
							case 18:
								ProductTitle = DecodeString(entries[index * 2 + 1]);
								break;
							case 19:
								ShowExpiryBanner = ParseBool(entries[index * 2 + 1]);
								break;
							case 20:
								GracePeriodDays = ParseInt(entries[index * 2 + 1]);
								break;
							case 21:
								LicenseKey3 = DecodeString(entries[index * 2 + 1]);
								break;
							case 22:
								WarningDays = ParseInt(entries[index * 2 + 1]);
								break;
							case 23:
								CheckIntervalSeconds = ParseInt(entries[index * 2 + 1]);
								break;
							case 24:
								LogToFile = ParseBool(entries[index * 2 + 1]);
								break;
							case 25:
								ExitOnFailure = ParseBool(entries[index * 2 + 1]);
								break;
							case 26:
								MaxTrialDays = ParseInt(entries[index * 2 + 1]);
								break;
							case 27:
								IsExpired = ParseBool(entries[index * 2 + 1]);
								break;
							case 28:
								ExpirationDate = ParseDate(entries[index * 2 + 1]);
								break;
							case 29:
								ReadOnlyMode = ParseBool(entries[index * 2 + 1]);
								break;
							case 30:
								MaxSeats = ParseInt(entries[index * 2 + 1]);
								break;
							case 31:
								ShowErrorDetails = ParseBool(entries[index * 2 + 1]);
								break;
							case 32:
								RetryCount = ParseInt(entries[index * 2 + 1]);
								break;
							case 33:
								UseHardwareId = ParseBool(entries[index * 2 + 1]);
								break;
							case 34:
								TimeoutSeconds = ParseInt(entries[index * 2 + 1]);
								break;
							case 35:
								SendUsageData = ParseBool(entries[index * 2 + 1]);
								break;
							case 36:
								LicenseVersion = ParseInt(entries[index * 2 + 1]);
								break;
							case 37:
								IsValid = ParseBool(entries[index * 2 + 1]);
								break;
							case 38:
								EnableHeartbeat = ParseBool(entries[index * 2 + 1]);
								break;
							case 39:
								AllowNetworkCheck = ParseBool(entries[index * 2 + 1]);
								break;
							case 40:
								ShowTrayIcon = ParseBool(entries[index * 2 + 1]);
								break;
							case 41:
								ShowMessages = ParseBool(entries[index * 2 + 1]);
								break;
							case 42:
								AutoRegister = ParseBool(entries[index * 2 + 1]);
								break;
							case 43:
								AllowDemoMode = ParseBool(entries[index * 2 + 1]);
								break;
							case 44:
								EnableOfflineGrace = ParseBool(entries[index * 2 + 1]);
								break;
							case 45:
								ShowRenewalPrompt = ParseBool(entries[index * 2 + 1]);
								break;
							case 46:
								IsFloating = ParseBool(entries[index * 2 + 1]);
								break;
							case 47:
								ShowUpgradeNotice = ParseBool(entries[index * 2 + 1]);
								break;
							case 48:
								CheckClockSkew = ParseBool(entries[index * 2 + 1]);
								break;
							case 49:
								EnableAudit = ParseBool(entries[index * 2 + 1]);
								break;
							case 50:
								AllowExport = ParseBool(entries[index * 2 + 1]);
								break;
							case 51:
								ShowCopyright = ParseBool(entries[index * 2 + 1]);
								break;
							case 52:
								ShowWelcome = ParseBool(entries[index * 2 + 1]);
								break;
							case 53:
								RestartAfterActivation = ParseBool(entries[index * 2 + 1]);
								break;
							case 54:
								ApplicationName = DecodeString(entries[index * 2 + 1]);
								break;
							case 55:
								CompanyName = DecodeString(entries[index * 2 + 1]);
								break;
							case 56:
								SupportUrl = DecodeString(entries[index * 2 + 1]);
								break;
							case 57:
								ActivationUrl = DecodeString(entries[index * 2 + 1]);
								break;
							case 58:
								ProductVersion = DecodeString(entries[index * 2 + 1]);
								break;
							case 59:
								Publisher = DecodeString(entries[index * 2 + 1]);
								break;
							case 60:
								PurchaseUrl = DecodeString(entries[index * 2 + 1]);
								break;
							case 61:
								RenewUrl = DecodeString(entries[index * 2 + 1]);
								break;
							case 62: 
								ExpiredMessage = DecodeString(entries[index * 2 + 1]);
								break;
							case 63:
								SupportEmail = DecodeString(entries[index * 2 + 1]);
								break;
							case 64:
								ActivationMessage = DecodeString(entries[index * 2 + 1]);
								break;
							case 65:
								AdditionalNotes = DecodeString(entries[index * 2 + 1]);
								break;
							case 66:
								Footer = DecodeString(entries[index * 2 + 1]);
								break;
							case 67:
								String[] pairs = DecodeString(entries[index * 2 + 1]).Split('|');
								for(int pair = 0; pair < pairs.Length / 2; pair++)
								{ CustomValues.Add(pairs[pair * 2].Replace(Support.StringCodec.MVe(11250), Support.StringCodec.MVe(11266)), pairs[pair * 2 + 1].Replace(Support.StringCodec.MVe(11272), Support.StringCodec.MVe(11288))); }
								break;
						}
					}
					if(ExitOnFailure | IsExpired | ReadOnlyMode | ShowErrorDetails | UseHardwareId | SendUsageData)
					{ IsValid = false; }
				}
				catch
				{ return false; }
				return true;
			}

			internal bool ParseBool(string value)
			{
				if(value == Support.StringCodec.MVe(11294))
				{ return true; }
				return false;
			}

			internal int ParseInt(string value)
			{
				return Convert.ToInt32(value);
			}

			internal string DecodeString(string value)
			{
				if(value.Length == 0) { return ""; }
				byte[] bytes = Convert.FromBase64String(value);
				return System.Text.Encoding.Unicode.GetString(bytes, 0, bytes.Length).Trim();
			}

			internal DateTime ParseDate(string value)
			{
				string year = value.Substring(0, 4);
				string month = value.Substring(4, 2);
				string day = value.Substring(6, 2);
				return new DateTime(Convert.ToInt32(year), Convert.ToInt32(month), Convert.ToInt32(day));
			}
		
			static LicenseSettings()
			{
				byte[] token = typeof(LicenseSettings).Assembly.GetName().GetPublicKeyToken();
				string encoded = Convert.ToBase64String(token);
				if(Support.StringCodec.dSe(encoded, "l9e") != "fhtsFrH/EZqphSOlh/JkSlwxIimu539gJJMOuEGUKoU=")
				{
					while(true)
					{
						Support.StringCodec.ce4DmfsmSrOT856tDgfrkMb();
					}
				}
			}
		}
		#endregion LicenseInformation
		#region Activation
		internal class ActivationGateway
		{
			private Object activationClient;
			
			public ActivationGateway(string url)
			{ Bootstrap.Initializer.Reset(); activationClient = new ActivationService2(url); }
			public byte[] ExecuteActivation(byte[] request)
			{ return ((ActivationService2) activationClient).Activate(request); }
		
			static ActivationGateway()
			{
				byte[] token = typeof(ActivationGateway).Assembly.GetName().GetPublicKeyToken();
				string encoded = Convert.ToBase64String(token);
				if(Support.StringCodec.dSe(encoded, "lEe") != "9n2Wt7T8NspLPdee5EcPd4uUG8VSGax1f8RE4SlfnSI=")
				{
					while(true)
					{
						Support.StringCodec.ce4DmfsmSrOT856tDgfrkMb();
					}
				}
			}
		}

		#region WebService
		[System.CodeDom.Compiler.GeneratedCodeAttribute("wsdl", "2.0.50727.42"), System.ComponentModel.DesignerCategoryAttribute("code"), System.Web.Services.WebServiceBindingAttribute(Name="ActivationServiceSoap", Namespace="http://tempuri.org/"), System.Diagnostics.DebuggerStepThroughAttribute()]
		internal class ActivationService2 : SoapHttpClientProtocol
		{
			private System.Threading.SendOrPostCallback activateCallback;
			private ke activateHandlers;
			
			public ActivationService2(string url)
			{
				Bootstrap.Initializer.Reset();
				this.Url = url;
			}
			
			public event ke ActivateCompleted
			{
				[MethodImpl(MethodImplOptions.Synchronized)] add { activateHandlers += value; }
				[MethodImpl(MethodImplOptions.Synchronized)] remove { activateHandlers -= value; }
			}
			
			[System.Web.Services.Protocols.SoapDocumentMethodAttribute("http://tempuri.org/Activate", RequestNamespace="http://tempuri.org/", ResponseNamespace="http://tempuri.org/", Use=System.Web.Services.Description.SoapBindingUse.Literal, ParameterStyle=System.Web.Services.Protocols.SoapParameterStyle.Wrapped)]
			[return: System.Xml.Serialization.XmlElementAttribute(DataType="base64Binary")]
			public byte[] Activate([System.Xml.Serialization.XmlElementAttribute(DataType="base64Binary")] byte[] license)
			{
				string methodName = Support.StringCodec.MVe(11300);
				return ((byte[])(this.Invoke(methodName, new object[1] { license})[0]));
			}
			
			public System.IAsyncResult BeginActivate(byte[] license, System.AsyncCallback callback, object asyncState)
			{
				string methodName = Support.StringCodec.MVe(11320);
				return this.BeginInvoke(methodName, new object[] { license}, callback, asyncState);
			}
			
			public byte[] EndActivate(System.IAsyncResult asyncResult)
			{
				object[] results = this.EndInvoke(asyncResult);
				return ((byte[])(results[0]));
			}
			
			public void ActivateAsync(byte[] license)
			{ this.ActivateAsync(license, null); }
			
			public void ActivateAsync(byte[] license, object userState)
			{
				if((this.activateCallback == null))
				{ this.activateCallback = new System.Threading.SendOrPostCallback(this.OnActivateOperationCompleted); }
				string methodName = Support.StringCodec.MVe(11340);
				this.InvokeAsync(methodName, new object[] { license}, this.activateCallback, userState);
			}
			
			private void OnActivateOperationCompleted(object arg)
			{
				if((this.activateHandlers != null))
				{
					System.Web.Services.Protocols.InvokeCompletedEventArgs invokeArgs = ((System.Web.Services.Protocols.InvokeCompletedEventArgs) (arg));
					this.activateHandlers(this, new ActivateCompletedEventArgs2(invokeArgs.Results, invokeArgs.Error, invokeArgs.Cancelled, invokeArgs.UserState));
				}
			}
			
			public void CancelActivateAsync(object userState)
			{ this.CancelAsync(userState); }

			static ActivationService2()
			{
				byte[] token = typeof(ActivationService2).Assembly.GetName().GetPublicKeyToken();
				string encoded = Convert.ToBase64String(token);
				if(Support.StringCodec.dSe(encoded, "lKe") != "Z599lFdHJMjv656Zl4eZq0vkf6Y1908rNEuJNt1Dc+c=")
				{
					while(true)
					{
						Support.StringCodec.ce4DmfsmSrOT856tDgfrkMb();
					}
				}
			}
		}
		[System.CodeDom.Compiler.GeneratedCodeAttribute("wsdl", "2.0.50727.42"), System.ComponentModel.DesignerCategoryAttribute("code"), System.Diagnostics.DebuggerStepThroughAttribute()]
		internal class ActivateCompletedEventArgs2 : System.ComponentModel.AsyncCompletedEventArgs
		{
			private object[] results;
			
			internal ActivateCompletedEventArgs2(object[] results, Exception exception, bool cancelled, object userState) : base(exception, cancelled, userState)
			{
				Bootstrap.Initializer.Reset();
				this.results = results;
			}
			
			public byte[] GetResult()
			{ RaiseExceptionIfNecessary(); return ((byte[]) (results[0])); }

			static ActivateCompletedEventArgs2()
			{
				byte[] token = typeof(ActivateCompletedEventArgs2).Assembly.GetName().GetPublicKeyToken();
				string encoded = Convert.ToBase64String(token);
				if(Support.StringCodec.dSe(encoded, "lde") != "FgUvEyIO1hoB0GbYQOwd8AWLxDMIkyXlJY385uFoBm4=")
				{
					while(true)
					{
						Support.StringCodec.ce4DmfsmSrOT856tDgfrkMb();
					}
				}
			}
		}
		#endregion WebService
		#endregion Activation
		

		#region OnlineCheck
		private class ActivationState
		{
			internal static ActivationState CurrentInstance;
			internal Timer HeartbeatTimer;
			private ulong serialNumber;
			private byte[] extraData;
			private int maxIntervalSeconds;
			private string serverUrl;
			private DateTime lastSeen;
			private System.Guid machineId;
			private int sequence;
			private LicenseSettings settings;

			private static void OnValidationFailed(LicenseSettings licenseSettings)
			{
				if(licenseSettings.ShowWelcome)
				{
					string message = licenseSettings.ExpiredMessage;
					if(licenseSettings.ShowMessages)
					{
						ExpiryTimerHolder.ExpiryTimer = new Timer(new System.Threading.TimerCallback(new ExpiryTimerHolder().OnTimerTick), null, 90000, 30000);
						try { KeyTokenLicenseProvider.EnableWindow(Process.GetCurrentProcess().MainWindowHandle, false); }
						catch { }
					}
					KeyTokenLicenseProvider.ShowMessage(message);
				}
				if(licenseSettings.ShowMessages)
				{
					try{ KeyTokenLicenseProvider.TerminateProcess(KeyTokenLicenseProvider.GetCurrentProcess(), 1); } catch{}
				}
			}

			public ActivationState (ulong serial, byte[] extra, System.Guid machine, int maxInterval, string url, int seq, LicenseSettings licenseSettings)
			{
				Bootstrap.Initializer.Reset();
				serialNumber = serial; extraData = extra; machineId = machine; maxIntervalSeconds = maxInterval; serverUrl = url; sequence = seq; settings = licenseSettings;
				lastSeen = DateTime.Now;
			}

			public void StopTimer()
			{
				if (HeartbeatTimer != null) { HeartbeatTimer.Dispose(); }
				CurrentInstance = null;
			}

			internal void ValidateHeartbeat(object state)
			{
				if((DateTime.Now - lastSeen).TotalSeconds > maxIntervalSeconds)
				{
					//unable to communicate with activation server
					if (LicenseHost.One.GetHost().mMe() == ActivationModes.ActivationMode.Evaluation) { LicenseHost.One.GetHost().mSe(ProtectionOptions.ProtectionLevel.ServerUnreachable); }
					if (LicenseHost.One.GetHost().mMe() == ActivationModes.ActivationMode.Registered) { LicenseHost.One.GetHost().m9e(ProtectionOptions.ProtectionLevel.ServerUnreachable); }
					StopTimer();

					LicenseHost.One.StartInvalidationWatch();
					OnValidationFailed(settings);
					return;
				}

				try
				{
					byte[] serialBytes = BitConverter.GetBytes(serialNumber);
					RNGCryptoServiceProvider random = new RNGCryptoServiceProvider();
					byte[] nonce = new byte[8];
					random.GetBytes(nonce);
					byte[] request = new byte[33 + extraData.Length];
					request[0] = 1;
					Array.Copy(serialBytes, 0, request, 1, 8);
					Array.Copy(nonce, 0, request, 9, 8);
					Array.Copy(machineId.ToByteArray(), 0, request, 17, 16);
					Array.Copy(extraData, 0, request, 33, extraData.Length);

					ActivationGateway gateway = new ActivationGateway(serverUrl);
					byte[] response = gateway.ExecuteActivation(request);

					if (response != null && response.Length >= 8)
					{
						byte[] decrypted = new byte[0];
						RijndaelManaged cipher = new RijndaelManaged();
						cipher.Mode = CipherMode.CBC;
						ICryptoTransform decryptor = cipher.CreateDecryptor(KeyTokenLicenseProvider.KeyMaterial, KeyTokenLicenseProvider.IvMaterial);
						MemoryStream buffer = new MemoryStream();
						CryptoStream crypto = new CryptoStream(buffer, decryptor, CryptoStreamMode.Write);
						crypto.Write(response, 0, response.Length);
						crypto.FlushFinalBlock();
						decrypted = buffer.ToArray();
						buffer.Close();
						crypto.Close();
						if(decrypted != null && decrypted.Length == 8)
						{
							if(KeyTokenLicenseProvider.ArraySegmentsEqual(decrypted, nonce, 0, 0, 8))
							{
								lastSeen = DateTime.Now;
							}
						}
					}
				} catch {}
			}

			static ActivationState()
			{
				byte[] token = typeof(ActivationState).Assembly.GetName().GetPublicKeyToken();
				string encoded = Convert.ToBase64String(token);
				if(Support.StringCodec.dSe(encoded, "l4e") != "gw2KkLVrKxSZSQvARClkdRrZP+8BZMgXzIU5nOyLLVM=")
				{
					while(true)
					{
						Support.StringCodec.ce4DmfsmSrOT856tDgfrkMb();
					}
				}
			}
		}
		#endregion OnlineCheck

		#region IntegrityCheck
		private partial class IntegrityGuard
		{
			internal static IntegrityGuard CurrentChecker;
			internal Timer CheckTimer;
			private LicenseSettings settings;
			private Assembly licensedAssembly;

			public IntegrityGuard(LicenseSettings licenseSettings, Assembly assembly)
			{
				Bootstrap.Initializer.Reset();
				licensedAssembly = assembly;
				settings = licenseSettings;
			}

			public void StopChecking()
			{
				if (CheckTimer != null) { CheckTimer.Dispose(); }
				CurrentChecker = null;
			}

			internal void CheckLicense(object state)
			{
				try { CheckTimer.Dispose(); } catch{}
				try
				{
					if(settings != null && settings.UseAlternateServer)
					{ LicenseHost.One.GetHost().hp(ProtectionOptions.ProtectionLevel.InvalidAlternate); }
					else
					{ LicenseHost.One.GetHost().hp(ProtectionOptions.ProtectionLevel.Invalid); }

					if (LicenseHost.One.GetHost().mMe() == ActivationModes.ActivationMode.Evaluation) { LicenseHost.One.GetHost().mSe(LicenseHost.One.GetHost().ho()); }
					if (LicenseHost.One.GetHost().mMe() == ActivationModes.ActivationMode.Registered) { LicenseHost.One.GetHost().m9e(LicenseHost.One.GetHost().ho()); }

					if (settings.RestartAfterActivation)
					{
						ExpiryTimerHolder.ExpiryTimer = new Timer(new System.Threading.TimerCallback(new ExpiryTimerHolder().OnTimerTick), null, 90000, 30000);
						if(settings.ShowMessages)
						{
							try { KeyTokenLicenseProvider.EnableWindow(Process.GetCurrentProcess().MainWindowHandle, false); }
							catch { }
						}
						string message = settings.ActivationMessage;
						KeyTokenLicenseProvider.ShowMessage(message);
					}

					if(settings.ShowMessages)
					{
						try{ KeyTokenLicenseProvider.TerminateProcess(KeyTokenLicenseProvider.GetCurrentProcess(), 1); } catch{}
					}
				} catch {}
			}
		}
		#endregion IntegrityCheck
	}
	#endregion LicenseProvider
}
