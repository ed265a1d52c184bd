/*
 * Gathers a machine fingerprint, builds formatted key strings from it, and provides the file,
 * registry, encoding, stream and crypto helpers for DecryptingLicenseProvider. Most members are
 * non-inlined one-line wrappers that take and return Object and cast to the real type, so an
 * argument of the wrong type throws InvalidCastException inside the wrapper. BuildProductKey runs
 * BuildHardwareKey first. BuildHardwareKey tries several WMI-based probes in order, and each key
 * builder then turns a decrypted string into a grouped key kept in the static UserName or
 * CompanyName. The probes cache their results in static fields behind one-shot flags, so a probe
 * queries the system once and later calls return the stored value.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Windows.Forms;
using System.Management;
using System.IO;
using System.Reflection;
using System.ComponentModel;
using System.Runtime.CompilerServices;
using System.Runtime.InteropServices;
using Microsoft.Win32;
using System.Security.Cryptography;
using System.Text;

namespace Licensing
{
    partial class DecryptingLicenseProvider : LicenseProvider
    {
        /// <summary>
        /// Per-instance value that starts at 1. Every other member in this part is static.
        /// </summary>
        private UInt32 licenseVersion = 1;

        /// <summary>
        /// Gives a fixed result. Unlike the wrappers below it, this method has no NoInlining
        /// attribute.
        /// </summary>
        internal static Boolean ReturnTrue()
        {
            return true;
        }

        internal static Boolean ReturnFalse()
        {
            return false;
        }
        
        /// <summary>
        /// Returns local time, not UTC, so the result moves with time-zone and daylight-saving
        /// changes.
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        internal static DateTime GetNow()
        {
            return DateTime.Now;
        }
 
        /// <summary>
        /// Several handlers can be attached this way. Each call adds another subscription, so
        /// calling it twice makes the handler run twice per Elapsed event.
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        internal static void AddElapsedHandler(Object timer, Object handler)
        {
            ((System.Timers.Timer)timer).Elapsed += (System.Timers.ElapsedEventHandler)handler;
        }

        /// <summary>
        /// Setting the flag to true starts the timer and setting it to false stops it. Handlers
        /// attached earlier with AddElapsedHandler then fire on each interval.
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        internal static void SetTimerEnabled(Object timer, Boolean enabled)
        {
            ((System.Timers.Timer)timer).Enabled = enabled;
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        internal static Object GetAssemblyFullName(Object assembly)
        {
            return ((System.Reflection.Assembly)assembly).FullName;
        }

        /// <summary>
        /// SortedList returns null for a key that is not present, so a caller cannot tell a missing
        /// key from a stored null.
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        internal static Object GetSortedListItem(Object list, Object key)
        {
            return (Object)((System.Collections.SortedList)list)[key];
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        internal static Type GetTypeFromHandle(RuntimeTypeHandle handle)
        {
            return System.Type.GetTypeFromHandle(handle);
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        internal static Object GetReferencedAssemblies2(Object assembly)
        {
            return ((System.Reflection.Assembly)assembly).GetReferencedAssemblies();
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        internal static Object GetAssemblyName(Object assembly)
        {
            return ((System.Reflection.Assembly)assembly).GetName();
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        internal static Object GetAssemblyNameFullName(Object assemblyName)
        {
            return ((System.Reflection.AssemblyName)assemblyName).FullName;
        }

        /// <summary>
        /// Compares string values, not references. Two nulls are equal, and null never equals "".
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        internal static Boolean StringEquals(Object first, Object second)
        {
            return ((String)first == (String)second);
        }

        /// <summary>
        /// Returns the named embedded resource stream, or null when the assembly has no resource
        /// with that exact name.
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        internal static Object GetManifestResource(Object assembly, Object name)
        {
            return ((System.Reflection.Assembly)assembly).GetManifestResourceStream((String)name);
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        internal static Object GetBinaryReaderStream(Object reader)
        {
            return ((System.IO.BinaryReader)reader).BaseStream;
        }

        /// <summary>
        /// The position is absolute from the start of the stream. It is commonly paired with
        /// GetBinaryReaderStream to seek before ReadBinaryBytes or ReadInt32Value.
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        internal static void SetStreamPosition(Object stream, Int64 position)
        {
            ((System.IO.Stream)stream).Position = (Int64)position;
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        internal static Int64 GetStreamLength(Object stream)
        {
            return ((System.IO.Stream)stream).Length;
        }

        /// <summary>
        /// Near the end of the stream this can return fewer than count bytes, so callers must check
        /// the array length.
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        internal static Object ReadBinaryBytes(Object reader, Int32 count)
        {
            return ((System.IO.BinaryReader)reader).ReadBytes(count);
        }

        /// <summary>
        /// Returns an empty string when the special folder does not exist on this machine.
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        internal static Object GetFolderPath(Environment.SpecialFolder folder)
        {
            return System.Environment.GetFolderPath(folder);
        }

        /// <summary>
        /// A null operand concatenates as empty, so ConcatStrings(null, "x") yields "x".
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        internal static Object ConcatStrings(Object first, Object second)
        {
            return (string)((String)first + (String)second); 
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        internal static Boolean DirectoryExists(Object path)
        {
            return System.IO.Directory.Exists((String)path);
        }

        /// <summary>
        /// Also creates every missing parent directory. It does not fail when the directory already
        /// exists.
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        internal static Object CreateDirectory(Object path)
        {
            return System.IO.Directory.CreateDirectory((String)path);
        }

        /// <summary>
        /// Besides returning the product key, this also refreshes the static CompanyName through
        /// BuildHardwareKey.
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        internal static Object GetProductKey()
        {
            return BuildProductKey();
        }

        /// <summary>
        /// Its result comes only from IsDesignModeActive; nothing here queries hardware.
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        internal static Boolean CheckHardware()
        {
            return IsDesignModeActive(); 
        }

        /// <summary>
        /// Returns null when the subkey does not exist. Pass writable as true before calling
        /// SetRegistryValue on the result.
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        internal static Object OpenRegistrySubKey(Object key, Object name, Boolean writable)
        {
            return ((RegistryKey)key).OpenSubKey((String)name, writable);
        }

        /// <summary>
        /// Returns null when the value name is absent under the key.
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        internal static Object GetRegistryValue(Object key, Object name)
        {
            return ((RegistryKey)key).GetValue((String)name);
        }

        /// <summary>
        /// Passes the text, data and signature straight to LicenseState.DecryptLicenseData, and its
        /// Boolean result is the verification result.
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        internal static Boolean VerifyLicenseSignature(Object state, Object text, Object data, Object signature)
        {
            return ((LicenseState)state).DecryptLicenseData((String)text, (Byte[])data, (Byte[])signature);
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        internal static Object GetResourceString(Object key)
        {
            return ResourceStrings.KeyChecker.lVe(key);
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        internal static Int32 GetStringLength(Object text)
        {
            return ((String)text).Length;
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        internal static Boolean FileExists(Object path)
        {
            return System.IO.File.Exists((String)path);
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        internal static Object GetDirectoryName(Object path)
        {
            return System.IO.Path.GetDirectoryName((String)path);
        }

        /// <summary>
        /// Goes through the catching wrapper, so a missing or unreadable file yields "" instead of
        /// an exception.
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        internal static Object ReadSecureStringObject(Object path, Object name)
        {
            return ReadSecureStringSafe((String)path, (String)name);
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        internal static Object ConcatThreeStrings(Object first, Object second, Object third)
        {
            return (String)first + (String)second + (String)third;
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        internal static Object GetUnicodeEncoding()
        {
            return System.Text.Encoding.Unicode;
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        internal static Object ReadAllBytesObject(Object path)
        {
            return ReadAllBytes((String)path);
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        internal static Object GetEncodingString(Object encoding, Object bytes)
        {
            return ((System.Text.Encoding)encoding).GetString((Byte[])bytes);
        }

        /// <summary>
        /// Milliseconds since system start as a signed 32-bit value. It wraps to negative after
        /// about 24.9 days, so compare tick values by subtraction, not by ordering.
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        internal static int GetTickCount()
        {
            return System.Environment.TickCount;
        }

        /// <summary>
        /// Opens the subkey if it exists or creates it, and returns it writable.
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        internal static Object CreateRegistrySubKey(Object key, Object name)
        {
            return ((RegistryKey)key).CreateSubKey((String)name);
        }

        /// <summary>
        /// Forwards the data and key bytes to LicenseState.SerializeLicenseData and returns its
        /// result unchanged.
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        internal static Object EncryptBytes(Object state, Object data, Object key)
        {
            return ((LicenseState)state).SerializeLicenseData((Byte[])data, (Byte[])key);
        }

        /// <summary>
        /// The registry value type follows the runtime type of value: a string becomes a string
        /// value, an Int32 becomes a DWORD and a byte array becomes binary.
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        internal static void SetRegistryValue(Object key, Object name, Object value)
        {
            ((RegistryKey)key).SetValue((String)name, value);
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        internal static void CloseRegistryKey(Object key)
        {
            ((RegistryKey)key).Close();
        }

        /// <summary>
        /// Goes through the catching wrapper, so any failure returns 0 instead of throwing. Note
        /// the argument order: the text moves from last place here to first place in
        /// ComputeChecksum.
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        internal static uint ComputeChecksumObject(Object path, Object name, Object text)
        {
            return ComputeChecksumSafe((String)path, (String)name, (String)text);
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        internal static Object GetEncodingBytes(Object encoding, Object text)
        {
            return ((System.Text.Encoding)encoding).GetBytes((String)text); 
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        internal static void WriteStreamBytes(Object stream, Object bytes, Int32 offset, Int32 count)
        {
            ((System.IO.Stream)stream).Write((Byte[])bytes, offset, count);
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        internal static void CloseStream(Object stream)
        {
            ((System.IO.Stream)stream).Close();
        }

        /// <summary>
        /// Set the mode before CreateEncryptor3 or CreateDecryptor2, because a transform takes the
        /// mode at the time it is created.
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        internal static void SetCipherMode(Object algorithm, CipherMode mode)
        {
            ((System.Security.Cryptography.SymmetricAlgorithm)algorithm).Mode = (System.Security.Cryptography.CipherMode)mode;
        }

        /// <summary>
        /// The key and IV lengths must be valid for the algorithm, or the call throws
        /// CryptographicException.
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        internal static Object CreateEncryptor3(Object algorithm, Object key, Object iv)
        {
            return ((System.Security.Cryptography.SymmetricAlgorithm)algorithm).CreateEncryptor((Byte[])key, (Byte[])iv);
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        internal static Object GetAsciiEncoding()
        {
            return System.Text.Encoding.ASCII;
        }

        /// <summary>
        /// Simply passes the six flags in the same order to BuildCurrentLicenseKey.
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        internal static Object CreateCipherOptions(Boolean first, Boolean second, Boolean third, Boolean fourth, Boolean fifth, Boolean sixth)
        {
            return BuildCurrentLicenseKey(first, second, third, fourth, fifth, sixth);
        }

        /// <summary>
        /// Writes the final padded block. Call it once, after the last write and before reading the
        /// underlying MemoryStream, or the output is cut short.
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        internal static void FlushCryptoStream(Object stream)
        {
            ((System.Security.Cryptography.CryptoStream)stream).FlushFinalBlock();
        }

        /// <summary>
        /// Copies the whole buffer whatever the current Position, so rewinding is not needed.
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        internal static Object GetMemoryStreamArray(Object stream)
        {
            return ((System.IO.MemoryStream)stream).ToArray();
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        internal static Object ToBase64String(Object bytes)
        {
            return System.Convert.ToBase64String((Byte[])bytes);
        } 

        /// <summary>
        /// Throws FormatException when the text is not valid Base64.
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        internal static Object FromBase64String(Object text)
        {
            return System.Convert.FromBase64String((String)text);
        } 

        /// <summary>
        /// The key and IV must match those used by CreateEncryptor3 for the same data, or
        /// decryption fails on padding or yields garbage.
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        internal static Object CreateDecryptor2(Object algorithm, Object key, Object iv)
        {
            return ((System.Security.Cryptography.SymmetricAlgorithm)algorithm).CreateDecryptor((Byte[])key, (Byte[])iv);
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        internal static Object GetEncodingStringRange(Object encoding, Object bytes, Int32 index, Int32 count)
        {
            return ((System.Text.Encoding)encoding).GetString((Byte[])bytes, index, count);
        }

        /// <summary>
        /// Culture-sensitive search. Returns -1 when the value is absent and 0 when the value is
        /// empty.
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        internal static Int32 IndexOfString(Object text, Object value)
        {
            return ((String)text).IndexOf((String)value);
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        internal static void CloseBinaryReader(Object reader)
        { 
            ((System.IO.BinaryReader)reader).Close(); 
        }

        /// <summary>
        /// Hands the bytes to LicenseData.VerifySignature and returns its verdict.
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        internal static Boolean VerifyKeyBlock(Object data, Object bytes)
        {
            return ((LicenseData)data).VerifySignature((Byte[])bytes); 
        }

        /// <summary>
        /// Hands the bytes to LicenseData.ParseLicenseData and returns whether parsing succeeded.
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        internal static Boolean ValidateKeyBlock(Object data, Object bytes)
        {
            return ((LicenseData)data).ParseLicenseData((Byte[])bytes);
        }

        /// <summary>
        /// Reads four bytes as a little-endian integer. Throws EndOfStreamException when fewer than
        /// four bytes remain.
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        internal static Int32 ReadInt32Value(Object reader)
        {
            return ((System.IO.BinaryReader)reader).ReadInt32();
        }

        /// <summary>
        /// Adds the key or replaces its value. A null key throws.
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        internal static void SetSortedListItem(Object list, Object key, Object value)
        {
            ((System.Collections.SortedList)list)[key] = value;
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        internal static Object GetLicenseInstance()
        {
            return be.HostApplication.GetInstance();
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        internal static void SubscribeSink(Object sink, b.LicenseMode mode)
        {
            ((Ue.IEventSink)sink).SetLicenseMode(mode);
        }

        /// <summary>
        /// Adds nothing to any collection; it only passes the mode to the sink's SetTrialStatus.
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        internal static void AddSink(Object sink, a.DisplayMode mode)
        {
            ((Ue.IEventSink)sink).SetTrialStatus((a.DisplayMode)mode);
        }

        /// <summary>
        /// Removes nothing from any collection; it only passes the mode to the sink's
        /// SetLicensedStatus.
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        internal static void RemoveSink(Object sink, a.DisplayMode mode)
        {
            ((Ue.IEventSink)sink).SetLicensedStatus((a.DisplayMode)mode);
        }

        /// <summary>
        /// Builds the key from a fixed resource string instead of the hardware value, after
        /// BuildHardwareKey has refreshed CompanyName. The result is also left in the static
        /// UserName.
        /// </summary>
        internal static String BuildProductKey()
        {
            BuildHardwareKey();
            UserName = ResourceStrings.KeyChecker.lMe(2404);
            // A non-empty LicenseKey2 is prepended so the same base text gives a different key for
            // each LicenseKey2 value.
            if (LicenseKey2.Length > 0) UserName = LicenseKey2 + UserName;
            UserName = DecryptString(UserName);
            // UTF-16 uses two bytes per character. The decrypted text must therefore be at least 8
            // characters long, or the 16-byte loop below throws IndexOutOfRangeException.
            Byte[] bytes = System.Text.Encoding.Unicode.GetBytes(UserName);
            UserName = "";
            // Only the first 16 bytes are used, so any characters after the eighth have no effect
            // on the key.
            for (int i = 0; i < 16; i++)
                UserName += bytes[i].ToString(ResourceStrings.KeyChecker.lMe(2488));
            UserName = ResourceStrings.KeyChecker.lMe(2496) + UserName + ResourceStrings.KeyChecker.lMe(2502);
            // Each insert position is counted in the string as already lengthened by the inserts
            // before it. Running these four inserts in another order would place the separators
            // elsewhere.
            UserName = UserName.Insert(9, ResourceStrings.KeyChecker.lMe(2508));
            UserName = UserName.Insert(14, ResourceStrings.KeyChecker.lMe(2514));
            UserName = UserName.Insert(19, ResourceStrings.KeyChecker.lMe(2520));
            UserName = UserName.Insert(24, ResourceStrings.KeyChecker.lMe(2526));
            return UserName;
        }

        /// <summary>
        /// Fingerprints the machine and formats the result exactly as BuildProductKey does, storing
        /// it in the static CompanyName.
        /// </summary>
        internal static String BuildHardwareKey()
        {
            CompanyName = "";
            // Each fallback runs only when the previous probe throws. A probe that returns an
            // empty string is kept, and the fallback chain stops there.
            try
            {
                CompanyName = GetSystemSerials();
            }
            catch
            {
                try
                {
                    CompanyName = GetPhysicalDiskSerial();
                }
                catch
                {
                    try
                    {
                        CompanyName = GetProcessorId();
                    }
                    catch
                    {
                        CompanyName = "";
                    }
                }
            }
            // The resource suffix keeps the text non-empty even when every probe yields "", so the
            // 16-byte step still has enough input when DecryptString keeps its length.
            CompanyName += ResourceStrings.KeyChecker.lMe(2532);
            if (LicenseKey2.Length > 0) CompanyName = LicenseKey2 + CompanyName;
            CompanyName = DecryptString(CompanyName);
            Byte[] bytes = System.Text.Encoding.Unicode.GetBytes(CompanyName);
            CompanyName = "";
            // As in BuildProductKey, the decrypted text must encode to at least 16 UTF-16 bytes (8
            // characters).
            for (int i = 0; i < 16; i++)
                CompanyName += bytes[i].ToString(ResourceStrings.KeyChecker.lMe(2616));
            CompanyName = ResourceStrings.KeyChecker.lMe(2624) + CompanyName + ResourceStrings.KeyChecker.lMe(2630);
            CompanyName = CompanyName.Insert(9, ResourceStrings.KeyChecker.lMe(2636));
            CompanyName = CompanyName.Insert(14, ResourceStrings.KeyChecker.lMe(2642));
            CompanyName = CompanyName.Insert(19, ResourceStrings.KeyChecker.lMe(2648));
            CompanyName = CompanyName.Insert(24, ResourceStrings.KeyChecker.lMe(2654));
            return CompanyName;
        }

        /// <summary>
        /// Turns any failure into 0. A caller therefore sees 0 both for an error and for writing
        /// empty text.
        /// </summary>
        internal static UInt32 ComputeChecksumSafe(String path, String name, String text)
        {
            try
            {
                return ComputeChecksum(text, path, name);
            }
            catch
            {
                return 0;
            }

        }

        /// <summary>
        /// Turns any failure, including a file that cannot be opened, into an empty string.
        /// </summary>
        internal static String ReadSecureStringSafe(String path, String name)
        {
            try
            {
                return ReadSecureString(path, name);
            }
            catch
            {
                return "";
            }
        }

        /// <summary>
        /// The XML must describe an RSA key in the format FromXmlString accepts, or the call
        /// throws.
        /// </summary>
        internal static PkcsRsaProvider LoadRsaKey(String xml)
        {
            PkcsRsaProvider provider = new PkcsRsaProvider();
            provider.FromXmlString(xml);
            return provider;
        }

        /// <summary>
        /// The hash algorithm is created from a resource name. The data and signature must have
        /// been produced with that same algorithm for verification to succeed.
        /// </summary>
        internal static Boolean VerifySignature(PkcsRsaProvider provider, Byte[] data, Byte[] signature)
        {
            return provider.VerifyData(data, System.Security.Cryptography.HashAlgorithm.Create(ResourceStrings.KeyChecker.lMe(2660)), signature);
        }

        /// <summary>
        /// FileShare.Read lets other readers keep the file open meanwhile. The loop repeats Read
        /// because a single Read may return fewer bytes than asked.
        /// </summary>
        internal static Byte[] ReadAllBytes(String path)
        {
            Byte[] buffer;
            using (FileStream stream = new FileStream(path, FileMode.Open, FileAccess.Read, FileShare.Read))
            {
                Int32 offset = 0;
                Int64 length = stream.Length;
                // The length is narrowed to int, so this path covers files that fit in one array.
                int remaining = (int)length;
                buffer = new Byte[remaining];
                while(remaining > 0)
                {
                    int read = stream.Read(buffer, offset, remaining);
                    offset += read;
                    remaining -= read;
                }
            }
            return (Byte[])buffer;
        }

        /// <summary>
        /// FileMode.Create replaces an existing file completely, so earlier contents longer than
        /// data do not remain.
        /// </summary>
        public static void WriteAllBytes(String path, Byte[] data)
        {
            using (FileStream stream = new FileStream(path, FileMode.Create, FileAccess.Write, FileShare.Read))
            {
                stream.Write(data, 0, data.Length);
            }
        }

        /// <summary>
        /// Opens path plus a resource separator plus name, reads the whole file and decodes it as
        /// ASCII.
        /// </summary>
        private static String ReadSecureString(String path, String name)
        {
            UInt32 handle = CreateFile(path + ResourceStrings.KeyChecker.lMe(2670) + name, HighBitMask, 1u, IntPtr.Zero, 3u, 0u, IntPtr.Zero);
            // An all-ones handle is the failure value tested here. In that case the path is thrown
            // as the exception message, and ReadSecureStringSafe turns that into "".
            if (handle != UInt32.MaxValue)
            {
                UInt32 size = GetFileSize(handle, IntPtr.Zero);
                Byte[] buffer = new Byte[size];
                UInt32 read = 0;
                // The count of bytes actually read is not checked. The whole buffer of GetFileSize
                // bytes is decoded either way.
                ReadFile(handle, buffer, size, ref read, IntPtr.Zero);
                CloseHandle(handle);
                return (String)System.Text.Encoding.ASCII.GetString(buffer, 0, buffer.Length);
            }
            else
                throw new System.Exception(path);
        }

        /// <summary>
        /// Writes the ASCII bytes of text to path plus a resource separator plus name and returns
        /// the count of bytes written, not a computed sum.
        /// </summary>
        private static UInt32 ComputeChecksum(String text, String path, String name)
        {
            Byte[] bytes = System.Text.Encoding.ASCII.GetBytes(text);
            UInt32 written = 0;
            UInt32 handle = CreateFile(path + ResourceStrings.KeyChecker.lMe(2676) + name, BitFlag30, 2u, IntPtr.Zero, 2u, 0u, IntPtr.Zero);
            Boolean success = WriteFile(handle, bytes, (UInt32)bytes.Length, ref written, IntPtr.Zero);
            // The handle is closed before the success check, so it is released even when the write
            // fails and an exception follows.
            CloseHandle(handle);
            if (! success)
            {
                // Reports the last Win32 error code. ComputeChecksumSafe hides this as a 0 result.
                throw new Win32Exception(Marshal.GetLastWin32Error());
            }
            return written;
        }

        /// <summary>
        /// Returns the first non-empty value of one property across the instances of one WMI class,
        /// cached in productName behind the isTrial flag.
        /// </summary>
        private static String GetProcessorId()
        {
            if (! isTrial)
            {
                try
                {
                    String serial = string.Empty;

                    System.Management.ManagementClass driveClass = new System.Management.ManagementClass(ResourceStrings.KeyChecker.lMe(2682));
                    System.Management.ManagementObjectCollection drives = driveClass.GetInstances();
                    foreach (System.Management.ManagementObject drive in drives)
                    {
                        if (serial == string.Empty)
                        {
                            try
                            {
                                // A missing property or a null value throws here. The catch then
                                // skips that instance and the loop tries the next one.
                                serial = drive.Properties[ResourceStrings.KeyChecker.lMe(2716)].Value.ToString();
                                if (serial.Length == 0)
                                    serial = string.Empty;
                                else
                                    break;
                            }
                            catch
                            {
                            }
                        }
                    }
                    productName = serial;
                }
                catch
                {
                }
                // Set whether or not the query succeeded, so a failed lookup is not retried and
                // the cached productName is returned afterwards.
                isTrial = true;
            }
            if (productName == string.Empty)
                productName = "";
            return productName;
        }

        /// <summary>
        /// Joins three properties of one WMI class into trialKey. The flag is set before querying,
        /// so a failure is not retried on later calls.
        /// </summary>
        private static String GetSystemSerials()
        {
            if (! isActivated2)
            {
                isActivated2 = true;
                try
                {
                    ManagementObjectCollection boards = GetWmiInstances(ResourceStrings.KeyChecker.lMe(2742));
                    // Each ReadFirstProperty call enumerates the collection from its start. If a
                    // property is absent, its part is "" and the other two parts still join.
                    trialKey = ReadFirstProperty(boards, ResourceStrings.KeyChecker.lMe(2776)) +
                        ReadFirstProperty(boards, ResourceStrings.KeyChecker.lMe(2794)) +
                        ReadFirstProperty(boards, ResourceStrings.KeyChecker.lMe(2822));
                }
                catch
                {
                }
                if (trialKey == string.Empty)
                    trialKey = "";
            }
            return trialKey;
        }

        /// <summary>
        /// Uses GetSmbiosData first and falls back to a WMI adapter scan only when that returns an
        /// empty string. The result is cached in activationCode.
        /// </summary>
        private static String GetMacAddress()
        {
            if (! isOffline)
            {
                try
                {
                    String address = GetSmbiosData();
                    if (address.Length == 0)
                    {
                        address = string.Empty;

                        System.Management.ManagementClass adapterClass = new System.Management.ManagementClass(ResourceStrings.KeyChecker.lMe(2850));
                        System.Management.ManagementObjectCollection adapters = adapterClass.GetInstances();
                        foreach (System.Management.ManagementObject adapter in adapters)
                        {
                            if (address != string.Empty)
                                break;
                            try
                            {
                                // An adapter qualifies only when all four property tests pass. An
                                // exception while testing, such as a null cast to bool, skips that
                                // adapter.
                                if (adapter[ResourceStrings.KeyChecker.lMe(2920)] != null &&
                                    (bool)adapter[ResourceStrings.KeyChecker.lMe(2942)] &&
                                    adapter[ResourceStrings.KeyChecker.lMe(2964)] != null &&
                                    adapter[ResourceStrings.KeyChecker.lMe(2988)].ToString().Length > 0)
                                {
                                    // Upper-casing and removing the resource substring normalise
                                    // the value, so the same adapter always gives the same text.
                                    address = adapter[ResourceStrings.KeyChecker.lMe(3012)].ToString().ToUpper();
                                    address = address.Replace(ResourceStrings.KeyChecker.lMe(3036), "");
                                }
                            }
                            catch
                            {
                            }
                        }
                    }
                    activationCode = address;
                }
                catch
                {
                }
                isOffline = true;
            }
            if (activationCode == string.Empty)
                activationCode = "";
            return activationCode;
        }

        /// <summary>
        /// Finds the Ethernet address with the lowest IPv4 interface index among those WMI also
        /// lists, formats it in byte pairs and caches it in offlineToken.
        /// </summary>
        private static String GetEthernetMacAddress()
        {
            if (!isRegistered2)
            {
                try
                {
                    List<String> pciAddresses = new List<String>();
                    ManagementObjectSearcher searcher = new ManagementObjectSearcher(ResourceStrings.KeyChecker.lMe(3042));
                    foreach (ManagementObject adapter in searcher.Get())
                    {
                        // A null property value makes ToString throw. That aborts the whole scan
                        // into the catch, which falls back to GetMacAddress.
                        if (adapter[ResourceStrings.KeyChecker.lMe(3270)].ToString().Contains(ResourceStrings.KeyChecker.lMe(3296)))
                        {
                            // The separator is stripped so the text can match
                            // PhysicalAddress.ToString, which gives bare upper-case hex digits.
                            String address = adapter[ResourceStrings.KeyChecker.lMe(3308)].ToString().Replace(ResourceStrings.KeyChecker.lMe(3332), "");
                            pciAddresses.Add(address);
                        }
                    }
                    String bestAddress = "";
                    int bestIndex = Int32.MaxValue;
                    foreach (System.Net.NetworkInformation.NetworkInterface nic in System.Net.NetworkInformation.NetworkInterface.GetAllNetworkInterfaces())
                    {
                        if (((nic.NetworkInterfaceType == System.Net.NetworkInformation.NetworkInterfaceType.Ethernet) ||
                             (nic.NetworkInterfaceType == System.Net.NetworkInformation.NetworkInterfaceType.FastEthernetFx) ||
                             (nic.NetworkInterfaceType == System.Net.NetworkInformation.NetworkInterfaceType.FastEthernetT)))
                        {
                            if (nic.Supports(System.Net.NetworkInformation.NetworkInterfaceComponent.IPv4))
                            {
                                String physical = nic.GetPhysicalAddress().ToString();
                                if (pciAddresses.Contains(physical))
                                {
                                    System.Net.NetworkInformation.IPv4InterfaceProperties ipv4 = nic.GetIPProperties().GetIPv4Properties();
                                    // The lowest index wins. With matching adapters at indices 12
                                    // and 4, the one at 4 is kept whatever their enumeration
                                    // order.
                                    if ((ipv4 != null) &&
                                        (ipv4.Index < bestIndex))
                                    {
                                       bestIndex = ipv4.Index;
                                       bestAddress = physical;
                                    }
                                }
                            }
                        }
                    }
                    String formatted = "";
                    if (bestAddress.Length > 0)
                    {
                        // Splits the bare hex into two-character pairs joined by a resource
                        // separator. For example, twelve hex digits give six pairs with five
                        // separators.
                        for (int i = 0; i < bestAddress.Length / 2; i++)
                        {
                            if (i > 0)
                                formatted += ResourceStrings.KeyChecker.lMe(3338);
                            formatted += bestAddress.Substring(i * 2, 2);
                        }
                        offlineToken = formatted; 
                    }
                    else
                    {
                        // With no matching adapter, or when the scan throws, the value from
                        // GetMacAddress is used instead.
                        offlineToken = GetMacAddress();
                    }
                }
                catch
                {
                    offlineToken = GetMacAddress();
                }
                isRegistered2 = true;
                if (offlineToken == string.Empty)
                    offlineToken = "";
            }
            return offlineToken;
        }

        /// <summary>
        /// Returns the property from the first instance whose value converts without error. An
        /// empty string from that instance still ends the search.
        /// </summary>
        internal static String QueryWmiProperty(String className, String propertyName)
        {
            String value = "";
            try
            {
                System.Management.ManagementClass managementClass = new System.Management.ManagementClass(className);
                System.Management.ManagementObjectCollection instances = managementClass.GetInstances();
                foreach (System.Management.ManagementObject instance in instances)
                {
                    if (value == "")
                    {
                        try
                        {
                            // A missing or null property throws here. The catch resets value so
                            // the next instance is tried.
                            value = instance[propertyName].ToString();
                            break;
                        }
                        catch
                        {
                            value = "";
                        }
                    }
                }
            }
            catch
            {
                value = "";
            }
            return value;
        }

        /// <summary>
        /// Same first-usable-value rule as QueryWmiProperty, but over a collection already fetched.
        /// One query can then serve several property reads, as in GetSystemSerials.
        /// </summary>
        internal static String ReadFirstProperty(ManagementObjectCollection instances, String propertyName)
        {
            String value = "";
            try
            {
                foreach (System.Management.ManagementObject instance in instances)
                {
                    if (value == "")
                    {
                        try
                        {
                            value = instance[propertyName].ToString();
                            break;
                        }
                        catch
                        {
                            value = "";
                        }
                    }
                }
            }
            catch
            {
                value = "";
            }
            return value;
        }

        /// <summary>
        /// Lets exceptions from the WMI query reach the caller, unlike the property readers above.
        /// </summary>
        internal static ManagementObjectCollection GetWmiInstances(String className)
        {
            System.Management.ManagementClass managementClass = new System.Management.ManagementClass(className);
            System.Management.ManagementObjectCollection instances = managementClass.GetInstances();
            return instances;
        }

        /// <summary>
        /// Joins four properties from one WMI class into registrationId. The flag is set first, so
        /// even a failed attempt is never repeated.
        /// </summary>
        private static String GetMotherboardSerials()
        {
            if (!isExpired2)
            {
                try
                {
                    isExpired2 = true;

                    System.Management.ManagementObjectCollection boards = GetWmiInstances(ResourceStrings.KeyChecker.lMe(3344));
                    registrationId = ReadFirstProperty(boards, ResourceStrings.KeyChecker.lMe(3368)) +
                        ReadFirstProperty(boards, ResourceStrings.KeyChecker.lMe(3396)) +
                        ReadFirstProperty(boards, ResourceStrings.KeyChecker.lMe(3434)) +
                        ReadFirstProperty(boards, ResourceStrings.KeyChecker.lMe(3460));
                }
                catch
                {
                    registrationId = "";
                }
            }
            return registrationId;
        }

        /// <summary>
        /// Caches a single WMI property in expiryNote. Because QueryWmiProperty already catches its
        /// own errors, the catch here seldom runs.
        /// </summary>
        private static String GetFirstWmiValue()
        {
            if (!isBlocked)
            {
                try
                {
                    isBlocked = true;

                    expiryNote = QueryWmiProperty(ResourceStrings.KeyChecker.lMe(3478), ResourceStrings.KeyChecker.lMe(3524));
                }
                catch
                {
                    expiryNote = "";
                }
            }
            return expiryNote;
        }

        /// <summary>
        /// Cross-references two WMI queries. The first collects device identifiers for rows that
        /// pass four filters; the second finds the row for each identifier and takes its serial.
        /// The result is cached in blockReason.
        /// </summary>
        private static String GetPhysicalDiskSerial()
        {
            if (isVerified) return blockReason;
            isVerified = true;
            blockReason = "";
            try
            {
                ArrayList report = new System.Collections.ArrayList();
                ManagementObjectSearcher searcher2 = new System.Management.ManagementObjectSearcher(ResourceStrings.KeyChecker.lMe(3552));
                foreach (ManagementObject searcher2instance in searcher2.Get())
                {
                    // Rows with either null property are skipped, and so are rows whose properties
                    // equal the two excluded resource values.
                    if ((searcher2instance[ResourceStrings.KeyChecker.lMe(3614)] != null) &&
                        (searcher2instance[ResourceStrings.KeyChecker.lMe(3634)] != null) &&
                        (searcher2instance[ResourceStrings.KeyChecker.lMe(3664)].ToString() != ResourceStrings.KeyChecker.lMe(3694)) &&
                        (searcher2instance[ResourceStrings.KeyChecker.lMe(3704)].ToString() != ResourceStrings.KeyChecker.lMe(3734)))
                        report.Add(searcher2instance[ResourceStrings.KeyChecker.lMe(3746)].ToString());
                }
                
                ManagementObjectSearcher searcher3 = new System.Management.ManagementObjectSearcher(ResourceStrings.KeyChecker.lMe(3766));
                ManagementObjectCollection searcher3inst = searcher3.Get();
                // Devices are tried in the order of the first query, and the first usable serial
                // is returned, so that order decides which disk is chosen.
                foreach (String dev in report) 
                { 
                    foreach (ManagementObject searcher3instance in searcher3inst)
                    { 
                        if (searcher3instance[ResourceStrings.KeyChecker.lMe(3836)] != null)
                        { 
                            String d = searcher3instance[ResourceStrings.KeyChecker.lMe(3846)].ToString();
                            if ((d == dev) &&
                                (searcher3instance[ResourceStrings.KeyChecker.lMe(3856)] != null))
                            { 
                                Object sn = searcher3instance[ResourceStrings.KeyChecker.lMe(3884)];
                                // A null or empty serial, or one starting with the control
                                // character 31, ends the inner scan for this device and moves on
                                // to the next device.
                                if ((sn == null) || 
                                    (sn.ToString() == string.Empty) || 
                                    (sn.ToString()[0] == System.Convert.ToChar(31))) 
                                    break;
                                blockReason = sn.ToString().Trim();
                                return blockReason;
                            }
                        }
                    }
                }
            }
            catch
            {
                blockReason = "";
            }
            // Reached when no device yields a usable serial. blockReason stays "" and the flag
            // stops later calls from querying again.
            return "";
        }

        /// <summary>
        /// Like GetPhysicalDiskSerial, but it takes the serial from the first query and uses the
        /// second query only to confirm that the device appears there. The result is cached in
        /// verifyToken.
        /// </summary>
        private static String GetDiskVolumeSerial()
        {
            if (isPrivileged) return verifyToken;
            isPrivileged = true;
            verifyToken = "";
            try
            {
                ArrayList report = new System.Collections.ArrayList();
                Dictionary<String, String> deviceSerial = new Dictionary<String, String>();
                ManagementObjectSearcher searcher2 = new System.Management.ManagementObjectSearcher(ResourceStrings.KeyChecker.lMe(3912));
                foreach (ManagementObject searcher2instance in searcher2.Get())
                {
                    if ((searcher2instance[ResourceStrings.KeyChecker.lMe(3974)] != null) &&
                        (searcher2instance[ResourceStrings.KeyChecker.lMe(3994)] != null) &&
                        (searcher2instance[ResourceStrings.KeyChecker.lMe(4024)].ToString() != ResourceStrings.KeyChecker.lMe(4054)) &&
                        (searcher2instance[ResourceStrings.KeyChecker.lMe(4064)].ToString() != ResourceStrings.KeyChecker.lMe(4094)))
                    {
                        report.Add(searcher2instance[ResourceStrings.KeyChecker.lMe(4106)].ToString());
                        // A serial is recorded only when it is non-empty after trimming. A later
                        // row with the same identifier replaces the earlier one.
                        if ((searcher2instance[ResourceStrings.KeyChecker.lMe(4126)] != null) &&
                            (searcher2instance[ResourceStrings.KeyChecker.lMe(4154)].ToString().Trim().Length > 0))
                            deviceSerial[searcher2instance[ResourceStrings.KeyChecker.lMe(4182)].ToString()] = searcher2instance[ResourceStrings.KeyChecker.lMe(4202)].ToString().Trim();
                    }
                }

                ManagementObjectSearcher searcher3 = new System.Management.ManagementObjectSearcher(ResourceStrings.KeyChecker.lMe(4230));
                ManagementObjectCollection searcher3inst = searcher3.Get();
                foreach (String dev in report)
                {
                    foreach (ManagementObject searcher3instance in searcher3inst)
                    {
                        if (searcher3instance[ResourceStrings.KeyChecker.lMe(4300)] != null)
                        {
                            String d = searcher3instance[ResourceStrings.KeyChecker.lMe(4310)].ToString();
                            // A device listed without a stored serial is passed over, and the
                            // search continues with the remaining rows and devices.
                            if ((d == dev) &&
                                (deviceSerial.ContainsKey(d)))
                            {
                                verifyToken = deviceSerial[d];
                                return verifyToken;
                            }
                        }
                    }
                }
            }
            catch
            {
            }
            return "";
        }

        /// <summary>
        /// Takes the first non-excluded value of one property across one WMI class, keeps only its
        /// last backslash-separated segment and caches it in contactEmail.
        /// </summary>
        private static String GetBiosIdentifier()
        {
            if (!isEnabled2)
            {
                isEnabled2 = true;
                try
                {
                    String serial = string.Empty;

                    System.Management.ManagementClass partitionClass = new System.Management.ManagementClass(ResourceStrings.KeyChecker.lMe(4320));
                    System.Management.ManagementObjectCollection partitions = partitionClass.GetInstances();

                    foreach (System.Management.ManagementObject partition in partitions)
                    {
                        try
                        {
                            if ((serial == string.Empty) &&
                                (partition.Properties[ResourceStrings.KeyChecker.lMe(4354)] != null) && (partition.Properties[ResourceStrings.KeyChecker.lMe(4380)].Value != null))
                            {
                                serial = partition.Properties[ResourceStrings.KeyChecker.lMe(4406)].Value.ToString();
                                // A value containing the resource substring, or whose row has
                                // either of the two excluded property values, is cleared so that
                                // the loop moves on to the next instance.
                                if ((serial.Length > 0) && (serial.IndexOf(ResourceStrings.KeyChecker.lMe(4432)) >= 0))
                                    serial = "";
                                if ((partition.Properties[ResourceStrings.KeyChecker.lMe(4450)] != null) &&
                                    (partition.Properties[ResourceStrings.KeyChecker.lMe(4480)].Value != null))
                                {
                                    if (partition.Properties[ResourceStrings.KeyChecker.lMe(4510)].Value.ToString() == ResourceStrings.KeyChecker.lMe(4540))
                                        serial = "";
                                    if (partition.Properties[ResourceStrings.KeyChecker.lMe(4550)].Value.ToString() == ResourceStrings.KeyChecker.lMe(4580))
                                        serial = "";
                                }
                                if (serial.Length == 0)
                                    serial = string.Empty;
                                else
                                    break;
                            }
                        }
                        catch
                        {
                        }
                    }
                    if (serial == string.Empty)
                        serial = "";
                    contactEmail = serial;
                    if (contactEmail.Length > 0)
                    {
                        // Keeps the text after the last backslash; for example, "A\B\C" becomes
                        // "C". A value without a backslash is kept whole.
                        String[] parts = contactEmail.Split('\\');
                        contactEmail = parts[parts.Length - 1];
                    }
                }
                catch
                {
                    contactEmail = "";
                }
            }
            return contactEmail;
        }

        /// <summary>
        /// Calls GetAdaptersInfo into a buffer sized for FirmwareTableBuffer and formats bytes of
        /// the first returned structure. Any error gives an empty string.
        /// </summary>
        internal static String GetSmbiosData()
        {
            String result = string.Empty;
            try
            {
                Int64 size = Marshal.SizeOf(typeof(FirmwareTableBuffer));
                IntPtr buffer = Marshal.AllocHGlobal(new IntPtr(size));
                int status = GetAdaptersInfo(buffer, ref size);
                // Status 111 makes it grow the buffer to the size the first call wrote back, then
                // call again.
                if (status == 111)
                {
                    buffer = Marshal.ReAllocHGlobal(buffer, new IntPtr(size));
                    status = GetAdaptersInfo(buffer, ref size);
                }

                if (status == 0)
                {
                    IntPtr offset = buffer;
                    FirmwareTableBuffer table = (FirmwareTableBuffer)Marshal.PtrToStructure(offset, typeof(FirmwareTableBuffer));
                    // The Attributes field gives how many bytes of Reserved are formatted. Each
                    // byte uses the resource format string, and the results are joined with no
                    // separator.
                    for (int i = 0; i < (int)table.Attributes; i++)
                        result += table.Reserved[i].ToString(ResourceStrings.KeyChecker.lMe(4592));
                    Marshal.FreeHGlobal(buffer);
                }
                else
                {
                    Marshal.FreeHGlobal(buffer);
                }
            }
            catch
            {
            }
            if (result == string.Empty)
                result = "";
            return result;
        }
    } // class 
} // namespace 
