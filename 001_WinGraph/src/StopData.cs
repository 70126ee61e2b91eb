using System;
using System.Linq;

using WinGraph.Properties;

namespace WinGraph
{
    public class StopData : PhaseData, IndexData
    {
        protected byte previousState;
        public byte PreviousState
        {
            get { return previousState; }
        }

        protected byte nextState;
        public byte NextState
        {
            get { return nextState; }
        }

        protected string color;
        public string Color
        {
            get { return color; }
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
                    return this.Duration;
            }

            return "";
        }

        /// <summary>
        /// Limits are in minutes. Stops from cooling to cleaning, from cleaning to cooling, and from
        /// cooling to cooling are shown only if they last at least their own limit. Any other
        /// transition is always shown. Example: coolLimit 30 and a cooling-to-cooling stop of 45 min
        /// is shown.
        /// </summary>
        public void SetColor(uint coolCleanLimit, uint cleanCoolLimit, uint coolLimit)
        {
            if (previousState == WHConfig.STATE_COOL && WHConfig.IsCleanState(nextState)) 
            {
                isVisible = Duration.TotalMinutes >= coolCleanLimit;
                color = "LightCyan";
            }
            else if (WHConfig.IsCleanState(previousState) && nextState == WHConfig.STATE_COOL)
            {
                isVisible = Duration.TotalMinutes >= cleanCoolLimit;
                color = "LightGreen";
            }
            else if (previousState == WHConfig.STATE_COOL && nextState == WHConfig.STATE_COOL)
            {
                isVisible = Duration.TotalMinutes >= coolLimit;
                color = "LightYellow";
            }
            else
            {
                isVisible = true;
                color = "White";
            }
        }

        /// <summary>
        /// Color stays empty until SetColor is called.
        /// </summary>
        public StopData(DateTime from, byte previousState)
        {
            this.color = "";
            this.from = from;
            this.previousState = previousState;
        }

        /// <summary>
        /// Closes the stop. Setting To also fixes Duration, and the state it ended in is kept.
        /// </summary>
        public void LastData(DateTime timeStamp, byte nextState)
        {
            this.to = timeStamp;
            this.nextState = nextState;
        }
    }
}
