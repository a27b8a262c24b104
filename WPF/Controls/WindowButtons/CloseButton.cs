/*
 * Window button that runs the base click handling and then closes its parent window, if there is
 * one.
 */
using System.Windows;

namespace WPF.Controls.WindowButtons
{
    /// <summary>
    /// Defines an <see cref="WindowButton"/> to Close window.
    /// </summary>
    public class CloseButton : WindowButton
    {
        protected override void OnClick()
        {
            base.OnClick();
            // Any exception from closing is logged with an empty message and not rethrown.
            try
            {
                Window win = this.ParentWindow;
                if (win != null)
                {
                    win.Close();
                }
            }
            catch (System.Exception e)
            {
                Utils.LogUtil.Log(e, "");
            }
        }
    }
}
