using Norlenex.Symbols.ViewModels;
using System.Windows.Controls;

namespace Norlenex.Symbols
{
    public partial class BarCodeView : UserControl
    {
        public BarCodeView(BarCodeViewModel barCodeViewModel)
        {
            // Set before the XAML loads, so the bindings resolve immediately.
            this.DataContext = barCodeViewModel;
            InitializeComponent();
        }
    }
}
