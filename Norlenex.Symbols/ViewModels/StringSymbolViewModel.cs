/*
 * Exposes a symbol's data as editable Content that writes straight into the wrapped model, raising
 * a change only when the value differs.
 */
namespace Norlenex.Symbols.ViewModels
{
    public class StringSymbolViewModel : SymbolViewModel
    {

        public StringSymbolViewModel(Symbol symbol) : base(symbol)
        {
        }

        public string Content
        {
            get
            {
                return Model.Data;
            }
            set
            {
                if (Model.Data != value)
                {
                    Model.Data = value;
                    OnPropertyChanged(() => Content);
                }
            }
        }

    }
}
