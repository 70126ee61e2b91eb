/*
 * Holds one logged sample: time, temperature, volume, and the on or off states of the cooling
 * unit, cleaning pump and milk valve. It also carries the active alarm text and a raw state byte.
 * It turns the flags and the state into display text taken from the resource strings.
 */
using System;

using WinGraph.Properties;

namespace WinGraph
{
    public class DetailedValue
    {
        public DateTime Time { get; set; }
        public double Temp { get; set; }

        public ushort Volume { get; set; }

        public bool CoolingUnit { get; set; }
        public string CoolingUnitText
        {
            get { return CoolingUnit ? Resources.otOn : Resources.otOff; }
        }

        public bool CleaningPump { get; set; }
        public string CleaningPumpText
        {
            get { return CleaningPump ? Resources.otOn : Resources.otOff; }
        }

        public bool MilkValve { get; set; }
        public string MilkValveText
        {
            get { return MilkValve ? Resources.otValveOpen : Resources.otValveClosed; }
        }

        public String Alarms { get; set; }

        public Byte State { get; set; }
        public String StateText
        {
            get 
            {
                // Cleaning states are checked first and shown as the clean-phase label followed by
                // WHConfig.GetCleanPhase's result for the state. Other values are cast to
                // TankState, and any value outside the four listed cases gives "Unknown".
                if (WHConfig.IsCleanState(State))
                    return Resources.otStateCleanPhase + " " + WHConfig.GetCleanPhase(State);

                switch ((WHConfig.TankState)State)
                {
                    case WHConfig.TankState.Cool:
                        return Resources.otStateCool;
                    case WHConfig.TankState.Empty:
                        return Resources.otStateEmpty;
                    case WHConfig.TankState.None:
                        return Resources.otStateNone;
                    case WHConfig.TankState.Stop:
                        return Resources.otStateStop;
                    default:
                        return "Unknown";
                }
            }
        }
    }
}
