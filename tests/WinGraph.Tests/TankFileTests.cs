/*
 * Round-trips tank data through the program's file code. SampleTank builds a small tank in memory
 * and TankHandler saves it. The tests read it back either raw with Tank.LoadTank or through
 * TankHandler.LoadTank, which fills one collection per analysis kind. CSVExporter writes the same
 * tank as three semicolon files, and ConvertOldWinGraphFile turns a space-separated text log into
 * a tank file. Times, states and relay bits are chosen so that each expected value can be traced
 * by hand.
 */
using System;
using System.Collections.ObjectModel;
using System.IO;
using System.Linq;
using WinGraphConnection;
using Xunit;

namespace WinGraph.Tests
{
    /// <summary>
    /// Opening, saving, exporting and converting tank files through the program's own classes.
    /// </summary>
    public class TankFileTests
    {
        private static readonly DateTime t0 = new DateTime(2026, 3, 1, 0, 0, 0);
        /// <summary>
        /// Relay bit masks used in the sample rows. Compressor 0x80 matches the 128 that the
        /// old-file conversion writes.
        /// </summary>
        private const uint compressor = 0x80, pump = 0x40, acid = 0x2000, alkaline = 0x4000;

        static TankFileTests()
        {
            Settings.Instance.Language = "en-US";
        }

        private static DishwashLogEntry Entry(int minutes, double temperature, ushort volume, uint relays, byte state, double conductivity = 0)
        {
            // Times are minutes after t0, and conductivity stays 0 on rows without a measurement.
            return new DishwashLogEntry(t0.AddMinutes(minutes), temperature, volume, conductivity, 0, relays, state);
        }

        /// <summary>
        /// Cooling, an emptying, a cleaning (phases 1 and 4, an analyse point, both detergents),
        /// a stop and cooling again; alarm 11 set and cleared, alarm 13 left set, two power
        /// failures.
        /// </summary>
        private static Tank SampleTank()
        {
            Tank tank = new Tank();
            tank.SerialNumber = "SN-1";
            tank.Features = 2;
            // Takes every nominal value in configuration order, so the parameter export has an
            // entry such as 10i_tankvakt_farmerid to write.
            tank.Parameters = WHConfig.Instance.NominalValues.VALUES.Cast<CalraLor.ConfigValue>().Select(v => v.Value).ToArray();
            // State 0 rows are cooling, state 10 at minute 20 is the emptying, states 2, 11 and 5
            // are the cleaning, and the two state 1 rows are the stop.
            tank.DishwashLog.AddRange(new[] {
                Entry(0, 4.0, 1000, compressor, 0), Entry(10, 3.8, 1000, 0, 0),
                Entry(20, 4.2, 0, 0, 10),
                Entry(30, 20.0, 0, pump | alkaline, 2), Entry(40, 55.0, 0, pump, 11, 12.5), Entry(50, 40.0, 0, pump | acid, 5),
                Entry(60, 12.0, 0, 0, 1), Entry(70, 11.0, 0, 0, 1),
                Entry(80, 9.0, 300, compressor, 0), Entry(90, 6.0, 300, compressor, 0) });
            // Payload 0x8B sets alarm 11 and 0x0B clears it, and 0x8D sets alarm 13, which is
            // never cleared. The type 4 and type 2 pairs at minutes 25/27 and 72/74 give the two
            // power failures.
            tank.EventLog.AddRange(new[] {
                new EventLogEntry(t0.AddMinutes(5), 0, 0x8B), new EventLogEntry(t0.AddMinutes(15), 0, 0x0B),
                new EventLogEntry(t0.AddMinutes(25), 4, 0), new EventLogEntry(t0.AddMinutes(27), 2, 0),
                new EventLogEntry(t0.AddMinutes(65), 0, 0x8D),
                new EventLogEntry(t0.AddMinutes(72), 4, 0), new EventLogEntry(t0.AddMinutes(74), 2, 0) });
            return tank;
        }

        [Fact]
        public void OpeningATankFileAnalysesEveryPart()
        {
            String file = Path.GetTempFileName();
            Assert.True(TankHandler.Instance.SaveTank(file, SampleTank()));
            var alarms = new ObservableCollection<AlarmData>();
            var pickups = new ObservableCollection<PickupData>();
            var coolings = new ObservableCollection<CoolingData>();
            var cleanings = new ObservableCollection<CleaningData>();
            var units = new ObservableCollection<UnitData>();
            var stops = new ObservableCollection<StopData>();
            var measurements = new MeasurementCollection();
            int powerFailures = 0;
            double maxTemp = 0, maxVolume = 0;

            Assert.True(TankHandler.Instance.LoadTank(file, alarms, pickups, coolings, cleanings, units, stops, measurements,
                new AlarmMeasurementCollection(), ref powerFailures, ref maxTemp, ref maxVolume));
            File.Delete(file);

            PickupData pickup = Assert.Single(pickups);
            Assert.Equal(t0.AddMinutes(20), pickup.Date);
            Assert.Equal(4.2, pickup.Temperature);
            // Coolings come newest first. The run from minute 0 ends at 10, the last state 0 row
            // before the emptying.
            Assert.Equal(new[] { t0.AddMinutes(80), t0 }, coolings.Select(c => c.From));
            Assert.Equal(t0.AddMinutes(10), coolings[1].To);
            CleaningData cleaning = Assert.Single(cleanings);
            // GetCleanPhase maps state 5 to phase 4, and state 2 gives phase 1. The temperature
            // and conductivity come from the state 11 row, and the detergent text names acid first
            // although alkaline ran first.
            Assert.Equal("1 + 4", cleaning.Program);
            Assert.Equal(55.0, cleaning.Temperature);
            Assert.Equal(12.5, cleaning.Conductivity);
            Assert.Equal("acid + alkaline", cleaning.DetergentString);
            // The compressor ran on three rows; the last row has no next row to end its run.
            Assert.Equal(new[] { t0, t0.AddMinutes(80) }, units.Select(u => u.From));
            StopData stop = Assert.Single(stops);
            // The stop spans the two state 1 rows, minutes 60 to 70, and the row after it is back
            // in cooling state 0.
            Assert.Equal(TimeSpan.FromMinutes(10), stop.Duration);
            Assert.Equal(0, stop.NextState);
            // Alarms are also newest first. Alarm 13 is never cleared, so it runs to the last row
            // at minute 90. Alarm 11 runs from minute 5 to 15.
            Assert.Equal(2, alarms.Count);
            Assert.Equal("No cooling", alarms[0].Type);
            Assert.Equal(t0.AddMinutes(90), alarms[0].To);
            Assert.Equal("Slow cooling", alarms[1].Type);
            Assert.Equal(TimeSpan.FromMinutes(10), alarms[1].Duration);
            Assert.Equal(2, powerFailures);
            // The maxima are taken over all rows: 55.0 at the analyse point and 1000 in the first
            // rows.
            Assert.Equal(55.0, maxTemp);
            Assert.Equal(1000, maxVolume);
            // LoadTank also keeps the tank it loaded as CurrentTank.
            Assert.Equal("SN-1", TankHandler.Instance.CurrentTank.SerialNumber);
        }

        [Fact]
        public void SavedTankLoadsBackWhole()
        {
            String file = Path.GetTempFileName();
            Tank tank = SampleTank();
            Assert.True(TankHandler.Instance.SaveTank(file, tank));
            Tank loaded = Tank.LoadTank(file);
            File.Delete(file);
            Assert.Equal("SN-1", loaded.SerialNumber);
            Assert.Equal(2u, loaded.Features);
            Assert.Equal(tank.Parameters, loaded.Parameters);
            // The loaded entries are new objects, so the test compares them field by field.
            Assert.Equal(tank.DishwashLog.Select(e => e.RelayBits), loaded.DishwashLog.Select(e => e.RelayBits));
            Assert.Equal(tank.EventLog.Select(e => e.Payload), loaded.EventLog.Select(e => e.Payload));
        }

        [Fact]
        public void CsvExportWritesWashEventAndParameterFiles()
        {
            String folder = Directory.CreateDirectory(Path.Combine(Path.GetTempPath(), Guid.NewGuid().ToString())).FullName;
            // The three strings become parts of each file name, around the kinds AI, AE and TO.
            Assert.True(CSVExporter.Export(SampleTank(), folder, "000000042", "07", "03"));
            String[] wash = File.ReadAllLines(Path.Combine(folder, "000000042_07_AI_03.csv"));
            String[] events = File.ReadAllLines(Path.Combine(folder, "000000042_07_AE_03.csv"));
            String[] parameters = File.ReadAllLines(Path.Combine(folder, "000000042_07_TO_03.csv"));
            Directory.Delete(folder, true);

            Assert.StartsWith("Date;Time;Temperature;Tank volume;Conductivity;", wash[0]);
            // Dates are day-month-year with 24-hour times. Cooling rows stop after the volume,
            // while the rows from the cleaning on carry more fields.
            Assert.Equal("01-03-2026;00:00:00;4;1000;", wash[1]);
            Assert.Equal("01-03-2026;00:30:00;20;0;0;;;TRUE", wash[4]);
            Assert.Equal("", wash[7]);
            Assert.Equal("01-03-2026;01:00:00;12;0;0;55;12.5;FALSE", wash[8]);
            // A header, ten rows and one blank line give 12 lines.
            Assert.Equal(12, wash.Length);

            // The failures at minutes 25 and 72 put TRUE one field further right than the rows at
            // the cleaning start (00:30) and at 01:00, where the stop begins.
            Assert.Equal(new[] {
                "01-03-2026;00:25:00;;;;;;;;;;;;TRUE", "01-03-2026;00:30:00;;;;;;;;;;;TRUE",
                "01-03-2026;01:00:00;;;;;;;;;;;FALSE", "01-03-2026;01:12:00;;;;;;;;;;;;TRUE" }, events.Skip(1));

            Assert.Equal("Text;Value", parameters[0]);
            // The value is written with a suffix from its entry, so it reads 0id rather than a
            // bare 0.
            Assert.Contains("10i_tankvakt_farmerid;0id", parameters);
        }

        [Fact]
        public void OldLogIsConvertedWithPickupAndAlarm()
        {
            String oldFile = Path.GetTempFileName(), newFile = Path.GetTempFileName();
            File.WriteAllLines(oldFile, new[] {
                "Date Time Temp",
                "01/03/2026 08:00 4.5 a 1 b c d Cooling",
                "01/03/2026 08:05 4.4 a E5 1 b c d", // no state column: skipped
                "01/03/2026 08:10 4.2 a E5 1 b c d Cooling",
                "01/03/2026 08:20 4.0 a E5 0 b c d Cooling",
                "01/03/2026 08:30 6.0 a 0 b c d Cleaning" });
            // The header line is skipped. Each kept line gives date, time and temperature, and its
            // last word, Cooling or Cleaning, picks state 0 or 2.
            Assert.True(TankHandler.Instance.ConvertOldWinGraphFile(oldFile, newFile));
            // The old file is closed once converted.
            new FileStream(oldFile, FileMode.Open, FileAccess.ReadWrite, FileShare.None).Close();
            Tank tank = Tank.LoadTank(newFile);

            // Four kept lines plus one state 10 row at 08:20. That row is added where the 1 in the
            // relay field drops to 0, and the 1 maps to bit 128.
            Assert.Equal(new byte[] { 0, 0, 0, 10, 2 }, tank.DishwashLog.Select(e => e.State));
            Assert.Equal(128u, tank.DishwashLog[0].RelayBits);
            Assert.Equal(0u, tank.DishwashLog[2].RelayBits);
            Assert.Equal(new DateTime(2026, 3, 1, 8, 20, 0), tank.DishwashLog[3].Timestamp);
            // The E5 lines give alarm 5: it is set as 0x85 and cleared as 0x05 at 08:20, at the
            // same time as the added row.
            Assert.Equal(new byte[] { 0x85, 0x05 }, tank.EventLog.Select(e => e.Payload));
            Assert.Equal(new DateTime(2026, 3, 1, 8, 20, 0), tank.EventLog[1].Timestamp);

            // A file with no data line gives no new file.
            String emptyFile = Path.GetTempFileName();
            // newFile is deleted first, so the File.Exists check shows whether the failed
            // conversion wrote anything.
            File.Delete(newFile);
            File.WriteAllLines(emptyFile, new[] { "nothing here" });
            Assert.False(TankHandler.Instance.ConvertOldWinGraphFile(emptyFile, newFile));
            Assert.False(File.Exists(newFile));
        }
    }
}
