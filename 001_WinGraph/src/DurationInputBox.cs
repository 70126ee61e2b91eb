/*
 * Edits a TimeSpan as hours-and-minutes text. Text is committed on Return or on focus loss, and
 * the box reverts to the last good value when parsing fails.
 */
using System;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Markup;
using System.Windows.Media.Animation;
using CalraLor;

namespace WinGraph
{
    public class DurationInputBox : CustomInputBox
    {
        private TimeSpan value = new TimeSpan();

        public TimeSpan Value
        {
            get
            {
                return value;
            }
        }

        protected override void UpdateText()
        {
            // Shows only the Hours and Minutes components, so seconds and whole days held in value
            // are not displayed.
            this.Text = string.Format("{0:00}:{1:00}", value.Hours, value.Minutes);
        }

        protected override void UpdateData(object sender)
        {
            DurationInputBox box = sender as DurationInputBox;
            if(box != null) 
            {
                try
                {
                    // Adds a seconds field so that "01:30" parses as 1 h 30 min 0 s; a lone "5"
                    // becomes "5:0", which is 5 hours.
                    box.Text += ":0";
                    value = TimeSpan.Parse(box.Text);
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

        public void Init(TimeSpan value, DataChangedCallbackType callback)
        {
            this.cb = callback;
            // Stores the value and refreshes the text without invoking the callback.
            this.value = value;
            UpdateText();
        }
    }
}
