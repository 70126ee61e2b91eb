/*
 * Represents a block of unit run time. From and To bound the block, but Duration is not To minus
 * From: it is the total of minutes added through AddTime, starting at zero. From can be set so
 * that a run being split across blocks can be moved forward.
 */
using System;
using System.Linq;

namespace WinGraph
{
    public class UnitData : IndexData
    {
        protected DateTime from;
        protected DateTime to;
        protected TimeSpan time;

        public object GetColumnData(int index)
        {
            switch (index)
            {
                case 0:
                    return from;

                case 1:
                    return to;

                case 2:
                    return time;
            }

            return "";
        }

        public DateTime From
        {
            get { return from; }
            set { from = value; }
        }

        public DateTime To
        {
            get { return to; }
        }

        public TimeSpan Duration
        {
            get { return this.time; }
        }

        public UnitData(DateTime from, DateTime to)
        {
            this.from = from;
            this.to = to;
            time = new TimeSpan(0);
        }

        public void AddTime(int minutes)
        {
            // Adds whole minutes only; a negative value lowers the total.
            time = time.Add(new TimeSpan(0, minutes, 0));
        }
    }
}
