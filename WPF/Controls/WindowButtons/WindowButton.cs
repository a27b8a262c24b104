/*
 * Base for buttons that act on the window containing them, looked up on every read.
 */
using System.Windows.Controls;
using System.Windows;

namespace WPF.Controls.WindowButtons
{
    public abstract class WindowButton : Button
    {

        public Window ParentWindow
        {
            get
            {
                return Window.GetWindow(this);
            }
        }

    }
}
