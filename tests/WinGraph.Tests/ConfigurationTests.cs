/*
 * Checks the configuration side of WinGraphConnection without any network. It covers unit settings
 * rows built from CustomProperty, language lookups in WHConfig, the bit rules on state, relay and
 * alarm bytes, and PowerFailureIntervals over an event log. The static constructor sets the
 * language before any test runs, so the texts compared are the English ones.
 */
using System;
using System.ComponentModel;
using System.Linq;
using WinGraphConnection;
using Xunit;

namespace WinGraph.Tests
{
    /// <summary>
    /// Unit settings rows, language texts and the rules the tank analysis rests on.
    /// </summary>
    public class ConfigurationTests
    {
        static ConfigurationTests()
        {
            // Runs once before the first test of the class, so every GetString result below is the
            // en-US text.
            Settings.Instance.Language = "en-US";
        }

        private static CustomProperty Property(String configText, int value, bool visible = true)
        {
            // The row gets the nominal configuration entry with the same key and uses it to show
            // and check the raw integer value.
            CalraLor.ConfigValue config = WHConfig.Instance.NominalValues.VALUES.get(configText);
            return new CustomProperty(configText, value, config, "category", visible);
        }

        [Fact]
        public void UnitSettingsAreShownAndEditedThroughTheirDescriptors()
        {
            CustomProperties properties = new CustomProperties();
            properties.Add(Property("2a_start_delay", 90));
            properties.Add(Property("2c_breaktemp_1", 40));
            properties.Add(Property("6i_static_ip_address", 168437873));
            // Built with visible set to false, so GetProperties leaves it out of the three rows
            // checked below.
            properties.Add(Property("4a_filling_time", 235, false));
            PropertyDescriptorCollection rows = properties.GetProperties(new Attribute[0]);

            Assert.Equal(new[] { "2a_start_delay", "2c_breaktemp_1", "6i_static_ip_address" }, rows.Cast<PropertyDescriptor>().Select(r => r.Name));
            Assert.Equal("category", rows[0].Category);
            Assert.Equal(typeof(float), rows[1].PropertyType);
            Assert.Equal("01:30", rows[0].GetValue(properties));
            Assert.Equal(4.0f, rows[1].GetValue(properties));
            Assert.Equal("10.10.40.113", rows[2].GetValue(properties));

            rows[0].SetValue(properties, "02:05");
            rows[1].SetValue(properties, 5.5f);
            rows[2].SetValue(properties, "127.0.0.1");
            Assert.Equal(new object[] { 125, 55, 0x7F000001 }, properties.Cast<CustomProperty>().Take(3).Select(p => p.Value));

            // Out of range (below 0): the value stays as it was.
            rows[1].SetValue(properties, -1.0f);
            Assert.Equal(55, properties[1].Value);
        }

        [Fact]
        public void LanguageTextFallsBackToTheKey()
        {
            Assert.Equal("Slow cooling", WHConfig.Instance.GetString("1t_slow_cooling"));
            // A key with no text returns the key itself.
            Assert.Equal("2a_start_delay_desc_title", WHConfig.Instance.GetString("2a_start_delay_desc_title"));
        }

        [Fact]
        public void StateRelayAndAlarmRules()
        {
            // State byte 0x80 counts as compressor on and pump off.
            Assert.True(WHConfig.WasRelayActive(WHConfig.RELAY_COMPRESSOR, 0x80));
            Assert.False(WHConfig.WasRelayActive(WHConfig.RELAY_PUMP, 0x80));
            // All 256 byte values are tried, and only these ten count as cleaning states. The
            // values 0, 1, 10 and 13 and above do not.
            Assert.Equal(new byte[] { 2, 3, 4, 5, 6, 7, 8, 9, 11, 12 }, Enumerable.Range(0, 256).Select(s => (byte)s).Where(WHConfig.IsCleanState));
            Assert.Equal(4, WHConfig.GetCleanPhase(5));
            // The top bit 0x80 marks an active alarm. GetAlarmCode keeps the low bits, so 0x85
            // gives 5, while GetTankVaktAlarmCode gives 6 for the same byte.
            Assert.True(WHConfig.IsAlarmActive(0x85));
            Assert.False(WHConfig.IsAlarmActive(0x05));
            Assert.Equal(5, WHConfig.GetAlarmCode(0x85));
            Assert.Equal(6, WHConfig.Instance.GetTankVaktAlarmCode(0x85));
        }

        [Fact]
        public void PowerFailureIntervalsRunFromFailureToTheNextOtherEvent()
        {
            DateTime t0 = new DateTime(2026, 3, 1);
            Tank tank = new Tank();
            // Events have types 4, 4, 2 and 4 at minutes 10, 20, 30 and 50. As the checks show,
            // type 4 opens an interval that the next event of another type closes, so minutes 10
            // to 30 are off, 30 to 50 are on, and the power is off again from 50.
            foreach (int[] e in new[] { new[] { 10, 4 }, new[] { 20, 4 }, new[] { 30, 2 }, new[] { 50, 4 } })
            {
                tank.EventLog.Add(new EventLogEntry(t0.AddMinutes(e[0]), (byte)e[1], 0));
            }
            PowerFailureIntervals intervals = new PowerFailureIntervals(tank);
            // Nothing counts as off before the first event.
            Assert.False(intervals.WasPowerOff(t0, t0.AddMinutes(5)));
            Assert.True(intervals.WasPowerOff(t0.AddMinutes(21), t0.AddMinutes(22)));
            Assert.False(intervals.WasPowerOff(t0.AddMinutes(31), t0.AddMinutes(49)));
            // The last failure has no end: it lasts to the end of the log.
            Assert.True(intervals.WasPowerOff(t0.AddDays(1), t0.AddDays(2)));
        }
    }
}
