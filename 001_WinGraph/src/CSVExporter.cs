/*
 * Writes a tank's data as three semicolon-separated files named
 * folder\farmerID_tankNO_SECTION_tankvagtID.csv, where SECTION is AI, AE and TO in that order. The
 * AI pass writes one row per wash-log record and collects wash start and stop markers, the AE pass
 * merges those markers with the tank's event log by time into one column per event type, and the
 * TO pass lists the TankVakt parameters as text and value. AE needs the markers from AI, so the
 * order matters. Dates are written as dd-MM-yyyy and times as HH:mm:ss in the invariant culture.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.IO;
using WinGraphConnection;
using System.Windows;
using System.Globalization;

namespace WinGraph
{
    public class CSVExporter
    {
        static readonly string CS = ";";

        /// <summary>
        /// These are the column order of the events file. WriteEvent finds the column by matching
        /// this exact text, so any string passed to it, including "Alarm " plus a code, has to
        /// match an entry here.
        /// </summary>
        static readonly string[] eventTypes = new string[] { "Alarm 1", "Alarm 2", "Alarm 3", "Alarm 4", "Alarm 5", "Alarm 6", "Alarm 7", "Alarm 8", "First milk",
            "Agitation", "Wash (CIP)", "Power failure" };

        /// <summary>
        /// One row per wash-log record. Also collects wash start and stop (EVENT_WASH_CIP_*) markers in
        /// time order for the event file. If the log ends during a wash, that wash gets no stop
        /// marker.
        /// </summary>
        static void WriteWashPhaseAndFindWashEvents(StreamWriter stream, Tank tank, out List<KeyValuePair<DateTime, byte>> events)
        {
            // Both maxima start at MinValue so the first reading of a wash always replaces them,
            // and they are reset at each wash start.
            double maxTemp = double.MinValue;
            double maxCond = double.MinValue;
            bool cleanState = false;
            // Holds extra columns to append to the current row after the regular ones; it is
            // written once and then cleared.
            string lastData = "";
            events = new List<KeyValuePair<DateTime, byte>>();


            stream.WriteLine("Date" + CS + "Time" + CS + "Temperature" + CS + "Tank volume" + CS + "Conductivity" + CS + "Max Wash temperature" + CS +
                "Max Wash coductivity" + CS + "Wash (CIP)");


            foreach (var logRec in tank.DishwashLog)
            {
                //wash starts
                if (WHConfig.IsCleanState(logRec.State) && !cleanState)
                {
                    cleanState = true;

                    maxTemp = double.MinValue;
                    maxCond = double.MinValue;
                    events.Add(new KeyValuePair<DateTime, byte>(logRec.Timestamp, WHConfig.EVENT_WASH_CIP_ON));
                    // On the start row the conductivity column is already written, so the two
                    // separators leave both max columns empty and put TRUE under Wash (CIP).
                    lastData = CS + CS + "TRUE";
                }
                //wash stops
                else if (!WHConfig.IsCleanState(logRec.State))
                {
                    if (cleanState)
                    {
                        cleanState = false;

                        // A blank line goes out before the row that ends a wash. That row writes
                        // no conductivity of its own; its conductivity, the wash maxima and FALSE
                        // all come from lastData. The maxima cover only the wash rows, since this
                        // record is not in clean state.
                        stream.WriteLine();
                        events.Add(new KeyValuePair<DateTime, byte>(logRec.Timestamp, WHConfig.EVENT_WASH_CIP_OFF));
                        lastData = logRec.Conductivity.ToString() + CS + maxTemp.ToString() + CS + maxCond + CS + "FALSE";
                    }
                }

                stream.Write(logRec.Timestamp.ToString("dd-MM-yyyy", CultureInfo.InvariantCulture) + CS + logRec.Timestamp.ToString("HH:mm:ss", CultureInfo.InvariantCulture) + CS);
                stream.Write(logRec.Temperature.ToString() + CS + logRec.Volume + CS);
                stream.Write(cleanState ? logRec.Conductivity + CS : "");

                if(cleanState)
                {
                    maxTemp = Math.Max(maxTemp, logRec.Temperature);
                    maxCond = Math.Max(maxCond, logRec.Conductivity);
                }
                if(lastData != "")
                {
                    stream.Write(lastData);
                    lastData = "";
                }

                stream.WriteLine();
            }
        }

        static void WriteEvent(StreamWriter stream, DateTime timestamp, string eventType, string data)
        {
            // Writes one separator per column before the matching one, then the data and the line
            // end. First milk is at index 8, so eight separators come before TRUE.
            stream.Write(timestamp.ToString("dd-MM-yyyy", CultureInfo.InvariantCulture) + CS + timestamp.ToString("HH:mm:ss", CultureInfo.InvariantCulture) + CS);

            for (int i = 0; i < eventTypes.Length; i++)
            {
                if (eventType == eventTypes[i])
                {
                    stream.WriteLine(data);
                    break;
                }
                else
                {
                    stream.Write(CS);
                }
            }
        }

        static void WriteAlarmsAndEvents(StreamWriter stream, Tank tank, List<KeyValuePair<DateTime, byte>> washLog)
        {
            stream.Write("Date" + CS + "Time" + CS);
            foreach(var header in eventTypes)
            {
                stream.Write(header + CS);
            }
            stream.WriteLine();
            
            // This is a two-pointer merge in which ei walks the tank event log and wi walks the
            // wash markers. The output stays in time order as long as each list is.
            int ei = 0;

            for (int wi = 0; wi < washLog.Count || ei < tank.EventLog.Count; )
            {
                // An event-log entry is taken when the wash markers are used up or when it is not
                // later than the next marker, so on equal timestamps the event-log entry comes
                // first.
                if (ei < tank.EventLog.Count && (wi == washLog.Count || (tank.EventLog[ei].Timestamp <= washLog[wi].Key)))
                {
                    // Only an active tankvakt alarm, first milk and power failure produce rows; any
                    // other event is consumed without output.
                    if (tank.EventLog[ei].EventCode == WHConfig.EVENT_TANKVAKT_ALARM && WHConfig.IsAlarmActive(tank.EventLog[ei].Payload))
                    {
                        // The payload's alarm code is mapped to the number that picks the matching
                        // Alarm column.
                        byte alarmCode = WHConfig.Instance.GetTankVaktAlarmCode(WHConfig.GetAlarmCode(tank.EventLog[ei].Payload));
                        WriteEvent(stream, tank.EventLog[ei].Timestamp, "Alarm " + alarmCode.ToString(), "Error");
                    }
                    else if (tank.EventLog[ei].EventCode == WHConfig.EVENT_FIRST_MILK)
                    {
                        WriteEvent(stream, tank.EventLog[ei].Timestamp, "First milk", "TRUE");
                    }
                    else if (tank.EventLog[ei].EventCode == WHConfig.EVENT_POWER_FAILURE)
                    {
                        WriteEvent(stream, tank.EventLog[ei].Timestamp, "Power failure", "TRUE");
                    }
                    ei++;
                }
                else
                {
                    //write agitation or CIP
                    if (ei == tank.EventLog.Count || (tank.EventLog[ei].Timestamp > washLog[wi].Key))
                    {
                        if (washLog[wi].Value == WHConfig.EVENT_WASH_CIP_ON)
                            WriteEvent(stream, washLog[wi].Key, "Wash (CIP)", "TRUE");
                        else if (washLog[wi].Value == WHConfig.EVENT_WASH_CIP_OFF)
                            WriteEvent(stream, washLog[wi].Key, "Wash (CIP)", "FALSE");
                        else if (washLog[wi].Value == WHConfig.EVENT_AGITATION_ON)
                            WriteEvent(stream, washLog[wi].Key, "Agitation", "TRUE");
                        else if (washLog[wi].Value == WHConfig.EVENT_AGITATION_OFF)
                            WriteEvent(stream, washLog[wi].Key, "Agitation", "FALSE");

                        wi++;
                    }
                }
            }
        }

        private static void WriteParams(StreamWriter stream, Tank tank)
        {
            byte configStart, configEnd;
            
            stream.WriteLine("Text" + CS + "Value");
            var parms = tank.Parameters;
            WHConfig.Instance.GetTankVaktValues(out configStart, out configEnd);
            // Walks the parameter indexes from configStart to configEnd, stopping early if the
            // tank holds fewer parameters. Each row holds the parameter's text and its value
            // rendered as text.
            for (byte p = configStart; p <= configEnd && p < parms.Length; p++)
            {
                stream.Write(WHConfig.Instance.GetConfigText(p) + CS);

                stream.WriteLine(WHConfig.Instance.GetConfigValueText(p, parms[p]));
            }
        }

        public static bool Export(Tank tank, string folder, string farmerID, string tankNO, string tankvagtID)
        {
            string[] sections = new string[] { "AI", "AE", "TO", };
            List<KeyValuePair<DateTime, byte>> washLog = null;

            for (int i = 0; i < sections.Length; i++)
            {
                string fileName = folder + @"\" + farmerID + "_" + tankNO + "_" + sections[i] + "_" + tankvagtID + ".csv";

                // The file is closed even when writing a section throws.
                using (var stream = new StreamWriter(fileName))
                if (i == 0)
                {
                    // Sets washLog, which the next iteration passes to WriteAlarmsAndEvents.
                    WriteWashPhaseAndFindWashEvents(stream, tank, out washLog);
                }
                else if (i == 1)
                {
                    WriteAlarmsAndEvents(stream, tank, washLog);
                }
                else
                {
                    WriteParams(stream, tank);
                }
            }

            // Errors from creating or writing a file propagate as exceptions; once all three files
            // are written, the result is true.
            return true;
        }
    }
}
