/*
 * Wraps one string in a registered "Value" dependency property so that bindings see changes; the
 * constructor sets the initial text.
 */
using System.Windows;

namespace WinGraph
{
    public class DependentString : DependencyObject
    {
        public static DependencyProperty valueProperty = DependencyProperty.Register("Value", typeof(string), typeof(DependentString));

        public DependentString(string init)
        {
            this.SetValue(valueProperty, init);
        }

        public string Value
        {
            get { return (string)GetValue(valueProperty); }
            set { SetValue(valueProperty, value); }
        }
    }
}
