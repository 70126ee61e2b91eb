/*
 * Turns a number of minutes into display text by wrapping it in a TimeSpan and passing that to
 * FancyDurationConverter, with no unit suffix.
 */
using System;
using System.Text;

namespace WinGraph
{
    public class DurationTime : Unit
    {
        public double ConvertInput(double value)
        {
            return value;
        }

        public double GetValue(double value)
        {
            return value;
        }

        public string GetUnit()
        {
            return "";
        }

        public string GetValueWithUnit(double value)
        {
            FancyDurationConverter c = new FancyDurationConverter();
            // The int cast truncates toward zero, so 90.7 becomes 90 minutes.
            TimeSpan ts = new TimeSpan(0, (int)value, 0);
            return (string)c.Convert(ts, null, null, null);
        }

        public string GetRealValueWithUnit(double value)
        {
            return GetValueWithUnit(value);
        }
    }
}
