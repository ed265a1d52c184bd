/*
 * Stores license counters, dates and flags, and turns them into Rijndael-CBC ciphertext and back.
 * EncryptLicense builds name/value text in serializedData, encodes it as UTF-16, encrypts it with
 * the caller's key and IV, and returns Base64. DecryptLicense reverses those steps, splits the
 * text on '|' and sends each value to ParseInt, ParseULong, ParseDate or ParseValidFlag, matching
 * names against the strings that the LicenseFieldNames static constructor loads once. A round trip
 * works only when both directions use the same key, IV and field names. The many static methods
 * cast object arguments to concrete types and forward a single call, and most carry NoInlining so
 * each stays its own call frame.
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
using System.Timers;
using System.Windows.Forms;

namespace Licensing {
    internal partial class ComponentLicenseProvider : LicenseProvider {
        internal partial class LicenseData {
            /// <summary>
            /// Set to today's date by the constructor; replaced only when the decrypted text
            /// carries the matching field name.
            /// </summary>
            internal DateTime IssueDate;

            internal DateTime LastCheckDate;

            /// <summary>
            /// Starts at a fixed early date from the constructor until a decrypted license sets it.
            /// </summary>
            internal DateTime ExpirationDate;

            internal int InstanceCount;

            internal int RuntimeCount;

            internal int ExecutionCount;

            /// <summary>
            /// Parsed with Convert.ToUInt64, so a negative or non-numeric value makes
            /// DecryptLicense return false.
            /// </summary>
            internal ulong LicenseFlags;

            internal int GlobalTime;

            internal string LicenseName;

            /// <summary>
            /// Starts true. After a decrypt that carries the valid-flag field, it is true only if
            /// that value exactly equals the string from ReadDecryptedString(5594).
            /// </summary>
            internal bool IsValid;

            /// <summary>
            /// Holds the growing plain name/value text while EncryptLicense runs, and the Base64
            /// ciphertext once it returns.
            /// </summary>
            private string serializedData;

            /// <summary>
            /// The defaults here remain for any field that a later DecryptLicense call does not
            /// mention.
            /// </summary>
            public LicenseData() {
                // Building the value from year, month and day drops the time of day, so the stored
                // date is midnight.
                IssueDate = new DateTime(DateTime.Now.Year, DateTime.Now.Month, DateTime.Now.Day);
                LastCheckDate = new DateTime(DateTime.Now.Year, DateTime.Now.Month, DateTime.Now.Day);
                ExpirationDate = new DateTime(1700, 1, 1);
                // Starts at 1, while InstanceCount, RuntimeCount and GlobalTime keep the int
                // default of 0.
                ExecutionCount = 1;
                LicenseName = "";
                IsValid = true;
                // Starting empty makes the first AppendField call skip the separator.
                serializedData = "";
            }

            /// <summary>
            /// Returns true after a full parse and false when parsing a value throws. Base64 and
            /// decryption errors happen outside the try block, so they reach the caller as
            /// exceptions rather than a false result.
            /// </summary>
            internal bool DecryptLicense(string text, byte[] key, byte[] iv) {
                // Malformed Base64 throws FormatException here, before the try block.
                byte[] array = Convert.FromBase64String(text);
                // RijndaelManaged defaults to a 128-bit block and PKCS7 padding, so the IV must be
                // 16 bytes and the key 16, 24 or 32 bytes, the same pair EncryptLicense used.
                RijndaelManaged val = new RijndaelManaged();
                val.Mode = CipherMode.CBC;
                ICryptoTransform transform = val.CreateDecryptor(key, iv);
                MemoryStream memoryStream = new MemoryStream();
                CryptoStream val2 = new CryptoStream(memoryStream, transform, CryptoStreamMode.Write);

                val2.Write(array, 0, array.Length);
                // FlushFinalBlock removes the padding. With a wrong key or IV the padding check
                // usually fails and throws CryptographicException.
                val2.FlushFinalBlock();
                // ToArray is read before the stream is closed; at this point it holds the full
                // plaintext.
                byte[] array3 = memoryStream.ToArray();
                memoryStream.Close();
                val2.Close();
                // UTF-16 decoding matches the Encoding.Unicode.GetBytes call in EncryptLicense. A
                // different encoding would produce garbage names that match no field.
                text = Encoding.Unicode.GetString(array3, 0, array3.Length);
                try {
                    // Tokens alternate name and value. For example "A|1|B|2" splits into four
                    // tokens: name "A" with value "1", and name "B" with value "2".
                    string[] array4 = text.Split(new char[1] { '|' });
                    int num = 0;
                    // The loop runs Length / 2 times, so a trailing unpaired token is ignored.
                    // With five tokens, two pairs are read and the fifth token is skipped.
                    while (num < array4.Length / 2) {
                        // Names are compared with ordinal string equality. An unknown name changes
                        // nothing, and when a name repeats the last value wins because each pair
                        // overwrites the field.
                        if (array4[num * 2] == LicenseFieldNames.InstanceCountField) {
                            InstanceCount = ParseInt(array4[num * 2 + 1]);
                        } else if (array4[num * 2] == LicenseFieldNames.RuntimeCountField) {
                            RuntimeCount = ParseInt(array4[num * 2 + 1]);
                        } else if (array4[num * 2] == LicenseFieldNames.ExecutionCountField) {
                            ExecutionCount = ParseInt(array4[num * 2 + 1]);
                        } else if (array4[num * 2] == LicenseFieldNames.GlobalTimeField) {
                            GlobalTime = ParseInt(array4[num * 2 + 1]);
                        } else if (array4[num * 2] == LicenseFieldNames.LicenseFlagsField) {
                            LicenseFlags = ParseULong(array4[num * 2 + 1]);
                        } else if (array4[num * 2] == LicenseFieldNames.IssueDateField) {
                            IssueDate = ParseDate(array4[num * 2 + 1]);
                        } else if (array4[num * 2] == LicenseFieldNames.LastCheckDateField) {
                            LastCheckDate = ParseDate(array4[num * 2 + 1]);
                        } else if (array4[num * 2] == LicenseFieldNames.ExpirationDateField) {
                            ExpirationDate = ParseDate(array4[num * 2 + 1]);
                        } else if (array4[num * 2] == LicenseFieldNames.ValidFlagField) {
                            IsValid = ParseValidFlag(array4[num * 2 + 1]);
                        } else if (array4[num * 2] == LicenseFieldNames.LicenseNameField) {
                            // Stored as raw text with no conversion, so it cannot fail.
                            LicenseName = array4[num * 2 + 1];
                        }

                        num++;
                    }
                } catch {
                    return false;
                }

                return true;
            }

            /// <summary>
            /// Case-sensitive and ordinal. A null or any other text gives false, never an
            /// exception.
            /// </summary>
            internal bool ParseValidFlag(string text) {
                if (text == Resources.KeyChecker.ReadDecryptedString(5594)) {
                    return true;
                }

                return false;
            }

            /// <summary>
            /// Uses the current culture. Non-numeric text throws FormatException and values beyond
            /// the Int32 range throw OverflowException; DecryptLicense catches both and returns
            /// false.
            /// </summary>
            internal int ParseInt(string text) {
                return Convert.ToInt32(text);
            }

            /// <summary>
            /// A leading minus sign or a value above UInt64.MaxValue throws OverflowException.
            /// </summary>
            internal ulong ParseULong(string text) {
                return Convert.ToUInt64(text);
            }

            /// <summary>
            /// Reads a fixed layout: characters 0–3 are the year, 4–5 the month and 6–7 the day,
            /// and anything after character 8 is ignored. Text shorter than eight characters throws
            /// ArgumentOutOfRangeException from Substring.
            /// </summary>
            internal DateTime ParseDate(string text) {
                string text1 = text.Substring(0, 4);
                string text2 = text.Substring(4, 2);
                string text3 = text.Substring(6, 2);
                // An impossible month or day, such as month "13", throws
                // ArgumentOutOfRangeException from the DateTime constructor. DecryptLicense turns
                // that into false.
                return new DateTime(Convert.ToInt32(text1), Convert.ToInt32(text2), Convert.ToInt32(text3));
            }

            /// <summary>
            /// Writes the same ten fields that DecryptLicense recognises, in a fixed order,
            /// encrypts them with the given key and IV, and returns the Base64 text, which is also
            /// left in serializedData.
            /// </summary>
            internal string EncryptLicense(byte[] key, byte[] iv) {
                // Without this reset, a second call would append to the previous Base64 result
                // instead of starting fresh.
                serializedData = "";
                AppendField(LicenseFieldNames.InstanceCountField);
                // Each field name goes through AppendField and is followed by a call to sKe with
                // the matching member. DecryptLicense can pair them back only if names and values
                // keep alternating.
                sKe(InstanceCount);
                AppendField(LicenseFieldNames.RuntimeCountField);
                sKe(RuntimeCount);
                AppendField(LicenseFieldNames.ExecutionCountField);
                sKe(ExecutionCount);
                AppendField(LicenseFieldNames.GlobalTimeField);
                sKe(GlobalTime);
                AppendField(LicenseFieldNames.LicenseFlagsField);
                sKe(LicenseFlags);
                AppendField(LicenseFieldNames.IssueDateField);
                sKe(IssueDate);
                AppendField(LicenseFieldNames.LastCheckDateField);
                sKe(LastCheckDate);
                AppendField(LicenseFieldNames.ExpirationDateField);
                sKe(ExpirationDate);
                AppendField(LicenseFieldNames.ValidFlagField);
                sKe(IsValid);
                AppendField(LicenseFieldNames.LicenseNameField);
                sKe(LicenseName);
                // Encoding.Unicode yields two bytes per character, which is the form
                // DecryptLicense decodes.
                byte[] bytes = Encoding.Unicode.GetBytes(serializedData);
                RijndaelManaged val = new RijndaelManaged();
                val.Mode = CipherMode.CBC;
                // CBC with a fixed IV gives the same ciphertext for the same field values and key
                // every time.
                ICryptoTransform transform = val.CreateEncryptor(key, iv);
                MemoryStream memoryStream = new MemoryStream();
                CryptoStream val2 = new CryptoStream(memoryStream, transform, CryptoStreamMode.Write);
                val2.Write(bytes, 0, bytes.Length);
                // Pads and writes the last block. Reading ToArray before this would lose the tail
                // of the data.
                val2.FlushFinalBlock();
                byte[] array2 = memoryStream.ToArray();
                memoryStream.Close();
                val2.Close();
                // Base64 of the ciphertext: every 3 bytes become 4 characters, so 48 ciphertext
                // bytes give a 64-character string.
                serializedData = Convert.ToBase64String(array2);
                return serializedData;
            }

            /// <summary>
            /// Puts the separator from ReadDecryptedString(5600) before every field except the
            /// first. After two calls the text is first name, separator, second name.
            /// </summary>
            internal void AppendField(string text) {
                if (serializedData.Length > 0) {
                    serializedData += Resources.KeyChecker.ReadDecryptedString(5600);
                }

                serializedData += text;
            }
        }

        /// <summary>
        /// Casts the object to global::b.LicenseData, a separate type from the nested LicenseData
        /// above, and forwards the status; any other object throws InvalidCastException. Most
        /// forwarding methods below follow this cast-and-call pattern.
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        internal static void ApplyLicenseState(object instance, global::De.LicenseStatus status) {
            ((global::b.LicenseData)instance).CTe(status);
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        internal static void ApplyLicenseSnapshot(object instance, global::De.LicenseStatus status) {
            ((global::b.LicenseData)instance).Cpe(status);
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        internal static void ApplyLicenseRecord(object instance, global::De.LicenseStatus status) {
            ((global::b.LicenseData)instance).Cne(status);
        }

        /// <summary>
        /// Returns Runtime or Designtime for the given LicenseContext.
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        internal static LicenseUsageMode GetContextUsageMode(object context) {
            return ((LicenseContext)context).UsageMode;
        }

        /// <summary>
        /// Asks the context for a key stored for the type in that assembly. A context holding no
        /// such key can give null.
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        internal static object LoadSavedLicenseKey(object context, Type type, object assembly) {
            return ((LicenseContext)context).GetSavedLicenseKey(type, (Assembly)assembly);
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        internal static object GetCurrentAppDomain() {
            return AppDomain.CurrentDomain;
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        internal static object GetDomainAssemblies(object domain) {
            return ((AppDomain)domain).GetAssemblies();
        }

        /// <summary>
        /// Despite its name, this passes the text to ComputeMd5Hex and returns that result.
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        internal static object ResolveTypeByName(object text) {
            return ComputeMd5Hex((string)text);
        }

        /// <summary>
        /// Despite its name, this returns GetUserLicensePath for the text and loads no assembly.
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        internal static object LoadAssemblyByName(object text) {
            return GetUserLicensePath((string)text);
        }

        /// <summary>
        /// Returns GetTempLicensePath for the text; no resource lookup takes place here.
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        internal static object ResolveResourceByName(object text) {
            return GetTempLicensePath((string)text);
        }

        /// <summary>
        /// The base LicenseContext discards saved keys; a design-time context records them so
        /// LoadSavedLicenseKey can return them later.
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        internal static void StoreSavedLicenseKey(object context, Type type, object key) {
            ((LicenseContext)context).SetSavedLicenseKey(type, (string)key);
        }

        /// <summary>
        /// The status is cast to LicenseStatus as written here, which resolves separately from
        /// global::De.LicenseStatus used by the Apply methods.
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        internal static bool ValidateLicenseFlag(int flag, object status) {
            return IsLicenseValid(flag, (LicenseStatus)status);
        }

        /// <summary>
        /// Callers must call AdvanceEnumerator and get true before GetEntryKey or GetEntryValue.
        /// Reading before the first move or after the end throws InvalidOperationException.
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        internal static object GetTableEnumerator(object table) {
            return ((Hashtable)table).GetEnumerator();
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        internal static object GetEntryKey(object enumerator) {
            return ((IDictionaryEnumerator)enumerator).Key;
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        internal static object GetEntryValue(object enumerator) {
            return ((IDictionaryEnumerator)enumerator).Value;
        }

        /// <summary>
        /// Ordinal comparison that accepts nulls: two nulls count as equal, and null against any
        /// string counts as different.
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        internal static bool IsStringDifferent(object left, object right) {
            return (string)left != (string)right;
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        internal static bool AdvanceEnumerator(object enumerator) {
            return ((IEnumerator)enumerator).MoveNext();
        }

        /// <summary>
        /// The subtraction ignores DateTimeKind, so a local and a UTC value are compared by their
        /// raw ticks.
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        internal static TimeSpan GetDateDifference(DateTime left, DateTime right) {
            return left - right;
        }

        /// <summary>
        /// NaN stays NaN, and negative infinity becomes positive infinity.
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        internal static double GetAbsoluteDouble(double value) {
            return Math.Abs(value);
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        internal static void FillRandomBytes(object random, object buffer) {
            ((Random)random).NextBytes((byte[])buffer);
        }

        /// <summary>
        /// Array.Copy handles overlapping ranges within one array correctly. Ranges past either
        /// array's bounds throw ArgumentException or ArgumentOutOfRangeException.
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        internal static void CopyArrayElements(object source, int sourceIndex, object destination, int destinationIndex, int length) {
            Array.Copy((Array)source, sourceIndex, (Array)destination, destinationIndex, length);
        }

        /// <summary>
        /// Forwards the bytes to the hasher's f3e method and returns its result unchanged.
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        internal static object ComputeDigest(object hasher, object data) {
            return ((LicenseHasher)hasher).f3e((byte[])data);
        }

        /// <summary>
        /// Encodes only length bytes starting at offset. For example, offset 2 and length 3 give 4
        /// characters.
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        internal static object EncodeBase64Segment(object data, int offset, int length) {
            return Convert.ToBase64String((byte[])data, offset, length);
        }

        /// <summary>
        /// NoInlining matters here: GetCallingAssembly reports the assembly of the method that
        /// called this one, and inlining would shift that frame.
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        internal static object GetCallerAssembly() {
            return Assembly.GetCallingAssembly();
        }

        /// <summary>
        /// Returns the index at which the item was added, which is the list's count before the
        /// call.
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        internal static int AddToList(object list, object item) {
            return ((ArrayList)list).Add(item);
        }

        /// <summary>
        /// Returns null when the process was not started from a managed executable, such as some
        /// hosted or designer scenarios.
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        internal static object GetEntryAssemblyRef() {
            return Assembly.GetEntryAssembly();
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        internal static object GetExecutingAssemblyRef() {
            return Assembly.GetExecutingAssembly();
        }

        /// <summary>
        /// An empty oldValue throws ArgumentException, and a null newValue removes every
        /// occurrence.
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        internal static object ReplaceText(object text, object oldValue, object newValue) {
            return ((string)text).Replace((string)oldValue, (string)newValue);
        }

        /// <summary>
        /// An index below zero or at or past the count throws ArgumentOutOfRangeException.
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        internal static object GetListItem(object list, int index) {
            return ((ArrayList)list)[index];
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        internal static object ListManifestResources(object assembly) {
            return ((Assembly)assembly).GetManifestResourceNames();
        }

        /// <summary>
        /// Uses the current culture's casing rules, so results can differ between machines with
        /// different cultures.
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        internal static object ToUpperText(object text) {
            return ((string)text).ToUpper();
        }

        /// <summary>
        /// Returns how many bytes were read, which can be fewer than count. Zero means the end of
        /// the stream.
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        internal static int ReadStreamBlock(object stream, object buffer, int offset, int count) {
            return ((Stream)stream).Read((byte[])buffer, offset, count);
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        internal static int GetListCount(object list) {
            return ((ArrayList)list).Count;
        }

        /// <summary>
        /// Despite its name, this returns GetApplicationPath and not a LicenseContext.
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        internal static object GetDefaultContext() {
            return GetApplicationPath();
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        internal static object GetDomainBaseDirectory(object domain) {
            return ((AppDomain)domain).BaseDirectory;
        }

        /// <summary>
        /// Compares with Equals and returns -1 when the item is absent.
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        internal static int FindListIndex(object list, object item) {
            return ((ArrayList)list).IndexOf(item);
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        internal static object GetDomainSetupInfo(object domain) {
            return ((AppDomain)domain).SetupInformation;
        }

        /// <summary>
        /// Null when the domain was set up without a private bin path.
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        internal static object GetPrivateBinPath(object setup) {
            return ((AppDomainSetup)setup).PrivateBinPath;
        }

        /// <summary>
        /// Returns null when no data is stored under that name.
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        internal static object GetDomainData(object domain, object name) {
            return ((AppDomain)domain).GetData((string)name);
        }

        /// <summary>
        /// Throws DirectoryNotFoundException for a missing directory and returns an empty array
        /// when nothing matches the pattern.
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        internal static object ListDirectoryFiles(object path, object pattern) {
            return Directory.GetFiles((string)path, (string)pattern);
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        internal static object GetActiveLicenseContext() {
            return LicenseManager.CurrentContext;
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        internal static LicenseUsageMode GetManagerUsageMode() {
            return LicenseManager.UsageMode;
        }

        /// <summary>
        /// Hands the byte array straight to LicenseController.SaveLicenseKey.
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        internal static void ProcessLicenseBytes(object data) {
            Monitoring.LicenseController.SaveLicenseKey((byte[])data);
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        internal static object GetCurrentProcessInfo() {
            return Process.GetCurrentProcess();
        }

        /// <summary>
        /// IntPtr.Zero when the process has no visible main window, for example a service or
        /// console host.
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        internal static IntPtr GetMainWindowHandle(object process) {
            return ((Process)process).MainWindowHandle;
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        internal static void DisplayMessage(object text) {
            ShowMessage((string)text);
        }

        /// <summary>
        /// Returns whatever C3e gives for the cast instance; the same cast rules apply as for
        /// ApplyLicenseState.
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        internal static global::a.LicenseInfo GetLicenseInfo(object instance) {
            return ((global::b.LicenseData)instance).C3e();
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        internal static global::De.LicenseStatus GetLicenseHandle(object instance) {
            return ((global::b.LicenseData)instance).Cfe();
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        internal static void SetTrialMode(object instance, bool value) {
            ((global::b.LicenseData)instance).pbe(value);
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        internal static void SetOfflineMode(object instance, bool value) {
            ((global::b.LicenseData)instance).Cxe(value);
        }

        /// <summary>
        /// This and the other Set methods assign one value on the cast instance, either through a
        /// property or through a method with a short name, and return nothing.
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        internal static void SetExecutionCount(object instance, int value) {
            ((global::b.LicenseData)instance).Executions = value;
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        internal static void SetWarningDays(object instance, int value) {
            ((global::b.LicenseData)instance).CGe(value);
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        internal static void SetExpiredFlag(object instance, bool value) {
            ((global::b.LicenseData)instance).C1e(value);
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        internal static void SetExpirationDate(object instance, DateTime value) {
            ((global::b.LicenseData)instance).ExpirationDate = value;
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        internal static void SetActivatedFlag(object instance, bool value) {
            ((global::b.LicenseData)instance).Cme(value);
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        internal static void SetExpirationDays(object instance, int value) {
            ((global::b.LicenseData)instance).ExpirationDays = value;
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        internal static void SetMaxRetries(object instance, int value) {
            ((global::b.LicenseData)instance).C0e(value);
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        internal static void SetVerifiedFlag(object instance, bool value) {
            ((global::b.LicenseData)instance).Cae(value);
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        internal static void SetGlobalTime(object instance, int value) {
            ((global::b.LicenseData)instance).GlobalTime = value;
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        internal static void SetGraceCount(object instance, int value) {
            ((global::b.LicenseData)instance).Cze(value);
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        internal static void SetLockedFlag(object instance, bool value) {
            ((global::b.LicenseData)instance).pJe(value);
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        internal static void SetInstanceCount(object instance, int value) {
            ((global::b.LicenseData)instance).Instances = value;
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        internal static void SetRegisteredFlag(object instance, bool value) {
            ((global::b.LicenseData)instance).Cwe(value);
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        internal static void SetRuntimeLimit(object instance, int value) {
            ((global::b.LicenseData)instance).Runtime = value;
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        internal static object GetLicenseSnapshot(object instance) {
            return ((global::b.LicenseData)instance).pne();
        }

        /// <summary>
        /// Clear followed by AddSortedEntry rebuilds the list. Without the clear, re-adding an
        /// existing key would throw.
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        internal static void ClearSortedList(object list) {
            ((SortedList)list).Clear();
        }

        /// <summary>
        /// SortedList.Add throws ArgumentException for a key already present and
        /// ArgumentNullException for a null key.
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        internal static void AddSortedEntry(object list, object key, object value) {
            ((SortedList)list).Add(key, value);
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        internal static void SetTamperFlag(object instance, bool value) {
            ((global::b.LicenseData)instance).CIe(value);
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        internal static void SetLicenseServer(object instance, object value) {
            ((global::b.LicenseData)instance).LicenseServer = (string)value;
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        internal static void SetFloatingLicense(object instance, bool value) {
            ((global::b.LicenseData)instance).FloatingLicense = value;
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        internal static void SetLicenseHolder(object instance, object value) {
            ((global::b.LicenseData)instance).Cse((string)value);
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        internal static void SetHardwareId(object instance, object value) {
            ((global::b.LicenseData)instance).HardwareID = (string)value;
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        internal static void SetBlockedFlag(object instance, bool value) {
            ((global::b.LicenseData)instance).pCe(value);
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        internal static void SetSyncedFlag(object instance, bool value) {
            ((global::b.LicenseData)instance).pte(value);
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        internal static void SetRenewable(object instance, bool value) {
            ((global::b.LicenseData)instance).pDe(value);
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        internal static void SetRemoteCheck(object instance, bool value) {
            ((global::b.LicenseData)instance).pAe(value);
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        internal static void SetStrictMode(object instance, bool value) {
            ((global::b.LicenseData)instance).pge(value);
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        internal static void SetDebugMode(object instance, bool value) {
            ((global::b.LicenseData)instance).pqe(value);
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        internal static void SetCachedFlag(object instance, bool value) {
            ((global::b.LicenseData)instance).p9e(value);
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        internal static void SetCheckInterval(object instance, int value) {
            ((global::b.LicenseData)instance).pke(value);
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        internal static void SetLoggingEnabled(object instance, bool value) {
            ((global::b.LicenseData)instance).pye(value);
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        internal static void ResetIeState(object instance) {
            ((LicenseInterface)instance).TLe();
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        internal static void FlushOeBuffer(object instance) {
            ((LicenseReporter)instance).f8e();
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        internal static void ReleasePeResources(object instance) {
            ((LicenseMonitor)instance).fKe();
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        internal static void ApplyGeChanges(object instance) {
            ((LicenseValidator)instance).TJe();
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        internal static object GetProcessName(object process) {
            return ((Process)process).ProcessName;
        }

        /// <summary>
        /// Takes the name without the ".exe" extension and returns an empty array when no process
        /// matches.
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        internal static object FindProcessesByName(object name) {
            return Process.GetProcessesByName((string)name);
        }

        /// <summary>
        /// Math.Abs(int.MinValue) throws OverflowException because +2147483648 does not fit in an
        /// int.
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        internal static int GetAbsoluteInt(int value) {
            return Math.Abs(value);
        }

        /// <summary>
        /// Returns a negative number, zero or a positive number, comparing ticks only.
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        internal static int CompareDates(DateTime left, DateTime right) {
            return DateTime.Compare(left, right);
        }

        /// <summary>
        /// Inclusive, so equal values give true.
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        internal static bool IsDateOnOrAfter(DateTime left, DateTime right) {
            return left >= right;
        }

        /// <summary>
        /// These constant methods carry no NoInlining attribute, unlike the forwarding methods
        /// around them.
        /// </summary>
        internal static bool ReturnTrue() {
            return true;
        }

        internal static bool ReturnFalse() {
            return false;
        }

        /// <summary>
        /// SetCipherMode, CreateEncryptorFromKey, GetUnicodeEncoding, GetStringBytes,
        /// WriteStreamBlock, FlushCryptoStream, GetMemoryStreamBytes, CloseStream and EncodeBase64
        /// match the steps of EncryptLicense one call each, and must be used in that order to give
        /// the same output.
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        internal static void SetCipherMode(object algorithm, CipherMode mode) {
            ((SymmetricAlgorithm)algorithm).Mode = mode;
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        internal static object CreateEncryptorFromKey(object algorithm, object key, object iv) {
            // The key size and IV length must suit the algorithm, otherwise CryptographicException
            // is thrown.
            return ((SymmetricAlgorithm)algorithm).CreateEncryptor((byte[])key, (byte[])iv);
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        internal static object GetUnicodeEncoding() {
            return Encoding.Unicode;
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        internal static object GetStringBytes(object encoding, object text) {
            return ((Encoding)encoding).GetBytes((string)text);
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        internal static void WriteStreamBlock(object stream, object buffer, int offset, int count) {
            ((Stream)stream).Write((byte[])buffer, offset, count);
        }

        /// <summary>
        /// Must come after the last WriteStreamBlock and before GetMemoryStreamBytes, otherwise the
        /// padded final block is missing from the bytes.
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        internal static void FlushCryptoStream(object stream) {
            ((CryptoStream)stream).FlushFinalBlock();
        }

        /// <summary>
        /// MemoryStream.ToArray still works after the stream is closed, so this call may come
        /// before or after CloseStream.
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        internal static object GetMemoryStreamBytes(object stream) {
            return ((MemoryStream)stream).ToArray();
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        internal static void CloseStream(object stream) {
            ((Stream)stream).Close();
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        internal static object EncodeBase64(object data) {
            return Convert.ToBase64String((byte[])data);
        }

        internal static bool ReturnTrueValue() {
            return true;
        }

        internal static bool ReturnFalseValue() {
            return false;
        }

        /// <summary>
        /// Holds the name strings used as keys in the serialized license. DecryptLicense and
        /// EncryptLicense read only the ten count, time, flag, date, validity and name entries.
        /// </summary>
        internal class LicenseFieldNames {
            internal static string ProductNameField;

            internal static string ProductVersionField;

            internal static string CompanyNameField;

            internal static string VendorField;

            internal static string ServerUrlField;

            internal static string SessionField;

            internal static string TokenField;

            internal static string HashField;

            internal static string SaltField;

            internal static string CheckSumField;

            internal static string TimestampField;

            internal static string ModeField;

            internal static string RegionField;

            internal static string LevelField;

            internal static string TierField;

            internal static string ChannelField;

            internal static string BuildField;

            internal static string ReleaseField;

            internal static string PlatformField;

            internal static string ArchField;

            internal static string EditionField;

            internal static string ClientField;

            internal static string SeatField;

            internal static string QuotaField;

            internal static string WindowField;

            internal static string InstanceCountField;

            internal static string RuntimeCountField;

            internal static string ExecutionCountField;

            internal static string GlobalTimeField;

            internal static string LicenseFlagsField;

            internal static string IssueDateField;

            internal static string LastCheckDateField;

            internal static string LicenseNameField;

            internal static string ExpirationDateField;

            internal static string ValidFlagField;

            internal static string NoteField;

            internal static string SignatureField;

            public LicenseFieldNames() {
            }

            /// <summary>
            /// Runs once, before the first access to any of these fields, so every name stays fixed
            /// for the life of the process. Both encrypt and decrypt therefore compare against
            /// identical strings.
            /// </summary>
            static LicenseFieldNames() {
                ProductNameField = Resources.KeyChecker.ReadDecryptedString(4600);
                ProductVersionField = Resources.KeyChecker.ReadDecryptedString(4646);
                CompanyNameField = Resources.KeyChecker.ReadDecryptedString(4662);
                VendorField = Resources.KeyChecker.ReadDecryptedString(4712);
                ServerUrlField = Resources.KeyChecker.ReadDecryptedString(4752);
                SessionField = Resources.KeyChecker.ReadDecryptedString(4784);
                TokenField = Resources.KeyChecker.ReadDecryptedString(4822);
                HashField = Resources.KeyChecker.ReadDecryptedString(4864);
                SaltField = Resources.KeyChecker.ReadDecryptedString(4906);
                CheckSumField = Resources.KeyChecker.ReadDecryptedString(4944);
                TimestampField = Resources.KeyChecker.ReadDecryptedString(4982);
                ModeField = Resources.KeyChecker.ReadDecryptedString(5028);
                RegionField = Resources.KeyChecker.ReadDecryptedString(5062);
                LevelField = Resources.KeyChecker.ReadDecryptedString(5124);
                TierField = Resources.KeyChecker.ReadDecryptedString(5156);
                ChannelField = Resources.KeyChecker.ReadDecryptedString(5182);
                BuildField = Resources.KeyChecker.ReadDecryptedString(5212);
                ReleaseField = Resources.KeyChecker.ReadDecryptedString(5236);
                PlatformField = Resources.KeyChecker.ReadDecryptedString(5274);
                ArchField = Resources.KeyChecker.ReadDecryptedString(5306);
                EditionField = Resources.KeyChecker.ReadDecryptedString(5348);
                ClientField = Resources.KeyChecker.ReadDecryptedString(5384);
                SeatField = Resources.KeyChecker.ReadDecryptedString(5422);
                QuotaField = Resources.KeyChecker.ReadDecryptedString(5456);
                WindowField = Resources.KeyChecker.ReadDecryptedString(5492);
                // The ten names used by LicenseData come from the entries starting here. Changing
                // any of them breaks reading licenses written with the old names.
                InstanceCountField = Resources.KeyChecker.ReadDecryptedString(5520);
                RuntimeCountField = Resources.KeyChecker.ReadDecryptedString(5526);
                ExecutionCountField = Resources.KeyChecker.ReadDecryptedString(5532);
                GlobalTimeField = Resources.KeyChecker.ReadDecryptedString(5538);
                LicenseFlagsField = Resources.KeyChecker.ReadDecryptedString(5544);
                IssueDateField = Resources.KeyChecker.ReadDecryptedString(5550);
                LastCheckDateField = Resources.KeyChecker.ReadDecryptedString(5556);
                LicenseNameField = Resources.KeyChecker.ReadDecryptedString(5562);
                ExpirationDateField = Resources.KeyChecker.ReadDecryptedString(5568);
                ValidFlagField = Resources.KeyChecker.ReadDecryptedString(5574);
                NoteField = Resources.KeyChecker.ReadDecryptedString(5580);
                SignatureField = Resources.KeyChecker.ReadDecryptedString(5588);
            }
        }
    }
}
