/*
 * Base for timed phases. The subclass sets From, and each AddData call appends a (time,
 * temperature) sample and moves To to that sample's time, so To is the time of the last sample
 * added. FindMinMax and CheckDuration set IsVisible, and FindMinMax also sets MinMaxTime and
 * MinMaxTemp. The analysis lists read these results after filtering.
 */
using System;
using System.Collections.Generic;
using System.Linq;

namespace WinGraph
{
    public abstract class PhaseData
    {
        protected DateTime from;
        public DateTime From
        {
            get { return from; }
        }

        protected DateTime to;
        public DateTime To
        {
            get { return to; }
        }

        public TimeSpan Duration
        {
            get { return to - from; }
        }


        protected List<KeyValuePair<DateTime, double>> dataList;

        protected bool isVisible;
        public bool IsVisible
        {
            get { return isVisible; }
        }

        protected DateTime minMaxTime;

        public DateTime MinMaxTime
        {
            get { return minMaxTime; }
        }

        protected double minMaxTemp;
        public double MinMaxTemp
        {
            get { return minMaxTemp; }
        }

        public void FindMinMax(bool searchMax, TimeSpan timeLimit, double tempLimit, bool checkAbove)
        {
            // Only samples at least timeLimit after From and on the allowed side of tempLimit
            // count. The highest (searchMax) or lowest of them is kept, and the strict comparison
            // means the first of equal extremes wins. If none qualifies, IsVisible is false and
            // the earlier MinMaxTime and MinMaxTemp are left unchanged. Example: searchMax with
            // limit -10 and values 2, 5, 5 gives 5 at the first 5's time.
            isVisible = false;

            double minMax = searchMax ? double.MinValue : double.MaxValue;

            foreach (KeyValuePair<DateTime, double> pair in dataList)
            {
                if (pair.Key - from >= timeLimit)
                {
                    if (checkAbove ? pair.Value >= tempLimit : pair.Value <= tempLimit)
                    {
                        if ((searchMax && pair.Value > minMax) ||
                            (!searchMax && pair.Value < minMax))
                        {
                            isVisible = true;
                            minMax = pair.Value;
                            minMaxTime = pair.Key;
                            minMaxTemp = minMax;
                        }
                    }
                }
            }
        }

        public void CheckDuration(TimeSpan minDuration)
        {
            // Shows the phase only if its span from From to To reaches minDuration.
            isVisible = this.Duration >= minDuration;
        }

        public void AddData(DateTime timeStamp, double temperature)
        {
            dataList.Add(new KeyValuePair<DateTime,double>(timeStamp, temperature));
            to = timeStamp;
        }
    }
}
