namespace Norlenex.BarCodes.Encoders
{
    /// <summary>
    /// UPC-E, through ZXing's writer.
    /// </summary>
    public class UPCEEncoder : ZXingEncoder
    {
        public UPCEEncoder()
        {
            this.CodeSystem = BarCodeSystem.UPCE;
        }
    }
}
