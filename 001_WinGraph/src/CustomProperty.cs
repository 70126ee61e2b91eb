/*
 * Wraps one configuration value for an editing grid. The constructor copies the name, type, scale
 * factor, limits, unit text and category from a ConfigValue, and Value holds the raw stored
 * number. DisplayValue converts between that stored integer and what the user sees. It picks a
 * conversion by comparing Unit with resource unit strings: a time of day, a dotted IP address, or
 * a division by Factor. Writes through DisplayValue parse the input back to an int and drop it if
 * it falls outside MinValue/MaxValue.
 */
using System;
using System.ComponentModel;
using System.Text;
using CalraLor;
using WinGraph.Properties;

namespace WinGraph
{
    public class CustomProperty
    {
        #region Private fields
        private string sName = string.Empty;
        private bool bReadOnly;
        private bool bVisible = true;
        private object objValue;
        private Type type;
        #endregion

        #region Public properties
        public ushort Factor { get; set; }
        public int? MinValue { get; set; }
        public int? MaxValue { get; set; }
        public string Unit { get; set; }
        public string Category { get; set; }
        #endregion

        public CustomProperty(string sName, object value, ConfigValue configValue, string category, bool bVisible)
        {
            this.sName = sName;
            // The stored value is whatever ConfigValue.GetNonDeprecatedValue returns for the
            // argument, not the argument itself.
            this.objValue = configValue.GetNonDeprecatedValue(value);
            this.type = configValue.ValueType;
            this.Factor = configValue.Factor;
            this.Category = category;
            this.bReadOnly = false;
            this.bVisible = bVisible;
            this.MinValue = configValue.MinValue;
            this.MaxValue = configValue.MaxValue;
            this.Unit = configValue.FriendlyUnitText;
        }

        #region Public properties
        public Type Type
        {
            get { return type; }
        }

        public bool ReadOnly
        {
            get { return bReadOnly; }
        }

        public string Name
        {
            get { return sName; }
        }

        public bool Visible
        {
            get { return bVisible; }
        }

        public object Value
        {
            get 
            {
                return objValue;
            }
            set { objValue = value; }
        }

        /// <summary>
        /// Renders the stored value according to Unit; every branch calls Unit.Equals, so Unit must
        /// not be null.
        /// </summary>
        public object DisplayValue
        {
            get 
            {
                if (Unit.Equals(Resources.utSeconds))
                {
                    // Example: 3725 seconds gives 01:02:05. The DateTime is built from the span's
                    // ticks, so a span of a day or more shows only its hour-of-day part; 90000
                    // seconds gives 01:00:00.
                    TimeSpan span = TimeSpan.FromSeconds(Convert.ToDouble(objValue));
                    return new DateTime(span.Ticks).ToString("HH:mm:ss");
                }
                else if (Unit.Equals(Resources.utMinutes))
                {
                    // Example: 90 minutes gives 01:30, which the setter's TimeSpan.Parse reads
                    // back as 90.
                    TimeSpan span = TimeSpan.FromMinutes(Convert.ToDouble(objValue));
                    return new DateTime(span.Ticks).ToString("HH:mm");
                }

                else if (Unit.Equals(Resources.utIp))
                {
                    byte[] addr = BitConverter.GetBytes(Convert.ToInt32(objValue));
                    return addr[3].ToString() + "." + addr[2].ToString() + "." + addr[1].ToString() + "." + addr[0].ToString();
                }
                else
                    if (this.Factor != 1)
                    {
                        // Float division scales the stored int down, so 255 with Factor 10 shows
                        // 25.5.
                        float intValue = Convert.ToInt32(objValue);
                        return intValue/this.Factor;
                    }
                    else return objValue;
            }
            set 
            {
                int intValue;

                if (Unit.Equals(Resources.utSeconds))
                {
                    TimeSpan span = TimeSpan.Parse(Convert.ToString(value));
                    intValue = Convert.ToInt32(span.TotalSeconds);
                }

                else if (Unit.Equals(Resources.utMinutes))
                {
                    TimeSpan span = TimeSpan.Parse(Convert.ToString(value));
                    intValue = Convert.ToInt32(span.TotalMinutes);
                }

                else if (Unit.Equals(Resources.utHours))
                {
                    TimeSpan span = TimeSpan.Parse(Convert.ToString(value));
                    // TimeSpan.Parse reads a bare number as days, so input "5" stores 5; the
                    // getter has no hours branch, so this value displays as stored or divided by
                    // Factor.
                    intValue = span.Days;
                }

                else if (Unit.Equals(Resources.utIp))
                {
                    byte[] addr = System.Net.IPAddress.Parse((string)value).GetAddressBytes();
                    intValue = (addr[0] << 24) | (addr[1] << 16) | (addr[2] << 8) | (addr[3]);
                }
                else
                {
                    if (this.Factor != 1)
                    {
                        // The cast unboxes, so value must arrive as a boxed float; 25.5 with
                        // Factor 10 stores 255.
                        intValue = Convert.ToInt32((float)value * this.Factor);
                    }
                    else
                    {
                        intValue = Convert.ToInt32(value);
                        if (Unit.Equals(Resources.utTenPercent)) //criPropertyGrid requieres int values for "Slider" items. So round off to nearest 10%.
                        {
                            // Truncates toward zero to a multiple of 10: 47 becomes 40 and -47
                            // becomes -40.
                            intValue = intValue - (intValue % 10);
                        }
                    }
                }

                // A rejected value returns early with no error, leaving objValue unchanged, so the
                // caller cannot tell the write was dropped.
                if ((this.MaxValue != null && (intValue > (int)this.MaxValue)) ||
                    (this.MinValue != null && (intValue < (int)this.MinValue)))
                {
                    if (!Unit.Equals(Resources.utIp)) //Out of range value rejected; IP values are not range checked.
                        return;
                }                

                objValue = intValue;
            }
        }

        #endregion 
    }
}
