/*
 * Formats conductivity readings for display. Values pass through ConvertInput and GetValue
 * unchanged, and only the text form treats some values specially.
 */
namespace WinGraph
{
    public class Conductivity : Unit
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
            return "ms";
        }

        public string GetValueWithUnit(double value)
        {
            return GetRealValueWithUnit(value);
        }

        public string GetRealValueWithUnit(double value)
        {
            // Exactly 0 and exactly 1 are special-cased, so a reading of 1.0 shows the resource
            // text, not "1.0ms".
            if (value == 0)
            {
                return "-";
            }
            if (value == 1)
            {
                return WinGraph.Properties.Resources.otLow;
            }
            else
            {
                // Invariant culture keeps the '.' separator, so 12.34 gives "12.3ms".
                return value.ToString("0.0", System.Globalization.CultureInfo.InvariantCulture) + GetUnit();
            }
        }
    }
}
