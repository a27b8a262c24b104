using System.Collections.Generic;
using System.Globalization;
using System.Windows;
using System.Windows.Media;

namespace Utils
{
    public static class TextUtil
    {
        /// <summary>
        /// Formats the text elements of the text and wraps them into rows no wider than width,
        /// counting characterSpacing between pieces. A line break ends a row; a blank line or a
        /// trailing line break gives no row. A piece wider than width stands alone on its row.
        /// </summary>
        public static List<List<FormattedText>> GetRows(double width, string text, FontFamily fontFamily, double fontSize, double characterSpacing, Brush foreground, FontStyle fontStyle, FontWeight fontWeight, FontStretch fontStretch, TextFormattingMode formattingMode)
        {
            Typeface typeface = new Typeface(fontFamily, fontStyle, fontWeight, fontStretch);
            List<List<FormattedText>> rows = new List<List<FormattedText>>();
            List<FormattedText> row = new List<FormattedText>();
            rows.Add(row);
            double rowWidth = 0;
            foreach (string piece in StringUtil.SplitToStringList(text))
            {
                if (piece == "\r")
                {
                    continue;
                }
                if (piece == "\n" || piece == "\r\n")
                {
                    row = new List<FormattedText>();
                    rows.Add(row);
                    rowWidth = 0;
                    continue;
                }
                FormattedText formattedText = new FormattedText(piece, CultureInfo.CurrentCulture, FlowDirection.LeftToRight, typeface, fontSize, foreground, null, formattingMode);
                double pieceWidth = formattedText.GetActualWidth();
                if (row.Count > 0 && rowWidth + characterSpacing + pieceWidth > width)
                {
                    row = new List<FormattedText>();
                    rows.Add(row);
                    rowWidth = 0;
                }
                rowWidth += (row.Count > 0 ? characterSpacing : 0) + pieceWidth;
                row.Add(formattedText);
            }
            rows.RemoveAll(r => r.Count == 0);
            return rows;
        }

        /// <summary>
        /// The advance width including trailing whitespace, so that a space takes room.
        /// </summary>
        public static double GetActualWidth(this FormattedText formattedText)
        {
            return formattedText.WidthIncludingTrailingWhitespace;
        }
    }
}
