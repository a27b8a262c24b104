  /*
   * Layout record for one symbol: its position along the line and its measured width and height.
   */
  using System.Windows;

  namespace Norlenex.Symbols
  {
    public class SymbolPositionInfo
    {
      public Symbol Symbol { get; set; }

      public Point Position { get; set; }

      public double Width { get; set; }

      public double Height { get; set; }
    }
  }
