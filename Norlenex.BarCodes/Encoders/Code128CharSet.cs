namespace Norlenex.BarCodes.Encoders
{
    /// <summary>
    /// The Code 128 code set that a Code128Encoder is held to.
    /// </summary>
    public enum Code128CharSet
    {
        A,
        B,
        C
    }
}
