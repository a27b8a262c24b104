/*
 * A FlowDocument that callers fill through AddText, where each call appends one new Paragraph
 * holding a single Run with the given text after any blocks already present.
 */
using System.Windows;
using System.Windows.Controls;
using System.Windows.Documents;
using Utils;

namespace Norlenex.Symbols
{
    public class SymbolsDocument : FlowDocument
    {
        public SymbolsDocument()
        {

        }

        /// <summary>
        /// Adds the text to the document in a paragraph of its own.
        /// </summary>
        public void AddText(string text)
        {
            // Blocks appear in call order, and an empty string still adds an empty paragraph.
            this.Blocks.Add(new Paragraph(new Run(text)));
        }

        public void RfreshSymbolsLayout()
        {
            foreach (Paragraph paragraph in this.Blocks)
            {
                foreach (Inline inline in paragraph.Inlines)
                {
                    var container = new InlineUIContainer();
                }
            }
        }
    }
}
