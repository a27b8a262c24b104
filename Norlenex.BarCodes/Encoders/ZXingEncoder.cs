using System;
using System.Collections.Generic;
using System.Linq;
using ZXing;
using ZXing.Common;

namespace Norlenex.BarCodes.Encoders
{
    /// <summary>
    /// Encodes Text through ZXing's writer for CodeSystem.
    /// </summary>
    public class ZXingEncoder : EncoderBase
    {
        private static readonly Dictionary<BarCodeSystem, BarcodeFormat> Formats = new Dictionary<BarCodeSystem, BarcodeFormat>
        {
            { BarCodeSystem.Auto, BarcodeFormat.CODE_128 },
            { BarCodeSystem.Code128, BarcodeFormat.CODE_128 },
            { BarCodeSystem.Code2of5, BarcodeFormat.ITF },
            { BarCodeSystem.Code39, BarcodeFormat.CODE_39 },
            { BarCodeSystem.Code39Extended, BarcodeFormat.CODE_39 },
            { BarCodeSystem.EAN_8, BarcodeFormat.EAN_8 },
            { BarCodeSystem.EAN_13, BarcodeFormat.EAN_13 },
            { BarCodeSystem.UPCA, BarcodeFormat.UPC_A },
            { BarCodeSystem.UPCE, BarcodeFormat.UPC_E },
            { BarCodeSystem.QR, BarcodeFormat.QR_CODE },
            { BarCodeSystem.Datamatrix, BarcodeFormat.DATA_MATRIX },
            { BarCodeSystem.PDF417, BarcodeFormat.PDF_417 }
        };

        /// <summary>
        /// The characters of Code 39 itself; the extended system writes the others as pairs of
        /// these, which ZXing's writer does for any text.
        /// </summary>
        private const string Code39Characters = "0123456789ABCDEFGHIJKLMNOPQRSTUVWXYZ-. $/+%";

        public BarCodeSystem CodeSystem { get; set; }

        public override bool[] Encode()
        {
            BitMatrix matrix = this.Write();
            bool[] modules = new bool[matrix.Width * matrix.Height];
            for (int y = 0; y < matrix.Height; y++)
            {
                for (int x = 0; x < matrix.Width; x++)
                {
                    modules[y * matrix.Width + x] = matrix[x, y];
                }
            }
            return modules;
        }

        public override int GetLength()
        {
            return this.Write().Width;
        }

        /// <summary>
        /// The options handed to the writer; the base gives no quiet zone.
        /// </summary>
        protected virtual EncodingOptions GetOptions()
        {
            return new EncodingOptions { Margin = 0 };
        }

        /// <summary>
        /// The symbol at its smallest size: one pixel a module, and one row for a linear code.
        /// </summary>
        private BitMatrix Write()
        {
            if (this.CodeSystem == BarCodeSystem.Code39 && (this.Text ?? "").Any(c => Code39Characters.IndexOf(c) < 0))
            {
                throw new ArgumentException("Code 39 holds digits, capital letters and - . $ / + % and space.");
            }
            return new MultiFormatWriter().encode(this.Text, Formats[this.CodeSystem], 0, 0, this.GetOptions().Hints);
        }
    }
}
