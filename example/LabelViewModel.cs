using System;
using System.Windows.Input;
using Norlenex.Symbols;
using Utils.MVVM;

namespace Example
{
    /// <summary>
    /// The editor's view model: holds the label text, and its insert command raises OnInsertSymbol
    /// for the editor with the symbol that the picker hands it.
    /// </summary>
    public class LabelViewModel : ObservableObject, ISymbolEditorVM
    {
        private string _text = "";

        public LabelViewModel()
        {
            this.InsertCommand = new InsertSymbolCommand(this);
        }

        public event InsertSymbolHandler OnInsertSymbol;

        public ICommand InsertCommand { get; private set; }

        /// <summary>
        /// The longest text the editor takes, in the units of its length check.
        /// </summary>
        public double? MaxContentLength { get; } = 400;

        public string Text
        {
            get { return this._text; }
            set
            {
                if (this._text != value)
                {
                    this._text = value;
                    this.OnPropertyChanged(() => this.Text);
                }
            }
        }

        private class InsertSymbolCommand : ICommand
        {
            private readonly LabelViewModel _viewModel;

            public InsertSymbolCommand(LabelViewModel viewModel)
            {
                this._viewModel = viewModel;
            }

            public event EventHandler CanExecuteChanged
            {
                add { }
                remove { }
            }

            public bool CanExecute(object parameter)
            {
                return true;
            }

            public void Execute(object parameter)
            {
                this._viewModel.OnInsertSymbol?.Invoke(this._viewModel, (Symbol)parameter);
            }
        }
    }
}
