using System;
using ZXing.Common;
using ZXing.OneD;

namespace Norlenex.BarCodes.Encoders
{
    /// <summary>
    /// Code 128, held to CharSet when it is set; without it the writer chooses its code sets.
    /// </summary>
    public class Code128Encoder : ZXingEncoder
    {
        public Code128Encoder()
        {
            this.CodeSystem = BarCodeSystem.Code128;
        }

        public Code128CharSet? CharSet { get; set; }

        protected override EncodingOptions GetOptions()
        {
            Code128EncodingOptions options = new Code128EncodingOptions { Margin = 0 };
            if (this.CharSet != null)
            {
                options.ForceCodeset = (Code128EncodingOptions.Codesets)Enum.Parse(typeof(Code128EncodingOptions.Codesets), this.CharSet.ToString());
            }
            return options;
        }
    }
}
