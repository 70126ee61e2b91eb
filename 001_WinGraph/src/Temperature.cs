/*
 * Converts between Celsius-based values and the display unit picked by a flag. SetCelsius and
 * SetFahrenheit change that flag in place, so later calls on the same instance follow the new
 * unit. ConvertInput maps entered values to Celsius, GetValue maps them back, and the formatters
 * append the symbol.
 */
namespace WinGraph
{
    public class Temperature : Unit
    {
        private bool useCelsius;

        public Temperature(bool useCelsius)
        {
            this.useCelsius = useCelsius;
        }

        public double ConvertInput(double value)
        {
            if (useCelsius)
            {
                return value;
            }
            // For example, an input of 212 °F gives (212 - 32) * 5/9 = 100.
            return (value - 32) * (5.0 / 9.0);
        }

        public double GetValue(double value)
        {
            if (useCelsius)
            {
                return value;
            }
            return 32 + value * 1.8;
        }

        public string GetUnit()
        {
            if (useCelsius)
            {
                return "°C";
            }
            return "°F";
        }

        public string GetValueWithUnit(double value)
        {
            return GetRealValueWithUnit(GetValue(value));
        }

        public string GetRealValueWithUnit(double value)
        {
            // NaN passes through GetValue's arithmetic unchanged, so GetValueWithUnit also shows
            // "-" for it.
            if (double.IsNaN(value))
            {
                return "-";
            }
            else
            {
                return value.ToString("0.0", System.Globalization.CultureInfo.InvariantCulture) + GetUnit();
            }
        }

        public void SetCelsius()
        {
            useCelsius = true;
        }

        public void SetFahrenheit()
        {
            useCelsius = false;
        }

        public bool IsCelsius()
        {
            return useCelsius;
        }
    }
}
