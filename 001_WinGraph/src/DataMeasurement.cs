using System.Collections.ObjectModel;
using System;

namespace WinGraph
{
    /// <summary>
    /// Represents a measurement value
    /// </summary>
    public class DataMeasurement
    {
        /// <summary>
        /// Timestamp of measurement
        /// </summary>
        public DateTime Date { get; set; }

        /// <summary>
        /// Measured temperature in stop state
        /// </summary>
        public double StopTemp { get; set; }

        /// <summary>
        /// Measured temperature in cool state
        /// </summary>
        public double CoolTemp { get; set; }

        /// <summary>
        /// Measured temperature in cleaning state
        /// </summary>
        public double CleanTemp { get; set; }

        /// <summary>
        /// Measured temperature in empty state
        /// </summary>
        public double EmptyTemp { get; set; }

        /// <summary>
        /// Measured volume
        /// </summary>
        public double Volume { get; set; }

        /// <summary>
        /// Constructs a measurement, assigning temperature value to the appropriate field
        /// based on the state
        /// </summary>
        /// <param name="date">Timestamp of measurement</param>
        /// <param name="state">Device state</param>
        /// <param name="temperature">Measured temperature</param>
        /// <param name="volume">Measured volume</param>
        public DataMeasurement(DateTime date, byte state, double temperature, double volume)
        {
            Date = date;
            // All four temperatures start as NaN so that only the field matching the state holds a
            // value; the others stay NaN and show as gaps.
            StopTemp = double.NaN;
            CoolTemp = double.NaN;
            CleanTemp = double.NaN;
            EmptyTemp = double.NaN;

            // Conversion to the configured unit happens once, here, so every stored temperature is
            // already in display units.
            temperature = Settings.Instance.TemperatureUnit.GetValue(temperature);
            if (state == WHConfig.STATE_STOP)
            {
                StopTemp = temperature;
            }
            else if (state == WHConfig.STATE_COOL)
            {
                CoolTemp = temperature;
            }
            else if (WHConfig.IsCleanState(state))
            {
                CleanTemp = temperature;
            }
            else if (state == WHConfig.STATE_EMPTY)
            {
                EmptyTemp = temperature;
            }
            Volume = volume;
        }
    }

    /// <summary>
    /// Collection of measurements
    /// </summary>
    public class MeasurementCollection : Collection<DataMeasurement>
    {
        /// <summary>
        /// EPOCH (tick 0) marks that there is no previous timestamp.
        /// </summary>
        private static DateTime EPOCH = new DateTime(0);
        private static TimeSpan ONE_MILLISECOND = new TimeSpan(0, 0, 0, 0, 1);

        // POWER_OFF_TIMEOUT > Max. Cleaning time(10) + cool down(6)
        private static int POWER_OFF_TIMEOUT = 16; //[min]

        private DateTime lastTimestamp;

        /// <summary>
        /// Starting at EPOCH means the first added point is never checked for a gap.
        /// </summary>
        public MeasurementCollection() : base() {
            lastTimestamp = EPOCH;
        }

        /// <summary>
        /// Clears all measurements
        /// </summary>
        new public void Clear()
        {
            // Resetting lastTimestamp keeps the next Add from treating the gap to the old data as
            // a power outage.
            lastTimestamp = EPOCH;
            base.Clear();
        }

        /// <summary>
        /// Adds a measurement. If a power off interval is detected,
        /// inserts marker measurements.
        /// </summary>
        /// <param name="measurement">Measurement to add</param>
        /// <param name="powerFailureIntervals">Detected power failure times</param>
        public void Add(DataMeasurement measurement, PowerFailureIntervals powerFailureIntervals)
        {
            DateTime currentTimestamp = measurement.Date;
            // A measurement older than the last accepted one is silently dropped, so the
            // collection stays sorted by time; an equal timestamp is still accepted.
            if (currentTimestamp >= lastTimestamp)
            {
                // The EPOCH value means no measurement has been added yet, so the first point has
                // no predecessor to compare against.
                if (lastTimestamp != EPOCH) // Don't check first point, lastTimestamp isn't set
                {
                    // A gap longer than 16 minutes, or a recorded power failure between the two
                    // timestamps, counts as an outage.
                    if ((currentTimestamp - lastTimestamp).TotalMinutes > POWER_OFF_TIMEOUT ||
                         powerFailureIntervals.WasPowerOff(lastTimestamp, currentTimestamp))
                    {
                        // Insert measurements that mark the boundaries of power loss, so gap detection works for CSV and XLS
                        base.Add(new DataMeasurement(lastTimestamp + ONE_MILLISECOND, WHConfig.STATE_NONE, 0.0, double.NaN));
                        // The two markers sit one millisecond inside the gap, for example
                        // 10:00:00.001 and 10:30:59.999 for readings at 10:00 and 10:31, so they
                        // keep time order with the real readings. STATE_NONE leaves every
                        // temperature NaN, and the volume is NaN.
                        base.Add(new DataMeasurement(currentTimestamp - ONE_MILLISECOND, WHConfig.STATE_NONE, 0.0, double.NaN));
                    }
                }
                base.Add(measurement);
                lastTimestamp = currentTimestamp;
            }
        }
    }

    /// <summary>
    /// Represents a measurement of a known temperature sensor alarm event
    /// </summary>
    public class AlarmMeasurement
    {
        /// <summary>
        /// Timestamp of alarm event
        /// </summary>
        public DateTime Date { get; set; }

        /// <summary>
        /// Alarm value
        /// </summary>
        public double Alarm { get; set; }

        /// <summary>
        /// Constructs an alarm measurement
        /// </summary>
        public AlarmMeasurement()
        {
        }
    }

    /// <summary>
    /// Collection of alarm measurements
    /// </summary>
    public class AlarmMeasurementCollection : Collection<AlarmMeasurement>
    {
        public AlarmMeasurementCollection() {
        }
    }
}
