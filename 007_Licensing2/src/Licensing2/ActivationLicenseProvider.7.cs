using System;
using System.CodeDom.Compiler;
using System.Collections;
using System.ComponentModel;
using System.Diagnostics;
using System.IO;
using System.Runtime.CompilerServices;
using System.Security.Cryptography;
using System.Text;
using System.Threading;
using System.Web.Services;
using System.Web.Services.Description;
using System.Web.Services.Protocols;
using System.Xml.Serialization;
namespace Licensing2
{
	internal partial class ActivationLicenseProvider : LicenseProvider
	{
		#region CLASSES

		internal partial class LicenseState
		{
			internal void Append(object value)
			{
				buffer += SecurityChecks.StringTable.GetString(5606);
				if (value is int)
				{
					buffer += ((int)value).ToString();
					return;
				}
				if (value is DateTime)
				{
					buffer = buffer + ((DateTime)value).Year.ToString(SecurityChecks.StringTable.GetString(5612)) + ((DateTime)value).Month.ToString(SecurityChecks.StringTable.GetString(5620)) + ((DateTime)value).Day.ToString(SecurityChecks.StringTable.GetString(5628));
					return;
				}
				if (value is ulong)
				{
					buffer += ((ulong)value).ToString();
					return;
				}
				if (value is string)
				{
					buffer += value.ToString();
					return;
				}
				if (value is bool)
				{
					if ((bool)value)
					{
						buffer += SecurityChecks.StringTable.GetString(5636);
						return;
					}
					buffer += SecurityChecks.StringTable.GetString(5642);
					return;
				}
				throw new Exception(SecurityChecks.StringTable.GetString(5648));
			}
		}

		private class KeyVerifier
		{
			internal string Title;
			internal ArrayList Items;
			internal bool ShowExpiry;
			internal bool ShowNags;
			internal bool AllowExport;
			internal bool AllowOffline;
			internal bool AllowTrial;
			internal string Edition;
			internal bool AllowPrint;
			internal bool CheckOnline;
			internal bool LogUsage;
			internal bool AllowUpgrade;
			internal bool AllowRetry;
			internal bool RequireKey;
			internal bool AllowCopy;
			internal bool IsDemo;
			internal string Note;
			internal bool UseProxy;
			internal bool AllowTransfer;
			internal bool ShowBanner;
			internal string Contact;
			internal bool AllowDowngrade;
			internal int DaysLeft;
			internal string ServerUrl;
			internal int GraceDays;
			internal int Retries;
			internal bool AllowReset;
			internal bool Expired;
			internal int WarnDays;
			internal bool IsLocked;
			internal DateTime ExpiryDate;
			internal bool Suspended;
			internal int Interval;
			internal bool Revoked;
			internal int Timeout;
			internal bool Tampered;
			internal int Period;
			internal bool Corrupt;
			internal int Level;
			internal bool Valid;
			internal bool AllowRun;
			internal bool AllowLaunch;
			internal bool AllowUse;
			internal bool BringToFront;
			internal bool AllowRenew;
			internal bool AllowMove;
			internal bool AllowShare;
			internal bool AllowBackup;
			internal bool ShowMessage2;
			internal bool AllowSave;
			internal bool AllowLoad;
			internal bool AllowSync;
			internal bool AllowAudit;
			internal bool AllowPatch;
			internal bool HasMessage;
			internal bool AllowBeta;
			internal string Product;
			internal string Publisher;
			internal string Owner;
			internal string Customer;
			internal string Serial;
			internal string LicenseKey3;
			internal string Message;
			internal string Email;
			internal string Phone;
			internal string Caption;
			internal string Address;
			internal string Signature;
			internal string Extra;
			internal Hashtable Properties;
			public KeyVerifier()
			{
				Title = "";
				Items = new ArrayList();
				ShowExpiry = true;
				ShowNags = true;
				Edition = "";
				CheckOnline = true;
				AllowRetry = true;
				Note = "";
				UseProxy = true;
				Contact = SecurityChecks.StringTable.GetString(5684);
				DaysLeft = 28;
				ServerUrl = ActivationLicenseProvider.KeyTable.SettingKey13;
				GraceDays = 5;
				WarnDays = 31;
				ExpiryDate = DateTime.Now.AddDays(1d);
				Interval = 20;
				Timeout = 10;
				Period = 60;
				Level = 1;
				AllowRun = true;
				AllowLaunch = true;
				AllowUse = true;
				BringToFront = true;
				AllowRenew = true;
				AllowMove = true;
				AllowShare = true;
				AllowBackup = true;
				ShowMessage2 = true;
				AllowSave = true;
				AllowLoad = true;
				AllowSync = true;
				AllowPatch = true;
				HasMessage = true;
				AllowBeta = true;
				Product = SecurityChecks.StringTable.GetString(5702);
				Publisher = SecurityChecks.StringTable.GetString(6014);
				Owner = SecurityChecks.StringTable.GetString(6236);
				Customer = SecurityChecks.StringTable.GetString(6664);
				Serial = SecurityChecks.StringTable.GetString(6934);
				LicenseKey3 = SecurityChecks.StringTable.GetString(7108);
				Message = SecurityChecks.StringTable.GetString(7442);
				Email = SecurityChecks.StringTable.GetString(7496);
				Phone = SecurityChecks.StringTable.GetString(7658);
				Caption = SecurityChecks.StringTable.GetString(7850);
				Address = SecurityChecks.StringTable.GetString(8036);
				Signature = "";
				Extra = SecurityChecks.StringTable.GetString(8146);
				Properties = new Hashtable();
			}
			internal bool TryVerify(byte[] data)
			{
				try
				{
					MemoryStream stream = new MemoryStream(data);
					BinaryReader reader = new BinaryReader(stream);
					stream.Position = 0L;
					byte[] signature = reader.ReadBytes(reader.ReadInt32());
					byte[] content = reader.ReadBytes((int)(stream.Length - 4L - signature.Length));
					reader.Close();
					if (ActivationLicenseProvider.VerifySignature(ActivationLicenseProvider.LoadKeyFromXml(SecurityChecks.StringTable.GetString(8168)), content, signature))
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
			internal bool ParseResponse(byte[] data)
			{
				MemoryStream stream;
				BinaryReader reader;
				byte[] signature;
				byte[] content;
				string text;
				string[] fields;
				int index;
				string name;
				string value;
				string propertyText;
				string[] propertyFields;
				int propertyIndex;
				try
				{
					stream = new MemoryStream(data);
					reader = new BinaryReader(stream);
					stream.Position = 0L;
					signature = reader.ReadBytes(reader.ReadInt32());
					content = reader.ReadBytes((int)(stream.Length - 4L - signature.Length));
					reader.Close();
					text = Encoding.Unicode.GetString(content, 0, content.Length);
					Items.Clear();
					Properties.Clear();
					fields = text.Split('|');
					for (index = 0; index < fields.Length / 2; index++)
					{
						name = fields[index * 2];
						value = fields[index * 2 + 1];
						if (name == SecurityChecks.StringTable.GetString(9002))
							AllowOffline = ParseBool(value);
						else if (name == SecurityChecks.StringTable.GetString(9046))
							AllowTrial = ParseBool(value);
						else if (name == SecurityChecks.StringTable.GetString(9080))
							Edition = DecodeString(value);
						else if (name == SecurityChecks.StringTable.GetString(9122))
							ShowExpiry = ParseBool(value);
						else if (name == SecurityChecks.StringTable.GetString(9144))
							ShowNags = ParseBool(value);
						else if (name == SecurityChecks.StringTable.GetString(9166))
							AllowExport = ParseBool(value);
						else if (name == SecurityChecks.StringTable.GetString(9192))
							AllowPrint = ParseBool(value);
						else if (name == SecurityChecks.StringTable.GetString(9220))
							CheckOnline = ParseBool(value);
						else if (name == SecurityChecks.StringTable.GetString(9230))
							LogUsage = ParseBool(value);
						else if (name == SecurityChecks.StringTable.GetString(9240))
							AllowRetry = ParseBool(value);
						else if (name == SecurityChecks.StringTable.GetString(9252))
							RequireKey = ParseBool(value);
						else if (name == SecurityChecks.StringTable.GetString(9260))
							AllowCopy = ParseBool(value);
						else if (name == SecurityChecks.StringTable.GetString(9284))
							IsDemo = ParseBool(value);
						else if (name == SecurityChecks.StringTable.GetString(9310))
							Note = DecodeString(value);
						else if (name == SecurityChecks.StringTable.GetString(9336))
							AllowUpgrade = ParseBool(value);
						else if (name == SecurityChecks.StringTable.GetString(9346))
							UseProxy = ParseBool(value);
						else if (name == SecurityChecks.StringTable.GetString(9368))
							AllowTransfer = ParseBool(value);
						else if (name == SecurityChecks.StringTable.GetString(9396))
							ShowBanner = ParseBool(value);
						else if (name == SecurityChecks.StringTable.GetString(9416))
							Contact = DecodeString(value);
						else if (name == SecurityChecks.StringTable.GetString(9446))
							AllowDowngrade = ParseBool(value);
						else if (name == SecurityChecks.StringTable.GetString(9480))
							DaysLeft = ParseInt(value);
						else if (name == SecurityChecks.StringTable.GetString(9514))
							ServerUrl = DecodeString(value);
						else if (name == SecurityChecks.StringTable.GetString(9538))
							GraceDays = ParseInt(value);
						else if (name == SecurityChecks.StringTable.GetString(9582))
							Retries = ParseInt(value);
						else if (name == SecurityChecks.StringTable.GetString(9614))
							AllowReset = ParseBool(value);
						else if (name == SecurityChecks.StringTable.GetString(9652))
							Expired = ParseBool(value);
						else if (name == SecurityChecks.StringTable.GetString(9684))
							WarnDays = ParseInt(value);
						else if (name == SecurityChecks.StringTable.GetString(9728))
							IsLocked = ParseBool(value);
						else if (name == SecurityChecks.StringTable.GetString(9760))
							ExpiryDate = ParseDate(value);
						else if (name == SecurityChecks.StringTable.GetString(9804))
							Suspended = ParseBool(value);
						else if (name == SecurityChecks.StringTable.GetString(9828))
							Interval = ParseInt(value);
						else if (name == SecurityChecks.StringTable.GetString(9864))
							Revoked = ParseBool(value);
						else if (name == SecurityChecks.StringTable.GetString(9882))
							Timeout = ParseInt(value);
						else if (name == SecurityChecks.StringTable.GetString(9912))
							Tampered = ParseBool(value);
						else if (name == SecurityChecks.StringTable.GetString(9936))
							Period = ParseInt(value);
						else if (name == SecurityChecks.StringTable.GetString(9972))
							Corrupt = ParseBool(value);
						else if (name == SecurityChecks.StringTable.GetString(9994))
							Level = ParseInt(value);
						else if (name == SecurityChecks.StringTable.GetString(10028))
							Valid = ParseBool(value);
						else if (name == SecurityChecks.StringTable.GetString(10044))
							AllowRun = ParseBool(value);
						else if (name == SecurityChecks.StringTable.GetString(10092))
							AllowLaunch = ParseBool(value);
						else if (name == SecurityChecks.StringTable.GetString(10146))
							AllowUse = ParseBool(value);
						else if (name == SecurityChecks.StringTable.GetString(10172))
							BringToFront = ParseBool(value);
						else if (name == SecurityChecks.StringTable.GetString(10206))
							AllowRenew = ParseBool(value);
						else if (name == SecurityChecks.StringTable.GetString(10254))
							AllowMove = ParseBool(value);
						else if (name == SecurityChecks.StringTable.GetString(10280))
							AllowShare = ParseBool(value);
						else if (name == SecurityChecks.StringTable.GetString(10306))
							AllowBackup = ParseBool(value);
						else if (name == SecurityChecks.StringTable.GetString(10344))
							AllowSave = ParseBool(value);
						else if (name == SecurityChecks.StringTable.GetString(10390))
							AllowLoad = ParseBool(value);
						else if (name == SecurityChecks.StringTable.GetString(10426))
							AllowSync = ParseBool(value);
						else if (name == SecurityChecks.StringTable.GetString(10456))
							AllowAudit = ParseBool(value);
						else if (name == SecurityChecks.StringTable.GetString(10480))
							AllowPatch = ParseBool(value);
						else if (name == SecurityChecks.StringTable.GetString(10520))
							AllowBeta = ParseBool(value);
						else if (name == SecurityChecks.StringTable.GetString(10560))
							HasMessage = ParseBool(value);
						else if (name == SecurityChecks.StringTable.GetString(10604))
							ShowMessage2 = ParseBool(value);
						else if (name == SecurityChecks.StringTable.GetString(10636))
							Product = DecodeString(value);
						else if (name == SecurityChecks.StringTable.GetString(10674))
							Publisher = DecodeString(value);
						else if (name == SecurityChecks.StringTable.GetString(10712))
							Owner = DecodeString(value);
						else if (name == SecurityChecks.StringTable.GetString(10762))
							Customer = DecodeString(value);
						else if (name == SecurityChecks.StringTable.GetString(10820))
							Serial = DecodeString(value);
						else if (name == SecurityChecks.StringTable.GetString(10868))
							LicenseKey3 = DecodeString(value);
						else if (name == SecurityChecks.StringTable.GetString(10910))
							Email = DecodeString(value);
						else if (name == SecurityChecks.StringTable.GetString(10946))
							Phone = DecodeString(value);
						else if (name == SecurityChecks.StringTable.GetString(10998))
							Caption = DecodeString(value);
						else if (name == SecurityChecks.StringTable.GetString(11054))
							Address = DecodeString(value);
						else if (name == SecurityChecks.StringTable.GetString(11106))
							Message = DecodeString(value);
						else if (name == SecurityChecks.StringTable.GetString(11150))
							Signature = DecodeString(value);
						else if (name == SecurityChecks.StringTable.GetString(11194))
							Extra = DecodeString(value);
						else if (name == SecurityChecks.StringTable.GetString(11220))
						{
							propertyText = DecodeString(value);
							propertyFields = propertyText.Split('|');
							for (propertyIndex = 0; propertyIndex < propertyFields.Length / 2; propertyIndex++)
							{
								Properties.Add((object)propertyFields[propertyIndex * 2].Replace(SecurityChecks.StringTable.GetString(11250), SecurityChecks.StringTable.GetString(11266)), (object)propertyFields[propertyIndex * 2 + 1].Replace(SecurityChecks.StringTable.GetString(11272), SecurityChecks.StringTable.GetString(11288)));
							}
						}
					}
					if (Expired | IsLocked | Suspended | Revoked | Tampered | Corrupt)
					{
						Valid = false;
					}
				}
				catch
				{
					return false;
				}
				return true;
			}
			internal bool ParseBool(string value)
			{
				if (value == SecurityChecks.StringTable.GetString(11294))
				{
					return true;
				}
				return false;
			}
			internal int ParseInt(string value)
			{
				return Convert.ToInt32(value);
			}
			internal string DecodeString(string value)
			{
				if (value.Length != 0)
				{
					byte[] bytes = Convert.FromBase64String(value);
					return Encoding.Unicode.GetString(bytes, 0, bytes.Length).Trim();
				}
				return "";
			}
			internal DateTime ParseDate(string value)
			{
				string year = value.Substring(0, 4);
				string month = value.Substring(4, 2);
				string day = value.Substring(6, 2);
				return new DateTime(Convert.ToInt32(year), Convert.ToInt32(month), Convert.ToInt32(day));
			}
		}

		internal class ActivationClient
		{
			private object proxy;
			public ActivationClient(string url)
			{
				proxy = new ActivationService2(url);
			}
			public byte[] Activate2(byte[] request)
			{
				return ((ActivationService2)proxy).Activate(request);
			}
		}

		[DebuggerStepThrough]
		[DesignerCategory("code")]
		[GeneratedCode("wsdl", "2.0.50727.42")]
		[WebServiceBinding(Name = "ActivationServiceSoap", Namespace = "http://tempuri.org/")]
		internal class ActivationService2 : SoapHttpClientProtocol
		{
			private SendOrPostCallback onActivateCompleted;
			private ActivateCompletedEventHandler2 activateCompleted;
			public ActivationService2(string url)
			{
				this.Url = url;
			}

			public event ActivateCompletedEventHandler2 ActivateCompleted
			{
				[MethodImpl(MethodImplOptions.Synchronized)]
				add
				{
					activateCompleted += value;
				}
				[MethodImpl(MethodImplOptions.Synchronized)]
				remove
				{
					activateCompleted -= value;
				}
			}

			[SoapDocumentMethod("http://tempuri.org/Activate", RequestNamespace = "http://tempuri.org/", ResponseNamespace = "http://tempuri.org/", Use = SoapBindingUse.Literal, ParameterStyle = SoapParameterStyle.Wrapped)]
			[return: XmlElement(DataType = "base64Binary")]
			public byte[] Activate([XmlElement(DataType = "base64Binary")] byte[] license)
			{
				string methodName = SecurityChecks.StringTable.GetString(11300);
				object[] results;
				object[] parameters = new object[1];
				parameters[0] = license;
				results = this.Invoke(methodName, parameters);
				return (byte[])results[0];
			}

			public System.IAsyncResult BeginActivate(byte[] license, AsyncCallback callback, object asyncState)
			{
				string methodName = SecurityChecks.StringTable.GetString(11320);
				object[] parameters = new object[1];
				parameters[0] = license;
				return this.BeginInvoke(methodName, parameters, callback, asyncState);
			}

			public byte[] EndActivate(System.IAsyncResult asyncResult)
			{
				object[] results = this.EndInvoke(asyncResult);
				return (byte[])results[0];
			}

			public void ActivateAsync(byte[] license)
			{
				ActivateAsync(license, null);
			}

			public void ActivateAsync(byte[] license, object userState)
			{
				if ((onActivateCompleted == null))
				{
					onActivateCompleted = new SendOrPostCallback(OnActivateCompleted);
				}
				string methodName = SecurityChecks.StringTable.GetString(11340);
				object[] parameters = new object[1];
				parameters[0] = license;
				this.InvokeAsync(methodName, parameters, onActivateCompleted, userState);
			}
			private void OnActivateCompleted(object arg)
			{
				if ((activateCompleted != null))
				{
					InvokeCompletedEventArgs invokeArgs = ((InvokeCompletedEventArgs)(arg));
					activateCompleted(this, new ActivateCompletedEventArgs2(invokeArgs.Results, invokeArgs.Error, invokeArgs.Cancelled, invokeArgs.UserState));
				}
			}
			public void CancelActivate(object userState)
			{
				this.CancelAsync(userState);
			}
		}

		[DesignerCategory("code")]
		[DebuggerStepThrough]
		[GeneratedCode("wsdl", "2.0.50727.42")]
		internal class ActivateCompletedEventArgs2 : AsyncCompletedEventArgs
		{
			private object[] results;
			internal ActivateCompletedEventArgs2(object[] results, Exception exception, bool cancelled, object userState) : base(exception, cancelled, userState)
			{
				this.results = results;
			}

			public byte[] ActivatedLicense()
			{
				this.RaiseExceptionIfNecessary();
				return ((byte[])(results[0]));
			}
		}

		private class ActiveLicense
		{
			internal static ActivationLicenseProvider.ActiveLicense current;
			internal System.Threading.Timer timer;
			private ulong productId;
			private byte[] hardwareId;
			private int timeoutSeconds;
			private string serviceUrl;
			private DateTime lastCheck;
			private System.Guid installId;
			private int checkInterval;
			private KeyVerifier settings;
			private static void HandleFailure(KeyVerifier settings)
			{
				if (settings.HasMessage)
				{
					string message = settings.Caption;
					if (settings.BringToFront)
					{
						ActivationLicenseProvider.ReactivationTimer.timer = new System.Threading.Timer(new TimerCallback(new ReactivationTimer().Tick), (object)null, 90000, 30000);
						try
						{
							ActivationLicenseProvider.EnableWindow(Process.GetCurrentProcess().MainWindowHandle, false);
						}
						catch
						{
						}
					}
					ActivationLicenseProvider.ShowMessage(message);
				}
				if (settings.BringToFront)
				{
					try
					{
						ActivationLicenseProvider.TerminateProcess(ActivationLicenseProvider.GetCurrentProcess(), 1);
					}
					catch
					{
					}
				}
			}
			public ActiveLicense(ulong productId, byte[] hardwareId, System.Guid installId, int timeoutSeconds, string serviceUrl, int checkInterval, KeyVerifier settings)
			{
				this.productId = productId;
				this.hardwareId = hardwareId;
				this.installId = installId;
				this.timeoutSeconds = timeoutSeconds;
				this.serviceUrl = serviceUrl;
				this.checkInterval = checkInterval;
				this.settings = settings;
				lastCheck = DateTime.Now;
			}
			public void Stop()
			{
				if (timer != null)
				{
					timer.Dispose();
				}
				current = null;
			}
			internal void Validate(object state)
			{
				if ((DateTime.Now - lastCheck).TotalSeconds > timeoutSeconds)
				{
					if (Licensing.LicenseState.GetLicense().GetActivationKind() == Ie.ActivationKind.Network)
					{
						Licensing.LicenseState.GetLicense().UpdateNetworkState(c.LicenseMode.ActivationLost);
					}
					if (Licensing.LicenseState.GetLicense().GetActivationKind() == Ie.ActivationKind.Local)
					{
						Licensing.LicenseState.GetLicense().UpdateLocalState(c.LicenseMode.ActivationLost);
					}
					Stop();
					Licensing.LicenseState.CheckLicense();
					HandleFailure(settings);
					return;
				}
				byte[] productBytes;
				RandomNumberGenerator random;
				byte[] challenge;
				byte[] request;
				ActivationLicenseProvider.ActivationClient client;
				byte[] response;
				byte[] decrypted;
				RijndaelManaged rijndael;
				ICryptoTransform decryptor;
				System.IO.MemoryStream output;
				CryptoStream cryptoStream;
				try
				{
					productBytes = BitConverter.GetBytes(productId);
					random = RandomNumberGenerator.Create();
					challenge = new byte[8];
					random.GetBytes(challenge);
					request = new byte[33 + hardwareId.Length];
					request[0] = 1;
					Array.Copy((Array)productBytes, 0, (Array)request, 1, 8);
					Array.Copy((Array)challenge, 0, (Array)request, 9, 8);
					Array.Copy((Array)installId.ToByteArray(), 0, (Array)request, 17, 16);
					Array.Copy((Array)hardwareId, 0, (Array)request, 33, hardwareId.Length);
					client = new ActivationLicenseProvider.ActivationClient(serviceUrl);
					response = client.Activate2(request);
					if (response != null && response.Length >= 8)
					{
						decrypted = new byte[0];
						rijndael = new RijndaelManaged();
						rijndael.Mode = CipherMode.CBC;
						decryptor = rijndael.CreateDecryptor(ActivationLicenseProvider.LicenseDataBytes, ActivationLicenseProvider.LicenseSignatureBytes);
						output = new System.IO.MemoryStream();
						cryptoStream = new CryptoStream((System.IO.Stream)output, decryptor, CryptoStreamMode.Write);
						cryptoStream.Write(response, 0, response.Length);
						cryptoStream.FlushFinalBlock();
						decrypted = output.ToArray();
						output.Close();
						cryptoStream.Close();
						if (decrypted != null && decrypted.Length == 8 && ActivationLicenseProvider.BytesEqualAt(decrypted, challenge, 0, 0, 8))
						{
							lastCheck = DateTime.Now;
						}
					}
				}
				catch
				{
				}
			}
		}

		private class TrialNotifier
		{
			internal static ActivationLicenseProvider.TrialNotifier current;
			internal System.Threading.Timer timer;
			private KeyVerifier settings;
			private System.Reflection.Assembly assembly;
			public TrialNotifier(KeyVerifier settings, System.Reflection.Assembly assembly)
			{
				this.assembly = assembly;
				this.settings = settings;
			}
			public void Stop()
			{
				if (timer != null)
				{
					timer.Dispose();
				}
				current = null;
			}
			internal void OnTimer(object state)
			{
				try
				{
					timer.Dispose();
				}
				catch
				{
				}
				try
				{
					if (settings != null && settings.IsDemo)
					{
						Licensing.LicenseState.GetLicense().SetMode(c.LicenseMode.DemoExpired);
					}
					else
					{
						Licensing.LicenseState.GetLicense().SetMode(c.LicenseMode.TrialExpired);
					}
					if (Licensing.LicenseState.GetLicense().GetActivationKind() == Ie.ActivationKind.Network)
					{
						Licensing.LicenseState.GetLicense().UpdateNetworkState(Licensing.LicenseState.GetLicense().GetMode());
					}
					if (Licensing.LicenseState.GetLicense().GetActivationKind() == Ie.ActivationKind.Local)
					{
						Licensing.LicenseState.GetLicense().UpdateLocalState(Licensing.LicenseState.GetLicense().GetMode());
					}
					if (settings.ShowMessage2)
					{
						ActivationLicenseProvider.ReactivationTimer.timer = new System.Threading.Timer(new TimerCallback(new ReactivationTimer().Tick), (object)null, 90000, 30000);
						if (settings.BringToFront)
						{
							try
							{
								ActivationLicenseProvider.EnableWindow(Process.GetCurrentProcess().MainWindowHandle, false);
							}
							catch
							{
							}
						}
						string message = settings.Message;
						ActivationLicenseProvider.ShowMessage(message);
					}
					if (settings.BringToFront)
					{
						try
						{
							ActivationLicenseProvider.TerminateProcess(ActivationLicenseProvider.GetCurrentProcess(), 1);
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

		private class ReactivationTimer
		{
			internal static System.Threading.Timer timer;
			public ReactivationTimer()
			{
			}
			internal void Tick(object state)
			{
				timer.Dispose();
				try
				{
					ActivationLicenseProvider.TerminateProcess(ActivationLicenseProvider.GetCurrentProcess(), 1);
				}
				catch
				{
				}
			}
		}

		private partial class ExpiryChecker
		{
			internal static ActivationLicenseProvider.ExpiryChecker current;
			internal System.Threading.Timer CheckTimer;
			internal int TargetCount;
			internal int CurrentCount;
			private KeyVerifier policy;
			private LicenseState builder;
			private Type hostType;
			private byte[] key;
			private byte[] initVector;
			public ExpiryChecker(KeyVerifier policy, LicenseState builder, Type hostType, byte[] key, byte[] initVector)
			{
				this.key = new byte[0];
				this.initVector = new byte[0];
				this.policy = policy;
				this.builder = builder;
				this.hostType = hostType;
				this.key = key;
				this.initVector = initVector;
			}
			public void Stop()
			{
				if (CheckTimer != null)
				{
					CheckTimer.Dispose();
				}
				current = null;
			}
		}

		#endregion
	}
}
