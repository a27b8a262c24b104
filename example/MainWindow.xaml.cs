/*
 * Sets a LabelViewModel as the window's data context and hands canvas mouse-wheel events to the
 * view box so it can update its scale.
 */
using System.Windows;
using System.Windows.Input;

namespace Example
{
    public partial class MainWindow : Window
    {
        public MainWindow()
        {
            this.InitializeComponent();
            this.DataContext = new LabelViewModel();
        }

        private void Canvas_PreviewMouseWheel(object sender, MouseWheelEventArgs e)
        {
            this.ViewBox.UpdateScaleOnMouseWheel(e);
        }
    }
}
