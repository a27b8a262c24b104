namespace Norlenex.BarCodes.Encoders
{
    /// <summary>
    /// EAN-13, through ZXing's writer.
    /// </summary>
    public class EAN13Encoder : ZXingEncoder
    {
        public EAN13Encoder()
        {
            this.CodeSystem = BarCodeSystem.EAN_13;
        }
    }
}
