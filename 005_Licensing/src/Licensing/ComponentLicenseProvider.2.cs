/*
 * Decides when and how a component license is acquired, and provides the helpers that acquisition
 * relies on. GetLicense uses isValidated as a re-entry guard. It runs AcquireLicense either inline
 * or on a delegate thread that takes StateLock, then clears the guard and calls
 * LicenseController.RunInitialization. Online validation in TryDecryptLicense sends a nonce, a
 * fingerprint and a payload to a server, decrypts and checks the reply, and starts a heartbeat
 * LicenseSession; failures are routed to the message and terminate handlers. IsLicenseValid
 * compares a stored fingerprint against freshly built ones from up to three builders. The random
 * helpers all advance the shared rngStateA..D words, so each call changes what the next one
 * returns.
 */
namespace Licensing
{
	internal partial class ComponentLicenseProvider : System.ComponentModel.LicenseProvider
	{
		/// <summary>
		/// Target of the asynchronous delegate in GetLicense. It runs AcquireLicense with fixed
		/// default arguments while holding StateLock, so it cannot overlap InitializeStatics or the
		/// completion callback.
		/// </summary>
		private System.ComponentModel.License AcquireLicenseLocked(System.ComponentModel.LicenseContext lc, System.Type t, object ins, bool ae)
		{
			lock (StateLock)
			{
				return AcquireLicense(lc, t, ins, ae, false, false, false, "", "", null, false, false, false);
			}
		}

		private static int GetExpectedToken()
		{
			return ExpectedToken;
		}

		private void OnAsyncLicenseCompleted(System.IAsyncResult ar)
		{
			// Runs on the thread-pool callback after the delegate from GetLicense finishes; the
			// lock keeps the guard reset and initialization from interleaving with
			// InitializeStatics.
			lock (StateLock)
			{
				// The remoting AsyncResult is the object that exposes the delegate which was
				// invoked, so EndInvoke can be called on that same instance.
				System.Runtime.Remoting.Messaging.AsyncResult asyncResult = (System.Runtime.Remoting.Messaging.AsyncResult)ar;
				AcquireLicenseHandler handler = (AcquireLicenseHandler)asyncResult.AsyncDelegate;
				// EndInvoke completes the asynchronous call and rethrows any exception that
				// AcquireLicense raised on the worker thread.
				handler.EndInvoke(ar);
				// Clearing the guard lets the next GetLicense call run a real acquisition again.
				isValidated = false;
				Monitoring.LicenseController.RunInitialization();
			}
		}

		public override System.ComponentModel.License GetLicense(System.ComponentModel.LicenseContext context, System.Type type, object instance, bool allowExceptions)
		{
			// LicenseLocked is set on every call, including the early-return path below.
			Monitoring.LicenseController.LicenseLocked = true;
			// While an acquisition is in progress, or after a queued asynchronous one, isValidated
			// is true, so nested or concurrent calls get a placeholder license at once instead of
			// re-entering AcquireLicense.
			if (isValidated)
			{
				return new ProviderLicense(this, "");
			}
			isValidated = true;
			// When the two reads of ExpectedToken differ, acquisition is queued via BeginInvoke
			// and a placeholder license is returned without waiting; OnAsyncLicenseCompleted later
			// resets the guard.
			if (GetExpectedToken() != ExpectedToken)
			{
				AcquireLicenseHandler handler = new AcquireLicenseHandler(AcquireLicenseLocked);
				handler.BeginInvoke(context, type, instance, allowExceptions, new System.AsyncCallback(OnAsyncLicenseCompleted), null);
				return new ProviderLicense(this, "");
			}
			// Synchronous path: the guard is reset only after AcquireLicense returns, so an
			// exception here leaves isValidated true.
			System.ComponentModel.License result = AcquireLicense(context, type, instance, allowExceptions, false, false, false, "", "", null, false, false, false);
			isValidated = false;
			Monitoring.LicenseController.RunInitialization();
			return result;
		}

		internal static void InitializeStatics()
		{
			// The flag is set before the lock is taken, so only the first caller that observes it
			// false performs the bootstrap acquisition.
			if (!isInitialized)
			{
				isInitialized = true;
				lock (StateLock)
				{
					// Bootstrap call with no license context, the provider's own type, and a boxed
					// true as the instance argument.
					new ComponentLicenseProvider().AcquireLicense(null, typeof(ComponentLicenseProvider), true, true, false, false, false, "", "", null, false, false, false);
					Monitoring.LicenseController.RunInitialization();
				}
			}
		}

		internal static string GetUserLicensePath(string f)
		{
			// The directory comes from GetLicenseDirectory for the current LicenseManager context,
			// so design-time and runtime callers can resolve to different folders.
			string text = GetLicenseDirectory(System.ComponentModel.LicenseManager.CurrentContext);
			// The file name is the licensing assembly's simple name, a decrypted infix and f,
			// placed into a decrypted format template together with the directory.
			return string.Format(Resources.KeyChecker.ReadDecryptedString(0), text, typeof(ILLicenseModule).Assembly.GetName().Name + Resources.KeyChecker.ReadDecryptedString(26) + f);
		}

		internal static string GetTempLicensePath(string f)
		{
			// Same naming scheme as GetUserLicensePath, but rooted in the user's temp folder and
			// built from different decrypted templates.
			return string.Format(Resources.KeyChecker.ReadDecryptedString(32), System.IO.Path.GetTempPath(), typeof(ILLicenseModule).Assembly.GetName().Name + Resources.KeyChecker.ReadDecryptedString(58) + f);
		}

		internal static string ComputeMd5Hex(string input)
		{
			// Null or empty input returns an empty string rather than the hash of zero bytes.
			if (input == null || input.Length == 0)
			{
				return string.Empty;
			}
			System.Security.Cryptography.MD5 md5 = new System.Security.Cryptography.MD5CryptoServiceProvider();
			// Encoding.Default is the system ANSI code page on .NET Framework, so non-ASCII input
			// can hash differently on machines with other locale settings.
			byte[] value = md5.ComputeHash(System.Text.Encoding.Default.GetBytes(input));
			// BitConverter.ToString gives uppercase hex pairs joined by hyphens, and the Replace
			// then removes a decrypted substring from that text.
			return System.BitConverter.ToString(value).Replace(Resources.KeyChecker.ReadDecryptedString(64), "");
		}

		internal static string GetLicenseDirectory(System.ComponentModel.LicenseContext lc)
		{
			string text = null;
			// At design time a context can supply ITypeResolutionService, which reports where the
			// designer loaded the assembly from; at runtime the context is usually null or lacks
			// the service.
			if (lc != null)
			{
				System.ComponentModel.Design.ITypeResolutionService typeResolutionService = (System.ComponentModel.Design.ITypeResolutionService)lc.GetService(typeof(System.ComponentModel.Design.ITypeResolutionService));
				if (typeResolutionService != null)
				{
					text = System.IO.Path.GetDirectoryName(typeResolutionService.GetPathOfAssembly(typeof(ILLicenseModule).Assembly.GetName()));
				}
			}
			if (text != null)
			{
				return text;
			}
			// Runtime fallback: CodeBase is a URI string. If it starts with the decrypted prefix,
			// the decrypted text is stripped to leave a path; otherwise the module's file system
			// path is used.
			text = typeof(ILLicenseModule).Assembly.CodeBase;
			if (text.StartsWith(Resources.KeyChecker.ReadDecryptedString(70)))
			{
				text = text.Replace(Resources.KeyChecker.ReadDecryptedString(90), "");
			}
			else
			{
				text = typeof(ILLicenseModule).Module.FullyQualifiedName;
			}
			return System.IO.Path.GetDirectoryName(text);
		}

		/// <summary>
		/// Only the first state word depends on the seed; the other three come from fixed
		/// constants, so equal seeds replay identical sequences from every generator below.
		/// </summary>
		internal void SeedRandom(int cRandomSeed)
		{
			rngStateA = (uint)cRandomSeed;
			rngStateB = HashConstantA;
			rngStateC = HashConstantB;
			rngStateD = HashConstantC;
		}

		internal int NextRandomInt()
		{
			// One Marsaglia xorshift step (shifts 11, 8, 19). The four words shift down, and the
			// new word is written to rngStateD and used as the output. Every generator below
			// repeats this step inline.
			uint num = rngStateA ^ (rngStateA << 11);
			rngStateA = rngStateB;
			rngStateB = rngStateC;
			rngStateC = rngStateD;
			rngStateD = (rngStateD ^ (rngStateD >> 19)) ^ (num ^ (num >> 8));
			// Keeps the low 31 bits; the all-ones value is redrawn by recursion, so results lie in
			// 0..int.MaxValue-1. For example, an output of 0xFFFFFFFF masks to 0x7FFFFFFF and
			// triggers another draw.
			uint num2 = rngStateD & 2147483647u;
			if (num2 == 2147483647u)
			{
				return NextRandomInt();
			}
			return (int)num2;
		}

		internal int NextRandomScaled(int maxValue)
		{
			// A negative bound throws; a bound of 0 always yields 0 but still advances the state.
			if (maxValue < 0)
			{
				throw new System.Exception(Resources.KeyChecker.ReadDecryptedString(110) + maxValue.ToString() + Resources.KeyChecker.ReadDecryptedString(136));
			}
			uint num = rngStateA ^ (rngStateA << 11);
			rngStateA = rngStateB;
			rngStateB = rngStateC;
			rngStateC = rngStateD;
			// A 31-bit output is scaled by InvTwo31 and by maxValue, then truncated toward zero.
			return (int)(InvTwo31 * (int.MaxValue & (int)(rngStateD = (rngStateD ^ (rngStateD >> 19)) ^ (num ^ (num >> 8)))) * maxValue);
		}

		internal int NextRandomRange(int minValue, int maxValue)
		{
			// Out-of-range results from the floating-point scaling are clamped to maxValue; an
			// inverted range still throws inside NextRandomBetween.
			int num = NextRandomBetween(minValue, maxValue);
			if (num < minValue || num > maxValue)
			{
				return maxValue;
			}
			return num;
		}

		private int NextRandomBetween(int minValue, int maxValue)
		{
			if (minValue > maxValue)
			{
				throw new System.Exception(Resources.KeyChecker.ReadDecryptedString(188));
			}
			uint num = rngStateA ^ (rngStateA << 11);
			rngStateA = rngStateB;
			rngStateB = rngStateC;
			rngStateC = rngStateD;
			// maxValue - minValue overflows when the span exceeds int.MaxValue. For example, min
			// -2,000,000,000 and max 2,000,000,000 give a span of 4e9, which wraps to a negative
			// int and selects the long-based branch.
			int num2 = maxValue - minValue;
			if (num2 < 0)
			{
				// Wide-range branch: uses the full 32-bit output with InvTwo32 and the exact span
				// computed in long arithmetic.
				return minValue + (int)(InvTwo32 * (rngStateD = (rngStateD ^ (rngStateD >> 19)) ^ (num ^ (num >> 8))) * ((long)maxValue - (long)minValue));
			}
			return minValue + (int)(InvTwo31 * (int.MaxValue & (int)(rngStateD = (rngStateD ^ (rngStateD >> 19)) ^ (num ^ (num >> 8)))) * num2);
		}

		internal double NextRandomDouble()
		{
			uint num = rngStateA ^ (rngStateA << 11);
			rngStateA = rngStateB;
			rngStateB = rngStateC;
			rngStateC = rngStateD;
			// Same step as NextRandomPositive, returned as the 31-bit value multiplied by InvTwo31
			// rather than as an integer.
			return InvTwo31 * (int.MaxValue & (int)(rngStateD = (rngStateD ^ (rngStateD >> 19)) ^ (num ^ (num >> 8))));
		}

		internal void FillRandomBytes(byte[] buffer)
		{
			// Works on local copies of the state and writes them back at the end, so the shared
			// fields change once per call rather than once per step.
			uint num = rngStateA;
			uint num2 = rngStateB;
			uint num3 = rngStateC;
			uint num4 = rngStateD;
			int num5 = 0;
			// Each loop pass writes four bytes, least significant first, and stops while fewer
			// than four remain. For a 6-byte buffer the loop fills bytes 0-3, and the tail fills
			// bytes 4-5 from one more step whose upper two bytes are dropped. An empty buffer
			// changes no state.
			int num6 = buffer.Length - 3;
			while (num5 < num6)
			{
				uint num7 = num ^ (num << 11);
				num = num2;
				num2 = num3;
				num3 = num4;
				uint num8 = (num4 = (num4 ^ (num4 >> 19)) ^ (num7 ^ (num7 >> 8)));
				buffer[num5++] = (byte)num8;
				buffer[num5++] = (byte)(num8 >> 8);
				buffer[num5++] = (byte)(num8 >> 16);
				buffer[num5++] = (byte)(num8 >> 24);
			}
			// Tail: one extra step supplies the final 1-3 bytes.
			if (num5 < buffer.Length)
			{
				uint num7 = num ^ (num << 11);
				num = num2;
				num2 = num3;
				num3 = num4;
				uint num8 = (num4 = (num4 ^ (num4 >> 19)) ^ (num7 ^ (num7 >> 8)));
				buffer[num5++] = (byte)num8;
				if (num5 < buffer.Length)
				{
					buffer[num5++] = (byte)(num8 >> 8);
					if (num5 < buffer.Length)
					{
						buffer[num5++] = (byte)(num8 >> 16);
						if (num5 < buffer.Length)
						{
							buffer[num5] = (byte)(num8 >> 24);
						}
					}
				}
			}
			rngStateA = num;
			rngStateB = num2;
			rngStateC = num3;
			rngStateD = num4;
		}

		internal uint NextRandomUInt()
		{
			uint num = rngStateA ^ (rngStateA << 11);
			rngStateA = rngStateB;
			rngStateB = rngStateC;
			rngStateC = rngStateD;
			// Full 32-bit output with no masking.
			return rngStateD = (rngStateD ^ (rngStateD >> 19)) ^ (num ^ (num >> 8));
		}

		internal int NextRandomPositive()
		{
			uint num = rngStateA ^ (rngStateA << 11);
			rngStateA = rngStateB;
			rngStateB = rngStateC;
			rngStateC = rngStateD;
			// Unlike NextRandomInt, this can return int.MaxValue, because nothing is rejected.
			return int.MaxValue & (int)(rngStateD = (rngStateD ^ (rngStateD >> 19)) ^ (num ^ (num >> 8)));
		}

		internal bool NextRandomBit()
		{
			// One 32-bit output is cached in rngLastOutput and consumed bit by bit by shifting
			// rngMask right. When the mask reaches 1, a fresh output is drawn and the mask
			// restarts at GenericRead.
			if (rngMask == 1u)
			{
				uint num = rngStateA ^ (rngStateA << 11);
				rngStateA = rngStateB;
				rngStateB = rngStateC;
				rngStateC = rngStateD;
				rngLastOutput = (rngStateD = (rngStateD ^ (rngStateD >> 19)) ^ (num ^ (num >> 8)));
				rngMask = GenericRead;
				// Returns true when the masked bit is zero.
				return (rngLastOutput & rngMask) == 0u;
			}
			return (rngLastOutput & (rngMask = rngMask >> 1)) == 0u;
		}

		private static void OnCheckTimerElapsed(object obj, System.Timers.ElapsedEventArgs ea)
		{
			// FileTime units are 100 ns, so 10,000,000 is one second. Two timer events that arrive
			// less than a second apart end the process with exit code 1.
			if (System.Math.Abs(System.DateTime.Now.ToFileTimeUtc() - lastCheckTime.ToFileTimeUtc()) < 10000000L)
			{
				TerminateProcess(GetCurrentProcess(), 1);
			}
			lastCheckTime = System.DateTime.Now;
		}

		private static bool BytesMatchAt(byte[] source, byte[] target, int sourceoffset, int targetoffset, int len)
		{
			// Ranges past either array's end return false instead of throwing. For example,
			// comparing 8 bytes at target offset 1 needs a target of at least 9 bytes.
			if (sourceoffset + len > source.Length || targetoffset + len > target.Length)
			{
				return false;
			}
			for (int i = 0; i < len; i++)
			{
				if (source[sourceoffset + i] != target[targetoffset + i])
				{
					return false;
				}
			}
			return true;
		}

		private static void HandleInvalidLicense(LicenseStatus status)
		{
			// With TerminateOnFailure set, a window-blocking timer is started (first tick at 90 s,
			// then every 30 s) and the main window is disabled before the message is shown. The
			// possibly blocking message appears before the process is killed.
			if (status.ShowInvalidMessage)
			{
				string invalidMessage = status.InvalidMessage;
				if (status.TerminateOnFailure)
				{
					WindowBlocker.BlockTimer = new System.Threading.Timer(new System.Threading.TimerCallback(new WindowBlocker().OnBlockTimer), null, 90000, 30000);
					try
					{
						EnableWindow(System.Diagnostics.Process.GetCurrentProcess().MainWindowHandle, false);
					}
					catch
					{
					}
				}
				ShowMessage(invalidMessage);
			}
			if (status.TerminateOnFailure)
			{
				try
				{
					// Termination is attempted whether or not a message was shown; any failure
					// here is ignored.
					TerminateProcess(GetCurrentProcess(), 1);
				}
				catch
				{
				}
			}
		}

		private static void HandleExpiredLicense(LicenseStatus status)
		{
			// Mirrors HandleInvalidLicense, but uses the expired-license flag and text.
			if (status.ShowExpiredMessage)
			{
				string expiredMessage = status.ExpiredMessage;
				if (status.TerminateOnFailure)
				{
					WindowBlocker.BlockTimer = new System.Threading.Timer(new System.Threading.TimerCallback(new WindowBlocker().OnBlockTimer), null, 90000, 30000);
					try
					{
						EnableWindow(System.Diagnostics.Process.GetCurrentProcess().MainWindowHandle, false);
					}
					catch
					{
					}
				}
				ShowMessage(expiredMessage);
			}
			if (status.TerminateOnFailure)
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

		private static bool TryDecryptLicense(byte[] key, byte[] iv, byte[] payload, LicenseStatus requestStatus, LicenseStatus resultStatus, ref De.LicenseStatus status)
		{
			try
			{
				// A fresh 8-byte random nonce is placed in the request. The server must echo it at
				// bytes 1-8 of the decrypted reply, which ties each reply to this request.
				byte[] array = new byte[8];
				using (System.Security.Cryptography.RNGCryptoServiceProvider random = new System.Security.Cryptography.RNGCryptoServiceProvider())
				{
					random.GetBytes(array);
				}
				ulong nonce = System.BitConverter.ToUInt64(array, 0);
				byte[] fingerprint = System.Text.Encoding.Unicode.GetBytes(BuildFingerprintAlternate(true, true, true, true, true, true));
				byte[] payloadLength = System.BitConverter.GetBytes(payload.Length);
				// Request layout: byte 0 = 0, bytes 1-8 nonce, byte 9 fingerprint byte count,
				// bytes 10-13 payload length, then the UTF-16 fingerprint, then the payload. A
				// 29-char fingerprint (58 bytes) with a 100-byte payload gives 172 bytes.
				// Convert.ToByte throws for fingerprints over 255 bytes, and the catch then
				// reports the license as invalid.
				byte[] array2 = new byte[14 + fingerprint.Length + payload.Length];
				array2[0] = 0;
				System.Array.Copy(array, 0, array2, 1, 8);
				array2[9] = System.Convert.ToByte(fingerprint.Length);
				System.Array.Copy(payloadLength, 0, array2, 10, 4);
				System.Array.Copy(fingerprint, 0, array2, 14, fingerprint.Length);
				System.Array.Copy(payload, 0, array2, 14 + fingerprint.Length, payload.Length);
				LicenseHasher hasher = new LicenseHasher(requestStatus.ServerUrl);
				byte[] array3 = hasher.Exchange(array2);
				// A reply whose first raw byte is 1 is treated as expired before any decryption is
				// tried; a null or empty reply is invalid.
				if (array3 != null && array3.Length > 0 && array3[0] == 1)
				{
					status = De.LicenseStatus.Expired;
					HandleExpiredLicense(resultStatus);
					return false;
				}
				if (array3 == null || array3.Length == 0)
				{
					status = De.LicenseStatus.Invalid;
					HandleInvalidLicense(resultStatus);
					return false;
				}
				byte[] decrypted = new byte[0];
				System.Security.Cryptography.RijndaelManaged rijndael = new System.Security.Cryptography.RijndaelManaged();
				// The whole reply is decrypted with Rijndael in CBC mode using the caller's key
				// and IV; bad padding or a wrong key throws and lands in the invalid-license
				// catch.
				rijndael.Mode = System.Security.Cryptography.CipherMode.CBC;
				System.Security.Cryptography.ICryptoTransform transform = rijndael.CreateDecryptor(key, iv);
				System.IO.MemoryStream memoryStream = new System.IO.MemoryStream();
				System.Security.Cryptography.CryptoStream cryptoStream = new System.Security.Cryptography.CryptoStream(memoryStream, transform, System.Security.Cryptography.CryptoStreamMode.Write);
				cryptoStream.Write(array3, 0, array3.Length);
				cryptoStream.FlushFinalBlock();
				decrypted = memoryStream.ToArray();
				memoryStream.Close();
				cryptoStream.Close();
				// Decrypted layout: an Int32 length L, then L bytes, then a body taking the
				// remaining length minus 4 minus L bytes. Only a reply that passes
				// resultStatus.VerifySignature is parsed.
				if (resultStatus.VerifySignature(decrypted))
				{
					System.IO.MemoryStream memoryStream2 = new System.IO.MemoryStream(decrypted);
					System.IO.BinaryReader binaryReader = new System.IO.BinaryReader(memoryStream2);
					memoryStream2.Position = 0L;
					byte[] array5 = binaryReader.ReadBytes(binaryReader.ReadInt32());
					byte[] array6 = binaryReader.ReadBytes((int)(memoryStream2.Length - 4L - array5.Length));
					binaryReader.Close();
					// A body that is empty or does not start with 0 counts as expired, not
					// invalid.
					if (array6.Length > 0 && array6[0] == 0)
					{
						// Body bytes 1-8 must equal the nonce sent. After that come bytes 9-24
						// with the session GUID, bytes 25-28 with the session code, and bytes
						// 29-32 with the heartbeat interval in seconds.
						if (BytesMatchAt(array, array6, 0, 1, 8))
						{
							byte[] array7 = new byte[16];
							System.Array.Copy(array6, 9, array7, 0, 16);
							System.Guid sessionId = new System.Guid(array7);
							int sessionCode = System.BitConverter.ToInt32(array6, 25);
							int interval = System.BitConverter.ToInt32(array6, 29);
							// Only one session is kept: any running one is stopped before it is
							// replaced.
							if (LicenseSession.Current != null)
							{
								LicenseSession.Current.Stop();
							}
							LicenseSession.Current = new LicenseSession(nonce, fingerprint, sessionId, sessionCode, requestStatus.ServerUrl, interval, resultStatus);
							// The interval is in seconds, so 60 gives a heartbeat every 60,000 ms,
							// with the first tick one interval after start.
							LicenseSession.Current.HeartbeatTimer = new System.Threading.Timer(new System.Threading.TimerCallback(LicenseSession.Current.OnHeartbeat), null, interval * 1000, interval * 1000);
							return true;
						}
						status = De.LicenseStatus.Invalid;
						HandleInvalidLicense(resultStatus);
						return false;
					}
					status = De.LicenseStatus.Expired;
					HandleExpiredLicense(resultStatus);
					return false;
				}
				status = De.LicenseStatus.Invalid;
				HandleInvalidLicense(resultStatus);
				return false;
			}
			catch
			{
				// Any exception during building, exchange, decryption or parsing is reported as an
				// invalid license; status is assigned only on failure paths.
				status = De.LicenseStatus.Invalid;
				HandleInvalidLicense(resultStatus);
				return false;
			}
		}

		private static bool IsLicenseValid(int amount, LicenseStatus status)
		{
			// Fingerprints are expected to be 29 characters, with six 4-character groups at
			// offsets 0, 5, 10, 15, 20 and 25. Group i belongs to source i+1, and only enabled
			// sources count as mismatches. A stored Fingerprint shorter than 29 characters makes
			// Substring throw.
			string b = BuildFingerprintAlternate(status.UseSource2, status.UseSource3, status.UseSource4, status.UseSource5, status.UseSource1, status.UseSource6);
			if (b.Length == 29)
			{
				int num = 0;
				if (status.UseSource1 && status.Fingerprint.Substring(0, 4) != b.Substring(0, 4))
				{
					num++;
				}
				if (status.UseSource2 && status.Fingerprint.Substring(5, 4) != b.Substring(5, 4))
				{
					num++;
				}
				if (status.UseSource3 && status.Fingerprint.Substring(10, 4) != b.Substring(10, 4))
				{
					num++;
				}
				if (status.UseSource4 && status.Fingerprint.Substring(15, 4) != b.Substring(15, 4))
				{
					num++;
				}
				if (status.UseSource5 && status.Fingerprint.Substring(20, 4) != b.Substring(20, 4))
				{
					num++;
				}
				if (status.UseSource6 && status.Fingerprint.Substring(25, 4) != b.Substring(25, 4))
				{
					num++;
				}
				// Falls back to BuildFingerprint and then ComputeFingerprint only while mismatches
				// exceed AllowedMismatches. A fallback whose result is not 29 characters leaves
				// the previous count in place.
				if (status.AllowedMismatches - num < 0)
				{
					b = BuildFingerprint(status.UseSource2, status.UseSource3, status.UseSource4, status.UseSource5, status.UseSource1, status.UseSource6);
					if (b.Length == 29)
					{
						num = 0;
						if (status.UseSource1 && status.Fingerprint.Substring(0, 4) != b.Substring(0, 4))
						{
							num++;
						}
						if (status.UseSource2 && status.Fingerprint.Substring(5, 4) != b.Substring(5, 4))
						{
							num++;
						}
						if (status.UseSource3 && status.Fingerprint.Substring(10, 4) != b.Substring(10, 4))
						{
							num++;
						}
						if (status.UseSource4 && status.Fingerprint.Substring(15, 4) != b.Substring(15, 4))
						{
							num++;
						}
						if (status.UseSource5 && status.Fingerprint.Substring(20, 4) != b.Substring(20, 4))
						{
							num++;
						}
						if (status.UseSource6 && status.Fingerprint.Substring(25, 4) != b.Substring(25, 4))
						{
							num++;
						}
					}
					if (status.AllowedMismatches - num < 0)
					{
						b = ComputeFingerprint(status.UseSource2, status.UseSource3, status.UseSource4, status.UseSource5, status.UseSource1, status.UseSource6);
						if (b.Length == 29)
						{
							num = 0;
							if (status.UseSource1 && status.Fingerprint.Substring(0, 4) != b.Substring(0, 4))
							{
								num++;
							}
							if (status.UseSource2 && status.Fingerprint.Substring(5, 4) != b.Substring(5, 4))
							{
								num++;
							}
							if (status.UseSource3 && status.Fingerprint.Substring(10, 4) != b.Substring(10, 4))
							{
								num++;
							}
							if (status.UseSource4 && status.Fingerprint.Substring(15, 4) != b.Substring(15, 4))
							{
								num++;
							}
							if (status.UseSource5 && status.Fingerprint.Substring(20, 4) != b.Substring(20, 4))
							{
								num++;
							}
							if (status.UseSource6 && status.Fingerprint.Substring(25, 4) != b.Substring(25, 4))
							{
								num++;
							}
						}
					}
				}
				// The final count is judged against amount, not AllowedMismatches. For example,
				// with both set to 1: the alternate builder gives 2 mismatches, BuildFingerprint
				// gives 1, the third builder is skipped, and 1 - 1 = 0 passes.
				if (amount - num < 0)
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

		private string GetAssemblyAttributeString(System.Reflection.Assembly assembly, System.Type tAttr)
		{
			try
			{
				if (tAttr == typeof(System.Reflection.AssemblyCompanyAttribute))
				{
					// Indexing [0] throws when the attribute is absent, and the catch turns that
					// into an empty string.
					System.Reflection.AssemblyCompanyAttribute assemblyCompanyAttribute = (System.Reflection.AssemblyCompanyAttribute)assembly.GetCustomAttributes(tAttr, false)[0];
					return assemblyCompanyAttribute.Company.ToString();
				}
				if (tAttr == typeof(System.Reflection.AssemblyCopyrightAttribute))
				{
					System.Reflection.AssemblyCopyrightAttribute assemblyCopyrightAttribute = (System.Reflection.AssemblyCopyrightAttribute)assembly.GetCustomAttributes(tAttr, false)[0];
					return assemblyCopyrightAttribute.Copyright.ToString();
				}
				if (tAttr == typeof(System.Reflection.AssemblyDescriptionAttribute))
				{
					System.Reflection.AssemblyDescriptionAttribute assemblyDescriptionAttribute = (System.Reflection.AssemblyDescriptionAttribute)assembly.GetCustomAttributes(tAttr, false)[0];
					return assemblyDescriptionAttribute.Description.ToString();
				}
				if (tAttr == typeof(System.Reflection.AssemblyProductAttribute))
				{
					System.Reflection.AssemblyProductAttribute assemblyProductAttribute = (System.Reflection.AssemblyProductAttribute)assembly.GetCustomAttributes(tAttr, false)[0];
					return assemblyProductAttribute.Product.ToString();
				}
				if (tAttr == typeof(System.Reflection.AssemblyTitleAttribute))
				{
					System.Reflection.AssemblyTitleAttribute assemblyTitleAttribute = (System.Reflection.AssemblyTitleAttribute)assembly.GetCustomAttributes(tAttr, false)[0];
					return assemblyTitleAttribute.Title.ToString();
				}
				if (tAttr == typeof(System.Reflection.AssemblyTrademarkAttribute))
				{
					System.Reflection.AssemblyTrademarkAttribute assemblyTrademarkAttribute = (System.Reflection.AssemblyTrademarkAttribute)assembly.GetCustomAttributes(tAttr, false)[0];
					return assemblyTrademarkAttribute.Trademark.ToString();
				}
				if (tAttr == typeof(System.Reflection.AssemblyVersionAttribute))
				{
					// The version case reads the version from the assembly name rather than from a
					// custom attribute, and strips two decrypted substrings from its text.
					System.Version version = assembly.GetName().Version;
					return version.ToString().Replace(Resources.KeyChecker.ReadDecryptedString(1454), "").Replace(Resources.KeyChecker.ReadDecryptedString(1462), "");
				}
				// AssemblyName is not an attribute; it is used here as a selector for the
				// assembly's simple name.
				if (tAttr == typeof(System.Reflection.AssemblyName))
				{
					return assembly.GetName().Name;
				}
			}
			catch
			{
				return "";
			}
			return "";
		}

		private bool AssemblyAttributeMatches(System.Type tAttr, string compareString)
		{
			// Scans every assembly loaded in the AppDomain and returns true on the first one whose
			// chosen value equals compareString. Assemblies lacking the attribute throw on [0] and
			// are skipped by the empty catch.
			System.Reflection.Assembly[] assemblies = System.AppDomain.CurrentDomain.GetAssemblies();
			foreach (System.Reflection.Assembly assembly in assemblies)
			{
				try
				{
					if (tAttr == typeof(System.Reflection.AssemblyCompanyAttribute))
					{
						System.Reflection.AssemblyCompanyAttribute assemblyCompanyAttribute = (System.Reflection.AssemblyCompanyAttribute)assembly.GetCustomAttributes(tAttr, false)[0];
						if (assemblyCompanyAttribute.Company.ToString() == compareString)
						{
							return true;
						}
					}
					if (tAttr == typeof(System.Reflection.AssemblyCopyrightAttribute))
					{
						System.Reflection.AssemblyCopyrightAttribute assemblyCopyrightAttribute = (System.Reflection.AssemblyCopyrightAttribute)assembly.GetCustomAttributes(tAttr, false)[0];
						if (assemblyCopyrightAttribute.Copyright.ToString() == compareString)
						{
							return true;
						}
					}
					if (tAttr == typeof(System.Reflection.AssemblyDescriptionAttribute))
					{
						System.Reflection.AssemblyDescriptionAttribute assemblyDescriptionAttribute = (System.Reflection.AssemblyDescriptionAttribute)assembly.GetCustomAttributes(tAttr, false)[0];
						if (assemblyDescriptionAttribute.Description.ToString() == compareString)
						{
							return true;
						}
					}
					if (tAttr == typeof(System.Reflection.AssemblyProductAttribute))
					{
						System.Reflection.AssemblyProductAttribute assemblyProductAttribute = (System.Reflection.AssemblyProductAttribute)assembly.GetCustomAttributes(tAttr, false)[0];
						if (assemblyProductAttribute.Product.ToString() == compareString)
						{
							return true;
						}
					}
					if (tAttr == typeof(System.Reflection.AssemblyTitleAttribute))
					{
						System.Reflection.AssemblyTitleAttribute assemblyTitleAttribute = (System.Reflection.AssemblyTitleAttribute)assembly.GetCustomAttributes(tAttr, false)[0];
						if (assemblyTitleAttribute.Title.ToString() == compareString)
						{
							return true;
						}
					}
					if (tAttr == typeof(System.Reflection.AssemblyTrademarkAttribute))
					{
						System.Reflection.AssemblyTrademarkAttribute assemblyTrademarkAttribute = (System.Reflection.AssemblyTrademarkAttribute)assembly.GetCustomAttributes(tAttr, false)[0];
						if (assemblyTrademarkAttribute.Trademark.ToString() == compareString)
						{
							return true;
						}
					}
					if (tAttr == typeof(System.Reflection.AssemblyVersionAttribute))
					{
						System.Version version = assembly.GetName().Version;
						// Both sides have the same two decrypted substrings removed before
						// comparison, so version strings match after that normalisation.
						if (version.ToString().Replace(Resources.KeyChecker.ReadDecryptedString(1468), "").Replace(Resources.KeyChecker.ReadDecryptedString(1476), "") == compareString.Replace(Resources.KeyChecker.ReadDecryptedString(1482), "").Replace(Resources.KeyChecker.ReadDecryptedString(1490), ""))
						{
							return true;
						}
					}
					if (tAttr == typeof(System.Reflection.AssemblyName) && assembly.GetName().Name.ToString() == compareString)
					{
						return true;
					}
				}
				catch
				{
				}
			}
			return false;
		}

		internal static bool CheckDisabled()
		{
			return false;
		}

		internal static void ShowMessage(string message)
		{
			try
			{
				try
				{
					// The attribute is matched by full type name, so any attribute with that name
					// counts. The first type that carries it gets a static method, named by a
					// decrypted string, invoked with the message, and no fallback runs after that.
					System.Type[] types = typeof(ComponentLicenseProvider).Assembly.GetTypes();
					for (int i = 0; i < types.Length; i++)
					{
						foreach (object customAttribute in types[i].GetCustomAttributes(false))
						{
							if (customAttribute.GetType().FullName == "Annotations.CopyProtectionAttribute")
							{
								types[i].InvokeMember(Resources.KeyChecker.ReadDecryptedString(1496), System.Reflection.BindingFlags.InvokeMethod, null, null, new object[1] { message });
								return;
							}
						}
					}
				}
				catch
				{
				}
				try
				{
					// Fallback when no such type exists or invoking it threw. A failing MessageBox
					// hands the wrapped text to ReportSilently, whose body is empty.
					System.Windows.Forms.MessageBox.Show(message);
				}
				catch
				{
					ReportSilently(Resources.KeyChecker.ReadDecryptedString(1522) + message + Resources.KeyChecker.ReadDecryptedString(1602));
				}
			}
			catch
			{
			}
		}

		internal static void ReportSilently(string message)
		{
		}

		private static string GetApplicationPath()
		{
			try
			{
				// Computed once and cached; later calls return cachedAppPath even if it was set
				// from the non-file URI branch.
				if (cachedAppPath == null)
				{
					System.Reflection.Assembly entryAssembly = System.Reflection.Assembly.GetEntryAssembly();
					if (entryAssembly == null)
					{
						try
						{
							// With no managed entry assembly, GetModuleFileName with a null module
							// handle reports the current process executable; 260 is the classic
							// MAX_PATH buffer size.
							System.Text.StringBuilder stringBuilder = new System.Text.StringBuilder(260);
							GetModuleFileName(System.IntPtr.Zero, stringBuilder, stringBuilder.Capacity);
							cachedAppPath = System.IO.Path.GetFullPath(stringBuilder.ToString());
						}
						catch
						{
							string escapedCodeBase = entryAssembly.EscapedCodeBase;
							System.Uri uri = new System.Uri(escapedCodeBase);
							if (uri.Scheme == Resources.KeyChecker.ReadDecryptedString(1632))
							{
								cachedAppPath = UriToLocalPath(escapedCodeBase);
							}
							else
							{
								cachedAppPath = uri.ToString();
							}
						}
					}
					else
					{
						string escapedCodeBase = entryAssembly.EscapedCodeBase;
						System.Uri uri = new System.Uri(escapedCodeBase);
						// When the code base scheme equals the decrypted value it is converted to
						// a local path; otherwise the URI text itself is cached.
						if (uri.Scheme == Resources.KeyChecker.ReadDecryptedString(1644))
						{
							cachedAppPath = UriToLocalPath(escapedCodeBase);
						}
						else
						{
							cachedAppPath = uri.ToString();
						}
					}
				}
				return cachedAppPath;
			}
			catch
			{
				return "";
			}
		}

		internal static string UriToLocalPath(string uri)
		{
			System.Uri val = new System.Uri(uri);
			// Appending Fragment restores any part of a path after a '#', which Uri would
			// otherwise split off as a fragment.
			return val.LocalPath + val.Fragment;
		}

		internal static string ComputeFingerprint(bool useSource2, bool useSource3, bool useSource4, bool useSource5, bool useSource1, bool useSource6)
		{
			// Serialises fingerprint building on SyncRoot. For each enabled source, bytes 3 and 11
			// of the MD5 of its UTF-16 text are formatted into a group.
			lock (SyncRoot)
			{
				string result = "";
				System.Security.Cryptography.MD5 md5 = new System.Security.Cryptography.MD5CryptoServiceProvider();
				if (useSource1)
				{
					byte[] array = md5.ComputeHash(System.Text.Encoding.Unicode.GetBytes(GetFingerprintSource1()));
					result = array[3].ToString(Resources.KeyChecker.ReadDecryptedString(1656));
					result = result + array[11].ToString(Resources.KeyChecker.ReadDecryptedString(1664)) + Resources.KeyChecker.ReadDecryptedString(1672);
				}
				else
				{
					// With source 1 disabled, a fixed decrypted string starts the result.
					result = Resources.KeyChecker.ReadDecryptedString(1678);
				}
				if (useSource2)
				{
					byte[] array2 = md5.ComputeHash(System.Text.Encoding.Unicode.GetBytes(GetFingerprintSource2()));
					result += array2[3].ToString(Resources.KeyChecker.ReadDecryptedString(1692));
					result = result + array2[11].ToString(Resources.KeyChecker.ReadDecryptedString(1700)) + Resources.KeyChecker.ReadDecryptedString(1708);
				}
				else
				{
					// A disabled slot is derived from the MD5 of the text built so far, so it
					// still depends on the earlier slots. Each slot uses different byte positions
					// (6/7, 15/7, 2/14, 1/9, 6/8).
					byte[] array3 = md5.ComputeHash(System.Text.Encoding.Unicode.GetBytes(result));
					result += array3[6].ToString(Resources.KeyChecker.ReadDecryptedString(1714));
					result = result + array3[7].ToString(Resources.KeyChecker.ReadDecryptedString(1722)) + Resources.KeyChecker.ReadDecryptedString(1730);
				}
				if (useSource3)
				{
					byte[] array4 = md5.ComputeHash(System.Text.Encoding.Unicode.GetBytes(GetFingerprintSource3()));
					result += array4[3].ToString(Resources.KeyChecker.ReadDecryptedString(1736));
					result = result + array4[11].ToString(Resources.KeyChecker.ReadDecryptedString(1744)) + Resources.KeyChecker.ReadDecryptedString(1752);
				}
				else
				{
					byte[] array5 = md5.ComputeHash(System.Text.Encoding.Unicode.GetBytes(result));
					result += array5[15].ToString(Resources.KeyChecker.ReadDecryptedString(1758));
					result = result + array5[7].ToString(Resources.KeyChecker.ReadDecryptedString(1766)) + Resources.KeyChecker.ReadDecryptedString(1774);
				}
				if (useSource4)
				{
					byte[] array6 = md5.ComputeHash(System.Text.Encoding.Unicode.GetBytes(GetFingerprintSource4()));
					result += array6[3].ToString(Resources.KeyChecker.ReadDecryptedString(1780));
					result = result + array6[11].ToString(Resources.KeyChecker.ReadDecryptedString(1788)) + Resources.KeyChecker.ReadDecryptedString(1796);
				}
				else
				{
					byte[] array7 = md5.ComputeHash(System.Text.Encoding.Unicode.GetBytes(result));
					result += array7[2].ToString(Resources.KeyChecker.ReadDecryptedString(1802));
					result = result + array7[14].ToString(Resources.KeyChecker.ReadDecryptedString(1810)) + Resources.KeyChecker.ReadDecryptedString(1818);
				}
				if (useSource5)
				{
					byte[] array8 = md5.ComputeHash(System.Text.Encoding.Unicode.GetBytes(GetFingerprintSource5()));
					result += array8[3].ToString(Resources.KeyChecker.ReadDecryptedString(1824));
					result = result + array8[11].ToString(Resources.KeyChecker.ReadDecryptedString(1832)) + Resources.KeyChecker.ReadDecryptedString(1840);
				}
				else
				{
					byte[] array9 = md5.ComputeHash(System.Text.Encoding.Unicode.GetBytes(result));
					result += array9[1].ToString(Resources.KeyChecker.ReadDecryptedString(1846));
					result = result + array9[9].ToString(Resources.KeyChecker.ReadDecryptedString(1854)) + Resources.KeyChecker.ReadDecryptedString(1862);
				}
				if (useSource6)
				{
					byte[] array10 = md5.ComputeHash(System.Text.Encoding.Unicode.GetBytes(GetFingerprintSource6()));
					result += array10[3].ToString(Resources.KeyChecker.ReadDecryptedString(1868));
					// The last group gets no trailing separator.
					result += array10[11].ToString(Resources.KeyChecker.ReadDecryptedString(1876));
				}
				else
				{
					byte[] array11 = md5.ComputeHash(System.Text.Encoding.Unicode.GetBytes(result));
					result += array11[6].ToString(Resources.KeyChecker.ReadDecryptedString(1884));
					result += array11[8].ToString(Resources.KeyChecker.ReadDecryptedString(1892));
				}
				return result;
			}
		}

		internal static string GetFingerprintMode()
		{
			return Resources.KeyChecker.ReadDecryptedString(1900);
		}

		internal static string GetFingerprint(bool useSource2, bool useSource3, bool useSource4, bool useSource5, bool useSource1, bool useSource6)
		{
			// Selects BuildFingerprint when the mode string equals a second decrypted value, and
			// BuildFingerprintAlternate otherwise; the mode string is a constant, so the choice is
			// the same on every call.
			if (GetFingerprintMode() == Resources.KeyChecker.ReadDecryptedString(1908))
			{
				return BuildFingerprint(useSource2, useSource3, useSource4, useSource5, useSource1, useSource6);
			}
			return BuildFingerprintAlternate(useSource2, useSource3, useSource4, useSource5, useSource1, useSource6);
		}
	}
}
