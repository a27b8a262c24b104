/*
 * A popup symbol picker whose grid binds to a SymbolsToolViewModel, built either with its default
 * set or with a given type list, and refreshed each time the popup opens. The Insert button
 * inserts the list's selected item, and a double click on an item inserts that item. Both paths go
 * through InsertSymbol, which needs the host to set InsertCommand.
 */
using Norlenex.Symbols.ViewModels;
using System;
using System.Collections.Generic;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Controls.Primitives;
using System.Windows.Input;
using Utils;

namespace Norlenex.Symbols
{
    public partial class SymbolsTool : Popup
    {
        public SymbolsToolViewModel VM { get; private set; }

        public SymbolsTool()
        {
            InitializeComponent();
            VM = new SymbolsToolViewModel();
            LayoutGrid.DataContext = VM;
        }
        protected override void OnOpened(System.EventArgs e)
        {
            base.OnOpened(e);
            VM.Refresh();
        }

        public SymbolsTool(List<SymbolType> types)
        {
            InitializeComponent();
            VM = new SymbolsToolViewModel(types);
            LayoutGrid.DataContext = VM;
        }


        /// <summary>
        /// Registered without metadata, so the default is null and InsertSymbol does nothing until
        /// a host sets or binds the command.
        /// </summary>
        public static readonly DependencyProperty InsertCommandProperty =
          DependencyProperty.Register("InsertCommand",
            typeof(ICommand), typeof(SymbolsTool));

        public ICommand InsertCommand
        {
            get { return (ICommand)GetValue(InsertCommandProperty); }
            // SetCurrentValue changes the value without replacing a binding set on the property.
            set { this.SetCurrentValue(InsertCommandProperty, value); }
        }

        private void CloseButton_Click(object sender, RoutedEventArgs e)
        {
            this.IsOpen = false;
        }

        private void InsertButton_Click(object sender, RoutedEventArgs e)
        {
            SymbolViewModel symbolVM = SymbolsListBox.SelectedItem as SymbolViewModel;
            InsertSymbol(symbolVM);
        }

        private void Image_MouseLeftButtonDown(object sender, MouseButtonEventArgs e)
        {
            // Only a double click inserts; a single click does nothing here.
            if (e.ClickCount == 2)
            {
                FrameworkElement border = sender as FrameworkElement;
                SymbolViewModel symbolVM = border.DataContext as SymbolViewModel;
                InsertSymbol(symbolVM);
            }
        }

        private void InsertSymbol(SymbolViewModel symbolVM)
        {
            if (symbolVM != null && InsertCommand != null)
            {
                var symbol = symbolVM.Model;
                // Emoji are inserted as Text symbols with the same Data, and that Text symbol is
                // what the common list records.
                if (symbol.SymbolType == SymbolType.Emoji)
                {
                    symbol = new Symbol
                    {
                        SymbolType = SymbolType.Text,
                        Data = symbol.Data
                    };
                }
                InsertCommand.Execute(symbol);
                CommonSymbolListViewModel.Instance.AddLatestSymbol(symbol);
            }
        }
    }
}
