/*
 * Static helpers that parse Int32 and Single values, optionally with a default, and format
 * integers in octal.
 */
using System;
using System.Text;
using System.Globalization;
using System.ComponentModel;

namespace DrateNix.nrCommLib
{
    /// <summary>
    /// Some handy functions needed
    /// </summary>
    [LicenseProvider(typeof(Licensing.DecryptingLicenseProvider))]
    public static class NrUtils
    {
        /// <summary>
        /// Falls back to def for null, empty or non-numeric input; for example, StrToIntDef("12x",
        /// 5) returns 5.
        /// </summary>
        public static int StrToIntDef(string s, int def)
        {
            int res;
            if (!Int32.TryParse(s, out res)) res = def;
            return res;
        }

        public static Boolean TryParse(String s, out Int32 res) 
        { 
            return Int32.TryParse(s, out res); 
        }

       public static Boolean TryParse(String s, NumberStyles style, IFormatProvider provider, out Int32 res)
       {
           return Int32.TryParse(s, style, provider, out res);
       }

        public static Boolean TryParse(String s, NumberStyles style, IFormatProvider provider, out Single res)
        {
            return Single.TryParse(s, style, provider, out res);
        }

       /// <summary>
       /// Emits the low three bits as one digit and inserts it at the front, then shifts. For
       /// example, 10 gives "2", then 1, producing "12". The unsigned shift makes -1 give
       /// "37777777777", and the do-while makes 0 give "0".
       /// </summary>
       public static string IntToOct(int val)
       {
           StringBuilder sb = new StringBuilder();
           do
           {
               sb.Insert(0, ((byte)val & 7).ToString());
               val = (int)((uint)val >> 3);
           } while (val != 0);
           return sb.ToString();
       }

        static NrUtils()
        {
            LicenseManager.Validate(typeof(NrUtils));
        }
    }
}
