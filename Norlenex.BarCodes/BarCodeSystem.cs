namespace Norlenex.BarCodes
{
    /// <summary>
    /// The barcode symbologies a BarCode symbol can be drawn in. The number of each value is what
    /// a stored symbol text holds.
    /// </summary>
    public enum BarCodeSystem
    {
        Code128,
        Code128A,
        Code128B,
        Code128C,
        /// <summary>
        /// Interleaved 2 of 5.
        /// </summary>
        Code2of5,
        Code39,
        /// <summary>
        /// Code 39 with the full ASCII set, written as pairs of Code 39 characters.
        /// </summary>
        Code39Extended,
        /// <summary>
        /// Code 128 with its code sets chosen for the text.
        /// </summary>
        Auto,
        Datamatrix,
        PDF417,
        EAN_8,
        EAN_13,
        QR,
        UPCA,
        UPCE,
        /// <summary>
        /// GS1 DataBar Omnidirectional.
        /// </summary>
        RSS14
    }
}
