/*
 * Builds machine-bound licence strings from hardware identifiers, which it gets from WMI queries,
 * the framework's network interface list and the IP helper GetAdaptersInfo call. Each hardware
 * getter keeps its result in a static flag and value pair: the first call sets the flag, and later
 * calls return the stored value. BuildLicenseKey first calls BuildMachineCode to refresh the
 * static LicenseServer field, then fills ProductName. Both methods reduce a string to 16 formatted
 * bytes and insert separators. The rest is native and managed file I/O, an RSA signature check,
 * and many non-inlined wrappers that cast object arguments to framework types.
 */
using Microsoft.Win32;
using System;
using System.Security.Cryptography;
using System.Reflection;
using System.IO;
using System.Text;
using System.Timers;
using System.Drawing.Imaging;
using System.Web.Services;
using System.ComponentModel;
using System.Management;
using System.Net.NetworkInformation;
using System.Collections;
using System.Collections.Generic;
using System.Runtime.InteropServices;
using System.ComponentModel.Design;

namespace Licensing
{
    internal partial class DecryptingLicenseProvider : LicenseProvider
    {
        private uint licenseVersion = 1;

        /// <summary>
        /// Fills ProductName from the LicenseChecker.ffe(2404) string, prefixed by MachineId when
        /// that is non-empty and passed through DecryptString. Only the first 16 bytes of its
        /// UTF-16 form are kept, each formatted with LicenseChecker.ffe(2488), then wrapped and
        /// split by inserted separators. Since UTF-16 uses two bytes per character, the decrypted
        /// text must be at least 8 characters long, or the loop throws IndexOutOfRangeException.
        /// </summary>
        internal static string BuildLicenseKey() {
            // The return value is discarded. The call matters only because it sets the static
            // LicenseServer field, so the machine code is current whenever a key is built.
            BuildMachineCode();
            ProductName = global::LicenseGuard.LicenseChecker.ffe( 2404);
            if ( MachineId.Length > 0)
                ProductName = MachineId + ProductName;
            ProductName = DecryptString( ProductName);
            // The bytes are taken before the next line overwrites ProductName, which is reused as
            // the accumulator for the formatted key. For plain ASCII text every second UTF-16 byte
            // is zero, so 16 bytes cover 8 characters; "AB" gives 0x41, 0x00, 0x42, 0x00.
            byte[] keyBytes = System.Text.Encoding.Unicode.GetBytes( ProductName);
            ProductName = global::LicenseGuard.LicenseChecker.ffe( 2664);

            // The count is fixed at 16 whatever the length of keyBytes. The format string decides
            // how wide each byte becomes, and so decides the key length.
            for ( int ii = 0; ii < 16; ii++)
                ProductName += keyBytes[ ii].ToString(  global::LicenseGuard.LicenseChecker.ffe( 2488));

            ProductName = global::LicenseGuard.LicenseChecker.ffe( 2496) + ProductName + global::LicenseGuard.LicenseChecker.ffe( 2502);
            // The four inserts run in order on the string as already lengthened, so each index
            // counts the characters added by earlier inserts. Reordering them or changing one
            // index shifts every later group. With one-character separators, positions 9, 14, 19
            // and 24 would leave four original characters between each pair of separators.
            ProductName = ProductName.Insert( 9, global::LicenseGuard.LicenseChecker.ffe( 2508));
            ProductName = ProductName.Insert( 14, global::LicenseGuard.LicenseChecker.ffe( 2514));
            ProductName = ProductName.Insert( 19, global::LicenseGuard.LicenseChecker.ffe( 2520));
            ProductName = ProductName.Insert( 24, global::LicenseGuard.LicenseChecker.ffe( 2526));
            return ProductName;
        }

        /// <summary>
        /// Builds the machine code into the static LicenseServer field and returns it. The raw
        /// identifier comes from the first source in the chain that does not throw. It then gets
        /// the LicenseChecker.ffe(2532) suffix and the optional MachineId prefix and goes through
        /// DecryptString. Finally it is reduced to 16 formatted bytes with four inserted
        /// separators, the same shape BuildLicenseKey uses but with its own format and separator
        /// strings.
        /// </summary>
        internal static string BuildMachineCode() {
            // machine ID
            LicenseServer = global::LicenseGuard.LicenseChecker.ffe( 2668);
            // Each nested try moves to the next source only when the previous call throws. The
            // getters catch their own WMI failures and return cached or fallback text, so the
            // later sources and the final constant are reached only by exceptions that escape
            // them.
            try {
                LicenseServer = GetSystemProductId();
            } catch {
                try {
                    LicenseServer = GetVolumeSerialId();
                } catch {
                    try {
                        LicenseServer = ReadWmiFallbackId();
                    } catch {
                        LicenseServer = global::LicenseGuard.LicenseChecker.ffe( 2674);
                    }
                }
            }
            // The suffix is appended before MachineId is prefixed, so MachineId ends up at the
            // front of the whole string.
            LicenseServer += global::LicenseGuard.LicenseChecker.ffe( 2532);

            if ( MachineId.Length > 0)
                LicenseServer = MachineId + LicenseServer;
            LicenseServer = DecryptString( LicenseServer);

            // The same 16-byte rule as in BuildLicenseKey applies: the decrypted string needs at
            // least 8 characters, or the loop below throws, and nothing here catches that
            // exception.
            byte[] codeBytes = System.Text.Encoding.Unicode.GetBytes( LicenseServer);
            LicenseServer = global::LicenseGuard.LicenseChecker.ffe( 2798);
            for ( int ii = 0; ii < 16; ii++)
                LicenseServer += codeBytes[ ii].ToString(  global::LicenseGuard.LicenseChecker.ffe( 2616));

            // Positions 9, 14, 19 and 24 are applied in sequence on the growing string, as in
            // BuildLicenseKey, so their order must be kept.
            LicenseServer = global::LicenseGuard.LicenseChecker.ffe( 2624) + LicenseServer + global::LicenseGuard.LicenseChecker.ffe( 2630);
            LicenseServer = LicenseServer.Insert( 9, global::LicenseGuard.LicenseChecker.ffe( 2636));
            LicenseServer = LicenseServer.Insert( 14, global::LicenseGuard.LicenseChecker.ffe( 2642));
            LicenseServer = LicenseServer.Insert( 19, global::LicenseGuard.LicenseChecker.ffe( 2648));
            LicenseServer = LicenseServer.Insert( 24, global::LicenseGuard.LicenseChecker.ffe( 2654));
            return LicenseServer;
        }

        /// <summary>
        /// Writes data through HashWithNativeDevice and returns the byte count the write reported,
        /// not a hash of the data. Any exception, including the Win32Exception for a failed write,
        /// becomes 0, so callers cannot tell a failure from an empty write.
        /// </summary>
        internal static uint GetNumericId(string path,string name,string data) {
            try {
                return HashWithNativeDevice(data, path, name);
            } catch {
                return 0;
            }
        }

        /// <summary>
        /// Returns the text read by ReadNativeString. If the handle cannot be opened or any other
        /// step throws, it returns the LicenseChecker.ffe(2614) string instead.
        /// </summary>
        internal static string GetFirmwareText(string path,string rname) {
            try {
                return ReadNativeString( path, rname);
            } catch {
                return global::LicenseGuard.LicenseChecker.ffe( 2614);
            }
        }

        /// <summary>
        /// Creates a PaddedRsa and loads its key from the given XML. Malformed XML throws out of
        /// this method, since nothing here catches it.
        /// </summary>
        internal static PaddedRsa LoadRsaKey(string keyXml) { // RSA
            PaddedRsa key = new PaddedRsa();
            key.FromXmlString( keyXml);
            return key;
        }

        /// <summary>
        /// The hash algorithm is chosen by passing the LicenseChecker.ffe(2660) name to
        /// HashAlgorithm.Create, so the signer must have hashed with that same algorithm.
        /// VerifyData returns false when data and signature do not match.
        /// </summary>
        internal static bool VerifySignature( PaddedRsa rsa, byte[] data, byte[] signature) {
            return rsa.VerifyData(data, System.Security.Cryptography.HashAlgorithm.Create(global::LicenseGuard.LicenseChecker.ffe( 2660) ), signature);
        }
        
        /// <summary>
        /// Reads a whole file into memory; FileShare.Read lets other readers keep it open
        /// meanwhile. The length is cast to int, so files larger than int.MaxValue bytes get a
        /// wrong buffer size.
        /// </summary>
        internal static byte[] ReadFileBytesShared(string fileName) {
            byte[] bb;
            using ( FileStream fs = new FileStream( fileName, FileMode.Open, FileAccess.Read, FileShare.Read)) {
                int l = 0;
                long l2 = fs.Length;
                int l3 = ( int)l2;
                bb = new byte[ l3];
                // Read may return fewer bytes than asked for, so the loop advances the offset l
                // and shrinks the remaining count l3 until the buffer is full. For example, a
                // 10000-byte file read as 4096, 4096 and 1808 bytes ends with l = 10000 and l3 =
                // 0.
                while( l3 > 0) {
                    int i = fs.Read( bb, l, l3);
                    l += i;
                    l3 = l3 - i;
                }
            }
            return bb;
        }
        
        /// <summary>
        /// FileMode.Create replaces any existing contents, and FileShare.Read lets readers open the
        /// file during the write. The whole array is written in one call, and the using block
        /// closes the stream.
        /// </summary>
        public static void WriteFileBytes( string fileName, byte[] data) {
            using ( FileStream fs = new FileStream( fileName, FileMode.Create, FileAccess.Write, FileShare.Read)) {
                fs.Write( data, 0, data.Length);
            }
        }

        /// <summary>
        /// Opens path, the LicenseChecker.ffe(2670) text and rname joined together, through
        /// CreateFile. It uses share mode 1 (share read) and creation disposition 3 (open
        /// existing), so a missing target makes the call fail rather than creating it.
        /// </summary>
        private static string ReadNativeString( string path, string rname) {
            uint handle = CreateFile( path + global::LicenseGuard.LicenseChecker.ffe( 2670)+rname, BitFlagSign, 1, IntPtr.Zero, 3,0,IntPtr.Zero);
            // uint.MaxValue is the 32-bit form of INVALID_HANDLE_VALUE, which CreateFile returns
            // on failure. On that path an Exception carrying only the path is thrown, and
            // GetFirmwareText catches it.
            if ( handle != uint.MaxValue) {
                uint size = GetFileSize( handle, IntPtr.Zero);
                byte[] buffer = new byte[( long)size];
                uint bytesRead = 0;
                // The bytesRead count is not checked: the whole buffer, sized from GetFileSize, is
                // decoded as ASCII, so bytes above 127 become '?'. The handle is closed before
                // decoding.
                ReadFile( handle, buffer, size, ref bytesRead, IntPtr.Zero);
                CloseHandle( handle);
                return System.Text.Encoding.ASCII.GetString( buffer, 0, buffer.Length);
            } else {
                throw new Exception( path);
            }
        }

        /// <summary>
        /// Writes the ASCII bytes of data to path, the LicenseChecker.ffe(2676) text and name
        /// joined together. The target is opened with share mode 2 (share write) and creation
        /// disposition 2 (create always), so existing content is replaced. The method returns the
        /// byte count WriteFile reported.
        /// </summary>
        private static uint HashWithNativeDevice( string data,string path,string name) {
            byte[] dataBytes = System.Text.Encoding.ASCII.GetBytes(data);
            uint written = 0;
            uint handle = CreateFile( path+ global::LicenseGuard.LicenseChecker.ffe( 2676)+name, BitFlagHigh, 2, IntPtr.Zero, 2,0,IntPtr.Zero);
            bool success = WriteFile( handle, dataBytes, ( uint)dataBytes.Length, ref written, IntPtr.Zero);
            // The handle is closed before the result is checked, so it is released on both paths.
            // A failed write then throws Win32Exception with the last Win32 error code.
            CloseHandle( handle);
            if ( !success)
                throw new Win32Exception( Marshal.GetLastWin32Error());
            return written;
        }
        
        /// <summary>
        /// Returns a cached identifier read from WMI instances of the class named by
        /// LicenseChecker.ffe(2682). The first call sets hostNameSet even when the query throws, so
        /// later calls do not query again while the flag stays set.
        /// </summary>
        private static string ReadWmiFallbackId() {
            if ( !hostNameSet) {
                try {
                    string id = string.Empty;
                    
                    ManagementClass cls = new ManagementClass( global::LicenseGuard.LicenseChecker.ffe( 2682));
                    ManagementObjectCollection moc = cls.GetInstances();
                    // Takes the property from the first instance where it is readable and
                    // non-empty, and the break stops the scan there. An instance whose property is
                    // missing or null throws inside the inner try and is skipped.
                    foreach ( ManagementObject mo in moc) {
                        if ( id == string.Empty) {
                            try {
                                id = mo.Properties[ global::LicenseGuard.LicenseChecker.ffe( 2716)].Value.ToString();
                                if ( id.Length == 0)
                                    id = string.Empty;
                                else {
                                    break;
                                }
                            } catch {
                            }
                        }
                    }
                    hostName = id;
                } catch {
                }
                hostNameSet = true;
            }
            // An empty result is replaced by the LicenseChecker.ffe(2942) string and stored in
            // hostName, so the fallback is cached as well.
            if ( hostName == string.Empty)
                hostName = global::LicenseGuard.LicenseChecker.ffe( 2942);
            return hostName;
        }


        /// <summary>
        /// Returns three property values from the first instance of the WMI class named by
        /// LicenseChecker.ffe(2742), joined together and cached in userName. userNameSet is set
        /// before the query, so a failure is not retried on the next call.
        /// </summary>
        private static string GetSystemProductId() {
            if (!userNameSet) {
                userNameSet = true;
                try {
                    ManagementObjectCollection mbsList = QueryWmiInstances(global::LicenseGuard.LicenseChecker.ffe( 2742));
                    // Each GetFirstPropertyValue call enumerates the same collection again and
                    // reads its first instance. A property that cannot be read adds that method's
                    // fallback text instead of failing the whole concatenation.
                    userName = GetFirstPropertyValue( mbsList,  global::LicenseGuard.LicenseChecker.ffe( 2776)) + GetFirstPropertyValue( mbsList,  global::LicenseGuard.LicenseChecker.ffe( 2794)) + GetFirstPropertyValue( mbsList,  global::LicenseGuard.LicenseChecker.ffe( 2822));
                } catch {
                }
                // This runs only on the first call: an empty concatenation becomes the
                // LicenseChecker.ffe(3068) string and is cached.
                if ( userName == string.Empty)
                    userName = global::LicenseGuard.LicenseChecker.ffe( 3068);
            }
            return userName;
        }

        /// <summary>
        /// Returns a cached identifier. It uses the value from GetFirmwareUuid and scans WMI
        /// instances of the class named by LicenseChecker.ffe(2850) only when that value is an
        /// empty string. serialNumberSet is set after the attempt, whether or not it threw.
        /// </summary>
        private static string GetSystemUuid() {
            if ( !serialNumberSet) {
                try {
                    string id = GetFirmwareUuid();
                    if ( id.Length == 0) {
                        id = string.Empty;
                        ManagementClass mgmt = new ManagementClass(global::LicenseGuard.LicenseChecker.ffe( 2850));
                        ManagementObjectCollection objCol = mgmt.GetInstances();
                        // The check at the top of the loop stops at the first instance that
                        // produced an id. The condition reads several properties; a missing
                        // property or a non-bool value throws inside the inner try, and that
                        // instance is skipped.
                        foreach ( ManagementObject strt in objCol) {
                            if ( id != string.Empty) {
                                break;
                            }
                            try {
                                if ( strt[ global::LicenseGuard.LicenseChecker.ffe( 2920)] != null && ( bool)strt[ global::LicenseGuard.LicenseChecker.ffe( 2942)] && strt[ global::LicenseGuard.LicenseChecker.ffe( 2964)] != null && strt[ global::LicenseGuard.LicenseChecker.ffe( 2988)].ToString().Length > 0) {
                                    // The accepted value is upper-cased, and every occurrence of
                                    // the LicenseChecker.ffe(3036) text is removed.
                                    id = strt[ global::LicenseGuard.LicenseChecker.ffe( 3012)].ToString().ToUpper();
                                    id = id.Replace( global::LicenseGuard.LicenseChecker.ffe( 3036), "");
                                }
                            } catch {
                            }
                        }
                    }
                    serialNumber = id;
                } catch {
                }
                serialNumberSet = true;
            }
            // An empty result, including a scan that found nothing, becomes the
            // LicenseChecker.ffe(3508) string and is cached in serialNumber.
            if ( serialNumber == string.Empty)
                serialNumber = global::LicenseGuard.LicenseChecker.ffe( 3508);
            return serialNumber;
        }        
        
        /// <summary>
        /// Returns a cached adapter address. The WMI query LicenseChecker.ffe(3042) supplies a list
        /// of candidate addresses, which is then matched against the framework's network interface
        /// list. The chosen address is rewritten as byte pairs joined by a separator. If nothing
        /// matches or anything throws, the value comes from GetSystemUuid instead.
        /// </summary>
        private static string GetMacAddress() {
            if ( !organizationSet) {
                try {
									List<string> adapterMacs = new List<string>();
                    ManagementObjectSearcher searcher = new ManagementObjectSearcher(global::LicenseGuard.LicenseChecker.ffe( 3042));
                    foreach ( ManagementObject queryObj in searcher.Get()) {
                        // Only objects whose LicenseChecker.ffe(3270) property contains the
                        // LicenseChecker.ffe(3296) text are kept. Each address is stored with the
                        // LicenseChecker.ffe(3332) text removed. It is later compared with
                        // PhysicalAddress.ToString output, which is hex digits with no separators.
                        if ( queryObj[ global::LicenseGuard.LicenseChecker.ffe( 3270)].ToString().Contains( global::LicenseGuard.LicenseChecker.ffe( 3296))) {
                            string macAddress = queryObj[ global::LicenseGuard.LicenseChecker.ffe( 3308)].ToString().Replace( global::LicenseGuard.LicenseChecker.ffe( 3332), "");
                            adapterMacs.Add(macAddress);
                        }
                    }
									
                    string matchMac = "";
									int matchInterfaceIndex = int.MaxValue;
									// Only Ethernet, FastEthernetFx and FastEthernetT interfaces
									// that support IPv4 and whose address is in the WMI list
									// count. Among these, the one with the lowest IPv4 interface
									// index wins; matches with indexes 12 and 7 pick index 7.
									foreach ( NetworkInterface hardwareInterface in NetworkInterface.GetAllNetworkInterfaces()) {
											if( hardwareInterface.NetworkInterfaceType == NetworkInterfaceType.Ethernet || hardwareInterface.NetworkInterfaceType == NetworkInterfaceType.FastEthernetFx || hardwareInterface.NetworkInterfaceType == NetworkInterfaceType.FastEthernetT) {
											if( hardwareInterface.Supports( NetworkInterfaceComponent.IPv4)) {
												string macAddress = hardwareInterface.GetPhysicalAddress().ToString();
												if( adapterMacs.Contains( macAddress)) {
													IPv4InterfaceProperties iPv4Properties = hardwareInterface.GetIPProperties().GetIPv4Properties();
													// GetIPv4Properties can return null for an interface
													// without IPv4 settings, and such an interface is
													// skipped rather than throwing.
													if( iPv4Properties != null && iPv4Properties.Index < matchInterfaceIndex) {
														matchInterfaceIndex = iPv4Properties.Index;
														matchMac = macAddress;
													}
												}
											}
										}
									}

									// Splits the hex string into two-character groups joined by
									// the LicenseChecker.ffe(3338) text. "001A2B3C4D5E" (12
									// characters) gives six groups: "00", "1A", "2B", "3C", "4D"
									// and "5E". The integer division drops any odd trailing
									// character.
									string formattedMac = "";
									if( matchMac.Length > 0) {
									 	for ( int index = 0; index < matchMac.Length / 2; index++) {
									 		if ( index > 0)
									 			formattedMac += global::LicenseGuard.LicenseChecker.ffe( 3338);
									 		formattedMac += matchMac.Substring( index * 2, 2);
									 	}
                        organization = formattedMac;
									} else
                        organization = GetSystemUuid();
                } catch {
                    // Any exception in the WMI or network code falls back to GetSystemUuid, which
                    // has its own cache and fallback.
                    organization = GetSystemUuid();
                }
                // The flag is set after the try, so both a found address and a fallback are
                // cached. An empty result becomes the LicenseChecker.ffe(3840) string.
                organizationSet = true;
                if ( organization == string.Empty)
                    organization = global::LicenseGuard.LicenseChecker.ffe( 3840);
            }
            return organization;
        }

        /// <summary>
        /// Reads one property from instances of a WMI class. value starts as
        /// LicenseChecker.ffe(2788), and a read is tried only while value equals
        /// LicenseChecker.ffe(3764). A successful read breaks out; a failed read stores
        /// LicenseChecker.ffe(3770) and moves to the next instance; any other value ends the loop.
        /// If the class cannot be created or enumerated, the result is LicenseChecker.ffe(3776).
        /// </summary>
        internal static string GetWmiProperty( string className, string propertyName) { // management instance query
            string value = global::LicenseGuard.LicenseChecker.ffe( 2788);
            try {
                ManagementClass mvc = new ManagementClass( className);
                ManagementObjectCollection instances = mvc.GetInstances();
                foreach ( ManagementObject instance in instances) {
                    if ( value == global::LicenseGuard.LicenseChecker.ffe( 3764)) {
                        try {
                            // A missing property or a null value throws here when ToString is
                            // called, which sends control to the catch below instead of returning
                            // null.
                            value = instance[ propertyName].ToString();
                            break;
                        } catch {
                            value = global::LicenseGuard.LicenseChecker.ffe( 3770);
                        }
                    } else
                        break;
                }
            } catch {
                value = global::LicenseGuard.LicenseChecker.ffe( 3776);
            }
            return value;
        }

        /// <summary>
        /// Follows the same pattern as GetWmiProperty, but over a collection the caller already
        /// fetched. value starts as LicenseChecker.ffe(2806), and parameter is read while value
        /// equals LicenseChecker.ffe(3896). A failed read stores LicenseChecker.ffe(3914), and a
        /// failed enumeration stores LicenseChecker.ffe(3942). The caller's collection is
        /// enumerated afresh on each call.
        /// </summary>
        internal static string GetFirstPropertyValue( ManagementObjectCollection moc,string parameter) {
            // management instance query
            string value = global::LicenseGuard.LicenseChecker.ffe( 2806);
            try {
                foreach ( ManagementObject mo in moc) {
                    if ( value == global::LicenseGuard.LicenseChecker.ffe( 3896)) {
                        try {
                            value = mo[parameter].ToString();
                            break;
                        } catch {
                            value = global::LicenseGuard.LicenseChecker.ffe( 3914);
                        }
                    } else
                        break;
                }
            } catch {
                value = global::LicenseGuard.LicenseChecker.ffe( 3942);
            }
            return value;
        }
		
        /// <summary>
        /// Nothing here catches, so a bad class name or a WMI failure propagates.
        /// GetSystemProductId and GetProcessorIdentity call this inside a try.
        /// </summary>
        internal static ManagementObjectCollection QueryWmiInstances( string classType) {
            // management instance query
            ManagementClass mc = new ManagementClass( classType);
            return mc.GetInstances();
        }

        /// <summary>
        /// Joins four property values from the first instance of the WMI class named by
        /// LicenseChecker.ffe(3344) and caches them in email. emailSet is set inside the try before
        /// the query, so the result, or the LicenseChecker.ffe(4148) fallback on an exception, is
        /// computed once.
        /// </summary>
        private static string GetProcessorIdentity() {
            if ( !emailSet) {
                try {

                    emailSet = true;
                    ManagementObjectCollection mbsList = QueryWmiInstances(global::LicenseGuard.LicenseChecker.ffe( 3344));
                    email = GetFirstPropertyValue( mbsList,  global::LicenseGuard.LicenseChecker.ffe( 3368)) + GetFirstPropertyValue( mbsList,  global::LicenseGuard.LicenseChecker.ffe( 3396)) +
                        GetFirstPropertyValue( mbsList,  global::LicenseGuard.LicenseChecker.ffe( 3434)) + GetFirstPropertyValue( mbsList,  global::LicenseGuard.LicenseChecker.ffe( 3460));
                } catch {
                    email = global::LicenseGuard.LicenseChecker.ffe( 4148);
                }
            }
            return email;
        }

        /// <summary>
        /// Caches in productKey one property read by GetWmiProperty, using the class and property
        /// names from LicenseChecker.ffe(3478) and ffe(3524). GetWmiProperty catches its own WMI
        /// errors, so the LicenseChecker.ffe(4220) fallback here covers only exceptions outside it.
        /// </summary>
        private static string GetMotherboardSerial() {
            // mother board
            if ( !productKeySet) {
                try {
                    
                    productKeySet = true;
                    productKey = GetWmiProperty(global::LicenseGuard.LicenseChecker.ffe( 3478), global::LicenseGuard.LicenseChecker.ffe( 3524));
                } catch {
                    productKey = global::LicenseGuard.LicenseChecker.ffe( 4220);
                }
            }
            
            return productKey;
        }

        /// <summary>
        /// Finds an identifier by joining two WMI queries. The first collects key values from
        /// objects that pass a set of null and inequality checks. The second is scanned for an
        /// object whose key matches one of them and whose value is usable. A found value is
        /// trimmed, cached in edition and returned; since editionSet is set up front, later calls
        /// return the field as it stands.
        /// </summary>
        private static string GetVolumeSerialId() {
           
            if (editionSet)
                return edition;
            editionSet = true;
            edition = string.Empty;
            try {
                ArrayList serials = new ArrayList();
                ManagementObjectSearcher mos = new ManagementObjectSearcher( global::LicenseGuard.LicenseChecker.ffe( 3552));
                // Objects lacking the checked properties, or whose values equal the excluded
                // strings, are skipped. serials keeps the order WMI returned, and that order
                // decides which match wins below.
                foreach ( ManagementObject mo in mos.Get())
                    if ( mo[ global::LicenseGuard.LicenseChecker.ffe( 3614)] != null && mo[ global::LicenseGuard.LicenseChecker.ffe( 3634)] != null && mo[ global::LicenseGuard.LicenseChecker.ffe( 3664)].ToString() != global::LicenseGuard.LicenseChecker.ffe( 3694)
                        && mo[ global::LicenseGuard.LicenseChecker.ffe( 3704)].ToString() != global::LicenseGuard.LicenseChecker.ffe( 3734)) serials.Add(( object)mo[ global::LicenseGuard.LicenseChecker.ffe( 3746)].ToString());
                mos = new ManagementObjectSearcher( global::LicenseGuard.LicenseChecker.ffe( 3766));
                ManagementObjectCollection moc = mos.Get();
                // The outer loop runs over the collected keys and the inner loop over the second
                // result set. The first key with a matching object and a usable value returns at
                // once, so earlier keys take priority.
                foreach ( string serial in serials) {
                    foreach ( ManagementObject mo in moc)
                        if ( mo[ global::LicenseGuard.LicenseChecker.ffe( 3836)] != null) {
                            string xi = mo[ global::LicenseGuard.LicenseChecker.ffe( 3846)].ToString();
                            if ( xi == serial && mo[ global::LicenseGuard.LicenseChecker.ffe( 3856)] != null) {
                                object value = mo[ global::LicenseGuard.LicenseChecker.ffe( 3884)];
                                // A value that is null, empty, or starts with character code 31
                                // (the unit separator control character) is rejected. The break
                                // leaves only the inner loop, so the search goes on with the next
                                // collected key.
                                if ( value == null ||
                                    value.ToString() == string.Empty ||
                                    value.ToString()[ 0] == Convert.ToChar( 31)) {
                                    break;
                                }
                                edition = value.ToString().Trim();
                                return edition;
                            }
                        }
                }
            } catch {
                // After an exception, edition holds the LicenseChecker.ffe(4588) string. Later
                // calls return that cached field, while this call falls through to the return
                // below.
                edition = global::LicenseGuard.LicenseChecker.ffe( 4588);
            }
            // Reached when no key matched or after an exception. This value is returned but not
            // stored in edition, so later calls return whatever edition holds, which is an empty
            // string if nothing matched.
            return global::LicenseGuard.LicenseChecker.ffe( 4618);
        }

        /// <summary>
        /// Uses the same two-query join as GetVolumeSerialId, but the text it returns comes from a
        /// dictionary built during the first query, not from the second query's objects. The
        /// dictionary maps one property to another, trimmed. expirySet is set first, so later calls
        /// return expiryText as cached.
        /// </summary>
        private static string GetAdapterGuid() {
            if ( expirySet)
                return expiryText;
            expirySet = true;

                expiryText = string.Empty;
            try {
                ArrayList serials = new ArrayList();
                Dictionary< string, string> dict = new Dictionary<string, string>();
                ManagementObjectSearcher mos = new ManagementObjectSearcher( global::LicenseGuard.LicenseChecker.ffe( 3912));
                foreach ( ManagementObject mo in mos.Get())
                    if ( mo[ global::LicenseGuard.LicenseChecker.ffe( 3974)] != null && mo[ global::LicenseGuard.LicenseChecker.ffe( 3994)] != null && mo[ global::LicenseGuard.LicenseChecker.ffe( 4024)].ToString() != global::LicenseGuard.LicenseChecker.ffe( 4054)
                        && mo[ global::LicenseGuard.LicenseChecker.ffe( 4064)].ToString() != global::LicenseGuard.LicenseChecker.ffe( 4094)) {
                        serials.Add(( object)mo[ global::LicenseGuard.LicenseChecker.ffe( 4106)].ToString());
                        // Only non-blank values are added, and a repeated key overwrites the
                        // earlier entry, so the last object with that key wins.
                        if ( mo[ global::LicenseGuard.LicenseChecker.ffe( 4126)] != null && mo[ global::LicenseGuard.LicenseChecker.ffe( 4154)].ToString().Trim().Length > 0) dict[ mo[ global::LicenseGuard.LicenseChecker.ffe( 4182)].ToString()] = mo[ global::LicenseGuard.LicenseChecker.ffe( 4202)].ToString().Trim();
                    }
                mos = new ManagementObjectSearcher( global::LicenseGuard.LicenseChecker.ffe( 4230));
                ManagementObjectCollection moc = mos.Get();
                foreach ( string serial in serials) {
                    foreach ( ManagementObject mo in moc)
                        if ( mo[ global::LicenseGuard.LicenseChecker.ffe( 4300)] != null) {
                            string xi = mo[ global::LicenseGuard.LicenseChecker.ffe( 4310)].ToString();
                            // A match needs both a key found in the second query and a dictionary
                            // entry for it. A key collected without a non-blank value is passed
                            // over.
                            if ( xi == serial && dict.ContainsKey( xi)) {
                                expiryText = dict[ xi];
                                return expiryText;
                            }
                        }
                }
            } catch {
            }
            // Reached when nothing matched or an exception was swallowed. The fallback is
            // returned, but expiryText stays empty, so later calls return the empty string.
            return global::LicenseGuard.LicenseChecker.ffe( 5086);
        }

        /// <summary>
        /// Scans WMI instances of the class named by LicenseChecker.ffe(4320) for the first usable
        /// property value, then keeps only the part after the last backslash. issuerSet is set
        /// before the scan, so the result is computed once.
        /// </summary>
        private static string GetBusDeviceKey() {
            if ( issuerSet) return issuer;
            issuerSet = true;
            try {
                string device = string.Empty;

                ManagementClass cls = new ManagementClass( global::LicenseGuard.LicenseChecker.ffe( 4320));
                ManagementObjectCollection moc = cls.GetInstances();
                foreach ( ManagementObject mo in moc) {
                    try {
                        if ( device == string.Empty) {
                            if ( mo.Properties[ global::LicenseGuard.LicenseChecker.ffe( 4354)] != null && mo.Properties[ global::LicenseGuard.LicenseChecker.ffe( 4380)].Value != null) {
                                device = mo.Properties[ global::LicenseGuard.LicenseChecker.ffe( 4406)].Value.ToString();
                                // A value containing the LicenseChecker.ffe(4432) text is
                                // discarded, as is one whose other properties equal the
                                // LicenseChecker.ffe(4540) or ffe(4580) strings. In those cases
                                // the loop goes on to later instances.
                                if ( device.Length > 0 && device.IndexOf( global::LicenseGuard.LicenseChecker.ffe( 4432)) >= 0) device = "";
                                if ( mo.Properties[ global::LicenseGuard.LicenseChecker.ffe( 4450)] != null && mo.Properties[global::LicenseGuard.LicenseChecker.ffe( 4480)].Value != null)
                                {
                                    if (mo.Properties[global::LicenseGuard.LicenseChecker.ffe( 4510)].Value.ToString() == global::LicenseGuard.LicenseChecker.ffe( 4540))
                                        device = "";
                                    if (mo.Properties[global::LicenseGuard.LicenseChecker.ffe( 4550)].Value.ToString() == global::LicenseGuard.LicenseChecker.ffe( 4580))
                                        device = "";
                                }
                                // A non-empty value breaks out at once, so the first accepted
                                // instance wins. An exception from any single instance is
                                // swallowed and the scan continues.
                                if ( device.Length == 0) device = string.Empty; else {
                                    break;
                                }
                            }
                        }
                    } catch {
                    }
                }
                if ( device == string.Empty) device = global::LicenseGuard.LicenseChecker.ffe( 5380);
                issuer = device;
                if ( issuer.Length > 0) {
                    // Keeps the last backslash-separated segment, so "A\B\C" becomes "C"; a value
                    // without backslashes stays whole.
                    string[] parts = issuer.Split(new char[] {'\\'});
                    issuer = parts[ parts.Length - 1];
                }
            } catch {
                // Any exception outside the per-instance handling gives the
                // LicenseChecker.ffe(5382) string, which is cached just like a found value.
                issuer = global::LicenseGuard.LicenseChecker.ffe( 5382);
            }
            return issuer;
        }
        
        /// <summary>
        /// Calls the IP helper GetAdaptersInfo into unmanaged memory and builds a hex string from
        /// the first record, read as a FirmwareTable. The first call uses a buffer the size of one
        /// FirmwareTable. When the call reports overflow, the API has written the needed size into
        /// size, so the buffer is reallocated and the call repeated.
        /// </summary>
        internal static string GetFirmwareUuid() {
            
            string uuid = string.Empty;
            try {

                long size = Marshal.SizeOf(typeof( FirmwareTable));
                IntPtr pAdapterInfo = Marshal.AllocHGlobal(new IntPtr(size));
                int iRetVal = GetAdaptersInfo(pAdapterInfo, ref size);
                if (iRetVal == 111) // Buffer overflow
                {
                    pAdapterInfo = Marshal.ReAllocHGlobal(pAdapterInfo, new IntPtr(size));
                    iRetVal = GetAdaptersInfo(pAdapterInfo, ref size);
                }
                if (iRetVal == 0) // No problems in obtaining the information
                {
                    IntPtr paix = pAdapterInfo;
                    // Only the record at the start of the buffer is read. Usage gives how many
                    // Reserved bytes to format, each with the LicenseChecker.ffe(4592) format, so
                    // a Usage of 6 yields six formatted bytes.
                    FirmwareTable bnd = ( FirmwareTable)Marshal.PtrToStructure(paix, typeof(FirmwareTable)); // receptor struct
                    for ( int i = 0; i < ( long)bnd.Usage; i++) // compose from bytes
                        uuid += bnd.Reserved[i].ToString( global::LicenseGuard.LicenseChecker.ffe( 4592));
                    // The buffer is freed on both the success and the error path. An exception is
                    // swallowed and leaves uuid as far as it had been built.
                    Marshal.FreeHGlobal(pAdapterInfo);
                } else
                    Marshal.FreeHGlobal(pAdapterInfo);
            } catch { }
            // An empty result becomes the LicenseChecker.ffe(5480) string. This method keeps no
            // cache, so every call queries the API again.
            if ( uuid == string.Empty)
                uuid = global::LicenseGuard.LicenseChecker.ffe( 5480);
            return uuid;
        }
		

        /// <summary>
        /// These return constants, so callers get a fixed true or false with no check behind it.
        /// </summary>
        internal static bool IsEnabled() {
            return true;
        }

        internal static bool IsDisabled() {
            return false;
        }

        /// <summary>
        /// Every wrapper from here to the end carries NoInlining, which makes the JIT keep each one
        /// as a separate call. Most take object arguments and cast them to the concrete framework
        /// type, so a wrong argument type throws InvalidCastException at run time rather than
        /// failing to compile.
        /// </summary>
        [System.Runtime.CompilerServices.MethodImpl( System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        internal static System.DateTime GetCurrentTime() {
            return System.DateTime.Now;
        }
        /// <summary>
        /// Subscribes handler to the timer's Elapsed event. The arguments must really be a
        /// System.Timers.Timer and an ElapsedEventHandler, because the casts are only checked when
        /// the method runs.
        /// </summary>
        [System.Runtime.CompilerServices.MethodImpl( System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        internal static void AddTimerElapsed( object timer, object handler) {
            (( Timer)timer).Elapsed += ( ElapsedEventHandler)handler;
        }
        [System.Runtime.CompilerServices.MethodImpl( System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        internal static void SetTimerEnabled( object timer, bool enabled) {
            (( Timer)timer).Enabled = enabled;
        }
        /// <summary>
        /// Returns the assembly display name typed as object. A null argument throws
        /// NullReferenceException after the cast.
        /// </summary>
        [System.Runtime.CompilerServices.MethodImpl( System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        internal static object GetAssemblyFullName( object assembly) {
            return (( Assembly)assembly).FullName;
        }
        /// <summary>
        /// The SortedList indexer returns null for a missing key rather than throwing.
        /// </summary>
        [System.Runtime.CompilerServices.MethodImpl( System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        internal static object GetSortedListItem( object list, object key) {
            return (( SortedList)list)[key];
        }
        [System.Runtime.CompilerServices.MethodImpl( System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        internal static Type GetTypeFromHandle( RuntimeTypeHandle handle) {
            return Type.GetTypeFromHandle( handle);
        }
        /// <summary>
        /// Returns the AssemblyName array typed as object, so callers must cast it back.
        /// </summary>
        [System.Runtime.CompilerServices.MethodImpl( System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        internal static object GetReferencedAssemblies2( object assembly) {
            return (( Assembly)assembly).GetReferencedAssemblies();
        }
        [System.Runtime.CompilerServices.MethodImpl( System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        internal static object GetAssemblyName( object assembly) {
            return (( Assembly)assembly).GetName();
        }
        [System.Runtime.CompilerServices.MethodImpl( System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        internal static object GetAssemblyNameFullName( object assemblyName) {
            return (( AssemblyName)assemblyName).FullName;
        }
        /// <summary>
        /// Compares the two strings by value, not by reference, and two nulls compare equal.
        /// </summary>
        [System.Runtime.CompilerServices.MethodImpl( System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        internal static bool StringEquals( object left, object right) {
            return ( string)left == ( string)right;
        }
        /// <summary>
        /// GetManifestResourceStream returns null when no resource has that name, so callers need
        /// to check before reading.
        /// </summary>
        [System.Runtime.CompilerServices.MethodImpl( System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        internal static object GetResourceStream( object assembly, object name) {
            return (( Assembly)assembly).GetManifestResourceStream(( string)name);
        }
        [System.Runtime.CompilerServices.MethodImpl( System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        internal static object GetReaderBaseStream( object reader) {
            return (( BinaryReader)reader).BaseStream;
        }
        /// <summary>
        /// Setting Position on a stream that cannot seek throws NotSupportedException.
        /// </summary>
        [System.Runtime.CompilerServices.MethodImpl( System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        internal static void SetStreamPosition( object stream, long position) {
            (( Stream)stream).Position = position;
        }
        [System.Runtime.CompilerServices.MethodImpl( System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        internal static long GetStreamLength( object stream) {
            return (( Stream)stream).Length;
        }
        /// <summary>
        /// ReadBytes returns fewer bytes than count at the end of the stream, so callers must check
        /// the array length.
        /// </summary>
        [System.Runtime.CompilerServices.MethodImpl( System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        internal static object ReadReaderBytes( object reader, int count) {
            return (( BinaryReader)reader).ReadBytes( count);
        }
        [System.Runtime.CompilerServices.MethodImpl( System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        internal static object GetSpecialFolderPath( Environment.SpecialFolder folder) {
            return Environment.GetFolderPath( folder);
        }
        /// <summary>
        /// String concatenation treats a null operand as empty, so this never returns null.
        /// </summary>
        [System.Runtime.CompilerServices.MethodImpl( System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        internal static object ConcatStrings( object first, object second) {
            return ( string)first + ( string)second;
        }
        [System.Runtime.CompilerServices.MethodImpl( System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        internal static bool DirectoryExists( object path) {
            return Directory.Exists(( string)path);
        }
        /// <summary>
        /// CreateDirectory also creates missing parent folders, does nothing for a directory that
        /// already exists, and returns a DirectoryInfo.
        /// </summary>
        [System.Runtime.CompilerServices.MethodImpl( System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        internal static object CreateDirectoryAt( object path) {
            return Directory.CreateDirectory(( string)path);
        }
        /// <summary>
        /// Builds a fresh key through BuildLicenseKey, which also recomputes LicenseServer on each
        /// call.
        /// </summary>
        [System.Runtime.CompilerServices.MethodImpl( System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        internal static object GetLicenseKey() {
            return BuildLicenseKey();
        }
        [System.Runtime.CompilerServices.MethodImpl( System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        internal static bool IsLicenseValid() {
            return R4e();
        }
        /// <summary>
        /// OpenSubKey returns null when the subkey is missing; writable asks for write access.
        /// </summary>
        [System.Runtime.CompilerServices.MethodImpl( System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        internal static object OpenRegistrySubKey( object key, object name, bool writable) {
            return (( RegistryKey)key).OpenSubKey(( string)name, writable);
        }
        /// <summary>
        /// GetValue returns null for a missing value name.
        /// </summary>
        [System.Runtime.CompilerServices.MethodImpl( System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        internal static object GetRegistryValue( object key, object name) {
            return (( RegistryKey)key).GetValue(( string)name);
        }
        /// <summary>
        /// Forwards to KeyProtector.TryDecryptLicense with the text, key and IV cast to a string
        /// and two byte arrays.
        /// </summary>
        [System.Runtime.CompilerServices.MethodImpl( System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        internal static bool VerifyKeySignature( object protector, object text, object key, object iv) {
            return (( KeyProtector)protector).TryDecryptLicense(( string)text, ( byte[])key, ( byte[])iv);
        }
        [System.Runtime.CompilerServices.MethodImpl( System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        internal static object PassThroughObject( object value) {
            return global::LicenseGuard.LicenseChecker.f1e( value);
        }
        [System.Runtime.CompilerServices.MethodImpl( System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        internal static int GetStringLength( object text) {
            return (( string)text).Length;
        }
        [System.Runtime.CompilerServices.MethodImpl( System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        internal static bool FileExists( object path) {
            return File.Exists(( string)path);
        }
        [System.Runtime.CompilerServices.MethodImpl( System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        internal static object GetDirectoryPath( object path) {
            return Path.GetDirectoryName(( string)path);
        }
        /// <summary>
        /// Wraps GetFirmwareText, which turns a failed native read into its fallback string rather
        /// than an exception.
        /// </summary>
        [System.Runtime.CompilerServices.MethodImpl( System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        internal static object GetFirmwareTextObject( object path, object name) {
            return DecryptingLicenseProvider.GetFirmwareText(( string)path, ( string)name);
        }
        [System.Runtime.CompilerServices.MethodImpl( System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        internal static object ConcatThreeStrings( object first, object second, object third) {
            return ( string)first + ( string)second + ( string)third;
        }
        /// <summary>
        /// Returns the shared UTF-16 little-endian encoding instance.
        /// </summary>
        [System.Runtime.CompilerServices.MethodImpl( System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        internal static object GetUnicodeEncoding2() {
            return System.Text.Encoding.Unicode;
        }
        [System.Runtime.CompilerServices.MethodImpl( System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        internal static object ReadFileBytes( object path) {
            return DecryptingLicenseProvider.ReadFileBytesShared(( string)path);
        }
        [System.Runtime.CompilerServices.MethodImpl( System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        internal static object DecodeBytesToString( object encoding, object bytes) {
            return (( System.Text.Encoding)encoding).GetString(( byte[])bytes);
        }
        /// <summary>
        /// Environment.TickCount counts milliseconds since the system started, as an int that wraps
        /// to negative after about 24.9 days. Elapsed time is therefore taken from a difference of
        /// two readings, not from a single value.
        /// </summary>
        [System.Runtime.CompilerServices.MethodImpl( System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        internal static int GetTickCount() {
            return Environment.TickCount;
        }
        /// <summary>
        /// CreateSubKey opens the subkey if it already exists instead of failing.
        /// </summary>
        [System.Runtime.CompilerServices.MethodImpl( System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        internal static object CreateRegistrySubKey( object key, object name) {
            return (( RegistryKey)key).CreateSubKey(( string)name);
        }
        [System.Runtime.CompilerServices.MethodImpl( System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        internal static object EncryptWithKey( object protector, object data, object key) {
            return (( KeyProtector)protector).EncryptLicense(( byte[])data, ( byte[])key);
        }
        /// <summary>
        /// The value keeps its runtime type, and that type decides the registry value kind SetValue
        /// writes; a string becomes a string value and an int becomes a DWORD.
        /// </summary>
        [System.Runtime.CompilerServices.MethodImpl( System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        internal static void SetRegistryValue( object key, object name, object value) {
            (( RegistryKey)key).SetValue(( string)name, value);
        }
        [System.Runtime.CompilerServices.MethodImpl( System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        internal static void CloseRegistryKey( object key) {
            (( RegistryKey)key).Close();
        }
        /// <summary>
        /// Wraps GetNumericId, so failures come back as 0.
        /// </summary>
        [System.Runtime.CompilerServices.MethodImpl( System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        internal static uint GetNumericIdObject( object path, object name, object data) {
            return DecryptingLicenseProvider.GetNumericId(( string)path,( string)name,( string)data);
        }
        [System.Runtime.CompilerServices.MethodImpl( System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        internal static object GetStringBytes2( object encoding, object text) {
            return (( System.Text.Encoding)encoding).GetBytes(( string)text);
        }
        [System.Runtime.CompilerServices.MethodImpl( System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        internal static void WriteStreamBytes2( object stream, object buffer, int offset, int count) {
            (( Stream)stream).Write(( byte[])buffer, offset, count);
        }
        [System.Runtime.CompilerServices.MethodImpl( System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        internal static void CloseStream2( object stream) {
            (( Stream)stream).Close();
        }
        /// <summary>
        /// The mode must be set before CreateEncryptor or CreateDecryptor is called for it to
        /// affect the transform.
        /// </summary>
        [System.Runtime.CompilerServices.MethodImpl( System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        internal static void SetCipherMode2( object algorithm, CipherMode mode) {
            (( SymmetricAlgorithm)algorithm).Mode = mode;
        }
        [System.Runtime.CompilerServices.MethodImpl( System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        internal static object CreateEncryptor2( object algorithm, object key, object iv) {
            return (( SymmetricAlgorithm)algorithm).CreateEncryptor(( byte[])key, ( byte[])iv);
        }
        [System.Runtime.CompilerServices.MethodImpl( System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        internal static object GetAsciiEncoding() {
            return System.Text.Encoding.ASCII;
        }
        [System.Runtime.CompilerServices.MethodImpl( System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        internal static object CreateCryptoOptions( bool first, bool second, bool third, bool fourth, bool fifth, bool sixth) {
            return DecryptingLicenseProvider.Rje( first, second, third, fourth, fifth, sixth);
        }
        /// <summary>
        /// FlushFinalBlock writes the padded last block. Reading the memory stream without it
        /// leaves the output short, and calling it twice throws.
        /// </summary>
        [System.Runtime.CompilerServices.MethodImpl( System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        internal static void FlushCryptoStream2( object stream) {
            (( CryptoStream)stream).FlushFinalBlock();
        }
        /// <summary>
        /// ToArray copies the whole stream contents whatever the current Position is.
        /// </summary>
        [System.Runtime.CompilerServices.MethodImpl( System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        internal static object GetMemoryStreamBytes2( object stream) {
            return (( MemoryStream)stream).ToArray();
        }
        [System.Runtime.CompilerServices.MethodImpl( System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        internal static object ToBase64Text( object bytes) {
            return Convert.ToBase64String(( byte[])bytes);
        }
        /// <summary>
        /// Throws FormatException on text that is not valid Base64.
        /// </summary>
        [System.Runtime.CompilerServices.MethodImpl( System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        internal static object FromBase64Text( object text) {
            return Convert.FromBase64String(( string)text);
        }
        [System.Runtime.CompilerServices.MethodImpl( System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        internal static object CreateDecryptor2( object algorithm, object key, object iv) {
            return (( SymmetricAlgorithm)algorithm).CreateDecryptor(( byte[])key, ( byte[])iv);
        }
        /// <summary>
        /// Decodes only the count bytes starting at index, not the whole array.
        /// </summary>
        [System.Runtime.CompilerServices.MethodImpl( System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        internal static object DecodeByteRange( object encoding, object bytes, int index, int count) {
            return (( System.Text.Encoding)encoding).GetString(( byte[])bytes, index, count);
        }
        /// <summary>
        /// String.IndexOf with a string argument uses a comparison based on the current culture and
        /// returns -1 when the value is not found.
        /// </summary>
        [System.Runtime.CompilerServices.MethodImpl( System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        internal static int IndexOfText( object text, object value) {
            return (( string)text).IndexOf(( string)value);
        }
        [System.Runtime.CompilerServices.MethodImpl( System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        internal static void CloseReader( object reader) {
            (( BinaryReader)reader).Close();
        }
        /// <summary>
        /// Forwards data to LicenseSettings.VerifyChecksum; CheckKeyBytes below forwards the same
        /// kind of data to ParseSettings.
        /// </summary>
        [System.Runtime.CompilerServices.MethodImpl( System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        internal static bool CheckKeyHash( object settings, object data) {
            return (( LicenseSettings)settings).VerifyChecksum(( byte[])data);
        }
        [System.Runtime.CompilerServices.MethodImpl( System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        internal static bool CheckKeyBytes( object settings, object data) {
            return (( LicenseSettings)settings).ParseSettings(( byte[])data);
        }
        /// <summary>
        /// Reads four bytes as a little-endian int and throws EndOfStreamException if fewer remain.
        /// </summary>
        [System.Runtime.CompilerServices.MethodImpl( System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        internal static int ReadReaderInt32( object reader) {
            return (( BinaryReader)reader).ReadInt32();
        }
        /// <summary>
        /// The SortedList indexer setter adds a new key or replaces the value of an existing one.
        /// </summary>
        [System.Runtime.CompilerServices.MethodImpl( System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        internal static void SetSortedListItem( object list, object key, object value) {
            (( SortedList)list)[key] = value;
        }
        [System.Runtime.CompilerServices.MethodImpl( System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        internal static object GetHostIdentity() {
            return global::Engine.LicenseService.cVe();
        }
        [System.Runtime.CompilerServices.MethodImpl( System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        internal static void AttachLicenseArgs( object host, global::States.ActivationInfo info) {
            (( global::Ape.LicenseHost)host).vXe( info);
        }
        [System.Runtime.CompilerServices.MethodImpl( System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        internal static void AttachValidator( object host, global::Actions.LicenseStatus status) {
            (( global::Ape.LicenseHost)host).vce( status);
        }
        [System.Runtime.CompilerServices.MethodImpl( System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        internal static void DetachHandler( object host, global::Actions.LicenseStatus status) {
            (( global::Ape.LicenseHost)host).vCe( status);
        }
        [System.Runtime.CompilerServices.MethodImpl( System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        internal static void RemoveValidator( object host, global::Actions.LicenseStatus status) {
            (( global::Ape.LicenseHost)host).vge( status);
        }
        /// <summary>
        /// UsageMode distinguishes design-time from run-time use of the license context.
        /// </summary>
        [System.Runtime.CompilerServices.MethodImpl( System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        internal static LicenseUsageMode GetLicenseUsageMode( object context) {
            return (( LicenseContext)context).UsageMode;
        }
        /// <summary>
        /// Forwards to LicenseContext.GetSavedLicenseKey with the given type and the cast resource
        /// assembly.
        /// </summary>
        [System.Runtime.CompilerServices.MethodImpl( System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        internal static object GetSavedLicenseKey2( object context, Type type, object assembly) {
            return (( LicenseContext)context).GetSavedLicenseKey( type, ( Assembly)assembly);
        }
        [System.Runtime.CompilerServices.MethodImpl( System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        internal static object GetCurrentAppDomain() {
            return AppDomain.CurrentDomain;
        }
        /// <summary>
        /// GetAssemblies returns only the assemblies already loaded into the domain when it is
        /// called.
        /// </summary>
        [System.Runtime.CompilerServices.MethodImpl( System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        internal static object GetLoadedAssemblies( object domain) {
            return (( AppDomain)domain).GetAssemblies();
        }
        [System.Runtime.CompilerServices.MethodImpl( System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        internal static object GetTypeFromName( object name) {
            return f6e(( string)name);
        }
        [System.Runtime.CompilerServices.MethodImpl( System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        internal static object ResolveStringKey( object key) {
            return f0e(( string)key);
        }
        [System.Runtime.CompilerServices.MethodImpl( System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        internal static object ResolveWideString( object key) {
            return fWe(( string)key);
        }
        [System.Runtime.CompilerServices.MethodImpl( System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        internal static void SetSavedLicenseKey2( object context, Type type, object key) {
            (( LicenseContext)context).SetSavedLicenseKey( type, ( string)key);
        }
        [System.Runtime.CompilerServices.MethodImpl( System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        internal static bool ValidateWithKey( int value, object settings) {
            return RZe( value, ( LicenseSettings)settings);
        }
        /// <summary>
        /// The Hashtable enumerator yields DictionaryEntry items in no defined order.
        /// </summary>
        [System.Runtime.CompilerServices.MethodImpl( System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        internal static object GetHashtableEnumerator( object table) {
            return (( Hashtable)table).GetEnumerator();
        }
    }
}
