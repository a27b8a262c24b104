using System.Windows;

namespace WPF.Controls.WindowButtons
{
    /// <summary>
    /// Defines an <see cref="WindowButton"/> to Minimized Window.
    /// </summary>
    public class MinimizedButton : WindowButton
    {
        /// <summary>
        /// base.OnClick runs first so Click handlers and commands still fire.
        /// </summary>
        protected override void OnClick()
        {
            base.OnClick();
            var window = ParentWindow;
            if (window != null)
            {
                window.WindowState = WindowState.Minimized;
            }
        }
    }
}
