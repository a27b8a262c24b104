namespace TubeMarking.Models
{
    /// <summary>
    /// How the text of a label runs.
    /// </summary>
    public enum TextDirection
    {
        Horizontal,
        Vertical,
        TopToBottom
    }
}
