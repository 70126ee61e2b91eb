/*
 * Serves as the binding source for six analysis panels: alarms, pickups, cooling, cleaning, unit
 * run time and stops. LoadTank has TankHandler fill the raw collections, then makes each panel's
 * list re-read its ItemsSource. Each collection property is rebuilt on every read from the panel
 * controls' current settings. It filters or regroups the raw items, feeds the kept points to that
 * panel's Statistics object, and writes a "kept/total" count into a DependentString the panel
 * shows. Reading any of these properties therefore updates statistics and counts as a side effect.
 */
using System;
using System.Collections.ObjectModel;
using System.Collections.Generic;
using System.Linq;
using System.Windows.Controls;

namespace WinGraph
{
    public class AnalyseData
    {
        private AnalyseAlarms alarmControl;
        private DependentString alarmFilterResult;
        private DependentString alarmPowerFailuresResult;
        /// <summary>
        /// The count of power failures, passed by reference to TankHandler.LoadTank. This class
        /// only displays it.
        /// </summary>
        private int alarmPowerFailures;
        private ObservableCollection<AlarmData> alarmCollection = new ObservableCollection<AlarmData>();
        public ObservableCollection<AlarmData> AlarmCollection
        {
            // Alarms are not filtered. The getter refreshes the shown alarm count and
            // power-failure count, then returns the stored collection itself rather than a copy.
            get
            {
                if (alarmFilterResult != null)
                    alarmFilterResult.Value = alarmCollection.Count.ToString();

                if (alarmPowerFailuresResult != null)
                    alarmPowerFailuresResult.Value = alarmPowerFailures.ToString();

                return alarmCollection;
            }
        }


        private AnalysePickup pickupControl;
        private DependentString pickupFilterResult;
        private Statistics pickupStatistics;
        private ObservableCollection<PickupData> pickupCollection = new ObservableCollection<PickupData>();
        public ObservableCollection<PickupData> PickupCollection
        {
            get
            {
                // Keeps pickups at or above the pickup panel's TempLimit. For example, a limit of
                // 4.0 keeps 4.0 and 6.5 but drops 3.9.
                ObservableCollection<PickupData> result = new ObservableCollection<PickupData>();

                List<KeyValuePair<DateTime, double>> dataList = new List<KeyValuePair<DateTime, double>>();

                foreach (PickupData data in pickupCollection)
                {
                    if (data.Temperature >= pickupControl.TempLimit)
                    {
                        result.Add(data);
                        dataList.Add(new KeyValuePair<DateTime, double>(data.Date, data.Temperature));
                    }
                }

                // Statistics are built only from kept points, so they follow the current filter.
                pickupStatistics.UpdateStatistics(dataList);

                // Shown as kept over total, for example "3/10".
                pickupFilterResult.Value = result.Count + "/" + pickupCollection.Count;

                return result;
            }
        }


        private AnalyseCooling coolingControl;
        private DependentString coolingFilterResult;
        private Statistics coolingStatistics;
        private ObservableCollection<CoolingData> coolingCollection = new ObservableCollection<CoolingData>();
        public ObservableCollection<CoolingData> CoolingCollection
        {
            get
            {
                ObservableCollection<CoolingData> result = new ObservableCollection<CoolingData>();

                List<KeyValuePair<DateTime, double>> dataList = new List<KeyValuePair<DateTime, double>>();

                foreach (CoolingData data in coolingCollection)
                {
                    // ShowHigh sets both the search direction and the threshold test. In high mode
                    // the call looks for the maximum among points at or above TempLimit; in low
                    // mode, the minimum among points at or below it. If the first-3-hours box is
                    // not checked, points in the first 3 hours after the phase start are skipped.
                    data.FindMinMax(coolingControl.ShowHigh, coolingControl.first3HourBox.IsChecked==true? new TimeSpan(0) : new TimeSpan(3, 0, 0), coolingControl.TempLimit, coolingControl.ShowHigh);

                    // FindMinMax sets IsVisible only when some point passed the filters.
                    // MinMaxTime and MinMaxTemp describe the phase only in that case.
                    if (data.IsVisible)
                    {
                        result.Add(data);
                        dataList.Add(new KeyValuePair<DateTime, double>(data.MinMaxTime, data.MinMaxTemp));
                    }
                }

                coolingStatistics.UpdateStatistics(dataList);

                coolingFilterResult.Value = result.Count + "/" + coolingCollection.Count;

                return result;
            }
        }


        private AnalyseCleaning cleaningControl;
        private DependentString cleaningFilterResult;
        private Statistics cleaningTempStatistics;
        private Statistics cleaningTimeStatistics;
        private ObservableCollection<CleaningData> cleaningCollection = new ObservableCollection<CleaningData>();
        public ObservableCollection<CleaningData> CleaningCollection
        {
            get
            {
                ObservableCollection<CleaningData> result = new ObservableCollection<CleaningData>();

                List<KeyValuePair<DateTime, double>> dataList = new List<KeyValuePair<DateTime, double>>();

                foreach (CleaningData data in cleaningCollection)
                {
                    // Temperature mode uses a zero time limit and tests the phase's single
                    // Temperature against TempLimit. Time mode passes double.MinValue with
                    // checkTemp false, so only TimeLimit decides.
                    if (cleaningControl.ShowTemp)
                        data.IsInRange(new TimeSpan(), cleaningControl.TempLimit, true);
                    else
                        data.IsInRange(cleaningControl.TimeLimit, double.MinValue, false);

                    if (data.IsVisible)
                    {
                        result.Add(data);
                        // The statistics take the temperature in temperature mode, otherwise the
                        // phase length in minutes.
                        if (cleaningControl.ShowTemp)
                            dataList.Add(new KeyValuePair<DateTime, double>(data.MinMaxTime, data.MinMaxTemp));
                        else
                            dataList.Add(new KeyValuePair<DateTime, double>(data.From, data.Duration.TotalMinutes));
                    }
                }

                // Two Statistics objects are kept, one per mode, each with its own unit. The five
                // text fields are pointed at the one that matches the current mode, so the shown
                // values and units switch along with it.
                if (cleaningControl.ShowTemp)
                {
                    cleaningTempStatistics.UpdateStatistics(dataList, true);
                    cleaningControl.minText.DataContext = cleaningTempStatistics;
                    cleaningControl.maxText.DataContext = cleaningTempStatistics;
                    cleaningControl.avgText.DataContext = cleaningTempStatistics;
                    cleaningControl.sumText.DataContext = cleaningTempStatistics;
                    cleaningControl.devText.DataContext = cleaningTempStatistics;
                }
                else
                {
                    cleaningTimeStatistics.UpdateStatistics(dataList, true);
                    cleaningControl.minText.DataContext = cleaningTimeStatistics;
                    cleaningControl.maxText.DataContext = cleaningTimeStatistics;
                    cleaningControl.avgText.DataContext = cleaningTimeStatistics;
                    cleaningControl.sumText.DataContext = cleaningTimeStatistics;
                    cleaningControl.devText.DataContext = cleaningTimeStatistics;
                }

                cleaningFilterResult.Value = result.Count + "/" + cleaningCollection.Count;

                return result;
            }
        }


        private AnalyseUnit unitControl;
        private DependentString unitFilterResult;
        private Statistics unitStatistics;
        private ObservableCollection<UnitData> unitCollection = new ObservableCollection<UnitData>();
        public ObservableCollection<UnitData> UnitCollection
        {
            get
            {
                ObservableCollection<UnitData> result = new ObservableCollection<UnitData>();
                List<KeyValuePair<DateTime, double>> dataList = new List<KeyValuePair<DateTime, double>>();

                // With no runs there is nothing to group. The statistics and the count text keep
                // their previous values.
                if (unitCollection.Count == 0)
                    return result;

                // Run time is regrouped into fixed blocks of BlockSize hours. Blocks start on the
                // first run's day at the user's reference time of day, moved back by whole blocks
                // until the first block holds the first run's start.
                TimeSpan blockSpan = new TimeSpan(unitControl.BlockSize, 0, 0);

                DateTime unitFrom = unitCollection[0].From;
                // Seconds of the reference time are dropped. Example: the first run starts at
                // 05:30, the reference time is 06:00 and BlockSize is 4. blockFrom starts at 06:00
                // that day and moves back to 02:00, the first block start at or before 05:30.
                DateTime blockFrom = new DateTime(unitFrom.Year, unitFrom.Month, unitFrom.Day, unitControl.refInput.Value.Hours, unitControl.refInput.Value.Minutes, 0);
                while (blockFrom > unitFrom)
                    blockFrom -= blockSpan;

                // Counts every block passed, empty ones included, and gives the denominator of the
                // shown count.
                int filterUnitCounter = 0;
                UnitData filterData = new UnitData(blockFrom, blockFrom + blockSpan);

                foreach (UnitData data in unitCollection)
                {
                    // A copy is made so that moving From while splitting a run leaves the stored
                    // run unchanged.
                    UnitData _unit = new UnitData(data.From, data.To);

                    while (true)
                    {
                        // The run starts at or after the current block's end. The block is closed
                        // and kept only if its summed time reaches durationInput, then the next
                        // block begins. This repeats until the run falls inside a block, so gaps
                        // with no runs still add empty blocks to the counter.
                        if (_unit.From >= filterData.To)
                        {
                            if (filterData.Duration >= unitControl.durationInput.Value)
                            {
                                dataList.Add(new KeyValuePair<DateTime, double>(filterData.From, filterData.Duration.TotalMinutes));
                                result.Add(filterData);
                            }

                            filterUnitCounter++;
                            filterData = new UnitData(filterData.To, filterData.To + blockSpan);
                            continue;
                        }

                        // If the run ends inside this block, all of it is added. Otherwise only
                        // the part up to the block end is added, and the rest carries into the
                        // next block. Example: with a block ending at 06:00 and a run from 05:00
                        // to 07:30, 60 minutes go here and 90 minutes go into the 06:00-10:00
                        // block.
                        if (_unit.To <= filterData.To)
                        {
                            // The int cast truncates each piece to whole minutes, so seconds are
                            // dropped.
                            filterData.AddTime((int)(_unit.To - _unit.From).TotalMinutes);
                            break;
                        }
                        else
                        {
                            filterData.AddTime((int)(filterData.To - _unit.From).TotalMinutes);
                            _unit.From = filterData.To;
                        }
                    }
                }

                // The last block is still open because the loop closes a block only when a later
                // run passes it. It is closed here by the same durationInput rule.
                if (filterData.Duration >= unitControl.durationInput.Value)
                {
                    dataList.Add(new KeyValuePair<DateTime, double>(filterData.From, filterData.Duration.TotalMinutes));
                    result.Add(filterData);
                }
                filterUnitCounter ++;

                unitStatistics.UpdateStatistics(dataList);
                // The numerator is the number of kept blocks. The denominator is the number of
                // blocks from the first run's block through the last run's block.
                unitFilterResult.Value = dataList.Count + "/" + filterUnitCounter;

                // Returned newest first: sorted by block start, then reversed.
                return new ObservableCollection<UnitData>(
                    (from result_item in result
                     orderby result_item.From
                     select result_item).Reverse());
            }
        }


        private AnalyseStop stopControl;
        private DependentString stopFilterResult;
        private Statistics stopStatistics;
        private ObservableCollection<StopData> stopCollection = new ObservableCollection<StopData>();
        public ObservableCollection<StopData> StopCollection
        {
            get
            {
                ObservableCollection<StopData> result = new ObservableCollection<StopData>();
                List<KeyValuePair<DateTime, double>> dataList = new List<KeyValuePair<DateTime, double>>();

                foreach (StopData data in stopCollection)
                {
                    // SetColor sets each stop's visibility and row color from the three minute
                    // limits for its kind of state transition.
                    data.SetColor(stopControl.coolCleanInput.Value, stopControl.cleanCoolInput.Value, stopControl.coolInput.Value);
                    if (data.IsVisible)
                    {
                        result.Add(data);
                        dataList.Add(new KeyValuePair<DateTime, double>(data.From, data.Duration.TotalMinutes));
                    }
                }

                stopStatistics.UpdateStatistics(dataList);

                // Shown as visible stops over all stops, for example "2/7".
                stopFilterResult.Value = result.Count + "/" + stopCollection.Count;

                return result;
            }
        }


        private MeasurementCollection dataMeasurement;
        private AlarmMeasurementCollection alarmMeasurement;

        /// <summary>
        /// Returns the type of each alarm whose interval contains 'when', with both ends included,
        /// one per line. The result is an empty string if none match.
        /// </summary>
        public String FindActiveAlarms(DateTime when)
        {
            String result = "";

            foreach (AlarmData data in alarmCollection)
            {
                if (when >= data.From && when <= data.To)
                {
                    if (result == "")
                        result += data.Type;
                    else
                        result += "\n" + data.Type;
                }
            }

            return result; 
        }

        /// <summary>
        /// Wires each panel to this object. Its list binds to the matching collection property, and
        /// its text fields bind to that panel's Statistics and count strings. Statistics units are
        /// read from Settings once, at construction.
        /// </summary>
        public AnalyseData(AnalyseAlarms ac, AnalysePickup pc, AnalyseCooling cc, AnalyseCleaning dc, AnalyseUnit uc, AnalyseStop sc, MeasurementCollection dMC, AlarmMeasurementCollection aMC)
        {
            alarmControl = ac;
            ac.listAlarm.DataContext = this;
            // Starts at zero so the alarm panel shows 0 before any tank is loaded.
            alarmPowerFailures = 0;
            alarmFilterResult = new DependentString("0");
            alarmPowerFailuresResult = new DependentString(alarmPowerFailures.ToString());
            ac.filterText.DataContext = alarmFilterResult;
            ac.powerFailuresText.DataContext = alarmPowerFailuresResult;

            pickupControl = pc;
            pickupStatistics = new Statistics(Settings.Instance.TemperatureUnit);
            pickupFilterResult = new DependentString("");
            pc.minTempText.DataContext = pickupStatistics;
            pc.maxTempText.DataContext = pickupStatistics;
            pc.avgTempText.DataContext = pickupStatistics;
            pc.devTempText.DataContext = pickupStatistics;
            pc.filterText.DataContext = pickupFilterResult;
            pc.listPickup.DataContext = this;

            coolingControl = cc;
            coolingStatistics = new Statistics(Settings.Instance.TemperatureUnit);
            coolingFilterResult = new DependentString("");
            cc.minTempText.DataContext = coolingStatistics;
            cc.maxTempText.DataContext = coolingStatistics;
            cc.avgTempText.DataContext = coolingStatistics;
            cc.devTempText.DataContext = coolingStatistics;
            cc.filterText.DataContext = coolingFilterResult;
            cc.listCooling.DataContext = this;

            cleaningControl = dc;
            cleaningTempStatistics = new Statistics(Settings.Instance.TemperatureUnit);
            cleaningTimeStatistics = new Statistics(Settings.Instance.TimeUnit);
            cleaningFilterResult = new DependentString("");
            dc.minText.DataContext = cleaningTempStatistics;
            dc.maxText.DataContext = cleaningTempStatistics;
            dc.avgText.DataContext = cleaningTempStatistics;
            dc.sumText.DataContext = cleaningTempStatistics;
            dc.devText.DataContext = cleaningTempStatistics;
            dc.filterText.DataContext = cleaningFilterResult;
            dc.listCleaning.DataContext = this;

            unitControl = uc;
            unitStatistics = new Statistics(Settings.Instance.TimeUnit);
            unitFilterResult = new DependentString("");
            uc.maxText.DataContext = unitStatistics;
            uc.minText.DataContext = unitStatistics;
            uc.sumText.DataContext = unitStatistics;
            uc.avgText.DataContext = unitStatistics;
            uc.devText.DataContext = unitStatistics;
            uc.filterText.DataContext = unitFilterResult;
            uc.listUnit.DataContext = this;

            stopControl = sc;
            stopStatistics = new Statistics(Settings.Instance.TimeUnit);
            stopFilterResult = new DependentString("");
            sc.maxText.DataContext = stopStatistics;
            sc.minText.DataContext = stopStatistics;
            sc.sumText.DataContext = stopStatistics;
            sc.avgText.DataContext = stopStatistics;
            sc.devText.DataContext = stopStatistics;
            sc.filterText.DataContext = stopFilterResult;
            sc.listStop.DataContext = this;

            dataMeasurement = dMC;
            alarmMeasurement = aMC;
        }

        public bool LoadTank(string filename, ref double maxTemp, ref double maxVolume)
        {
            // Hands the six collections, both measurement collections and the ref values to
            // TankHandler.
            bool res = TankHandler.Instance.LoadTank(filename,
                    alarmCollection, pickupCollection, coolingCollection,
                    cleaningCollection, unitCollection, stopCollection,
                    dataMeasurement, alarmMeasurement, ref alarmPowerFailures, ref maxTemp, ref maxVolume);

            // Only on success does each list re-read its ItemsSource, which re-runs the filtering
            // getters above. On failure the lists are not refreshed.
            if (res)
            {
                alarmControl.listAlarm.GetBindingExpression(ListView.ItemsSourceProperty).UpdateTarget();
                pickupControl.listPickup.GetBindingExpression(ListView.ItemsSourceProperty).UpdateTarget();
                coolingControl.listCooling.GetBindingExpression(ListView.ItemsSourceProperty).UpdateTarget();
                cleaningControl.listCleaning.GetBindingExpression(ListView.ItemsSourceProperty).UpdateTarget();
                unitControl.listUnit.GetBindingExpression(ListView.ItemsSourceProperty).UpdateTarget();
                stopControl.listStop.GetBindingExpression(ListView.ItemsSourceProperty).UpdateTarget();
            }

            return res;
        }
    }
}
