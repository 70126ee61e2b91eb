using System;

namespace WinGraph
{
    /// <summary>
    /// Converts between stored internal values and the display unit. Input boxes and Statistics
    /// rely on these converting both ways.
    /// </summary>
    public interface Unit
    {
        // Convert to internal unit representation
        double ConvertInput(double value);

        // Get value in correct unit.
        double GetValue(double value);

        // Get unit specifier string.
        string GetUnit();
        
        // Get value in correct unit, with unit specifier added.
        string GetValueWithUnit(double value);

        // Get value in correct unit, with unit specifier added, using current settings.
        string GetRealValueWithUnit(double value);
    }
}
