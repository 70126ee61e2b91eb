/*
 * Describes one cleaning phase: program name, one recorded Temperature, conductivity and which
 * detergents were used, on top of PhaseData's start, end and time samples. IsInRange decides
 * whether the phase is shown and picks its MinMaxTime from the samples. GetColumnData exposes the
 * fields by column number.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text;

namespace WinGraph
{
    public class CleaningData : PhaseData, IndexData
    {
        public String Program { get; set; }
        public double Temperature { get; set; }
        public double Conductivity { get; set; }
        public bool DetergentAcid { get; set; }
        public bool DetergentAlkaline { get; set; }

        public string DetergentString
        {
            get
            {
                // Joins the WHConfig strings for acid and alkaline with " + " when both flags are
                // set. The result is empty when neither is set.
                string res = "";
                res += DetergentAcid ? WHConfig.Instance.GetString("acid") : "";
                res += DetergentAcid && DetergentAlkaline ? " + " : "";
                res += DetergentAlkaline ? WHConfig.Instance.GetString("alkaline") : "";
                return res;
            }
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
                    return Duration;

                case 3:
                    return Program;

                case 4:
                    return minMaxTime;

                case 5:
                    return minMaxTemp;

                case 6:
                    return DetergentString;
            }

            return "";
        }

        public CleaningData(DateTime from, String program)
        {
            this.from = from;
            this.Program = program;
            // Samples come in through AddData, which also moves 'to'. Until the first call, 'to'
            // stays at its default value.
            dataList = new List<KeyValuePair<DateTime, double>>();
        }

        public void IsInRange(TimeSpan timeLimit, double tempLimit, bool checkTemp)
        {
            // The phase is visible if any sample lies at least timeLimit after the start. The last
            // such sample gives minMaxTime, since later matches overwrite earlier ones. With
            // checkTemp, the single Temperature must also be at or below tempLimit; a NaN
            // Temperature still passes, because CompareTo treats NaN as equal to NaN. minMaxTemp
            // is set to Temperature even when no sample qualifies.
            isVisible = false;

            foreach (var pair in dataList)
            {
                if (pair.Key - from >= timeLimit)
                {
                    if (checkTemp && !(this.Temperature <= tempLimit) && this.Temperature.CompareTo(double.NaN) != 0)
                        continue;

                    isVisible = true;
                    minMaxTime = pair.Key;
                }
            }
            minMaxTemp = this.Temperature;
        }
    }
}
