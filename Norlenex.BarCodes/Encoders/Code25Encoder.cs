namespace Norlenex.BarCodes.Encoders
{
    /// <summary>
    /// Interleaved 2 of 5, through ZXing's writer.
    /// </summary>
    public class Code25Encoder : ZXingEncoder
    {
        public Code25Encoder()
        {
            this.CodeSystem = BarCodeSystem.Code2of5;
        }
    }
}
