  using System.Windows;
  using Utils.MVVM;

  namespace Norlenex.Symbols.ViewModels
  {
    public class StringSymbolViewModel : SymbolViewModel
    {
      private string _content;

      public StringSymbolViewModel(Symbol symbol)
        : base(symbol)
      {
        // Content starts as the symbol's Data. Later edits to Content are not written back to
        // Model.
        _content = symbol.Data;
      }

      public string Content
      {
        get { return _content; }
        set
        {
          if (_content != value)
          {
            _content = value;
            OnPropertyChanged(() => Content);
          }
        }
      }
    }
  }
