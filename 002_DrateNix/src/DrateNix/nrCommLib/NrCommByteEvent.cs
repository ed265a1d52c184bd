using System;
using System.ComponentModel;

namespace DrateNix.nrCommLib
{
    /// <summary>
    /// Klasa dogadjaja koji reaguje na bajtove stignute u RxBuffer
    /// </summary>
    [Serializable]
    [LicenseProvider(typeof(Licensing.DecryptingLicenseProvider))]
    [ToolboxItemAttribute(false)]
    public class NrCommByteEvent
    {
        /// <summary>
        /// Privatna promenljiva za numerisanje karakter stringa koje trebaju pristignuti
        /// </summary>
        private int state;
        /// <summary>
        /// Sequence of bytes for compare
        /// </summary>
        private byte[] sequence;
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
        public NrCommByteEvent()
        { }

        /// <summary>
        /// Konstruktor sa zadatim nizom bajtova koji se sravnjuje sa RxBuffer-om
        /// </summary>
        public NrCommByteEvent(byte[] seq)
        {
            // Going through the setter copies the bytes and restarts matching.
            Sequence = seq;
        }

        /// <summary>
        /// Property Sequence for automatizam of copying and reseting
        /// </summary>
        public byte[] Sequence
        {
            get { return sequence; }
            set
            {
                // The array is reused only when the length is unchanged. A null value throws
                // because its Length is read.
                if ((sequence == null) || (value.Length != sequence.Length))
                    sequence = new byte[value.Length];
                // The copy decouples the pattern from the caller's array, so later edits there
                // have no effect.
                Array.Copy(value, sequence, value.Length);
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
        public bool IsEvent(byte byteChar)
        {
            bool Ret = false;
            // Sequence must be set before the first call, because the default constructor leaves
            // it null. An empty sequence never fires.
            if (sequence.Length == 0) return Ret;

            // On a mismatch, a byte equal to sequence[0] starts a new match at position 1, and any
            // other byte restarts at 0. For {0x02, 0x03}, input 0x02, 0x02, 0x03 fires on 0x03.
            if (sequence[state] != byteChar)
                state = sequence[0] == byteChar ? 1 : 0;
            else
            {
                state++;
                // Resetting after a full match lets the same sequence fire again.
                if (state >= sequence.Length)
                {
                    Reset();
                    Ret = true;
                }
            }
            return Ret;
        }

        /// <summary>
        /// Provera stanja, da li je sravnjivanje sekvence u toku
        /// </summary>
        public bool IsActiveCurrentState()
        {
            return state > 0;
        }

        static NrCommByteEvent()
        {
            // A failed check makes the type initializer throw, leaving NrCommByteEvent unusable
            // for the rest of the AppDomain.
            LicenseManager.Validate(typeof(NrCommByteEvent));
        }
    }
}
