  /*
   * Backs a symbol picker: it offers symbol categories and, whenever the selected one changes,
   * refills Symbols from SymbolsManager, wrapping emoji and text symbols as string items and the
   * rest as image items.
   */
  using System.Collections.Generic;
  using System.Linq;
  using Utils;
  using Utils.MVVM;

  namespace Norlenex.Symbols.ViewModels
  {
    public class SymbolsToolViewModel : ObservableObject
    {
      private List<SymbolType> _symbolTypes;
      private SymbolType _selectedSymbolType;

      public SymbolsToolViewModel()
      {
        this.Symbols = new ThreadSafeObservableCollection<SymbolViewModel>();
        // Symbols exists before the selection is set, because the setter's Refresh clears and
        // fills it.
        SelectedSymbolType = SymbolType.Common;
      }

      public SymbolsToolViewModel(List<SymbolType> types)
      {
        _symbolTypes = types;

        this.Symbols = new ThreadSafeObservableCollection<SymbolViewModel>();
        // An empty list selects the enum's default value.
        SelectedSymbolType = _symbolTypes.FirstOrDefault();
      }

      public List<SymbolType> SymbolTypes
      {
        get
        {
          // Built once from every enum value minus the six types that are not offered as
          // categories.
          if (_symbolTypes == null)
          {
            _symbolTypes = EnumHelper.GetValueList<SymbolType>();
            _symbolTypes.Remove(SymbolType.Text);
            _symbolTypes.Remove(SymbolType.SerialNumber);
            _symbolTypes.Remove(SymbolType.Superscript);
            _symbolTypes.Remove(SymbolType.Subscript);
            _symbolTypes.Remove(SymbolType.Image);
            _symbolTypes.Remove(SymbolType.BarCode);
          }
          return _symbolTypes;
        }
      }

      public SymbolType SelectedSymbolType
      {
        get { return _selectedSymbolType; }
        set
        {
          if (_selectedSymbolType != value)
          {
            _selectedSymbolType = value;
            OnPropertyChanged(() => SelectedSymbolType);
            // Refresh reads the field, so it runs only after the new value is stored.
            Refresh();
          }
        }
      }

      public void Refresh()
      {
        this.Symbols.Clear();
        IEnumerable<Symbol> symbols = SymbolsManager.GetSymbols(_selectedSymbolType);
        foreach (var symbol in symbols)
        {
          // Emoji and text symbols are shown as their characters, and every other type as a
          // 24-pixel bitmap.
          if (symbol.SymbolType == SymbolType.Emoji || symbol.SymbolType == SymbolType.Text)
          {
            Symbols.Add(new StringSymbolViewModel(symbol));
          }
          else
          {
            Symbols.Add(new ImageSymbolViewModel(symbol));
          }
        }
      }

      public ThreadSafeObservableCollection<SymbolViewModel> Symbols { get; private set; }
    }
  }
