namespace Licensing {
	internal partial class ActivationLicenseProvider : global::System.ComponentModel.LicenseProvider {
	
		/// <summary>
		/// Target of the asynchronous delegate. It runs the same resolution as GetLicense, but
		/// under SyncRoot.
		/// </summary>
		private global::System.ComponentModel.License GetLicenseLocked(global::System.ComponentModel.LicenseContext context, global::System.Type type, global::System.Object instance, bool allowExceptions) {
			global::System.ComponentModel.License license = null;
			lock(SyncRoot) {
				license = this.ResolveLicense(context, type, instance, allowExceptions, (bool)false, (bool)false, (bool)false, "", "", null, (bool)false, (bool)false, (bool)false);
			}
			return license;
		}
	
		private static int GetExpectedToken() {
			return expectedToken;
		}
	
		/// <summary>
		/// Completion callback for the asynchronous GetLicenseLocked call.
		/// </summary>
		private void OnLicenseCompleted(global::System.IAsyncResult result) {
			global::System.Runtime.Remoting.Messaging.AsyncResult asyncResult = (global::System.Runtime.Remoting.Messaging.AsyncResult)result;
			ActivationLicenseProvider.LicenseDelegate licenseDelegate = (ActivationLicenseProvider.LicenseDelegate)asyncResult.AsyncDelegate;
			lock(SyncRoot) {
				// EndInvoke completes the delegate call and rethrows anything GetLicenseLocked
				// threw, before the flag is cleared.
				licenseDelegate.EndInvoke(result);
				licenseRequested = false;
				Runtime.LicenseRegistry.InvokeMarkedMethods();
			}
		}
	
		/// <summary>
		/// licenseRequested stops nested requests: while one is in progress, callers get an
		/// UnlicensedLicense.
		/// </summary>
		public override global::System.ComponentModel.License GetLicense(global::System.ComponentModel.LicenseContext context, global::System.Type type, global::System.Object instance, bool allowExceptions) {
			Runtime.LicenseRegistry.licenseRevoked = true;
			if(licenseRequested) {
				return new ActivationLicenseProvider.UnlicensedLicense(this, "");
			}
			licenseRequested = true;
			ActivationLicenseProvider.LicenseDelegate licenseDelegate;
			if(GetExpectedToken() != expectedToken) {
				licenseDelegate = new ActivationLicenseProvider.LicenseDelegate(this.GetLicenseLocked);
				licenseDelegate.BeginInvoke(context, type, instance, allowExceptions, new global::System.AsyncCallback(this.OnLicenseCompleted), null);
				return new ActivationLicenseProvider.UnlicensedLicense(this, "");
			}
			// The synchronous path clears the flag and runs the marked methods only after
			// ResolveLicense returns.
			global::System.ComponentModel.License license = this.ResolveLicense(context, type, instance, allowExceptions, (bool)false, (bool)false, (bool)false, "", "", null, (bool)false, (bool)false, (bool)false);
			licenseRequested = false;
			Runtime.LicenseRegistry.InvokeMarkedMethods();
			return license;
		}
	
		internal static void EnsureStaticInitialized() {
			// The flag is set before the work, so a nested call made during ResolveLicense returns
			// at once.
			if(!staticInitialized) {
				staticInitialized = true;
				lock(SyncRoot) {
					new ActivationLicenseProvider().ResolveLicense(null, typeof(ActivationLicenseProvider), true, (bool)true, (bool)false, (bool)false, (bool)false, "", "", null, (bool)false, (bool)false, (bool)false);
					Runtime.LicenseRegistry.InvokeMarkedMethods();
				}
			}
		}
	
		internal static global::System.String GetLicenseFileName(global::System.String name) {
			global::System.String directory = GetAssemblyDirectory(global::System.ComponentModel.LicenseManager.CurrentContext);
			return global::System.String.Format(StringResources.KeyVerifier.GetString(0), directory, typeof(ILLicenseModule).Assembly.GetName().Name + StringResources.KeyVerifier.GetString(26) + name);
		}
	
		internal static global::System.String GetTempLicensePath(global::System.String name) {
			return global::System.String.Format(StringResources.KeyVerifier.GetString(32), global::System.IO.Path.GetTempPath(), typeof(ILLicenseModule).Assembly.GetName().Name + StringResources.KeyVerifier.GetString(58) + name);
		}
	
		/// <summary>
		/// Null or empty text gives an empty string. Encoding.Default is the machine's ANSI code
		/// page, so non-ASCII text can hash differently on machines set up differently.
		/// BitConverter.ToString yields uppercase hex pairs separated by hyphens.
		/// </summary>
		internal static global::System.String ComputeMd5Hex(global::System.String text) {
			if(text == null || text.Length == 0) {
				return global::System.String.Empty;
			}
			global::System.Security.Cryptography.MD5 md5 = new global::System.Security.Cryptography.MD5CryptoServiceProvider();
			byte[] bytes = global::System.Text.Encoding.Default.GetBytes(text);
			byte[] hash = md5.ComputeHash(bytes);
			return global::System.BitConverter.ToString(hash).Replace(StringResources.KeyVerifier.GetString(64), "");
		}
	
		/// <summary>
		/// A design-time context can locate the assembly through ITypeResolutionService. Otherwise
		/// the CodeBase is used, and when it lacks the expected prefix, the module path is used
		/// instead.
		/// </summary>
		internal static global::System.String GetAssemblyDirectory(global::System.ComponentModel.LicenseContext context) {
			string path = null;
			if(context != null) {
				global::System.ComponentModel.Design.ITypeResolutionService resolver = (global::System.ComponentModel.Design.ITypeResolutionService)context.GetService(typeof(global::System.ComponentModel.Design.ITypeResolutionService));
				if(resolver != null) {
					path = global::System.IO.Path.GetDirectoryName(resolver.GetPathOfAssembly(typeof(ILLicenseModule).Assembly.GetName()));
				}
			}
			if(path != null) {
				return path;
			}
			path = typeof(ILLicenseModule).Assembly.CodeBase;
			if(path.StartsWith(StringResources.KeyVerifier.GetString(70))) {
				path = path.Replace(StringResources.KeyVerifier.GetString(90), "");
			}
			else {
				path = typeof(ILLicenseModule).Module.FullyQualifiedName;
			}
			return global::System.IO.Path.GetDirectoryName(path);
		}
	
		internal void SeedRandom(int seed) {
			// Only the first state word comes from the seed and the other three are fixed, so
			// equal seeds replay equal sequences.
			this.rngStateA = (uint)seed;
			this.rngStateB = seedA;
			this.rngStateC = seedB;
			this.rngStateD = seedC;
		}
	
		internal int NextInt() {
			// One xorshift128 step with shifts 11, 8 and 19. The result keeps 31 bits, and
			// int.MaxValue is rejected and redrawn, so values lie in 0..int.MaxValue-1.
			uint t = this.rngStateA ^ this.rngStateA << 11;
			this.rngStateA = this.rngStateB;
			this.rngStateB = this.rngStateC;
			this.rngStateC = this.rngStateD;
			this.rngStateD = this.rngStateD ^ this.rngStateD >> 19 ^ (t ^ t >> 8);
			uint result = this.rngStateD & 2147483647u;
			if(result == 2147483647u) {
				return this.NextInt();
			}
			return (int)result;
		}
	
		internal int NextIntBelow(int upperBound) {
			if(upperBound < 0) {
				throw new global::System.Exception(StringResources.KeyVerifier.GetString(110) + upperBound.ToString() + StringResources.KeyVerifier.GetString(136));
			}
			uint t = this.rngStateA ^ this.rngStateA << 11;
			this.rngStateA = this.rngStateB;
			this.rngStateB = this.rngStateC;
			this.rngStateC = this.rngStateD;
			// 4.656612873077393E-10 is 1/2^31, so the 31-bit value maps into [0,1) before scaling.
			// A value of 2^30 with upperBound 10 gives 5. An upperBound of 0 always gives 0.
			return (int)(4.656612873077393E-10 * (double)((int)(this.rngStateD = (this.rngStateD ^ this.rngStateD >> 19 ^ (t ^ t >> 8))) & 2147483647u) * (double)upperBound);
		}
	
		internal int NextIntInRange(int minValue, int maxValue) {
			int value = this.NextIntInRangeCore(minValue, maxValue);
			// Any core result outside [minValue, maxValue] is replaced by maxValue.
			if(value < minValue || value > maxValue) {
				return maxValue;
			}
			return value;
		}
	
		private int NextIntInRangeCore(int minValue, int maxValue) {
			if(minValue > maxValue) {
				throw new global::System.Exception(StringResources.KeyVerifier.GetString(188));
			}
			uint t = this.rngStateA ^ this.rngStateA << 11;
			this.rngStateA = this.rngStateB;
			this.rngStateB = this.rngStateC;
			this.rngStateC = this.rngStateD;
			int range = maxValue - minValue;
			// A negative range means maxValue - minValue overflowed, e.g. -2e9 to 2e9. The full
			// 32-bit value is then scaled by 1/2^32 over the difference taken as long.
			if(range < 0) {
				return minValue + (int)(2.3283064365386963E-10 * (double)(this.rngStateD = (this.rngStateD ^ this.rngStateD >> 19 ^ (t ^ t >> 8))) * (double)((long)maxValue - (long)minValue));
			}
			return minValue + (int)(4.656612873077393E-10 * (double)((int)(this.rngStateD = (this.rngStateD ^ this.rngStateD >> 19 ^ (t ^ t >> 8))) & 2147483647u) * (double)range);
		}
	
		internal double NextDouble() {
			uint t = this.rngStateA ^ this.rngStateA << 11;
			this.rngStateA = this.rngStateB;
			this.rngStateB = this.rngStateC;
			this.rngStateC = this.rngStateD;
			return 4.656612873077393E-10 * (double)((int)(this.rngStateD = (this.rngStateD ^ this.rngStateD >> 19 ^ (t ^ t >> 8))) & 2147483647u);
		}
	
		/// <summary>
		/// The state is worked on in locals and written back at the end, so later draws continue
		/// the same sequence. Each step yields four bytes, low byte first. A 10-byte buffer takes
		/// two full words plus two bytes of a third, and the rest of that word is dropped. An empty
		/// buffer leaves the state unchanged.
		/// </summary>
		internal void FillRandomBytes(byte[] buffer) {
			uint x = this.rngStateA;
			uint y = this.rngStateB;
			uint z = this.rngStateC;
			uint w = this.rngStateD;
			int index = 0;
			uint t;
			int limit = buffer.Length - 3;
			while(index < limit) {
				t = x ^ x << 11;
				x = y;
				y = z;
				z = w;
				w = (w ^ w >> 19 ^ (t ^ t >> 8));
				buffer[index++] = (byte)w;
				buffer[index++] = (byte)(w >> 8);
				buffer[index++] = (byte)(w >> 16);
				buffer[index++] = (byte)(w >> 24);
			}
			if(index < buffer.Length) {
				t = x ^ x << 11;
				x = y;
				y = z;
				z = w;
				w = (w ^ w >> 19 ^ (t ^ t >> 8));
				buffer[index++] = (byte)w;
				if(index < buffer.Length) {
					buffer[index++] = (byte)(w >> 8);
					if(index < buffer.Length) {
						buffer[index++] = (byte)(w >> 16);
						if(index < buffer.Length) {
							buffer[index] = (byte)(w >> 24);
						}
					}
				}
			}
			this.rngStateA = x;
			this.rngStateB = y;
			this.rngStateC = z;
			this.rngStateD = w;
		}
	
		internal uint NextUInt() {
			uint t = this.rngStateA ^ this.rngStateA << 11;
			this.rngStateA = this.rngStateB;
			this.rngStateB = this.rngStateC;
			this.rngStateC = this.rngStateD;
			return this.rngStateD = (this.rngStateD ^ this.rngStateD >> 19 ^ (t ^ t >> 8));
		}
	
		/// <summary>
		/// Unlike NextInt, this can return int.MaxValue.
		/// </summary>
		internal int NextPositiveInt() {
			uint t = this.rngStateA ^ this.rngStateA << 11;
			this.rngStateA = this.rngStateB;
			this.rngStateB = this.rngStateC;
			this.rngStateC = this.rngStateD;
			return (int)((this.rngStateD = (this.rngStateD ^ this.rngStateD >> 19 ^ (t ^ t >> 8))) & 2147483647u);
		}
	
		internal bool NextFlag() {
			// bitsRemaining is a one-bit mask that shifts right on every call. When it reaches 1,
			// a fresh 32-bit word is drawn and the mask restarts at GenericRead. A flag is true
			// when the masked bit is clear.
			if(this.bitsRemaining == 1u) {
				uint t = this.rngStateA ^ this.rngStateA << 11;
				this.rngStateA = this.rngStateB;
				this.rngStateB = this.rngStateC;
				this.rngStateC = this.rngStateD;
				this.bitBuffer = (this.rngStateD = (this.rngStateD ^ this.rngStateD >> 19 ^ (t ^ t >> 8)));
				this.bitsRemaining = GenericRead;
				return (this.bitBuffer & this.bitsRemaining) == 0u;
			}
			else {
				return (this.bitBuffer & (this.bitsRemaining = this.bitsRemaining >> 1)) == 0u;
			}
		}
	
		void NoOp() {
		}
	
		/// <summary>
		/// File time counts 100 ns units, so 10000000 is one second. Any reading within one second
		/// of the last one, in either direction, ends the process with exit code 1.
		/// </summary>
		private static void CheckClockTampering(global::System.Object sender, global::System.Timers.ElapsedEventArgs args) {
			if(global::System.Math.Abs(global::System.DateTime.Now.ToFileTimeUtc() - lastTimerTick.ToFileTimeUtc()) < 10000000L) {
				TerminateProcess(GetCurrentProcess(), 1);
			}
			lastTimerTick = global::System.DateTime.Now;
		}
	
		/// <summary>
		/// Returns false instead of throwing when either range runs past its array. A length of 0
		/// returns true.
		/// </summary>
		private static bool BytesEqualAt(byte[] first, byte[] second, int firstOffset, int secondOffset, int length) {
			if(firstOffset + length > first.Length || secondOffset + length > second.Length) {
				return false;
			}
			for(int i = 0; i < length; i++) {
				if(first[firstOffset + i] != second[secondOffset + i]) {
					return false;
				}
			}
			return true;
		}
	
		/// <summary>
		/// The reminder timer, first at 90 s and then every 30 s, and the disabled main window are
		/// set up before ShowMessage, so they are active while the message is open. The process
		/// ends with exit code 1 after the message returns.
		/// </summary>
		private static void HandleInvalidResponse(ActivationLicenseProvider.LicenseRecord record) {
			if(record.AllowPreview) {
				string message = record.LicenseKey;
				if(record.FocusWindow) {
					ActivationLicenseProvider.ExitWatchdog.ReminderTimer = new global::System.Threading.Timer(new ActivationLicenseProvider.ExitWatchdog().Remind, null, 90000, 30000);
					try {
						EnableWindow(global::System.Diagnostics.Process.GetCurrentProcess().MainWindowHandle, false);
					}
					catch {
					}
				}
				ShowMessage(message);
			}
			if(record.FocusWindow) {
				try{
					TerminateProcess(GetCurrentProcess(), 1);
				}catch{}
			}
		}
	
		/// <summary>
		/// Same sequence as HandleInvalidResponse, keyed on IsLegacy and showing the text in
		/// record.ProductKey.
		/// </summary>
		private static void HandleBlockedResponse(ActivationLicenseProvider.LicenseRecord record) {
			if(record.IsLegacy) {
				string message = record.ProductKey;
				if(record.FocusWindow) {
					ActivationLicenseProvider.ExitWatchdog.ReminderTimer = new global::System.Threading.Timer(new ActivationLicenseProvider.ExitWatchdog().Remind, null, 90000, 30000);
					try {
						EnableWindow(global::System.Diagnostics.Process.GetCurrentProcess().MainWindowHandle, false);
					}
					catch {
					}
				}
				ShowMessage(message);
			}
			if(record.FocusWindow) {
				try{
					TerminateProcess(GetCurrentProcess(), 1);
				}catch{}
			}
		}
	
		/// <summary>
		/// Sends a request bearing a fresh nonce and the fingerprint. A verified, matching reply
		/// starts the heartbeat and returns true. Every other outcome sets action to Blocked or
		/// Invalid, runs the matching handler and returns false.
		/// </summary>
		private static bool ValidateServerLicense(byte[] key, byte[] iv, byte[] payload, ActivationLicenseProvider.LicenseRecord serverRecord, ActivationLicenseProvider.LicenseRecord responseRecord, ref Subscriptions.LicenseAction action) {
			try {
				global::System.Security.Cryptography.RandomNumberGenerator rng = global::System.Security.Cryptography.RandomNumberGenerator.Create();
				byte[] nonce = new byte[8];
				rng.GetBytes(nonce);
				// The numeric form of the nonce is handed to the heartbeat along with the
				// fingerprint.
				ulong nonceValue = global::System.BitConverter.ToUInt64(nonce, 0);
				byte[] fingerprint = global::System.Text.Encoding.Unicode.GetBytes(ComputeLicenseKey(true, true, true, true, true, true));
				byte[] payloadLength = global::System.BitConverter.GetBytes(payload.Length);
				// Request layout: byte 0 is 0, bytes 1–8 hold the nonce, byte 9 the fingerprint
				// length, bytes 10–13 the payload length as a little-endian Int32, the fingerprint
				// starts at 14 and the payload follows it. A 29-character key is 58 UTF-16 bytes,
				// so a 100-byte payload gives a 172-byte request.
				byte[] request = new byte[14 + fingerprint.Length + payload.Length];
				request[0] = 0;
				global::System.Array.Copy(nonce, 0, request, 1, 8);
				// Convert.ToByte throws OverflowException for a fingerprint over 255 bytes; the
				// outer catch then reports the licence as Invalid.
				request[9] = global::System.Convert.ToByte(fingerprint.Length);
				global::System.Array.Copy(payloadLength, 0, request, 10, 4);
				global::System.Array.Copy(fingerprint, 0, request, 14, fingerprint.Length);
				global::System.Array.Copy(payload, 0, request, 14 + fingerprint.Length, payload.Length);
				ActivationLicenseProvider.ActivationProxy proxy = new ActivationLicenseProvider.ActivationProxy(serverRecord.ProductCode);
				byte[] response = proxy.ActivateRaw(request);
				// A first byte of 1 means blocked. The null and length guards come first because
				// this test runs before the empty-response check.
				if(response != null && response.Length > 0 && response[0] == 1) {
					action = Subscriptions.LicenseAction.Blocked;
					HandleBlockedResponse(responseRecord);
					return false;
				}
				if(response == null || response.Length == 0) {
					action = Subscriptions.LicenseAction.Invalid;
					HandleInvalidResponse(responseRecord);
					return false;
				}
				byte[] decrypted = new byte[0];
				global::System.Security.Cryptography.RijndaelManaged cipher = new global::System.Security.Cryptography.RijndaelManaged();
				cipher.Mode = global::System.Security.Cryptography.CipherMode.CBC;
				global::System.Security.Cryptography.ICryptoTransform decryptor = cipher.CreateDecryptor(key, iv);
				global::System.IO.MemoryStream output = new global::System.IO.MemoryStream();
				global::System.Security.Cryptography.CryptoStream cryptoStream = new global::System.Security.Cryptography.CryptoStream(output, decryptor, global::System.Security.Cryptography.CryptoStreamMode.Write);
				cryptoStream.Write(response, 0, response.Length);
				// FlushFinalBlock throws when the padding does not match the key and IV, and the
				// outer catch turns that into Invalid.
				cryptoStream.FlushFinalBlock();
				decrypted = output.ToArray();
				output.Close();
				cryptoStream.Close();
				// The decrypted blob is an Int32 signature length, the signature, then the body. A
				// 200-byte blob with a 128-byte signature leaves a 68-byte body.
				if(responseRecord.VerifyBlob(decrypted)) {
					global::System.IO.MemoryStream input = new global::System.IO.MemoryStream(decrypted);
					global::System.IO.BinaryReader reader = new global::System.IO.BinaryReader(input);
					input.Position = 0L;
					byte[] signature = reader.ReadBytes((int) reader.ReadInt32());
					byte[] body = reader.ReadBytes((int)(input.Length - 4L - signature.Length));
					reader.Close();
					// Body byte 0 is a status and 0 means accepted. Bytes 1–8 must echo this
					// request's nonce, 9–24 are the session Guid, 25–28 the session value and
					// 29–32 the interval in seconds. A body shorter than 33 bytes makes the copy
					// or BitConverter throw, which ends as Invalid.
					if(body.Length > 0 && body[0] == 0) {
						// A reply that does not carry the nonce sent in this request is treated as
						// Invalid, so it cannot be reused from an earlier exchange.
						if(BytesEqualAt(nonce, body, 0, 1, 8)) {
							byte[] sessionBytes = new byte[16];
							global::System.Array.Copy(body, 9, sessionBytes, 0, 16);
							global::System.Guid sessionId = new global::System.Guid(sessionBytes);
							int sessionValue = global::System.BitConverter.ToInt32(body, 25);
							int interval = global::System.BitConverter.ToInt32(body, 29);
							// Only one heartbeat is referenced by Instance, so the previous one is
							// stopped before being replaced.
							if(ActivationLicenseProvider.LicenseHeartbeat.Instance != null) {
								ActivationLicenseProvider.LicenseHeartbeat.Instance.Stop();
							}
							ActivationLicenseProvider.LicenseHeartbeat.Instance = new ActivationLicenseProvider.LicenseHeartbeat(nonceValue, fingerprint, sessionId, sessionValue, serverRecord.ProductCode, interval, responseRecord);
							// The interval is in seconds and serves as both first delay and
							// period, so 300 gives 300000 ms.
							ActivationLicenseProvider.LicenseHeartbeat.Instance.validationTimer = new global::System.Threading.Timer(ActivationLicenseProvider.LicenseHeartbeat.Instance.ValidateWithServer, null, interval * 1000, interval * 1000);
							return true;
						}
						action = Subscriptions.LicenseAction.Invalid;
						HandleInvalidResponse(responseRecord);
						return false;
					}
					action = Subscriptions.LicenseAction.Blocked;
					HandleBlockedResponse(responseRecord);
					return false;
				}
				action = Subscriptions.LicenseAction.Invalid;
				HandleInvalidResponse(responseRecord);
				return false;
			}
			catch {
				action = Subscriptions.LicenseAction.Invalid;
				HandleInvalidResponse(responseRecord);
				return false;
			}
		}
	
		/// <summary>
		/// The key must be 29 characters, read as six 4-character groups at offsets 0, 5, 10, 15,
		/// 20 and 25. A group is compared only when its flag is set. record.ProductName must be at
		/// least 29 characters or Substring throws.
		/// </summary>
		private static bool VerifyLicenseKey(int allowedMismatches, ActivationLicenseProvider.LicenseRecord record) {
			string key = ComputeLicenseKey(record.AllowOffline, record.IsCommercial, record.ShowNag, record.ShowBanner, record.CheckOnStart, record.RequireOnline);
			if(key.Length == 29) {
				int mismatches = 0;
				// The flag order matches the fingerprint segments: CheckOnStart goes to the
				// composite segment, AllowOffline to serial, IsCommercial to MAC, ShowNag to
				// combined IDs, ShowBanner to device and RequireOnline to UUID.
				if(record.CheckOnStart && record.ProductName.Substring(0, 4) != key.Substring(0, 4)) {
					mismatches++;
				}
				if(record.AllowOffline && record.ProductName.Substring(5, 4) != key.Substring(5, 4)) {
					mismatches++;
				}
				if(record.IsCommercial && record.ProductName.Substring(10, 4) != key.Substring(10, 4)) {
					mismatches++;
				}
				if(record.ShowNag && record.ProductName.Substring(15, 4) != key.Substring(15, 4)) {
					mismatches++;
				}
				if(record.ShowBanner && record.ProductName.Substring(20, 4) != key.Substring(20, 4)) {
					mismatches++;
				}
				if(record.RequireOnline && record.ProductName.Substring(25, 4) != key.Substring(25, 4)) {
					mismatches++;
				}
				// When the mismatches exceed MaxUsers, the key is recomputed by the other
				// fingerprint methods in turn. If a recomputed key is not 29 characters, the
				// earlier count stands.
				if(record.MaxUsers - mismatches < 0) {
					key = ComputeHardwareFingerprintAlt(record.AllowOffline, record.IsCommercial, record.ShowNag, record.ShowBanner, record.CheckOnStart, record.RequireOnline);
					if(key.Length == 29) {
						mismatches = 0;
						if(record.CheckOnStart && record.ProductName.Substring(0, 4) != key.Substring(0, 4)) {
							mismatches++;
						}
						if(record.AllowOffline && record.ProductName.Substring(5, 4) != key.Substring(5, 4)) {
							mismatches++;
						}
						if(record.IsCommercial && record.ProductName.Substring(10, 4) != key.Substring(10, 4)) {
							mismatches++;
						}
						if(record.ShowNag && record.ProductName.Substring(15, 4) != key.Substring(15, 4)) {
							mismatches++;
						}
						if(record.ShowBanner && record.ProductName.Substring(20, 4) != key.Substring(20, 4)) {
							mismatches++;
						}
						if(record.RequireOnline && record.ProductName.Substring(25, 4) != key.Substring(25, 4)) {
							mismatches++;
						}
					}
					if(record.MaxUsers - mismatches < 0) {
						key = ComputeHardwareFingerprint(record.AllowOffline, record.IsCommercial, record.ShowNag, record.ShowBanner, record.CheckOnStart, record.RequireOnline);
						if(key.Length == 29) {
							mismatches = 0;
							if(record.CheckOnStart && record.ProductName.Substring(0, 4) != key.Substring(0, 4)) {
								mismatches++;
							}
							if(record.AllowOffline && record.ProductName.Substring(5, 4) != key.Substring(5, 4)) {
								mismatches++;
							}
							if(record.IsCommercial && record.ProductName.Substring(10, 4) != key.Substring(10, 4)) {
								mismatches++;
							}
							if(record.ShowNag && record.ProductName.Substring(15, 4) != key.Substring(15, 4)) {
								mismatches++;
							}
							if(record.ShowBanner && record.ProductName.Substring(20, 4) != key.Substring(20, 4)) {
								mismatches++;
							}
							if(record.RequireOnline && record.ProductName.Substring(25, 4) != key.Substring(25, 4)) {
								mismatches++;
							}
						}
					}
				}
				// The last count is what is judged. With allowedMismatches 1, two differing groups
				// fail.
				if(allowedMismatches - mismatches < 0) {
					return false;
				}
			}
			else {
				return false;
			}
			return true;
		}
	
		/// <summary>
		/// A missing attribute makes index [0] throw, which yields "". Types not listed also yield
		/// "". AssemblyName is accepted as a key although it is not an attribute.
		/// </summary>
		private string GetAssemblyAttributeValue(global::System.Reflection.Assembly assembly, global::System.Type attributeType) {
			try {
				if(attributeType == typeof(global::System.Reflection.AssemblyCompanyAttribute)) {
					global::System.Reflection.AssemblyCompanyAttribute company = (global::System.Reflection.AssemblyCompanyAttribute)assembly.GetCustomAttributes(attributeType, false)[0];
					return company.Company.ToString();
				}
				if(attributeType == typeof(global::System.Reflection.AssemblyCopyrightAttribute)) {
					global::System.Reflection.AssemblyCopyrightAttribute copyright = (global::System.Reflection.AssemblyCopyrightAttribute)assembly.GetCustomAttributes(attributeType, false)[0];
					return copyright.Copyright.ToString();
				}
				if(attributeType == typeof(global::System.Reflection.AssemblyDescriptionAttribute)) {
					global::System.Reflection.AssemblyDescriptionAttribute description = (global::System.Reflection.AssemblyDescriptionAttribute)assembly.GetCustomAttributes(attributeType, false)[0];
					return description.Description.ToString();
				}
				if(attributeType == typeof(global::System.Reflection.AssemblyProductAttribute)) {
					global::System.Reflection.AssemblyProductAttribute product = (global::System.Reflection.AssemblyProductAttribute)assembly.GetCustomAttributes(attributeType, false)[0];
					return product.Product.ToString();
				}
				if(attributeType == typeof(global::System.Reflection.AssemblyTitleAttribute)) {
					global::System.Reflection.AssemblyTitleAttribute title = (global::System.Reflection.AssemblyTitleAttribute)assembly.GetCustomAttributes(attributeType, false)[0];
					return title.Title.ToString();
				}
				if(attributeType == typeof(global::System.Reflection.AssemblyTrademarkAttribute)) {
					global::System.Reflection.AssemblyTrademarkAttribute trademark = (global::System.Reflection.AssemblyTrademarkAttribute)assembly.GetCustomAttributes(attributeType, false)[0];
					return trademark.Trademark.ToString();
				}
				if(attributeType == typeof(global::System.Reflection.AssemblyVersionAttribute)) {
					global::System.Version version = assembly.GetName().Version;
					return version.ToString().Replace(StringResources.KeyVerifier.GetString(1454), "").Replace(StringResources.KeyVerifier.GetString(1462), "");
				}
				if(attributeType == typeof(global::System.Reflection.AssemblyName)) {
					return assembly.GetName().Name;
				}
			}
			catch {
				return "";
			}
			return "";
		}
	
		/// <summary>
		/// Checks every loaded assembly and returns true on the first match. Assemblies lacking the
		/// attribute throw and are skipped.
		/// </summary>
		private bool HasAssemblyAttributeValue(global::System.Type attributeType, string value) {
			global::System.Reflection.Assembly[] assemblies = global::System.AppDomain.CurrentDomain.GetAssemblies();
			for(int i = 0; i < assemblies.Length; i++) {
				global::System.Reflection.Assembly assembly = assemblies[i];
				try {
					if(attributeType == typeof(global::System.Reflection.AssemblyCompanyAttribute)) {
						global::System.Reflection.AssemblyCompanyAttribute company = (global::System.Reflection.AssemblyCompanyAttribute)assembly.GetCustomAttributes(attributeType, false)[0];
						if(company.Company.ToString() == value) {
							return true;
						}
					}
					if(attributeType == typeof(global::System.Reflection.AssemblyCopyrightAttribute)) {
						global::System.Reflection.AssemblyCopyrightAttribute copyright = (global::System.Reflection.AssemblyCopyrightAttribute)assembly.GetCustomAttributes(attributeType, false)[0];
						if(copyright.Copyright.ToString() == value) {
							return true;
						}
					}
					if(attributeType == typeof(global::System.Reflection.AssemblyDescriptionAttribute)) {
						global::System.Reflection.AssemblyDescriptionAttribute description = (global::System.Reflection.AssemblyDescriptionAttribute)assembly.GetCustomAttributes(attributeType, false)[0];
						if(description.Description.ToString() == value) {
							return true;
						}
					}
					if(attributeType == typeof(global::System.Reflection.AssemblyProductAttribute)) {
						global::System.Reflection.AssemblyProductAttribute product = (global::System.Reflection.AssemblyProductAttribute)assembly.GetCustomAttributes(attributeType, false)[0];
						if(product.Product.ToString() == value) {
							return true;
						}
					}
					if(attributeType == typeof(global::System.Reflection.AssemblyTitleAttribute)) {
						global::System.Reflection.AssemblyTitleAttribute title = (global::System.Reflection.AssemblyTitleAttribute)assembly.GetCustomAttributes(attributeType, false)[0];
						if(title.Title.ToString() == value) {
							return true;
						}
					}
					if(attributeType == typeof(global::System.Reflection.AssemblyTrademarkAttribute)) {
						global::System.Reflection.AssemblyTrademarkAttribute trademark = (global::System.Reflection.AssemblyTrademarkAttribute)assembly.GetCustomAttributes(attributeType, false)[0];
						if(trademark.Trademark.ToString() == value) {
							return true;
						}
					}
					if(attributeType == typeof(global::System.Reflection.AssemblyVersionAttribute)) {
						global::System.Version version = assembly.GetName().Version;
						if(version.ToString().Replace(StringResources.KeyVerifier.GetString(1468), "").Replace(StringResources.KeyVerifier.GetString(1476), "") == value.Replace(StringResources.KeyVerifier.GetString(1482), "").Replace(StringResources.KeyVerifier.GetString(1490), "")) {
							return true;
						}
					}
					if(attributeType == typeof(global::System.Reflection.AssemblyName)) {
						if(assembly.GetName().Name.ToString() == value) {
							return true;
						}
					}
				}
				catch {
				}
			}
			return false;
		}
	
		internal static bool IsLicenseBypassed() {
			return false;
		}
	
		/// <summary>
		/// First tries a static method on the first type in this assembly whose attribute has that
		/// full name. The name is compared as text, so the attribute type need not be referenced.
		/// Failing that, a MessageBox is used and then the log. No exception leaves this method.
		/// </summary>
		internal static void ShowMessage(string message) {
			try {
				try {
					global::System.Type[] types = typeof(ActivationLicenseProvider).Assembly.GetTypes();
					for(int i = 0; i < types.Length; i++) {
						object[] attribs = types[i].GetCustomAttributes(false);
						foreach(object o in attribs) {
							if(o.GetType().FullName == "ClassAttributes.SingleUseAttribute") {
								types[i].InvokeMember(StringResources.KeyVerifier.GetString(1496), global::System.Reflection.BindingFlags.InvokeMethod, null, null, new object[] {message});
								return;
							}
						}
					}
				} catch {
				}
				try {
					global::System.Windows.Forms.MessageBox.Show(message);
				} catch {
					WriteLog(StringResources.KeyVerifier.GetString(1522) + message + StringResources.KeyVerifier.GetString(1602));
				}
			} catch {
			}
		}
	
		internal static void WriteLog(string text) {
		}
	
		/// <summary>
		/// Cached after the first success. A failure returns "" and leaves the cache empty, so the
		/// next call tries again.
		/// </summary>
		private static string GetApplicationPath() {
			try {
				if(cachedAppPath == null) {
					global::System.Reflection.Assembly entryAssembly = global::System.Reflection.Assembly.GetEntryAssembly();
					if(entryAssembly == null) {
						try {
							// Without an entry assembly, GetModuleFileName with a zero handle
							// gives the current process's executable. The buffer holds 260
							// characters.
							global::System.Text.StringBuilder builder = new global::System.Text.StringBuilder(260);
							GetModuleFileName(global::System.IntPtr.Zero, builder, builder.Capacity);
							cachedAppPath = global::System.IO.Path.GetFullPath(builder.ToString());
						}
						catch {
							string codeBase = entryAssembly.EscapedCodeBase;
							global::System.Uri uri = new global::System.Uri(codeBase);
							if(uri.Scheme == StringResources.KeyVerifier.GetString(1632)) {
								cachedAppPath = UriToLocalPath(codeBase);
							}
							else {
								cachedAppPath = uri.ToString();
							}
						}
					}
					else {
						string codeBase = entryAssembly.EscapedCodeBase;
						global::System.Uri uri = new global::System.Uri(codeBase);
						if(uri.Scheme == StringResources.KeyVerifier.GetString(1644)) {
							cachedAppPath = UriToLocalPath(codeBase);
						}
						else {
							// Non-file schemes keep the whole URI text.
							cachedAppPath = uri.ToString();
						}
					}
				}
				return cachedAppPath;
			}
			catch {
				return "";
			}
		}
	
		internal static string UriToLocalPath(string path) {
			global::System.Uri uri = new global::System.Uri(path);
			// A '#' in a file path is parsed as a fragment and left out of LocalPath, so it is
			// added back.
			return uri.LocalPath + uri.Fragment;
		}
	
		/// <summary>
		/// Builds six segments, each from bytes 3 and 11 of the MD5 of one hardware string. A
		/// disabled source is replaced by a hash of the text built so far, at other byte positions,
		/// so every segment still depends on the ones before it. The last segment gets no trailing
		/// separator.
		/// </summary>
		internal static string ComputeHardwareFingerprint(bool useSerial, bool useMac, bool useCombinedIds, bool useDevice, bool useComposite, bool useUuid) {
			// HashSyncRoot serializes this method with ComputeHardwareFingerprintAlt.
			lock(HashSyncRoot) {
				string result = "";
				global::System.Security.Cryptography.MD5 md5 = new global::System.Security.Cryptography.MD5CryptoServiceProvider();
				if(useComposite) {
					byte[] compositeHash = md5.ComputeHash(global::System.Text.Encoding.Unicode.GetBytes(GetWmiCompositeId()));
					result = compositeHash[3].ToString(StringResources.KeyVerifier.GetString(1656));
					result += compositeHash[11].ToString(StringResources.KeyVerifier.GetString(1664)) + StringResources.KeyVerifier.GetString(1672);
				}
				else {
					// With the composite source off, the start is a fixed string, so the serial
					// filler hashes that string.
					result = StringResources.KeyVerifier.GetString(1678);
				}
				if(useSerial) {
					byte[] serialHash = md5.ComputeHash(global::System.Text.Encoding.Unicode.GetBytes(GetFirstWmiSerial()));
					result += serialHash[3].ToString(StringResources.KeyVerifier.GetString(1692));
					result += serialHash[11].ToString(StringResources.KeyVerifier.GetString(1700)) + StringResources.KeyVerifier.GetString(1708);
				}
				else {
					byte[] serialFillHash = md5.ComputeHash(global::System.Text.Encoding.Unicode.GetBytes(result));
					result += serialFillHash[6].ToString(StringResources.KeyVerifier.GetString(1714));
					result += serialFillHash[7].ToString(StringResources.KeyVerifier.GetString(1722)) + StringResources.KeyVerifier.GetString(1730);
				}
				if(useMac) {
					byte[] macHash = md5.ComputeHash(global::System.Text.Encoding.Unicode.GetBytes(GetMacFromWmi()));
					result += macHash[3].ToString(StringResources.KeyVerifier.GetString(1736));
					result += macHash[11].ToString(StringResources.KeyVerifier.GetString(1744)) + StringResources.KeyVerifier.GetString(1752);
				}
				else {
					byte[] macFillHash = md5.ComputeHash(global::System.Text.Encoding.Unicode.GetBytes(result));
					result += macFillHash[15].ToString(StringResources.KeyVerifier.GetString(1758));
					result += macFillHash[7].ToString(StringResources.KeyVerifier.GetString(1766)) + StringResources.KeyVerifier.GetString(1774);
				}
				if(useCombinedIds) {
					byte[] idsHash = md5.ComputeHash(global::System.Text.Encoding.Unicode.GetBytes(GetCombinedWmiIds()));
					result += idsHash[3].ToString(StringResources.KeyVerifier.GetString(1780));
					result += idsHash[11].ToString(StringResources.KeyVerifier.GetString(1788)) + StringResources.KeyVerifier.GetString(1796);
				}
				else {
					byte[] idsFillHash = md5.ComputeHash(global::System.Text.Encoding.Unicode.GetBytes(result));
					result += idsFillHash[2].ToString(StringResources.KeyVerifier.GetString(1802));
					result += idsFillHash[14].ToString(StringResources.KeyVerifier.GetString(1810)) + StringResources.KeyVerifier.GetString(1818);
				}
				if(useDevice) {
					byte[] deviceHash = md5.ComputeHash(global::System.Text.Encoding.Unicode.GetBytes(GetDiskDeviceId()));
					result += deviceHash[3].ToString(StringResources.KeyVerifier.GetString(1824));
					result += deviceHash[11].ToString(StringResources.KeyVerifier.GetString(1832)) + StringResources.KeyVerifier.GetString(1840);
				}
				else {
					byte[] deviceFillHash = md5.ComputeHash(global::System.Text.Encoding.Unicode.GetBytes(result));
					result += deviceFillHash[1].ToString(StringResources.KeyVerifier.GetString(1846));
					result += deviceFillHash[9].ToString(StringResources.KeyVerifier.GetString(1854)) + StringResources.KeyVerifier.GetString(1862);
				}
				if(useUuid) {
					byte[] uuidHash = md5.ComputeHash(global::System.Text.Encoding.Unicode.GetBytes(GetSystemUuid()));
					result += uuidHash[3].ToString(StringResources.KeyVerifier.GetString(1868));
					result += uuidHash[11].ToString(StringResources.KeyVerifier.GetString(1876));
				}
				else {
					byte[] uuidFillHash = md5.ComputeHash(global::System.Text.Encoding.Unicode.GetBytes(result));
					result += uuidFillHash[6].ToString(StringResources.KeyVerifier.GetString(1884));
					result += uuidFillHash[8].ToString(StringResources.KeyVerifier.GetString(1892));
				}
				return result;
			}
		}
	
		internal static string GetFingerprintMode() {
			return StringResources.KeyVerifier.GetString(1900);
		}
	
		/// <summary>
		/// The mode string decides whether the Alt fingerprint or ComputeLicenseKey is used.
		/// </summary>
		internal static string ComputeFingerprint(bool useSerial, bool useMac, bool useCombinedIds, bool useDevice, bool useComposite, bool useUuid) {
			if(GetFingerprintMode() == StringResources.KeyVerifier.GetString(1908)) {
				return ComputeHardwareFingerprintAlt(useSerial, useMac, useCombinedIds, useDevice, useComposite, useUuid);
			}
			else {
				return ComputeLicenseKey(useSerial, useMac, useCombinedIds, useDevice, useComposite, useUuid);
			}
		}
	
		/// <summary>
		/// Same layout and byte positions as ComputeHardwareFingerprint, except that the fifth
		/// segment comes from GetAdapterMacFromWmi.
		/// </summary>
		internal static string ComputeHardwareFingerprintAlt(bool useSerial, bool useMac, bool useCombinedIds, bool useAdapter, bool useComposite, bool useUuid) {
			string result;
			global::System.Security.Cryptography.MD5 md5;
			byte[] compositeHash, serialHash, serialFillHash, macHash, macFillHash, idsHash, idsFillHash, adapterHash, adapterFillHash, uuidHash, uuidFillHash;
			lock(HashSyncRoot) {
				result = "";
				md5 = new global::System.Security.Cryptography.MD5CryptoServiceProvider();
				if(useComposite) {
					compositeHash = md5.ComputeHash(global::System.Text.Encoding.Unicode.GetBytes(GetWmiCompositeId()));
					result = compositeHash[3].ToString(StringResources.KeyVerifier.GetString(1916));
					result += compositeHash[11].ToString(StringResources.KeyVerifier.GetString(1924)) + StringResources.KeyVerifier.GetString(1932);
				}
				else {
					result = StringResources.KeyVerifier.GetString(1938);
				}
				if(useSerial) {
					serialHash = md5.ComputeHash(global::System.Text.Encoding.Unicode.GetBytes(GetFirstWmiSerial()));
					result += serialHash[3].ToString(StringResources.KeyVerifier.GetString(1952));
					result += serialHash[11].ToString(StringResources.KeyVerifier.GetString(1960)) + StringResources.KeyVerifier.GetString(1968);
				}
				else {
					serialFillHash = md5.ComputeHash(global::System.Text.Encoding.Unicode.GetBytes(result));
					result += serialFillHash[6].ToString(StringResources.KeyVerifier.GetString(1974));
					result += serialFillHash[7].ToString(StringResources.KeyVerifier.GetString(1982)) + StringResources.KeyVerifier.GetString(1990);
				}
				if(useMac) {
					macHash = md5.ComputeHash(global::System.Text.Encoding.Unicode.GetBytes(GetMacFromWmi()));
					result += macHash[3].ToString(StringResources.KeyVerifier.GetString(1996));
					result += macHash[11].ToString(StringResources.KeyVerifier.GetString(2004)) + StringResources.KeyVerifier.GetString(2012);
				}
				else {
					macFillHash = md5.ComputeHash(global::System.Text.Encoding.Unicode.GetBytes(result));
					result += macFillHash[15].ToString(StringResources.KeyVerifier.GetString(2018));
					result += macFillHash[7].ToString(StringResources.KeyVerifier.GetString(2026)) + StringResources.KeyVerifier.GetString(2034);
				}
				if(useCombinedIds) {
					idsHash = md5.ComputeHash(global::System.Text.Encoding.Unicode.GetBytes(GetCombinedWmiIds()));
					result += idsHash[3].ToString(StringResources.KeyVerifier.GetString(2040));
					result += idsHash[11].ToString(StringResources.KeyVerifier.GetString(2048)) + StringResources.KeyVerifier.GetString(2056);
				}
				else {
					idsFillHash = md5.ComputeHash(global::System.Text.Encoding.Unicode.GetBytes(result));
					result += idsFillHash[2].ToString(StringResources.KeyVerifier.GetString(2062));
					result += idsFillHash[14].ToString(StringResources.KeyVerifier.GetString(2070)) + StringResources.KeyVerifier.GetString(2078);
				}
				if(useAdapter) {
					adapterHash = md5.ComputeHash(global::System.Text.Encoding.Unicode.GetBytes(GetAdapterMacFromWmi()));
					result += adapterHash[3].ToString(StringResources.KeyVerifier.GetString(2084));
					result += adapterHash[11].ToString(StringResources.KeyVerifier.GetString(2092)) + StringResources.KeyVerifier.GetString(2100);
				}
				else {
					adapterFillHash = md5.ComputeHash(global::System.Text.Encoding.Unicode.GetBytes(result));
					result += adapterFillHash[1].ToString(StringResources.KeyVerifier.GetString(2106));
					result += adapterFillHash[9].ToString(StringResources.KeyVerifier.GetString(2114)) + StringResources.KeyVerifier.GetString(2122);
				}
				if(useUuid) {
					uuidHash = md5.ComputeHash(global::System.Text.Encoding.Unicode.GetBytes(GetSystemUuid()));
					result += uuidHash[3].ToString(StringResources.KeyVerifier.GetString(2128));
					result += uuidHash[11].ToString(StringResources.KeyVerifier.GetString(2136));
				}
				else {
					uuidFillHash = md5.ComputeHash(global::System.Text.Encoding.Unicode.GetBytes(result));
					result += uuidFillHash[6].ToString(StringResources.KeyVerifier.GetString(2144));
					result += uuidFillHash[8].ToString(StringResources.KeyVerifier.GetString(2152));
				}
				return result;
			}
		}
	}
}
