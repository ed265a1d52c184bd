/*
 * Builds formatted machine and product identifiers from hardware data and gives the rest of
 * ActivationLicenseProvider thin typed wrappers over framework calls. ComputeMachineId tries
 * ReadPrimaryHardwareId, then ReadSecondaryHardwareId, then ReadFallbackHardwareId, and moves on
 * only when one throws. It then appends a StringTable.Ke value, prefixes LicenseFilePath when set,
 * passes the text through DecryptString and turns its first 16 UTF-16 bytes into grouped text;
 * GenerateLicenseKey does the same starting from a fixed table value. Most hardware readers query
 * WMI, network interfaces or native calls once and keep the answer in static HasCached/Cached
 * pairs, so later calls return the stored text without querying again. The NoInlining wrappers at
 * the end cast their object arguments to the expected type and forward one call, so a wrong
 * argument type raises InvalidCastException.
 */
using System;
using System.Collections.Generic;
using System.Text;
using System.Timers;
using System.Reflection;
using System.Collections;
using System.Runtime.InteropServices;
using System.Runtime.CompilerServices;
using System.IO;
using System.Windows.Forms;
using System.Security.Cryptography;
using Microsoft.Win32;
using System.Management;
using alviTor.Usb;
using System.ComponentModel;
using System.Net.NetworkInformation;
using c;
using Ie;
using Ze;
using StringTable = SecurityChecks.StringTable;
namespace Licensing2
{
    partial class ActivationLicenseProvider :LicenseProvider
    {
        uint bitMask = 1;

        public ActivationLicenseProvider()
        {
        }

        /// <summary>
        /// Builds the key from the StringTable.Ke(2404) value instead of from hardware data. That
        /// value gets the LicenseFilePath prefix when the path is non-empty and goes through
        /// DecryptString; its first 16 UTF-16 bytes are then formatted one by one, wrapped and
        /// split by four inserted separators. The result is kept in the static MachineIdentifier as
        /// well as returned.
        /// </summary>
        internal static string GenerateLicenseKey()
        {
            // Runs for its side effects: it refreshes ProductIdentifier and fills the hardware
            // caches before MachineIdentifier is rebuilt.
            ComputeMachineId();
            MachineIdentifier = StringTable.Ke(2404);
            // LicenseFilePath must not be null here; an empty path leaves the table value without
            // a prefix.
            if (LicenseFilePath.Length > 0)
            {
                MachineIdentifier = LicenseFilePath + MachineIdentifier;
            }
            MachineIdentifier = DecryptString(MachineIdentifier);
            byte[] keyBytes;

            // Encoding.Unicode is UTF-16, two bytes per character, so the loop below covers only
            // the first 8 characters; a DecryptString result shorter than 8 characters makes
            // keyBytes[index] throw IndexOutOfRangeException.
            keyBytes = Encoding.Unicode.GetBytes(MachineIdentifier);

            int index;
            // MachineIdentifier is reused as the accumulator, so it holds partial text until the
            // method returns.
            MachineIdentifier = "";
            for (index = 0; index < 16; index++)
            {
                MachineIdentifier += keyBytes[index].ToString(StringTable.Ke(2488));
            }
            MachineIdentifier = StringTable.Ke(2496) + MachineIdentifier + StringTable.Ke(2502);
            // Each Insert index counts positions in the string as already changed by the prefix
            // and by the earlier inserts. If every separator is one character, indices 9, 14, 19
            // and 24 leave exactly four characters between successive separators. An index past
            // the current length throws ArgumentOutOfRangeException.
            MachineIdentifier = MachineIdentifier.Insert(9, StringTable.Ke(2508));
            MachineIdentifier = MachineIdentifier.Insert(14, StringTable.Ke(2514));
            MachineIdentifier = MachineIdentifier.Insert(19, StringTable.Ke(2520));
            MachineIdentifier = MachineIdentifier.Insert(24, StringTable.Ke(2526));
            return MachineIdentifier;
        }

        /// <summary>
        /// Follows the same pipeline as GenerateLicenseKey, but is seeded with a hardware
        /// identifier and stores its result in the static ProductIdentifier.
        /// </summary>
        internal static string ComputeMachineId()
        {
            ProductIdentifier = "";

            // The readers are tried in order, and the next one runs only when the previous one
            // throws. An empty string from ReadPrimaryHardwareId is kept as it is, because that
            // reader catches its own WMI failures internally.
            try
            {
                ProductIdentifier = ReadPrimaryHardwareId();
            }
            catch
            {
                try
                {
                    ProductIdentifier = ReadSecondaryHardwareId();
                }
                catch
                {
                    try
                    {
                        ProductIdentifier = ReadFallbackHardwareId();
                    }
                    catch
                    {
                        // If every reader throws, the identifier is still built, from the appended
                        // table value and the optional path alone.
                        ProductIdentifier = "";
                    }
                }
            }
            // The suffix is appended whether or not a hardware identifier was found.
            ProductIdentifier = ProductIdentifier + StringTable.Ke(2532);
            if (LicenseFilePath.Length > 0)
            {
                ProductIdentifier = LicenseFilePath + ProductIdentifier;
            }
            ProductIdentifier = DecryptString(ProductIdentifier);
            byte[] idBytes;
            // As in GenerateLicenseKey, only the first 16 UTF-16 bytes (8 characters) of the
            // DecryptString result are used, and shorter text throws IndexOutOfRangeException.
            idBytes = Encoding.Unicode.GetBytes(ProductIdentifier);

            int index;
            ProductIdentifier = "";
            for (index = 0; index < 16; index++)
            {
                ProductIdentifier += idBytes[index].ToString(StringTable.Ke(2616));
            }
            ProductIdentifier = StringTable.Ke(2624) + ProductIdentifier + StringTable.Ke(2630);

            // Separator positions count in the already modified string and match the positions
            // used in GenerateLicenseKey.
            ProductIdentifier = ProductIdentifier.Insert(9, StringTable.Ke(2636));
            ProductIdentifier = ProductIdentifier.Insert(14, StringTable.Ke(2642));
            ProductIdentifier = ProductIdentifier.Insert(19, StringTable.Ke(2648));
            ProductIdentifier = ProductIdentifier.Insert(24, StringTable.Ke(2654));
            return ProductIdentifier;
        }

        /// <summary>
        /// Wraps QueryNativeUInt, reordering the arguments to match its (text, prefix, suffix)
        /// signature, and returns 0 on any exception. A result of 0 therefore covers both a failure
        /// and an empty write.
        /// </summary>
        internal static uint TryQueryNativeUInt(string prefix, string suffix, string text)
        {
            try
            {
                return QueryNativeUInt(text, prefix, suffix);
            }
            catch
            {
                return 0;
            }
        }

        /// <summary>
        /// Returns empty text when QueryNativeString throws, including the case where the composed
        /// path could not be opened.
        /// </summary>
        internal static string TryQueryNativeString(string prefix, string suffix)
        {
            try
            {
                return QueryNativeString(prefix, suffix);
            }
            catch
            {
                return "";
            }
        }

        /// <summary>
        /// Creates a Pkcs1Rsa and loads it from the XML text through FromXmlString; exceptions from
        /// that call reach the caller.
        /// </summary>
        internal static Pkcs1Rsa LoadKeyFromXml(string xml)
        {
            Pkcs1Rsa key = new Pkcs1Rsa();
            key.FromXmlString(xml);
            return key;
        }

        /// <summary>
        /// Creates the hash algorithm by name from StringTable.Ke(2660) on each call and hands that
        /// instance to VerifyHash together with data and signature.
        /// </summary>
        internal static bool VerifySignature(Pkcs1Rsa key, byte[] data, byte[] signature)
        {
            return key.VerifyHash(data, HashAlgorithm.Create(StringTable.Ke(2660)), signature);
        }

        /// <summary>
        /// Reads the whole file into one array whose size comes from stream.Length.
        /// </summary>
        internal static byte[] ReadFileBytes(string path)
        {
            byte[] buffer;
            // FileShare.Read lets other code open the file for reading in the meantime, but
            // refuses writers while this stream is open.
            using (FileStream stream = new FileStream(path, FileMode.Open, FileAccess.Read, FileShare.Read))
            {
                Int32 offset = 0;
                Int64 length = stream.Length;


                // The cast to Int32 is unchecked, so lengths above int.MaxValue do not survive it;
                // only files up to that size are read correctly.
                Int32 remaining = (Int32)length;
                buffer = new byte[remaining];

                // Stream.Read may return fewer bytes than requested, so the loop advances offset
                // and shrinks remaining until the buffer is full. An empty file skips the loop and
                // yields an empty array.
                while (remaining > 0)
                {
                    Int32 read = stream.Read(buffer, offset, remaining);
                    offset = offset + read;
                    remaining = remaining - read;
                }
                return buffer;
            }
        }

        /// <summary>
        /// FileMode.Create replaces an existing file or creates a new one, so the file ends up
        /// holding exactly data. A null data array throws NullReferenceException only after the
        /// file has already been created or emptied.
        /// </summary>
        public static void WriteFileBytes(string path, byte[] data)
        {
            using (FileStream stream = new FileStream(path, FileMode.Create, FileAccess.Write, FileShare.Read))
            {
                stream.Write(data, 0, data.Length);
            }
            return;
        }

        static string QueryNativeString(string prefix, string suffix)
        {
            // Opens prefix + StringTable.Ke(2670) + suffix with Win32 CreateFile, using share mode
            // 1 (FILE_SHARE_READ) and creation disposition 3 (OPEN_EXISTING), so nothing is
            // created when the path is missing.
            uint handle = CreateFile(prefix + StringTable.Ke(2670) + suffix, HighBitMask, 1, IntPtr.Zero, 3, 0, IntPtr.Zero);
            // uint.MaxValue is the 32-bit form of INVALID_HANDLE_VALUE, which CreateFile returns
            // when the open fails. That case falls through to the exception, whose message is the
            // prefix.
            if (handle != uint.MaxValue)
            {
                uint size = GetFileSize(handle, IntPtr.Zero);

                // The buffer is sized from GetFileSize and decoded as ASCII in full, so any byte
                // above 127 turns into '?' in the returned text.
                byte[] buffer = new byte[size];
                uint read = 0;
                ReadFile(handle, buffer, size, ref read, IntPtr.Zero);

                CloseHandle(handle);
                string text = Encoding.ASCII.GetString(buffer, 0, buffer.Length);
                return text;
            }
            throw new Exception(prefix);
        }

        /// <summary>
        /// Writes text as ASCII bytes to prefix + StringTable.Ke(2676) + suffix. The path is opened
        /// with share mode 2 (FILE_SHARE_WRITE) and disposition 2 (CREATE_ALWAYS), which replaces
        /// any existing content. The method returns the byte count that WriteFile reports.
        /// </summary>
        static uint QueryNativeUInt(string text, string prefix, string suffix)
        {
            byte[] Bytes = System.Text.Encoding.ASCII.GetBytes(text);
            uint written = 0;
            uint handle = CreateFile(prefix + StringTable.Ke(2676) + suffix, HighBitMask2, 2, IntPtr.Zero, 2, 0, IntPtr.Zero);
            bool success = WriteFile(handle, Bytes, (uint)Bytes.Length, ref written, IntPtr.Zero);
            // The handle is closed before the result is checked, so it is released on both paths.
            // A failed write then raises a Win32Exception built from Marshal.GetLastWin32Error.
            CloseHandle(handle);
            if (!success)
            {
                throw new System.ComponentModel.Win32Exception(System.Runtime.InteropServices.Marshal.GetLastWin32Error());
            }
            return written;
        }

        /// <summary>
        /// Reads the first non-empty value of property StringTable.Ke(2716) across the instances of
        /// WMI class StringTable.Ke(2682) and caches it in CachedKeyText.
        /// </summary>
        static string ReadFallbackHardwareId()
        {
            if (HasCachedKey == false)
            {
                try
                {
                    string identifier = string.Empty;

                    ManagementClass managementClass = new ManagementClass(StringTable.Ke(2682));
                    ManagementObjectCollection instances = managementClass.GetInstances();
                    // A value that is missing, or that throws on ToString, is skipped by the inner
                    // catch so the next instance gets tried. The first non-empty value ends the
                    // loop.
                    foreach (ManagementObject instance in instances)
                    {
                        if (identifier == string.Empty)
                        {
                            try
                            {
                                identifier = instance.Properties[StringTable.Ke(2716)].Value.ToString();
                                if (identifier.Length == 0)
                                {
                                    identifier = string.Empty;
                                }
                                else
                                {
                                    break;
                                }

                            }
                            catch
                            {
                            }
                        }
                    }
                    // CachedKeyText becomes empty when no instance had a value; it keeps its
                    // earlier content only when the class lookup itself threw.
                    CachedKeyText = identifier;
                }
                catch
                {
                }
                // The flag is set after the attempt whether or not it succeeded, so a WMI failure
                // is not retried on later calls.
                HasCachedKey = true;
            }
            if (CachedKeyText == string.Empty)
            {
                CachedKeyText = "";
            }
            return CachedKeyText;
        }
        /// <summary>
        /// Concatenates three properties of WMI class StringTable.Ke(2742), each taken from the
        /// first instance that yields it, and caches the text in CachedHostName.
        /// </summary>
        static string ReadPrimaryHardwareId()
        {
            if (HasCachedHostName == false)
            {
                // The flag is set before querying, so a failed query is never repeated; later
                // calls return whatever CachedHostName holds.
                HasCachedHostName = true;

                try
                {
                    ManagementObjectCollection instances = GetManagementInstances(StringTable.Ke(2742));
                    // ReadFirstPropertyValue enumerates the same collection once per property. A
                    // missing property adds empty text instead of failing, so values "A", missing
                    // and "C" give "AC".
                    CachedHostName = ReadFirstPropertyValue(instances, StringTable.Ke(2776)) +
                    ReadFirstPropertyValue(instances, StringTable.Ke(2794)) +
                    ReadFirstPropertyValue(instances, StringTable.Ke(2822));
                }
                catch
                {
                }
                if (CachedHostName == string.Empty)
                {
                    CachedHostName = "";
                }
            }
            return CachedHostName;
        }


        /// <summary>
        /// Returns the adapter address from ReadFirmwareTableBytes and falls back to WMI class
        /// StringTable.Ke(2850) only when that result is empty. The outcome is cached in
        /// CachedAdapterAddress.
        /// </summary>
        static string ReadAdapterMacAddress()
        {
            if (HasCachedAdapterAddress == false)
            {
                try
                {
                    string address = ReadFirmwareTableBytes();
                    if (address.Length == 0)
                    {
                        address = string.Empty;
                        ManagementClass managementClass = new ManagementClass(StringTable.Ke(2850));
                        ManagementObjectCollection instances = managementClass.GetInstances();
                        foreach (ManagementObject instance in instances)
                        {
                            // The stop check runs at the top of the next iteration, so the loop
                            // ends on the instance after the one that supplied an address.
                            if (address != string.Empty)
                            {
                                break;
                            }
                            try
                            {
                                // The cast to bool throws InvalidCastException for a non-boolean
                                // value, and the catch below then skips that instance.
                                if ((instance[StringTable.Ke(2920)] != null) && ((bool)instance[StringTable.Ke(2942)]))
                                {
                                    if ((instance[StringTable.Ke(2964)] != null) && (instance[StringTable.Ke(2988)].ToString().Length > 0))
                                    {
                                        // The address is upper-cased, and every occurrence of
                                        // StringTable.Ke(3036) is removed from it.
                                        address = instance[StringTable.Ke(3012)].ToString().ToUpper();
                                        address = address.Replace(StringTable.Ke(3036), "");
                                    }
                                }
                            }
                            catch
                            {
                            }
                        }
                    }
                    CachedAdapterAddress = address;
                }
                catch
                {
                }
                // The flag is set after the attempt, so neither a failed lookup nor an empty one
                // is retried.
                HasCachedAdapterAddress = true;
            }
            if (CachedAdapterAddress == string.Empty)
            {
                CachedAdapterAddress = "";
            }
            return CachedAdapterAddress;
        }

        /// <summary>
        /// Picks one wired adapter address and caches it in CachedDiskSerial. WMI results of query
        /// StringTable.Ke(3042) are filtered first; .NET NetworkInterface entries are then matched
        /// against them, and the match with the lowest IPv4 interface index wins.
        /// </summary>
        static string GetEthernetMacAddress()
        {
            if (HasCachedDiskSerial == false)
            {
                try
                {
                    List<string> physicalAddresses = new List<string>();
                    ManagementObjectSearcher searcher = new ManagementObjectSearcher(StringTable.Ke(3042));
                    foreach (ManagementObject adapter in searcher.Get())
                    {
                        // A null StringTable.Ke(3270) value makes ToString throw. That abandons
                        // the whole scan and lands in the outer catch, which falls back to
                        // ReadAdapterMacAddress.
                        if (adapter[StringTable.Ke(3270)].ToString().Contains(StringTable.Ke(3296)))
                        {
                            string address = adapter[StringTable.Ke(3308)].ToString();
                            // Contains below compares these entries with
                            // PhysicalAddress.ToString(), which yields hex digits with no
                            // separators. Only entries in that form after StringTable.Ke(3332) is
                            // removed can match.
                            address = address.Replace(StringTable.Ke(3332), "");
                            physicalAddresses.Add(address);
                        }
                    }

                    string bestAddress = "";
                    // bestIndex starts at int.MaxValue, so the first qualifying interface always
                    // replaces it. Because the test is strict, a tie keeps the earlier interface.
                    int bestIndex = int.MaxValue;

                    foreach (System.Net.NetworkInformation.NetworkInterface networkInterface in NetworkInterface.GetAllNetworkInterfaces())
                    {
                        // Only Ethernet, FastEthernetFx and FastEthernetT interfaces that support
                        // IPv4 are considered; wireless and loopback types are skipped.
                        if ((networkInterface.NetworkInterfaceType == NetworkInterfaceType.Ethernet ||
                            networkInterface.NetworkInterfaceType == NetworkInterfaceType.FastEthernetFx ||
                            networkInterface.NetworkInterfaceType == NetworkInterfaceType.FastEthernetT)
                            &&
                            (networkInterface.Supports(NetworkInterfaceComponent.IPv4)))
                        {
                            string physicalAddress = networkInterface.GetPhysicalAddress().ToString();
                            if (physicalAddresses.Contains(physicalAddress))
                            {
                                IPv4InterfaceProperties ipv4Properties = networkInterface.GetIPProperties().GetIPv4Properties();
                                // GetIPv4Properties can return null, and such interfaces are
                                // ignored.
                                if (ipv4Properties != null)
                                {
                                    if (ipv4Properties.Index < bestIndex)
                                    {
                                        bestIndex = ipv4Properties.Index;
                                        bestAddress = physicalAddress;
                                    }
                                }
                            }
                        }
                    }

                    string formatted = "";
                    if (bestAddress.Length > 0)
                    {
                        int index;
                        // Splits the address into two-character pairs joined by
                        // StringTable.Ke(3338). For example, 001122334455 gives 00, 11, 22, 33, 44
                        // and 55 with five separators. An odd trailing digit is dropped by the
                        // integer division.
                        for (index = 0; index < (bestAddress.Length / 2); index++)
                        {
                            if (index > 0)
                            {
                                formatted += StringTable.Ke(3338);
                            }
                            formatted = formatted + bestAddress.Substring((index * 2), 2);
                        }
                        CachedDiskSerial = formatted;
                    }
                    else
                    {
                        // With no match, or after any exception in the outer catch, the cache
                        // takes the ReadAdapterMacAddress result instead.
                        CachedDiskSerial = ReadAdapterMacAddress();
                    }
                }
                catch
                {
                    CachedDiskSerial = ReadAdapterMacAddress();
                }
                HasCachedDiskSerial = true;
                if (CachedDiskSerial == string.Empty)
                {
                    CachedDiskSerial = "";
                }
            }
            return CachedDiskSerial;
        }


        /// <summary>
        /// Returns the property of the first instance whose value converts to text without
        /// throwing, even when that text is empty. Any failure to build or enumerate the class
        /// yields empty text. Nothing is cached, so each call queries WMI again.
        /// </summary>
        internal static string ReadWmiProperty(string className, string propertyName)
        {
            string value = "";
            try
            {
                ManagementClass managementClass = new ManagementClass(className);
                ManagementObjectCollection instances = managementClass.GetInstances();
                foreach (ManagementObject instance in instances)
                {
                    // The loop breaks after a successful read, so this check only lets later
                    // instances run after a caught failure.
                    if (value == "")
                    {
                        try
                        {
                            {
                                value = instance[propertyName].ToString();
                                break;
                            }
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
        /// Applies the same first-value rule as ReadWmiProperty, but over a collection the caller
        /// has already fetched, so one query can serve several properties.
        /// </summary>
        internal static string ReadFirstPropertyValue(ManagementObjectCollection instances, string propertyName)
        {
            string value = "";
            try
            {
                foreach (ManagementObject instance in instances)
                {
                    if (value == "")
                    {
                        try
                        {
                            {
                                value = instance[propertyName].ToString();
                                break;
                            }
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
        /// No exception handling here: WMI errors reach the caller, and ReadPrimaryHardwareId and
        /// ReadSystemHardwareId both call it inside try blocks.
        /// </summary>
        internal static ManagementObjectCollection GetManagementInstances(string className)
        {
            ManagementClass managementClass = new ManagementClass(className);
            ManagementObjectCollection instances = managementClass.GetInstances();
            return instances;
        }


        /// <summary>
        /// Joins four properties of WMI class StringTable.Ke(3344), read from one shared
        /// collection, into CachedCpuId. The flag is set before the query, so a failure is stored
        /// as empty text and not retried.
        /// </summary>
        static string ReadSystemHardwareId()
        {
            if (HasCachedCpuId == false)
            {
                try
                {
                    HasCachedCpuId = true;
                    ManagementObjectCollection instances = GetManagementInstances(StringTable.Ke(3344));
                    CachedCpuId = ReadFirstPropertyValue(instances, StringTable.Ke(3368)) +
                    ReadFirstPropertyValue(instances, StringTable.Ke(3396)) +
                    ReadFirstPropertyValue(instances, StringTable.Ke(3434)) +
                    ReadFirstPropertyValue(instances, StringTable.Ke(3460));
                }
                catch
                {
                    CachedCpuId = "";
                }
            }
            return CachedCpuId;
        }

        /// <summary>
        /// Caches in CachedBiosVersion one property read through ReadWmiProperty. ReadWmiProperty
        /// already returns empty text on failure, so this catch only guards the surrounding steps.
        /// </summary>
        static string ReadBoardSerialNumber()
        {
            if (HasCachedBiosVersion == false)
            {
                try
                {
                    HasCachedBiosVersion = true;
                    CachedBiosVersion = ReadWmiProperty(StringTable.Ke(3478), StringTable.Ke(3524));
                }
                catch
                {
                    CachedBiosVersion = "";
                }
            }
            return CachedBiosVersion;
        }

        /// <summary>
        /// Collects drives from query StringTable.Ke(3552) that pass two property checks. It then
        /// looks up each drive's entry in query StringTable.Ke(3766) by tag and returns the first
        /// usable serial value, trimmed; the outcome is cached in CachedOsVersion.
        /// </summary>
        static string ReadSecondaryHardwareId()
        {
            if (HasCachedOsVersion == true)
            {
                return CachedOsVersion;
            }
            // The flag and an empty cache are set up front. When no serial is found, the first
            // call returns empty text and later calls return the same cached empty text.
            HasCachedOsVersion = true;
            CachedOsVersion = "";
            try
            {
                ArrayList deviceIds = new ArrayList();
                ManagementObjectSearcher searcher = new ManagementObjectSearcher(StringTable.Ke(3552));
                foreach (ManagementObject drive in searcher.Get())
                {
                    if (drive[StringTable.Ke(3614)] != null)
                    {
                        if ((drive[StringTable.Ke(3634)] != null))
                        {
                            // A drive is skipped when either compared property equals its excluded
                            // value. A null compared value throws and ends the whole search
                            // through the outer catch.
                            if ((drive[StringTable.Ke(3664)].ToString() != StringTable.Ke(3694)) && (drive[StringTable.Ke(3704)].ToString() != StringTable.Ke(3734)))
                            {
                                deviceIds.Add(drive[StringTable.Ke(3746)].ToString());
                            }
                        }

                    }
                }
                searcher = new ManagementObjectSearcher(StringTable.Ke(3766));
                ManagementObjectCollection media = searcher.Get();
                // Device ids are tried in the order the first query returned them, and the media
                // collection is enumerated again for each id.
                foreach (string deviceId in deviceIds)
                {
                    foreach (ManagementObject medium in media)
                    {
                        if (medium[StringTable.Ke(3836)] != null)
                        {
                            string tag = medium[StringTable.Ke(3846)].ToString();
                            if ((tag == deviceId) && (medium[StringTable.Ke(3856)] != null))
                            {
                                object serial = medium[StringTable.Ke(3884)];

                                // A null serial, an empty one, or one starting with control
                                // character 31 ends the search for this id only, and the next
                                // device id is tried.
                                if ((serial == null) || (serial.ToString() == string.Empty) || (serial.ToString()[0] == Convert.ToChar(31)))
                                {
                                    break;
                                }
                                CachedOsVersion = serial.ToString().Trim();
                                return CachedOsVersion;
                            }
                        }
                    }
                }
            }
            catch
            {
                CachedOsVersion = "";
            }
            return "";
        }

        /// <summary>
        /// Works like ReadSecondaryHardwareId, but the value comes from the drive query
        /// StringTable.Ke(3912) itself and is stored per device id. The media query
        /// StringTable.Ke(4230) only confirms that the device id appears there as a tag.
        /// </summary>
        static string ReadNetworkAdapterIdentifier()
        {
            if (HasCachedUserName == true)
            {
                return CachedUserName;
            }
            HasCachedUserName = true;
            CachedUserName = "";
            try
            {
                ArrayList deviceIds = new ArrayList();
                Dictionary<string, string> serials = new Dictionary<string, string>();
                ManagementObjectSearcher searcher = new ManagementObjectSearcher(StringTable.Ke(3912));
                foreach (ManagementObject drive in searcher.Get())
                {
                    if (drive[StringTable.Ke(3974)] != null)
                    {
                        if ((drive[StringTable.Ke(3994)] != null))
                        {
                            if ((drive[StringTable.Ke(4024)].ToString() != StringTable.Ke(4054)) && (drive[StringTable.Ke(4064)].ToString() != StringTable.Ke(4094)))
                            {
                                deviceIds.Add(drive[StringTable.Ke(4106)].ToString());
                                if ((drive[StringTable.Ke(4126)] != null) && (drive[StringTable.Ke(4154)].ToString().Trim().Length > 0))
                                {
                                    // The dictionary indexer overwrites, so with duplicate device
                                    // ids the last drive's trimmed value is kept. Drives without a
                                    // non-blank value get no entry and can never be returned.
                                    serials[drive[StringTable.Ke(4182)].ToString()] = drive[StringTable.Ke(4202)].ToString().Trim();
                                }
                            }
                        }
                    }
                }
                searcher = new ManagementObjectSearcher(StringTable.Ke(4230));
                ManagementObjectCollection media = searcher.Get();
                foreach (string deviceId in deviceIds)
                {
                    foreach (ManagementObject medium in media)
                    {
                        if (medium[StringTable.Ke(4300)] != null)
                        {
                            string tag = medium[StringTable.Ke(4310)].ToString();
                            // The first device id, in drive-query order, that has a stored value
                            // and also appears as a media tag decides the result, which is cached
                            // in CachedUserName.
                            if ((tag == deviceId) && (serials.ContainsKey(tag)))
                            {
                                CachedUserName = serials[tag];
                                return CachedUserName;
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
        /// Takes a property from the first suitable instance of WMI class StringTable.Ke(4320),
        /// keeps only its last backslash-separated segment, and caches it in CachedWindowHandle.
        /// </summary>
        static string ReadDiskDeviceName()
        {
            if (HasCachedWindowHandle == false)
            {
                HasCachedWindowHandle = true;
                try
                {
                    string deviceName = string.Empty;

                    ManagementClass managementClass = new ManagementClass(StringTable.Ke(4320));
                    ManagementObjectCollection instances = managementClass.GetInstances();
                    foreach (ManagementObject instance in instances)
                    {
                        try
                        {
                            if (deviceName == string.Empty)
                            {
                                if (instance.Properties[StringTable.Ke(4354)] != null)
                                {
                                    if (instance.Properties[StringTable.Ke(4380)].Value != null)
                                    {
                                        deviceName = instance.Properties[StringTable.Ke(4406)].Value.ToString();
                                        // Three checks can clear the candidate: containing
                                        // StringTable.Ke(4432), or either of two other properties
                                        // equalling its excluded value. A cleared candidate lets
                                        // the loop move on to the next instance.
                                        if ((deviceName.Length > 0) && (deviceName.IndexOf(StringTable.Ke(4432)) >= 0))
                                        {
                                            deviceName = "";
                                        }

                                        if (instance.Properties[StringTable.Ke(4450)] != null)
                                        {
                                            if (instance.Properties[StringTable.Ke(4480)].Value != null)
                                            {

                                                if (instance.Properties[StringTable.Ke(4510)].Value.ToString() == StringTable.Ke(4540))
                                                {
                                                    deviceName = "";
                                                }
                                                if (instance.Properties[StringTable.Ke(4550)].Value.ToString() == StringTable.Ke(4580))
                                                {
                                                    deviceName = "";
                                                }
                                            }
                                        }

                                        if (deviceName.Length == 0)
                                        {
                                            deviceName = string.Empty;
                                        }
                                        else
                                        {
                                            break;
                                        }
                                    }
                                }
                            }
                        }
                        catch
                        {
                        }
                    }
                    if (deviceName == string.Empty)
                    {
                        deviceName = "";
                    }
                    CachedWindowHandle = deviceName;
                    if (CachedWindowHandle.Length > 0)
                    {
                        // Splitting on backslash keeps the final segment, so A\B\C becomes C, and
                        // text with no backslash stays whole.
                        string[] splitDeviceId = CachedWindowHandle.Split('\\');
                        CachedWindowHandle = splitDeviceId[splitDeviceId.Length - 1];
                    }
                }
                catch
                {
                    CachedWindowHandle = "";
                }
            }
            return CachedWindowHandle;
        }

        internal static string ReadFirmwareTableBytes()
        {
            string result = string.Empty;
            try
            {
                // The first GetAdaptersInfo call gets a buffer the size of one
                // FirmwareTableHeader. If it reports 0x6F, the Win32 ERROR_BUFFER_OVERFLOW code,
                // size now holds the needed length, so the buffer is reallocated to that size and
                // the call repeated.
                long size = Marshal.SizeOf(typeof(FirmwareTableHeader));
                IntPtr buffer = Marshal.AllocHGlobal(new IntPtr(size));
                int status = GetAdaptersInfo(buffer, ref size);
                if (status == 0x6F)
                {
                    buffer = Marshal.ReAllocHGlobal(buffer, new IntPtr(size));
                    status = GetAdaptersInfo(buffer, ref size);
                }
                if (status == 0)
                {
                    IntPtr pointer = buffer;
                    // Only the first structure in the buffer is read. header.Attributes bounds how
                    // many entries of header.Reserved are formatted, each with the
                    // StringTable.Ke(4592) format, and concatenated.
                    FirmwareTableHeader header = (FirmwareTableHeader)Marshal.PtrToStructure(pointer, typeof(FirmwareTableHeader));

                    for (int index = 0; index < (long)header.Attributes; index++)
                    {
                        result += header.Reserved[index].ToString(StringTable.Ke(4592));
                    }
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
            {
                result = "";
            }
            return result;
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
        /// Returns the local clock. NoInlining keeps this method, and each wrapper below, as a
        /// separate call in the stack.
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        internal static DateTime GetLocalNow()
        {
            return DateTime.Now;
        }

        /// <summary>
        /// Subscribes handler to the timer's Elapsed event. Both arguments are cast, so a value
        /// that is not a Timer or not an ElapsedEventHandler throws InvalidCastException.
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        internal static void AddTimerElapsedHandler(object timer, object handler)
        {
            ((System.Timers.Timer)timer).Elapsed += (System.Timers.ElapsedEventHandler)handler;
        }

        /// <summary>
        /// Setting Enabled to true starts the timer, and setting it to false stops it.
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        internal static void SetTimerEnabled(object timer, bool enabled)
        {
            ((System.Timers.Timer)timer).Enabled = enabled;
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        internal static object GetAssemblyFullName(object assembly)
        {
            return ((Assembly)assembly).FullName;
        }

        /// <summary>
        /// The SortedList indexer returns null for an absent key instead of throwing.
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        internal static object GetSortedListValue(object list, object key)
        {
            return ((SortedList)list)[key];
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        internal static Type GetTypeFromHandle(RuntimeTypeHandle handle)
        {
            return Type.GetTypeFromHandle(handle);
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        internal static object GetReferencedAssemblies2(object assembly)
        {
            return ((Assembly)assembly).GetReferencedAssemblies();
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        internal static object GetAssemblyName(object assembly)
        {
            return ((Assembly)assembly).GetName();
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        internal static object GetAssemblyNameFullName(object assemblyName)
        {
            return ((AssemblyName)assemblyName).FullName;
        }

        /// <summary>
        /// Both values are cast to string and compared with string ==, which compares contents
        /// ordinally; two nulls count as equal.
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        internal static bool AreStringsEqual(object first, object second)
        {
            return (string)first == (string)second;
        }

        /// <summary>
        /// GetManifestResourceStream returns null when the assembly has no resource with that name.
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        internal static object GetManifestResource(object assembly, object name)
        {
            return ((Assembly)assembly).GetManifestResourceStream((string)name);
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        internal static object GetReaderBaseStream(object reader)
        {
            return ((BinaryReader)reader).BaseStream;
        }

        /// <summary>
        /// The stream must be seekable; otherwise setting Position throws NotSupportedException.
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        internal static void SetStreamPosition(object stream, long position)
        {
            ((Stream)stream).Position = position;
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        internal static long GetStreamLength(object stream)
        {
            return ((Stream)stream).Length;
        }

        /// <summary>
        /// ReadBytes returns fewer than count bytes when the stream ends first.
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        internal static object ReadBinaryBytes(object reader, int count)
        {
            return ((BinaryReader)reader).ReadBytes(count);
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        internal static object GetSpecialFolderPath(Environment.SpecialFolder folder)
        {
            return Environment.GetFolderPath(folder);
        }

        /// <summary>
        /// string.Concat treats a null argument as empty text.
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        internal static object ConcatStrings(object first, object second)
        {
            return string.Concat((string)first, (string)second);
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        internal static bool DirectoryExists(object path)
        {
            return Directory.Exists((string)path);
        }

        /// <summary>
        /// CreateDirectory also creates any missing parent folders, and it returns the existing
        /// directory without error when it is already there.
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        internal static object CreateDirectoryAt(object path)
        {
            return Directory.CreateDirectory((string)path);
        }

        /// <summary>
        /// Rebuilds the key on every call, since GenerateLicenseKey recomputes both identifiers;
        /// only the hardware reads underneath are cached.
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        internal static object GetGeneratedKey()
        {
            return GenerateLicenseKey();
        }

        /// <summary>
        /// Returns the result of IsBlocked unchanged.
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        internal static bool IsKeyAccepted()
        {
            return IsBlocked();
        }

        /// <summary>
        /// OpenSubKey returns null when the subkey does not exist.
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        internal static object OpenRegistrySubKey(object key, object name, bool writable)
        {
            return ((RegistryKey)key).OpenSubKey((string)name, writable);
        }

        /// <summary>
        /// GetValue returns null for a missing value name.
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        internal static object GetRegistryValue(object key, object name)
        {
            return ((RegistryKey)key).GetValue((string)name);
        }

        /// <summary>
        /// Casts its arguments to LicenseState, string and byte arrays, then forwards them to
        /// LoadState.
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        internal static bool VerifyKeySignature(object state, object text, object data, object signature)
        {
            return ((LicenseState)state).LoadState((string)text, (byte[])data, (byte[])signature);
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        internal static object ResolveValue(object value)
        {
            return StringTable.Ve(value);
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        internal static int GetStringLength(object text)
        {
            return ((string)text).Length;
        }

        /// <summary>
        /// File.Exists returns false for a null, invalid or inaccessible path instead of throwing.
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        internal static bool FileExists(object path)
        {
            return File.Exists((string)path);
        }

        /// <summary>
        /// Path.GetDirectoryName returns null when the path is a root.
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        internal static object GetParentDirectory(object path)
        {
            return Path.GetDirectoryName((string)path);
        }

        /// <summary>
        /// Routes through TryQueryNativeString, so a failed open yields empty text instead of an
        /// exception.
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        internal static object QueryNativeStringObject(object prefix, object suffix)
        {
            return TryQueryNativeString((string)prefix, (string)suffix);
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        internal static object ConcatThreeStrings(object first, object second, object third)
        {
            return string.Concat((string)first, (string)second, (string)third);
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        internal static object GetUnicodeEncoding2()
        {
            return Encoding.Unicode;
        }

        /// <summary>
        /// Exceptions from ReadFileBytes, such as one for a missing file, are not caught here.
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        internal static object ReadFileAsObject(object path)
        {
            return ReadFileBytes((string)path);
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        internal static object DecodeBytes(object encoding, object bytes)
        {
            return ((Encoding)encoding).GetString((byte[])bytes);
        }

        /// <summary>
        /// Environment.TickCount counts milliseconds since system start and wraps to negative after
        /// about 24.9 days.
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        internal static int GetTickCount()
        {
            return Environment.TickCount;
        }

        /// <summary>
        /// CreateSubKey opens the subkey with write access if it exists, and creates it otherwise.
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        internal static object CreateRegistrySubKey(object key, object name)
        {
            return ((RegistryKey)key).CreateSubKey((string)name);
        }

        /// <summary>
        /// Forwards to LicenseState.SaveState and returns its result as an object.
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        internal static object SignBytes(object state, object data, object signature)
        {
            return ((LicenseState)state).SaveState((byte[])data, (byte[])signature);
        }

        /// <summary>
        /// SetValue picks the registry value kind from the runtime type of value.
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        internal static void SetRegistryValue(object key, object name, object value)
        {
            ((RegistryKey)key).SetValue((string)name, value);
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        internal static void CloseRegistryKey(object key)
        {
            ((RegistryKey)key).Close();
        }

        /// <summary>
        /// Routes through TryQueryNativeUInt, so a failure returns 0.
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        internal static uint QueryNativeUIntObject(object prefix, object suffix, object text)
        {
            return TryQueryNativeUInt((string)prefix, (string)suffix, (string)text);
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        internal static object EncodeString(object encoding, object text)
        {
            return ((Encoding)encoding).GetBytes((string)text);
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        internal static void WriteStreamBytes(object stream, object buffer, int offset, int count)
        {
            ((Stream)stream).Write((byte[])buffer, offset, count);
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        internal static void CloseStream2(object stream)
        {
            ((Stream)stream).Close();
        }

        /// <summary>
        /// The mode applies to encryptors and decryptors created from the algorithm afterwards.
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        internal static void SetCipherMode2(object algorithm, CipherMode mode)
        {
            ((SymmetricAlgorithm)algorithm).Mode = mode;
        }

        /// <summary>
        /// Key and IV are passed explicitly, so this transform uses them in place of the
        /// algorithm's own Key and IV properties.
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        internal static object CreateCipherEncryptor(object algorithm, object key, object iv)
        {
            return ((SymmetricAlgorithm)algorithm).CreateEncryptor((byte[])key, (byte[])iv);
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        internal static object GetAsciiEncoding()
        {
            return Encoding.ASCII;
        }

        /// <summary>
        /// Forwards the six flags, in order, to GetFingerprint and returns its result.
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        internal static object CreateCryptoStreamObject(bool first, bool second, bool third, bool fourth, bool fifth, bool sixth)
        {
            return GetFingerprint(first, second, third, fourth, fifth, sixth);
        }

        /// <summary>
        /// FlushFinalBlock writes the final padded block. It has to run before the underlying
        /// stream's bytes are read, and a second call on the same CryptoStream throws.
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        internal static void FlushCryptoStream2(object stream)
        {
            ((CryptoStream)stream).FlushFinalBlock();
        }

        /// <summary>
        /// ToArray copies the whole stream content regardless of its current Position.
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        internal static object GetMemoryStreamBytes(object stream)
        {
            return ((MemoryStream)stream).ToArray();
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        internal static object EncodeBase64(object bytes)
        {
            return Convert.ToBase64String((byte[])bytes);
        }

        /// <summary>
        /// Text that is not valid Base64 throws FormatException.
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        internal static object DecodeBase64(object text)
        {
            return Convert.FromBase64String((string)text);
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        internal static object CreateCipherDecryptor(object algorithm, object key, object iv)
        {
            return ((SymmetricAlgorithm)algorithm).CreateDecryptor((byte[])key, (byte[])iv);
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        internal static object DecodeBytesRange(object encoding, object bytes, int index, int count)
        {
            return ((Encoding)encoding).GetString((byte[])bytes, index, count);
        }

        /// <summary>
        /// IndexOf(string) compares using the current culture and returns -1 when value is absent.
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        internal static int IndexOfString(object text, object value)
        {
            return ((string)text).IndexOf((string)value);
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        internal static void CloseReader(object reader)
        {
            ((BinaryReader)reader).Close();
        }

        /// <summary>
        /// Casts the verifier to KeyVerifier and the data to a byte array before calling TryVerify.
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        internal static bool VerifyKeyData(object verifier, object data)
        {
            return ((KeyVerifier)verifier).TryVerify((byte[])data);
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        internal static bool ValidateKeyData(object verifier, object data)
        {
            return ((KeyVerifier)verifier).ParseResponse((byte[])data);
        }

        /// <summary>
        /// ReadInt32 reads four little-endian bytes and throws EndOfStreamException if fewer
        /// remain.
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        internal static int ReadInt32Value(object reader)
        {
            return ((BinaryReader)reader).ReadInt32();
        }

        /// <summary>
        /// The indexer adds the key or replaces its value, and a null key throws
        /// ArgumentNullException.
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        internal static void SetSortedListValue(object list, object key, object value)
        {
            ((SortedList)list)[key] = value;
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        internal static object GetHostObject()
        {
            return Licensing.LicenseState.GetLicense();
        }

        /// <summary>
        /// Casts license to License2 and passes kind to its iOe member; any other license type
        /// throws InvalidCastException.
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        internal static void ForwardKeyEvent(object license, ActivationKind kind)
        {
            ((License2)license).iOe(kind);
        }

        /// <summary>
        /// Casts license to License2 and passes mode to its wfe member.
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        internal static void ForwardMessage(object license, LicenseMode mode)
        {
            ((License2)license).wfe(mode);
        }

        /// <summary>
        /// Casts license to License2 and passes mode to its iIe member.
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        internal static void ForwardNotice(object license, LicenseMode mode)
        {
            ((License2)license).iIe(mode);
        }
    }
}
