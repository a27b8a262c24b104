/*
 * Content control that gets a DragMoveHelper on construction; the transparent background makes its
 * whole area hit-testable, not just its content.
 */
using System.Windows.Controls;
using System.Windows.Media;
using Utils;
using WPF.Controls.Helpers;

namespace WPF.Controls
{
    public class DragableContentControl : ContentControl
    {
        private DragMoveHelper _dragMoveHelper;
        public DragableContentControl()
        {
            this.Background = System.Windows.Media.Brushes.Transparent;
            _dragMoveHelper = new DragMoveHelper(this);
        }
    }
}
