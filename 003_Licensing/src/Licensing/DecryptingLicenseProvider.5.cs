/*
 * Holds three parts of the license provider. LicenseKeys checks the assembly's public key token
 * once, at type initialization, and then fills a set of static name strings from
 * ResourceStrings.KeyChecker. LicenseState keeps counters, dates, a hardware id and a floating
 * flag, and converts them to and from a Base64 string. SerializeLicenseData writes alternating
 * name and value items and encrypts them as Unicode text with Rijndael in CBC mode.
 * DecryptLicenseData reverses this with the same key and iv, and matches the names against
 * LicenseKeys. The remaining members are one-call static methods that cast their object arguments
 * and forward to a framework API, a sink, a checker or another member of this class.
 */
using System;
using System.Collections;
using System.ComponentModel;
using System.Diagnostics;
using System.IO;
using System.Reflection;
using System.Runtime.CompilerServices;
using System.Security.Cryptography;
using System.Text;

namespace Licensing;

internal partial class DecryptingLicenseProvider : LicenseProvider
{
	/// <summary>
	/// Every field stays null until the static constructor runs, and the first access to any field
	/// triggers that constructor.
	/// </summary>
	internal class LicenseKeys
	{
		internal static string ServerKey;

		internal static string ProductKey;

		internal static string ClientKey;

		internal static string SessionKey;

		internal static string TokenKey;

		internal static string NonceKey;

		internal static string DigestKey;

		internal static string SaltKey;

		internal static string VersionKey;

		internal static string RegistryKey;

		internal static string ModeKey;

		internal static string StatusKey;

		internal static string ResultKey;

		internal static string ChecksumKey;

		internal static string LocaleKey;

		internal static string OwnerKey;

		internal static string ToolKey;

		internal static string PathKey;

		internal static string CultureKey;

		internal static string FormatKey;

		internal static string TimerKey;

		internal static string PolicyKey;

		internal static string ModuleKey;

		internal static string SectionKey;

		internal static string BannerKey;

		/// <summary>
		/// This field and the nine after it are the names that DecryptLicenseData compares against
		/// and SerializeLicenseData writes. Changing the text of one changes the stored format, and
		/// older stored data then falls through as unknown names that keep their defaults.
		/// </summary>
		internal static string ExecutionsKey;

		internal static string InstancesKey;

		internal static string RuntimeKey;

		internal static string ExpirationDaysKey;

		internal static string GlobalTimeKey;

		internal static string LastRunDateKey;

		internal static string LastCheckDateKey;

		internal static string HardwareIdKey;

		internal static string EpochDateKey;

		internal static string FloatingKey;

		internal static string ExpiryKey;

		internal static string ReleaseKey;

		/// <summary>
		/// The CLR runs this once per application domain and makes other threads wait until it
		/// finishes before they can read any field.
		/// </summary>
		static LicenseKeys()
		{
			// Base64-encodes the assembly's public key token, hashes it through
			// KeyChecker.ComputeHash with the extra argument "Ye", and compares the result with a
			// fixed expected string. The fields are assigned only when the two match exactly.
			if (ResourceStrings.KeyChecker.ComputeHash(Convert.ToBase64String(typeof(LicenseKeys).Assembly.GetName().GetPublicKeyToken()), "Ye") != "RZsii0qbyClchwomE424Kc4WonG9J0SElfCXmRfon66=")
			{
				// On a mismatch this loop calls Halt without end, so the constructor never
				// returns, no field is assigned, and the access that triggered it never completes.
				while (true)
				{
					ResourceStrings.KeyChecker.Halt();
				}
			}
			// Each text comes from KeyChecker.GetString with its own fixed argument. For the ten
			// names that LicenseState uses, stored data is matched against these texts, so the
			// arguments must not change.
			ServerKey = ResourceStrings.KeyChecker.GetString(4600);
			ProductKey = ResourceStrings.KeyChecker.GetString(4646);
			ClientKey = ResourceStrings.KeyChecker.GetString(4662);
			SessionKey = ResourceStrings.KeyChecker.GetString(4712);
			TokenKey = ResourceStrings.KeyChecker.GetString(4752);
			NonceKey = ResourceStrings.KeyChecker.GetString(4784);
			DigestKey = ResourceStrings.KeyChecker.GetString(4822);
			SaltKey = ResourceStrings.KeyChecker.GetString(4864);
			VersionKey = ResourceStrings.KeyChecker.GetString(4906);
			RegistryKey = ResourceStrings.KeyChecker.GetString(4944);
			ModeKey = ResourceStrings.KeyChecker.GetString(4982);
			StatusKey = ResourceStrings.KeyChecker.GetString(5028);
			ResultKey = ResourceStrings.KeyChecker.GetString(5062);
			ChecksumKey = ResourceStrings.KeyChecker.GetString(5124);
			LocaleKey = ResourceStrings.KeyChecker.GetString(5156);
			OwnerKey = ResourceStrings.KeyChecker.GetString(5182);
			ToolKey = ResourceStrings.KeyChecker.GetString(5212);
			PathKey = ResourceStrings.KeyChecker.GetString(5236);
			CultureKey = ResourceStrings.KeyChecker.GetString(5274);
			FormatKey = ResourceStrings.KeyChecker.GetString(5306);
			TimerKey = ResourceStrings.KeyChecker.GetString(5348);
			PolicyKey = ResourceStrings.KeyChecker.GetString(5384);
			ModuleKey = ResourceStrings.KeyChecker.GetString(5422);
			SectionKey = ResourceStrings.KeyChecker.GetString(5456);
			BannerKey = ResourceStrings.KeyChecker.GetString(5492);
			ExecutionsKey = ResourceStrings.KeyChecker.GetString(5520);
			InstancesKey = ResourceStrings.KeyChecker.GetString(5526);
			RuntimeKey = ResourceStrings.KeyChecker.GetString(5532);
			ExpirationDaysKey = ResourceStrings.KeyChecker.GetString(5538);
			GlobalTimeKey = ResourceStrings.KeyChecker.GetString(5544);
			LastRunDateKey = ResourceStrings.KeyChecker.GetString(5550);
			LastCheckDateKey = ResourceStrings.KeyChecker.GetString(5556);
			HardwareIdKey = ResourceStrings.KeyChecker.GetString(5562);
			EpochDateKey = ResourceStrings.KeyChecker.GetString(5568);
			FloatingKey = ResourceStrings.KeyChecker.GetString(5574);
			ExpiryKey = ResourceStrings.KeyChecker.GetString(5580);
			ReleaseKey = ResourceStrings.KeyChecker.GetString(5588);
		}
	}

	internal partial class LicenseState
	{
		/// <summary>
		/// LastRunDate and LastCheckDate hold whole days. The constructor sets them to today at
		/// midnight, and ParseDate builds them from year, month and day only.
		/// </summary>
		internal DateTime LastRunDate;

		internal DateTime LastCheckDate;

		internal DateTime EpochDate;

		internal int ExecutionCount;

		internal int InstanceCount;

		/// <summary>
		/// Starts at 1, not 0, when no stored value overrides it.
		/// </summary>
		internal int RuntimeLimit;

		/// <summary>
		/// Unsigned 64-bit and read with ParseULong, so a stored negative nonzero value throws
		/// OverflowException and makes DecryptLicenseData return false.
		/// </summary>
		internal ulong GlobalTime;

		internal int ExpirationDays;

		/// <summary>
		/// Copied as raw text without parsing, so any string, including an empty one, is accepted.
		/// </summary>
		internal string HardwareIdValue;

		/// <summary>
		/// Defaults to true. Once stored data contains the floating name, it stays true only for
		/// the exact text that ParseBoolean accepts.
		/// </summary>
		internal bool FloatingFlag;

		/// <summary>
		/// Scratch text for SerializeLicenseData. It holds the plain name and value text while that
		/// text is built, then the returned Base64 string. AppendField relies on it being empty
		/// when each build starts.
		/// </summary>
		private string buffer;

		/// <summary>
		/// Gives every field a value before stored data is applied, so names missing from the
		/// stored text keep these defaults.
		/// </summary>
		public LicenseState()
		{
			LastRunDate = new DateTime(DateTime.Now.Year, DateTime.Now.Month, DateTime.Now.Day);
			LastCheckDate = new DateTime(DateTime.Now.Year, DateTime.Now.Month, DateTime.Now.Day);
			EpochDate = new DateTime(1700, 1, 1);
			RuntimeLimit = 1;
			HardwareIdValue = "";
			FloatingFlag = true;
			buffer = "";
		}

		/// <summary>
		/// Fills this instance from text produced by SerializeLicenseData with the same key and iv.
		/// Base64 decoding, decryption and padding checks run before the try block, so their
		/// exceptions reach the caller. Only failures while parsing values return false, and any
		/// fields parsed before the failure keep their new values.
		/// </summary>
		internal bool DecryptLicenseData(string text, byte[] key, byte[] iv)
		{
			byte[] encrypted = Convert.FromBase64String(text);
			RijndaelManaged cipher = new RijndaelManaged();
			cipher.Mode = CipherMode.CBC;
			ICryptoTransform transform = cipher.CreateDecryptor(key, iv);
			MemoryStream memory = new MemoryStream();
			CryptoStream crypto = new CryptoStream(memory, transform, CryptoStreamMode.Write);
			crypto.Write(encrypted, 0, encrypted.Length);
			// In write mode the CryptoStream holds back the last block until this call, which also
			// strips the padding. Without it, the tail of the plaintext would be missing from
			// memory.
			crypto.FlushFinalBlock();
			byte[] decrypted = memory.ToArray();
			memory.Close();
			crypto.Close();
			// Decodes UTF-16 little-endian, matching the Encoding.Unicode.GetBytes call in
			// SerializeLicenseData.
			text = Encoding.Unicode.GetString(decrypted, 0, decrypted.Length);
			try
			{
				string[] parts = text.Split(new char[1] { '|' });
				// Reads the items as name, value pairs and stops at Length / 2 pairs. For example,
				// 5 items give 2 pairs, and the unpaired fifth item is ignored.
				for (int i = 0; i < parts.Length / 2; i++)
				{
					// Names are compared ordinally and exactly. A name matching none of the ten
					// keys is skipped, and a repeated name is applied again, so its last value
					// wins.
					if (parts[i * 2] == DecryptingLicenseProvider.LicenseKeys.ExecutionsKey)
					{
						ExecutionCount = ParseInt(parts[i * 2 + 1]);
					}
					else if (parts[i * 2] == DecryptingLicenseProvider.LicenseKeys.InstancesKey)
					{
						InstanceCount = ParseInt(parts[i * 2 + 1]);
					}
					else if (parts[i * 2] == DecryptingLicenseProvider.LicenseKeys.RuntimeKey)
					{
						RuntimeLimit = ParseInt(parts[i * 2 + 1]);
					}
					else if (parts[i * 2] == DecryptingLicenseProvider.LicenseKeys.ExpirationDaysKey)
					{
						ExpirationDays = ParseInt(parts[i * 2 + 1]);
					}
					else if (parts[i * 2] == DecryptingLicenseProvider.LicenseKeys.GlobalTimeKey)
					{
						GlobalTime = ParseULong(parts[i * 2 + 1]);
					}
					else if (parts[i * 2] == DecryptingLicenseProvider.LicenseKeys.LastRunDateKey)
					{
						LastRunDate = ParseDate(parts[i * 2 + 1]);
					}
					else if (parts[i * 2] == DecryptingLicenseProvider.LicenseKeys.LastCheckDateKey)
					{
						LastCheckDate = ParseDate(parts[i * 2 + 1]);
					}
					else if (parts[i * 2] == DecryptingLicenseProvider.LicenseKeys.EpochDateKey)
					{
						EpochDate = ParseDate(parts[i * 2 + 1]);
					}
					else if (parts[i * 2] == DecryptingLicenseProvider.LicenseKeys.FloatingKey)
					{
						FloatingFlag = ParseBoolean(parts[i * 2 + 1]);
					}
					else if (parts[i * 2] == DecryptingLicenseProvider.LicenseKeys.HardwareIdKey)
					{
						HardwareIdValue = parts[i * 2 + 1];
					}
				}
			}
			catch
			{
				// Reached on FormatException or OverflowException from a number, or on bad date
				// text. Assignments already made are not undone.
				return false;
			}
			return true;
		}

		/// <summary>
		/// Returns true only for an exact, case-sensitive match with the text from
		/// KeyChecker.GetString(5594). Any other text, including empty or null, gives false.
		/// </summary>
		internal bool ParseBoolean(string text)
		{
			if (text == ResourceStrings.KeyChecker.GetString(5594))
			{
				return true;
			}
			return false;
		}

		/// <summary>
		/// Convert.ToInt32 returns 0 for null, throws FormatException for non-numeric text, and
		/// throws OverflowException outside the Int32 range. DecryptLicenseData catches these
		/// exceptions.
		/// </summary>
		internal int ParseInt(string text)
		{
			return Convert.ToInt32(text);
		}

		/// <summary>
		/// Follows the same rules as ParseInt but for UInt64, so a minus sign on a nonzero value
		/// throws OverflowException.
		/// </summary>
		internal ulong ParseULong(string text)
		{
			return Convert.ToUInt64(text);
		}

		/// <summary>
		/// Reads the first eight characters as four year digits, two month digits and two day
		/// digits, with no separators, and ignores any characters after the eighth. Shorter text
		/// makes Substring throw, and an impossible month or day makes the DateTime constructor
		/// throw.
		/// </summary>
		internal DateTime ParseDate(string text)
		{
			string year = text.Substring(0, 4);
			string month = text.Substring(4, 2);
			string day = text.Substring(6, 2);
			return new DateTime(Convert.ToInt32(year), Convert.ToInt32(month), Convert.ToInt32(day));
		}

		/// <summary>
		/// Writes the ten fields as name and value items, encrypts the UTF-16 text in CBC mode and
		/// returns it as Base64. The reader pairs items by position, so each AppendField must be
		/// followed by exactly one AppendValue. The order of the pairs does not matter to
		/// DecryptLicenseData.
		/// </summary>
		internal string SerializeLicenseData(byte[] key, byte[] iv)
		{
			// Clearing first makes the first AppendField skip the separator, and also discards the
			// Base64 text left by the previous call.
			buffer = "";
			AppendField(DecryptingLicenseProvider.LicenseKeys.ExecutionsKey);
			AppendValue(ExecutionCount);
			AppendField(DecryptingLicenseProvider.LicenseKeys.InstancesKey);
			AppendValue(InstanceCount);
			AppendField(DecryptingLicenseProvider.LicenseKeys.RuntimeKey);
			AppendValue(RuntimeLimit);
			AppendField(DecryptingLicenseProvider.LicenseKeys.ExpirationDaysKey);
			AppendValue(ExpirationDays);
			AppendField(DecryptingLicenseProvider.LicenseKeys.GlobalTimeKey);
			AppendValue(GlobalTime);
			AppendField(DecryptingLicenseProvider.LicenseKeys.LastRunDateKey);
			AppendValue(LastRunDate);
			AppendField(DecryptingLicenseProvider.LicenseKeys.LastCheckDateKey);
			AppendValue(LastCheckDate);
			AppendField(DecryptingLicenseProvider.LicenseKeys.EpochDateKey);
			AppendValue(EpochDate);
			AppendField(DecryptingLicenseProvider.LicenseKeys.FloatingKey);
			AppendValue(FloatingFlag);
			AppendField(DecryptingLicenseProvider.LicenseKeys.HardwareIdKey);
			AppendValue(HardwareIdValue);
			// With the default 128-bit block, key must be 16, 24 or 32 bytes and iv must be 16
			// bytes, otherwise CreateEncryptor throws.
			byte[] bytes = Encoding.Unicode.GetBytes(buffer);
			RijndaelManaged cipher = new RijndaelManaged();
			cipher.Mode = CipherMode.CBC;
			ICryptoTransform transform = cipher.CreateEncryptor(key, iv);
			MemoryStream memory = new MemoryStream();
			CryptoStream crypto = new CryptoStream(memory, transform, CryptoStreamMode.Write);
			crypto.Write(bytes, 0, bytes.Length);
			// Pads and writes the final block. Calling ToArray before this would miss that block.
			crypto.FlushFinalBlock();
			byte[] encrypted = memory.ToArray();
			memory.Close();
			crypto.Close();
			buffer = Convert.ToBase64String(encrypted);
			return buffer;
		}

		/// <summary>
		/// Adds one item, preceded by the separator from KeyChecker.GetString(5600) unless buffer
		/// is still empty, so n items get n - 1 separators. For example, three items give item,
		/// separator, item, separator, item.
		/// </summary>
		internal void AppendField(string text)
		{
			if (buffer.Length > 0)
			{
				buffer += ResourceStrings.KeyChecker.GetString(5600);
			}
			buffer += text;
		}
	}

	/// <summary>
	/// Casts sink to Ue.IEventSink and forwards mode. In this and the wrappers below, a wrong
	/// runtime type for a cast argument throws InvalidCastException.
	/// </summary>
	[MethodImpl(MethodImplOptions.NoInlining)]
	internal static void AssignLicense(object sink, a.DisplayMode mode)
	{
		((Ue.IEventSink)sink).SetDisplayMode(mode);
	}

	/// <summary>
	/// Reads the usage mode of the given context, whereas GetLicenseUsageMode asks LicenseManager.
	/// </summary>
	[MethodImpl(MethodImplOptions.NoInlining)]
	internal static LicenseUsageMode GetContextUsageMode(object context)
	{
		return ((LicenseContext)context).UsageMode;
	}

	/// <summary>
	/// The assembly argument must be an Assembly or null, otherwise the cast throws before the
	/// lookup.
	/// </summary>
	[MethodImpl(MethodImplOptions.NoInlining)]
	internal static object GetSavedLicenseKey2(object context, Type type, object assembly)
	{
		return ((LicenseContext)context).GetSavedLicenseKey(type, (Assembly)assembly);
	}

	[MethodImpl(MethodImplOptions.NoInlining)]
	internal static object GetCurrentDomain()
	{
		return AppDomain.CurrentDomain;
	}

	/// <summary>
	/// Returns the assemblies loaded at the moment of the call. Assemblies loaded later do not
	/// appear in that array.
	/// </summary>
	[MethodImpl(MethodImplOptions.NoInlining)]
	internal static object GetDomainAssemblies(object domain)
	{
		return ((AppDomain)domain).GetAssemblies();
	}

	/// <summary>
	/// Forwards the text to ComputeMd5Hex and returns its result unchanged.
	/// </summary>
	[MethodImpl(MethodImplOptions.NoInlining)]
	internal static object ResolveResourceName(object text)
	{
		return ComputeMd5Hex((string)text);
	}

	/// <summary>
	/// This method and ResolveAlias forward to BuildLicensePath and BuildTempLicensePath
	/// respectively.
	/// </summary>
	[MethodImpl(MethodImplOptions.NoInlining)]
	internal static object ResolvePath(object text)
	{
		return BuildLicensePath((string)text);
	}

	[MethodImpl(MethodImplOptions.NoInlining)]
	internal static object ResolveAlias(object text)
	{
		return BuildTempLicensePath((string)text);
	}

	[MethodImpl(MethodImplOptions.NoInlining)]
	internal static void SetSavedLicenseKey2(object context, Type type, object key)
	{
		((LicenseContext)context).SetSavedLicenseKey(type, (string)key);
	}

	/// <summary>
	/// Casts data to LicenseData and returns the result of IsKeyValid.
	/// </summary>
	[MethodImpl(MethodImplOptions.NoInlining)]
	internal static bool CheckLicenseState(int value, object data)
	{
		return IsKeyValid(value, (LicenseData)data);
	}

	/// <summary>
	/// Hashtable order is undefined, so callers cannot rely on the order of entries. The enumerator
	/// starts before the first entry, so AdvanceEnumerator must return true before GetDictionaryKey
	/// or GetDictionaryValue is read.
	/// </summary>
	[MethodImpl(MethodImplOptions.NoInlining)]
	internal static object GetHashtableEnumerator(object table)
	{
		return ((Hashtable)table).GetEnumerator();
	}

	[MethodImpl(MethodImplOptions.NoInlining)]
	internal static object GetDictionaryKey(object enumerator)
	{
		return ((IDictionaryEnumerator)enumerator).Key;
	}

	[MethodImpl(MethodImplOptions.NoInlining)]
	internal static object GetDictionaryValue(object enumerator)
	{
		return ((IDictionaryEnumerator)enumerator).Value;
	}

	/// <summary>
	/// Uses ordinal, case-sensitive string inequality. Two nulls count as equal, while null and
	/// empty count as different.
	/// </summary>
	[MethodImpl(MethodImplOptions.NoInlining)]
	internal static bool AreStringsDifferent(object first, object second)
	{
		return (string)first != (string)second;
	}

	/// <summary>
	/// Returns false once it moves past the last entry, after which Key and Value throw
	/// InvalidOperationException.
	/// </summary>
	[MethodImpl(MethodImplOptions.NoInlining)]
	internal static bool AdvanceEnumerator(object enumerator)
	{
		return ((IEnumerator)enumerator).MoveNext();
	}

	/// <summary>
	/// Positive when first is later. For example, the 10th minus the 3rd of the same month gives 7
	/// days, and swapping the arguments gives -7 days.
	/// </summary>
	[MethodImpl(MethodImplOptions.NoInlining)]
	internal static TimeSpan GetDateDifference(DateTime first, DateTime second)
	{
		return first - second;
	}

	[MethodImpl(MethodImplOptions.NoInlining)]
	internal static double GetAbsoluteValue(double value)
	{
		return Math.Abs(value);
	}

	/// <summary>
	/// Fills every element of the array, and a Random created with the same seed yields the same
	/// bytes.
	/// </summary>
	[MethodImpl(MethodImplOptions.NoInlining)]
	internal static void FillRandomBytes(object random, object bytes)
	{
		((Random)random).NextBytes((byte[])bytes);
	}

	/// <summary>
	/// Array.Copy throws when either range runs past its array.
	/// </summary>
	[MethodImpl(MethodImplOptions.NoInlining)]
	internal static void CopyArrayElements(object source, int sourceIndex, object destination, int destinationIndex, int length)
	{
		Array.Copy((Array)source, sourceIndex, (Array)destination, destinationIndex, length);
	}

	[MethodImpl(MethodImplOptions.NoInlining)]
	internal static object TransformBytes(object sender, object bytes)
	{
		return ((ActivationRequestSender)sender).SendRequest((byte[])bytes);
	}

	/// <summary>
	/// Encodes only length bytes starting at offset. For example, offset 2 and length 3 of a 6-byte
	/// array give 4 Base64 characters.
	/// </summary>
	[MethodImpl(MethodImplOptions.NoInlining)]
	internal static object EncodeBase64Range(object bytes, int offset, int length)
	{
		return Convert.ToBase64String((byte[])bytes, offset, length);
	}

	/// <summary>
	/// GetCallingAssembly reports the assembly of whatever method called this wrapper. NoInlining
	/// keeps this frame separate, so inlining cannot shift the result one caller further out.
	/// </summary>
	[MethodImpl(MethodImplOptions.NoInlining)]
	internal static object GetCallerAssembly()
	{
		return Assembly.GetCallingAssembly();
	}

	/// <summary>
	/// Returns the index of the added item, which equals the count before the call.
	/// </summary>
	[MethodImpl(MethodImplOptions.NoInlining)]
	internal static int AddToList(object list, object item)
	{
		return ((ArrayList)list).Add(item);
	}

	/// <summary>
	/// GetEntryAssembly can return null when the process was not started from a managed executable.
	/// </summary>
	[MethodImpl(MethodImplOptions.NoInlining)]
	internal static object GetProgramAssembly()
	{
		return Assembly.GetEntryAssembly();
	}

	/// <summary>
	/// Returns the assembly that contains this class, whichever assembly calls the method.
	/// </summary>
	[MethodImpl(MethodImplOptions.NoInlining)]
	internal static object GetRunningAssembly()
	{
		return Assembly.GetExecutingAssembly();
	}

	/// <summary>
	/// Replaces every ordinal occurrence. An empty oldValue throws ArgumentException, and a null
	/// newValue removes the matches.
	/// </summary>
	[MethodImpl(MethodImplOptions.NoInlining)]
	internal static object ReplaceText(object text, object oldValue, object newValue)
	{
		return ((string)text).Replace((string)oldValue, (string)newValue);
	}

	/// <summary>
	/// Throws ArgumentOutOfRangeException for an index below 0 or at or past Count.
	/// </summary>
	[MethodImpl(MethodImplOptions.NoInlining)]
	internal static object GetListItem(object list, int index)
	{
		return ((ArrayList)list)[index];
	}

	[MethodImpl(MethodImplOptions.NoInlining)]
	internal static object GetResourceNames(object assembly)
	{
		return ((Assembly)assembly).GetManifestResourceNames();
	}

	/// <summary>
	/// Uppercases with the current culture's rules, so the result can differ between cultures.
	/// </summary>
	[MethodImpl(MethodImplOptions.NoInlining)]
	internal static object ToUpperText(object text)
	{
		return ((string)text).ToUpper();
	}

	/// <summary>
	/// Returns the number of bytes actually read, which can be less than count; 0 means the end of
	/// the stream.
	/// </summary>
	[MethodImpl(MethodImplOptions.NoInlining)]
	internal static int ReadStreamBytes(object stream, object bytes, int offset, int count)
	{
		return ((Stream)stream).Read((byte[])bytes, offset, count);
	}

	[MethodImpl(MethodImplOptions.NoInlining)]
	internal static int GetListCount(object list)
	{
		return ((ArrayList)list).Count;
	}

	/// <summary>
	/// Returns the result of GetEntryPath unchanged.
	/// </summary>
	[MethodImpl(MethodImplOptions.NoInlining)]
	internal static object GetDefaultState()
	{
		return GetEntryPath();
	}

	[MethodImpl(MethodImplOptions.NoInlining)]
	internal static object GetBaseDirectory(object domain)
	{
		return ((AppDomain)domain).BaseDirectory;
	}

	/// <summary>
	/// Compares with Equals and returns -1 when item is not in the list.
	/// </summary>
	[MethodImpl(MethodImplOptions.NoInlining)]
	internal static int FindListIndex(object list, object item)
	{
		return ((ArrayList)list).IndexOf(item);
	}

	[MethodImpl(MethodImplOptions.NoInlining)]
	internal static object GetSetupInformation(object domain)
	{
		return ((AppDomain)domain).SetupInformation;
	}

	[MethodImpl(MethodImplOptions.NoInlining)]
	internal static object GetPrivateBinPath(object setup)
	{
		return ((AppDomainSetup)setup).PrivateBinPath;
	}

	/// <summary>
	/// Returns null when nothing is stored under the name.
	/// </summary>
	[MethodImpl(MethodImplOptions.NoInlining)]
	internal static object GetDomainData(object domain, object name)
	{
		return ((AppDomain)domain).GetData((string)name);
	}

	/// <summary>
	/// Searches only the top level of path, not subdirectories. A missing directory throws
	/// DirectoryNotFoundException.
	/// </summary>
	[MethodImpl(MethodImplOptions.NoInlining)]
	internal static object GetDirectoryFiles(object path, object pattern)
	{
		return Directory.GetFiles((string)path, (string)pattern);
	}

	[MethodImpl(MethodImplOptions.NoInlining)]
	internal static object GetCurrentLicenseContext()
	{
		return LicenseManager.CurrentContext;
	}

	/// <summary>
	/// LicenseManager.CurrentContext and UsageMode are process-wide values, unlike the context
	/// passed to GetContextUsageMode.
	/// </summary>
	[MethodImpl(MethodImplOptions.NoInlining)]
	internal static LicenseUsageMode GetLicenseUsageMode()
	{
		return LicenseManager.UsageMode;
	}

	[MethodImpl(MethodImplOptions.NoInlining)]
	internal static void ProcessKeyBytes(object bytes)
	{
		be.HostApplication.ProcessKeyBytes((byte[])bytes);
	}

	[MethodImpl(MethodImplOptions.NoInlining)]
	internal static object GetCurrentProcessInfo()
	{
		return Process.GetCurrentProcess();
	}

	/// <summary>
	/// Returns IntPtr.Zero when the process has no main window.
	/// </summary>
	[MethodImpl(MethodImplOptions.NoInlining)]
	internal static IntPtr GetMainWindowHandle(object process)
	{
		return ((Process)process).MainWindowHandle;
	}

	[MethodImpl(MethodImplOptions.NoInlining)]
	internal static void DisplayMessage(object text)
	{
		ShowMessage((string)text);
	}

	/// <summary>
	/// From here to GetLicenseStatus, each method casts sink to Ue.IEventSink and makes one getter
	/// call, setter call or property assignment.
	/// </summary>
	[MethodImpl(MethodImplOptions.NoInlining)]
	internal static b.LicenseMode GetLicenseInstance(object sink)
	{
		return ((Ue.IEventSink)sink).GetLicenseMode();
	}

	[MethodImpl(MethodImplOptions.NoInlining)]
	internal static a.DisplayMode GetLicenseData(object sink)
	{
		return ((Ue.IEventSink)sink).GetDisplayMode();
	}

	[MethodImpl(MethodImplOptions.NoInlining)]
	internal static void SetActiveFlag(object sink, bool value)
	{
		((Ue.IEventSink)sink).SetActive(value);
	}

	[MethodImpl(MethodImplOptions.NoInlining)]
	internal static void SetValidFlag(object sink, bool value)
	{
		((Ue.IEventSink)sink).SetValid(value);
	}

	[MethodImpl(MethodImplOptions.NoInlining)]
	internal static void SetExecutionCount(object sink, int value)
	{
		((Ue.IEventSink)sink).Executions = value;
	}

	[MethodImpl(MethodImplOptions.NoInlining)]
	internal static void SetCounterValue(object sink, int value)
	{
		((Ue.IEventSink)sink).SetCounter(value);
	}

	[MethodImpl(MethodImplOptions.NoInlining)]
	internal static void SetInactiveFlag(object sink, bool value)
	{
		((Ue.IEventSink)sink).SetInactive(value);
	}

	[MethodImpl(MethodImplOptions.NoInlining)]
	internal static void SetExpirationDate(object sink, DateTime value)
	{
		((Ue.IEventSink)sink).ExpirationDate = value;
	}

	[MethodImpl(MethodImplOptions.NoInlining)]
	internal static void SetRevokedFlag(object sink, bool value)
	{
		((Ue.IEventSink)sink).SetRevoked(value);
	}

	[MethodImpl(MethodImplOptions.NoInlining)]
	internal static void SetExpirationDays(object sink, int value)
	{
		((Ue.IEventSink)sink).ExpirationDays = value;
	}

	[MethodImpl(MethodImplOptions.NoInlining)]
	internal static void SetLimitValue(object sink, int value)
	{
		((Ue.IEventSink)sink).SetLimit(value);
	}

	[MethodImpl(MethodImplOptions.NoInlining)]
	internal static void SetTrialFlag(object sink, bool value)
	{
		((Ue.IEventSink)sink).SetTrial(value);
	}

	/// <summary>
	/// Takes an int while LicenseState.GlobalTime is a ulong, so passing that field needs an
	/// explicit conversion, and values above int.MaxValue change under it.
	/// </summary>
	[MethodImpl(MethodImplOptions.NoInlining)]
	internal static void SetGlobalTime(object sink, int value)
	{
		((Ue.IEventSink)sink).GlobalTime = value;
	}

	[MethodImpl(MethodImplOptions.NoInlining)]
	internal static void SetRuntimeValue(object sink, int value)
	{
		((Ue.IEventSink)sink).SetRuntimeValue(value);
	}

	[MethodImpl(MethodImplOptions.NoInlining)]
	internal static void SetOfflineFlag(object sink, bool value)
	{
		((Ue.IEventSink)sink).SetOffline(value);
	}

	[MethodImpl(MethodImplOptions.NoInlining)]
	internal static void SetInstanceCount(object sink, int value)
	{
		((Ue.IEventSink)sink).Instances = value;
	}

	[MethodImpl(MethodImplOptions.NoInlining)]
	internal static void SetStrictFlag(object sink, bool value)
	{
		((Ue.IEventSink)sink).SetStrict(value);
	}

	[MethodImpl(MethodImplOptions.NoInlining)]
	internal static void SetRuntimeLimit(object sink, int value)
	{
		((Ue.IEventSink)sink).Runtime = value;
	}

	[MethodImpl(MethodImplOptions.NoInlining)]
	internal static object GetLicenseStatus(object sink)
	{
		return ((Ue.IEventSink)sink).GetStatus();
	}

	[MethodImpl(MethodImplOptions.NoInlining)]
	internal static void ClearSortedList(object list)
	{
		((SortedList)list).Clear();
	}

	/// <summary>
	/// SortedList.Add throws ArgumentException for a duplicate key and ArgumentNullException for a
	/// null key, so the same keys can be added again only after ClearSortedList.
	/// </summary>
	[MethodImpl(MethodImplOptions.NoInlining)]
	internal static void AddToSortedList(object list, object key, object value)
	{
		((SortedList)list).Add(key, value);
	}

	[MethodImpl(MethodImplOptions.NoInlining)]
	internal static void SetNetworkFlag(object sink, bool value)
	{
		((Ue.IEventSink)sink).SetNetwork(value);
	}

	[MethodImpl(MethodImplOptions.NoInlining)]
	internal static void SetLicenseServer(object sink, object value)
	{
		((Ue.IEventSink)sink).LicenseServer = (string)value;
	}

	[MethodImpl(MethodImplOptions.NoInlining)]
	internal static void SetFloatingLicense(object sink, bool value)
	{
		((Ue.IEventSink)sink).FloatingLicense = value;
	}

	[MethodImpl(MethodImplOptions.NoInlining)]
	internal static void SetLicenseKeyText(object sink, object value)
	{
		((Ue.IEventSink)sink).SetLicenseKeyText((string)value);
	}

	[MethodImpl(MethodImplOptions.NoInlining)]
	internal static void SetHardwareId(object sink, object value)
	{
		((Ue.IEventSink)sink).HardwareID = (string)value;
	}

	[MethodImpl(MethodImplOptions.NoInlining)]
	internal static void SetLockedFlag(object sink, bool value)
	{
		((Ue.IEventSink)sink).SetLocked(value);
	}

	[MethodImpl(MethodImplOptions.NoInlining)]
	internal static void SetDisposedFlag(object sink, bool value)
	{
		((Ue.IEventSink)sink).SetDisposed(value);
	}

	[MethodImpl(MethodImplOptions.NoInlining)]
	internal static void SetSecureFlag(object sink, bool value)
	{
		((Ue.IEventSink)sink).SetSecure(value);
	}

	[MethodImpl(MethodImplOptions.NoInlining)]
	internal static void SetDebugFlag(object sink, bool value)
	{
		((Ue.IEventSink)sink).SetDebug(value);
	}

	[MethodImpl(MethodImplOptions.NoInlining)]
	internal static void SetCheckedFlag(object sink, bool value)
	{
		((Ue.IEventSink)sink).SetChecked(value);
	}

	[MethodImpl(MethodImplOptions.NoInlining)]
	internal static void SetAuditFlag(object sink, bool value)
	{
		((Ue.IEventSink)sink).SetAudit(value);
	}

	[MethodImpl(MethodImplOptions.NoInlining)]
	internal static void SetEnabledFlag(object sink, bool value)
	{
		((Ue.IEventSink)sink).SetEnabled(value);
	}

	[MethodImpl(MethodImplOptions.NoInlining)]
	internal static void SetAttemptCount(object sink, int value)
	{
		((Ue.IEventSink)sink).SetAttemptCount(value);
	}

	[MethodImpl(MethodImplOptions.NoInlining)]
	internal static void SetSyncFlag(object sink, bool value)
	{
		((Ue.IEventSink)sink).SetSync(value);
	}

	/// <summary>
	/// This method, CloseSession, EndSession and StopSession each stop the timer of a different
	/// type: UsageCountChecker, LicenseStartupHandler, DateTimeChecker and TrialDaysChecker.
	/// </summary>
	[MethodImpl(MethodImplOptions.NoInlining)]
	internal static void FinishSession(object checker)
	{
		((UsageCountChecker)checker).StopTimer();
	}

	[MethodImpl(MethodImplOptions.NoInlining)]
	internal static void CloseSession(object handler)
	{
		((LicenseStartupHandler)handler).StopTimer();
	}

	[MethodImpl(MethodImplOptions.NoInlining)]
	internal static void EndSession(object checker)
	{
		((DateTimeChecker)checker).StopTimer();
	}

	[MethodImpl(MethodImplOptions.NoInlining)]
	internal static void StopSession(object checker)
	{
		((TrialDaysChecker)checker).StopTimer();
	}

	/// <summary>
	/// ProcessName carries no path or extension, which is the form GetProcessesByName expects.
	/// </summary>
	[MethodImpl(MethodImplOptions.NoInlining)]
	internal static object GetProcessName(object process)
	{
		return ((Process)process).ProcessName;
	}

	/// <summary>
	/// Returns an empty array when no process matches, and the result includes the current process
	/// when its name matches.
	/// </summary>
	[MethodImpl(MethodImplOptions.NoInlining)]
	internal static object GetProcessesByName(object name)
	{
		return Process.GetProcessesByName((string)name);
	}

	/// <summary>
	/// Math.Abs throws OverflowException for int.MinValue, since its positive value does not fit in
	/// an int.
	/// </summary>
	[MethodImpl(MethodImplOptions.NoInlining)]
	internal static int GetAbsoluteInt(int value)
	{
		return Math.Abs(value);
	}

	/// <summary>
	/// Returns a negative value, zero or a positive value as first is earlier than, equal to or
	/// later than second. Only ticks are compared, and Kind is ignored.
	/// </summary>
	[MethodImpl(MethodImplOptions.NoInlining)]
	internal static int CompareDates(DateTime first, DateTime second)
	{
		return DateTime.Compare(first, second);
	}

	/// <summary>
	/// Inclusive, so equal dates give true.
	/// </summary>
	[MethodImpl(MethodImplOptions.NoInlining)]
	internal static bool IsDateAtOrAfter(DateTime first, DateTime second)
	{
		return first >= second;
	}

	internal static bool AlwaysTrue()
	{
		return true;
	}

	internal static bool AlwaysFalse()
	{
		return false;
	}

	/// <summary>
	/// This wrapper and those through ToBase64Text split the encryption in SerializeLicenseData
	/// into single steps. They must run in this order: set Mode, CreateEncryptor2,
	/// WriteStreamBytes2, FlushCryptoStream2, GetMemoryStreamArray2. Mode is read when the
	/// encryptor is created, and the last block reaches the memory stream only on the flush.
	/// </summary>
	[MethodImpl(MethodImplOptions.NoInlining)]
	internal static void SetCipherMode2(object algorithm, CipherMode mode)
	{
		((SymmetricAlgorithm)algorithm).Mode = mode;
	}

	[MethodImpl(MethodImplOptions.NoInlining)]
	internal static object CreateEncryptor2(object algorithm, object key, object iv)
	{
		return ((SymmetricAlgorithm)algorithm).CreateEncryptor((byte[])key, (byte[])iv);
	}

	/// <summary>
	/// Encoding.Unicode is UTF-16 little-endian, the encoding LicenseState uses for its text.
	/// </summary>
	[MethodImpl(MethodImplOptions.NoInlining)]
	internal static object GetUnicodeEncoding2()
	{
		return Encoding.Unicode;
	}

	[MethodImpl(MethodImplOptions.NoInlining)]
	internal static object GetEncodedBytes(object encoding, object text)
	{
		return ((Encoding)encoding).GetBytes((string)text);
	}

	[MethodImpl(MethodImplOptions.NoInlining)]
	internal static void WriteStreamBytes2(object stream, object bytes, int offset, int count)
	{
		((Stream)stream).Write((byte[])bytes, offset, count);
	}

	[MethodImpl(MethodImplOptions.NoInlining)]
	internal static void FlushCryptoStream2(object stream)
	{
		((CryptoStream)stream).FlushFinalBlock();
	}

	[MethodImpl(MethodImplOptions.NoInlining)]
	internal static object GetMemoryStreamArray2(object stream)
	{
		return ((MemoryStream)stream).ToArray();
	}

	/// <summary>
	/// Closing a CryptoStream also closes the stream it wraps, and MemoryStream.ToArray still works
	/// after the MemoryStream is closed.
	/// </summary>
	[MethodImpl(MethodImplOptions.NoInlining)]
	internal static void CloseStream2(object stream)
	{
		((Stream)stream).Close();
	}

	[MethodImpl(MethodImplOptions.NoInlining)]
	internal static object ToBase64Text(object bytes)
	{
		return Convert.ToBase64String((byte[])bytes);
	}

	internal static bool IsAlwaysEnabled()
	{
		return true;
	}

	internal static bool IsNeverEnabled()
	{
		return false;
	}
}
