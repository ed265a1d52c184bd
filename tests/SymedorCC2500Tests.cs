using System.Linq;
using GARNOZA;
using Xunit;

namespace Tests
{
    public class SymedorCC2500Tests
    {
        // The settings report for a sweep set up as StartSweep does it: base 2400 MHz, start
        // 2500 MHz, a 32.5 kHz step (10 steps of 3.25 kHz), and the PLL values MaximCalcRegs gives
        // for 2500 MHz (2500 / 13 = 192.3077: N 192, F 0.3077 * 4000 = 1231). Worked out by hand:
        //  1..3   FreqRegs = floor(2400 * 65536 / 26) = 6049476 = 0x5C4EC4
        //  4, 5   step 0.0325 MHz: E = 0 since 256 * (1024 * 0.0325 - 26) / 26 = 71.7 <= 255; the
        //         largest M with 26 / 2^18 * (256 + M) <= 0.0325 is 71 (0.032433; 72 gives 0.032532)
        //  11..14 2500000 - 2400000 + 32.5 kHz -> 100032 = 0x000186C0
        //  15..17 32.5 * 1000 = 32500 = 0x007EF4
        [Fact]
        public void WriteRfSettingsGivesTheSettingsReport()
        {
            symedorCC2500 rf = new symedorCC2500();
            rf.CC2500Freq = 2400.0;
            byte[] buffer = new byte[64];

            rf.WriteRfSettings(2500.0, 32.5, 5, 2, 256, 1, 192, 1231, 10, buffer);

            byte[] expected =
            {
                0x02,
                0xC4, 0x4E, 0x5C,
                71, 0,
                5, 2,
                0x00, 0x01,
                1,
                0xC0, 0x86, 0x01, 0x00,
                0xF4, 0x7E, 0x00,
                0xC0, 0x00, 0x00, 0x00,
                0xCF, 0x04, 0x00, 0x00,
                0x0A, 0x00
            };
            Assert.Equal(expected, buffer.Take(28).ToArray());
        }

        // A base below the synthesiser's 100 MHz is clamped to it: floor(100 * 65536 / 26) =
        // 252061 gives 99.999786 MHz, under the range, so the register is nudged up to 252062 =
        // 0x03D89E (100.000183 MHz).
        [Fact]
        public void WriteRfSettingsClampsABaseBelowTheRange()
        {
            symedorCC2500 rf = new symedorCC2500();
            rf.CC2500Freq = 50.0;
            byte[] buffer = new byte[28];

            rf.WriteRfSettings(60.0, 32.5, 5, 2, 256, 1, 0, 0, 0, buffer);

            Assert.Equal(new byte[] { 0x9E, 0xD8, 0x03 }, buffer.Skip(1).Take(3).ToArray());
        }

        // The spacing bytes (M, E) that a sweep from 2500 MHz sends after sweeps with each step in
        // turn, on one analyser.
        private static byte[] SpacingAfter(params double[] stepsKhz)
        {
            symedorCC2500 rf = new symedorCC2500();
            rf.CC2500Freq = 2400.0;
            byte[] buffer = new byte[28];
            foreach (double step in stepsKhz)
                rf.WriteRfSettings(2500.0, step, 5, 2, 256, 1, 0, 0, 0, buffer);
            return buffer.Skip(4).Take(2).ToArray();
        }

        // The channel spacing is 26 / 2^18 * (256 + M) * 2^E MHz. For 150 kHz, M would be 1256
        // with E 0 and 500 with E 1, so E grows to 2 (M 122.1); the largest M that stays within
        // 0.15 MHz is then 122 (0.149963; 123 gives 0.150360).
        [Fact]
        public void WriteRfSettingsWidensTheStepExponentUntilTheMantissaFits()
        {
            Assert.Equal(new byte[] { 122, 2 }, SpacingAfter(150));
        }

        // E stops at 3; 1 MHz is wider than the widest spacing (M 255, E 3: 0.405457 MHz), which
        // is used instead.
        [Fact]
        public void WriteRfSettingsCapsTheStepAtTheWidestSpacing()
        {
            Assert.Equal(new byte[] { 255, 3 }, SpacingAfter(1000));
        }

        // A step under the narrowest spacing (M 0, E 0: 25.391 kHz) leaves the spacing of the
        // previous sweep in place.
        [Fact]
        public void WriteRfSettingsKeepsThePreviousSpacingForAStepBelowTheNarrowest()
        {
            Assert.Equal(new byte[] { 122, 2 }, SpacingAfter(150, 20));
        }

        // CalcBW(M, E) = 26 / (8 * (4 + M) * 2^E) MHz, rounded to 6 places: M 3, E 3 is the
        // narrowest setting that fillBwSelector offers.
        [Fact]
        public void CalcBWGivesTheChannelFilterBandwidth()
        {
            symedorCC2500 rf = new symedorCC2500();

            Assert.Equal(0.058036, rf.CalcBW(3, 3));
        }
    }
}
