/*
 * Turns a string key and a byte array into transformed bytes by building a
 * KeyTokenLicenseProvider.De from the key and running its AMe. The type initializer applies the
 * same public-key-token check as the other licensing types.
 */
using App.Licensing.Encoding;
using App.Licensing;
using OEe;
using App.Diagnostics;
using OKe;
using App.Licensing2;
using fe;
using System;

namespace App.Licensing.Encoding {
  internal class LicenseEncoder {
    static LicenseEncoder() {
      if(LicenseGuard.dSe(Convert.ToBase64String(typeof(LicenseEncoder).Assembly.GetName().GetPublicKeyToken()), "l1e") != "chPx3AuY+Tna522A0iYTcxzwMu+Qum8gC+qYqvpm7SE=") {
        while(true) {
          LicenseGuard.ce4DmfsmSrOT856tDgfrkMb();
        }
      }
    }
    public LicenseEncoder() {
      TraceHelper.Reset();
    }
    /// <summary>
    /// A new transform is built on each call, so nothing carries over between calls.
    /// </summary>
    public static byte[] TransformWithKey(string key, byte[] data) {
      KeyTokenLicenseProvider.De transform = new KeyTokenLicenseProvider.De(key);
      return transform.AMe(data);
    }
  }
}
