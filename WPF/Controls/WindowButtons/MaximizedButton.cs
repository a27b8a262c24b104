using System.Windows;

namespace WPF.Controls.WindowButtons
{
    /// <summary>
    /// Defines an <see cref="WindowButton"/> to Maximized or restore the window.
    /// </summary>
    public class MaximizedButton : WindowButton
    {
        /// <summary>
        /// The dependency property for the <see cref="WindowState"/> property.
        /// </summary>
        public static readonly DependencyProperty WindowStateProperty = DependencyProperty.Register(
            "WindowState",
            typeof(WindowState),
            typeof(MaximizedButton),
            new PropertyMetadata(WindowState.Normal));

        /// <summary>
        /// Initializes a new instance of the <see cref="MaximizedButton"/> class.
        /// </summary>
        public MaximizedButton()
        {
            // ParentWindow is only known after loading, so the state is read then.
            Loaded += WindowButton_Loaded;
        }

        /// <summary>
        /// Specifies the state of a parent window.
        /// </summary>
        public WindowState WindowState
        {
            get { return (WindowState)GetValue(WindowStateProperty); }
            set
            {
                this.SetCurrentValue(WindowStateProperty, value);
            }
        }

        /// <summary>
        /// Copies the window state so the style can switch the maximize and restore look.
        /// </summary>
        private void WindowButton_Loaded(object sender, RoutedEventArgs e)
        {
            var window = ParentWindow;
            if (window != null)
            {
                WindowState = window.WindowState;
                // Loaded can fire more than once; unsubscribing first keeps a single handler
                // attached.
                window.StateChanged -= ParentWindow_StateChanged;
                window.StateChanged += ParentWindow_StateChanged;
            }
        }

        private void ParentWindow_StateChanged(object sender, System.EventArgs e)
        {
            var window = ParentWindow;
            WindowState = window.WindowState;
        }

        /// <summary>
        /// Toggles: a maximized window is restored, any other state (also minimized) becomes
        /// maximized.
        /// </summary>
        protected override void OnClick()
        {
            base.OnClick();
            var window = ParentWindow;
            if (window != null)
            {
                if (window.WindowState == WindowState.Maximized)
                {
                    window.WindowState = WindowState.Normal;
                }
                else
                {
                    window.WindowState = WindowState.Maximized;
                }
            }
        }
    }
}
