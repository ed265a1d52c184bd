/*
 * Derives a machine-bound license key string from MD5 hashes of hardware identifiers. Each builder
 * walks six components in a fixed order: board, WMI property, MAC address, WMI identifiers, disk
 * serial and BIOS serial. An included component contributes two bytes of the hash of its
 * identifier string. An excluded one contributes two bytes of the hash of the key built so far.
 * Both builders hold CacheLock for the whole build, and they differ only in their MAC and disk
 * sources and in which decoded format and separator strings they use.
 */
using System.ComponentModel;
using System.Security.Cryptography;

namespace App.Licensing2
{
    internal partial class KeyTokenLicenseProvider : LicenseProvider
    {
        /// <summary>
        /// The build order is not the parameter order, because includeBoard is read first. For
        /// example, with only includeBoard true, the key starts with board hash bytes 3 and 11 and
        /// a separator. The WMI step then hashes that prefix and appends its bytes 6 and 7, and so
        /// on through the last step.
        /// </summary>
        internal static string BuildLicenseKey(bool includeWmiProperty, bool includeMacAddress, bool includeWmiIdentifiers, bool includeDiskSerial, bool includeBoard, bool includeBiosSerial)
        {
            // Holding CacheLock serializes this build with any other code that locks on the same
            // object, including the identifier getters called inside.
            lock (CacheLock)
            {
                string key = "";
                // ComputeHash returns 16 bytes, so every index used below (1 to 15) is in range.
                System.Security.Cryptography.MD5 md5 = new MD5CryptoServiceProvider();

                if (includeBoard)
                {
                    // The identifier is hashed as UTF-16 bytes (Encoding.Unicode), so the same
                    // text hashed as UTF-8 would give different bytes.
                    byte[] boardHash = md5.ComputeHash(System.Text.Encoding.Unicode.GetBytes(GetBoardIdentifiers()));
                    // Each byte is formatted with a decoded format string, and the next segment is
                    // appended after it.
                    key = boardHash[3].ToString(Support.StringCodec.Decode(1916));
                    key += boardHash[11].ToString(Support.StringCodec.Decode(1924)) + Support.StringCodec.Decode(1932);
                }
                else
                {
                    // Without the board, the key starts from a fixed decoded string. If every flag
                    // is false, each later fallback hashes only machine-independent text, so the
                    // key is the same on any machine.
                    key = Support.StringCodec.Decode(1938);
                }
                if(includeWmiProperty)
                {
                    byte[] wmiHash = md5.ComputeHash(System.Text.Encoding.Unicode.GetBytes(GetWmiProperty()));
                    key += wmiHash[3].ToString(Support.StringCodec.Decode(1952));
                    key += wmiHash[11].ToString(Support.StringCodec.Decode(1960)) + Support.StringCodec.Decode(1968);
                }
                else
                {
                    // This fallback hashes the whole key built so far. Reordering or changing an
                    // earlier step therefore changes every fallback segment after it.
                    byte[] keyHash = md5.ComputeHash(System.Text.Encoding.Unicode.GetBytes(key));
                    key += keyHash[6].ToString(Support.StringCodec.Decode(1974));
                    key += keyHash[7].ToString(Support.StringCodec.Decode(1982)) + Support.StringCodec.Decode(1990);
                }
                if(includeMacAddress)
                {
                    // The MAC address comes from GetPhysicalMacAddress here, while the alternate
                    // builder uses GetNetworkMacAddress.
                    byte[] macHash = md5.ComputeHash(System.Text.Encoding.Unicode.GetBytes(GetPhysicalMacAddress()));
                    key += macHash[3].ToString(Support.StringCodec.Decode(1996));
                    key += macHash[11].ToString(Support.StringCodec.Decode(2004)) + Support.StringCodec.Decode(2012);
                }
                else
                {
                    // Byte index pairs differ per step (6/7, 15/7, 2/14, 1/9, 6/8). Changing any
                    // pair alters keys for every flag combination that takes this branch.
                    byte[] keyHash = md5.ComputeHash(System.Text.Encoding.Unicode.GetBytes(key));
                    key += keyHash[15].ToString(Support.StringCodec.Decode(2018));
                    key += keyHash[7].ToString(Support.StringCodec.Decode(2026)) + Support.StringCodec.Decode(2034);
                }
                if(includeWmiIdentifiers)
                {
                    byte[] identifiersHash = md5.ComputeHash(System.Text.Encoding.Unicode.GetBytes(GetWmiIdentifiers()));
                    key += identifiersHash[3].ToString(Support.StringCodec.Decode(2040));
                    key += identifiersHash[11].ToString(Support.StringCodec.Decode(2048)) + Support.StringCodec.Decode(2056);
                }
                else
                {
                    byte[] keyHash = md5.ComputeHash(System.Text.Encoding.Unicode.GetBytes(key));
                    key += keyHash[2].ToString(Support.StringCodec.Decode(2062));
                    key += keyHash[14].ToString(Support.StringCodec.Decode(2070)) + Support.StringCodec.Decode(2078);
                }
                if(includeDiskSerial)
                {
                    // This builder hashes GetDiskSerial, while the alternate builder hashes
                    // GetDiskSerialMap.
                    byte[] diskHash = md5.ComputeHash(System.Text.Encoding.Unicode.GetBytes(GetDiskSerial()));
                    key += diskHash[3].ToString(Support.StringCodec.Decode(2084));
                    key += diskHash[11].ToString(Support.StringCodec.Decode(2092)) + Support.StringCodec.Decode(2100);
                }
                else
                {
                    byte[] keyHash = md5.ComputeHash(System.Text.Encoding.Unicode.GetBytes(key));
                    key += keyHash[1].ToString(Support.StringCodec.Decode(2106));
                    key += keyHash[9].ToString(Support.StringCodec.Decode(2114)) + Support.StringCodec.Decode(2122);
                }
                if(includeBiosSerial)
                {
                    byte[] biosHash = md5.ComputeHash(System.Text.Encoding.Unicode.GetBytes(GetBiosSerial()));
                    // The BIOS step is the last one, so it appends no trailing separator.
                    key += biosHash[3].ToString(Support.StringCodec.Decode(2128));
                    key += biosHash[11].ToString(Support.StringCodec.Decode(2136));
                }
                else
                {
                    byte[] keyHash = md5.ComputeHash(System.Text.Encoding.Unicode.GetBytes(key));
                    key += keyHash[6].ToString(Support.StringCodec.Decode(2144));
                    key += keyHash[8].ToString(Support.StringCodec.Decode(2152));
                }
                // The result depends only on the six flags, the identifier strings and the decoded
                // strings. Two calls with equal inputs return equal keys.
                return key;
            }
        }

        /// <summary>
        /// Follows the same six-step chain and byte indices as BuildLicenseKey. It reads the MAC
        /// from GetNetworkMacAddress and the disk value from GetDiskSerialMap, and takes its format
        /// and separator strings from a separate range of decoded entries. Its keys may therefore
        /// differ from BuildLicenseKey's even for the same flags.
        /// </summary>
        internal static string BuildLicenseKeyAlternate(bool includeWmiProperty, bool includeMacAddress, bool includeWmiIdentifiers, bool includeDiskSerial, bool includeBoard, bool includeBiosSerial)
        {
            // The whole build runs under the same CacheLock as BuildLicenseKey, so the two
            // builders never interleave.
            lock (CacheLock)
            {
                string key = "";
                System.Security.Cryptography.MD5 md5 = new MD5CryptoServiceProvider();

                if (includeBoard)
                {
                    byte[] boardHash = md5.ComputeHash(System.Text.Encoding.Unicode.GetBytes(GetBoardIdentifiers()));
                    key = boardHash[3].ToString(Support.StringCodec.Decode(2160));
                    key += boardHash[11].ToString(Support.StringCodec.Decode(2168)) + Support.StringCodec.Decode(2176);
                }
                else
                {
                    // This is the fixed starting text used when the board is excluded. The
                    // fallbacks that follow hash it in the same way as in BuildLicenseKey.
                    key = Support.StringCodec.Decode(2182);
                }
                if(includeWmiProperty)
                {
                    byte[] wmiHash = md5.ComputeHash(System.Text.Encoding.Unicode.GetBytes(GetWmiProperty()));
                    key += wmiHash[3].ToString(Support.StringCodec.Decode(2196));
                    key += wmiHash[11].ToString(Support.StringCodec.Decode(2204)) + Support.StringCodec.Decode(2212);
                }
                else
                {
                    // The fallback hashes the current key, so this segment depends on the board
                    // step or the starting text above.
                    byte[] keyHash = md5.ComputeHash(System.Text.Encoding.Unicode.GetBytes(key));
                    key += keyHash[6].ToString(Support.StringCodec.Decode(2218));
                    key += keyHash[7].ToString(Support.StringCodec.Decode(2226)) + Support.StringCodec.Decode(2234);
                }
                if(includeMacAddress)
                {
                    // Here the MAC source is GetNetworkMacAddress, not the physical-address getter
                    // used by BuildLicenseKey.
                    byte[] macHash = md5.ComputeHash(System.Text.Encoding.Unicode.GetBytes(GetNetworkMacAddress()));
                    key += macHash[3].ToString(Support.StringCodec.Decode(2240));
                    key += macHash[11].ToString(Support.StringCodec.Decode(2248)) + Support.StringCodec.Decode(2256);
                }
                else
                {
                    byte[] keyHash = md5.ComputeHash(System.Text.Encoding.Unicode.GetBytes(key));
                    key += keyHash[15].ToString(Support.StringCodec.Decode(2262));
                    key += keyHash[7].ToString(Support.StringCodec.Decode(2270)) + Support.StringCodec.Decode(2278);
                }
                if(includeWmiIdentifiers)
                {
                    byte[] identifiersHash = md5.ComputeHash(System.Text.Encoding.Unicode.GetBytes(GetWmiIdentifiers()));
                    key += identifiersHash[3].ToString(Support.StringCodec.Decode(2284));
                    key += identifiersHash[11].ToString(Support.StringCodec.Decode(2292)) + Support.StringCodec.Decode(2300);
                }
                else
                {
                    byte[] keyHash = md5.ComputeHash(System.Text.Encoding.Unicode.GetBytes(key));
                    key += keyHash[2].ToString(Support.StringCodec.Decode(2306));
                    key += keyHash[14].ToString(Support.StringCodec.Decode(2314)) + Support.StringCodec.Decode(2322);
                }
                if(includeDiskSerial)
                {
                    // Here the disk value is GetDiskSerialMap rather than GetDiskSerial.
                    byte[] diskHash = md5.ComputeHash(System.Text.Encoding.Unicode.GetBytes(GetDiskSerialMap()));
                    key += diskHash[3].ToString(Support.StringCodec.Decode(2328));
                    key += diskHash[11].ToString(Support.StringCodec.Decode(2336)) + Support.StringCodec.Decode(2344);
                }
                else
                {
                    // Taking bytes 1 and 9 of the prefix hash keeps this segment tied to all
                    // earlier steps.
                    byte[] keyHash = md5.ComputeHash(System.Text.Encoding.Unicode.GetBytes(key));
                    key += keyHash[1].ToString(Support.StringCodec.Decode(2350));
                    key += keyHash[9].ToString(Support.StringCodec.Decode(2358)) + Support.StringCodec.Decode(2366);
                }
                if(includeBiosSerial)
                {
                    byte[] biosHash = md5.ComputeHash(System.Text.Encoding.Unicode.GetBytes(GetBiosSerial()));
                    key += biosHash[3].ToString(Support.StringCodec.Decode(2372));
                    key += biosHash[11].ToString(Support.StringCodec.Decode(2380));
                }
                else
                {
                    // The last fallback still hashes the full prefix, so even with the BIOS
                    // excluded the final two bytes depend on every earlier step.
                    byte[] keyHash = md5.ComputeHash(System.Text.Encoding.Unicode.GetBytes(key));
                    key += keyHash[6].ToString(Support.StringCodec.Decode(2388));
                    key += keyHash[8].ToString(Support.StringCodec.Decode(2396));
                }
                return key;
            }
        }
    }
}
