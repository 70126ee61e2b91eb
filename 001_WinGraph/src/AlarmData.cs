/*
 * Holds one alarm interval for display: its start, end, type text, and a duration worked out once
 * from the two times. GetColumnData returns these fields by column number.
 */
using System;
using System.Linq;

namespace WinGraph
{
    public class AlarmData : IndexData
    {
        private DateTime from;
        public DateTime From
        {
            get { return from; }
        }

        private DateTime to;
        public DateTime To
        {
            get { return to; }
        }

        private TimeSpan duration;
        public TimeSpan Duration
        {
            get { return duration; }
        }

        private string type;
        public string Type
        {
            get { return type; }
        }

        public object GetColumnData(int index)
        {
            switch (index)
            {
                case 0:
                    return from;

                case 1:
                    return to;

                case 2:
                    return duration;

                case 3:
                    return type;
            }

            // Any column number outside 0 to 3 gives an empty string instead of throwing.
            return "";
        }

        public AlarmData(DateTime from, DateTime to, string type)
        {
            this.from = from;
            this.to = to;
            // Duration is fixed here and is not recomputed. A 'to' earlier than 'from' gives a
            // negative TimeSpan.
            duration = to - from;
            this.type = type;
        }
    }
}
