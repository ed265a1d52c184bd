namespace Licensing
{
    partial class ActivationLicenseProvider : System.ComponentModel.LicenseProvider
    {
        /// <summary>
        /// Builds the machine-bound key from six flagged steps in a fixed order. Each step adds two
        /// bytes from a 16-byte MD5 hash. A selected step hashes its hardware identifier and takes
        /// bytes 3 and 11. An unselected step hashes the key built so far and takes other byte
        /// pairs.
        /// </summary>
        internal static string ComputeLicenseKey(bool useWmiSerial, bool useMacAddress, bool useCombinedIds, bool useAdapterMac, bool useCompositeId, bool useSystemUuid)
        {
            string key;
            System.Security.Cryptography.MD5 md5;
            // The finally block releases this lock even when a hardware query or a hash throws.
            System.Threading.Monitor.Enter(HashSyncRoot);
            try
            {
                key = "";
                md5 = new System.Security.Cryptography.MD5CryptoServiceProvider();
                if(useCompositeId)
                {
                    byte[] hash;
                    // Identifiers are hashed as UTF-16 bytes (Encoding.Unicode), so changing the
                    // encoding changes every key. A null identifier makes GetBytes throw.
                    hash = md5.ComputeHash(System.Text.Encoding.Unicode.GetBytes(GetWmiCompositeId()));
                    key = hash[3].ToString(StringResources.KeyVerifier.ue(2160));
                    key = key+hash[11].ToString(StringResources.KeyVerifier.ue(2168))+StringResources.KeyVerifier.ue(2176);
                }
                else
                {
                    // Without the composite id, the key starts from a fixed value instead of hash
                    // bytes.
                    key = StringResources.KeyVerifier.ue(2182);
                }
                if(useWmiSerial)
                {
                    byte[] hash;
                    hash = md5.ComputeHash(System.Text.Encoding.Unicode.GetBytes(GetFirstWmiSerial()));
                    key = key+hash[3].ToString(StringResources.KeyVerifier.ue(2196));
                    key = key+hash[11].ToString(StringResources.KeyVerifier.ue(2204))+StringResources.KeyVerifier.ue(2212);
                }
                else
                {
                    byte[] hash;
                    // Filler bytes depend on every earlier segment. Reordering the steps, or
                    // changing any byte index or format, alters all later segments and so the key
                    // for the same machine.
                    hash = md5.ComputeHash(System.Text.Encoding.Unicode.GetBytes(key));
                    key = key+hash[6].ToString(StringResources.KeyVerifier.ue(2218));
                    key = key+hash[7].ToString(StringResources.KeyVerifier.ue(2226))+StringResources.KeyVerifier.ue(2234);
                }
                if(useMacAddress)
                {
                    byte[] hash;
                    hash = md5.ComputeHash(System.Text.Encoding.Unicode.GetBytes(GetPrimaryMacAddress()));
                    key = key+hash[3].ToString(StringResources.KeyVerifier.ue(2240));
                    key = key+hash[11].ToString(StringResources.KeyVerifier.ue(2248))+StringResources.KeyVerifier.ue(2256);
                }
                else
                {
                    byte[] hash;
                    hash = md5.ComputeHash(System.Text.Encoding.Unicode.GetBytes(key));
                    key = key+hash[15].ToString(StringResources.KeyVerifier.ue(2262));
                    key = key+hash[7].ToString(StringResources.KeyVerifier.ue(2270))+StringResources.KeyVerifier.ue(2278);
                }
                if(useCombinedIds)
                {
                    byte[] hash;
                    hash = md5.ComputeHash(System.Text.Encoding.Unicode.GetBytes(GetCombinedWmiIds()));
                    key = key+hash[3].ToString(StringResources.KeyVerifier.ue(2284));
                    key = key+hash[11].ToString(StringResources.KeyVerifier.ue(2292))+StringResources.KeyVerifier.ue(2300);
                }
                else
                {
                    byte[] hash;
                    hash = md5.ComputeHash(System.Text.Encoding.Unicode.GetBytes(key));
                    key = key+hash[2].ToString(StringResources.KeyVerifier.ue(2306));
                    key = key+hash[14].ToString(StringResources.KeyVerifier.ue(2314))+StringResources.KeyVerifier.ue(2322);
                }
                if(useAdapterMac)
                {
                    byte[] hash;
                    hash = md5.ComputeHash(System.Text.Encoding.Unicode.GetBytes(GetMacByAdapterIndex()));
                    key = key+hash[3].ToString(StringResources.KeyVerifier.ue(2328));
                    key = key+hash[11].ToString(StringResources.KeyVerifier.ue(2336))+StringResources.KeyVerifier.ue(2344);
                }
                else
                {
                    byte[] hash;
                    hash = md5.ComputeHash(System.Text.Encoding.Unicode.GetBytes(key));
                    key = key+hash[1].ToString(StringResources.KeyVerifier.ue(2350));
                    key = key+hash[9].ToString(StringResources.KeyVerifier.ue(2358))+StringResources.KeyVerifier.ue(2366);
                }
                if(useSystemUuid)
                {
                    byte[] hash;
                    hash = md5.ComputeHash(System.Text.Encoding.Unicode.GetBytes(GetSystemUuid()));
                    key = key+hash[3].ToString(StringResources.KeyVerifier.ue(2372));
                    // Unlike the earlier steps, the last step appends nothing after its second
                    // byte.
                    key = key+hash[11].ToString(StringResources.KeyVerifier.ue(2380));
                }
                else
                {
                    byte[] hash;
                    hash = md5.ComputeHash(System.Text.Encoding.Unicode.GetBytes(key));
                    key = key+hash[6].ToString(StringResources.KeyVerifier.ue(2388));
                    key = key+hash[8].ToString(StringResources.KeyVerifier.ue(2396));
                }
            }
            finally
            {
                System.Threading.Monitor.Exit(HashSyncRoot);
            }
            return key;
        }
    }
}
