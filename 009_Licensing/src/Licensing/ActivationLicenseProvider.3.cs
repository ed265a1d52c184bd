using System;
using System.Collections;
using System.Collections.Generic;
using System.ComponentModel;
using System.IO;
using System.Management;
using System.Net.NetworkInformation;
using System.Reflection;
using System.Runtime.CompilerServices;
using System.Runtime.InteropServices;
using System.Security.Cryptography;
using System.Text;
using System.Timers;
using Microsoft.Win32;

namespace Licensing
{
    internal partial class ActivationLicenseProvider : LicenseProvider
    {
        private uint bitsRemaining = 1u;

        public ActivationLicenseProvider()
        {
        }

        internal static bool ReturnTrue()
        {
            return true;
        }

        internal static bool ReturnFalse()
        {
            return false;
        }

        /// <summary>
        /// HardwareKey is rebuilt from scratch on every call. ComputeSystemId runs first only so
        /// that SystemKey is refreshed as a side effect; its return value is not used here.
        /// </summary>
        internal static string ComputeHardwareId()
        {
            ComputeSystemId();
            HardwareKey = StringResources.KeyVerifier.ue(2404);
            // KeyPrefix is prepended before DecryptString, so changing the prefix changes every
            // byte taken below, not only the leading characters.
            if (KeyPrefix.Length > 0)
            {
                HardwareKey = KeyPrefix + HardwareKey;
            }
            HardwareKey = DecryptString(HardwareKey);
            // Encoding.Unicode gives two bytes per character, so DecryptString must return at
            // least 8 characters. A shorter result makes array[i] throw IndexOutOfRangeException
            // for i below 16.
            byte[] array = Encoding.Unicode.GetBytes(HardwareKey);
            HardwareKey = "";
            for (int i = 0; i < 16; i++)
            {
                HardwareKey += array[i].ToString(StringResources.KeyVerifier.ue(2488));
            }
            // The prefix and suffix are added before the separators, so the Insert offsets below
            // count their characters too.
            HardwareKey = StringResources.KeyVerifier.ue(2496) + HardwareKey + StringResources.KeyVerifier.ue(2502);
            // Each Insert offset is measured on the string as it is after the earlier inserts. The
            // order 9, 14, 19, 24 therefore fixes the group layout, and changing one offset moves
            // every later separator.
            HardwareKey = HardwareKey.Insert(9, StringResources.KeyVerifier.ue(2508));
            HardwareKey = HardwareKey.Insert(14, StringResources.KeyVerifier.ue(2514));
            HardwareKey = HardwareKey.Insert(19, StringResources.KeyVerifier.ue(2520));
            HardwareKey = HardwareKey.Insert(24, StringResources.KeyVerifier.ue(2526));
            return HardwareKey;
        }

        /// <summary>
        /// Sources are tried in order, and the next one is used only when the previous call throws.
        /// An empty result does not fall through; it still goes on to be formatted.
        /// </summary>
        internal static string ComputeSystemId()
        {
            SystemKey = "";
            try
            {
                SystemKey = GetCombinedWmiIds();
            }
            catch
            {
                try
                {
                    SystemKey = GetAdapterMacFromWmi();
                }
                catch
                {
                    try
                    {
                        SystemKey = GetFirstWmiSerial();
                    }
                    catch
                    {
                        SystemKey = "";
                    }
                }
            }
            // The suffix is appended even when every source failed, so an empty id still yields a
            // full-length key.
            SystemKey += StringResources.KeyVerifier.ue(2532);
            if (KeyPrefix.Length > 0)
            {
                SystemKey = KeyPrefix + SystemKey;
            }
            // The same 16-byte rule as ComputeHardwareId applies: DecryptString must return at
            // least 8 characters here.
            SystemKey = DecryptString(SystemKey);
            byte[] array = Encoding.Unicode.GetBytes(SystemKey);
            SystemKey = "";
            for (int i = 0; i < 16; i++)
            {
                SystemKey += array[i].ToString(StringResources.KeyVerifier.ue(2616));
            }
            SystemKey = StringResources.KeyVerifier.ue(2624) + SystemKey + StringResources.KeyVerifier.ue(2630);
            SystemKey = SystemKey.Insert(9, StringResources.KeyVerifier.ue(2636));
            SystemKey = SystemKey.Insert(14, StringResources.KeyVerifier.ue(2642));
            SystemKey = SystemKey.Insert(19, StringResources.KeyVerifier.ue(2648));
            SystemKey = SystemKey.Insert(24, StringResources.KeyVerifier.ue(2654));
            return SystemKey;
        }

        /// <summary>
        /// A result of 0 covers both a failed open or write and a write of zero bytes. Callers
        /// cannot tell these apart.
        /// </summary>
        internal static uint TrySendToDevice(string devicePath, string fileName, string text)
        {
            uint result;
            try
            {
                result = SendToDevice(text, devicePath, fileName);
            }
            catch
            {
                result = 0u;
            }
            return result;
        }

        /// <summary>
        /// Any failure, including a missing file, comes back as an empty string.
        /// </summary>
        internal static string TryReadDeviceText(string devicePath, string fileName)
        {
            string result;
            try
            {
                result = ReadDeviceText(devicePath, fileName);
            }
            catch
            {
                result = "";
            }
            return result;
        }

        internal static RsaKey LoadRsaKey(string xml)
        {
            RsaKey key = new RsaKey();
            key.FromXmlString(xml);
            return key;
        }

        /// <summary>
        /// A new hash algorithm instance is created by name on every call.
        /// </summary>
        internal static bool VerifySignature(RsaKey key, byte[] data, byte[] signedData)
        {
            return key.Fue(data, HashAlgorithm.Create(StringResources.KeyVerifier.ue(2660)), signedData);
        }

        /// <summary>
        /// The whole file is read into one array whose size is the length at open time, narrowed to
        /// int.
        /// </summary>
        internal static byte[] ReadAllBytes(string path)
        {
            byte[] result;
            using (FileStream fileStream = new FileStream(path, FileMode.Open, FileAccess.Read, FileShare.Read))
            {
                int num = 0;
                long length = fileStream.Length;
                int num2 = (int)length;
                byte[] array = new byte[num2];
                // Stream.Read may return fewer bytes than requested, so reading continues until
                // the requested count is used up.
                while (num2 > 0)
                {
                    int num3 = fileStream.Read(array, num, num2);
                    num += num3;
                    num2 -= num3;
                }
                result = array;
            }
            return result;
        }

        public static void WriteAllBytes(string path, byte[] data)
        {
            // FileMode.Create truncates an existing file. FileShare.Read still lets other readers
            // open it during the write.
            using (FileStream fileStream = new FileStream(path, FileMode.Create, FileAccess.Write, FileShare.Read))
            {
                fileStream.Write(data, 0, data.Length);
            }
        }

        private static string ReadDeviceText(string devicePath, string fileName)
        {
            // The arguments are the Win32 GENERIC_READ, FILE_SHARE_READ and OPEN_EXISTING values,
            // so the file must already exist.
            uint num = CreateFile(devicePath + StringResources.KeyVerifier.ue(2670) + fileName, 2147483648u, 1u, IntPtr.Zero, 3u, 0u, IntPtr.Zero);
            string result;
            // uint.MaxValue is INVALID_HANDLE_VALUE in this 32-bit handle form.
            if (num != uint.MaxValue)
            {
                uint num2 = GetFileSize(num, IntPtr.Zero);
                byte[] array = new byte[num2];
                uint num3 = 0u;
                ReadFile(num, array, num2, ref num3, IntPtr.Zero);
                CloseHandle(num);
                // ASCII decoding maps every byte above 0x7F to '?'.
                result = Encoding.ASCII.GetString(array, 0, array.Length);
            }
            else
            {
                // The exception message carries only the device path, not the file name.
                throw new Exception(devicePath);
            }
            return result;
        }

        private static uint SendToDevice(string text, string devicePath, string fileName)
        {
            // Characters outside ASCII are sent as '?'.
            byte[] bytes = Encoding.ASCII.GetBytes(text);
            uint num = 0u;
            // The arguments are GENERIC_WRITE, FILE_SHARE_WRITE and CREATE_ALWAYS, so an existing
            // file is replaced.
            uint num2 = CreateFile(devicePath + StringResources.KeyVerifier.ue(2676) + fileName, 1073741824u, 2u, IntPtr.Zero, 2u, 0u, IntPtr.Zero);
            bool num3 = WriteFile(num2, bytes, (uint)bytes.Length, ref num, IntPtr.Zero);
            CloseHandle(num2);
            // The handle is closed before the failure is reported, so no path through this method
            // leaves it open.
            if (!num3)
            {
                throw new Win32Exception(Marshal.GetLastWin32Error());
            }
            // Returns the byte count reported by WriteFile.
            return num;
        }

        /// <summary>
        /// The result is cached for the process. The done flag is set even when WMI fails, so a
        /// failed lookup is not retried.
        /// </summary>
        private static string GetFirstWmiSerial()
        {
            if (!firstWmiSerialDone)
            {
                try
                {
                    string text = string.Empty;
                    ManagementClass managementClass = new ManagementClass(StringResources.KeyVerifier.ue(2682));
                    ManagementObjectCollection instances = managementClass.GetInstances();
                    foreach (ManagementObject managementObject in instances)
                    {
                        // Instances whose property is empty or unreadable are skipped, and the
                        // first non-empty value wins.
                        if (text == string.Empty)
                        {
                            try
                            {
                                text = managementObject.Properties[StringResources.KeyVerifier.ue(2716)].Value.ToString();
                                if (text.Length == 0)
                                {
                                    text = string.Empty;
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
                    CachedFirstWmiSerial = text;
                }
                catch
                {
                }
                firstWmiSerialDone = true;
            }
            if (CachedFirstWmiSerial == string.Empty)
            {
                CachedFirstWmiSerial = "";
            }
            return CachedFirstWmiSerial;
        }

        /// <summary>
        /// The done flag is set before the query, so a failing query is not repeated on later
        /// calls.
        /// </summary>
        private static string GetCombinedWmiIds()
        {
            if (!combinedWmiIdsDone)
            {
                combinedWmiIdsDone = true;
                try
                {
                    ManagementObjectCollection managementObjectCollection = GetWmiInstances(StringResources.KeyVerifier.ue(2742));
                    // Each of the three values comes from the first instance where that property
                    // reads without error. The three parts may therefore come from different
                    // instances. Example: "A" + "" + "C" gives "AC", with no separator.
                    CachedCombinedWmiIds = GetFirstPropertyValue(managementObjectCollection, StringResources.KeyVerifier.ue(2776)) + GetFirstPropertyValue(managementObjectCollection, StringResources.KeyVerifier.ue(2794)) + GetFirstPropertyValue(managementObjectCollection, StringResources.KeyVerifier.ue(2822));
                }
                catch
                {
                }
                if (CachedCombinedWmiIds == string.Empty)
                {
                    CachedCombinedWmiIds = "";
                }
            }
            return CachedCombinedWmiIds;
        }

        /// <summary>
        /// Tries GetAdapterAddress first and queries WMI only when it returns an empty string. The
        /// result is cached after the first call.
        /// </summary>
        private static string GetMacFromWmi()
        {
            if (!macFromWmiDone)
            {
                try
                {
                    string text = GetAdapterAddress();
                    if (text.Length == 0)
                    {
                        text = string.Empty;
                        ManagementClass managementClass = new ManagementClass(StringResources.KeyVerifier.ue(2850));
                        ManagementObjectCollection instances = managementClass.GetInstances();
                        foreach (ManagementObject managementObject in instances)
                        {
                            if (!(text == string.Empty))
                            {
                                break;
                            }
                            try
                            {
                                // Instances that fail any of these checks, or throw while being
                                // checked, are skipped. The bool cast throws on a null value, and
                                // that is caught below.
                                if (managementObject[StringResources.KeyVerifier.ue(2920)] != null && (bool)managementObject[StringResources.KeyVerifier.ue(2942)] && managementObject[StringResources.KeyVerifier.ue(2964)] != null && managementObject[StringResources.KeyVerifier.ue(2988)].ToString().Length > 0)
                                {
                                    // The value is upper-cased and the separator removed, so it
                                    // can be compared with the hex form produced by
                                    // GetAdapterAddress.
                                    text = managementObject[StringResources.KeyVerifier.ue(3012)].ToString().ToUpper();
                                    text = text.Replace(StringResources.KeyVerifier.ue(3036), "");
                                }
                            }
                            catch
                            {
                            }
                        }
                    }
                    CachedMacFromWmi = text;
                }
                catch
                {
                }
                macFromWmiDone = true;
            }
            if (CachedMacFromWmi == string.Empty)
            {
                CachedMacFromWmi = "";
            }
            return CachedMacFromWmi;
        }

        /// <summary>
        /// Picks, among adapters that both WMI and NetworkInterface report, the Ethernet one with
        /// the lowest IPv4 interface index. It falls back to GetMacFromWmi when none qualifies or
        /// anything throws.
        /// </summary>
        private static string GetPrimaryMacAddress()
        {
            if (!primaryMacDone)
            {
                try
                {
                    List<string> list = new List<string>();
                    ManagementObjectSearcher managementObjectSearcher = new ManagementObjectSearcher(StringResources.KeyVerifier.ue(3042));
                    foreach (ManagementObject managementObject in managementObjectSearcher.Get())
                    {
                        // Only adapters whose property contains this text are accepted. Their
                        // address, with separators removed, is kept for matching against
                        // PhysicalAddress below.
                        if (managementObject[StringResources.KeyVerifier.ue(3270)].ToString().Contains(StringResources.KeyVerifier.ue(3296)))
                        {
                            string text = managementObject[StringResources.KeyVerifier.ue(3308)].ToString().Replace(StringResources.KeyVerifier.ue(3332), "");
                            list.Add(text);
                        }
                    }
                    string text2 = "";
                    int num = int.MaxValue;
                    foreach (NetworkInterface networkInterface in NetworkInterface.GetAllNetworkInterfaces())
                    {
                        NetworkInterfaceType networkInterfaceType = networkInterface.NetworkInterfaceType;
                        if (networkInterfaceType == NetworkInterfaceType.Ethernet || networkInterfaceType == NetworkInterfaceType.FastEthernetFx || networkInterfaceType == NetworkInterfaceType.FastEthernetT)
                        {
                            if (networkInterface.Supports(NetworkInterfaceComponent.IPv4))
                            {
                                // PhysicalAddress.ToString gives uppercase hex with no separators,
                                // so the WMI values must be in the same form for Contains to
                                // match.
                                string text = networkInterface.GetPhysicalAddress().ToString();
                                if (list.Contains(text))
                                {
                                    IPv4InterfaceProperties iPv4Properties = networkInterface.GetIPProperties().GetIPv4Properties();
                                    if (iPv4Properties != null)
                                    {
                                        // The comparison is strict, so on equal indexes the first
                                        // adapter seen wins.
                                        if (iPv4Properties.Index < num)
                                        {
                                            num = iPv4Properties.Index;
                                            text2 = text;
                                        }
                                    }
                                }
                            }
                        }
                    }
                    string text3 = "";
                    if (text2.Length > 0)
                    {
                        // Splits the hex string into two-character groups joined by the separator.
                        // Example: "001122AABBCC" becomes six groups with five separators. An odd
                        // trailing character is dropped.
                        for (int i = 0; i < text2.Length / 2; i++)
                        {
                            if (i > 0)
                            {
                                text3 += StringResources.KeyVerifier.ue(3338);
                            }
                            text3 += text2.Substring(i * 2, 2);
                        }
                        CachedPrimaryMac = text3;
                    }
                    else
                    {
                        CachedPrimaryMac = GetMacFromWmi();
                    }
                }
                catch
                {
                    CachedPrimaryMac = GetMacFromWmi();
                }
                primaryMacDone = true;
                if (CachedPrimaryMac == string.Empty)
                {
                    CachedPrimaryMac = "";
                }
            }
            return CachedPrimaryMac;
        }

        /// <summary>
        /// Returns ToString of the first instance whose property reads without throwing. A null
        /// value throws, is caught, and moves on to the next instance. An empty-string value still
        /// ends the search.
        /// </summary>
        internal static string GetWmiProperty(string className, string propertyName)
        {
            string text = "";
            try
            {
                ManagementClass managementClass = new ManagementClass(className);
                ManagementObjectCollection instances = managementClass.GetInstances();
                foreach (ManagementObject managementObject in instances)
                {
                    if (text == "")
                    {
                        try
                        {
                            text = managementObject[propertyName].ToString();
                            break;
                        }
                        catch
                        {
                            text = "";
                        }
                    }
                }
            }
            catch
            {
                text = "";
            }
            return text;
        }

        /// <summary>
        /// Same selection rule as GetWmiProperty, applied to a collection the caller already holds.
        /// This lets several properties be read from one query.
        /// </summary>
        internal static string GetFirstPropertyValue(ManagementObjectCollection collection, string propertyName)
        {
            string text = "";
            try
            {
                foreach (ManagementObject managementObject in collection)
                {
                    if (text == "")
                    {
                        try
                        {
                            text = managementObject[propertyName].ToString();
                            break;
                        }
                        catch
                        {
                            text = "";
                        }
                    }
                }
            }
            catch
            {
                text = "";
            }
            return text;
        }

        internal static ManagementObjectCollection GetWmiInstances(string className)
        {
            ManagementClass managementClass = new ManagementClass(className);
            return managementClass.GetInstances();
        }

        /// <summary>
        /// The done flag is set before the query, so a failure is cached as an empty string and not
        /// retried.
        /// </summary>
        private static string GetWmiCompositeId()
        {
            if (!compositeWmiIdDone)
            {
                try
                {
                    compositeWmiIdDone = true;
                    ManagementObjectCollection managementObjectCollection = GetWmiInstances(StringResources.KeyVerifier.ue(3344));
                    // The four values are concatenated with no separator, so different splits of
                    // the same characters give the same id.
                    CachedCompositeWmiId = GetFirstPropertyValue(managementObjectCollection, StringResources.KeyVerifier.ue(3368)) + GetFirstPropertyValue(managementObjectCollection, StringResources.KeyVerifier.ue(3396)) + GetFirstPropertyValue(managementObjectCollection, StringResources.KeyVerifier.ue(3434)) + GetFirstPropertyValue(managementObjectCollection, StringResources.KeyVerifier.ue(3460));
                }
                catch
                {
                    CachedCompositeWmiId = "";
                }
            }
            return CachedCompositeWmiId;
        }

        /// <summary>
        /// The done flag is set first. GetWmiProperty already turns its own failures into an empty
        /// string, which is then cached.
        /// </summary>
        private static string GetSystemUuid()
        {
            if (!systemUuidDone)
            {
                try
                {
                    systemUuidDone = true;
                    CachedSystemUuid = GetWmiProperty(StringResources.KeyVerifier.ue(3478), StringResources.KeyVerifier.ue(3524));
                }
                catch
                {
                    CachedSystemUuid = "";
                }
            }
            return CachedSystemUuid;
        }

        /// <summary>
        /// The first call returns either the value found or an empty string. Later calls return the
        /// cached value.
        /// </summary>
        private static string GetAdapterMacFromWmi()
        {
            if (adapterMacDone)
            {
                return CachedAdapterMac;
            }
            adapterMacDone = true;
            CachedAdapterMac = "";
            try
            {
                ArrayList arrayList = new ArrayList();
                // Collects a key for each adapter that passes the filters from the first query.
                // That list decides the search order.
                ManagementObjectSearcher managementObjectSearcher = new ManagementObjectSearcher(StringResources.KeyVerifier.ue(3552));
                foreach (ManagementObject managementObject in managementObjectSearcher.Get())
                {
                    if (managementObject[StringResources.KeyVerifier.ue(3614)] != null && managementObject[StringResources.KeyVerifier.ue(3634)] != null && managementObject[StringResources.KeyVerifier.ue(3664)].ToString() != StringResources.KeyVerifier.ue(3694) && managementObject[StringResources.KeyVerifier.ue(3704)].ToString() != StringResources.KeyVerifier.ue(3734))
                    {
                        arrayList.Add(managementObject[StringResources.KeyVerifier.ue(3746)].ToString());
                    }
                }
                managementObjectSearcher = new ManagementObjectSearcher(StringResources.KeyVerifier.ue(3766));
                ManagementObjectCollection managementObjectCollection2 = managementObjectSearcher.Get();
                foreach (string text in arrayList)
                {
                    // The second query's results are searched once per collected key, in the order
                    // the keys were collected.
                    foreach (ManagementObject managementObject in managementObjectCollection2)
                    {
                        if (managementObject[StringResources.KeyVerifier.ue(3836)] != null)
                        {
                            if (managementObject[StringResources.KeyVerifier.ue(3846)].ToString() == text)
                            {
                                // Once the matching object has this property, the inner search
                                // stops even if the value is rejected. The next key is then tried.
                                if (managementObject[StringResources.KeyVerifier.ue(3856)] != null)
                                {
                                    object obj2 = managementObject[StringResources.KeyVerifier.ue(3884)];
                                    if (obj2 != null && obj2.ToString() != string.Empty)
                                    {
                                        // Values whose first character equals Convert.ToChar(31)
                                        // are not accepted.
                                        if (obj2.ToString()[0] != Convert.ToChar(31))
                                        {
                                            CachedAdapterMac = obj2.ToString().Trim();
                                            return CachedAdapterMac;
                                        }
                                    }
                                    break;
                                }
                            }
                        }
                    }
                }
            }
            catch
            {
                CachedAdapterMac = "";
            }
            return "";
        }

        /// <summary>
        /// Returns the value for the first adapter, in first-query order, that also appears in the
        /// second query and has a non-blank value. The result is cached after the first call.
        /// </summary>
        private static string GetMacByAdapterIndex()
        {
            if (configMacDone)
            {
                return CachedConfigMac;
            }
            configMacDone = true;
            CachedConfigMac = "";
            try
            {
                ArrayList arrayList = new ArrayList();
                Dictionary<string, string> dictionary = new Dictionary<string, string>();
                ManagementObjectSearcher managementObjectSearcher = new ManagementObjectSearcher(StringResources.KeyVerifier.ue(3912));
                foreach (ManagementObject managementObject in managementObjectSearcher.Get())
                {
                    if (managementObject[StringResources.KeyVerifier.ue(3974)] != null && managementObject[StringResources.KeyVerifier.ue(3994)] != null && managementObject[StringResources.KeyVerifier.ue(4024)].ToString() != StringResources.KeyVerifier.ue(4054) && managementObject[StringResources.KeyVerifier.ue(4064)].ToString() != StringResources.KeyVerifier.ue(4094))
                    {
                        arrayList.Add(managementObject[StringResources.KeyVerifier.ue(4106)].ToString());
                        if (managementObject[StringResources.KeyVerifier.ue(4126)] != null)
                        {
                            if (managementObject[StringResources.KeyVerifier.ue(4154)].ToString().Trim().Length > 0)
                            {
                                // Keys repeated in the first query keep the last value seen. The
                                // value is trimmed and must be non-blank to be stored.
                                dictionary[managementObject[StringResources.KeyVerifier.ue(4182)].ToString()] = managementObject[StringResources.KeyVerifier.ue(4202)].ToString().Trim();
                            }
                        }
                    }
                }
                managementObjectSearcher = new ManagementObjectSearcher(StringResources.KeyVerifier.ue(4230));
                ManagementObjectCollection managementObjectCollection2 = managementObjectSearcher.Get();
                foreach (string text in arrayList)
                {
                    foreach (ManagementObject managementObject in managementObjectCollection2)
                    {
                        if (managementObject[StringResources.KeyVerifier.ue(4300)] != null)
                        {
                            string key = managementObject[StringResources.KeyVerifier.ue(4310)].ToString();
                            if (key == text)
                            {
                                if (dictionary.ContainsKey(key))
                                {
                                    CachedConfigMac = dictionary[key];
                                    return CachedConfigMac;
                                }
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
        /// The done flag is set before the query. A failure is cached as an empty string and never
        /// retried.
        /// </summary>
        private static string GetDiskDeviceId()
        {
            if (!diskDeviceIdDone)
            {
                diskDeviceIdDone = true;
                try
                {
                    string text = string.Empty;
                    ManagementClass managementClass = new ManagementClass(StringResources.KeyVerifier.ue(4320));
                    ManagementObjectCollection instances = managementClass.GetInstances();
                    foreach (ManagementObject managementObject in instances)
                    {
                        try
                        {
                            if (text == string.Empty)
                            {
                                if (managementObject.Properties[StringResources.KeyVerifier.ue(4354)] != null)
                                {
                                    if (managementObject.Properties[StringResources.KeyVerifier.ue(4380)].Value != null)
                                    {
                                        text = managementObject.Properties[StringResources.KeyVerifier.ue(4406)].Value.ToString();
                                        if (text.Length > 0)
                                        {
                                            // A value containing this text is rejected, and the
                                            // search moves on to the next instance.
                                            if (text.IndexOf(StringResources.KeyVerifier.ue(4432)) >= 0)
                                            {
                                                text = "";
                                            }
                                        }
                                        if (managementObject.Properties[StringResources.KeyVerifier.ue(4450)] != null && managementObject.Properties[StringResources.KeyVerifier.ue(4480)].Value != null)
                                        {
                                            // Either of these property values also rejects the
                                            // instance, even when the id text itself was accepted.
                                            if (managementObject.Properties[StringResources.KeyVerifier.ue(4510)].Value.ToString() == StringResources.KeyVerifier.ue(4540))
                                            {
                                                text = "";
                                            }
                                            if (managementObject.Properties[StringResources.KeyVerifier.ue(4550)].Value.ToString() == StringResources.KeyVerifier.ue(4580))
                                            {
                                                text = "";
                                            }
                                        }
                                        if (text.Length == 0)
                                        {
                                            text = string.Empty;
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
                    if (text == string.Empty)
                    {
                        text = "";
                    }
                    CachedDiskDeviceId = text;
                    // Only the last backslash-separated segment is kept. Example: "A\B\C" becomes
                    // "C", and a value with no backslash is kept whole.
                    if (CachedDiskDeviceId.Length > 0)
                    {
                        string[] array = CachedDiskDeviceId.Split(new char[]
                        {
                            '\\'
                        });
                        CachedDiskDeviceId = array[array.Length - 1];
                    }
                }
                catch
                {
                    CachedDiskDeviceId = "";
                }
            }
            return CachedDiskDeviceId;
        }

        /// <summary>
        /// Returns the hex address of the first adapter that GetAdaptersInfo lists. Only that one
        /// adapter is read, and any failure yields an empty string.
        /// </summary>
        internal static string GetAdapterAddress()
        {
            string text = string.Empty;
            try
            {
                // The first call sizes the buffer for a single structure.
                long num = (long)Marshal.SizeOf(typeof(AdapterInfo));
                IntPtr intPtr = Marshal.AllocHGlobal(new IntPtr(num));
                int num2 = GetAdaptersInfo(intPtr, ref num);
                // 111 is ERROR_BUFFER_OVERFLOW. GetAdaptersInfo then writes the required size into
                // num, so the buffer is grown to that size and the call is made once more.
                if (num2 == 111)
                {
                    intPtr = Marshal.ReAllocHGlobal(intPtr, new IntPtr(num));
                    num2 = GetAdaptersInfo(intPtr, ref num);
                }
                if (num2 == 0)
                {
                    IntPtr ptr = intPtr;
                    AdapterInfo adapterInfo = (AdapterInfo)Marshal.PtrToStructure(ptr, typeof(AdapterInfo));
                    // Formats Fle bytes of FSe, each with the resource format string, and
                    // concatenates them with no separator.
                    for (int i = 0; (long)i < (long)((ulong)adapterInfo.Fle); i++)
                    {
                        text += adapterInfo.FSe[i].ToString(StringResources.KeyVerifier.ue(4592));
                    }
                    Marshal.FreeHGlobal(intPtr);
                }
                else
                {
                    Marshal.FreeHGlobal(intPtr);
                }
            }
            catch
            {
            }
            if (text == string.Empty)
            {
                text = "";
            }
            return text;
        }

        /// <summary>
        /// Local clock time, so it can jump when the system clock or daylight saving changes.
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        internal static DateTime GetCurrentTime()
        {
            return DateTime.Now;
        }

        /// <summary>
        /// The wrappers from here on are marked NoInlining, so the JIT never inlines them into
        /// their callers. They take object arguments, and a value of the wrong type throws
        /// InvalidCastException at the cast.
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        internal static void AddTimerElapsed(object timer, object handler)
        {
            ((System.Timers.Timer)timer).Elapsed += (ElapsedEventHandler)handler;
        }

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
        /// SortedList returns null for a missing key rather than throwing.
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        internal static object GetSortedListItem(object list, object key)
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
        /// Compares string values, not references. Two nulls compare equal.
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        internal static bool StringEquals(object left, object right)
        {
            return (string)left == (string)right;
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        internal static object GetManifestResource(object assembly, object name)
        {
            return ((Assembly)assembly).GetManifestResourceStream((string)name);
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        internal static object GetReaderStream(object reader)
        {
            return ((BinaryReader)reader).BaseStream;
        }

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

        [MethodImpl(MethodImplOptions.NoInlining)]
        internal static object ReadBytesFromReader(object reader, int count)
        {
            return ((BinaryReader)reader).ReadBytes(count);
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        internal static object GetFolderPath(Environment.SpecialFolder folder)
        {
            return Environment.GetFolderPath(folder);
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        internal static object ConcatStrings(object first, object second)
        {
            return (string)first + (string)second;
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        internal static bool DirectoryExists(object path)
        {
            return Directory.Exists((string)path);
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        internal static object CreateDirectory(object path)
        {
            return Directory.CreateDirectory((string)path);
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        internal static object GetHardwareId()
        {
            return ComputeHardwareId();
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        internal static bool CheckLicense()
        {
            return IsLicenseBypassed();
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        internal static object OpenRegistrySubKey(object key, object name, bool writable)
        {
            return ((RegistryKey)key).OpenSubKey((string)name, writable);
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        internal static object GetRegistryValue(object key, object name)
        {
            return ((RegistryKey)key).GetValue((string)name);
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        internal static bool VerifyWithProvider(object cipher, object text, object key, object iv)
        {
            return ((AesCipher)cipher).LoadEncrypted((string)text, (byte[])key, (byte[])iv);
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        internal static object ResolveString(object value)
        {
            return StringResources.KeyVerifier.Qe(value);
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        internal static int GetStringLength(object value)
        {
            return ((string)value).Length;
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        internal static bool FileExists(object path)
        {
            return File.Exists((string)path);
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        internal static object GetDirectoryName(object path)
        {
            return Path.GetDirectoryName((string)path);
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        internal static object TryGetDeviceText(object devicePath, object fileName)
        {
            return TryReadDeviceText((string)devicePath, (string)fileName);
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        internal static object ConcatThreeStrings(object first, object second, object third)
        {
            return (string)first + (string)second + (string)third;
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        internal static object GetUnicodeEncoding()
        {
            return Encoding.Unicode;
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        internal static object ReadFileBytes(object path)
        {
            return ReadAllBytes((string)path);
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        internal static object GetEncodingString(object encoding, object bytes)
        {
            return ((Encoding)encoding).GetString((byte[])bytes);
        }

        /// <summary>
        /// Environment.TickCount wraps to negative after about 24.9 days of uptime, so differences
        /// must be computed with wrap in mind.
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        internal static int GetTickCount()
        {
            return Environment.TickCount;
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        internal static object CreateRegistrySubKey(object key, object name)
        {
            return ((RegistryKey)key).CreateSubKey((string)name);
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        internal static object EncryptData(object cipher, object key, object iv)
        {
            return ((AesCipher)cipher).SaveEncrypted((byte[])key, (byte[])iv);
        }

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

        [MethodImpl(MethodImplOptions.NoInlining)]
        internal static uint SendToDeviceBoxed(object devicePath, object fileName, object text)
        {
            return TrySendToDevice((string)devicePath, (string)fileName, (string)text);
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        internal static object GetEncodedBytes(object encoding, object text)
        {
            return ((Encoding)encoding).GetBytes((string)text);
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        internal static void WriteStreamBytes(object stream, object buffer, int offset, int count)
        {
            ((Stream)stream).Write((byte[])buffer, offset, count);
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        internal static void CloseStream(object stream)
        {
            ((Stream)stream).Close();
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        internal static void SetCipherMode(object algorithm, CipherMode mode)
        {
            ((SymmetricAlgorithm)algorithm).Mode = mode;
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        internal static object CreateEncryptorFor(object algorithm, object key, object iv)
        {
            return ((SymmetricAlgorithm)algorithm).CreateEncryptor((byte[])key, (byte[])iv);
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        internal static object GetAsciiEncoding()
        {
            return Encoding.ASCII;
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        internal static object CreateOptions(bool first, bool second, bool third, bool fourth, bool fifth, bool sixth)
        {
            return ComputeFingerprint(first, second, third, fourth, fifth, sixth);
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        internal static void FlushCryptoStream(object stream)
        {
            ((CryptoStream)stream).FlushFinalBlock();
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        internal static object ToByteArray(object stream)
        {
            return ((MemoryStream)stream).ToArray();
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        internal static object ToBase64(object bytes)
        {
            return Convert.ToBase64String((byte[])bytes);
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        internal static object FromBase64(object text)
        {
            return Convert.FromBase64String((string)text);
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        internal static object CreateDecryptorFor(object algorithm, object key, object iv)
        {
            return ((SymmetricAlgorithm)algorithm).CreateDecryptor((byte[])key, (byte[])iv);
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        internal static object GetStringFromBytes(object encoding, object bytes, int index, int count)
        {
            return ((Encoding)encoding).GetString((byte[])bytes, index, count);
        }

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

        [MethodImpl(MethodImplOptions.NoInlining)]
        internal static bool VerifyWithPrimaryKey(object record, object data)
        {
            return ((LicenseRecord)record).VerifyBlob((byte[])data);
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        internal static bool VerifyWithSecondaryKey(object record, object data)
        {
            return ((LicenseRecord)record).LoadState((byte[])data);
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        internal static int ReadInt322(object reader)
        {
            return ((BinaryReader)reader).ReadInt32();
        }

        /// <summary>
        /// Adds the key or replaces an existing value; it never throws for a duplicate key.
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        internal static void SetSortedListItem(object list, object key, object value)
        {
            ((SortedList)list)[key] = value;
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        internal static object GetIdentity()
        {
            return Runtime.LicenseRegistry.GetDefaultLicense();
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        internal static void RegisterSink(object source, Handlers.HandlerInfo handler)
        {
            ((Events.EventSource)source).fm(handler);
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        internal static void SubscribeHandler(object source, Subscriptions.LicenseAction action)
        {
            ((Events.EventSource)source).WAe(action);
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        internal static void UnsubscribeHandler(object source, Subscriptions.LicenseAction action)
        {
            ((Events.EventSource)source).fi(action);
        }
    }
}
