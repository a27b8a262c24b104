namespace Norlenex.BarCodes.Encoders
{
    /// <summary>
    /// UPC-A, through ZXing's writer.
    /// </summary>
    public class UPCAEncoder : ZXingEncoder
    {
        public UPCAEncoder()
        {
            this.CodeSystem = BarCodeSystem.UPCA;
        }
    }
}
