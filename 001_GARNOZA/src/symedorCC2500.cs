/*
 * Packs a 28-byte sweep-settings message for a radio, turning frequencies in MHz into register
 * values kept in fields. WriteRfSettings first sets the 24-bit frequency word from CC2500Freq and
 * the channel-spacing mantissa and exponent from the step, then writes these with the caller's
 * sweep and PLL values, low byte first. CalcBW separately converts a bandwidth mantissa/exponent
 * pair into MHz.
 */
using System;

namespace GARNOZA {
    class symedorCC2500 {
        /// <summary>
        /// Reference frequency in MHz; every formula here divides or scales by it.
        /// </summary>
        private int FXOSC = 26;
        /// <summary>
        /// Overwritten by CalcStartFreq on each WriteRfSettings call.
        /// </summary>
        private int FreqRegs = 5825422;
        /// <summary>
        /// Set by CalcStepFreq, but left as they were when the requested step is below the smallest
        /// possible spacing.
        /// </summary>
        private byte CHANSPC_M = 0xf8;
        private byte CHANSPC_E = 2;

        private byte CHANBW_M = 2;
        private byte CHANBW_E = 0;

        public double CC2500Freq = 2800;

        public symedorCC2500() {

        }

        /// <summary>
        /// ByteBuffer must hold at least 28 bytes, indexes 0 to 27.
        /// </summary>
        public void WriteRfSettings(double fMhz, double stepKhz, byte bw, byte avg, Int16 numPts, byte numReads,
                                    UInt32 pllN, UInt32 pllF, UInt16 pllInc, Byte[] ByteBuffer) {

            UInt32 startFreqKhz = (UInt32)(CC2500Freq * 1000);
            // Holds the step times 1000, so 100 kHz is sent as 100000.
            UInt32 stepKHz = (UInt32)(stepKhz * 1000);

            // Both return values are ignored; these calls only refresh the register fields, so
            // they must run before the fields are packed.
            CalcStartFreq(CC2500Freq);
            CalcStepFreq(stepKhz);

            ByteBuffer[0] = 0x02;
            ByteBuffer[1] = (byte)(FreqRegs & 0xff);
            ByteBuffer[2] = (byte)((FreqRegs >> 8) & 0xff);
            ByteBuffer[3] = (byte)((FreqRegs >> 16) & 0xff);
            ByteBuffer[4] = CHANSPC_M;
            ByteBuffer[5] = CHANSPC_E;
            ByteBuffer[6] = bw;
            ByteBuffer[7] = avg;
            ByteBuffer[8] = (byte)(numPts & 0xff);
            ByteBuffer[9] = (byte)((numPts >> 8) & 0xff);
            ByteBuffer[10] = numReads;
            // Offset in kHz of fMhz from the base, plus one step: fMhz 2850, base 2800, step 100
            // gives 50100.
            startFreqKhz = (UInt32)(fMhz * 1000 - startFreqKhz + stepKhz);
            ByteBuffer[11] = (byte)(startFreqKhz & 0xff);
            ByteBuffer[12] = (byte)((startFreqKhz >> 8) & 0xff);
            ByteBuffer[13] = (byte)((startFreqKhz >> 16) & 0xff);
            ByteBuffer[14] = (byte)((startFreqKhz >> 24) & 0xff);
            ByteBuffer[15] = (byte)(stepKHz & 0xff);
            ByteBuffer[16] = (byte)((stepKHz >> 8) & 0xff);
            ByteBuffer[17] = (byte)((stepKHz >> 16) & 0xff);
            ByteBuffer[18] = (byte)(pllN & 0xff);
            ByteBuffer[19] = (byte)((pllN >> 8) & 0xff);
            ByteBuffer[20] = (byte)((pllN >> 16) & 0xff);
            ByteBuffer[21] = (byte)((pllN >> 24) & 0xff);
            ByteBuffer[22] = (byte)(pllF & 0xff);
            ByteBuffer[23] = (byte)((pllF >> 8) & 0xff);
            ByteBuffer[24] = (byte)((pllF >> 16) & 0xff);
            ByteBuffer[25] = (byte)((pllF >> 24) & 0xff);
            ByteBuffer[26] = (byte)(pllInc & 0xff);
            ByteBuffer[27] = (byte)((pllInc >> 8) & 0xff);

        }

        /// <summary>
        /// Clamps fMhz to 100 to 10000 MHz, stores floor(fMhz·2^16/FXOSC) in FreqRegs and returns
        /// the frequency that word actually gives.
        /// </summary>
        private double CalcStartFreq(double fMhz) {
            const double FREQ_MIN = 100;
            const double FREQ_MAX = 10000;

            double calcFreq;

            fMhz = Math.Round(fMhz, 6);

            if (fMhz < FREQ_MIN) {
                fMhz = FREQ_MIN;
            }

            if (fMhz > FREQ_MAX) {
                fMhz = FREQ_MAX;
            }

            // For 2800 MHz: 2800·65536/26 = 7057723.07, truncated to 7057723, which gives back
            // 2799.999969 MHz.
            FreqRegs = (int)((fMhz * (Math.Pow(2, 16))) / FXOSC);

            calcFreq = (FXOSC * FreqRegs) / (Math.Pow(2, 16));
            calcFreq = Math.Round(calcFreq, 6);

            // Nudges the word so the rounded frequency it gives stays inside the clamp range.
            while (calcFreq < FREQ_MIN) {
                FreqRegs++;
                calcFreq = (FXOSC * FreqRegs) / (Math.Pow(2, 16));
                calcFreq = Math.Round(calcFreq, 6);
            }

            while (calcFreq > FREQ_MAX) {
                FreqRegs--;
                calcFreq = (FXOSC * FreqRegs) / (Math.Pow(2, 16));
                calcFreq = Math.Round(calcFreq, 6);
            }

            return calcFreq;
        }

        /// <summary>
        /// Inverts spacing = FXOSC/2^18·(256+M)·2^e to find the largest spacing not above the
        /// requested step.
        /// </summary>
        private double CalcStepFreq(double fKhz) {
            double fMhz = fKhz / 1000;
            double calcFreq;

            fMhz = Math.Round(fMhz, 6);

            //find value for exponent - called MDMCFG1.CHANSPC_E 
            double e, spacingMod = 0;
            e = 0;
            calcFreq = ((double)FXOSC / Math.Pow(2, 18)) * ((double)256 + spacingMod) * Math.Pow(2, e);
            calcFreq = Math.Round(calcFreq, 6);

            // The smallest spacing, with M=0 and e=0, is 26/2^18·256 = 0.025391 MHz.
            if (fMhz < calcFreq) {
                return calcFreq;
            }

            e = 0;
            // Solves the formula for M at exponent e, raising e until M fits in a byte, up to e=3.
            spacingMod = 256 * ((1024 * Math.Pow(2, -e) * fMhz) - FXOSC) / FXOSC;
            while (spacingMod > 255) {
                e += 1;
                spacingMod = 256 * ((1024 * Math.Pow(2, -e) * fMhz) - FXOSC) / FXOSC;
                if (e == 3) {
                    break;
                }
            }

            // Counts M down from 255 until the spacing is no more than the request: 100 kHz gives
            // e=1, M=248, 0.099976 MHz.
            spacingMod = 255;
            calcFreq = ((double)FXOSC / Math.Pow(2, 18)) * ((double)256 + spacingMod) * Math.Pow(2, e);
            calcFreq = Math.Round(calcFreq, 6);

            while (calcFreq > fMhz) {
                spacingMod -= 1;
                calcFreq = ((double)FXOSC / Math.Pow(2, 18)) * ((double)256 + spacingMod) * Math.Pow(2, e);
                calcFreq = Math.Round(calcFreq, 6);
            }

            CHANSPC_M = (byte)spacingMod;
            CHANSPC_E = (byte)e;
            return calcFreq;
        }


        public double CalcBW(byte M, byte E) {
            double calcFreq;

            // M=2, E=0 gives 26/(8·6) = 0.541667 MHz.
            calcFreq = FXOSC / (8 * (4 + M) * Math.Pow(2, E));
            calcFreq = Math.Round(calcFreq, 6);

            return calcFreq;

        }


    }
}
