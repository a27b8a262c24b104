/*
 * Message box window whose static Show overloads build a box, pick an owner or make it topmost,
 * block in ShowDialog, then return the MessageBoxResult that a button handler set before closing.
 * ShowSingleMessageBox instead shows a box without blocking and keeps it in a static dictionary by
 * key. The OK handler only hides such a box, so a later call with the same key shows it again with
 * new text.
 */
using System.Collections.Generic;
using System.Windows;
using System.Windows.Input;

namespace WPF.Windows
{
    /// <summary>
    /// Interaction logic for CustomMessageBox.xaml
    /// </summary>
    public partial class CustomMessageBox : Window
    {
        /// <summary>
        /// One cached box per key; a box that is only hidden stays cached, and a closed one is
        /// removed, so that the next call with its key opens a new box.
        /// </summary>
        private static Dictionary<string, CustomMessageBox> _singleMessageBoxCache = new Dictionary<string, CustomMessageBox>();
        public static DependencyProperty MessageBoxButtonProperty = DependencyProperty.Register("MessageBoxButton",
                               typeof(MessageBoxButton),
                               typeof(CustomMessageBox),
                               new PropertyMetadata(MessageBoxButton.OK));


        /// <summary>
        /// Owner is set only when the main window is loaded, since WPF refuses an owner window that
        /// has not been shown.
        /// </summary>
        private CustomMessageBox(string msg, string caption, MessageBoxButton messageBoxButton = MessageBoxButton.OK)
        {
            InitializeComponent();
            if (Application.Current.MainWindow != null && Application.Current.MainWindow.IsLoaded)
            {
                this.Owner = Application.Current.MainWindow;
            }

            this.MessageBoxButton = messageBoxButton;
            this.Title = caption;
            this.MessageTextBlock.Text = msg;
        }

        /// <summary>
        /// ShowSingleMessageBox calls this to refresh a cached box before showing it again.
        /// </summary>
        public void UpdateMessage(string message,string caption)
        {
            this.Title = caption;
            this.MessageTextBlock.Text = message;
        }


        /// <summary>
        /// Applies the same loaded check to a caller-supplied owner.
        /// </summary>
        private CustomMessageBox(string msg, string caption, Window owner, MessageBoxButton messageBoxButton = MessageBoxButton.OK)
        {
            InitializeComponent();
            if (owner != null && owner.IsLoaded)
            {
                this.Owner = owner;
            }

            this.MessageBoxButton = messageBoxButton;
            this.Title = caption;
            this.MessageTextBlock.Text = msg;
        }

        public MessageBoxButton MessageBoxButton
        {
            get { return (MessageBoxButton)GetValue(MessageBoxButtonProperty); }
            private set
            {
                this.SetCurrentValue(MessageBoxButtonProperty, value);
            }
        }

        /// <summary>
        /// Stays MessageBoxResult.None, its default, when the window is closed without a button
        /// handler, for example from the title bar.
        /// </summary>
        public MessageBoxResult MessageBoxResult { get; private set; }

        /// <summary>
        /// Set only by ShowSingleMessageBox; it makes OK hide the window instead of closing it.
        /// </summary>
        public bool IsSingle { get; private set; }

        public static void ShowSingleMessageBox(string key, string msg)
        {
            // On a hit the cached box is shown without blocking, so this returns at once and gives
            // no result.
            if (_singleMessageBoxCache.ContainsKey(key))
            {
                CustomMessageBox cmsgbox = _singleMessageBoxCache[key];
                cmsgbox.UpdateMessage(msg, Utils.ResourceUtil.GetString("MessageBox.Caption"));
                cmsgbox.Show();
                return;
            }

            var messagebox = new CustomMessageBox(msg, Utils.ResourceUtil.GetString("MessageBox.Caption"), MessageBoxButton.OK);
            messagebox.IsSingle = true;
            _singleMessageBoxCache[key] = messagebox;
            // The lambda captures this call's key, so each box removes only its own entry.
            messagebox.Closed += (sender, e) => _singleMessageBoxCache.Remove(key);
            messagebox.Show();
        }

        public static MessageBoxResult Show(string msg, string caption, MessageBoxButton messageBoxButton = MessageBoxButton.OK)
        {
            var messagebox = new CustomMessageBox(msg, caption, messageBoxButton);
            // With no loaded main window, the box is made topmost so other windows do not cover
            // it.
            if (Application.Current.MainWindow != null && Application.Current.MainWindow.IsLoaded)
            {
                messagebox.Owner = Application.Current.MainWindow;
            }
            else
            {
                messagebox.Topmost = true;
            }
            // ShowDialog returns only after the box closes, so the result read next is the one the
            // clicked button set.
            messagebox.ShowDialog();
            return messagebox.MessageBoxResult;
        }

        public static MessageBoxResult Show(string msg, Window owner, MessageBoxButton messageBoxButton = MessageBoxButton.OK)
        {

            var messagebox = new CustomMessageBox(msg, Utils.ResourceUtil.GetString("MessageBox.Caption"), messageBoxButton);
            // Unlike the constructors, this sets the owner without checking IsLoaded, so the
            // caller must pass a window that has been shown, or null.
            messagebox.Owner = owner;
            messagebox.ShowDialog();
            return messagebox.MessageBoxResult;
        }

        public static MessageBoxResult Show(string msg, MessageBoxButton messageBoxButton = MessageBoxButton.OK)
        {
            var messagebox = new CustomMessageBox(msg, Utils.ResourceUtil.GetString("MessageBox.Caption"), messageBoxButton);
            if (Application.Current.MainWindow != null && Application.Current.MainWindow.IsLoaded)
            {
                messagebox.Owner = Application.Current.MainWindow;
            }
            else
            {
                messagebox.Topmost = true;
            }
            messagebox.ShowDialog();
            return messagebox.MessageBoxResult;
        }

        private void CancelButton_Click(object sender, RoutedEventArgs e)
        {
            this.MessageBoxResult = MessageBoxResult.Cancel;
            this.Close();
        }

        private void OKButton_Click(object sender, RoutedEventArgs e)
        {
            this.MessageBoxResult = MessageBoxResult.OK;
            // Hide does not raise Closed, so the key stays mapped to this window in the cache.
            if (IsSingle)
            {
                this.Hide();
                return;
            }
            this.Close();
        }

        private void CustomMessageBox_MouseLeftButtonDown(object sender, MouseButtonEventArgs e)
        {
            // DragMove throws when the left button is no longer down, and the exception is
            // swallowed so the press does nothing.
            try
            {
                this.DragMove();
            }
            catch (System.Exception)
            {
            }
        }

        private void YesButton_Click(object sender, RoutedEventArgs e)
        {
            this.MessageBoxResult = MessageBoxResult.Yes;
            this.Close();
        }

        private void NoButton_Click(object sender, RoutedEventArgs e)
        {
            this.MessageBoxResult = MessageBoxResult.No;
            this.Close();
        }
    }
}
