/*
 * Record of one pickup: its date, interval and temperature, set only through the constructor.
 * GetColumnData returns them for columns 0 to 2 and an empty string for any other column number.
 * AnalyseData filters these records by Temperature.
 */
using System;

namespace WinGraph
{
    public class PickupData : IndexData
    {
        private DateTime date;
        public DateTime Date
        {
            get { return date; }
        }

        private TimeSpan interval;
        public TimeSpan Interval
        {
            get { return interval;}
        }

        private double temperature;
        public double Temperature
        {
            get { return temperature; }
        }

        public object GetColumnData(int index)
        {
            switch (index)
            {
                case 0:
                    return date;

                case 1:
                    return interval;

                case 2:
                    return temperature;
            }

            return "";
        }

        public PickupData(DateTime date, TimeSpan interval, double temperature)
        {
            this.date = date;
            this.interval = interval;
            this.temperature = temperature;
        }
    }
}
