/*
 * Builds a machine-bound key string by hashing system identifiers with MD5 and appending two
 * formatted digest bytes per segment, six segments in all. For each flag, a set flag hashes a
 * hardware or system value, and a cleared flag re-hashes the key text built so far. Format strings
 * and fixed pieces come from ProcessMemoryHelper.LoadDecryptedString by numeric id. All work runs
 * under the shared KeyLock, so concurrent callers build keys one at a time.
 */
using System;
using System.Text;
using System.Security.Cryptography;
using System.ComponentModel;
using System.Management;
using System.Threading;
using ProcessMemory;

namespace Licensing3
{
    internal partial class LicenseKeyProvider :LicenseProvider 
    {
        /// <summary>
        /// Go by the getter each flag selects: SN picks GetSystemIdentity, cpu picks GetBiosSerial,
        /// baseboard picks GetMacAddress, User picks GetProcessorInfo, Drive picks GetMappedSerial
        /// and Files picks GetSystemUuid. The same machine and the same six flags give the same
        /// key. Changing any flag changes that segment and every later segment.
        /// </summary>
        internal static string BuildLicenseKey(bool cpu, bool baseboard, bool User, bool Drive, bool SN, bool Files)
        {
            System.Object obj;
            // The lock object is captured in obj before Enter so that the finally block releases
            // exactly the monitor that was taken.
            System.Threading.Monitor.Enter(obj = (LicenseKeyProvider.KeyLock));
            string string_;
            try
            {
                string_ = "";
                // One MD5 instance serves every segment. Each digest is 16 bytes, so the byte
                // indices used below must stay within 0 to 15.
                MD5 mD5CryptoServiceProvider = new MD5CryptoServiceProvider();
                if (SN)
                {
                    // Text is encoded as UTF-16 via Encoding.Unicode before hashing, so keys built
                    // elsewhere must use the same encoding to match.
                    byte[] array = mD5CryptoServiceProvider.ComputeHash(Encoding.Unicode.GetBytes(LicenseKeyProvider.GetSystemIdentity()));
                    string_ = array[3].ToString(ProcessMemoryHelper.LoadDecryptedString(2160)) + array[11].ToString(ProcessMemoryHelper.LoadDecryptedString(2168)) + ProcessMemoryHelper.LoadDecryptedString(2176);
                }
                else
                {
                    // With SN cleared, the first segment is a fixed loaded string instead of hash
                    // bytes, so later chained segments start from that text.
                    string_ = ProcessMemoryHelper.LoadDecryptedString(2182);
                }
                if (cpu)
                {
                    byte[] array2 = mD5CryptoServiceProvider.ComputeHash(Encoding.Unicode.GetBytes(LicenseKeyProvider.GetBiosSerial()));
                    string_ += array2[3].ToString(ProcessMemoryHelper.LoadDecryptedString(2196));
                    string_ += array2[11].ToString(ProcessMemoryHelper.LoadDecryptedString(2204));
                    string_ += ProcessMemoryHelper.LoadDecryptedString(2212);
                }
                else
                {
                    // This branch hashes string_ itself, so the segment depends on everything
                    // appended before it. Reordering the blocks or changing an earlier piece
                    // alters this output.
                    byte[] array3 = mD5CryptoServiceProvider.ComputeHash(Encoding.Unicode.GetBytes(string_));
                    string_ += array3[6].ToString(ProcessMemoryHelper.LoadDecryptedString(2218));
                    string_ += array3[7].ToString(ProcessMemoryHelper.LoadDecryptedString(2226));
                    string_ += ProcessMemoryHelper.LoadDecryptedString(2234);
                }
                if (baseboard)
                {
                    byte[] array4 = mD5CryptoServiceProvider.ComputeHash(Encoding.Unicode.GetBytes(LicenseKeyProvider.GetMacAddress()));
                    string_ += array4[3].ToString(ProcessMemoryHelper.LoadDecryptedString(2240));
                    string_ += array4[11].ToString(ProcessMemoryHelper.LoadDecryptedString(2248));
                    string_ += ProcessMemoryHelper.LoadDecryptedString(2256);
                }
                else
                {
                    // The chained branches read different byte pairs (6/7, 15/7, 2/14, 1/9, 6/8),
                    // so two cleared flags in a row still add different text.
                    byte[] array5 = mD5CryptoServiceProvider.ComputeHash(Encoding.Unicode.GetBytes(string_));
                    string_ += array5[15].ToString(ProcessMemoryHelper.LoadDecryptedString(2262));
                    string_ += array5[7].ToString(ProcessMemoryHelper.LoadDecryptedString(2270));
                    string_ += ProcessMemoryHelper.LoadDecryptedString(2278);
                }
                if (User)
                {
                    byte[] array6 = mD5CryptoServiceProvider.ComputeHash(Encoding.Unicode.GetBytes(LicenseKeyProvider.GetProcessorInfo()));
                    string_ += array6[3].ToString(ProcessMemoryHelper.LoadDecryptedString(2284));
                    string_ += array6[11].ToString(ProcessMemoryHelper.LoadDecryptedString(2292));
                    string_ += ProcessMemoryHelper.LoadDecryptedString(2300);
                }
                else
                {
                    byte[] array7 = mD5CryptoServiceProvider.ComputeHash(Encoding.Unicode.GetBytes(string_));
                    string_ += array7[2].ToString(ProcessMemoryHelper.LoadDecryptedString(2306));
                    string_ += array7[14].ToString(ProcessMemoryHelper.LoadDecryptedString(2314));
                    string_ += ProcessMemoryHelper.LoadDecryptedString(2322);
                }
                if (Drive)
                {
                    byte[] array8 = mD5CryptoServiceProvider.ComputeHash(Encoding.Unicode.GetBytes(LicenseKeyProvider.GetMappedSerial()));
                    string_ += array8[3].ToString(ProcessMemoryHelper.LoadDecryptedString(2328));
                    string_ += array8[11].ToString(ProcessMemoryHelper.LoadDecryptedString(2336));
                    string_ += ProcessMemoryHelper.LoadDecryptedString(2344);
                }
                else
                {
                    byte[] array9 = mD5CryptoServiceProvider.ComputeHash(Encoding.Unicode.GetBytes(string_));
                    string_ += array9[1].ToString(ProcessMemoryHelper.LoadDecryptedString(2350));
                    string_ += array9[9].ToString(ProcessMemoryHelper.LoadDecryptedString(2358));
                    string_ += ProcessMemoryHelper.LoadDecryptedString(2366);
                }
                // The last segment appends only the two formatted bytes, with no third loaded
                // piece after them, unlike the segments before it.
                if (Files)
                {
                    byte[] array10 = mD5CryptoServiceProvider.ComputeHash(Encoding.Unicode.GetBytes(LicenseKeyProvider.GetSystemUuid()));
                    string_ += array10[3].ToString(ProcessMemoryHelper.LoadDecryptedString(2372));
                    string_ += array10[11].ToString(ProcessMemoryHelper.LoadDecryptedString(2380));
                }
                else
                {
                    byte[] array11 = mD5CryptoServiceProvider.ComputeHash(Encoding.Unicode.GetBytes(string_));
                    string_ += array11[6].ToString(ProcessMemoryHelper.LoadDecryptedString(2388));
                    string_ += array11[8].ToString(ProcessMemoryHelper.LoadDecryptedString(2396));
                }
            }
            finally
            {
                // Exit runs even when a getter or hash call throws, so a failure never leaves
                // KeyLock held. The exception still propagates to the caller.
                System.Threading.Monitor.Exit(obj);
            }
            // string_ is returned after the lock is released.
            return string_;
        }
    }
}  
