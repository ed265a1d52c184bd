using System;
using System.ComponentModel;
namespace DrateNix.nrCommLib
{
    /// <summary>
    /// Klasa dogadjaja koji reaguje na tekst stignut u RxBuffer
    /// </summary>
    [Serializable]
    [LicenseProvider(typeof(Licensing.DecryptingLicenseProvider))]
    [ToolboxItemAttribute(false)]
    public class NrCommEvent
    {
        /// <summary>
        /// Privatna promenljiva za numerisanje karakter stringa koje trebaju pristignuti
        /// </summary>
        private int state;
        /// <summary>
        /// Length of string for compare
        /// </summary>
        private int iLen;
        /// <summary>
        /// String to compare with incomming RxBuffer
        /// </summary>
        private string compareString;
        /// <summary>
        /// Slide tells that event should be ignored or check order, if greater than 0 order will be ignored.
        /// </summary>
        public int Order;
        /// <summary>
        /// Use this Tag like you want to get custom info.
        /// </summary>
        public int Tag;
        /// <summary>
        /// Use this Data like you want to get custom info.
        /// </summary>
        public int Data;

        /// <summary>
        /// Default constructor
        /// </summary>
        public NrCommEvent()
        { }
        /// <summary>
        /// Konstruktor sa zadatim stringom koji se sravnjuje sa RxBuffer-om
        /// </summary>
        public NrCommEvent(String aStr)
        {
            // Going through the setter caches the length and starts matching from the first
            // character.
            Str = aStr;
        }

        /// <summary>
        /// Property Str for automatizam of setting length and reseting
        /// </summary>
        public String Str
        {
            get { return compareString; }
            set 
            {
                compareString = value;
                // A null string is not accepted, since Length is read here. IsEvent compares the
                // cached length on every character.
                iLen = compareString.Length;
                // A new pattern must not inherit progress made against the old one.
                Reset();
            }
        }

        /// <summary>
        /// Resetuje numerisanje karaktera koje trebaju pristignuti
        /// </summary>
        public void Reset()
        {
            state = 0;
        }

        /// <summary>
        /// Proverava da li je stiglo sve sto je trazeno
        /// </summary>
        /// <param name="charWild">Sve pristigle vrednosti koje se nalaze na ovom mestu ce se automatski preskociti</param>
        public bool IsEvent(char charData, char charWild)
        {
            // An empty pattern never fires, and this check keeps compareString[state] from
            // indexing an empty string.
            if (iLen == 0) return false;
            bool Ret = false;

            // && binds tighter than ||, so a wildcard position matches any character, but only
            // when charWild is not '\0'. With Str "A?C" and wildcard '?', input A, x, C fires on
            // C.
            if ((charWild != '\0') && (charWild == compareString[state]) || (compareString[state] == charData))
            {
                state++;
                // Resetting after a full match lets the same pattern fire again on later input.
                if (state >= iLen)
                {
                    Reset();
                    Ret = true;
                }
            }
            else if (compareString[0] == charData
                || (charWild != '\0') && (compareString[state] == charWild))
                state = 1;
            else
                state = 0;
            return Ret;
        }

        /// <summary>
        /// Forsira dogadjaj ako se vec ispitivalo nesto. Korisnik mora proveriti da je IsPossible true. Dogadjaj je definitivan
        /// </summary>
        public bool IsEventAfterSkip()
        {
            bool Ret = false;

            // Without this check an empty pattern would fire on the first skip.
            if (iLen == 0) return false;

            // Advances one position without looking at any character. For Str "AB", after 'A' has
            // arrived, one call fires.
            state++;
            if (state >= iLen)
            {
                Reset();
                Ret = true;
            }
            return Ret;
        }

        /// <summary>
        /// Provera stanja, mozda je ovaj dogadjaj moguc
        /// </summary>
        public bool IsPossible()
        {
            // True while a partial match is in progress, which IsEventAfterSkip relies on.
            return state > 0;
        }

        static NrCommEvent()
        {
            // If validation throws, the type initializer fails and every later use of NrCommEvent
            // in the AppDomain throws TypeInitializationException.
            LicenseManager.Validate(typeof(NrCommEvent));
        }

    }

}
