/*
 * Holds part of KeyTokenLicenseProvider: a set of static one-call wrappers plus two helper classes
 * for stored license data. Each wrapper takes its arguments as object, casts them to the concrete
 * framework or license type, and makes a single call, so callers can chain framework, file,
 * process, crypto and LicenseManager2 operations through plain object values. StoreNames fills a
 * set of static key strings from Support.StringCodec.MVe once, on first use. LicenseRecord starts
 * from default values, then DecryptAndParse decrypts a Base64 Rijndael blob and copies the values
 * found under those keys into its fields.
 */
using System;
using System.Collections;
using System.ComponentModel;
using System.Reflection;
using System.Diagnostics;
using System.Security.Cryptography;
using System.IO;
using System.Text;
using System.Runtime.CompilerServices;
using App.Licensing;

namespace App.Licensing2
{
	internal partial class KeyTokenLicenseProvider : LicenseProvider
	{
		#region Wrappers

		/// <summary>
		/// Every wrapper casts its object arguments straight to the expected type, so a value of
		/// the wrong type throws InvalidCastException, and a null target throws
		/// NullReferenceException when its member is used. NoInlining keeps each wrapper as its own
		/// call frame.
		/// </summary>
		[MethodImpl(MethodImplOptions.NoInlining)]
		internal static void ApplyLicenseKey(object manager, ProtectionOptions.ProtectionLevel level)
		{
			((LicenseManager2)manager).SetBackupRecord(level);
		}

		[MethodImpl(MethodImplOptions.NoInlining)]
		internal static void ApplyLicenseState(object manager, ProtectionOptions.ProtectionLevel level)
		{
			((LicenseManager2)manager).SetFallbackRecord(level);
		}

		[MethodImpl(MethodImplOptions.NoInlining)]
		internal static LicenseUsageMode GetUsageMode(object context)
		{
			// Gives Runtime or Designtime for the given context; GetLicenseUsageMode reads the
			// same kind of value from LicenseManager instead of from a passed context.
			return ((LicenseContext)context).UsageMode;
		}

		[MethodImpl(MethodImplOptions.NoInlining)]
		internal static object GetSavedLicenseKey2(object context, Type type, object assembly)
		{
			// The base LicenseContext returns null here, so only a context subclass can supply a
			// stored key.
			return ((LicenseContext)context).GetSavedLicenseKey(type, (Assembly)assembly);
		}

		[MethodImpl(MethodImplOptions.NoInlining)]
		internal static object GetCurrentDomain()
		{
			return AppDomain.CurrentDomain;
		}

		[MethodImpl(MethodImplOptions.NoInlining)]
		internal static object GetDomainAssemblies(object domain)
		{
			return ((AppDomain)domain).GetAssemblies();
		}

		[MethodImpl(MethodImplOptions.NoInlining)]
		internal static object ResolveFileName(object text)
		{
			// Casts text to string and returns what ComputeMd5Hex produces for it; the two
			// wrappers below do the same with GetLicenseFilePath and GetTempLicenseFile.
			return ComputeMd5Hex((string)text);
		}

		[MethodImpl(MethodImplOptions.NoInlining)]
		internal static object ResolveDirectoryName(object text)
		{
			return GetLicenseFilePath((string)text);
		}

		[MethodImpl(MethodImplOptions.NoInlining)]
		internal static object ResolveLocalPath(object text)
		{
			return GetTempLicenseFile((string)text);
		}

		[MethodImpl(MethodImplOptions.NoInlining)]
		internal static void SetSavedLicenseKey2(object context, Type type, object key)
		{
			((LicenseContext)context).SetSavedLicenseKey(type, (string)key);
		}

		[MethodImpl(MethodImplOptions.NoInlining)]
		internal static bool ContainsEntry(int flags, object settings)
		{
			// Passes the int flags and the settings object, cast to LicenseSettings, to
			// ValidateLicenseFlags and returns its bool unchanged.
			return ValidateLicenseFlags(flags, (LicenseSettings)settings);
		}

		[MethodImpl(MethodImplOptions.NoInlining)]
		internal static object GetHashtableEnumerator(object table)
		{
			// The enumerator starts before the first entry: MoveToNextItem must return true before
			// GetEntryKey or GetEntryValue is read, and false means the table is exhausted.
			return ((Hashtable)table).GetEnumerator();
		}

		[MethodImpl(MethodImplOptions.NoInlining)]
		internal static object GetEntryKey(object enumerator)
		{
			return ((IDictionaryEnumerator)enumerator).Key;
		}

		[MethodImpl(MethodImplOptions.NoInlining)]
		internal static object GetEntryValue(object enumerator)
		{
			return ((IDictionaryEnumerator)enumerator).Value;
		}

		[MethodImpl(MethodImplOptions.NoInlining)]
		internal static bool AreStringsDifferent(object first, object second)
		{
			// Uses the string inequality operator, which compares by value and ordinally; two
			// nulls count as equal, and null against any string counts as different.
			return (string)first != (string)second;
		}

		[MethodImpl(MethodImplOptions.NoInlining)]
		internal static bool MoveToNextItem(object enumerator)
		{
			// Also serves as the advance step for enumerators from GetHashtableEnumerator, since
			// IDictionaryEnumerator extends IEnumerator.
			return ((IEnumerator)enumerator).MoveNext();
		}

		[MethodImpl(MethodImplOptions.NoInlining)]
		internal static TimeSpan GetTimeDifference(DateTime first, DateTime second)
		{
			// Negative when first is earlier than second; GetAbsoluteValue can then turn a
			// difference such as -3.5 into 3.5 when only the size matters.
			return first - second;
		}

		[MethodImpl(MethodImplOptions.NoInlining)]
		internal static double GetAbsoluteValue(double value)
		{
			return Math.Abs(value);
		}

		[MethodImpl(MethodImplOptions.NoInlining)]
		internal static void FillRandomBytes(object random, object buffer)
		{
			((Random)random).NextBytes((byte[])buffer);
		}

		[MethodImpl(MethodImplOptions.NoInlining)]
		internal static void CopyArrayRange(object source, int sourceIndex, object destination, int destinationIndex, int length)
		{
			// Array.Copy copies correctly even when source and destination are the same array and
			// the ranges overlap.
			Array.Copy((Array)source, sourceIndex, (Array)destination, destinationIndex, length);
		}

		[MethodImpl(MethodImplOptions.NoInlining)]
		internal static object ComputeDigest(object gateway, object data)
		{
			// Hands the byte array to ActivationGateway.ExecuteActivation and returns its result
			// as object.
			return ((ActivationGateway)gateway).ExecuteActivation((byte[])data);
		}

		[MethodImpl(MethodImplOptions.NoInlining)]
		internal static object EncodeBase64Segment(object data, int offset, int length)
		{
			// Offset plus length must lie inside the array; each 3 input bytes become 4 output
			// characters, so a 6-byte segment yields 8 characters with no padding.
			return Convert.ToBase64String((byte[])data, offset, length);
		}

		[MethodImpl(MethodImplOptions.NoInlining)]
		internal static object GetCallingAssembly()
		{
			// GetCallingAssembly reports the assembly of the method that called this wrapper;
			// inlining would shift that answer by one frame, which NoInlining prevents.
			return Assembly.GetCallingAssembly();
		}

		[MethodImpl(MethodImplOptions.NoInlining)]
		internal static int AddListItem(object list, object item)
		{
			// Returns the index at which the item was stored, which is the list's previous Count.
			return ((ArrayList)list).Add(item);
		}

		[MethodImpl(MethodImplOptions.NoInlining)]
		internal static object GetEntryAssembly()
		{
			// Can be null when the process was started by unmanaged code rather than by a managed
			// executable.
			return Assembly.GetEntryAssembly();
		}

		[MethodImpl(MethodImplOptions.NoInlining)]
		internal static object GetExecutingAssembly()
		{
			// Returns the assembly that contains this wrapper, not the caller's.
			return Assembly.GetExecutingAssembly();
		}

		[MethodImpl(MethodImplOptions.NoInlining)]
		internal static object ReplaceText(object text, object oldValue, object newValue)
		{
			return ((string)text).Replace((string)oldValue, (string)newValue);
		}

		[MethodImpl(MethodImplOptions.NoInlining)]
		internal static object GetListItemAt(object list, int index)
		{
			return ((ArrayList)list)[index];
		}

		[MethodImpl(MethodImplOptions.NoInlining)]
		internal static object GetResourceNames(object assembly)
		{
			return ((Assembly)assembly).GetManifestResourceNames();
		}

		[MethodImpl(MethodImplOptions.NoInlining)]
		internal static object ToUpperText(object text)
		{
			// Upper-cases using the current culture, so the result can vary with the machine's
			// culture settings.
			return ((string)text).ToUpper();
		}

		[MethodImpl(MethodImplOptions.NoInlining)]
		internal static int ReadStreamBytes(object stream, object buffer, int offset, int count)
		{
			// Can return fewer bytes than count even before the end; 0 signals end of stream, so
			// callers must loop to fill a buffer.
			return ((Stream)stream).Read((byte[])buffer, offset, count);
		}

		[MethodImpl(MethodImplOptions.NoInlining)]
		internal static int GetListCount(object list)
		{
			return ((ArrayList)list).Count;
		}

		[MethodImpl(MethodImplOptions.NoInlining)]
		internal static object GetDefaultContext()
		{
			// Takes no argument and returns GetEntryPath's result unchanged.
			return GetEntryPath();
		}

		[MethodImpl(MethodImplOptions.NoInlining)]
		internal static object GetBaseDirectory(object domain)
		{
			return ((AppDomain)domain).BaseDirectory;
		}

		[MethodImpl(MethodImplOptions.NoInlining)]
		internal static int IndexOfListItem(object list, object item)
		{
			// Matches with Equals and returns -1 when the item is absent.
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

		[MethodImpl(MethodImplOptions.NoInlining)]
		internal static object GetDomainData(object domain, object name)
		{
			// Returns null when no value was stored under that name in the domain.
			return ((AppDomain)domain).GetData((string)name);
		}

		[MethodImpl(MethodImplOptions.NoInlining)]
		internal static object GetFilePaths(object path, object pattern)
		{
			// Searches only the given directory, not its subdirectories, and returns full paths
			// that match the wildcard pattern.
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

		[MethodImpl(MethodImplOptions.NoInlining)]
		internal static void ApplyProtection(object data)
		{
			// Passes the bytes to the SaveLicenseData method of LicenseHost.One.
			LicenseHost.One.SaveLicenseData((byte[])data);
		}

		[MethodImpl(MethodImplOptions.NoInlining)]
		internal static object GetCurrentProcess2()
		{
			return Process.GetCurrentProcess();
		}

		[MethodImpl(MethodImplOptions.NoInlining)]
		internal static IntPtr GetMainWindowHandle(object process)
		{
			// IntPtr.Zero when the process has no main window, for example a console or service
			// process.
			return ((Process)process).MainWindowHandle;
		}

		[MethodImpl(MethodImplOptions.NoInlining)]
		internal static void ShowMessageText(object message)
		{
			ShowMessage((string)message);
		}

		[MethodImpl(MethodImplOptions.NoInlining)]
		internal static ActivationModes.ActivationMode GetLicenseStatus(object manager)
		{
			// This read-only wrapper and the setters below each cast manager to LicenseManager2
			// and touch exactly one member; trace state by the member called in the body, e.g.
			// GetLicenseKey returns GetPrimaryRecord's value.
			return ((LicenseManager2)manager).GetStateInfo();
		}

		[MethodImpl(MethodImplOptions.NoInlining)]
		internal static ProtectionOptions.ProtectionLevel GetLicenseKey(object manager)
		{
			return ((LicenseManager2)manager).GetPrimaryRecord();
		}

		/// <summary>
		/// From here through SetHeartbeatFlag each wrapper passes its value to a single
		/// LicenseManager2 member; SetTrialFlag, for instance, changes the state that SetBlocked
		/// controls.
		/// </summary>
		[MethodImpl(MethodImplOptions.NoInlining)]
		internal static void SetTrialFlag(object manager, bool value)
		{
			((LicenseManager2)manager).SetBlocked(value);
		}

		[MethodImpl(MethodImplOptions.NoInlining)]
		internal static void SetBlockedFlag(object manager, bool value)
		{
			((LicenseManager2)manager).SetOffline(value);
		}

		[MethodImpl(MethodImplOptions.NoInlining)]
		internal static void SetExecutions(object manager, int value)
		{
			((LicenseManager2)manager).Executions = value;
		}

		[MethodImpl(MethodImplOptions.NoInlining)]
		internal static void SetRuntimeLimit(object manager, int value)
		{
			((LicenseManager2)manager).SetTimeBudget(value);
		}

		[MethodImpl(MethodImplOptions.NoInlining)]
		internal static void SetReadOnlyFlag(object manager, bool value)
		{
			((LicenseManager2)manager).SetActivated(value);
		}

		[MethodImpl(MethodImplOptions.NoInlining)]
		internal static void SetExpirationDate(object manager, DateTime value)
		{
			((LicenseManager2)manager).ExpirationDate = value;
		}

		[MethodImpl(MethodImplOptions.NoInlining)]
		internal static void SetEnabledFlag(object manager, bool value)
		{
			((LicenseManager2)manager).SetRegistered(value);
		}

		[MethodImpl(MethodImplOptions.NoInlining)]
		internal static void SetExpirationDays(object manager, int value)
		{
			((LicenseManager2)manager).ExpirationDays = value;
		}

		[MethodImpl(MethodImplOptions.NoInlining)]
		internal static void SetInstanceLimit(object manager, int value)
		{
			((LicenseManager2)manager).SetMaxRuns(value);
		}

		[MethodImpl(MethodImplOptions.NoInlining)]
		internal static void SetStrictFlag(object manager, bool value)
		{
			((LicenseManager2)manager).SetLocked(value);
		}

		[MethodImpl(MethodImplOptions.NoInlining)]
		internal static void SetGlobalTime(object manager, int value)
		{
			((LicenseManager2)manager).GlobalTime = value;
		}

		[MethodImpl(MethodImplOptions.NoInlining)]
		internal static void SetRuntimeCount(object manager, int value)
		{
			((LicenseManager2)manager).SetInstanceCounter(value);
		}

		[MethodImpl(MethodImplOptions.NoInlining)]
		internal static void SetOfflineFlag(object manager, bool value)
		{
			((LicenseManager2)manager).SetTampered(value);
		}

		[MethodImpl(MethodImplOptions.NoInlining)]
		internal static void SetInstances(object manager, int value)
		{
			((LicenseManager2)manager).Instances = value;
		}

		[MethodImpl(MethodImplOptions.NoInlining)]
		internal static void SetCachedFlag(object manager, bool value)
		{
			((LicenseManager2)manager).SetDemo(value);
		}

		[MethodImpl(MethodImplOptions.NoInlining)]
		internal static void SetRuntime(object manager, int value)
		{
			((LicenseManager2)manager).Runtime = value;
		}

		[MethodImpl(MethodImplOptions.NoInlining)]
		internal static object GetHardwareSignature(object manager)
		{
			// Returns whatever GetLicenseCache yields, as object.
			return ((LicenseManager2)manager).GetLicenseCache();
		}

		[MethodImpl(MethodImplOptions.NoInlining)]
		internal static void ClearSortedList(object list)
		{
			((SortedList)list).Clear();
		}

		[MethodImpl(MethodImplOptions.NoInlining)]
		internal static void AddSortedEntry(object list, object key, object value)
		{
			((SortedList)list).Add(key, value);
		}

		[MethodImpl(MethodImplOptions.NoInlining)]
		internal static void SetMeteredFlag(object manager, bool value)
		{
			((LicenseManager2)manager).SetIsExternal(value);
		}

		/// <summary>
		/// A null server passes through the string cast and is assigned as null.
		/// </summary>
		[MethodImpl(MethodImplOptions.NoInlining)]
		internal static void SetLicenseServer(object manager, object server)
		{
			((LicenseManager2)manager).LicenseServer = (string)server;
		}

		[MethodImpl(MethodImplOptions.NoInlining)]
		internal static void SetFloatingLicense(object manager, bool value)
		{
			((LicenseManager2)manager).FloatingLicense = value;
		}

		[MethodImpl(MethodImplOptions.NoInlining)]
		internal static void ApplyRegistration(object manager, object key)
		{
			((LicenseManager2)manager).SetProductKey((string)key);
		}

		[MethodImpl(MethodImplOptions.NoInlining)]
		internal static void SetHardwareId(object manager, object hardwareId)
		{
			((LicenseManager2)manager).HardwareID = (string)hardwareId;
		}

		[MethodImpl(MethodImplOptions.NoInlining)]
		internal static void SetVerifiedFlag(object manager, bool value)
		{
			((LicenseManager2)manager).SetDirty(value);
		}

		[MethodImpl(MethodImplOptions.NoInlining)]
		internal static void SetSecureFlag(object manager, bool value)
		{
			((LicenseManager2)manager).SetShadowed(value);
		}

		[MethodImpl(MethodImplOptions.NoInlining)]
		internal static void SetSilentFlag(object manager, bool value)
		{
			((LicenseManager2)manager).SetVerified(value);
		}

		[MethodImpl(MethodImplOptions.NoInlining)]
		internal static void SetLoggingFlag(object manager, bool value)
		{
			((LicenseManager2)manager).SetRetried(value);
		}

		[MethodImpl(MethodImplOptions.NoInlining)]
		internal static void SetTelemetryFlag(object manager, bool value)
		{
			((LicenseManager2)manager).SetSynced(value);
		}

		[MethodImpl(MethodImplOptions.NoInlining)]
		internal static void SetAutoRenewFlag(object manager, bool value)
		{
			((LicenseManager2)manager).SetNetworkChecked(value);
		}

		[MethodImpl(MethodImplOptions.NoInlining)]
		internal static void SetOnlineFlag(object manager, bool value)
		{
			((LicenseManager2)manager).SetRemoteAllowed(value);
		}

		[MethodImpl(MethodImplOptions.NoInlining)]
		internal static void SetRetryCount(object manager, int value)
		{
			((LicenseManager2)manager).SetCheckLevel(value);
		}

		[MethodImpl(MethodImplOptions.NoInlining)]
		internal static void SetHeartbeatFlag(object manager, bool value)
		{
			((LicenseManager2)manager).SetFloatingChecked(value);
		}

		[MethodImpl(MethodImplOptions.NoInlining)]
		internal static void ActivateLicense(object activator)
		{
			((KeyTokenLicenseProvider.Activator)activator).Reset();
		}

		[MethodImpl(MethodImplOptions.NoInlining)]
		internal static void StartLicenseCheck(object guard)
		{
			((IntegrityGuard)guard).StopChecking();
		}

		[MethodImpl(MethodImplOptions.NoInlining)]
		internal static void ValidateLicense(object counter)
		{
			((UsageCounter)counter).Reset();
		}

		[MethodImpl(MethodImplOptions.NoInlining)]
		internal static void CheckLicense(object checker)
		{
			((Checker)checker).Reset();
		}

		[MethodImpl(MethodImplOptions.NoInlining)]
		internal static object GetProcessName(object process)
		{
			return ((Process)process).ProcessName;
		}

		[MethodImpl(MethodImplOptions.NoInlining)]
		internal static object GetProcessesByName(object name)
		{
			// Expects the name without an extension and returns an empty array when no process has
			// that name.
			return Process.GetProcessesByName((string)name);
		}

		[MethodImpl(MethodImplOptions.NoInlining)]
		internal static int GetAbsoluteInt(int value)
		{
			// Math.Abs throws OverflowException for int.MinValue, which has no positive int
			// counterpart.
			return Math.Abs(value);
		}

		[MethodImpl(MethodImplOptions.NoInlining)]
		internal static int CompareDates(DateTime first, DateTime second)
		{
			// Returns a negative value, zero or a positive value as first is earlier than, equal
			// to or later than second; only ticks are compared, not DateTimeKind.
			return DateTime.Compare(first, second);
		}

		[MethodImpl(MethodImplOptions.NoInlining)]
		internal static bool IsOnOrAfter(DateTime first, DateTime second)
		{
			return first >= second;
		}

		/// <summary>
		/// Returns a constant; unlike the other wrappers it has no NoInlining attribute, as with
		/// GetTrueValue and GetFalseValue below.
		/// </summary>
		internal static bool GetAlwaysTrue()
		{
			return true;
		}

		internal static bool GetAlwaysFalse()
		{
			return false;
		}

		[MethodImpl(MethodImplOptions.NoInlining)]
		internal static void SetCipherMode2(object algorithm, CipherMode mode)
		{
			((SymmetricAlgorithm)algorithm).Mode = mode;
		}

		[MethodImpl(MethodImplOptions.NoInlining)]
		internal static object CreateEncryptor2(object algorithm, object key, object vector)
		{
			// The key and vector lengths must be valid for the algorithm, or creating the
			// encryptor throws.
			return ((SymmetricAlgorithm)algorithm).CreateEncryptor((byte[])key, (byte[])vector);
		}

		[MethodImpl(MethodImplOptions.NoInlining)]
		internal static object GetUnicodeEncoding()
		{
			// UTF-16 little-endian, the same encoding DecryptAndParse uses to turn decrypted bytes
			// back into text.
			return Encoding.Unicode;
		}

		[MethodImpl(MethodImplOptions.NoInlining)]
		internal static object GetEncodedBytes(object encoding, object text)
		{
			return ((Encoding)encoding).GetBytes((string)text);
		}

		[MethodImpl(MethodImplOptions.NoInlining)]
		internal static void WriteStreamBytes2(object stream, object buffer, int offset, int count)
		{
			((Stream)stream).Write((byte[])buffer, offset, count);
		}

		[MethodImpl(MethodImplOptions.NoInlining)]
		internal static void FlushCryptoStream2(object stream)
		{
			((CryptoStream)stream).FlushFinalBlock();
		}

		[MethodImpl(MethodImplOptions.NoInlining)]
		internal static object ToByteArray(object stream)
		{
			// MemoryStream.ToArray still works after the stream is closed, so reading the bytes
			// after CloseStream2 is allowed.
			return ((MemoryStream)stream).ToArray();
		}

		[MethodImpl(MethodImplOptions.NoInlining)]
		internal static void CloseStream2(object stream)
		{
			((Stream)stream).Close();
		}

		[MethodImpl(MethodImplOptions.NoInlining)]
		internal static object ToBase64String(object data)
		{
			return Convert.ToBase64String((byte[])data);
		}

		internal static bool GetTrueValue()
		{
			return true;
		}

		internal static bool GetFalseValue()
		{
			return false;
		}

		#endregion

		#region Helpers

		/// <summary>
		/// Groups the key names used in stored license data; the static constructor runs before any
		/// field is first read, so DecryptAndParse never compares against an unset key.
		/// </summary>
		internal class StoreNames
		{
			internal static string ConfigKey01;
			internal static string ConfigKey02;
			internal static string ConfigKey03;
			internal static string ConfigKey04;
			internal static string ConfigKey05;
			internal static string ConfigKey06;
			internal static string ConfigKey07;
			internal static string ConfigKey08;
			internal static string ConfigKey09;
			internal static string ConfigKey10;
			internal static string ConfigKey11;
			internal static string ConfigKey12;
			internal static string ConfigKey13;
			internal static string ConfigKey14;
			internal static string ConfigKey15;
			internal static string ConfigKey16;
			internal static string ConfigKey17;
			internal static string ConfigKey18;
			internal static string ConfigKey19;
			internal static string ConfigKey20;
			internal static string ConfigKey21;
			internal static string ConfigKey22;
			internal static string ConfigKey23;
			internal static string ConfigKey24;
			internal static string ConfigKey25;
			internal static string ExpirationDaysKey;
			internal static string InstancesKey;
			internal static string ExecutionsKey;
			internal static string RuntimeKey;
			internal static string HardwareKeyKey;
			internal static string StartDateKey;
			internal static string EndDateKey;
			internal static string LicenseServerKey;
			internal static string LastCheckDateKey;
			internal static string FloatingLicenseKey;
			internal static string ConfigKey39;
			internal static string ConfigKey40;

			static StoreNames()
			{
				// Each field is set from Support.StringCodec.MVe with a fixed argument; the
				// strings are not written out in the source.
				ConfigKey01 = Support.StringCodec.MVe(4600);
				ConfigKey02 = Support.StringCodec.MVe(4646);
				ConfigKey03 = Support.StringCodec.MVe(4662);
				ConfigKey04 = Support.StringCodec.MVe(4712);
				ConfigKey05 = Support.StringCodec.MVe(4752);
				ConfigKey06 = Support.StringCodec.MVe(4784);
				ConfigKey07 = Support.StringCodec.MVe(4822);
				ConfigKey08 = Support.StringCodec.MVe(4864);
				ConfigKey09 = Support.StringCodec.MVe(4906);
				ConfigKey10 = Support.StringCodec.MVe(4944);
				ConfigKey11 = Support.StringCodec.MVe(4982);
				ConfigKey12 = Support.StringCodec.MVe(5028);
				ConfigKey13 = Support.StringCodec.MVe(5062);
				ConfigKey14 = Support.StringCodec.MVe(5124);
				ConfigKey15 = Support.StringCodec.MVe(5156);
				ConfigKey16 = Support.StringCodec.MVe(5182);
				ConfigKey17 = Support.StringCodec.MVe(5212);
				ConfigKey18 = Support.StringCodec.MVe(5236);
				ConfigKey19 = Support.StringCodec.MVe(5274);
				ConfigKey20 = Support.StringCodec.MVe(5306);
				ConfigKey21 = Support.StringCodec.MVe(5348);
				ConfigKey22 = Support.StringCodec.MVe(5384);
				ConfigKey23 = Support.StringCodec.MVe(5422);
				ConfigKey24 = Support.StringCodec.MVe(5456);
				ConfigKey25 = Support.StringCodec.MVe(5492);
				ExpirationDaysKey = Support.StringCodec.MVe(5520);
				InstancesKey = Support.StringCodec.MVe(5526);
				ExecutionsKey = Support.StringCodec.MVe(5532);
				RuntimeKey = Support.StringCodec.MVe(5538);
				HardwareKeyKey = Support.StringCodec.MVe(5544);
				StartDateKey = Support.StringCodec.MVe(5550);
				EndDateKey = Support.StringCodec.MVe(5556);
				LicenseServerKey = Support.StringCodec.MVe(5562);
				LastCheckDateKey = Support.StringCodec.MVe(5568);
				FloatingLicenseKey = Support.StringCodec.MVe(5574);
				ConfigKey39 = Support.StringCodec.MVe(5580);
				ConfigKey40 = Support.StringCodec.MVe(5588);
			}
		}

		internal partial class LicenseRecord
		{
			/// <summary>
			/// Holds one license's values as read by DecryptAndParse; fields with no entry in the
			/// data keep the constructor defaults.
			/// </summary>
			internal DateTime ActivationDate;
			internal DateTime EndDate;
			internal DateTime ExpiryDate;
			internal int Edition;
			internal int Instances;
			internal int Executions;
			internal UInt64 HardwareKey;
			internal int MaxUsers;
			internal string LicenseServer;
			internal bool FloatingLicense;
			private string PendingData;

			public LicenseRecord()
			{
				// Activation and end dates start at today's date with the time at midnight, and
				// ExpiryDate starts at a fixed early date.
				ActivationDate = new DateTime(DateTime.Now.Year, DateTime.Now.Month, DateTime.Now.Day);
				EndDate = new DateTime(DateTime.Now.Year, DateTime.Now.Month, DateTime.Now.Day);
				ExpiryDate = new DateTime(1700, 1, 1);
				Executions = 1;
				LicenseServer = "";
				FloatingLicense = true;
				PendingData = "";
			}

			/// <summary>
			/// Decodes r from Base64, decrypts it with Rijndael in CBC mode using key and vector,
			/// reads the result as UTF-16, then fills fields from alternating key and value pieces.
			/// Decoding or decryption errors occur before the try block and reach the caller; only
			/// parsing errors return false.
			/// </summary>
			internal bool DecryptAndParse(string r, byte[] key, byte[] vector)
			{
				//decrypt string
				byte[] bytes = Convert.FromBase64String(r);
				// Only the mode is changed, so block size and padding keep RijndaelManaged's
				// defaults, which the encrypting side must match.
				RijndaelManaged rm = new RijndaelManaged();
				rm.Mode = CipherMode.CBC;
				ICryptoTransform cTransform = rm.CreateDecryptor(key, vector);
				MemoryStream msDecrypt = new MemoryStream();
				CryptoStream csDecrypt = new CryptoStream(msDecrypt, cTransform, CryptoStreamMode.Write);
				csDecrypt.Write(bytes, 0, bytes.Length);
				// Decrypts the last block and removes the padding; a wrong key or vector usually
				// fails here with a CryptographicException.
				csDecrypt.FlushFinalBlock();
				byte[] resBytes = msDecrypt.ToArray();
				msDecrypt.Close();
				csDecrypt.Close();
				//convert to string
				r = System.Text.Encoding.Unicode.GetString(resBytes, 0, resBytes.Length);
				string[] s;
				//parse string and set variables
				try
				{
					// Pieces pair up as key, value: for "K1|5|K2|7|X" there are 5 pieces, so p
					// runs 0 and 1 and the trailing X is ignored.
					s = r.Split('|');
					for (int p = 0; p < s.Length / 2; p++)
					{
						// Keys are compared with ordinal, case-sensitive equality; unknown keys
						// are skipped, and a repeated key overwrites the earlier value.
						if (s[p * 2] == StoreNames.ExpirationDaysKey)
						{
							// The value stored under ExpirationDaysKey is written to Edition, and
							// the value under RuntimeKey to MaxUsers.
							Edition = To_int(s[p * 2 + 1]);
						}
						else if (s[p * 2] == StoreNames.InstancesKey)
						{
							Instances = To_int(s[p * 2 + 1]);
						}
						else if (s[p * 2] == StoreNames.ExecutionsKey)
						{
							Executions = To_int(s[p * 2 + 1]);
						}
						else if (s[p * 2] == StoreNames.RuntimeKey)
						{
							MaxUsers = To_int(s[p * 2 + 1]);
						}
						else if (s[p * 2] == StoreNames.HardwareKeyKey)
						{
							HardwareKey = To_uint64(s[p * 2 + 1]);
						}
						else if (s[p * 2] == StoreNames.StartDateKey)
						{
							ActivationDate = To_DateTime(s[p * 2 + 1]);
						}
						else if (s[p * 2] == StoreNames.EndDateKey)
						{
							EndDate = To_DateTime(s[p * 2 + 1]);
						}
						else if (s[p * 2] == StoreNames.LastCheckDateKey)
						{
							ExpiryDate = To_DateTime(s[p * 2 + 1]);
						}
						else if (s[p * 2] == StoreNames.FloatingLicenseKey)
						{
							FloatingLicense = To_Bool(s[p * 2 + 1]);
						}
						else if (s[p * 2] == StoreNames.LicenseServerKey)
						{
							LicenseServer = s[p * 2 + 1];
						}
					}
				}
				catch
				{
					// Fields assigned before the failing pair keep their new values, so a false
					// result can leave the record partly updated.
					return false;
				}
				return true;
			}

			internal bool To_Bool(string s)
			{
				// Returns true only for an exact, case-sensitive match with one fixed string from
				// MVe; every other value, including null, gives false.
				if (s == Support.StringCodec.MVe(5594))
				{
					return true;
				}
				else
				{
					return false;
				}
			}

			internal int To_int(string s)
			{
				// A null string gives 0, non-digits throw FormatException, and values beyond int
				// range throw OverflowException.
				return Convert.ToInt32(s);
			}

			internal UInt64 To_uint64(string s)
			{
				// Negative or overly large values throw OverflowException.
				return Convert.ToUInt64(s);
			}

			/// <summary>
			/// Convert license informaction of YYYYMMDD format to date
			/// </summary>
			/// <param name="s"></param>
			/// <returns></returns>
			internal DateTime To_DateTime(string s)
			{
				// Needs at least 8 characters: characters 0 to 3 give the year, 4 and 5 the month,
				// 6 and 7 the day, and anything after is ignored. Shorter input or an impossible
				// date throws, which DecryptAndParse turns into false.
				string f_s = s.Substring(0, 4);
				string p_s = s.Substring(4, 2);
				string d_s = s.Substring(6, 2);
				return new DateTime(Convert.ToInt32(f_s), Convert.ToInt32(p_s), Convert.ToInt32(d_s));
			}
		}

		#endregion
	}
}
