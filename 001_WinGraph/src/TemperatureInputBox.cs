/*
 * Edits a temperature stored in the internal unit while showing and accepting it in the unit
 * chosen in Settings.Instance.TemperatureUnit. Values are converted with GetValue for display and
 * with ConvertInput on commit.
 */
using System;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Markup;
using System.Windows.Media.Animation;
using System.Globalization;

namespace WinGraph
{
    public class TemperatureInputBox : CustomInputBox
    {
        private double value = 0;

        public double Value
        {
            get
            {
                return value;
            }
        }

        protected override void UpdateText()
        {
            // The invariant culture always writes a dot as the decimal separator, matching what
            // UpdateData parses.
            this.Text = Settings.Instance.TemperatureUnit.GetValue(value).ToString(CultureInfo.InvariantCulture);
        }

        protected override void UpdateData(object sender)
        {
            TemperatureInputBox box = sender as TemperatureInputBox;
            if(box != null)
            {
                try
                {
                    // Accepts a comma as decimal separator, so "21,5" becomes "21.5". Text holding
                    // both commas and dots, such as "1,000.5", then fails to parse and is
                    // reverted.
                    box.Text = box.Text.Replace(',', '.');
                    value = Settings.Instance.TemperatureUnit.ConvertInput(double.Parse(box.Text, CultureInfo.InvariantCulture));

                    if (cb != null)
                    {
                        cb();
                    }
                }
                catch
                {
                }
                UpdateText();
            }
        }

        public void Init(double value, DataChangedCallbackType callback)
        {
            this.cb = callback;
            this.value = value;
            UpdateText();
        }
    }
}
