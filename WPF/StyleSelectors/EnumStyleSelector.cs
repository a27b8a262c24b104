/*
 * Chooses a style for an enum item from a resource key built from the enum's type and member
 * names, searching from the container when it is a FrameworkElement and from the application
 * otherwise.
 */
using System;
using System.Windows;
using System.Windows.Controls;

namespace WPF.StyleSelectors
{
    public class EnumStyleSelector : StyleSelector
    {
        public override Style SelectStyle(object item, DependencyObject container)
        {
            if (item == null)
            {
                return null;
            }

            var type = item.GetType();

            var typeName = type.Name;
            // An item of MyEnum.Red gives the key "Style.MyEnum.Red". A value with no named member
            // gives a null name and the key "Style.MyEnum.". A non-enum item makes Enum.GetName
            // throw.
            var itemName = Enum.GetName(type, item);
            string key = "Style." + typeName + "." + itemName;
            var element = container as FrameworkElement;
            if (element == null)
            {
                // TryFindResource gives null for a missing key, so a missing style yields null.
                return System.Windows.Application.Current.TryFindResource(key) as Style;
            }
            else
            {
                return element.TryFindResource(key) as Style;
            }
        }
    }
}
