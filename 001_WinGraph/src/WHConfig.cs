/*
 * Singleton that holds the device's state, relay and event codes, with static helpers that decode
 * log states and alarm payloads. Its constructor scans the nominal configuration values to find
 * the positions of the TANKVAKT_CAT entries, then loads an English and a Swedish key=value
 * language file into dictionaries keyed by culture name. GetString picks a dictionary from
 * Settings.Instance.Language and falls back to the key itself, and the config and alarm text
 * lookups pass their keys through it.
 */
using System.IO;
using System;
using System.Collections.Generic;
using System.Windows.Forms;
using System.Windows.Threading;

using CalraLor;

namespace WinGraph
{
	public sealed class WHConfig
	{
		#region Constants
		/// <summary>
		/// IsCleanState treats 0x02 through 0x09, plus 0x0b and 0x0c, as cleaning, while
		/// STATE_EMPTY (0x0a) is not a cleaning state.
		/// </summary>
		public const byte STATE_STOP  = 0x01;
		public const byte STATE_COOL  = 0x00;
		public const byte STATE_CLEAN_START = 0x02;
		public const byte STATE_CLEAN_STOP = 0x09;
		public const byte STATE_CLEAN_ANALYZE_POINT = 0x0b;
		public const byte STATE_CLEAN_MANUAL_STEP = 0x0c;
		public const byte STATE_EMPTY = 0x0a;
		public const byte STATE_NONE = 0xff;

		/// <summary>
		/// These are bit positions for WasRelayActive, not masks. RELAY_COMPRESSOR 7 tests the bit
		/// with value 128.
		/// </summary>
		public const byte RELAY_COMPRESSOR = 0x07;
		public const byte RELAY_PUMP = 0x06;
		public const byte RELAY_VALVE = 0x02;
		public const byte RELAY_DET_ACID = 0x0D;
		public const byte RELAY_DET_ALK = 0x0E;
		
		/// <summary>
		/// An EVENT_ALARM payload carries the active flag in bit 7 and the alarm code in the low
		/// seven bits.
		/// </summary>
		public const byte EVENT_ALARM = 0x00;
		public const byte EVENT_POWER_FAILURE = 0x04;
		public const byte EVENT_TANKVAKT_ALARM = 0x01;
		public const byte EVENT_FIRST_MILK = 0x03;
		public const byte EVENT_AGITATION_ON = 0xFB;
		public const byte EVENT_AGITATION_OFF = 0xFC;
		public const byte EVENT_WASH_CIP_ON = 0xFD;
		public const byte EVENT_WASH_CIP_OFF = 0xFE;
		public const byte EVENT_NONE = 0xFF;
		
		public enum TankState : byte
		{
			Cool = STATE_COOL,
			Stop = STATE_STOP,
			Empty = STATE_EMPTY,
			None = STATE_NONE
		}
		
		#endregion
		public const string TANKVAKT_CAT = "10";
		private CalraLor.NominalValues nominalValues;
		public CalraLor.NominalValues NominalValues { get { return nominalValues;}}
		
		#region Languages
		private Dictionary<string, string> enDictionary;
		private Dictionary<string, string> svDictionary;
		
		/// <summary>
		/// Keys are culture names ("en-US", "sv-SE") that are compared with
		/// Settings.Instance.Language.
		/// </summary>
		private Dictionary<string, Dictionary<string, string>> languageMap;
		
		private void LoadLanguage(String filename, Dictionary<string, string> dictionary)
		{
			FileInfo fi = new FileInfo(filename);
			// A missing file shows an error and leaves the dictionary empty, so GetString then
			// returns the keys as they are.
			if (!fi.Exists) {
				MessageBox.Show(string.Format(WinGraph.Properties.Resources.etLanguageFileNotFound, filename), WinGraph.Properties.Resources.etLanguageFileNotFound_title, MessageBoxButtons.OK, MessageBoxIcon.Error);
				return;
			}
				
			string line;
			using (StreamReader fileReader = new StreamReader(filename))
			while ((line = fileReader.ReadLine()) != null)
			{
				int delimiter = line.IndexOf('=');
				// Lines with no '=', or with '=' as their first character, are skipped. For `title
				// = "Tank log"` the key is "title" and the value is Tank log. A repeated key keeps
				// the last value.
				if (delimiter > 0)
				{
					string key = line.Substring(0, delimiter).Trim();
					string val = line.Substring(delimiter + 1, line.Length - delimiter - 1).Trim();
					
					//Strip "
					if (val.StartsWith("\"") && val.EndsWith("\""))
						val = val.Substring(1, val.Length - 2);
						
					dictionary[key] = val;
				}
			}
		}
		
		private string GetExePath()
		{
			string exePath = Application.StartupPath;
			// A leading "files" is cut off, and a trailing backslash is added so that relative
			// resource paths can be appended directly.
			if (exePath.StartsWith("files"))
				exePath = exePath.Substring(5);
			if (!exePath.EndsWith("\\"))
				exePath = exePath + "\\";
			return exePath;
		}
		#endregion
		
		// Tankvakt values
		private byte TankVaktStart;
		private byte TankVaktEnd;
		private byte TankVaktFarmerID;
		private byte TankVaktTankNo;
		private byte TankVaktInitials;
		
		private static readonly WHConfig instance = new WHConfig();
		
		private WHConfig()
		{
			languageMap = new Dictionary<string, Dictionary<string, string>>();
			nominalValues = new CalraLor.NominalValues();
			
			//Tankvakt alarms
			TankVaktStart = 0;
			// cntr is each entry's position in VALUES, which is the same code that GetConfigString
			// takes. For example, if entries 40 to 45 start with "10", the start is 40 and the end
			// is 45. The three fields that are matched by suffix stay 0 when nothing ends that
			// way.
			byte cntr = 0;
			foreach (CalraLor.ConfigValue val in nominalValues.VALUES)
			{
				if (val.ConfigText.StartsWith(TANKVAKT_CAT))
				{
					if (TankVaktStart == 0)
						TankVaktStart = cntr;
					TankVaktEnd = cntr;
					
					if (val.ConfigText.EndsWith("farmerid"))
						TankVaktFarmerID = cntr;
					else if (val.ConfigText.EndsWith("tank_number"))
						TankVaktTankNo = cntr;
					else if (val.ConfigText.EndsWith("tankguardid"))
						TankVaktInitials = cntr;
				}
				++cntr;
			}
			
			{
				// Both dictionaries are registered even when their file was missing.
				string exePath = GetExePath();
				
				enDictionary = new Dictionary<string, string>();
				LoadLanguage(exePath + "Resources\\en.config", enDictionary);
				languageMap.Add("en-US", enDictionary);
	
				svDictionary = new Dictionary<string, string>();
				LoadLanguage(exePath + "Resources\\sv.config", svDictionary);
				languageMap.Add("sv-SE", svDictionary);
			}
		}
		
		public static WHConfig Instance { get { return instance; } }
		
		/// <summary>
		/// The key is returned when the language has no dictionary, when the key is absent, or when
		/// its value is empty.
		/// </summary>
		public string GetString(string key)
		{
			if (languageMap.ContainsKey(Settings.Instance.Language))
			{
				if (languageMap[Settings.Instance.Language].ContainsKey(key))
				{
					String val = languageMap[Settings.Instance.Language][key];
					return val == "" ? key : val;
				}
				else
					return key;
			}
			else
				return key;
		}
		
		/// <summary>
		/// configCode indexes VALUES, and an out-of-range code looks up the empty string.
		/// </summary>
		public string GetConfigText(byte configCode)
		{
			return GetString(this.nominalValues.VALUES.GetConfigString(configCode));
		}
		
		/// <summary>
		/// The result is not translated, and the value is not scaled by Factor.
		/// </summary>
		public string GetConfigValueText(byte configCode, int value)
		{
			return this.nominalValues.VALUES.GetPrintableValue(configCode, value);
		}
		
		public string GetAlarmText(byte alarmCode)
		{
			// The alarm code is used directly as a configuration code, so alarms share their index
			// space with settings.
			return GetConfigText(alarmCode);
		}
		
		public void GetTankVaktValues(out byte firstValue, out byte lastValue)
		{
			firstValue = TankVaktStart;
			lastValue = TankVaktEnd;
		}
		
		public byte GetTankVaktAlarmCode(byte code)
		{
			// The active bit is masked off and one is added, so 0x85 gives 5 + 1 = 6.
			return (byte)((code & 0x7F) + 1);
		}
		
		public string GetTankVaktFarmerID(ref int[] param)
		{
			// param is indexed by the position found in the constructor, and an array too short to
			// reach it gives a placeholder. The value is padded to nine digits, so 1234 gives
			// "000001234".
			if (param.Length <= TankVaktFarmerID)
				return "XXXXXXXXX";
			else
				return String.Format("{0:000000000}", param[TankVaktFarmerID]);
		}
		
		public string GetTankVaktTankNo(ref int[] param)
		{
			if (param.Length <= TankVaktTankNo)
				return "YY";
			else
				return String.Format("{0:00}", param[TankVaktTankNo]);
		}
		
		public string GetTankVaktInitials(ref int[] param)
		{
			if (param.Length <= TankVaktInitials)
				return "ZZ";
			else
				return String.Format("{0:00}", param[TankVaktInitials]);
		}
		
		public static bool WasRelayActive(byte relay, uint relayBits)
		{
			// For example, relayBits 128 with relay 7 gives 1, so the result is true.
			return ((relayBits >> relay) & 1) > 0;
		}
		
		public static bool IsAlarm(byte eventCode)
		{
			return eventCode == EVENT_ALARM;
		}
		
		public static byte GetAlarmCode(byte payload)
		{
			// A payload of 0x85 gives code 5 with IsAlarmActive true, and 0x05 gives code 5
			// cleared.
			return (byte)(payload & 0x7f);
		}
		
		public static bool IsAlarmActive(byte payload)
		{
			return ((payload & 0x80) == 0x80);
		}
		
		public static bool IsCleanState(byte state)
		{
			return ((state >= WHConfig.STATE_CLEAN_START && state <= WHConfig.STATE_CLEAN_STOP) || state == WHConfig.STATE_CLEAN_ANALYZE_POINT || state == WHConfig.STATE_CLEAN_MANUAL_STEP);
		}
	
		public static byte GetCleanPhase(byte state)
		{
			// Phases are numbered from 1. STATE_CLEAN_START (2) gives 1, STATE_CLEAN_STOP (9)
			// gives 8, and STATE_CLEAN_ANALYZE_POINT (11) gives 10.
			return (byte)(state + 1 - WHConfig.STATE_CLEAN_START);
		}
	}
}
