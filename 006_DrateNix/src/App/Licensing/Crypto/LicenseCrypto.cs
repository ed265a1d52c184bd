/*
 * Checks and extracts license bytes through KeyTokenLicenseProvider, and encrypts and decrypts
 * data with Rijndael in CBC mode using key and IV values held in that provider's static fields.
 * VerifyLicense and ExtractLicense both take the provider's shared lock object and make the same
 * dNe call, differing only in its final three flags. ExtractLicense clears the static LicenseBytes
 * field and returns whatever the provider call leaves there. The type initializer runs a
 * public-key-token check before any member can be used.
 */
using System.IO;
using System.Security.Cryptography;
using System.Text;
using App.Diagnostics;
using App.Licensing2;
using App.Licensing.State;
using fe;
using System.Windows.Forms;
using System;
using System.Reflection;

namespace App.Licensing.Crypto {
  internal class LicenseCrypto {
    static LicenseCrypto() {
      // A value derived from the assembly's public key token is compared with a fixed string; on
      // mismatch the loop never ends, so type initialization never completes and the first thread
      // touching this type never returns.
      if(LicenseGuard.dSe(Convert.ToBase64String(typeof(LicenseCrypto).Assembly.GetName().GetPublicKeyToken()), "lse") != "mDCc61u3xvGHG7hxy1AxJe5l+1Vl2H7Uj/TaquWEWwI=") {
        while(true) {
          LicenseGuard.ce4DmfsmSrOT856tDgfrkMb();
        }
      }
      TraceHelper.Reset();
      // Starts as an empty array, so readers see an empty result rather than null before any
      // extraction.
      LicenseBytes = new byte[0];
    }
    public LicenseCrypto() {
      TraceHelper.Reset();
    }
    /// <summary>
    /// Shared output slot filled during the provider call made by ExtractLicense.
    /// </summary>
    internal static byte[] LicenseBytes;
    /// <summary>
    /// Returns true only when dNe returns a non-null object; the data goes in the same argument
    /// slot that ExtractLicense uses.
    /// </summary>
    public static bool VerifyLicense(byte[] data) {
      lock(KeyTokenLicenseProvider.jWe) {
        if(new KeyTokenLicenseProvider().dNe(null, typeof(LicenseState), null, true, false, false, false, "", "", data, false, true, false) != null) {
          return (true);
        }
        return (false);
      }
    }
    public static byte[] ExtractLicense(byte[] data) {
      // Cleared first, so a call that stores nothing returns an empty array instead of bytes left
      // over from an earlier call.
      LicenseBytes = new byte[0];
      lock(KeyTokenLicenseProvider.jWe) {
        new KeyTokenLicenseProvider().dNe(null, typeof(LicenseState), null, true, false, false, false, "", "", data, false, false, true);
      }
      return LicenseBytes;
    }
    /// <summary>
    /// Padding is the RijndaelManaged default, PKCS7, with a 16-byte block, so output is rounded up
    /// to the next whole block: 20 input bytes become 32, and 16 become 32.
    /// </summary>
    public static byte[] EncryptData(byte[] data) {
      var result = data;
      var input = result;
      RijndaelManaged cipher = new RijndaelManaged();
      cipher.Mode = CipherMode.CBC;
      ICryptoTransform encryptor = cipher.CreateEncryptor(KeyTokenLicenseProvider.jue, KeyTokenLicenseProvider.jGe);
      MemoryStream output = new MemoryStream();
      CryptoStream cryptoStream = new CryptoStream(output, encryptor, CryptoStreamMode.Write);
      cryptoStream.Write(input, 0, input.Length);
      // FlushFinalBlock writes the padded last block; without it the output would lack its final
      // block.
      cryptoStream.FlushFinalBlock();
      result = output.ToArray();
      output.Close();
      return result;
    }
    /// <summary>
    /// Uses the same key and IV as EncryptData to reverse it; any exception, such as bad padding
    /// from truncated input, is caught and returned as null, so callers must check for null.
    /// </summary>
    public static byte[] DecryptData(byte[] data) {
      try {
        var input = data;
        RijndaelManaged cipher = new RijndaelManaged();
        cipher.Mode = CipherMode.CBC;
        ICryptoTransform decryptor = cipher.CreateDecryptor(KeyTokenLicenseProvider.jue, KeyTokenLicenseProvider.jGe);
        MemoryStream output = new MemoryStream();
        CryptoStream cryptoStream = new CryptoStream(output, decryptor, CryptoStreamMode.Write);
        cryptoStream.Write(input, 0, input.Length);
        cryptoStream.FlushFinalBlock();
        byte[] result = output.ToArray();
        output.Close();
        cryptoStream.Close();
        return result;
      } catch {
        return null;
      }
    }
    /// <summary>
    /// The MD5 of GetKeyBytes, always 16 bytes long.
    /// </summary>
    public static byte[] ComputeKeyHash() {
      MD5 hasher = new MD5CryptoServiceProvider();
      byte[] hash = hasher.ComputeHash(GetKeyBytes());
      return hash;
    }
    internal static byte[] GetKeyBytes() {
      // Encoding.Unicode is little-endian UTF-16 with two bytes per character, so a 10-character
      // string yields 20 bytes.
      return (Encoding.Unicode.GetBytes(LicenseGuard.MVe(13942)));
    }
  }
}
