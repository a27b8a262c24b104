namespace Norlenex.BarCodes
{
    /// <summary>
    /// Where the human-readable text stands beside the bars.
    /// </summary>
    public enum TextPosition
    {
        Hide,
        Bottom,
        Top
    }
}
