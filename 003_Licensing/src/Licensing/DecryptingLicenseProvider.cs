/*
 * Implements a LicenseProvider that checks a licence for a component and acts on the result inside
 * the running process. GetLicense uses a flag to block re-entry, then runs GetLicenseCore inline
 * or through a thread-pool delegate; the delegate's completion callback clears the flag and
 * notifies HostApplication, and LicenseLock serializes these runs with EnsureInitialized.
 * BuildMachineKey, BuildMachineKeyAlt and ComputeFingerprint build machine keys that IsKeyValid
 * compares group by group with stored data. TryDecryptLicense sends a request carrying a random
 * nonce to a server, decrypts and signature-checks the Rijndael reply, and starts a periodic
 * LicenseCheckTimer. Failures go to HandleInvalidLicense or HandleDisabledLicense, which may show
 * a message, disable the main window and end the process.
 */
using System;
using System.ComponentModel;
using System.ComponentModel.Design;
using System.Diagnostics;
using System.IO;
using System.Reflection;
using System.Runtime.Remoting.Messaging;
using System.Security.Cryptography;
using System.Text;
using System.Timers;
using System.Windows.Forms;
using a;
using be;
using ResourceStrings;
using DisplayMode = a.DisplayMode;

namespace Licensing;

internal partial class DecryptingLicenseProvider: LicenseProvider
{
	private License GetLicenseLocked(LicenseContext context, Type type, object instance, bool allowExceptions)
	{
		// Holding LicenseLock serializes this background run with EnsureInitialized and with the
		// completion callback in OnLicenseCompleted, which take the same lock.
		object obj = LicenseLock;
		License result;
		lock (obj)
		{
			result = GetLicenseCore(context, type, instance, allowExceptions, false, false, false, "", "", null, false, false, false);
		}
		return result;
	}
	private static int GetCheckValue()
	{
		return CheckValue;
	}
	private void OnLicenseCompleted(IAsyncResult result)
	{
		// Thread-pool BeginInvoke hands back an AsyncResult, so AsyncDelegate leads back to the
		// GetLicenseHandler that was started.
		AsyncResult asyncResult = (AsyncResult)result;
		GetLicenseHandler obj = (GetLicenseHandler)asyncResult.AsyncDelegate;
		object obj2 = LicenseLock;
		lock (obj2)
		{
			// EndInvoke rethrows any exception from GetLicenseLocked on this callback thread. If
			// it throws, the flag reset and the notification below are skipped.
			obj.EndInvoke(result);
			// Clearing the flag lets the next GetLicense call start a fresh check instead of
			// getting the placeholder licence.
			isLicensed2 = false;
			HostApplication.NotifyLicenseChecked();
		}
	}
	public override License GetLicense(LicenseContext context, Type type, object instance, bool allowExceptions)
	{
		// isLicensed2 works as an "in progress" flag. A call that arrives while a check runs,
		// including a nested call made from GetLicenseCore, gets a placeholder LicenseInfo
		// straight away rather than starting a second check.
		HostApplication.LicenseRequested = true;
		if (isLicensed2)
		{
			return new LicenseInfo(this, "");
		}
		isLicensed2 = true;
		if (GetCheckValue() != CheckValue)
		{
			// On this path the check runs asynchronously and the caller gets a placeholder licence
			// at once. OnLicenseCompleted clears the flag later.
			GetLicenseHandler obj = new GetLicenseHandler(GetLicenseLocked);
			obj.BeginInvoke(context, type, instance, allowExceptions, OnLicenseCompleted, null);
			return new LicenseInfo(this, "");
		}
		// The synchronous path runs without LicenseLock. It clears the flag and notifies the host
		// itself once GetLicenseCore returns.
		License result = GetLicenseCore(context, type, instance, allowExceptions, false, false, false, "", "", null, false, false, false);
		isLicensed2 = false;
		HostApplication.NotifyLicenseChecked();
		return result;
	}
	internal static void EnsureInitialized()
	{
		// isChecked is set before the lock is taken, so later calls skip the check even while the
		// first one is still running.
		if (!isChecked)
		{
			isChecked = true;
			object licenseLock = LicenseLock;
			lock (licenseLock)
			{
				// Runs the core check with no LicenseContext, on a throwaway provider instance.
				new DecryptingLicenseProvider().GetLicenseCore(null, typeof(DecryptingLicenseProvider), true, true, false, false, false, "", "", null, false, false, false);
				HostApplication.NotifyLicenseChecked();
			}
		}
	}
	internal static string BuildLicensePath(string fileName)
	{
		// The directory comes from GetLicenseDirectory, so at design time it follows the
		// type-resolution service rather than the executing code base.
		string directory = GetLicenseDirectory(LicenseManager.CurrentContext);
		// The file name is the licensing assembly's simple name, a stored separator and fileName.
		// The stored format string places it under the directory.
		return string.Format(KeyChecker.GetString(0), directory, typeof(ILLicenseModule).Assembly.GetName().Name + KeyChecker.GetString(26) + fileName);
	}
	internal static string BuildTempLicensePath(string fileName)
	{
		// This is the same naming scheme as BuildLicensePath, but rooted in the user's temp
		// folder.
		return string.Format(KeyChecker.GetString(32), Path.GetTempPath(), typeof(ILLicenseModule).Assembly.GetName().Name + KeyChecker.GetString(58) + fileName);
	}
	internal static string ComputeMd5Hex(string text)
	{
		// A null or empty input gives an empty string, not the hash of zero bytes.
		if (text == null || text.Length == 0)
		{
			return string.Empty;
		}
		MD5 mD = new MD5CryptoServiceProvider();
		// Encoding.Default is the machine's ANSI code page. Text outside ASCII can therefore hash
		// differently on machines with different code pages.
		byte[] bytes = Encoding.Default.GetBytes(text);
		byte[] value = mD.ComputeHash(bytes);
		// BitConverter.ToString writes each byte as two hex digits with separators between them.
		// The stored separator is removed, so 16 hash bytes become 32 hex characters.
		return BitConverter.ToString(value).Replace(KeyChecker.GetString(64), "");
	}
	internal static string GetLicenseDirectory(LicenseContext context)
	{
		string text = null;
		if (context != null)
		{
			// Inside a designer the context supplies an ITypeResolutionService. Its path for the
			// assembly is preferred over the runtime location.
			ITypeResolutionService iTypeResolutionService = (ITypeResolutionService)context.GetService(typeof(ITypeResolutionService));
			if (iTypeResolutionService != null)
			{
				text = Path.GetDirectoryName(iTypeResolutionService.GetPathOfAssembly(typeof(ILLicenseModule).Assembly.GetName()));
			}
		}
		if (text != null)
		{
			return text;
		}
		text = typeof(ILLicenseModule).Assembly.CodeBase;
		// When the code base starts with the stored prefix, that prefix is removed to get a file
		// path. Otherwise the loaded module's file name is used.
		if (text.StartsWith(KeyChecker.GetString(70)))
		{
			text = text.Replace(KeyChecker.GetString(90), "");
		}
		else
		{
			text = typeof(ILLicenseModule).Module.FullyQualifiedName;
		}
		return Path.GetDirectoryName(text);
	}
	/// <summary>
	/// Sets up the four-word xorshift state. Only the first word comes from the seed; the other
	/// three are fixed constants, so equal seeds give equal sequences.
	/// </summary>
	internal void SeedRandom(int seed)
	{
		randomState0 = (uint)seed;
		checksumPart = 842502087u;
		expiryPart = 3579807591u;
		flagsPart = 273326509u;
	}
	internal int NextInt()
	{
		// Each xorshift step shifts the state words along and mixes the oldest word into
		// flagsPart. flagsPart is the newest state word and the output.
		uint num = randomState0 ^ (randomState0 << 11);
		randomState0 = checksumPart;
		checksumPart = expiryPart;
		expiryPart = flagsPart;
		flagsPart ^= (flagsPart >> 19) ^ num ^ (num >> 8);
		uint num2 = flagsPart & 0x7FFFFFFFu;
		// Masking leaves 31 bits. int.MaxValue is rejected and redrawn by recursion, so results
		// fall in 0..int.MaxValue-1.
		if (num2 == int.MaxValue)
		{
			return NextInt();
		}
		return (int)num2;
	}
	internal int NextIntUpTo(int maxValue)
	{
		// A negative bound is rejected with an exception whose message includes the value.
		if (maxValue < 0)
		{
			object[] array = new object[3];
			array[0] = KeyChecker.GetString(110);
			int num = maxValue;
			array[1] = num.ToString();
			array[2] = KeyChecker.GetString(136);
			throw new Exception(string.Concat(array));
		}
		uint num2 = randomState0 ^ (randomState0 << 11);
		randomState0 = checksumPart;
		checksumPart = expiryPart;
		expiryPart = flagsPart;
		flagsPart ^= (flagsPart >> 19) ^ num2 ^ (num2 >> 8);
		// Scales the 31-bit output by ScaleFactorA and maxValue, then truncates, to map the draw
		// onto the requested range.
		return (int)(ScaleFactorA * (int.MaxValue & (int)flagsPart) * maxValue);
	}
	internal int NextIntInRange(int minValue, int maxValue)
	{
		// The raw result is checked again. A value outside [minValue, maxValue] is replaced by
		// maxValue, so callers always get a value inside the range.
		int num = NextIntRaw(minValue, maxValue);
		if (num < minValue || num > maxValue)
		{
			return maxValue;
		}
		return num;
	}
	private int NextIntRaw(int minValue, int maxValue)
	{
		if (minValue > maxValue)
		{
			throw new Exception(KeyChecker.GetString(188));
		}
		uint num = randomState0 ^ (randomState0 << 11);
		randomState0 = checksumPart;
		checksumPart = expiryPart;
		expiryPart = flagsPart;
		// The difference goes negative when it overflows int. Example: min = -2,000,000,000 and
		// max = 2,000,000,000 gives a true span of 4,000,000,000, which wraps negative.
		int num2 = maxValue - minValue;
		if (num2 < 0)
		{
			// In the overflow case the span is recomputed in long arithmetic and the full 32-bit
			// output is scaled by ScaleFactorB.
			return minValue + (int)(ScaleFactorB * (flagsPart ^= (flagsPart >> 19) ^ num ^ (num >> 8)) * ((long)maxValue - (long)minValue));
		}
		return minValue + (int)(ScaleFactorA * (int.MaxValue & (int)(flagsPart ^= (flagsPart >> 19) ^ num ^ (num >> 8))) * num2);
	}
	internal double NextDouble()
	{
		uint num = randomState0 ^ (randomState0 << 11);
		randomState0 = checksumPart;
		checksumPart = expiryPart;
		expiryPart = flagsPart;
		// Masking to 31 bits keeps the product non-negative.
		return 4.656612873077393E-10 * ((flagsPart ^= (flagsPart >> 19) ^ num ^ (num >> 8)) & 0x7FFFFFFF);
	}
	internal void NextBytes2(byte[] buffer)
	{
		// The state is copied into locals for the loop and written back at the end, so the fields
		// change only once per call.
		uint num = randomState0;
		uint num2 = checksumPart;
		uint num3 = expiryPart;
		uint num4 = flagsPart;
		int num5 = 0;
		// Each step fills four bytes, least significant first. Example: a 6-byte buffer gets bytes
		// 0–3 from one draw, the loop stops at index 4, and bytes 4–5 come from the tail block.
		while (num5 < buffer.Length - 3)
		{
			uint num6 = num ^ (num << 11);
			num = num2;
			num2 = num3;
			num3 = num4;
			num4 ^= (num4 >> 19) ^ num6 ^ (num6 >> 8);
			buffer[num5++] = (byte)num4;
			buffer[num5++] = (byte)(num4 >> 8);
			buffer[num5++] = (byte)(num4 >> 16);
			buffer[num5++] = (byte)(num4 >> 24);
		}
		// The tail takes one more draw for the final one to three bytes and uses only as many of
		// its low bytes as fit.
		if (num5 < buffer.Length)
		{
			uint num7 = num ^ (num << 11);
			num = num2;
			num2 = num3;
			num3 = num4;
			num4 ^= (num4 >> 19) ^ num7 ^ (num7 >> 8);
			buffer[num5++] = (byte)num4;
			if (num5 < buffer.Length)
			{
				buffer[num5++] = (byte)(num4 >> 8);
				if (num5 < buffer.Length)
				{
					buffer[num5++] = (byte)(num4 >> 16);
					if (num5 < buffer.Length)
					{
						buffer[num5] = (byte)(num4 >> 24);
					}
				}
			}
		}
		randomState0 = num;
		checksumPart = num2;
		expiryPart = num3;
		flagsPart = num4;
	}
	internal uint NextUInt()
	{
		uint num = randomState0 ^ (randomState0 << 11);
		randomState0 = checksumPart;
		checksumPart = expiryPart;
		expiryPart = flagsPart;
		return flagsPart ^= (flagsPart >> 19) ^ num ^ (num >> 8);
	}
	/// <summary>
	/// Returns the new state word masked to 31 bits. Unlike NextInt, int.MaxValue is not rejected
	/// here.
	/// </summary>
	internal int NextNonNegativeInt()
	{
		uint num = randomState0 ^ (randomState0 << 11);
		randomState0 = checksumPart;
		checksumPart = expiryPart;
		expiryPart = flagsPart;
		return (int)(((flagsPart ^= (flagsPart >> 19) ^ num ^ (num >> 8)) & 0x7FFFFFFF) & 0x7FFFFFFF);
	}
	internal bool NextBool()
	{
		// licenseVersion acts as a moving bit mask over the cached counterPart. When it has
		// shifted down to 1, a new word is drawn and the mask restarts at HighBitMask; otherwise
		// the mask moves one bit right and that bit is tested. One 32-bit draw therefore serves
		// several calls.
		if (licenseVersion == 1)
		{
			uint num = randomState0 ^ (randomState0 << 11);
			randomState0 = checksumPart;
			checksumPart = expiryPart;
			expiryPart = flagsPart;
			counterPart = (flagsPart ^= (flagsPart >> 19) ^ num ^ (num >> 8));
			licenseVersion = HighBitMask;
			return (counterPart & licenseVersion) == 0;
		}
		return (counterPart & (licenseVersion >>= 1)) == 0;
	}
	private static void OnClockCheckTimer(object sender, ElapsedEventArgs args)
	{
		// FILETIME values count 100-nanosecond units, so 10,000,000 is one second. If the timer
		// fires within a second of the previous tick, the process ends with exit code 1.
		if (Math.Abs(DateTime.Now.ToFileTimeUtc() - lastCheck.ToFileTimeUtc()) < 10000000)
		{
			TerminateProcess(GetCurrentProcess(), 1);
		}
		lastCheck = DateTime.Now;
	}
	private static bool MatchBytesAt(byte[] first, byte[] second, int firstOffset, int secondOffset, int count)
	{
		// If either range runs past its array, the result is false instead of an exception.
		if (firstOffset + count > first.Length || secondOffset + count > second.Length)
		{
			return false;
		}
		for (int i = 0; i < count; i++)
		{
			if (first[firstOffset + i] != second[secondOffset + i])
			{
				return false;
			}
		}
		return true;
	}
	private static void HandleInvalidLicense(LicenseData data)
	{
		// When AllowThemes is set, the text in BuildNumber is shown as the message.
		if (data.AllowThemes)
		{
			string message = data.BuildNumber;
			if (data.ShowNotification)
			{
				// With ShowNotification set, a refresh timer starts after 90 seconds and repeats
				// every 30 seconds. The main window is also disabled before the message is shown,
				// and failures there are ignored.
				RefreshTimerHandler.RefreshTimer = new System.Threading.Timer(new RefreshTimerHandler().OnRefresh, null, 90000, 30000);
				try
				{
					EnableWindow(Process.GetCurrentProcess().MainWindowHandle, false);
				}
				catch
				{
				}
			}
			DecryptingLicenseProvider.ShowMessage(message);
		}
		// After any message, ShowNotification decides whether the process is then ended with exit
		// code 1.
		if (!data.ShowNotification)
		{
			return;
		}
		try
		{
			TerminateProcess(GetCurrentProcess(), 1);
		}
		catch
		{
		}
	}
	private static void HandleDisabledLicense(LicenseData data)
	{
		// This mirrors HandleInvalidLicense, gated by AllowLocalization and showing
		// WarningMessage.
		if (data.AllowLocalization)
		{
			string message = data.WarningMessage;
			if (data.ShowNotification)
			{
				RefreshTimerHandler.RefreshTimer = new System.Threading.Timer(new RefreshTimerHandler().OnRefresh, null, 90000, 30000);
				try
				{
					EnableWindow(Process.GetCurrentProcess().MainWindowHandle, false);
				}
				catch
				{
				}
			}
			DecryptingLicenseProvider.ShowMessage(message);
		}
		if (!data.ShowNotification)
		{
			return;
		}
		try
		{
			TerminateProcess(GetCurrentProcess(), 1);
		}
		catch
		{
		}
	}
	private static bool TryDecryptLicense(byte[] key, byte[] iv, byte[] request, LicenseData requestData, LicenseData licenseData, ref DisplayMode mode)
	{
		try
		{
			// The eight random bytes are a nonce. A valid reply must echo them back, which ties
			// each reply to this request.
			RandomNumberGenerator random = RandomNumberGenerator.Create();
			byte[] array = new byte[8];
			random.GetBytes(array);
			ulong num = BitConverter.ToUInt64(array, 0);
			byte[] buffer = Encoding.Unicode.GetBytes(ComputeFingerprint(true, true, true, true, true, true));
			byte[] bytes = BitConverter.GetBytes(request.Length);
			// Packet layout: byte 0 is 0, bytes 1–8 the nonce, byte 9 the fingerprint byte count,
			// bytes 10–13 the request length, then the UTF-16 fingerprint and the request. For a
			// 29-character fingerprint and a 100-byte request that is 14 + 58 + 100 = 172 bytes.
			byte[] array2 = new byte[14 + buffer.Length + request.Length];
			array2[0] = 0;
			Array.Copy(array, 0, array2, 1, 8);
			// Convert.ToByte throws when the fingerprint is over 255 bytes. The catch below then
			// treats that as an invalid licence.
			array2[9] = Convert.ToByte(buffer.Length);
			Array.Copy(bytes, 0, array2, 10, 4);
			Array.Copy(buffer, 0, array2, 14, buffer.Length);
			Array.Copy(request, 0, array2, 14 + buffer.Length, request.Length);
			ActivationRequestSender sender = new ActivationRequestSender(requestData.Message);
			byte[] array3 = sender.SendRequest(array2);
			// A reply starting with 1 marks the licence as disabled. This is checked before the
			// empty case, and both checks come before any decryption.
			if (array3 != null && array3.Length != 0 && array3[0] == 1)
			{
				mode = DisplayMode.Disabled;
				HandleDisabledLicense(licenseData);
				return false;
			}
			if (array3 == null || array3.Length == 0)
			{
				mode = DisplayMode.Invalid;
				HandleInvalidLicense(licenseData);
				return false;
			}
			byte[] array4 = new byte[0];
			// RijndaelManaged in CBC mode uses its default block size and padding. FlushFinalBlock
			// removes the padding and throws on a wrong key or corrupt data, which ends up in the
			// catch.
			RijndaelManaged rijndaelManaged = new RijndaelManaged();
			rijndaelManaged.Mode = CipherMode.CBC;
			ICryptoTransform transform = rijndaelManaged.CreateDecryptor(key, iv);
			MemoryStream memoryStream = new MemoryStream();
			CryptoStream cryptoStream = new CryptoStream(memoryStream, transform, CryptoStreamMode.Write);
			cryptoStream.Write(array3, 0, array3.Length);
			cryptoStream.FlushFinalBlock();
			array4 = memoryStream.ToArray();
			memoryStream.Close();
			cryptoStream.Close();
			if (licenseData.VerifySignature(array4))
			{
				MemoryStream memoryStream2 = new MemoryStream(array4);
				BinaryReader binaryReader = new BinaryReader(memoryStream2);
				memoryStream2.Position = 0L;
				// The decrypted reply is a 32-bit signature length, the signature, then the
				// payload. The payload length is the total minus those four bytes and the
				// signature.
				byte[] signature = binaryReader.ReadBytes(binaryReader.ReadInt32());
				byte[] array5 = binaryReader.ReadBytes((int)(memoryStream2.Length - 4L - signature.Length));
				binaryReader.Close();
				// Payload byte 0 must be 0; any other value is handled as a disabled licence.
				// Bytes 1–8 must match the nonce, or the licence is invalid.
				if (array5.Length != 0 && array5[0] == 0)
				{
					if (MatchBytesAt(array, array5, 0, 1, 8))
					{
						byte[] array6 = new byte[16];
						// Payload bytes 9–24 form the licence GUID, 25–28 an integer, and 29–32
						// the re-check interval in seconds.
						Array.Copy(array5, 9, array6, 0, 16);
						Guid lidGuid = new Guid(array6);
						int num2 = BitConverter.ToInt32(array5, 25);
						int seconds = BitConverter.ToInt32(array5, 29);
						// Only one LicenseCheckTimer is active at a time. The old one is stopped
						// before the replacement is stored.
						if (LicenseCheckTimer.Current != null)
						{
							LicenseCheckTimer.Current.StopTimer();
						}
						LicenseCheckTimer.Current = new LicenseCheckTimer(num, buffer, lidGuid, num2, requestData.Message, seconds, licenseData);
						// The first check and the period use the same interval in milliseconds.
						// Example: a 300-second interval gives 300000 ms for both.
						LicenseCheckTimer.Current.CheckTimer = new System.Threading.Timer(LicenseCheckTimer.Current.CheckLicense, null, seconds * 1000, seconds * 1000);
						return true;
					}
					mode = DisplayMode.Invalid;
					HandleInvalidLicense(licenseData);
					return false;
				}
				mode = DisplayMode.Disabled;
				HandleDisabledLicense(licenseData);
				return false;
			}
			mode = DisplayMode.Invalid;
			HandleInvalidLicense(licenseData);
			return false;
		}
		catch
		{
			mode = DisplayMode.Invalid;
			HandleInvalidLicense(licenseData);
			return false;
		}
	}
	private static bool IsKeyValid(int tolerance, LicenseData data)
	{
		// The six flags become the fingerprint's component switches in this order: network, print,
		// remote, copy, export, edit. Group offsets follow the key's build order, so export is the
		// group at offset 0.
		string text = ComputeFingerprint(data.AllowNetwork, data.AllowPrint, data.AllowRemote, data.AllowCopy, data.AllowExport, data.AllowEdit);
		// A usable key is 29 characters, read as six four-character groups at offsets 0, 5, 10,
		// 15, 20 and 25. Any other length fails at once.
		if (text.Length == 29)
		{
			int num = 0;
			// Only enabled components are compared, and each differing group adds one to the
			// mismatch count.
			if (data.AllowExport && data.ServerUrl.Substring(0, 4) != text.Substring(0, 4))
			{
				num++;
			}
			if (data.AllowNetwork && data.ServerUrl.Substring(5, 4) != text.Substring(5, 4))
			{
				num++;
			}
			if (data.AllowPrint && data.ServerUrl.Substring(10, 4) != text.Substring(10, 4))
			{
				num++;
			}
			if (data.AllowRemote && data.ServerUrl.Substring(15, 4) != text.Substring(15, 4))
			{
				num++;
			}
			if (data.AllowCopy && data.ServerUrl.Substring(20, 4) != text.Substring(20, 4))
			{
				num++;
			}
			if (data.AllowEdit && data.ServerUrl.Substring(25, 4) != text.Substring(25, 4))
			{
				num++;
			}
			// When mismatches exceed MaxUsers, the key is rebuilt with BuildMachineKeyAlt and
			// recounted. If that still exceeds MaxUsers, it is rebuilt with BuildMachineKey. A
			// rebuilt key that is not 29 characters leaves the earlier count in place.
			if (data.MaxUsers - num < 0)
			{
				text = BuildMachineKeyAlt(data.AllowNetwork, data.AllowPrint, data.AllowRemote, data.AllowCopy, data.AllowExport, data.AllowEdit);
				if (text.Length == 29)
				{
					num = 0;
					if (data.AllowExport && data.ServerUrl.Substring(0, 4) != text.Substring(0, 4))
					{
						num++;
					}
					if (data.AllowNetwork && data.ServerUrl.Substring(5, 4) != text.Substring(5, 4))
					{
						num++;
					}
					if (data.AllowPrint && data.ServerUrl.Substring(10, 4) != text.Substring(10, 4))
					{
						num++;
					}
					if (data.AllowRemote && data.ServerUrl.Substring(15, 4) != text.Substring(15, 4))
					{
						num++;
					}
					if (data.AllowCopy && data.ServerUrl.Substring(20, 4) != text.Substring(20, 4))
					{
						num++;
					}
					if (data.AllowEdit && data.ServerUrl.Substring(25, 4) != text.Substring(25, 4))
					{
						num++;
					}
				}
				if (data.MaxUsers - num < 0)
				{
					text = BuildMachineKey(data.AllowNetwork, data.AllowPrint, data.AllowRemote, data.AllowCopy, data.AllowExport, data.AllowEdit);
					if (text.Length == 29)
					{
						num = 0;
						if (data.AllowExport && data.ServerUrl.Substring(0, 4) != text.Substring(0, 4))
						{
							num++;
						}
						if (data.AllowNetwork && data.ServerUrl.Substring(5, 4) != text.Substring(5, 4))
						{
							num++;
						}
						if (data.AllowPrint && data.ServerUrl.Substring(10, 4) != text.Substring(10, 4))
						{
							num++;
						}
						if (data.AllowRemote && data.ServerUrl.Substring(15, 4) != text.Substring(15, 4))
						{
							num++;
						}
						if (data.AllowCopy && data.ServerUrl.Substring(20, 4) != text.Substring(20, 4))
						{
							num++;
						}
						if (data.AllowEdit && data.ServerUrl.Substring(25, 4) != text.Substring(25, 4))
						{
							num++;
						}
					}
				}
			}
			// The final count is checked against the tolerance argument, not MaxUsers. Example:
			// tolerance 1 with two differing groups gives 1 - 2 < 0, so false.
			if (tolerance - num < 0)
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
	private string GetAssemblyAttributeValue(Assembly assembly, Type attributeType)
	{
		try
		{
			if (attributeType == typeof(AssemblyCompanyAttribute))
			{
				// Taking element [0] throws when the assembly lacks the attribute. The catch then
				// returns an empty string.
				AssemblyCompanyAttribute assemblyCompanyAttribute = (AssemblyCompanyAttribute)assembly.GetCustomAttributes(attributeType, false)[0];
				return assemblyCompanyAttribute.Company.ToString();
			}
			if (attributeType == typeof(AssemblyCopyrightAttribute))
			{
				AssemblyCopyrightAttribute assemblyCopyrightAttribute = (AssemblyCopyrightAttribute)assembly.GetCustomAttributes(attributeType, false)[0];
				return assemblyCopyrightAttribute.Copyright.ToString();
			}
			if (attributeType == typeof(AssemblyDescriptionAttribute))
			{
				AssemblyDescriptionAttribute assemblyDescriptionAttribute = (AssemblyDescriptionAttribute)assembly.GetCustomAttributes(attributeType, false)[0];
				return assemblyDescriptionAttribute.Description.ToString();
			}
			if (attributeType == typeof(AssemblyProductAttribute))
			{
				AssemblyProductAttribute assemblyProductAttribute = (AssemblyProductAttribute)assembly.GetCustomAttributes(attributeType, false)[0];
				return assemblyProductAttribute.Product.ToString();
			}
			if (attributeType == typeof(AssemblyTitleAttribute))
			{
				AssemblyTitleAttribute assemblyTitleAttribute = (AssemblyTitleAttribute)assembly.GetCustomAttributes(attributeType, false)[0];
				return assemblyTitleAttribute.Title.ToString();
			}
			if (attributeType == typeof(AssemblyTrademarkAttribute))
			{
				AssemblyTrademarkAttribute assemblyTrademarkAttribute = (AssemblyTrademarkAttribute)assembly.GetCustomAttributes(attributeType, false)[0];
				return assemblyTrademarkAttribute.Trademark.ToString();
			}
			if (attributeType == typeof(AssemblyVersionAttribute))
			{
				// For the version, two stored substrings are removed from the Version text before
				// it is returned.
				return assembly.GetName().Version.ToString().Replace(KeyChecker.GetString(1454), "")
					.Replace(KeyChecker.GetString(1462), "");
			}
			// AssemblyName is accepted as a marker type and returns the assembly's simple name.
			// Any type not listed returns an empty string.
			if (attributeType == typeof(AssemblyName))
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
	private bool HasAssemblyAttributeValue(Type attributeType, string value)
	{
		// Scans every assembly loaded in the current AppDomain. An assembly without the attribute
		// throws when [0] is taken, is skipped by the empty catch, and the search goes on.
		foreach (Assembly assembly in AppDomain.CurrentDomain.GetAssemblies())
		{
			try
			{
				if (attributeType == typeof(AssemblyCompanyAttribute) && ((AssemblyCompanyAttribute)assembly.GetCustomAttributes(attributeType, false)[0]).Company.ToString() == value)
				{
					return true;
				}
				if (attributeType == typeof(AssemblyCopyrightAttribute) && ((AssemblyCopyrightAttribute)assembly.GetCustomAttributes(attributeType, false)[0]).Copyright.ToString() == value)
				{
					return true;
				}
				if (attributeType == typeof(AssemblyDescriptionAttribute) && ((AssemblyDescriptionAttribute)assembly.GetCustomAttributes(attributeType, false)[0]).Description.ToString() == value)
				{
					return true;
				}
				if (attributeType == typeof(AssemblyProductAttribute) && ((AssemblyProductAttribute)assembly.GetCustomAttributes(attributeType, false)[0]).Product.ToString() == value)
				{
					return true;
				}
				if (attributeType == typeof(AssemblyTitleAttribute) && ((AssemblyTitleAttribute)assembly.GetCustomAttributes(attributeType, false)[0]).Title.ToString() == value)
				{
					return true;
				}
				if (attributeType == typeof(AssemblyTrademarkAttribute) && ((AssemblyTrademarkAttribute)assembly.GetCustomAttributes(attributeType, false)[0]).Trademark.ToString() == value)
				{
					return true;
				}
				// Versions are compared after the same kind of stored substrings are removed from
				// both the assembly's version and the supplied value.
				if (attributeType == typeof(AssemblyVersionAttribute) && assembly.GetName().Version.ToString().Replace(KeyChecker.GetString(1468), "")
					.Replace(KeyChecker.GetString(1476), "") == value.Replace(KeyChecker.GetString(1482), "").Replace(KeyChecker.GetString(1490), ""))
				{
					return true;
				}
				if (attributeType == typeof(AssemblyName) && assembly.GetName().Name.ToString() == value)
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
	internal static bool IsDesignModeActive()
	{
		return false;
	}
	internal static void ShowMessage(string message)
	{
		try
		{
			try
			{
				// The first type in this assembly carrying an attribute with this exact full name
				// gets the message, through a static method named by the stored string. If none is
				// found or the call throws, a MessageBox is used.
				Type[] types = typeof(DecryptingLicenseProvider).Assembly.GetTypes();
				foreach (Type typeFromHandle in types)
				{
					object[] customAttributes = typeFromHandle.GetCustomAttributes(inherit: false);
					foreach (object obj in customAttributes)
					{
						if (obj.GetType().FullName == "MarkerAttributes.SingleUseAttribute")
						{
							typeFromHandle.InvokeMember(KeyChecker.GetString(1496), BindingFlags.InvokeMethod, null, null, new object[1] { message });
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
				MessageBox.Show(message);
			}
			catch
			{
				// When no message box can be shown, for example without an interactive desktop,
				// the text is passed to LogMessage wrapped in stored prefix and suffix strings.
				LogMessage(KeyChecker.GetString(1522) + message + KeyChecker.GetString(1602));
			}
		}
		catch
		{
		}
	}
	internal static void LogMessage(string message)
	{
	}
	private static string GetEntryPath()
	{
		try
		{
			// The result is cached in entryPathCache after the first successful lookup.
			if (entryPathCache == null)
			{
				Assembly entryAssembly = Assembly.GetEntryAssembly();
				if (entryAssembly == null)
				{
					try
					{
						StringBuilder stringBuilder = new StringBuilder(260);
						// With no managed entry assembly, GetModuleFileName with a zero module
						// handle returns the path of the process's executable. The buffer holds
						// 260 characters.
						GetModuleFileName(IntPtr.Zero, stringBuilder, stringBuilder.Capacity);
						entryPathCache = Path.GetFullPath(stringBuilder.ToString());
					}
					catch
					{
						string escapedCodeBase = entryAssembly.EscapedCodeBase;
						Uri uri = new Uri(escapedCodeBase);
						if (uri.Scheme == KeyChecker.GetString(1632))
						{
							entryPathCache = FileUriToPath(escapedCodeBase);
						}
						else
						{
							entryPathCache = uri.ToString();
						}
					}
				}
				else
				{
					string escapedCodeBase2 = entryAssembly.EscapedCodeBase;
					Uri uri2 = new Uri(escapedCodeBase2);
					// A code base whose URI scheme matches the stored value is turned into a local
					// path. Any other scheme is kept as URI text.
					if (uri2.Scheme == KeyChecker.GetString(1644))
					{
						entryPathCache = FileUriToPath(escapedCodeBase2);
					}
					else
					{
						entryPathCache = uri2.ToString();
					}
				}
			}
			return entryPathCache;
		}
		catch
		{
			return "";
		}
	}
	internal static string FileUriToPath(string uriText)
	{
		Uri uri = new Uri(uriText);
		// A '#' in a file path is parsed as a URI fragment. Adding Fragment back after LocalPath
		// keeps such names whole.
		return uri.LocalPath + uri.Fragment;
	}
	internal static string BuildMachineKey(bool useProcessor, bool useMac, bool useSystem, bool useBios, bool useBoard, bool useWmi)
	{
		object syncRoot = SyncRoot;
		string result;
		// Locks SyncRoot, the same lock BuildMachineKeyAlt uses, so the two builders never run at
		// the same time.
		lock (syncRoot)
		{
			string text = "";
			MD5 mD = new MD5CryptoServiceProvider();
			// Each of the six segments takes two bytes of an MD5 hash of one hardware value.
			// Segment order is board, processor, MAC, system, BIOS, then the first WMI value.
			// Every segment except the last ends with a separator.
			if (useBoard)
			{
				byte[] array = mD.ComputeHash(Encoding.Unicode.GetBytes(GetMotherboardSerials()));
				text = array[3].ToString(KeyChecker.GetString(1656));
				text = text + array[11].ToString(KeyChecker.GetString(1664)) + KeyChecker.GetString(1672);
			}
			else
			{
				// With the board disabled, the first segment is a fixed stored string instead of a
				// hash.
				text = KeyChecker.GetString(1678);
			}
			if (useProcessor)
			{
				byte[] array2 = mD.ComputeHash(Encoding.Unicode.GetBytes(GetProcessorId()));
				text += array2[3].ToString(KeyChecker.GetString(1692));
				text = text + array2[11].ToString(KeyChecker.GetString(1700)) + KeyChecker.GetString(1708);
			}
			else
			{
				// A disabled component still fills its slot, using bytes of the hash of the key
				// built so far. The key keeps the same shape, and its later groups depend on the
				// earlier ones.
				byte[] array3 = mD.ComputeHash(Encoding.Unicode.GetBytes(text));
				text += array3[6].ToString(KeyChecker.GetString(1714));
				text = text + array3[7].ToString(KeyChecker.GetString(1722)) + KeyChecker.GetString(1730);
			}
			if (useMac)
			{
				byte[] array4 = mD.ComputeHash(Encoding.Unicode.GetBytes(GetMacAddress()));
				text += array4[3].ToString(KeyChecker.GetString(1736));
				text = text + array4[11].ToString(KeyChecker.GetString(1744)) + KeyChecker.GetString(1752);
			}
			else
			{
				byte[] array5 = mD.ComputeHash(Encoding.Unicode.GetBytes(text));
				text += array5[15].ToString(KeyChecker.GetString(1758));
				text = text + array5[7].ToString(KeyChecker.GetString(1766)) + KeyChecker.GetString(1774);
			}
			if (useSystem)
			{
				byte[] array6 = mD.ComputeHash(Encoding.Unicode.GetBytes(GetSystemSerials()));
				text += array6[3].ToString(KeyChecker.GetString(1780));
				text = text + array6[11].ToString(KeyChecker.GetString(1788)) + KeyChecker.GetString(1796);
			}
			else
			{
				byte[] array7 = mD.ComputeHash(Encoding.Unicode.GetBytes(text));
				text += array7[2].ToString(KeyChecker.GetString(1802));
				text = text + array7[14].ToString(KeyChecker.GetString(1810)) + KeyChecker.GetString(1818);
			}
			if (useBios)
			{
				byte[] array8 = mD.ComputeHash(Encoding.Unicode.GetBytes(GetBiosIdentifier()));
				text += array8[3].ToString(KeyChecker.GetString(1824));
				text = text + array8[11].ToString(KeyChecker.GetString(1832)) + KeyChecker.GetString(1840);
			}
			else
			{
				byte[] array9 = mD.ComputeHash(Encoding.Unicode.GetBytes(text));
				text += array9[1].ToString(KeyChecker.GetString(1846));
				text = text + array9[9].ToString(KeyChecker.GetString(1854)) + KeyChecker.GetString(1862);
			}
			if (useWmi)
			{
				byte[] array10 = mD.ComputeHash(Encoding.Unicode.GetBytes(GetFirstWmiValue()));
				text += array10[3].ToString(KeyChecker.GetString(1868));
				text += array10[11].ToString(KeyChecker.GetString(1876));
			}
			else
			{
				byte[] array11 = mD.ComputeHash(Encoding.Unicode.GetBytes(text));
				text += array11[6].ToString(KeyChecker.GetString(1884));
				text += array11[8].ToString(KeyChecker.GetString(1892));
			}
			result = text;
		}
		return result;
	}
	internal static string GetRuntimeTag()
	{
		return KeyChecker.GetString(1900);
	}
	internal static string BuildCurrentLicenseKey(bool useProcessor, bool useMac, bool useSystem, bool useBios, bool useBoard, bool useWmi)
	{
		// The stored runtime tag is compared with a second stored string. On a match the alternate
		// key is used, otherwise ComputeFingerprint.
		if (DecryptingLicenseProvider.GetRuntimeTag() == KeyChecker.GetString(1908))
		{
			return DecryptingLicenseProvider.BuildMachineKeyAlt(useProcessor, useMac, useSystem, useBios, useBoard, useWmi);
		}
		return DecryptingLicenseProvider.ComputeFingerprint(useProcessor, useMac, useSystem, useBios, useBoard, useWmi);
	}
	/// <summary>
	/// Same layout and fallback hashing as BuildMachineKey, except that the fifth segment hashes
	/// the physical disk serial instead of the BIOS identifier.
	/// </summary>
	internal static string BuildMachineKeyAlt(bool useProcessor, bool useMac, bool useSystem, bool useDisk, bool useBoard, bool useWmi)
	{
		object syncRoot = SyncRoot;
		string result;
		lock (syncRoot)
		{
			string text = "";
			MD5 mD = new MD5CryptoServiceProvider();
			if (useBoard)
			{
				byte[] array = mD.ComputeHash(Encoding.Unicode.GetBytes(GetMotherboardSerials()));
				text = array[3].ToString(KeyChecker.GetString(1916));
				text = text + array[11].ToString(KeyChecker.GetString(1924)) + KeyChecker.GetString(1932);
			}
			else
			{
				text = KeyChecker.GetString(1938);
			}
			if (useProcessor)
			{
				byte[] array2 = mD.ComputeHash(Encoding.Unicode.GetBytes(GetProcessorId()));
				text += array2[3].ToString(KeyChecker.GetString(1952));
				text = text + array2[11].ToString(KeyChecker.GetString(1960)) + KeyChecker.GetString(1968);
			}
			else
			{
				byte[] array3 = mD.ComputeHash(Encoding.Unicode.GetBytes(text));
				text += array3[6].ToString(KeyChecker.GetString(1974));
				text = text + array3[7].ToString(KeyChecker.GetString(1982)) + KeyChecker.GetString(1990);
			}
			if (useMac)
			{
				byte[] array4 = mD.ComputeHash(Encoding.Unicode.GetBytes(GetMacAddress()));
				text += array4[3].ToString(KeyChecker.GetString(1996));
				text = text + array4[11].ToString(KeyChecker.GetString(2004)) + KeyChecker.GetString(2012);
			}
			else
			{
				byte[] array5 = mD.ComputeHash(Encoding.Unicode.GetBytes(text));
				text += array5[15].ToString(KeyChecker.GetString(2018));
				text = text + array5[7].ToString(KeyChecker.GetString(2026)) + KeyChecker.GetString(2034);
			}
			if (useSystem)
			{
				byte[] array6 = mD.ComputeHash(Encoding.Unicode.GetBytes(GetSystemSerials()));
				text += array6[3].ToString(KeyChecker.GetString(2040));
				text = text + array6[11].ToString(KeyChecker.GetString(2048)) + KeyChecker.GetString(2056);
			}
			else
			{
				byte[] array7 = mD.ComputeHash(Encoding.Unicode.GetBytes(text));
				text += array7[2].ToString(KeyChecker.GetString(2062));
				text = text + array7[14].ToString(KeyChecker.GetString(2070)) + KeyChecker.GetString(2078);
			}
			if (useDisk)
			{
				byte[] array8 = mD.ComputeHash(Encoding.Unicode.GetBytes(GetPhysicalDiskSerial()));
				text += array8[3].ToString(KeyChecker.GetString(2084));
				text = text + array8[11].ToString(KeyChecker.GetString(2092)) + KeyChecker.GetString(2100);
			}
			else
			{
				byte[] array9 = mD.ComputeHash(Encoding.Unicode.GetBytes(text));
				text += array9[1].ToString(KeyChecker.GetString(2106));
				text = text + array9[9].ToString(KeyChecker.GetString(2114)) + KeyChecker.GetString(2122);
			}
			if (useWmi)
			{
				byte[] array10 = mD.ComputeHash(Encoding.Unicode.GetBytes(GetFirstWmiValue()));
				text += array10[3].ToString(KeyChecker.GetString(2128));
				text += array10[11].ToString(KeyChecker.GetString(2136));
			}
			else
			{
				byte[] array11 = mD.ComputeHash(Encoding.Unicode.GetBytes(text));
				text += array11[6].ToString(KeyChecker.GetString(2144));
				text += array11[8].ToString(KeyChecker.GetString(2152));
			}
			result = text;
		}
		return result;
	}
}
