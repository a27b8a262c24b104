namespace Norlenex.BarCodes.Encoders
{
    /// <summary>
    /// EAN-8, through ZXing's writer.
    /// </summary>
    public class EAN8Encoder : ZXingEncoder
    {
        public EAN8Encoder()
        {
            this.CodeSystem = BarCodeSystem.EAN_8;
        }
    }
}
