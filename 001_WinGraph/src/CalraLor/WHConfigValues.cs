/*
 * Holds device configuration entries and a list of them. Each ConfigValue keeps a raw integer with
 * its factor, text key, unit and range, and its Unit string decides both the value's type and its
 * translated unit label. ConfigValues keeps entries in insertion order, so an entry's position is
 * the byte code that the GetConfigString, GetUnitString and GetPrintableValue methods take.
 * Entries can be copied, looked up by text key, or changed in place by a WHConfigDiff.
 */
using System.Collections.Generic;
using System;
using WinGraph;

namespace CalraLor
{
	/// <summary>
	/// Because this is a struct, each copy taken from the list is independent, so changing a copy's
	/// properties leaves the stored entry as it was.
	/// </summary>
	public struct ConfigValue
	{
	    public int Value { get; set; }
	    public UInt16 Factor { get; set; }
	    public string ConfigText { get; set; }
	    public string Unit { get; set; }
	    public int MinValue { get; set; }
	    public int MaxValue { get; set; }
        
        public Type ValueType
        {
			get
			{
				// The listed units map to fixed types. Any other unit falls to the Factor test:
				// Factor 10 with unit "cm" gives float, Factor 1 gives int, and Factor 0 also
				// gives float.
				switch (Unit)
				{
					case "bool":
						return typeof(BoolType);
					case "alarmType":
						return typeof(AlarmType);
					case "robotType":
						return typeof(RobotType);
					case "languageType":
						return typeof(LanguageType);
					case "sec":
					case "min":
					case "h":
						return typeof(TimeSpan);
					case "ip":
						return typeof(string);
					default:
						if (Factor != 1)
							return typeof(float);
						else
							return typeof(int);
				}
			}
        }
        
        /**
         *  Converts the unit to a more readable, translated string.
         */
        public string FriendlyUnitText
        {
        	get
        	{
        		// Units without a case here, such as "bool" or "alarmType", get an empty label.
        		switch (Unit)
        		{
					case "min":
						return WinGraph.Properties.Resources.utMinutes;
					case "h":
						return WinGraph.Properties.Resources.utHours;
					case "sec":
						return WinGraph.Properties.Resources.utSeconds;
					case "degrees":
						return WinGraph.Properties.Resources.utDegrees;
					case "l":
						return WinGraph.Properties.Resources.utLiters;
					case "cm":
						return WinGraph.Properties.Resources.utCentimeter;
					case "ip":
						return WinGraph.Properties.Resources.utIp;
					case "ten_Percent":
						return WinGraph.Properties.Resources.utTenPercent;
					default:
						return "";
				}
        	}
        }
        
        /**
         * Converts the deprecated types of language config to the current.
         */ 
        public object GetNonDeprecatedValue(object value)
        {
 			// The value must be a boxed int when the unit is "languageType", or the cast throws
 			// InvalidCastException. For example, stored 7 becomes LanguageType.Danish and 3
 			// becomes LanguageType.German. Integers outside 0 to 18, and every value of other
 			// types, are returned unchanged.
 			if (ValueType == typeof(LanguageType))
			{
 				switch ((int)value)
 				{
 					case 0:  return LanguageType.English;
 					case 1:  return LanguageType.Swedish;
 					case 2:  return LanguageType.Finnish;
 					case 7:  return LanguageType.Danish;
 					case 4:  return LanguageType.Norwegian;
 					case 3:  return LanguageType.German;
 					case 8:  return LanguageType.Latvian;
 					case 6:  return LanguageType.Russian;
 					case 5:  return LanguageType.Polish;
 					case 9:  return LanguageType.Lithuanian;
 					case 10: return LanguageType.Dutch;
 					case 11: return LanguageType.French;
 					case 12: return LanguageType.Spanish;
 					case 13: return LanguageType.Italian;
 					case 14: return LanguageType.Portugese;
 					case 15: return LanguageType.Turkish;
 					case 16: return LanguageType.Romanian;
 					case 17: return LanguageType.Czech;
 					case 18: return LanguageType.Estonian;
 				}
			}
        	return value;
        }
	}
	
	public class ConfigValues : System.Collections.IEnumerable
	{
		private List<CalraLor.ConfigValue> values;
		public System.Collections.IEnumerator GetEnumerator() {
			return values.GetEnumerator();
		}
		
		public ConfigValues()
		{
			values = new List<ConfigValue>();
		}
		
		/// <summary>
		/// The entries are structs, so the new list holds its own copies and later diffs on either
		/// list leave the other alone.
		/// </summary>
		public ConfigValues copy() {
			ConfigValues r = new ConfigValues();
			foreach (CalraLor.ConfigValue v in values)
				r.add(v);
			return r;
		}
		
		/// <summary>
		/// Applies diff operations in order: REMOVE_VALUE removes the value, and any other op is the
		/// index to insert at. Later indexes therefore refer to the list as changed by the earlier
		/// operations.
		/// </summary>
		public void diffValues(WHConfigDiff diff)
		{
			// Remove compares the structs field by field and drops only the first equal entry. An
			// insert index past Count throws ArgumentOutOfRangeException.
			for (int i = 0; i < diff.size(); ++i)
				if (diff.getOp(i) == WHConfigDiff.REMOVE_VALUE)
					values.Remove(diff.getValue(i));
				else
					values.Insert(diff.getOp(i), diff.getValue(i));	
		}
		
		public ConfigValue get(String key) {
			// When no key matches, Find returns default(ConfigValue), with a null ConfigText and
			// zero numbers.
			return values.Find(x => x.ConfigText.Equals(key));
		}
		
		public void add(CalraLor.ConfigValue c) {
			values.Add(c);
		}
		
		public int Count() {
			return values.Count;
		}
		
		public void Add(int value, UInt16 factor, string configText, string unit, int minValue, int maxValue)
		{
			values.Add(new ConfigValue { Value = value, Factor = factor, ConfigText = configText, Unit = unit, MinValue = minValue, MaxValue = maxValue });
		}
		
		/// <summary>
		/// In an unchecked context, a uint above int.MaxValue wraps to a negative value; for
		/// example, 4294967295 is stored as -1.
		/// </summary>
		public void Add(uint value, UInt16 factor, string configText, string unit, int minValue, uint maxValue)
		{
			values.Add(new ConfigValue { Value = (int)value, Factor = factor, ConfigText = configText, Unit = unit, MinValue = minValue, MaxValue = (int)maxValue });
		}
		
		/// <summary>
		/// configCode is the entry's position in the list, and an out-of-range code gives an empty
		/// string.
		/// </summary>
		public string GetConfigString(byte configCode)
		{
			if (values != null && configCode < values.Count)
				return values[configCode].ConfigText;
			else
				return "";
		}
		
		public string GetUnitString(byte configCode)
		{
			if (values != null && configCode < values.Count)
				return values[configCode].Unit;
			else
				return "";
		}
		
		/// <summary>
		/// The value is joined to the raw unit with no separator and no Factor scaling, so 45 with
		/// unit "min" prints "45min".
		/// </summary>
		public string GetPrintableValue(byte configCode, int value)
		{
			if (values != null && configCode < values.Count)
				return value + GetUnitString(configCode);
			else
				return "";
		}
	}
}
