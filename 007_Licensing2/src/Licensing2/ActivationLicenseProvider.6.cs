/*
 * Keeps the activation provider's saved license counters and wraps framework and License2 calls in
 * small static methods. KeyTable fills its static key strings from SecurityChecks.StringTable
 * once, in its static constructor, before LicenseState reads them. LicenseState.SaveState writes
 * alternating key and value fields into its private buffer, turns the text into UTF-16 bytes,
 * encrypts them with Rijndael in CBC mode and returns Base64. LoadState runs the same steps
 * backwards with the same key and IV and fills the fields whose keys it recognises. The remaining
 * static methods cast their object arguments and make one call each.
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
using c;
using Ie;
using Ze;

namespace Licensing2
{
	internal partial class ActivationLicenseProvider : LicenseProvider
	{
		/// <summary>
		/// Holds the names used as keys in the saved state text; LoadState and SaveState match
		/// fields against these by plain string equality.
		/// </summary>
		internal class KeyTable
		{
			internal static string SettingKey1;
			internal static string SettingKey2;
			internal static string SettingKey3;
			internal static string SettingKey4;
			internal static string SettingKey5;
			internal static string SettingKey6;
			internal static string SettingKey7;
			internal static string SettingKey8;
			internal static string SettingKey9;
			internal static string SettingKey10;
			internal static string SettingKey11;
			internal static string SettingKey12;
			internal static string SettingKey13;
			internal static string SettingKey14;
			internal static string SettingKey15;
			internal static string SettingKey16;
			internal static string SettingKey17;
			internal static string SettingKey18;
			internal static string SettingKey19;
			internal static string SettingKey20;
			internal static string SettingKey21;
			internal static string SettingKey22;
			internal static string SettingKey23;
			internal static string SettingKey24;
			internal static string SettingKey25;
			internal static string ExecutionsKey;
			internal static string RuntimeKey;
			internal static string InstancesKey;
			internal static string GlobalTimeKey;
			internal static string ChecksumKey;
			internal static string InstallDateKey;
			internal static string LastRunDateKey;
			internal static string HardwareIdKey;
			internal static string ExpiryBaseDateKey;
			internal static string FloatingKey;
			internal static string SettingKey38;
			internal static string SettingKey39;

			/// <summary>
			/// Runs once per AppDomain before any field is first read, so every key is set before
			/// LicenseState uses it; an exception from Ke here surfaces as
			/// TypeInitializationException on this and every later access.
			/// </summary>
			static KeyTable()
			{
				SettingKey1 = SecurityChecks.StringTable.Ke(4600);
				SettingKey2 = SecurityChecks.StringTable.Ke(4646);
				SettingKey3 = SecurityChecks.StringTable.Ke(4662);
				SettingKey4 = SecurityChecks.StringTable.Ke(4712);
				SettingKey5 = SecurityChecks.StringTable.Ke(4752);
				SettingKey6 = SecurityChecks.StringTable.Ke(4784);
				SettingKey7 = SecurityChecks.StringTable.Ke(4822);
				SettingKey8 = SecurityChecks.StringTable.Ke(4864);
				SettingKey9 = SecurityChecks.StringTable.Ke(4906);
				SettingKey10 = SecurityChecks.StringTable.Ke(4944);
				SettingKey11 = SecurityChecks.StringTable.Ke(4982);
				SettingKey12 = SecurityChecks.StringTable.Ke(5028);
				SettingKey13 = SecurityChecks.StringTable.Ke(5062);
				SettingKey14 = SecurityChecks.StringTable.Ke(5124);
				SettingKey15 = SecurityChecks.StringTable.Ke(5156);
				SettingKey16 = SecurityChecks.StringTable.Ke(5182);
				SettingKey17 = SecurityChecks.StringTable.Ke(5212);
				SettingKey18 = SecurityChecks.StringTable.Ke(5236);
				SettingKey19 = SecurityChecks.StringTable.Ke(5274);
				SettingKey20 = SecurityChecks.StringTable.Ke(5306);
				SettingKey21 = SecurityChecks.StringTable.Ke(5348);
				SettingKey22 = SecurityChecks.StringTable.Ke(5384);
				SettingKey23 = SecurityChecks.StringTable.Ke(5422);
				SettingKey24 = SecurityChecks.StringTable.Ke(5456);
				SettingKey25 = SecurityChecks.StringTable.Ke(5492);
				// ExecutionsKey through FloatingKey name the fields that LoadState and SaveState
				// exchange.
				ExecutionsKey = SecurityChecks.StringTable.Ke(5520);
				RuntimeKey = SecurityChecks.StringTable.Ke(5526);
				InstancesKey = SecurityChecks.StringTable.Ke(5532);
				GlobalTimeKey = SecurityChecks.StringTable.Ke(5538);
				ChecksumKey = SecurityChecks.StringTable.Ke(5544);
				InstallDateKey = SecurityChecks.StringTable.Ke(5550);
				LastRunDateKey = SecurityChecks.StringTable.Ke(5556);
				HardwareIdKey = SecurityChecks.StringTable.Ke(5562);
				ExpiryBaseDateKey = SecurityChecks.StringTable.Ke(5568);
				FloatingKey = SecurityChecks.StringTable.Ke(5574);
				SettingKey38 = SecurityChecks.StringTable.Ke(5580);
				SettingKey39 = SecurityChecks.StringTable.Ke(5588);
			}
		}

		internal partial class LicenseState
		{
			/// <summary>
			/// Fields start at the constructor's defaults and change only when LoadState finds
			/// their key, so a key missing from the saved text keeps its default.
			/// </summary>
			internal DateTime InstallDate;
			internal DateTime LastRunDate;
			internal DateTime ExpiryBaseDate;
			internal int Executions;
			internal int Runtime;
			internal int Instances;
			internal ulong Checksum;
			internal int GlobalTime;
			internal string HardwareId;
			internal bool IsEnabled;
			/// <summary>
			/// Scratch text shared by SaveState and AppendField; after SaveState it holds the
			/// returned Base64 string.
			/// </summary>
			private string buffer;

			public LicenseState()
			{
				// Install and last-run dates start at today's local date with the time cut to
				// midnight, the same day-only precision that ParseDateValue restores.
				this.InstallDate = new DateTime(DateTime.Now.Year, DateTime.Now.Month, DateTime.Now.Day);
				this.LastRunDate = new DateTime(DateTime.Now.Year, DateTime.Now.Month, DateTime.Now.Day);
				// Starts at a fixed early date until a loaded value replaces it.
				this.ExpiryBaseDate = new DateTime(1700, 1, 1);
				this.Instances = 1;
				this.HardwareId = "";
				this.IsEnabled = true;
				this.buffer = "";
			}

			/// <summary>
			/// Returns true when the decrypted text parses. key and iv must match those given to
			/// SaveState; RijndaelManaged defaults to 128-bit blocks with PKCS7 padding, so iv must
			/// be 16 bytes and key 16, 24 or 32 bytes.
			/// </summary>
			internal bool LoadState(string data, byte[] key, byte[] iv)
			{
				// Base64 decoding and decryption run before the try block, so malformed Base64
				// (FormatException) or a wrong key that yields bad padding
				// (CryptographicException) reaches the caller instead of returning false.
				byte[] bytes = Convert.FromBase64String(data);
				RijndaelManaged rijndaelManaged = new RijndaelManaged();
				rijndaelManaged.Mode = CipherMode.CBC;
				ICryptoTransform transform = rijndaelManaged.CreateDecryptor(key, iv);
				MemoryStream memoryStream = new MemoryStream();
				CryptoStream cryptoStream = new CryptoStream(memoryStream, transform, CryptoStreamMode.Write);
				cryptoStream.Write(bytes, 0, bytes.Length);
				// FlushFinalBlock processes the last block and strips its padding; without it the
				// tail of the plaintext would be missing from memoryStream.
				cryptoStream.FlushFinalBlock();
				byte[] decrypted = memoryStream.ToArray();
				memoryStream.Close();
				cryptoStream.Close();
				// Encoding.Unicode is UTF-16 little-endian, the same encoding SaveState uses for
				// the plaintext.
				data = Encoding.Unicode.GetString(decrypted, 0, decrypted.Length);
				string[] fields;
				try
				{
					fields = data.Split('|');
					// Fields are read as pairs: pair i is fields[2i] as key and fields[2i+1] as
					// value. Integer division drops a trailing unpaired field, so five fields give
					// two pairs; unknown keys are skipped, and a repeated key overwrites the
					// earlier value.
					for (int index = 0; index < fields.Length / 2; index++)
					{
						if (fields[index * 2] == KeyTable.ExecutionsKey)
						{
							this.Executions = this.ParseIntValue(fields[index * 2 + 1]);
						}
						else if (fields[index * 2] == KeyTable.RuntimeKey)
						{
							this.Runtime = this.ParseIntValue(fields[index * 2 + 1]);
						}
						else if (fields[index * 2] == KeyTable.InstancesKey)
						{
							this.Instances = this.ParseIntValue(fields[index * 2 + 1]);
						}
						else if (fields[index * 2] == KeyTable.GlobalTimeKey)
						{
							this.GlobalTime = this.ParseIntValue(fields[index * 2 + 1]);
						}
						else if (fields[index * 2] == KeyTable.ChecksumKey)
						{
							this.Checksum = this.ParseULongValue(fields[index * 2 + 1]);
						}
						else if (fields[index * 2] == KeyTable.InstallDateKey)
						{
							this.InstallDate = this.ParseDateValue(fields[index * 2 + 1]);
						}
						else if (fields[index * 2] == KeyTable.LastRunDateKey)
						{
							this.LastRunDate = this.ParseDateValue(fields[index * 2 + 1]);
						}
						else if (fields[index * 2] == KeyTable.ExpiryBaseDateKey)
						{
							this.ExpiryBaseDate = this.ParseDateValue(fields[index * 2 + 1]);
						}
						else if (fields[index * 2] == KeyTable.FloatingKey)
						{
							this.IsEnabled = this.ParseBoolValue(fields[index * 2 + 1]);
						}
						else if (fields[index * 2] == KeyTable.HardwareIdKey)
						{
							// The hardware id is kept as raw text without parsing.
							this.HardwareId = fields[index * 2 + 1];
						}
					}
				}
				catch
				{
					// Any parse failure (FormatException, OverflowException or a short date
					// string) returns false, but fields assigned before the failure keep their new
					// values.
					return false;
				}
				return true;
			}

			internal bool ParseBoolValue(string value)
			{
				// Only an exact, case-sensitive match with the table string gives true; any other
				// text, empty included, gives false.
				if (value == SecurityChecks.StringTable.Ke(5594))
				{
					return true;
				}
				return false;
			}

			internal int ParseIntValue(string value)
			{
				// Convert.ToInt32 returns 0 for null and throws FormatException or
				// OverflowException for non-numeric or out-of-range text, which LoadState turns
				// into false.
				return Convert.ToInt32(value);
			}

			internal ulong ParseULongValue(string value)
			{
				// The target is unsigned, so negative text such as "-1" throws OverflowException.
				return Convert.ToUInt64(value);
			}

			internal DateTime ParseDateValue(string value)
			{
				// Expects at least eight digits: four for the year, two for the month, two for the
				// day; characters after the eighth are ignored. A shorter string throws
				// ArgumentOutOfRangeException from Substring, and an impossible month or day
				// throws from the DateTime constructor.
				string value1 = value.Substring(0, 4);
				string value2 = value.Substring(4, 2);
				string value3 = value.Substring(6, 2);
				return new DateTime(Convert.ToInt32(value1), Convert.ToInt32(value2), Convert.ToInt32(value3));
			}

			/// <summary>
			/// Writes ten key/value pairs and encrypts them with the given key and iv; LoadState
			/// needs the same key and iv to read the result back. Field order does not matter to
			/// LoadState, which matches by key.
			/// </summary>
			internal string SaveState(byte[] key, byte[] iv)
			{
				// Clearing comes first because buffer still holds the previous Base64 result;
				// without it, AppendField would put a separator and the new fields after that old
				// text.
				this.buffer = "";
				this.AppendField(KeyTable.ExecutionsKey);
				this.Append(this.Executions);
				this.AppendField(KeyTable.RuntimeKey);
				this.Append(this.Runtime);
				this.AppendField(KeyTable.InstancesKey);
				this.Append(this.Instances);
				this.AppendField(KeyTable.GlobalTimeKey);
				this.Append(this.GlobalTime);
				this.AppendField(KeyTable.ChecksumKey);
				this.Append(this.Checksum);
				this.AppendField(KeyTable.InstallDateKey);
				this.Append(this.InstallDate);
				this.AppendField(KeyTable.LastRunDateKey);
				this.Append(this.LastRunDate);
				this.AppendField(KeyTable.ExpiryBaseDateKey);
				this.Append(this.ExpiryBaseDate);
				this.AppendField(KeyTable.FloatingKey);
				this.Append(this.IsEnabled);
				this.AppendField(KeyTable.HardwareIdKey);
				this.Append(this.HardwareId);
				// The UTF-16 plaintext takes two bytes per character before padding rounds it up
				// to a multiple of 16 bytes.
				byte[] bytes = Encoding.Unicode.GetBytes(this.buffer);
				RijndaelManaged rijndaelManaged = new RijndaelManaged();
				rijndaelManaged.Mode = CipherMode.CBC;
				ICryptoTransform transform = rijndaelManaged.CreateEncryptor(key, iv);
				MemoryStream memoryStream = new MemoryStream();
				CryptoStream cryptoStream = new CryptoStream(memoryStream, transform, CryptoStreamMode.Write);
				cryptoStream.Write(bytes, 0, bytes.Length);
				cryptoStream.FlushFinalBlock();
				byte[] encrypted = memoryStream.ToArray();
				memoryStream.Close();
				cryptoStream.Close();
				// The result is also kept in buffer, which is why the next call clears it first.
				this.buffer = Convert.ToBase64String(encrypted);
				return this.buffer;
			}

			/// <summary>
			/// Adds a separator only when buffer already holds text, so the first key has none
			/// before it. LoadState splits on '|', so text round-trips only if the table separator
			/// is that character and no key or value, HardwareId included, contains it; otherwise
			/// the pairs shift.
			/// </summary>
			internal void AppendField(string value)
			{
				if (this.buffer.Length > 0)
				{
					this.buffer += SecurityChecks.StringTable.Ke(5600);
				}
				this.buffer += value;
			}
		}

		/// <summary>
		/// From here the static methods cast their object arguments to concrete types and make one
		/// call; a wrong argument type throws InvalidCastException. NoInlining keeps each one a
		/// real call rather than folded into its caller.
		/// </summary>
		[MethodImpl(MethodImplOptions.NoInlining)]
		internal static void ApplyLicenseCallback(object license, LicenseMode mode)
		{
			((License2)license).iYe(mode);
		}

		/// <summary>
		/// Reports Runtime or Designtime for the given context.
		/// </summary>
		[MethodImpl(MethodImplOptions.NoInlining)]
		internal static LicenseUsageMode GetUsageMode(object context)
		{
			return ((LicenseContext)context).UsageMode;
		}

		/// <summary>
		/// The base LicenseContext returns null here; derived contexts may return a key stored for
		/// the type, looked up in resourceAssembly.
		/// </summary>
		[MethodImpl(MethodImplOptions.NoInlining)]
		internal static object ReadSavedLicenseKey(object context, Type type, object resourceAssembly)
		{
			return ((LicenseContext)context).GetSavedLicenseKey(type, (Assembly)resourceAssembly);
		}

		[MethodImpl(MethodImplOptions.NoInlining)]
		internal static object GetCurrentAppDomain()
		{
			return AppDomain.CurrentDomain;
		}

		/// <summary>
		/// Returns the assemblies loaded in domain at the moment of the call.
		/// </summary>
		[MethodImpl(MethodImplOptions.NoInlining)]
		internal static object GetDomainAssemblies(object domain)
		{
			return ((AppDomain)domain).GetAssemblies();
		}

		/// <summary>
		/// Forwards text to ComputeMd5Hex and returns its result as object.
		/// </summary>
		[MethodImpl(MethodImplOptions.NoInlining)]
		internal static object ResolveType(object text)
		{
			return ComputeMd5Hex((string)text);
		}

		/// <summary>
		/// Forwards name to BuildLicenseFilePath.
		/// </summary>
		[MethodImpl(MethodImplOptions.NoInlining)]
		internal static object ResolveAssembly(object name)
		{
			return BuildLicenseFilePath((string)name);
		}

		/// <summary>
		/// Forwards name to GetTempFilePath.
		/// </summary>
		[MethodImpl(MethodImplOptions.NoInlining)]
		internal static object ResolveMethod(object name)
		{
			return GetTempFilePath((string)name);
		}

		/// <summary>
		/// The base LicenseContext ignores the key; only derived contexts store it.
		/// </summary>
		[MethodImpl(MethodImplOptions.NoInlining)]
		internal static void WriteSavedLicenseKey(object context, Type type, object key)
		{
			((LicenseContext)context).SetSavedLicenseKey(type, (string)key);
		}

		/// <summary>
		/// Forwards to IsLicenseKeyValid with verifier cast to KeyVerifier.
		/// </summary>
		[MethodImpl(MethodImplOptions.NoInlining)]
		internal static bool TestFlag(int value, object verifier)
		{
			return IsLicenseKeyValid(value, (KeyVerifier)verifier);
		}

		/// <summary>
		/// Used with MoveNextItem, GetEnumKey and GetEnumValue: MoveNextItem must return true
		/// before Key or Value is read, and changing the Hashtable during the walk makes the next
		/// MoveNext throw InvalidOperationException.
		/// </summary>
		[MethodImpl(MethodImplOptions.NoInlining)]
		internal static object GetTableEnumerator(object table)
		{
			return ((Hashtable)table).GetEnumerator();
		}

		[MethodImpl(MethodImplOptions.NoInlining)]
		internal static object GetEnumKey(object enumerator)
		{
			return ((IDictionaryEnumerator)enumerator).Key;
		}

		[MethodImpl(MethodImplOptions.NoInlining)]
		internal static object GetEnumValue(object enumerator)
		{
			return ((IDictionaryEnumerator)enumerator).Value;
		}

		/// <summary>
		/// Compares content ordinally and case-sensitively; two nulls count as equal, null against
		/// text as different.
		/// </summary>
		[MethodImpl(MethodImplOptions.NoInlining)]
		internal static bool IsDifferentString(object left, object right)
		{
			return (string)left != (string)right;
		}

		[MethodImpl(MethodImplOptions.NoInlining)]
		internal static bool MoveNextItem(object enumerator)
		{
			return ((IEnumerator)enumerator).MoveNext();
		}

		/// <summary>
		/// Positive when left is later than right.
		/// </summary>
		[MethodImpl(MethodImplOptions.NoInlining)]
		internal static TimeSpan SubtractDates(DateTime left, DateTime right)
		{
			return left - right;
		}

		[MethodImpl(MethodImplOptions.NoInlining)]
		internal static double AbsDouble(double value)
		{
			return Math.Abs(value);
		}

		/// <summary>
		/// Fills the whole buffer, so its length sets how many random bytes are produced.
		/// </summary>
		[MethodImpl(MethodImplOptions.NoInlining)]
		internal static void FillRandomBytes(object random, object buffer)
		{
			((Random)random).NextBytes((byte[])buffer);
		}

		/// <summary>
		/// Throws ArgumentException or ArgumentOutOfRangeException if either range runs past its
		/// array.
		/// </summary>
		[MethodImpl(MethodImplOptions.NoInlining)]
		internal static void CopyArray(object source, int sourceIndex, object destination, int destinationIndex, int length)
		{
			Array.Copy((Array)source, sourceIndex, (Array)destination, destinationIndex, length);
		}

		/// <summary>
		/// Passes the bytes to ActivationClient.Activate2 and returns its result.
		/// </summary>
		[MethodImpl(MethodImplOptions.NoInlining)]
		internal static object TransformBytes(object client, object data)
		{
			return ((ActivationClient)client).Activate2((byte[])data);
		}

		/// <summary>
		/// Encodes only length bytes from offset; offset 4 and length 8 encode bytes 4 to 11 into
		/// twelve Base64 characters.
		/// </summary>
		[MethodImpl(MethodImplOptions.NoInlining)]
		internal static object EncodeBase64Range(object data, int offset, int length)
		{
			return Convert.ToBase64String((byte[])data, offset, length);
		}

		/// <summary>
		/// GetCallingAssembly reports the assembly of the method that called this wrapper;
		/// NoInlining matters here, since inlining would change which frame counts as the caller.
		/// </summary>
		[MethodImpl(MethodImplOptions.NoInlining)]
		internal static object GetCallerAssembly()
		{
			return Assembly.GetCallingAssembly();
		}

		/// <summary>
		/// Returns the index at which item was added.
		/// </summary>
		[MethodImpl(MethodImplOptions.NoInlining)]
		internal static int AddToList(object list, object item)
		{
			return ((ArrayList)list).Add(item);
		}

		/// <summary>
		/// GetEntryAssembly can return null when the process was not started from a managed
		/// executable.
		/// </summary>
		[MethodImpl(MethodImplOptions.NoInlining)]
		internal static object GetEntryAssemblyRef()
		{
			return Assembly.GetEntryAssembly();
		}

		/// <summary>
		/// Returns the assembly that contains this class.
		/// </summary>
		[MethodImpl(MethodImplOptions.NoInlining)]
		internal static object GetExecutingAssemblyRef()
		{
			return Assembly.GetExecutingAssembly();
		}

		/// <summary>
		/// Replaces every occurrence, case-sensitively; an empty oldValue throws ArgumentException.
		/// </summary>
		[MethodImpl(MethodImplOptions.NoInlining)]
		internal static object ReplaceText(object text, object oldValue, object newValue)
		{
			return ((string)text).Replace((string)oldValue, (string)newValue);
		}

		/// <summary>
		/// An index outside 0 to Count-1 throws ArgumentOutOfRangeException.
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
		/// ToUpper uses the current culture, so results can differ by locale.
		/// </summary>
		[MethodImpl(MethodImplOptions.NoInlining)]
		internal static object ToUpperText(object text)
		{
			return ((string)text).ToUpper();
		}

		/// <summary>
		/// May read fewer than count bytes; the return value is the number read, and 0 means end of
		/// stream.
		/// </summary>
		[MethodImpl(MethodImplOptions.NoInlining)]
		internal static int ReadStream(object stream, object buffer, int offset, int count)
		{
			return ((Stream)stream).Read((byte[])buffer, offset, count);
		}

		[MethodImpl(MethodImplOptions.NoInlining)]
		internal static int GetListCount(object list)
		{
			return ((ArrayList)list).Count;
		}

		/// <summary>
		/// Forwards to GetEntryLocation.
		/// </summary>
		[MethodImpl(MethodImplOptions.NoInlining)]
		internal static object GetDefaultValue()
		{
			return GetEntryLocation();
		}

		[MethodImpl(MethodImplOptions.NoInlining)]
		internal static object GetBaseDirectory(object domain)
		{
			return ((AppDomain)domain).BaseDirectory;
		}

		/// <summary>
		/// Returns -1 when item is absent; matching uses Equals.
		/// </summary>
		[MethodImpl(MethodImplOptions.NoInlining)]
		internal static int FindListIndex(object list, object item)
		{
			return ((ArrayList)list).IndexOf(item);
		}

		[MethodImpl(MethodImplOptions.NoInlining)]
		internal static object GetSetupInfo(object domain)
		{
			return ((AppDomain)domain).SetupInformation;
		}

		/// <summary>
		/// PrivateBinPath is null when no private probing path is set.
		/// </summary>
		[MethodImpl(MethodImplOptions.NoInlining)]
		internal static object GetPrivateBinPath(object setup)
		{
			return ((AppDomainSetup)setup).PrivateBinPath;
		}

		/// <summary>
		/// Returns null when nothing is stored under name.
		/// </summary>
		[MethodImpl(MethodImplOptions.NoInlining)]
		internal static object GetDomainData(object domain, object name)
		{
			return ((AppDomain)domain).GetData((string)name);
		}

		/// <summary>
		/// Lists matching files in the given directory only, not subdirectories; a missing
		/// directory throws DirectoryNotFoundException.
		/// </summary>
		[MethodImpl(MethodImplOptions.NoInlining)]
		internal static object GetFilePaths(object path, object pattern)
		{
			return Directory.GetFiles((string)path, (string)pattern);
		}

		[MethodImpl(MethodImplOptions.NoInlining)]
		internal static object GetCurrentLicenseContext()
		{
			return LicenseManager.CurrentContext;
		}

		[MethodImpl(MethodImplOptions.NoInlining)]
		internal static LicenseUsageMode GetLicenseUsageMode()
		{
			return LicenseManager.UsageMode;
		}

		/// <summary>
		/// Calls SaveLicense on Licensing.LicenseState in the other namespace, not on the nested
		/// LicenseState above.
		/// </summary>
		[MethodImpl(MethodImplOptions.NoInlining)]
		internal static void ApplyKeyBytes(object data)
		{
			global::Licensing.LicenseState.SaveLicense((byte[])data);
		}

		[MethodImpl(MethodImplOptions.NoInlining)]
		internal static object GetCurrentProcessRef()
		{
			return Process.GetCurrentProcess();
		}

		/// <summary>
		/// IntPtr.Zero when the process has no main window.
		/// </summary>
		[MethodImpl(MethodImplOptions.NoInlining)]
		internal static IntPtr GetMainWindowHandle(object process)
		{
			return ((Process)process).MainWindowHandle;
		}

		/// <summary>
		/// Forwards text to ShowMessage.
		/// </summary>
		[MethodImpl(MethodImplOptions.NoInlining)]
		internal static void ShowMessageText(object text)
		{
			ShowMessage((string)text);
		}

		/// <summary>
		/// From here each wrapper reads or sets one member of License2, passing the value through
		/// unchanged.
		/// </summary>
		[MethodImpl(MethodImplOptions.NoInlining)]
		internal static ActivationKind GetLicenseKey(object license)
		{
			return ((License2)license).ite();
		}

		[MethodImpl(MethodImplOptions.NoInlining)]
		internal static LicenseMode GetLicenseCallback(object license)
		{
			return ((License2)license).wXe();
		}

		[MethodImpl(MethodImplOptions.NoInlining)]
		internal static void SetEnabledFlag(object license, bool value)
		{
			((License2)license).i0e(value);
		}

		[MethodImpl(MethodImplOptions.NoInlining)]
		internal static void SetActiveFlag(object license, bool value)
		{
			((License2)license).iLe(value);
		}

		[MethodImpl(MethodImplOptions.NoInlining)]
		internal static void SetExecutions(object license, int value)
		{
			((License2)license).Executions = value;
		}

		[MethodImpl(MethodImplOptions.NoInlining)]
		internal static void SetInstanceLimit(object license, int value)
		{
			((License2)license).ixe(value);
		}

		[MethodImpl(MethodImplOptions.NoInlining)]
		internal static void SetTrialFlag(object license, bool value)
		{
			((License2)license).iae(value);
		}

		[MethodImpl(MethodImplOptions.NoInlining)]
		internal static void SetExpirationDate(object license, DateTime value)
		{
			((License2)license).ExpirationDate = value;
		}

		[MethodImpl(MethodImplOptions.NoInlining)]
		internal static void SetPaidFlag(object license, bool value)
		{
			((License2)license).ide(value);
		}

		[MethodImpl(MethodImplOptions.NoInlining)]
		internal static void SetExpirationDays(object license, int value)
		{
			((License2)license).ExpirationDays = value;
		}

		[MethodImpl(MethodImplOptions.NoInlining)]
		internal static void SetRuntimeLimit(object license, int value)
		{
			((License2)license).ive(value);
		}

		[MethodImpl(MethodImplOptions.NoInlining)]
		internal static void SetCheckedFlag(object license, bool value)
		{
			((License2)license).iJe(value);
		}

		[MethodImpl(MethodImplOptions.NoInlining)]
		internal static void SetGlobalTime(object license, int value)
		{
			((License2)license).GlobalTime = value;
		}

		[MethodImpl(MethodImplOptions.NoInlining)]
		internal static void SetMaxCount(object license, int value)
		{
			((License2)license).iKe(value);
		}

		[MethodImpl(MethodImplOptions.NoInlining)]
		internal static void SetLocalFlag(object license, bool value)
		{
			((License2)license).i1e(value);
		}

		[MethodImpl(MethodImplOptions.NoInlining)]
		internal static void SetInstances(object license, int value)
		{
			((License2)license).Instances = value;
		}

		[MethodImpl(MethodImplOptions.NoInlining)]
		internal static void SetOfflineFlag(object license, bool value)
		{
			((License2)license).i8e(value);
		}

		[MethodImpl(MethodImplOptions.NoInlining)]
		internal static void SetRuntime(object license, int value)
		{
			((License2)license).Runtime = value;
		}

		[MethodImpl(MethodImplOptions.NoInlining)]
		internal static object GetLicenseData(object license)
		{
			return ((License2)license).EYe();
		}

		[MethodImpl(MethodImplOptions.NoInlining)]
		internal static void ClearSortedList(object list)
		{
			((SortedList)list).Clear();
		}

		/// <summary>
		/// SortedList.Add throws ArgumentException on a duplicate key and ArgumentNullException on
		/// a null key, so ClearSortedList is needed before refilling with the same keys.
		/// </summary>
		[MethodImpl(MethodImplOptions.NoInlining)]
		internal static void AddSortedEntry(object list, object key, object value)
		{
			((SortedList)list).Add(key, value);
		}

		[MethodImpl(MethodImplOptions.NoInlining)]
		internal static void SetAllowFlag(object license, bool value)
		{
			((License2)license).iwe(value);
		}

		[MethodImpl(MethodImplOptions.NoInlining)]
		internal static void SetLicenseServer(object license, object value)
		{
			((License2)license).LicenseServer = (string)value;
		}

		[MethodImpl(MethodImplOptions.NoInlining)]
		internal static void SetFloatingLicense(object license, bool value)
		{
			((License2)license).FloatingLicense = value;
		}

		[MethodImpl(MethodImplOptions.NoInlining)]
		internal static void SetHardwareIdFrom(object license, object value)
		{
			((License2)license).w9e((string)value);
		}

		[MethodImpl(MethodImplOptions.NoInlining)]
		internal static void SetHardwareId(object license, object value)
		{
			((License2)license).HardwareID = (string)value;
		}

		[MethodImpl(MethodImplOptions.NoInlining)]
		internal static void SetFlagNegative(object license, bool value)
		{
			((License2)license).ENe(value);
		}

		[MethodImpl(MethodImplOptions.NoInlining)]
		internal static void SetDebugFlag(object license, bool value)
		{
			((License2)license).Ebe(value);
		}

		[MethodImpl(MethodImplOptions.NoInlining)]
		internal static void SetLockFlag(object license, bool value)
		{
			((License2)license).EHe(value);
		}

		[MethodImpl(MethodImplOptions.NoInlining)]
		internal static void SetSecureFlag(object license, bool value)
		{
			((License2)license).Eie(value);
		}

		[MethodImpl(MethodImplOptions.NoInlining)]
		internal static void SetStrictFlag(object license, bool value)
		{
			((License2)license).Eme(value);
		}

		[MethodImpl(MethodImplOptions.NoInlining)]
		internal static void SetCachedFlag(object license, bool value)
		{
			((License2)license).EZe(value);
		}

		[MethodImpl(MethodImplOptions.NoInlining)]
		internal static void SetSignedFlag(object license, bool value)
		{
			((License2)license).Epe(value);
		}

		[MethodImpl(MethodImplOptions.NoInlining)]
		internal static void SetRetryCount(object license, int value)
		{
			((License2)license).Ege(value);
		}

		[MethodImpl(MethodImplOptions.NoInlining)]
		internal static void SetVerifiedFlag(object license, bool value)
		{
			((License2)license).EUe(value);
		}

		/// <summary>
		/// These four wrappers each stop one object: CountTracker and DaysTracker through
		/// StopTimer, TrialNotifier and ExpiryChecker through Stop.
		/// </summary>
		[MethodImpl(MethodImplOptions.NoInlining)]
		internal static void InvokeFirstStep(object tracker)
		{
			((CountTracker)tracker).StopTimer();
		}

		[MethodImpl(MethodImplOptions.NoInlining)]
		internal static void InvokeSecondStep(object notifier)
		{
			((TrialNotifier)notifier).Stop();
		}

		[MethodImpl(MethodImplOptions.NoInlining)]
		internal static void InvokeThirdStep(object checker)
		{
			((ExpiryChecker)checker).Stop();
		}

		[MethodImpl(MethodImplOptions.NoInlining)]
		internal static void InvokeFourthStep(object tracker)
		{
			((DaysTracker)tracker).StopTimer();
		}

		[MethodImpl(MethodImplOptions.NoInlining)]
		internal static object GetProcessName(object process)
		{
			return ((Process)process).ProcessName;
		}

		/// <summary>
		/// Process names omit the file extension; no match gives an empty array.
		/// </summary>
		[MethodImpl(MethodImplOptions.NoInlining)]
		internal static object GetProcessesByName(object name)
		{
			return Process.GetProcessesByName((string)name);
		}

		/// <summary>
		/// Math.Abs(int.MinValue) throws OverflowException.
		/// </summary>
		[MethodImpl(MethodImplOptions.NoInlining)]
		internal static int GetAbsInt(int value)
		{
			return Math.Abs(value);
		}

		/// <summary>
		/// Negative, zero or positive as left is earlier, equal or later; only ticks are compared,
		/// Kind is ignored.
		/// </summary>
		[MethodImpl(MethodImplOptions.NoInlining)]
		internal static int CompareDates(DateTime left, DateTime right)
		{
			return DateTime.Compare(left, right);
		}

		/// <summary>
		/// Inclusive: equal dates return true.
		/// </summary>
		[MethodImpl(MethodImplOptions.NoInlining)]
		internal static bool IsDateAtLeast(DateTime left, DateTime right)
		{
			return left >= right;
		}

		/// <summary>
		/// Without NoInlining, the JIT may inline these constant results.
		/// </summary>
		internal static bool ReturnTrue()
		{
			return true;
		}

		internal static bool ReturnFalse()
		{
			return false;
		}

		/// <summary>
		/// SetCipherMode through ToBase64Text split into single calls the same encryption steps
		/// SaveState runs inline.
		/// </summary>
		[MethodImpl(MethodImplOptions.NoInlining)]
		internal static void SetCipherMode(object algorithm, CipherMode mode)
		{
			((SymmetricAlgorithm)algorithm).Mode = mode;
		}

		[MethodImpl(MethodImplOptions.NoInlining)]
		internal static object CreateEncryptorRef(object algorithm, object key, object iv)
		{
			return ((SymmetricAlgorithm)algorithm).CreateEncryptor((byte[])key, (byte[])iv);
		}

		[MethodImpl(MethodImplOptions.NoInlining)]
		internal static object GetUnicodeEncoding()
		{
			return Encoding.Unicode;
		}

		[MethodImpl(MethodImplOptions.NoInlining)]
		internal static object GetEncodedBytes(object encoding, object text)
		{
			return ((Encoding)encoding).GetBytes((string)text);
		}

		[MethodImpl(MethodImplOptions.NoInlining)]
		internal static void WriteStream(object stream, object buffer, int offset, int count)
		{
			((Stream)stream).Write((byte[])buffer, offset, count);
		}

		/// <summary>
		/// Must run once, after the last WriteStream and before ToByteArray, or the padded last
		/// block is missing; a second call throws NotSupportedException.
		/// </summary>
		[MethodImpl(MethodImplOptions.NoInlining)]
		internal static void FlushCryptoStream(object stream)
		{
			((CryptoStream)stream).FlushFinalBlock();
		}

		/// <summary>
		/// MemoryStream.ToArray still works after the stream is closed.
		/// </summary>
		[MethodImpl(MethodImplOptions.NoInlining)]
		internal static object ToByteArray(object stream)
		{
			return ((MemoryStream)stream).ToArray();
		}

		[MethodImpl(MethodImplOptions.NoInlining)]
		internal static void CloseStream(object stream)
		{
			((Stream)stream).Close();
		}

		[MethodImpl(MethodImplOptions.NoInlining)]
		internal static object ToBase64Text(object data)
		{
			return Convert.ToBase64String((byte[])data);
		}

		/// <summary>
		/// Same constant results as ReturnTrue and ReturnFalse.
		/// </summary>
		internal static bool ReturnTrueAlt()
		{
			return true;
		}

		internal static bool ReturnFalseAlt()
		{
			return false;
		}
	}
}
