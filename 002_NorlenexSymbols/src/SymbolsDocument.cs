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

        public void AddText(string text)
        {

        }

        public void RfreshSymbolsLayout()
        {
            // Every block must be a Paragraph; the foreach cast throws InvalidCastException on any
            // other block type.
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
