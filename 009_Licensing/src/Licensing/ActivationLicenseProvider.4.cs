using System;
using System.Collections;
using System.ComponentModel;
using System.Diagnostics;
using System.IO;
using System.Reflection;
using System.Runtime.CompilerServices;
using System.Security.Cryptography;
using System.Text;

namespace Licensing
{
    internal partial class ActivationLicenseProvider : LicenseProvider
    {
        /// <summary>
        /// Each helper below casts its object argument. Passing any other type throws
        /// InvalidCastException.
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        internal static void ApplyLicense(object source, Subscriptions.LicenseAction action)
        {
            ((Events.EventSource)source).fk(action);
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        internal static LicenseUsageMode GetUsageMode(object context)
        {
            // Runtime or Designtime, taken from the given context rather than the global
            // LicenseManager.
            return ((LicenseContext)context).UsageMode;
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        internal static object ReadSavedLicenseKey(object context, Type type, object resourceAssembly)
        {
            // The base LicenseContext returns null here, and only derived contexts such as the
            // design-time context hold saved keys. Callers must handle null.
            return ((LicenseContext)context).GetSavedLicenseKey(type, (Assembly)resourceAssembly);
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
        internal static object ResolveStringOne(object text)
        {
            return ComputeMd5Hex((string)text);
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        internal static object ResolveStringTwo(object text)
        {
            return GetLicenseFileName((string)text);
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        internal static object ResolveStringThree(object text)
        {
            return GetTempLicensePath((string)text);
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        internal static void WriteSavedLicenseKey(object context, Type type, object key)
        {
            ((LicenseContext)context).SetSavedLicenseKey(type, (string)key);
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        internal static bool ValidateEntry(int value, object record)
        {
            return VerifyLicenseKey(value, (LicenseRecord)record);
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        internal static object GetTableEnumerator(object table)
        {
            return ((Hashtable)table).GetEnumerator();
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        internal static object GetEnumeratorKey(object enumerator)
        {
            // Valid only after a successful AdvanceEnumerator.
            return ((IDictionaryEnumerator)enumerator).Key;
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        internal static object GetEnumeratorValue(object enumerator)
        {
            return ((IDictionaryEnumerator)enumerator).Value;
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        internal static bool IsDifferentText(object first, object second)
        {
            // Ordinal value comparison. Two nulls are equal, and null differs from any string.
            return (string)first != (string)second;
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        internal static bool AdvanceEnumerator(object enumerator)
        {
            // Returns false at the end, after which Key and Value throw InvalidOperationException.
            // Changing the Hashtable during enumeration makes this throw.
            return ((IEnumerator)enumerator).MoveNext();
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        internal static TimeSpan GetTimeDifference(DateTime first, DateTime second)
        {
            // Negative when first is earlier. Kind is not considered, so mixing local and UTC
            // values shifts the result by the UTC offset.
            return first - second;
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        internal static double GetAbsoluteDouble(double value)
        {
            // NaN stays NaN, and negative zero becomes positive zero.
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
            // Throws if either range exceeds its array. Overlapping ranges in one array are copied
            // as if through a temporary buffer.
            Array.Copy((Array)source, sourceIndex, (Array)destination, destinationIndex, length);
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        internal static object TransformBytes(object proxy, object data)
        {
            return ((ActivationProxy)proxy).ActivateRaw((byte[])data);
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        internal static object EncodeBase64Range(object data, int offset, int length)
        {
            // offset plus length must not exceed the array length, or ArgumentOutOfRangeException
            // is thrown.
            return Convert.ToBase64String((byte[])data, offset, length);
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        internal static object GetCallerAssembly()
        {
            // NoInlining is required here. If this call were inlined, GetCallingAssembly would
            // report the caller's caller instead of the assembly that called this method.
            return Assembly.GetCallingAssembly();
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        internal static int AddToList(object list, object item)
        {
            // Returns the index at which the item was stored.
            return ((ArrayList)list).Add(item);
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        internal static object GetEntryAppAssembly()
        {
            // Returns null when the process was started from unmanaged code, for example under
            // some hosts.
            return Assembly.GetEntryAssembly();
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        internal static object GetRunningAssembly()
        {
            // NoInlining keeps this method's own assembly as the result, even when called from
            // another assembly.
            return Assembly.GetExecutingAssembly();
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        internal static object ReplaceText(object text, object oldValue, object newValue)
        {
            // An empty oldValue throws ArgumentException. A null newValue removes every match.
            return ((string)text).Replace((string)oldValue, (string)newValue);
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        internal static object GetListItem(object list, int index)
        {
            // An index outside 0 to Count minus 1 throws ArgumentOutOfRangeException.
            return ((ArrayList)list)[index];
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        internal static object ListResourceNames(object assembly)
        {
            return ((Assembly)assembly).GetManifestResourceNames();
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        internal static object ToUpperText(object text)
        {
            // Uses the current culture, so results can differ between locales.
            return ((string)text).ToUpper();
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        internal static int ReadStreamBytes(object stream, object buffer, int offset, int count)
        {
            // May return fewer bytes than requested. Zero means the end of the stream.
            return ((Stream)stream).Read((byte[])buffer, offset, count);
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        internal static int GetListCount(object list)
        {
            return ((ArrayList)list).Count;
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        internal static object ReadFallbackValue()
        {
            return GetApplicationPath();
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        internal static object GetBaseDirectory(object domain)
        {
            return ((AppDomain)domain).BaseDirectory;
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        internal static int FindListIndex(object list, object item)
        {
            // Matches by Equals and returns -1 when the item is absent.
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
            // Null when no private probing path is configured.
            return ((AppDomainSetup)setup).PrivateBinPath;
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        internal static object GetDomainData(object domain, object name)
        {
            // Returns null for a name that was never set.
            return ((AppDomain)domain).GetData((string)name);
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        internal static object ListFiles(object path, object searchPattern)
        {
            // Returns full paths. A missing directory throws DirectoryNotFoundException.
            return Directory.GetFiles((string)path, (string)searchPattern);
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
        internal static void ReleaseBuffer(object data)
        {
            Runtime.LicenseRegistry.SaveLicense((byte[])data);
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        internal static object GetCurrentProcessInfo()
        {
            return Process.GetCurrentProcess();
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        internal static IntPtr GetMainWindowHandle(object process)
        {
            // IntPtr.Zero when the process has no visible main window.
            return ((Process)process).MainWindowHandle;
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        internal static void ShowMessageText(object text)
        {
            ShowMessage((string)text);
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        internal static Handlers.HandlerInfo FetchRecord(object source)
        {
            return ((Events.EventSource)source).fl();
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        internal static Subscriptions.LicenseAction FetchLicenseInfo(object source)
        {
            return ((Events.EventSource)source).WJe();
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        internal static void ApplyFlagOne(object source, bool value)
        {
            ((Events.EventSource)source).gz(value);
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        internal static void ApplyFlagTwo(object source, bool value)
        {
            ((Events.EventSource)source).gj(value);
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        internal static void SetExecutions(object source, int value)
        {
            ((Events.EventSource)source).Executions = value;
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        internal static void ApplyCountA(object source, int value)
        {
            ((Events.EventSource)source).gh(value);
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        internal static void ApplyFlagThree(object source, bool value)
        {
            ((Events.EventSource)source).fw(value);
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        internal static void SetExpirationDate(object source, DateTime value)
        {
            ((Events.EventSource)source).ExpirationDate = value;
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        internal static void ApplyFlagFour(object source, bool value)
        {
            ((Events.EventSource)source).fy(value);
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        internal static void SetExpirationDays(object source, int value)
        {
            ((Events.EventSource)source).ExpirationDays = value;
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        internal static void ApplyCountB(object source, int value)
        {
            ((Events.EventSource)source).gc(value);
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        internal static void ApplyFlagFive(object source, bool value)
        {
            ((Events.EventSource)source).gp(value);
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        internal static void SetGlobalTime(object source, int value)
        {
            ((Events.EventSource)source).GlobalTime = value;
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        internal static void ApplyCountC(object source, int value)
        {
            ((Events.EventSource)source).gt(value);
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        internal static void ApplyFlagSix(object source, bool value)
        {
            ((Events.EventSource)source).gx(value);
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        internal static void SetInstances(object source, int value)
        {
            ((Events.EventSource)source).Instances = value;
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        internal static void ApplyFlagSeven(object source, bool value)
        {
            ((Events.EventSource)source).gl(value);
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        internal static void SetRuntime(object source, int value)
        {
            ((Events.EventSource)source).Runtime = value;
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        internal static object GetStateValue(object source)
        {
            return ((Events.EventSource)source).eye();
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        internal static void ClearSortedList(object list)
        {
            ((SortedList)list).Clear();
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        internal static void AddToSortedList(object list, object key, object value)
        {
            ((SortedList)list).Add(key, value);
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        internal static void ApplyFlagEight(object source, bool value)
        {
            ((Events.EventSource)source).fo(value);
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        internal static void SetLicenseServer(object source, object value)
        {
            ((Events.EventSource)source).LicenseServer = (string)value;
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        internal static void SetFloatingLicense(object source, bool value)
        {
            ((Events.EventSource)source).FloatingLicense = value;
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        internal static void ApplyServerName(object source, object value)
        {
            ((Events.EventSource)source).WDe((string)value);
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        internal static void SetHardwareId(object source, object value)
        {
            ((Events.EventSource)source).HardwareID = (string)value;
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        internal static void ApplyFlagNine(object source, bool value)
        {
            ((Events.EventSource)source).e3e(value);
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        internal static void ApplyFlagTen(object source, bool value)
        {
            ((Events.EventSource)source).eme(value);
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        internal static void ApplyFlagEleven(object source, bool value)
        {
            ((Events.EventSource)source).e5e(value);
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        internal static void ApplyFlagTwelve(object source, bool value)
        {
            ((Events.EventSource)source).e6e(value);
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        internal static void ApplyFlagThirteen(object source, bool value)
        {
            ((Events.EventSource)source).eve(value);
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        internal static void ApplyFlagFourteen(object source, bool value)
        {
            ((Events.EventSource)source).efe(value);
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        internal static void ApplyFlagFifteen(object source, bool value)
        {
            ((Events.EventSource)source).ePe(value);
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        internal static void ApplyCountD(object source, int value)
        {
            ((Events.EventSource)source).eoe(value);
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        internal static void ApplyFlagSixteen(object source, bool value)
        {
            ((Events.EventSource)source).eBe(value);
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        internal static void ExecuteB(object runner)
        {
            ((TaskRunnerOne)runner).FMe();
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        internal static void ExecuteC(object timer)
        {
            ((LicenseCheckTimer)timer).Stop();
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        internal static void ExecuteD(object refresh)
        {
            ((LicenseRefresh)refresh).StopRefresh();
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        internal static void ExecuteE(object runner)
        {
            ((TaskRunnerFour)runner).vXe();
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        internal static object GetProcessName(object process)
        {
            return ((Process)process).ProcessName;
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        internal static object FindProcessesByName(object name)
        {
            // The name is given without extension. Returns an empty array when nothing matches.
            return Process.GetProcessesByName((string)name);
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        internal static int GetAbsoluteInt(int value)
        {
            // Math.Abs(int.MinValue) throws OverflowException, because its positive value does not
            // fit in an int.
            return Math.Abs(value);
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        internal static int CompareDates(DateTime first, DateTime second)
        {
            // Compares ticks only and ignores Kind. Returns less than zero, zero or greater than
            // zero.
            return DateTime.Compare(first, second);
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        internal static bool IsDateOnOrAfter(DateTime first, DateTime second)
        {
            // True also when both dates are equal.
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

        [MethodImpl(MethodImplOptions.NoInlining)]
        internal static void SetCipherMode2(object algorithm, CipherMode mode)
        {
            ((SymmetricAlgorithm)algorithm).Mode = mode;
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        internal static object CreateCipherEncryptor(object algorithm, object key, object iv)
        {
            // The key and IV lengths must suit the algorithm's current key and block sizes.
            return ((SymmetricAlgorithm)algorithm).CreateEncryptor((byte[])key, (byte[])iv);
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        internal static object GetUnicodeEncoding2()
        {
            return Encoding.Unicode;
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        internal static object GetEncodedBytes2(object encoding, object text)
        {
            // Encoding.Unicode yields two bytes per UTF-16 code unit.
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
        internal static object GetMemoryBytes(object stream)
        {
            // Still works after the stream is closed.
            return ((MemoryStream)stream).ToArray();
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        internal static void CloseStream2(object stream)
        {
            ((Stream)stream).Close();
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        internal static object EncodeBase64(object data)
        {
            return Convert.ToBase64String((byte[])data);
        }

        internal static bool AlwaysTrueFlag()
        {
            return true;
        }

        internal static bool AlwaysFalseFlag()
        {
            return false;
        }

        internal class LicenseKeys
        {
            internal static string EncodedLookup01;
            internal static string EncodedLookup02;
            internal static string EncodedLookup03;
            internal static string EncodedLookup04;
            internal static string EncodedLookup05;
            internal static string EncodedLookup06;
            internal static string EncodedLookup07;
            internal static string EncodedLookup08;
            internal static string EncodedLookup09;
            internal static string EncodedLookup10;
            internal static string EncodedLookup11;
            internal static string EncodedLookup12;
            internal static string EncodedLookup13;
            internal static string EncodedLookup14;
            internal static string EncodedLookup15;
            internal static string EncodedLookup16;
            internal static string EncodedLookup17;
            internal static string EncodedLookup18;
            internal static string EncodedLookup19;
            internal static string EncodedLookup20;
            internal static string EncodedLookup21;
            internal static string EncodedLookup22;
            internal static string EncodedLookup23;
            internal static string EncodedLookup24;
            internal static string EncodedLookup25;
            internal static string FirstIntKey;
            internal static string SecondIntKey;
            internal static string ThirdIntKey;
            internal static string FourthIntKey;
            internal static string UlongKey;
            internal static string FirstDateKey;
            internal static string SecondDateKey;
            internal static string TextKey;
            internal static string ThirdDateKey;
            internal static string BoolKey;
            internal static string EncodedLookup26;
            internal static string EncodedLookup27;

            public LicenseKeys()
            {
                Utilities.NoOpHelpers.Reset();
            }

            static LicenseKeys()
            {
                string token = Convert.ToBase64String(typeof(LicenseKeys).Assembly.GetName().GetPublicKeyToken());
                // The token comes from the assembly's strong-name key, so signing with a different
                // key changes it. This check runs before any field below is assigned.
                if (StringResources.KeyVerifier.Yye(token, "be") != "jxDvAE1YG32BM+gcrgjUfjMVhmXp06VDnFb7LQCcpqo=")
                {
                    // This loop never exits, so the type initializer never finishes and none of
                    // the fields below are set.
                    while (true)
                    {
                        StringResources.KeyVerifier.ce4DmfsmSrOT856tDgfrkMb();
                    }
                }
                // Every key string is fetched once here. LoadEncrypted and SaveEncrypted compare
                // and write these same values, so both sides always agree within one build.
                Utilities.NoOpHelpers.Reset();
                EncodedLookup01 = StringResources.KeyVerifier.ue(4600);
                EncodedLookup02 = StringResources.KeyVerifier.ue(4646);
                EncodedLookup03 = StringResources.KeyVerifier.ue(4662);
                EncodedLookup04 = StringResources.KeyVerifier.ue(4712);
                EncodedLookup05 = StringResources.KeyVerifier.ue(4752);
                EncodedLookup06 = StringResources.KeyVerifier.ue(4784);
                EncodedLookup07 = StringResources.KeyVerifier.ue(4822);
                EncodedLookup08 = StringResources.KeyVerifier.ue(4864);
                EncodedLookup09 = StringResources.KeyVerifier.ue(4906);
                EncodedLookup10 = StringResources.KeyVerifier.ue(4944);
                EncodedLookup11 = StringResources.KeyVerifier.ue(4982);
                EncodedLookup12 = StringResources.KeyVerifier.ue(5028);
                EncodedLookup13 = StringResources.KeyVerifier.ue(5062);
                EncodedLookup14 = StringResources.KeyVerifier.ue(5124);
                EncodedLookup15 = StringResources.KeyVerifier.ue(5156);
                EncodedLookup16 = StringResources.KeyVerifier.ue(5182);
                EncodedLookup17 = StringResources.KeyVerifier.ue(5212);
                EncodedLookup18 = StringResources.KeyVerifier.ue(5236);
                EncodedLookup19 = StringResources.KeyVerifier.ue(5274);
                EncodedLookup20 = StringResources.KeyVerifier.ue(5306);
                EncodedLookup21 = StringResources.KeyVerifier.ue(5348);
                EncodedLookup22 = StringResources.KeyVerifier.ue(5384);
                EncodedLookup23 = StringResources.KeyVerifier.ue(5422);
                EncodedLookup24 = StringResources.KeyVerifier.ue(5456);
                EncodedLookup25 = StringResources.KeyVerifier.ue(5492);
                FirstIntKey = StringResources.KeyVerifier.ue(5520);
                SecondIntKey = StringResources.KeyVerifier.ue(5526);
                ThirdIntKey = StringResources.KeyVerifier.ue(5532);
                FourthIntKey = StringResources.KeyVerifier.ue(5538);
                UlongKey = StringResources.KeyVerifier.ue(5544);
                FirstDateKey = StringResources.KeyVerifier.ue(5550);
                SecondDateKey = StringResources.KeyVerifier.ue(5556);
                TextKey = StringResources.KeyVerifier.ue(5562);
                ThirdDateKey = StringResources.KeyVerifier.ue(5568);
                BoolKey = StringResources.KeyVerifier.ue(5574);
                EncodedLookup26 = StringResources.KeyVerifier.ue(5580);
                EncodedLookup27 = StringResources.KeyVerifier.ue(5588);
            }
        }

        internal partial class AesCipher
        {
            internal DateTime IssueDate;
            internal DateTime LastCheckDate;
            internal DateTime ExpiryDate;
            internal int RemainingDays;
            internal int UsageCount;
            internal int Level;
            internal ulong Serial;
            internal int Flags;
            internal string Owner;
            internal bool IsActive;
            private string pendingPayload;

            public AesCipher()
            {
                Utilities.NoOpHelpers.Reset();
                // The date part only, at midnight local time, so stored dates round-trip exactly
                // through the day-only text form.
                IssueDate = new DateTime(DateTime.Now.Year, DateTime.Now.Month, DateTime.Now.Day);
                LastCheckDate = new DateTime(DateTime.Now.Year, DateTime.Now.Month, DateTime.Now.Day);
                // A fixed early default, so an unloaded record's expiry always compares before the
                // current date.
                ExpiryDate = new DateTime(1700, 1, 1);
                // Values not found in a loaded blob stay as set here.
                Level = 1;
                Owner = "";
                IsActive = true;
                pendingPayload = "";
            }

            /// <summary>
            /// Fields missing from the blob keep their current values, so a load never resets the
            /// record. A parse failure partway through leaves earlier fields already overwritten.
            /// </summary>
            internal bool LoadEncrypted(string encoded, byte[] key, byte[] iv)
            {
                // Base64 decoding and decryption sit outside the try. A malformed string throws
                // FormatException, and a wrong key, IV or padding throws CryptographicException,
                // instead of returning false.
                byte[] cipherBytes = Convert.FromBase64String(encoded);
                RijndaelManaged rijndael = new RijndaelManaged();
                rijndael.Mode = CipherMode.CBC;
                ICryptoTransform decryptor = rijndael.CreateDecryptor(key, iv);
                MemoryStream memoryStream = new MemoryStream();
                CryptoStream cryptoStream = new CryptoStream(memoryStream, decryptor, CryptoStreamMode.Write);
                cryptoStream.Write(cipherBytes, 0, cipherBytes.Length);
                cryptoStream.FlushFinalBlock();
                byte[] plainBytes = memoryStream.ToArray();
                memoryStream.Close();
                cryptoStream.Close();
                // The plaintext is UTF-16 (Encoding.Unicode), matching SaveEncrypted. Any other
                // encoding here would yield a different string from the same bytes.
                encoded = Encoding.Unicode.GetString(plainBytes, 0, plainBytes.Length);

                try
                {
                    // Names and values alternate, so pairs are read two at a time. An odd trailing
                    // element is ignored, as are unknown names. Owner must not contain '|', or
                    // every later pair shifts.
                    string[] parts = encoded.Split(new char[] { '|' });
                    for (int i = 0; i < parts.Length / 2; i++)
                    {
                        string name = parts[i * 2];
                        string value = parts[i * 2 + 1];
                        if (name == LicenseKeys.FirstIntKey)
                        {
                            RemainingDays = ParseInt(value);
                        }
                        else if (name == LicenseKeys.SecondIntKey)
                        {
                            UsageCount = ParseInt(value);
                        }
                        else if (name == LicenseKeys.ThirdIntKey)
                        {
                            Level = ParseInt(value);
                        }
                        else if (name == LicenseKeys.FourthIntKey)
                        {
                            Flags = ParseInt(value);
                        }
                        else if (name == LicenseKeys.UlongKey)
                        {
                            Serial = ParseULong(value);
                        }
                        else if (name == LicenseKeys.FirstDateKey)
                        {
                            IssueDate = ParseDate(value);
                        }
                        else if (name == LicenseKeys.SecondDateKey)
                        {
                            LastCheckDate = ParseDate(value);
                        }
                        else if (name == LicenseKeys.ThirdDateKey)
                        {
                            ExpiryDate = ParseDate(value);
                        }
                        else if (name == LicenseKeys.BoolKey)
                        {
                            IsActive = ParseBool(value);
                        }
                        else if (name == LicenseKeys.TextKey)
                        {
                            Owner = value;
                        }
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
                // Any other text, including an empty or differently cased value, is read as false.
                if (value == StringResources.KeyVerifier.ue(5594))
                {
                    return true;
                }
                return false;
            }

            internal int ParseInt(string value)
            {
                return Convert.ToInt32(value);
            }

            internal ulong ParseULong(string value)
            {
                return Convert.ToUInt64(value);
            }

            internal DateTime ParseDate(string value)
            {
                // Expects year digits at positions 0-3, month at 4-5 and day at 6-7. A value
                // shorter than 8 characters throws ArgumentOutOfRangeException, and an impossible
                // month or day throws from the DateTime constructor. Inside LoadEncrypted both
                // surface as a false return.
                string year = value.Substring(0, 4);
                string month = value.Substring(4, 2);
                string day = value.Substring(6, 2);
                return new DateTime(Convert.ToInt32(year), Convert.ToInt32(month), Convert.ToInt32(day));
            }

            /// <summary>
            /// Fields are written in a fixed order, each name followed by its value. LoadEncrypted
            /// matches by name, so the order matters only for reading the blob by eye. Renaming a
            /// key in LicenseKeys makes older blobs lose that field on load.
            /// </summary>
            internal string SaveEncrypted(byte[] key, byte[] iv)
            {
                pendingPayload = "";
                AppendField(LicenseKeys.FirstIntKey);
                AppendValue(RemainingDays);
                AppendField(LicenseKeys.SecondIntKey);
                AppendValue(UsageCount);
                AppendField(LicenseKeys.ThirdIntKey);
                AppendValue(Level);
                AppendField(LicenseKeys.FourthIntKey);
                AppendValue(Flags);
                AppendField(LicenseKeys.UlongKey);
                AppendValue(Serial);
                AppendField(LicenseKeys.FirstDateKey);
                AppendValue(IssueDate);
                AppendField(LicenseKeys.SecondDateKey);
                AppendValue(LastCheckDate);
                AppendField(LicenseKeys.ThirdDateKey);
                AppendValue(ExpiryDate);
                AppendField(LicenseKeys.BoolKey);
                AppendValue(IsActive);
                AppendField(LicenseKeys.TextKey);
                AppendValue(Owner);

                // Worked size: a 50-character payload becomes 100 UTF-16 bytes, padding brings it
                // to 112 bytes (7 blocks of 16), and Base64 gives 152 characters.
                byte[] plainBytes = Encoding.Unicode.GetBytes(pendingPayload);
                // The default block size is 128 bits, so the IV must be 16 bytes and the key 16,
                // 24 or 32 bytes. Other lengths throw from CreateEncryptor. Load must use the same
                // key and IV.
                RijndaelManaged rijndael = new RijndaelManaged();
                rijndael.Mode = CipherMode.CBC;
                ICryptoTransform encryptor = rijndael.CreateEncryptor(key, iv);
                MemoryStream memoryStream = new MemoryStream();
                CryptoStream cryptoStream = new CryptoStream(memoryStream, encryptor, CryptoStreamMode.Write);
                cryptoStream.Write(plainBytes, 0, plainBytes.Length);
                // FlushFinalBlock writes the padded last block. Reading the MemoryStream before it
                // would drop up to 16 bytes and make the blob undecryptable.
                cryptoStream.FlushFinalBlock();
                byte[] cipherBytes = memoryStream.ToArray();
                memoryStream.Close();
                cryptoStream.Close();
                pendingPayload = Convert.ToBase64String(cipherBytes);
                return pendingPayload;
            }

            internal void AppendField(string name)
            {
                // The separator is added only between fields, so the payload never starts with
                // one. AppendValue always adds its own separator before the value.
                if (pendingPayload.Length > 0)
                {
                    pendingPayload += StringResources.KeyVerifier.ue(5600);
                }
                pendingPayload += name;
            }

            internal void AppendValue(object value)
            {
                // LoadEncrypted splits only on '|'. A saved blob reads back correctly only if this
                // separator and the one in AppendField are that character.
                pendingPayload += StringResources.KeyVerifier.ue(5606);
                // Type tests use the boxed runtime type, so an int is never taken as a ulong or
                // the reverse. Serial must stay ulong to reach its own branch.
                if (value is int)
                {
                    pendingPayload += ((int)value).ToString();
                    return;
                }
                if (value is DateTime)
                {
                    DateTime date = (DateTime)value;
                    pendingPayload = pendingPayload + date.Year.ToString(StringResources.KeyVerifier.ue(5612)) + date.Month.ToString(StringResources.KeyVerifier.ue(5620)) + date.Day.ToString(StringResources.KeyVerifier.ue(5628));
                    return;
                }
                if (value is ulong)
                {
                    pendingPayload += ((ulong)value).ToString();
                    return;
                }
                if (value is string)
                {
                    pendingPayload += value.ToString();
                    return;
                }
                if (value is bool)
                {
                    if ((bool)value)
                    {
                        pendingPayload += StringResources.KeyVerifier.ue(5636);
                        return;
                    }
                    pendingPayload += StringResources.KeyVerifier.ue(5642);
                    return;
                }
                // Any type not listed, such as long, double or null, throws. Adding a new record
                // field needs a branch here.
                throw new Exception(StringResources.KeyVerifier.ue(5648));
            }
        }
    }
}
