  /*
   * Base for symbol view models, holding the wrapped symbol, which is set once at construction.
   */
  using Utils.MVVM;

  namespace Norlenex.Symbols.ViewModels
  {
    public abstract class SymbolViewModel : ObservableObject
    {
      public SymbolViewModel(Symbol symbol)
      {
        Model = symbol;
      }

      public Symbol Model { get; private set; }
    }
  }
