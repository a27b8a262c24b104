/*
 * Encodes sample data with the barcode encoders and reads the modules back with ZXing's
 * one-dimensional readers, checking lengths, check digits and which text each system accepts.
 * ToRow turns an encoder's bool modules into a padded BitArray, so the output of Encode can go
 * straight into a reader's decodeRow. The theory cases list text that each system must reject.
 */
using Norlenex.BarCodes;
using Norlenex.BarCodes.Encoders;
using Xunit;
using ZXing;
using ZXing.Common;
using ZXing.OneD;
using ZXing.OneD.RSS;

namespace Tests
{
    public class BarCodeTests
    {
        /// <summary>
        /// The modules as one row of an image, with a quiet zone on both sides.
        /// </summary>
        private static BitArray ToRow(bool[] modules)
        {
            // Twenty extra bits, ten on each side, stay false so the reader finds a light margin
            // before the first bar and after the last; module i lands at bit i + 10.
            BitArray row = new BitArray(modules.Length + 20);
            for (int i = 0; i < modules.Length; i++)
            {
                if (modules[i])
                {
                    row[i + 10] = true;
                }
            }
            return row;
        }

        [Fact]
        public void EAN13EncodesThroughZXingAndReadsBack()
        {
            EAN13Encoder encoder = new EAN13Encoder { Text = "590123412345" };

            bool[] modules = encoder.Encode();

            // An EAN-13 row is 95 modules; the 12 entered digits read back as 13, so the encoder
            // appends the check digit 7 itself.
            Assert.Equal(95, modules.Length);
            Assert.Equal(95, encoder.GetLength());
            Result result = new EAN13Reader().decodeRow(0, ToRow(modules), null);
            Assert.Equal("5901234123457", result.Text);
        }

        [Fact]
        public void Code128CharSetIsPassedOnToTheWriter()
        {
            // Set C holds digits in pairs only, where the automatic choice can switch sets.
            Assert.True(new Code128Encoder { Text = "12345" }.IsValid());
            Assert.False(new Code128Encoder { Text = "12345", CharSet = Code128CharSet.C }.IsValid());
            // Set B writes each digit alone, where the automatic choice writes pairs in set C.
            Code128Encoder setB = new Code128Encoder { Text = "1234", CharSet = Code128CharSet.B };
            // The 22-module difference shows that set B was used rather than the automatic choice,
            // and the reader still returns the same four digits.
            Assert.Equal(new Code128Encoder { Text = "1234" }.GetLength() + 22, setB.GetLength());
            Assert.Equal("1234", new Code128Reader().decodeRow(0, ToRow(setB.Encode()), null).Text);
        }

        [Theory]
        [InlineData("0001234567890")]
        [InlineData("2001234567890")]
        [InlineData("9999999999999")]
        [InlineData("0000000000000")]
        [InlineData("0950110153000")]
        public void RSS14ReadsBackWithItsCheckDigit(string itemNumber)
        {
            bool[] modules = new RSS14Encoder { Text = itemNumber }.Encode();

            // One row of this symbol is 96 modules long.
            Assert.Equal(96, modules.Length);
            // The reader takes a pair as found once it has seen it on three rows.
            RSS14Reader reader = new RSS14Reader();
            reader.decodeRow(0, ToRow(modules), null);
            reader.decodeRow(1, ToRow(modules), null);
            Result result = reader.decodeRow(2, ToRow(modules), null);
            // The reader returns the 13 digits plus a check digit, so the expected text is built
            // with the encoder's own GetCheckDigit.
            Assert.Equal(itemNumber + RSS14Encoder.GetCheckDigit(itemNumber), result.Text);
        }

        [Theory]
        [InlineData(BarCodeSystem.EAN_13, "59012341234A")]
        [InlineData(BarCodeSystem.Code39, "abc")]
        [InlineData(BarCodeSystem.RSS14, "12345")]
        [InlineData(BarCodeSystem.RSS14, "00012345678900")]
        [InlineData(BarCodeSystem.QR, "")]
        public void IsValidIsFalseForTextTheSystemCannotHold(BarCodeSystem system, string text)
        {
            // ZXingEncoder covers every system in these cases except RSS14, which has its own
            // encoder.
            EncoderBase encoder = system == BarCodeSystem.RSS14 ? new RSS14Encoder() : (EncoderBase)new ZXingEncoder { CodeSystem = system };
            encoder.Text = text;

            Assert.False(encoder.IsValid());
        }

        [Fact]
        public void ExtendedCode39AndAFullItemNumberAreValid()
        {
            Assert.True(new ZXingEncoder { CodeSystem = BarCodeSystem.Code39Extended, Text = "abc" }.IsValid());
            Assert.True(new RSS14Encoder { Text = "00012345678905" }.IsValid());
        }

        [Fact]
        public void QRCodeGivesItsRowsEndToEnd()
        {
            ZXingEncoder encoder = new ZXingEncoder { CodeSystem = BarCodeSystem.QR, Text = "Norlenex" };

            int width = encoder.GetLength();

            // This short text fits a 21-by-21 QR code, and Encode returns the rows one after
            // another, so its length is the width squared.
            Assert.Equal(21, width);
            Assert.Equal(width * width, encoder.Encode().Length);
        }
    }
}
