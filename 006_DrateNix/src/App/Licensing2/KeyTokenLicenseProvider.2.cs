/*
 * Runs license requests one at a time under a shared lock through the core check dNe, then calls
 * LicenseHost.One.RunStartupChecks. Helpers build license file paths, hash text, compare byte
 * ranges and build 29-character keys from MD5 bytes of machine identifiers. A seedable xorshift
 * generator keeps its four-word state in the instance fields rngX, lastTick, retryCount and
 * expiryDays, so SeedRandom must run before the Next* methods can repeat a sequence. Online
 * activation sends a nonce-tagged request, decrypts the reply with Rijndael in CBC mode, checks
 * the echoed nonce and starts a heartbeat timer. Failures go to HandleExpiredLicense or
 * HandleInvalidLicense, which can show a message and end the process.
 */
using System;
using System.Security.Cryptography;
using System.ComponentModel;

using System.Diagnostics;
using System.IO;
using System.Management;
using System.Reflection;
using System.Runtime.InteropServices;
using System.Runtime.Remoting.Messaging;
using System.Text;
using System.Threading;
using System.Timers;
using System.Windows.Forms;

namespace App.Licensing2
{
	internal partial class KeyTokenLicenseProvider : LicenseProvider
	{
		/// <summary>
		/// Runs dNe under SyncRoot so that only one thread evaluates a license at a time; the
		/// finally block releases the lock even when dNe throws. Its parameters match
		/// LicenseAsyncDelegate, so GetLicense can run it through BeginInvoke.
		/// </summary>
		private License GetLicenseSynchronized(LicenseContext e, Type ae, object @as, bool by)
		{
			License de;
			object @do;
			Monitor.Enter(@do = KeyTokenLicenseProvider.SyncRoot);
			try
			{
				de = this.dNe(e, ae, @as, by, false, false, false, "", "", null, false, false, false);
			}
			finally
			{
				Monitor.Exit(@do);
			}
			return de;
		}
		/// <summary>
		/// Returns SeedValue unchanged; GetLicense compares the result against SeedValue to choose
		/// between the asynchronous path and the synchronous path.
		/// </summary>
		private static int GetExpectedToken() {
			return KeyTokenLicenseProvider.SeedValue;
		}

		/// <summary>
		/// Completion callback for the asynchronous path in GetLicense. The cast to AsyncResult
		/// recovers the delegate so that EndInvoke can be called, and EndInvoke rethrows any
		/// exception from GetLicenseSynchronized. If it throws, initialized2 stays true and
		/// RunStartupChecks does not run. Holding SyncRoot keeps the flag reset and the startup
		/// checks from interleaving with another check.
		/// </summary>
		private void OnLicenseAsyncComplete(IAsyncResult e)
		{
			AsyncResult ae;
			LicenseAsyncDelegate @as;
			object by;
			Monitor.Enter(by = KeyTokenLicenseProvider.SyncRoot);
			try
			{
				ae = (AsyncResult)e;
				@as = (LicenseAsyncDelegate)ae.AsyncDelegate;
				@as.EndInvoke(e);
				KeyTokenLicenseProvider.initialized2 = false;
				LicenseHost.One.RunStartupChecks();
			}
			finally
			{
				Monitor.Exit(by);
			}
		}

		/// <summary>
		/// Every call sets IsBlocked first. initialized2 marks a check in progress: while it is
		/// set, calls return a placeholder ProviderLicense with an empty key instead of starting a
		/// second check.
		/// </summary>
		public override License GetLicense(LicenseContext e, Type ae, object @as, bool by)
		{
			LicenseHost.One.IsBlocked = true;
			if (KeyTokenLicenseProvider.initialized2)
			{
				return new KeyTokenLicenseProvider.ProviderLicense(this, "");
			}
			KeyTokenLicenseProvider.initialized2 = true;
			if (GetExpectedToken() != KeyTokenLicenseProvider.SeedValue)
			{
				LicenseAsyncDelegate nTest = new LicenseAsyncDelegate(this.GetLicenseSynchronized);
				nTest.BeginInvoke(e, ae, @as, by, new AsyncCallback(this.OnLicenseAsyncComplete), null);
				return new KeyTokenLicenseProvider.ProviderLicense(this, "");
			}
			// The flag is cleared only after dNe returns, so if dNe throws the flag stays set and
			// every later call gets the placeholder license.
			License @do = this.dNe(e, ae, @as, by, false, false, false, "", "", null, false, false, false);
			KeyTokenLicenseProvider.initialized2 = false;
			LicenseHost.One.RunStartupChecks();
			return @do;
		}

		/// <summary>
		/// Runs the core check once, with a new provider for this provider's own type. The flag is
		/// set before the check runs, so a check that throws is not retried on a later call.
		/// </summary>
		internal static void EnsureInitialized() {
			if (!KeyTokenLicenseProvider.initialized) {
				KeyTokenLicenseProvider.initialized = true;
				object e;
				Monitor.Enter(e = KeyTokenLicenseProvider.SyncRoot);
				try
				{
					new KeyTokenLicenseProvider().dNe(null, typeof(KeyTokenLicenseProvider), true, true, false, false, false, "", "", null, false, false, false);
					LicenseHost.One.RunStartupChecks();
				}
				finally {
					Monitor.Exit(e);
				}
			}
		}

		/// <summary>
		/// Joins the license directory with the ILLicenseModule assembly name, a StringCodec
		/// separator and e, through a StringCodec format string.
		/// </summary>
		internal static string GetLicenseFilePath(string e)
		{
			string ae = GetLicenseDirectory(LicenseManager.CurrentContext);
			return string.Format(Support.StringCodec.MVe(0), ae, typeof(ILLicenseModule).Assembly.GetName().Name + Support.StringCodec.MVe(26) + e);
		}
        
		/// <summary>
		/// Same name pattern as GetLicenseFilePath, but placed under the user's temp directory.
		/// </summary>
		internal static string GetTempLicenseFile(string e)
		{
			return string.Format(Support.StringCodec.MVe(32), Path.GetTempPath(), typeof(ILLicenseModule).Assembly.GetName().Name + Support.StringCodec.MVe(58) + e);
		}
        
		/// <summary>
		/// Null or empty input returns an empty string instead of the hash of no bytes. On .NET
		/// Framework, Encoding.Default is the system ANSI code page, so the same text can hash
		/// differently on machines with different code pages.
		/// </summary>
		internal static string ComputeMd5Hex(string e)
		{
			if (e == null || e.Length == 0)
			{
				return string.Empty;
			}
			MD5 ae = new MD5CryptoServiceProvider();
			byte[] @as = Encoding.Default.GetBytes(e);
			byte[] by = ae.ComputeHash(@as);
			// BitConverter.ToString joins the 16 hash bytes as hex pairs with separators between
			// them; the Replace strips the StringCodec string from that text.
			return BitConverter.ToString(by).Replace(Support.StringCodec.MVe(64), "");
		}
        
		/// <summary>
		/// At design time, the context's ITypeResolutionService reports where ILLicenseModule's
		/// assembly lives, and that path wins. Otherwise the assembly CodeBase is used when it
		/// starts with the StringCodec prefix, with that prefix removed; if not, the module's file
		/// path is used.
		/// </summary>
		internal static string GetLicenseDirectory(LicenseContext e)
		{
			string ae = null;
			if (e != null)
			{
				if (e.GetService(typeof(System.ComponentModel.Design.ITypeResolutionService)) is System.ComponentModel.Design.ITypeResolutionService @as)
				{
					ae = Path.GetDirectoryName(@as.GetPathOfAssembly(typeof(ILLicenseModule).Assembly.GetName()));
				}
			}
			if (ae != null)
			{
				return ae;
			}
			ae = typeof(ILLicenseModule).Assembly.CodeBase;
			if (ae.StartsWith(Support.StringCodec.MVe(70))) {
				ae = ae.Replace(Support.StringCodec.MVe(90), "");     
			}
			else {
				ae = typeof(ILLicenseModule).Module.FullyQualifiedName;
			}
			return Path.GetDirectoryName(ae);
		}

		/// <summary>
		/// Only the first state word comes from the seed, and the other three are fixed constants,
		/// so equal seeds give equal sequences. NextBit's buffer is not reset here, so its output
		/// after reseeding also depends on earlier calls.
		/// </summary>
		internal void SeedRandom(int e)
		{
 			this.rngX = (uint)e;
			this.lastTick = KeyTokenLicenseProvider.DefaultSeedY;
			this.retryCount = KeyTokenLicenseProvider.DefaultSeedZ;
			this.expiryDays = KeyTokenLicenseProvider.DefaultSeedW;
		}

		/// <summary>
		/// One xorshift128 step: the oldest word is shifted and mixed into the newest, and the
		/// words move down one place. Masking the sign bit gives 0 to 2147483647. The method draws
		/// again when the result is 2147483647, so it returns 0 to 2147483646.
		/// </summary>
		internal int NextInt()
		{
			uint e = this.rngX ^ this.rngX << 11;
			this.rngX = this.lastTick;
			this.lastTick = this.retryCount;
			this.retryCount = this.expiryDays;
			this.expiryDays = (this.expiryDays ^ this.expiryDays >> 19 ^ (e ^ e >> 8));
			uint ae = this.expiryDays & 2147483647u;
			if (ae == 2147483647u)
			{
				return this.NextInt();
			}
			return (int)ae;
		}


		/// <summary>
		/// 4.656612873077393E-10 is 2^-31, so the masked 31-bit value becomes a fraction in [0, 1)
		/// before scaling. Example: e = 10 and a masked value of 1073741824 give 0.5 * 10 = 5.
		/// Results fall in 0 to e - 1, and e = 0 always gives 0.
		/// </summary>
		internal int NextIntBelow(int e)
		{
			if (e < 0)
			{
				throw new Exception(Support.StringCodec.MVe(110) + e.ToString() + Support.StringCodec.MVe(136));
			}
			uint ae = this.rngX ^ this.rngX << 11;
			this.rngX = this.lastTick;
			this.lastTick = this.retryCount;
			this.retryCount = this.expiryDays;
			this.expiryDays = (this.expiryDays ^ this.expiryDays >> 19 ^ (ae ^ ae >> 8));
			return (int)((double)e * (4.656612873077393E-10 * (double)(2147483647 & (int)this.expiryDays)));
		}

		/// <summary>
		/// Any value outside [e, ae] from NextIntRange is replaced by ae.
		/// </summary>
		internal int NextIntInRange(int e, int ae)
		{
			int @as = this.NextIntRange(e, ae);
			if (@as < e || @as > ae)
			{
				return ae;
			}
			return @as;
		}

		/// <summary>
		/// by is computed in int arithmetic, so a span wider than int.MaxValue wraps to a negative
		/// number. That branch then uses the span computed in long and the full 32-bit word times
		/// 2^-32. Example: e = int.MinValue and ae = int.MaxValue wrap to -1, and the long span is
		/// 4294967295.
		/// </summary>
		private int NextIntRange(int e, int ae)
		{
			if (e > ae)
			{
				throw new Exception(Support.StringCodec.MVe(188));
			}
			uint @as = this.rngX ^ this.rngX << 11;
			this.rngX = this.lastTick;
			this.lastTick = this.retryCount;
			this.retryCount = this.expiryDays;
			long by = ae - e;
			if (by < 0)
			{
				return e + (int)((double)((long)ae - (long)e) * (2.3283064365386963E-10 * (this.expiryDays = this.expiryDays ^ this.expiryDays >> 19 ^ (@as ^ @as >> 8))));
			}
			return e + (int)((double)by * (4.656612873077393E-10 * (double)(2147483647 & (int)(this.expiryDays = this.expiryDays ^ this.expiryDays >> 19 ^ (@as ^ @as >> 8)))));
		}

		/// <summary>
		/// Takes 31 bits of a fresh state word and scales them by 2^-31, giving a value in [0, 1).
		/// </summary>
		internal double NextDouble()
		{
			uint e = this.rngX ^ this.rngX << 11;
			this.rngX = this.lastTick;
			this.lastTick = this.retryCount;
			this.retryCount = this.expiryDays;
			return 4.656612873077393E-10 * (double)(2147483647 & (int)(this.expiryDays = this.expiryDays ^ this.expiryDays >> 19 ^ (e ^ e >> 8)));
		}

		/// <summary>
		/// Works on local copies of the four state words and writes them back at the end. Each step
		/// fills four bytes, lowest byte first. A tail of one to three bytes takes one more step
		/// and drops the unused high bytes. Example: a length of 6 fills bytes 0 to 3 in the loop
		/// and bytes 4 and 5 in the tail, using two steps. A length of 0 leaves the state
		/// unchanged.
		/// </summary>
		internal void FillRandomBytes(byte[] e)
		{
			uint ae = this.rngX;
			uint @as = this.lastTick;
			uint by = this.retryCount;
			uint de = this.expiryDays;
			int @do = 0;
			int he = e.Length - 3;
			while (@do < he)
			{
				uint ee = ae ^ ae << 11;
				ae = @as;
				@as = by;
				by = de;
				de = (de ^ de >> 19 ^ (ee ^ ee >> 8));
				e[@do++] = (byte)de;
				e[@do++] = (byte)(de >> 8);
				e[@do++] = (byte)(de >> 16);
				e[@do++] = (byte)(de >> 24);
			}
			if (@do < e.Length)
			{
				uint ee = ae ^ ae << 11;
				ae = @as;
				@as = by;
				by = de;
				de = (de ^ de >> 19 ^ (ee ^ ee >> 8));
				e[@do++] = (byte)de;
				if (@do < e.Length)
				{
					e[@do++] = (byte)(de >> 8);
					if (@do < e.Length)
					{
						e[@do++] = (byte)(de >> 16);
						if (@do < e.Length)
						{
							e[@do] = (byte)(de >> 24);
						}
					}
				}
			}
			this.rngX = ae;
			this.lastTick = @as;
			this.retryCount = by;
			this.expiryDays = de;
		}

		internal uint NextUInt()
		{
			uint e = this.rngX ^ this.rngX << 11;
			this.rngX = this.lastTick;
			this.lastTick = this.retryCount;
			this.retryCount = this.expiryDays;
			return this.expiryDays = (this.expiryDays ^ this.expiryDays >> 19 ^ (e ^ e >> 8));
		}

		/// <summary>
		/// Unlike NextInt, 2147483647 can come back, so the range is 0 to int.MaxValue inclusive.
		/// </summary>
		internal int NextNonNegativeInt()
		{
			uint e = this.rngX ^ this.rngX << 11;
			this.rngX = this.lastTick;
			this.lastTick = this.retryCount;
			this.retryCount = this.expiryDays;
			return 2147483647 & (int)(this.expiryDays = (this.expiryDays ^ this.expiryDays >> 19 ^ (e ^ e >> 8)));
		}

		/// <summary>
		/// bitsRemaining is a one-bit mask that walks from bit 31 down to bit 0. When the mask is
		/// 1, the last bit has been used, so a new word is drawn and the mask resets to bit 31.
		/// Each word supplies 32 results, and a result is true when the masked bit is zero.
		/// </summary>
		internal bool NextBit()
		{
			if (this.bitsRemaining == 1u)
			{
				uint e = this.rngX ^ this.rngX << 11;
				this.rngX = this.lastTick;
				this.lastTick = this.retryCount;
				this.retryCount = this.expiryDays;
				this.bitBuffer = (this.expiryDays = (this.expiryDays ^ this.expiryDays >> 19 ^ (e ^ e >> 8)));
				this.bitsRemaining = 2147483648u;
				return (this.bitBuffer & this.bitsRemaining) == 0u;
			}
			return (this.bitBuffer & (this.bitsRemaining >>= 1)) == 0u;
		}

		/// <summary>
		/// Has the signature of a System.Timers.Timer Elapsed handler. File times count in
		/// 100-nanosecond units, so 10000000 is one second. When the current time is within one
		/// second of the previous check, in either direction, the process ends with exit code 1.
		/// Otherwise the current time is stored for the next tick.
		/// </summary>
		private static void CheckClockRollback(object e, ElapsedEventArgs ae)
		{
			if (Math.Abs(DateTime.Now.ToFileTimeUtc() - KeyTokenLicenseProvider.lastCheckTime.ToFileTimeUtc()) < 10000000L)
			{
				KeyTokenLicenseProvider.TerminateProcess(KeyTokenLicenseProvider.GetCurrentProcess(), 1);
			}
			KeyTokenLicenseProvider.lastCheckTime = DateTime.Now;
		}

		private static bool ArraySegmentsEqual(byte[] e, byte[] ae, int @as, int by, int de)
		{
			if (@as + de > e.Length || by + de > ae.Length)
			{
				return false;
			}
			for (int @do = 0; @do < de; @do++)
			{
				if (e[@as + @do] != ae[by + @do])
				{
					return false;
				}
			}
			return true;
		}

		/// <summary>
		/// When export is allowed, RenewUrl is shown. With ShowMessages, a timer is kept in a
		/// static field so it is not collected; its first tick comes after 90 seconds and the next
		/// ones every 30 seconds. The main window is also disabled, and any failure there is
		/// ignored. ShowMessage can block, because MessageBox.Show is modal, so the timer can tick
		/// while the message is open. After that, ShowMessages ends the process with exit code 1,
		/// whether or not a message was shown.
		/// </summary>
		private static void HandleExpiredLicense(KeyTokenLicenseProvider.LicenseSettings e)
		{
			if (e.AllowExport)
			{
				string ae = e.RenewUrl;
				if (e.ShowMessages)
				{
					KeyTokenLicenseProvider.ExpiryTimerHolder.ExpiryTimer = new System.Threading.Timer(new KeyTokenLicenseProvider.ExpiryTimerHolder().OnTimerTick, null, 90000, 30000);
					try
					{
						KeyTokenLicenseProvider.EnableWindow(Process.GetCurrentProcess().MainWindowHandle, false);
					}
					catch
					{
					}
				}
				KeyTokenLicenseProvider.ShowMessage(ae);
			}
			if (e.ShowMessages)
			{
				try
				{
					KeyTokenLicenseProvider.TerminateProcess(KeyTokenLicenseProvider.GetCurrentProcess(), 1);
				}
				catch { }
			}
		}

		/// <summary>
		/// Same sequence as HandleExpiredLicense, gated by ShowCopyright and showing SupportEmail.
		/// </summary>
		private static void HandleInvalidLicense(KeyTokenLicenseProvider.LicenseSettings e)
		{
			if (e.ShowCopyright)
			{
				string ae = e.SupportEmail;
				if (e.ShowMessages)
				{
					KeyTokenLicenseProvider.ExpiryTimerHolder.ExpiryTimer = new System.Threading.Timer(new KeyTokenLicenseProvider.ExpiryTimerHolder().OnTimerTick, null, 90000, 30000);
					try
					{
						KeyTokenLicenseProvider.EnableWindow(Process.GetCurrentProcess().MainWindowHandle, false);
					}
					catch
					{
					}
				}
				KeyTokenLicenseProvider.ShowMessage(ae);
			}
			if (e.ShowMessages)
			{
				try
				{
					KeyTokenLicenseProvider.TerminateProcess(KeyTokenLicenseProvider.GetCurrentProcess(), 1);
				}
				catch { }
			}
		}

		private static bool TryLoadLicenseData(byte[] e, byte[] ae, byte[] @as, KeyTokenLicenseProvider.LicenseSettings by, KeyTokenLicenseProvider.LicenseSettings de, ref ProtectionOptions.ProtectionLevel @do)
		{
			try
			{
				RandomNumberGenerator ee = RandomNumberGenerator.Create();
				byte[] he = new byte[8];
				ee.GetBytes(he);
				ulong hx = BitConverter.ToUInt64(he, 0);
				byte[] hy = Encoding.Unicode.GetBytes(KeyTokenLicenseProvider.BuildLicenseKeyAlternate(true, true, true, true, true, true));
				byte[] hz = BitConverter.GetBytes(@as.Length);
				// Request layout: byte 0 is 0, bytes 1 to 8 hold the nonce, byte 9 the key's byte
				// length, bytes 10 to 13 the payload length, then the UTF-16 key and the payload.
				// A 29-character key takes 58 bytes, so the payload starts at 72. Convert.ToByte
				// throws when the key exceeds 255 bytes.
				byte[] ia = new byte[14 + hy.Length + @as.Length];
				ia[0] = 0;
				Array.Copy(he, 0, ia, 1, 8);
				ia[9] = Convert.ToByte(hy.Length);
				Array.Copy(hz, 0, ia, 10, 4);
				Array.Copy(hy, 0, ia, 14, hy.Length);
				Array.Copy(@as, 0, ia, 14 + hy.Length, @as.Length);
				ActivationGateway ib = new ActivationGateway(by.Organization);
				byte[] ic = ib.ExecuteActivation(ia);
				// A first byte of 1 in the raw reply marks the device inactive; this test runs
				// before decryption.
				if (ic != null && ic.Length > 0 && ic[0] == 1)
				{
					@do = ProtectionOptions.ProtectionLevel.DeviceIsInActive;
					KeyTokenLicenseProvider.HandleInvalidLicense(de);
					return false;
				}
				if (ic == null || ic.Length == 0)
				{
					@do = ProtectionOptions.ProtectionLevel.InvalidBase;
					KeyTokenLicenseProvider.HandleExpiredLicense(de);
					return false;
				}
				byte[] id = new byte[0];
				RijndaelManaged ie = new RijndaelManaged();
				ie.Mode = CipherMode.CBC;
				// Key e and IV ae decrypt the reply. A padding error or a wrong key throws, and
				// the catch maps that to InvalidBase.
				ICryptoTransform @if = ie.CreateDecryptor(e, ae);
				MemoryStream ig = new MemoryStream();
				CryptoStream ih = new CryptoStream(ig, @if, CryptoStreamMode.Write);
				ih.Write(ic, 0, ic.Length);
				ih.FlushFinalBlock();
				id = ig.ToArray();
				ig.Close();
				ih.Close();
				if (de.VerifyLicenseBlob(id))
				{
					MemoryStream ii = new MemoryStream(id);
					BinaryReader ij = new BinaryReader(ii);
					ii.Position = 0L;
					// Blob layout: a 32-bit length, that many bytes, then the remainder il.
					// Example: a 100-byte blob with a length field of 40 gives il 100 - 4 - 40 =
					// 56 bytes.
					byte[] ik = ij.ReadBytes(ij.ReadInt32());
					byte[] il = ij.ReadBytes((int)(ii.Length - 4L - (long)ik.Length));
					ij.Close();
					if (il.Length > 0 && il[0] == 0)
					{
						// The server must echo the 8-byte nonce at il[1..8]. This ties the reply
						// to this request.
						if (KeyTokenLicenseProvider.ArraySegmentsEqual(he, il, 0, 1, 8))
						{
							byte[] im = new byte[16];
							Array.Copy(il, 9, im, 0, 16);
							Guid @in = new Guid(im);
							// After the echoed nonce come a 16-byte Guid at il[9..24] and two
							// 32-bit integers at offsets 25 and 29; the second one is the
							// heartbeat interval in seconds.
							int io = BitConverter.ToInt32(il, 25);
							int ip = BitConverter.ToInt32(il, 29);
							if (ActivationState.CurrentInstance != null)
							{
								ActivationState.CurrentInstance.StopTimer();
							}
							ActivationState.CurrentInstance = new ActivationState(hx, hy, @in, io, by.Organization, ip, de);
							// The heartbeat first fires after ip seconds and then every ip
							// seconds; for example, ip = 60 gives 60000 milliseconds. The previous
							// instance's timer is stopped first, so only one heartbeat runs.
							ActivationState.CurrentInstance.HeartbeatTimer = new System.Threading.Timer(ActivationState.CurrentInstance.ValidateHeartbeat, null, ip * 1000, ip * 1000);
							return true;
						}
						@do = ProtectionOptions.ProtectionLevel.InvalidBase;
						KeyTokenLicenseProvider.HandleExpiredLicense(de);
						return false;
					}
					else
					{
						@do = ProtectionOptions.ProtectionLevel.DeviceIsInActive;
						KeyTokenLicenseProvider.HandleInvalidLicense(de);
						return false;
					}
				}
				@do = ProtectionOptions.ProtectionLevel.InvalidBase;
				KeyTokenLicenseProvider.HandleExpiredLicense(de);
				return false;
			}
			catch
			{
				@do = ProtectionOptions.ProtectionLevel.InvalidBase;
				KeyTokenLicenseProvider.HandleExpiredLicense(de);
				return false;
			}
		}

		/// <summary>
		/// Counts mismatched four-character groups of LicenseKey3, at offsets 0, 5, 10, 15, 20 and
		/// 25, against a generated 29-character key, checking only the groups whose flag is set.
		/// When the mismatches exceed CheckIntervalSeconds, the count is redone against
		/// BuildLicenseKey and then ComputeMachineKey. The method fails when the final count
		/// exceeds e; for example, e = 1 with two mismatches gives 1 - 2 &lt; 0. If LicenseKey3 is
		/// too short for a checked group, Substring throws, and nothing here catches it.
		/// </summary>
		private static bool ValidateLicenseFlags(int e, KeyTokenLicenseProvider.LicenseSettings ae)
		{
			string @as = KeyTokenLicenseProvider.BuildLicenseKeyAlternate(ae.ShowSplash, ae.AutoUpdate, ae.ShowAboutDialog, ae.EnableTelemetry, ae.AllowTrialExtension, ae.IsCommercial);
			if (@as.Length == 29)
			{
				int by = 0;
				if (ae.AllowTrialExtension && ae.LicenseKey3.Substring(0, 4) != @as.Substring(0, 4))
				{
					by++;
				}
				if (ae.ShowSplash && ae.LicenseKey3.Substring(5, 4) != @as.Substring(5, 4))
				{
					by++;
				}
				if (ae.AutoUpdate && ae.LicenseKey3.Substring(10, 4) != @as.Substring(10, 4))
				{
					by++;
				}
				if (ae.ShowAboutDialog && ae.LicenseKey3.Substring(15, 4) != @as.Substring(15, 4))
				{
					by++;
				}
				if (ae.EnableTelemetry && ae.LicenseKey3.Substring(20, 4) != @as.Substring(20, 4))
				{
					by++;
				}
				if (ae.IsCommercial && ae.LicenseKey3.Substring(25, 4) != @as.Substring(25, 4))
				{
					by++;
				}
				if (ae.CheckIntervalSeconds - by < 0)
				{
					@as = KeyTokenLicenseProvider.BuildLicenseKey(ae.ShowSplash, ae.AutoUpdate, ae.ShowAboutDialog, ae.EnableTelemetry, ae.AllowTrialExtension, ae.IsCommercial);
					// When this key is not 29 characters long, the previous mismatch count stays
					// in effect.
					if (@as.Length == 29)
					{
						by = 0;
						if (ae.AllowTrialExtension && ae.LicenseKey3.Substring(0, 4) != @as.Substring(0, 4))
						{
							by++;
						}
						if (ae.ShowSplash && ae.LicenseKey3.Substring(5, 4) != @as.Substring(5, 4))
						{
							by++;
						}
						if (ae.AutoUpdate && ae.LicenseKey3.Substring(10, 4) != @as.Substring(10, 4))
						{
							by++;
						}
						if (ae.ShowAboutDialog && ae.LicenseKey3.Substring(15, 4) != @as.Substring(15, 4))
						{
							by++;
						}
						if (ae.EnableTelemetry && ae.LicenseKey3.Substring(20, 4) != @as.Substring(20, 4))
						{
							by++;
						}
						if (ae.IsCommercial && ae.LicenseKey3.Substring(25, 4) != @as.Substring(25, 4))
						{
							by++;
						}
					}
					if (ae.CheckIntervalSeconds - by < 0)
					{
						@as = KeyTokenLicenseProvider.ComputeMachineKey(ae.ShowSplash, ae.AutoUpdate, ae.ShowAboutDialog, ae.EnableTelemetry, ae.AllowTrialExtension, ae.IsCommercial);
						if (@as.Length == 29)
						{
							by = 0;
							if (ae.AllowTrialExtension && ae.LicenseKey3.Substring(0, 4) != @as.Substring(0, 4))
							{
								by++;
							}
							if (ae.ShowSplash && ae.LicenseKey3.Substring(5, 4) != @as.Substring(5, 4))
							{
								by++;
							}
							if (ae.AutoUpdate && ae.LicenseKey3.Substring(10, 4) != @as.Substring(10, 4))
							{
								by++;
							}
							if (ae.ShowAboutDialog && ae.LicenseKey3.Substring(15, 4) != @as.Substring(15, 4))
							{
								by++;
							}
							if (ae.EnableTelemetry && ae.LicenseKey3.Substring(20, 4) != @as.Substring(20, 4))
							{
								by++;
							}
							if (ae.IsCommercial && ae.LicenseKey3.Substring(25, 4) != @as.Substring(25, 4))
							{
								by++;
							}
						}
					}
				}
				if (e - by < 0)
				{
					return false;
				}
			}
			else
			{
				return false;
			}
			return true;
		}

		/// <summary>
		/// A missing attribute makes the [0] index throw, and the catch returns an empty string.
		/// AssemblyVersionAttribute is not kept as a custom attribute, so that case reads
		/// GetName().Version instead. AssemblyName asks for the simple name, and any other type
		/// returns an empty string.
		/// </summary>
		private string GetAssemblyAttributeValue(System.Reflection.Assembly e, Type ae)
		{
            // Internal metadata check
			try
			{
				AssemblyCompanyAttribute @as;
				if (ae == typeof(AssemblyCompanyAttribute))
				{
					@as = (AssemblyCompanyAttribute)e.GetCustomAttributes(ae, false)[0];
					return @as.Company.ToString();
				}
				if (ae == typeof(AssemblyCopyrightAttribute))
				{
					AssemblyCopyrightAttribute by = (AssemblyCopyrightAttribute)e.GetCustomAttributes(ae, false)[0];
					return by.Copyright.ToString();
				}
				if (ae == typeof(AssemblyDescriptionAttribute))
				{
					AssemblyDescriptionAttribute de = (AssemblyDescriptionAttribute)e.GetCustomAttributes(ae, false)[0];
					return de.Description.ToString();
				}
				if (ae == typeof(AssemblyProductAttribute))
				{
					AssemblyProductAttribute @do = (AssemblyProductAttribute)e.GetCustomAttributes(ae, false)[0];
					return @do.Product.ToString();
				}
				if (ae == typeof(AssemblyTitleAttribute))
				{
					AssemblyTitleAttribute ee = (AssemblyTitleAttribute)e.GetCustomAttributes(ae, false)[0];
					return ee.Title.ToString();
				}
				if (ae == typeof(AssemblyTrademarkAttribute))
				{
					AssemblyTrademarkAttribute he = (AssemblyTrademarkAttribute)e.GetCustomAttributes(ae, false)[0];
					return he.Trademark.ToString();
				}
				if (ae == typeof(AssemblyVersionAttribute))
				{
					Version hx = e.GetName().Version;
					return hx.ToString().Replace(Support.StringCodec.MVe(1454), "").Replace(Support.StringCodec.MVe(1462), "");
				}
				if (ae == typeof(AssemblyName))
				{
					return e.GetName().Name;
				}
			}
			catch
			{
				return "";
			}
			return "";
		}
		/// <summary>
		/// Scans every assembly loaded in the current AppDomain and returns true on the first
		/// match. An assembly without the attribute throws inside the try, and the scan moves on to
		/// the next assembly. In the version case, the same kinds of StringCodec strings are
		/// stripped from both sides before comparing.
		/// </summary>
		private bool HasAssemblyAttributeValue(Type e, string ae) {
			foreach (Assembly de in AppDomain.CurrentDomain.GetAssemblies()) {
				try {
					if (e == typeof(AssemblyCompanyAttribute)) {
						AssemblyCompanyAttribute @do = (AssemblyCompanyAttribute)de.GetCustomAttributes(e, false)[0];
						if (@do.Company.ToString() == ae) {
							return true;
						}
					}
					if (e == typeof(AssemblyCopyrightAttribute)) {
						AssemblyCopyrightAttribute ee = (AssemblyCopyrightAttribute)de.GetCustomAttributes(e, false)[0];
						if (ee.Copyright.ToString() == ae) {
							return true;
						}
					}
					if (e == typeof(AssemblyDescriptionAttribute)) {
						AssemblyDescriptionAttribute he = (AssemblyDescriptionAttribute)de.GetCustomAttributes(e, false)[0];
						if (he.Description.ToString() == ae) {
							return true;
						}
					}
					if (e == typeof(AssemblyProductAttribute)) {
						AssemblyProductAttribute hx = (AssemblyProductAttribute)de.GetCustomAttributes(e, false)[0];
						if (@hx.Product.ToString() == ae) {
							return true;
						}
					}
					if (e == typeof(AssemblyTitleAttribute)) {
						AssemblyTitleAttribute hy = (AssemblyTitleAttribute)de.GetCustomAttributes(e, false)[0];
						if (hy.Title.ToString() == ae) {
							return true;
						}
					}
					if (e == typeof(AssemblyTrademarkAttribute)) {
						AssemblyTrademarkAttribute hz = (AssemblyTrademarkAttribute)de.GetCustomAttributes(e, false)[0];
						if (hz.Trademark.ToString() == ae) {
							return true;
						}
					}
					if (e == typeof(AssemblyVersionAttribute)) {
						Version ia = de.GetName().Version;
						if (ia.ToString().Replace(Support.StringCodec.MVe(1468), "").Replace(Support.StringCodec.MVe(1476), "") == ae.Replace(Support.StringCodec.MVe(1482), "").Replace(Support.StringCodec.MVe(1490), "")) {
							return true;
						}
					}
					if (e == typeof(AssemblyName) && de.GetName().Name.ToString() == ae) {
						return true;
					}
				}
				catch {
				}
			}
			return false;
		}
        
		internal static bool IsLicenseRevoked() {
			return false;
		}

		/// <summary>
		/// Looks for a type in this assembly marked with an attribute named Markers.MarkerAttribute
		/// and calls its static member named by StringCodec with the message. If no such type
		/// exists, or the call throws, a message box is shown. If that also fails, the text goes to
		/// LogLicenseError.
		/// </summary>
		internal static void ShowMessage(string message) {
			try {
				try {
					Type[] array = typeof(KeyTokenLicenseProvider).Assembly.GetTypes();
					for (int i = 0; i < array.Length; i++) {
						object[] customAttributes = array[i].GetCustomAttributes(false);
						for (int j = 0; j < customAttributes.Length; j++) {
							if (customAttributes[j].GetType().FullName == "Markers.MarkerAttribute") {
								Type type = array[i];
								string name = Support.StringCodec.MVe(1496);
								BindingFlags invokeAttribute = BindingFlags.InvokeMethod;
								object[] args = new object[]
									{
										message
									}; 

								type.InvokeMember(name, invokeAttribute, null, null, args);                   
								return;
							}
						}
					}
				}
				catch {
				}
				try {
					System.Windows.Forms.MessageBox.Show(message);
				}
				catch {
					KeyTokenLicenseProvider.LogLicenseError(Support.StringCodec.MVe(1522) + message + Support.StringCodec.MVe(1602));
				}
			}
			catch {
			}
		}
		internal static void LogLicenseError(string e)
		{
		}

		/// <summary>
		/// The result is cached in a static field. GetEntryAssembly returns null when the managed
		/// code runs under an unmanaged host. In that case GetModuleFileName with a null handle
		/// gives the path of the process executable, using a 260-character buffer. Any exception
		/// returns an empty string without caching it, so the next call tries again.
		/// </summary>
		private static string GetEntryPath()
		{
			try
			{
				if (KeyTokenLicenseProvider.cachedEntryPath == null)
				{
					Assembly e = Assembly.GetEntryAssembly();
					if (e == null)
					{
						try
						{
							StringBuilder ae = new StringBuilder(260);
							KeyTokenLicenseProvider.GetModuleFileName(IntPtr.Zero, ae, ae.Capacity);
							KeyTokenLicenseProvider.cachedEntryPath = Path.GetFullPath(ae.ToString());
						}
						catch 
						{
							string as_ = e.EscapedCodeBase;
							Uri by = new Uri(as_);
							if (by.Scheme == Support.StringCodec.MVe(1632))
							{
								KeyTokenLicenseProvider.cachedEntryPath = KeyTokenLicenseProvider.UriToPath(as_);
							}
							else
							{
								KeyTokenLicenseProvider.cachedEntryPath = by.ToString();
							}
						}
					}
					else
					{
						string de = e.EscapedCodeBase;
						Uri @do = new Uri(de);
						if (@do.Scheme == Support.StringCodec.MVe(1644))
						{
							KeyTokenLicenseProvider.cachedEntryPath = KeyTokenLicenseProvider.UriToPath(de);
						}
						else
						{
							KeyTokenLicenseProvider.cachedEntryPath = @do.ToString();
						}
					}
				}
				return KeyTokenLicenseProvider.cachedEntryPath;
			}
			catch
			{
				return "";
			}
		}
		internal static string UriToPath(string e)
		{
			Uri ae = new Uri(e);
			return ae.LocalPath + ae.Fragment;
		}
        
		internal static string ComputeMachineKey(bool e, bool ae, bool @as, bool by, bool de, bool @do) {
			string finalLicenseId;
			object lockThis;
			Monitor.Enter(lockThis = KeyTokenLicenseProvider.CacheLock);
			try {
				finalLicenseId = "";
				MD5 md5 = new MD5CryptoServiceProvider();
				if (de) {
					byte[] hash = md5.ComputeHash(Encoding.Unicode.GetBytes(GetBoardIdentifiers()));
					finalLicenseId = hash[3].ToString(Support.StringCodec.MVe(1656));
					finalLicenseId += hash[11].ToString(Support.StringCodec.MVe(1664)) + Support.StringCodec.MVe(1672);
				}
				else {
					finalLicenseId = Support.StringCodec.MVe(1678);
				}
				if (e) {
					byte[] hash2 = md5.ComputeHash(Encoding.Unicode.GetBytes(GetWmiProperty()));
					finalLicenseId += hash2[3].ToString(Support.StringCodec.MVe(1692));
					finalLicenseId += hash2[11].ToString(Support.StringCodec.MVe(1700)) + Support.StringCodec.MVe(1708);
				}
				else {
					byte[] array = md5.ComputeHash(Encoding.Unicode.GetBytes(finalLicenseId));
					finalLicenseId += array[6].ToString(Support.StringCodec.MVe(1714)); 
					finalLicenseId += array[7].ToString(Support.StringCodec.MVe(1722)) + Support.StringCodec.MVe(1730);
				}
				if (ae) {
					byte[] hash3 = md5.ComputeHash(Encoding.Unicode.GetBytes(GetPhysicalMacAddress()));
					finalLicenseId += hash3[3].ToString(Support.StringCodec.MVe(1736));
					finalLicenseId += hash3[11].ToString(Support.StringCodec.MVe(1744)) + Support.StringCodec.MVe(1752);
				}
				else {
					byte[] array2 = md5.ComputeHash(Encoding.Unicode.GetBytes(finalLicenseId));
					finalLicenseId += array2[15].ToString(Support.StringCodec.MVe(1758)); 
					finalLicenseId += array2[7].ToString(Support.StringCodec.MVe(1766)) + Support.StringCodec.MVe(1774);
				}
				if (@as) {
					byte[] hash4 = md5.ComputeHash(Encoding.Unicode.GetBytes(GetWmiIdentifiers()));
					finalLicenseId += hash4[3].ToString(Support.StringCodec.MVe(1780));
					finalLicenseId += hash4[11].ToString(Support.StringCodec.MVe(1788)) + Support.StringCodec.MVe(1796);
				}
				else {
					byte[] array3 = md5.ComputeHash(Encoding.Unicode.GetBytes(finalLicenseId));
					finalLicenseId += array3[2].ToString(Support.StringCodec.MVe(1802)); 
					finalLicenseId += array3[14].ToString(Support.StringCodec.MVe(1810)) + Support.StringCodec.MVe(1818);
				}
				if (by) {
					byte[] hash5 = md5.ComputeHash(Encoding.Unicode.GetBytes(GetDeviceName()));
					finalLicenseId += hash5[3].ToString(Support.StringCodec.MVe(1824));
					finalLicenseId += hash5[11].ToString(Support.StringCodec.MVe(1832)) + Support.StringCodec.MVe(1840);
				}
				else {
					byte[] array4 = md5.ComputeHash(Encoding.Unicode.GetBytes(finalLicenseId));
					finalLicenseId += array4[1].ToString(Support.StringCodec.MVe(1846)); 
					finalLicenseId += array4[9].ToString(Support.StringCodec.MVe(1854)) + Support.StringCodec.MVe(1862);
				}
				if (@do) {
					byte[] hash6 = md5.ComputeHash(Encoding.Unicode.GetBytes(GetBiosSerial()));
					finalLicenseId += hash6[3].ToString(Support.StringCodec.MVe(1868));
					finalLicenseId += hash6[11].ToString(Support.StringCodec.MVe(1876));
				}
				else {
					byte[] array5 = md5.ComputeHash(Encoding.Unicode.GetBytes(finalLicenseId));
					finalLicenseId += array5[6].ToString(Support.StringCodec.MVe(1884)); 
					finalLicenseId += array5[8].ToString(Support.StringCodec.MVe(1892)); 
				}
			}
			finally {
				Monitor.Exit(lockThis);
			}
			return finalLicenseId;
		}
        
		internal static string GetPlatformTag()
		{
			return Support.StringCodec.MVe(1900);
		}
        
		/// <summary>
		/// Chooses BuildLicenseKey when the platform tag matches the StringCodec string, and
		/// BuildLicenseKeyAlternate otherwise; the flags pass through unchanged.
		/// </summary>
		internal static string BuildFingerprint(bool e, bool ae, bool @as, bool by, bool de, bool @do)
		{
			if (KeyTokenLicenseProvider.GetPlatformTag() == Support.StringCodec.MVe(1908))
			{
				return KeyTokenLicenseProvider.BuildLicenseKey(e, ae, @as, by, de, @do);
			}
			return KeyTokenLicenseProvider.BuildLicenseKeyAlternate(e, ae, @as, by, de, @do);
		}
	}
}
