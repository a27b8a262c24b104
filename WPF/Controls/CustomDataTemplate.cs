/*
 * Declares an empty class whose parameterless constructor does nothing.
 */
using System.Windows;

namespace WPF.Controls
{
    /// <summary>
    /// 自定义DataTemplate
    /// </summary>
    public class CustomDataTemplate
    {
        public CustomDataTemplate()
        {
          
        }
    }

}
