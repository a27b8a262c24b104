using System.Collections.Generic;
using System.Globalization;

namespace Utils
{
    public static class StringUtil
    {
        /// <summary>
        /// Cuts the text into its text elements, so that a surrogate pair (an emoji) or a letter
        /// with its combining marks stays one piece. Null gives an empty list.
        /// </summary>
        public static List<string> Split(string text)
        {
            List<string> pieces = new List<string>();
            if (text == null)
            {
                return pieces;
            }
            TextElementEnumerator enumerator = StringInfo.GetTextElementEnumerator(text);
            while (enumerator.MoveNext())
            {
                pieces.Add(enumerator.GetTextElement());
            }
            return pieces;
        }

        /// <summary>
        /// The same pieces as <see cref="Split"/>.
        /// </summary>
        public static List<string> SplitToStringList(string text)
        {
            return Split(text);
        }
    }
}
