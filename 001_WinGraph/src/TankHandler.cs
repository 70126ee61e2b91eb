using System;
using System.IO;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Globalization;
using System.Linq;

namespace WinGraph
{
	/// <summary>
	/// Process-wide singleton that loads tank files, analyses their logs into chart collections and
	/// tells registered subscribers when a tank has been loaded.
	/// </summary>
	public sealed class TankHandler
	{
		public delegate void OnTankChange(bool isLoaded);

		private static readonly TankHandler instance = new TankHandler();
		
		private List<OnTankChange> subscriberList;
		public const byte INVALID_CODE = 255;

		WinGraphConnection.Tank currentTank;
		
		/***
		 * Methods and Properties
		 */
		private TankHandler()
		{
			subscriberList = new List<OnTankChange>();
		}
		
		public static TankHandler Instance
		{
			get
			{
				return instance;
			}
		}

		public WinGraphConnection.Tank CurrentTank 
		{
			get
			{
				return currentTank;
			}
		}
		
		/// <summary>
		/// Subscribers are kept for the life of the process and are called in registration order
		/// after every successful load.
		/// </summary>
		public void Register(OnTankChange cb)
		{
			subscriberList.Add(cb);
		}
		
		/// <summary>
		/// Returns false without writing anything when no line parsed as data, so an unreadable old
		/// log never produces an empty new file.
		/// </summary>
		public bool ConvertOldWinGraphFile(string oldFile, string newFile)
		{
			WinGraphConnection.Tank tank = new WinGraphConnection.Tank();
			StreamReader fileReader = new StreamReader(oldFile);
			string line;
			char[] delimiter = { ' ', '\t' };
			
			bool isValid = false;
			
			string lastAlarm = "";
			byte alarmCode = INVALID_CODE;
			DateTime alarmDate = new DateTime();
			DateTime prevDate = new DateTime();
			double prevVol = 0;
			byte prevState = WHConfig.STATE_STOP;
			
			using (fileReader)
			while ((line = fileReader.ReadLine()) != null)
			{
				//Split into data items
				string[] items = line.Split(delimiter, StringSplitOptions.RemoveEmptyEntries);
				DateTime d;
				double vol;
				
				//Read line with data; a line without its state column (9, or 10 after an alarm
				//code) is skipped
				if (items.Length > 8 && (items.Length > 9 || !items[4].StartsWith("E")) && DateTime.TryParseExact(items[0] + items[1], "dd/MM/yyyyHH:mm", CultureInfo.InvariantCulture, DateTimeStyles.None, out d) && double.TryParse(items[2], NumberStyles.Any, CultureInfo.InvariantCulture, out vol))
				{
					//Get state from bottom card
					byte state = WHConfig.STATE_STOP;
					// When column 4 holds an alarm code starting with "E", the following columns
					// shift right by one, so the state and valve columns move from 8 and 4 to 9
					// and 5.
					int idx1 = items[4].StartsWith("E") ? 9 : 8;
					int idx2 = items[4].StartsWith("E") ? 5 : 4;
					// Lines whose state column says neither Cooling nor Cleaning are stored as
					// STATE_STOP.
					if (items[idx1].StartsWith("Cooling"))
						state = WHConfig.STATE_COOL;
					else if (items[idx1].StartsWith("Cleaning"))
						state = WHConfig.STATE_CLEAN_START;
					
					//Add pickup point on first line after cooling
					if (prevState == WHConfig.STATE_COOL && state != WHConfig.STATE_COOL)
						tank.DishwashLog.Add(new WinGraphConnection.DishwashLogEntry(prevDate, prevVol, ushort.MinValue, 0, ushort.MinValue, 0, WHConfig.STATE_EMPTY));
					
					// The previous row is remembered so that a pickup point with STATE_EMPTY can be
					// placed at the last cooling sample rather than at the first sample after it.
					prevState = state;
					prevDate = d;
					prevVol = vol;
					
					//Create relaybit for valve (to simulate cleaning pro 2)
					ushort bits = 0;
					// Bit 7 (value 128) is the compressor relay position checked by WasRelayActive
					// with RELAY_COMPRESSOR (0x07).
					if (items[idx2] == "1")
						bits = (ushort)(bits | 128);
					
					tank.DishwashLog.Add(new WinGraphConnection.DishwashLogEntry(d, vol, ushort.MinValue, 0, ushort.MinValue, bits, state));
					isValid = true;
					
					//Alarm stuff
					if (items[4].StartsWith("E") && items[4] != lastAlarm) //New alarm
					{
						//First add clear alarm to show one log at a time
						if (alarmCode != INVALID_CODE)
						{
							// Closes the previous alarm at the last time it was seen, so only one
							// alarm appears open at a time. For example, E3 followed by E5 writes
							// E3 cleared, then E5 active.
							tank.EventLog.Add(new WinGraphConnection.EventLogEntry(alarmDate, WHConfig.EVENT_ALARM, (byte)( 0X7F & alarmCode)));
						}
						// If the text after "E" is not a byte, no new event is written and no
						// alarm is left open.
						if (byte.TryParse(items[4].Substring(1), out alarmCode))
						{
							lastAlarm = items[4];
							// Bit 7 of the payload marks the alarm as active, matching
							// WHConfig.IsAlarmActive. Clear events keep only the low 7 bits.
							tank.EventLog.Add(new WinGraphConnection.EventLogEntry(d, WHConfig.EVENT_ALARM, (byte)(0x80 | alarmCode)));
							alarmDate = d;
						}
						else
						{
							alarmCode = INVALID_CODE;
							lastAlarm = "";
						}
					}
					else if (!items[4].StartsWith("E") && alarmCode != INVALID_CODE) //Alarm has been cleared
					{
						tank.EventLog.Add(new WinGraphConnection.EventLogEntry(alarmDate, WHConfig.EVENT_ALARM, (byte)( 0X7F & alarmCode)));
						//Reset alarms
						alarmCode = INVALID_CODE;
						lastAlarm = "";
					}
					else if (items[4].StartsWith("E") && items[4] == lastAlarm) //Old alarm repeated
					{
						// While the same alarm repeats, its clear time moves forward to the latest
						// line showing it.
						alarmDate = d;
					}
				}
			}
			
			if (isValid)
				return SaveTank(newFile, tank);
			else
				return isValid;
		}
		
		public bool SaveTank(string filename, WinGraphConnection.Tank tank)
		{
			return WinGraphConnection.Tank.SaveTank(tank, filename);
		}
		
		/// <summary>
		/// Adds one AlarmData row and a four-point rectangle in aMC for each active alarm event.
		/// When no matching clear event exists, the alarm runs to the latest timestamp in either
		/// log.
		/// </summary>
		private void DoAlarmAnalyse(WinGraphConnection.Tank tank, ObservableCollection<AlarmData> alarmData, AlarmMeasurementCollection aMC, 
		                            ref int alarmPowerFailures)
		{
			alarmData.Clear();
			aMC.Clear();
			
			alarmPowerFailures = 0;
			for (int i = 0; i < tank.EventLog.Count; ++i)
			{
				
				if (tank.EventLog[i].EventCode == WHConfig.EVENT_POWER_FAILURE)
				{
					// this is a power failure
					alarmPowerFailures += 1;
				}
				else if (!WHConfig.IsAlarm(tank.EventLog[i].EventCode) || !WHConfig.IsAlarmActive(tank.EventLog[i].Payload))
				{
					continue;
				}
				else
				{
					DateTime startTime = tank.EventLog[i].Timestamp;
					byte alarmCode = WHConfig.GetAlarmCode(tank.EventLog[i].Payload);
					
					DateTime endTime = new DateTime();
					bool foundEndTime = false;
					// Searches forward for the clear event of the same alarm code. Repeated active
					// events in between get EVENT_NONE, so the outer loop does not count them
					// again.
					for (int j = i+1; j < tank.EventLog.Count; ++j)
					{
						if (tank.EventLog[i].EventCode == WHConfig.EVENT_POWER_FAILURE)
						{
							// this is a power failure
							alarmPowerFailures += 1;
						}
						else if (!WHConfig.IsAlarm(tank.EventLog[j].EventCode) || WHConfig.GetAlarmCode(tank.EventLog[j].Payload) != alarmCode)
						{
							continue; // not relevant
						}
						else if (WHConfig.IsAlarmActive(tank.EventLog[j].Payload))
						{
							// mark active alarm as null
							tank.EventLog[j].EventCode = WHConfig.EVENT_NONE;
						}
						else
						{
							// it's cleared - we use this as the end time
							foundEndTime = true;
							endTime = tank.EventLog[j].Timestamp;
							break;
						}
					}
					
					if (!foundEndTime)
					{
						// Needs at least one entry in both DishwashLog and EventLog, otherwise
						// indexing at Count - 1 throws.
						endTime = new DateTime[] { tank.DishwashLog[tank.DishwashLog.Count - 1].Timestamp, 
							   tank.EventLog[tank.EventLog.Count - 1].Timestamp }.Max();
					}
					
					alarmData.Insert(0, new AlarmData(startTime, endTime, WHConfig.Instance.GetAlarmText(alarmCode)));
					// The NaN points one tick before the start and one tick after the end break
					// the plotted line, so each alarm is drawn as a separate block at height
					// 100000.
					aMC.Add(new AlarmMeasurement() { Date = startTime.Subtract(new TimeSpan(1)), Alarm = double.NaN });
					aMC.Add(new AlarmMeasurement() { Date = startTime, Alarm = 100000.0 });
					aMC.Add(new AlarmMeasurement() { Date = endTime, Alarm = 100000.0 });
					aMC.Add(new AlarmMeasurement() { Date = endTime.Add(new TimeSpan(1)), Alarm = double.NaN });
				}
			}
		}
		
		/// <summary>
		/// Walks the log as runs of equal state, with all clean states forming one run. The first
		/// row of each run starts a new cooling, cleaning, pickup or stop record, and the inner
		/// loop feeds the rest of the run into it.
		/// </summary>
		private void DoDishwashLogAnalyse(WinGraphConnection.Tank tank, 
		                                  ObservableCollection<PickupData> pickupData, ObservableCollection<CoolingData> coolingData,
		                                  ObservableCollection<CleaningData> cleaningData, ObservableCollection<UnitData> unitData, ObservableCollection<StopData> stopData, 
		                                  MeasurementCollection dMC, ref double maxTemp, ref double maxVolume)
		{
			pickupData.Clear();
			coolingData.Clear();
			cleaningData.Clear();
			unitData.Clear();
			stopData.Clear();
			dMC.Clear();
			
			PickupData pu = null;
			CoolingData cd = null;
			CleaningData cld = null;
			StopData od = null;
			
			PowerFailureIntervals pfi = new PowerFailureIntervals(tank);
			
			DateTime lastPickupPoint = new DateTime(0);
			byte pState = WHConfig.STATE_NONE;
			byte cleanType = 0;
			bool USTProcedure = false;
			
			for (int i = 0; i < tank.DishwashLog.Count;)
			{
				maxTemp = Math.Max(maxTemp, tank.DishwashLog[i].Temperature);
				maxVolume = Math.Max(maxVolume, tank.DishwashLog[i].Volume);
				
				byte state = tank.DishwashLog[i].State;
				
				// At each state change after the first, adds a closing point with the previous
				// state and then a NaN-temperature point, so the temperature trace breaks where
				// the state changes.
				if (dMC.Count > 0)
				{
					dMC.Add(new DataMeasurement(tank.DishwashLog[i].Timestamp, pState, tank.DishwashLog[i].Temperature, tank.DishwashLog[i].Volume), pfi);
					dMC.Add(new DataMeasurement(tank.DishwashLog[i].Timestamp, pState, double.NaN, tank.DishwashLog[i].Volume), pfi);
				}
				
				if (state == WHConfig.STATE_STOP) //STOP
				{
					od = new StopData(tank.DishwashLog[i].Timestamp, pState);
					stopData.Insert(0, od);
				}
				else
				{
					if (pState == WHConfig.STATE_STOP) //STOP
					{
						// A run that follows a stop closes that stop at the last row of the stop
						// run. This relies on od having been set when pState became STATE_STOP.
						od.LastData(tank.DishwashLog[i - 1].Timestamp, state);
					}
					
					if (state == WHConfig.STATE_COOL) // Cool start point, reset cooling counters
					{
						cd = new CoolingData(tank.DishwashLog[i].Timestamp);
						coolingData.Insert(0, cd);
					}
					else if (WHConfig.IsCleanState(state)) // Pickup point on dishwash before cool, reset pickup + cleaning timers
					{
						cleanType = WHConfig.GetCleanPhase(state);
						cld = new CleaningData(tank.DishwashLog[i].Timestamp, cleanType.ToString());
						cld.Temperature = double.NaN;
						cleaningData.Insert(0, cld);
					}
					else if (state == WHConfig.STATE_EMPTY) // Handle the pickutp point
					{
						// The first pickup has a zero interval, because Ticks == 0 marks that no
						// earlier pickup has been seen.
						pu = new PickupData(tank.DishwashLog[i].Timestamp, (lastPickupPoint.Ticks != 0 ? tank.DishwashLog[i].Timestamp - lastPickupPoint : new TimeSpan(0)), tank.DishwashLog[i].Temperature);
						lastPickupPoint = tank.DishwashLog[i].Timestamp;
						pickupData.Insert(0, pu);
					}
				}
				
				pState = state; 
				
				// Inside this loop i always advances, so each pass of the outer loop uses up at
				// least one row.
				while (i < tank.DishwashLog.Count && (state == tank.DishwashLog[i].State || (WHConfig.IsCleanState(state) && WHConfig.IsCleanState(tank.DishwashLog[i].State))))
				{
					maxTemp = Math.Max(maxTemp, tank.DishwashLog[i].Temperature);
					maxVolume = Math.Max(maxVolume, tank.DishwashLog[i].Volume);
					
					if (state == WHConfig.STATE_COOL) // Cooling state, add data
					{
						cd.AddData(tank.DishwashLog[i].Timestamp, tank.DishwashLog[i].Temperature);
					}
					else if (WHConfig.IsCleanState(state)) // Cleaning state, add data
					{
						// Analyze-point rows store their temperature and conductivity on the
						// program. Manual-step rows only set USTProcedure. Any other new phase is
						// appended to Program as " + phase".
						if (cleanType != WHConfig.GetCleanPhase(tank.DishwashLog[i].State)) // Active phase changed, add the new phase to program description
						{
							if (tank.DishwashLog[i].State == WHConfig.STATE_CLEAN_ANALYZE_POINT)
							{
								cld.Temperature = tank.DishwashLog[i].Temperature;
								cld.Conductivity = tank.DishwashLog[i].Conductivity;
							}
							else if (tank.DishwashLog[i].State == WHConfig.STATE_CLEAN_MANUAL_STEP)
							{
								USTProcedure = true;
							}
							else
							{
								cleanType = WHConfig.GetCleanPhase(tank.DishwashLog[i].State);
								if (!USTProcedure)
								{
									cld.Program = cld.Program + " + " + cleanType.ToString();
									USTProcedure = true;
								}
								USTProcedure = false;
							}
						}
						
						cld.DetergentAcid = cld.DetergentAcid || WHConfig.WasRelayActive(WHConfig.RELAY_DET_ACID, tank.DishwashLog[i].RelayBits);
						cld.DetergentAlkaline = cld.DetergentAlkaline || WHConfig.WasRelayActive(WHConfig.RELAY_DET_ALK, tank.DishwashLog[i].RelayBits);
						
						cld.AddData(tank.DishwashLog[i].Timestamp, tank.DishwashLog[i].Temperature);
					}
					
					if (WHConfig.WasRelayActive(WHConfig.RELAY_COMPRESSOR, tank.DishwashLog[i].RelayBits)) // Did the compresorr run?
					{
						if (i + 1 < tank.DishwashLog.Count)
						{
							// A compressor run is taken to last from this row until the next row's
							// timestamp. The last row has no successor and records no run.
							unitData.Add(new UnitData(tank.DishwashLog[i].Timestamp, tank.DishwashLog[i+1].Timestamp));
						}
					}
					
					dMC.Add(new DataMeasurement(tank.DishwashLog[i].Timestamp, state, tank.DishwashLog[i].Temperature, tank.DishwashLog[i].Volume), pfi);
					
					++i;
				}
			}
			
			// If the log ends while stopped, the open stop record is closed at the final timestamp
			// with next state STATE_NONE.
			if (pState == WHConfig.STATE_STOP)
			{
				od.LastData(tank.DishwashLog[tank.DishwashLog.Count - 1].Timestamp, WHConfig.STATE_NONE);
			}
		}
		
		/// <summary>
		/// Runs the alarm analysis before the dishwash analysis, because the alarm pass changes
		/// repeated active events to EVENT_NONE in the loaded tank. Subscribers are notified only after
		/// currentTank is set.
		/// </summary>
		public bool LoadTank(string fileName, ObservableCollection<AlarmData> alarmData, 
		                     ObservableCollection<PickupData> pickupData, ObservableCollection<CoolingData> coolingData,
		                     ObservableCollection<CleaningData> cleaningData, ObservableCollection<UnitData> unitData, 
		                     ObservableCollection<StopData> stopData, MeasurementCollection dMC, AlarmMeasurementCollection aMC, 
		                     ref int alarmPowerFailures, ref double maxTemp, ref double maxVolume)
		{
			WinGraphConnection.Tank tank = WinGraphConnection.Tank.LoadTank(fileName);
			if (tank != null)
			{
				DoAlarmAnalyse(tank, alarmData, aMC, ref alarmPowerFailures);
				DoDishwashLogAnalyse(tank, pickupData, coolingData, cleaningData, unitData, stopData, dMC, ref maxTemp, ref maxVolume);
				currentTank = tank;
				foreach (OnTankChange del in subscriberList)
				{
					del.Invoke(true);
				}
				return true;
			}
			return false;
		}
	}
	
	/// <summary>
	/// Holds alternating timestamps: even indexes are the starts of power-failure runs and odd
	/// indexes are the first non-failure event after each run.
	/// </summary>
	public struct PowerFailureIntervals
	{
		private List<DateTime> intervals;
		
		public PowerFailureIntervals(WinGraphConnection.Tank tank)
		{
			intervals = new List<DateTime>();
			for (int i = 0; i < tank.EventLog.Count; ++i)
			{
				// An odd count means a power-failure run is currently open.
				bool isPowerFailure = (intervals.Count & 0x01) == 0x01;
				bool shouldBePowerFailure = tank.EventLog[i].EventCode == WHConfig.EVENT_POWER_FAILURE;
				
				if (shouldBePowerFailure != isPowerFailure) // mismatch
				{
					intervals.Add(tank.EventLog[i].Timestamp);
				}
			}
		}
		
		private int GetNumIntervals()
		{
			// Rounds up so that a final run with no end still counts. For example, 3 timestamps
			// give 2 intervals.
			return (this.intervals.Count + 1) / 2;
		}
		
		private DateTime GetIntervalStart(int interval)
		{
			int idx = interval * 2;
			if (idx >= intervals.Count)
			{
				// A missing boundary becomes the largest date, so an open run reaches to the end
				// of time.
				return new DateTime(9999, 12, 31);
			}
			return intervals[idx];
		}
		
		private DateTime GetIntervalEnd(int interval)
		{
			int idx = interval * 2 + 1;
			if (idx >= intervals.Count)
			{
				return new DateTime(9999, 12, 31);
			}
			return intervals[idx];
		}
		
		/// <summary>
		/// Standard closed-interval overlap test between the range [start, end] and each failure
		/// run.
		/// </summary>
		public bool WasPowerOff(DateTime start, DateTime end)
		{
			for (int i = 0; i < this.GetNumIntervals(); ++i)
			{
				if (start <= GetIntervalEnd(i) && GetIntervalStart(i) <= end)
				{
					return true;
				}
			}
			return false;
		}
	}
}
