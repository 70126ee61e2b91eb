/*
 * Represents one cooling phase and adds only column access to PhaseData, whose samples FindMinMax
 * scans. Columns 0 to 4 give start, end, length, and the time and temperature of the extreme
 * found. Any other column number gives an empty string.
 */
using System;
using System.Collections.Generic;
using System.Linq;

namespace WinGraph
{
    public class CoolingData : PhaseData, IndexData
    {
        public object GetColumnData(int index)
        {
            switch (index)
            {
                case 0:
                    return from;

                case 1:
                    return to;

                case 2:
                    return Duration;

                case 3:
                    return minMaxTime;

                case 4:
                    return minMaxTemp;
            }

            return "";
        }

        public CoolingData(DateTime from)
        {
            this.from = from;
            dataList = new List<KeyValuePair<DateTime,double>>();
        }
    }
}
