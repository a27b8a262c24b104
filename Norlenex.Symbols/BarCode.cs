  /*
   * Bar code symbol that also carries a code system and a text position, and writes both as
   * numbers between its type and its data in its markup.
   */
  using System.Windows;
  using Norlenex.BarCodes;

  namespace Norlenex.Symbols
  {
    public class BarCode : Symbol
    {
      public BarCode()
      {
        SymbolType = SymbolType.BarCode;
      }

      public BarCodeSystem CodeSystem { get; set; }
      public TextPosition TextPosition { get; set; }

      public override string GetText(int? pageIndex = null)
      {
        return Symbol.SymbolStartSting + (int)SymbolType + "-" + (int)CodeSystem + "-" + (int)TextPosition + "-" + Data + "]";
      }
    }
  }
