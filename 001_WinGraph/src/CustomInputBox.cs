/*
 * Base for text boxes that edit one typed value. Each subclass shows its value through UpdateText
 * and parses the typed text back through UpdateData. The callback stored in cb lets the owner
 * react after a successful parse.
 */
using System.Windows;
using System.Windows.Controls;
using System.Windows.Markup;
using System.Windows.Input;
using System.Windows.Media.Animation;

namespace WinGraph
{
    public abstract class CustomInputBox : TextBox
    {
        protected abstract void UpdateText();
        protected abstract void UpdateData(object sender);

        public delegate void DataChangedCallbackType();
        protected DataChangedCallbackType cb;

        /// <summary>
        /// Calls the subclass's UpdateText before that subclass's constructor body runs, so the box
        /// first shows the field's initial value.
        /// </summary>
        public CustomInputBox() : base()
        {
            UpdateText();
            this.LostFocus += new RoutedEventHandler(CustomInputBox_LostFocus);
            this.KeyDown += new KeyEventHandler(CustomInputBox_KeyDown);
        }

        private void CustomInputBox_KeyDown(object sender, KeyEventArgs e)
        {
            if(e.Key == Key.Return)
            {
                UpdateData(sender);
            }
        }

        private void CustomInputBox_LostFocus(object sender, RoutedEventArgs e)
        {
            UpdateData(sender);
        }
    }
}
