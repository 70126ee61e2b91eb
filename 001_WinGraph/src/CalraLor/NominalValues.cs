/*
 * Declares fixed numeric codes and a table of configuration entries. The constants cover two
 * switch states, three alarm levels, four robot codes, two numberings of the same 19 languages and
 * a logging-period range, and being const they are fixed at compile time. VALUES is filled by a
 * collection initializer each time an instance is constructed, and each braced row becomes one
 * six-argument Add call on ConfigValues, run in source order. Some rows take their bounds or
 * values from these constants (critical, robot2, english, minLanguage, maxLanguage) and follow any
 * edit to them, while other rows repeat the same numbers as literals that do not.
 */
namespace CalraLor
{
    /// <summary>
    /// Supplies nominal configuration values.
    /// </summary>
    public class NominalValues
    {
        /// <summary>
        /// Being const, the value is copied into any code that reads it when that code is compiled,
        /// so other assemblies see a change only after they are rebuilt; the same holds for every
        /// const below.
        /// </summary>
        public const int version = 1;

        /// <summary>
        /// Two-state codes; the rows tagged bool in VALUES write their bounds as the literals 0 and
        /// 1 rather than off and on, so those rows do not follow an edit here.
        /// </summary>
        public const short off = 0;
        /// <summary>
        /// on, 1, equals the literal upper bound written by every bool row in VALUES.
        /// </summary>
        public const short on = 1;

        /// <summary>
        /// Alarm levels in ascending order, 0 to 2. Each alarm row in VALUES passes 0 and critical
        /// as its last two values, so the row bounds span all three levels; a new level numbered
        /// above critical would lie outside those bounds unless the rows were changed.
        /// </summary>
        public const short deactivated = 0;
        /// <summary>
        /// instructive, 1, sits between the other two levels; no row in VALUES names it, though
        /// alarm rows whose first value is 1 hold the same number.
        /// </summary>
        public const short instructive = 1;
        /// <summary>
        /// Every alarm row in VALUES reads this constant for its last value, and its value 2 is
        /// also the highest first value found in those rows.
        /// </summary>
        public const short critical = 2;

        /// <summary>
        /// Robot codes 0 to 3. The 5a_robot row uses 0 and robot2 as its bounds, so the four codes
        /// here are exactly its span; a fifth code would need that row changed as well.
        /// </summary>
        public const short noRobot = 0;
        public const short Lely = 1;
        public const short robot1 = 2;
        /// <summary>
        /// robot2 is the highest robot code and the upper bound of the 5a_robot row, whose first
        /// value 0 equals noRobot.
        /// </summary>
        public const short robot2 = 3;

        /// <summary>
        /// Bounds of the current language numbering; the 8a_language row reads both, so they must
        /// keep enclosing the codes below. From 20 to 38 inclusive there are 19 values, one per
        /// current language constant, with no gaps.
        /// </summary>
        public const short minLanguage = 20;
        /// <summary>
        /// maxLanguage equals turkish, 38, the last current code; a language added after it would
        /// sit outside the 8a_language row's bounds until this is raised.
        /// </summary>
        public const short maxLanguage = 38;

        /// <summary>
        /// Current codes, each inside minLanguage..maxLanguage; czech holds the lowest code, 20,
        /// equal to minLanguage.
        /// </summary>
        public const short czech = 20;
        public const short danish = 21;
        public const short german = 22;
        public const short estonian = 23;
        /// <summary>
        /// Used as the first value of the 8a_language row; 24 lies inside that row's own bounds of
        /// 20 to 38.
        /// </summary>
        public const short english = 24;
        public const short spanish = 25;
        public const short french = 26;
        public const short italian = 27;
        public const short latvian = 28;
        public const short lithuanian = 29;
        public const short dutch = 30;
        public const short norwegian = 31;
        public const short polish = 32;
        public const short portugese = 33;
        public const short romanian = 34;
        public const short russian = 35;
        public const short finnish = 36;
        public const short swedish = 37;
        public const short turkish = 38;
        
        /// <summary>
        /// Older numbering of the same 19 languages, 0 to 18, in a different order: english is 24
        /// now and 0 here, swedish 37 now and 1 here. The ranges 0..18 and 20..38 do not overlap,
        /// so a code's range alone shows which numbering it belongs to; this class holds no code
        /// that converts between them.
        /// </summary>
        public const short deprecated_english = 0;
        public const short deprecated_swedish = 1;
        public const short deprecated_finnish = 2;
        /// <summary>
        /// german is 3 here and 22 in the current set, a gap of 19, while english has a gap of 24,
        /// so no fixed offset maps one numbering onto the other.
        /// </summary>
        public const short deprecated_german = 3;
        public const short deprecated_norwegian  = 4;
        public const short deprecated_polish = 5;
        public const short deprecated_russian = 6;
        public const short deprecated_danish  = 7;
        public const short deprecated_latvian = 8;
        public const short deprecated_lithuanian = 9;
        public const short deprecated_dutch = 10;
        public const short deprecated_french = 11;
        public const short deprecated_spanish = 12;
        public const short deprecated_italian = 13;
        public const short deprecated_portugese = 14;
        public const short deprecated_turkish  = 15;
        public const short deprecated_romanian = 16;
        /// <summary>
        /// czech is 17 here but 20, the first current code, in the newer set, while english heads
        /// this older list, so the two orders differ.
        /// </summary>
        public const short deprecated_czech = 17;
        /// <summary>
        /// estonian closes this list at 18, and the current range starts at 20, so 19 belongs to
        /// neither numbering.
        /// </summary>
        public const short deprecated_estonian = 18;

        /// <summary>
        /// Bounds of the logging period, 0 to 15. The 6f_logging_period row in VALUES writes 0 and
        /// 15 as literals with a first value of 7, so editing these constants leaves that row
        /// unchanged.
        /// </summary>
        public const short minLoggingPeriod = 0;
        /// <summary>
        /// maxLoggingPeriod matches the 6f_logging_period row's literal upper bound of 15 but is
        /// not referenced by it.
        /// </summary>
        public const short maxLoggingPeriod = 15;

        /// <summary>
        /// Each braced row compiles to a call of an Add method with six arguments, run in the order
        /// written; the field is per instance, so every new NominalValues builds its own table.
        /// readonly only stops the field being reassigned, not changes made through the collection.
        /// Each GPRS APN row packs four chars into one int, first char in the lowest byte; its
        /// upper bound, 'z' in all four bytes, is 0x7A7A7A7A, 2054847098, still below int.MaxValue.
        /// </summary>
        public readonly ConfigValues VALUES = new ConfigValues
        {
            /// Alarm parameters          
            { 2, 1,  "1b_temp_sensor_broken",             "alarmType", 0, critical },
            { 2, 1,  "1d_agit_inactive",                  "alarmType", 0, critical },
            { 2, 1,  "1e_agit_active",                    "alarmType", 0, critical },
            { 2, 1,  "1f_comp1_inactive",                 "alarmType", 0, critical },
            { 2, 1,  "1g_comp1_active",                   "alarmType", 0, critical },
            { 1, 1,  "1h_comp2_inactive",                 "alarmType", 0, critical },
            { 1, 1,  "1i_comp2_active",                   "alarmType", 0, critical },
            { 1, 1,  "1ad_milkpump_inactive",             "alarmType", 0, critical },
            { 1, 1,  "1ae_milkpump_active",               "alarmType", 0, critical },
            { 1, 1,  "1o_drain_closed",                   "alarmType", 0, critical },
            { 1, 1,  "1n_drain_open",                     "alarmType", 0, critical },
            { 2, 1,  "1t_slow_cooling",                   "alarmType", 0, critical },
            { 2, 1,  "1ac_hot_milk",                      "alarmType", 0, critical },
            { 2, 1,  "1af_no_cooling",                    "alarmType", 0, critical },
            { 1, 1,  "1j_cleaning_pump_inactive",         "alarmType", 0, critical },
            { 1, 1,  "1k_cleaning_pump_active",           "alarmType", 0, critical },
            { 2, 1,  "1l_level_not_reached",              "alarmType", 0, critical },
            { 1, 1,  "1m_empty_can",                      "alarmType", 0, critical },
            { 1, 1,  "1p_dos_pump_det",                   "alarmType", 0, critical },
            { 1, 1,  "1q_dos_pump_acid",                  "alarmType", 0, critical },
            { 1, 1,  "1r_low_clean_temp_time",            "alarmType", 0, critical },
            { 1, 1,  "1s_low_clean_temp",                 "alarmType", 0, critical },
            { 1, 1,  "1u_heater_inactive",                "alarmType", 0, critical },
            { 1, 1,  "1v_heater_active",                  "alarmType", 0, critical },
            { 0, 1,  "1w_clean_water_left",               "alarmType", 0, critical },
            { 0, 1,  "1x_clean_no_water",                 "alarmType", 0, critical },
            { 2, 1,  "1y_power_loss",                     "alarmType", 0, critical },
            { 2, 1,  "1c_box_temp_high",                  "alarmType", 0, critical },
            { 1, 1,  "1z_modem_error",                    "alarmType", 0, critical },
            { 1, 1,  "1aa_software_reverted",             "alarmType", 0, critical },
            { 2, 1,  "1ab_io_connection",                 "alarmType", 0, critical },
            { 1, 1,  "1ag_software_unpack_fail",          "alarmType", 0, critical },
            { 2, 1,  "1ah_3y_battery_change",             "alarmType", 0, critical },
            { 0, 1,  "10a_tankvakt_alarm_temperature_high",   "alarmType", 0, critical },
            { 0, 1,  "10b_tankvakt_alarm_agitation_failure",  "alarmType", 0, critical },
            { 0, 1,  "10c_tankvakt_alarm_power_hw_failure",   "alarmType", 0, critical },
            { 0, 1,  "10d_tankvakt_alarm_temperature_high",   "alarmType", 0, critical },
            { 0, 1,  "10e_tankvakt_alarm_agitation_failure",  "alarmType", 0, critical },
            { 0, 1,  "10f_tankvakt_alarm_wash_temperature",   "alarmType", 0, critical },
            { 0, 1,  "10g_tankvakt_alarm_wash_temperature_time",  "alarmType", 0, critical },
            { 0, 1,  "10h_tankvakt_alarm_conductivity",       "alarmType", 0, critical },

            /// Breaking&Compressor control parameters
            { 60, 1, "2a_start_delay",                  "min",      0,  32767},
            { 40, 10, "2c_breaktemp_1",                 "degrees",  0,  32767},
            { 32, 10, "2d_breaktemp_2",                 "degrees",  0,  32767},
            { 28, 1, "2e_breaktime",                    "h",        0,  32767},
            { 0, 1, "2f_compressor2_delay",             "h",        0,  32767},
            { 220, 1, "2g_capacitor_regulation_time",   "min",      0,  32767},
            { 60, 1, "2m_precooler_time",               "sec",      0,  32767},
            { 90, 10, "2h_warm_milk_temp",              "degrees",  0,  32767},
            { 60, 1, "2i_warm_milk_time",               "min",      0,  32767},
            { 240, 1, "2b_time_to_alarm",               "min",      0,  32767},

            /// Agitator control parameters
            { 2, 1, "3a_time_cyclic_agitation",         "min",      0,  32767},
            { 13, 1, "3b_time_cyclic_pause",            "min",      0,  32767},
            { 2, 1, "3d_time_empty_agitation",          "min",      0,  32767},
            { 1, 1, "3j_pre_cool_agitate",              "bool",     0,  1},
            { 0, 1, "3f_time_agitation_disabled",       "min",      0,  32767},
            { 1, 1, "3c_time_low_speed",                "min",      0,  32767},
            { 20, 1, "3g_agit_half_speed",              "%",        0,  100},
            { 60, 1, "3h_time_manual_agitation",        "min",      0,  32767},
            { 20, 1, "3i_agit_manual_speed",            "%",        0,  100},

            /// Cleaning Program ON/OFF parameters
            { 235, 1, "4a_filling_time",                "sec",      0,  32767},
            { 180, 1, "4b_rinse_circulationtime",       "sec",      0,  32767},
            { 480, 1, "4c_rinse_circulationtime_ph4",   "sec",      0,  32767},
            { 70, 1, "4d_phase_draintime",              "sec",      0,  32767},
            { 120, 1, "4e_end_draintime",               "sec",      0,  32767},
            { 20, 1, "4j_hot_water_ph2",                "ten_Percent", 0,100},
            { 40, 1, "4k_hot_water_ph5",                "ten_Percent", 0,100},
            { 0, 1, "4s_extra_drain",                   "bool",     0,  1},
            { 0, 1, "4o_ph2_pause",                     "min",      0,  32767},
            { 1, 1, "4f_dostype_det",                   "dosType",  0,  5},
            { 1, 1, "4g_dostype_aci",                   "dosType",  0,  5},
            { 45, 1, "4h_dostime_det",                  "sec",      0,  32767},
            { 45, 1, "4i_dostime_aci",                  "sec",      0,  32767},
            { 1, 1, "4z_use_conductivity_sensor",       "bool",     0,  1},
            { 0, 10, "4p_alarm_det_dos",                "none",     0,  99},
            { 0, 10, "4q_alarm_aci_dos",                "none",     0,  99},
            { 500, 10, "4l_heater_temp",                "degrees",  0,  1000},
            { 4, 1, "4m_alarm_1r_time",                 "min",      0,  60},
            { 380, 10, "4r_alarm_1r_temp",              "degrees",  0,  1000},
            { 430, 10, "4n_alarm_temp",                 "degrees",  0,  1000},
            { 1, 1, "4t_ph1_choice",                    "bool",     0, 1},
            { 1, 1, "4u_ph3_choice",                    "bool",     0, 1},
            { 1, 1, "4v_ph6_choice",                    "bool",     0, 1},
            { 0, 1, "4w_ph7_choice",                    "bool",     0, 1},
            { 1, 1, "4x_ph8_choice",                    "bool",     0, 1},
            { 0, 1, "4y_hot_water_ph6_7",               "bool",     0, 1},

            /// Robot time parameters
            { 0, 1, "5a_robot",                         "robotType",0, robot2},
            { 1, 1, "5b_partial_empty_enabled",         "bool",     0, 1},
            { 236, 1, "5c_nautilus_ldn_address",        "none",     0, 65535},
            { 1, 1, "5d_t4c_ldn_address",               "none",     0, 65535},
            { 210, 1, "5e_ras_ldn_address",             "none",     0, 65535},

            /// Time setting parameters
            { 2010, 1, "6a_year",                       "none",     2000,   2100},
            { 1, 1, "6b_month",                         "none",     1,      12},
            { 1, 1, "6c_day",                           "none",     1,      31},
            { 0, 1, "6d_hour",                          "none",     0,      23},
            { 0, 1, "6e_min",                           "none",     0,      59},
            { 7, 1, "6f_logging_period",                "min",      0,      15},

            /// ID No
            { 0, 1, "6g_id",                            "id",       0,      999999},

            // DHCP
            { 1,        1,"6h_dhcp_enabled",                "bool",         0,              1},
            { 168437873,1,"6i_static_ip_address",           "ip",           0,              (uint)0xFFFFFFFF},

            /// Level control parameters
            { 5, 10, "7a_temp_hysterisis",              "degrees_delta", 0, 1000},
            { 0, 1,  "7b_fahrenheit",                   "bool",     0,  1},
            { 0, 1, "7p_level_activation",              "bool",     0,  1},
            { 10, 1, "7h_low_level",                    "l",        0,  32767},
            { 8000, 1, "7i_high_level",                 "l",        0,  32767},
            { 255, 1, "7j_level_offset",                "cm",       0,  9999},
            { 623, 1, "7k_level_gain",                  "cm",       0,  9999},
            { 40, 1, "7l_H12",                          "cm",       0,  999},
            { 95, 1, "7m_H50",                          "cm",       0,  999},
            { 135, 1, "7n_H75",                         "cm",       0,  999},
            { 170, 1, "7o_H100",                        "cm",       0,  999},
            
            /// Temperature calibration
            { 0, 10, "7e_tank_temp_calibration_cold",  "degrees",   -200,   1000},
            { 0, 10, "7e_tank_temp_calibration_cold_delta",  "degrees_delta",-200,1000},
            { 500, 10, "7f_tank_temp_calibration_hot", "degrees",   -200,   1000},
            { 0, 10, "7f_tank_temp_calibration_hot_delta",  "degrees_delta",-200,1000},
            
            /// Conductivity calibration
            { 1634, 10, "7g_tank_cond_calibration_low",        "none",     0,      4096},
            { -778, 10, "7g_tank_cond_calibration_low_delta",  "none",     -1000,  1000},
            { 3172, 10, "7h_tank_cond_calibration_high",       "none",     0,      4096},
            { -92, 10, "7h_tank_cond_calibration_high_delta",  "none",     -1000,  1000},
            
            /// Language parameters
            { english, 1,  "8a_language",               "languageType",         minLanguage,    maxLanguage},

            /// Tankvakt control parameters
            { 1, 1, "10w_tankvakt_enable",              "bool",     0,  1},
            { 150, 10, "10n_tankvakt_tempalarm1_temp",  "degrees",  0,  999},
            { 20, 1, "10o_tankvakt_tempalarm1_time",    "min",      0,  2880},
            { 20, 1, "10r_tankvakt_agitation1_time",    "min",      0,  99},
            { 30, 1, "10l_tankvakt_powerloss_time",     "none",     0,  2880},
            { 200, 10, "10p_tankvakt_tempalarm2_temp",  "degrees",  0,  999},
            { 20, 1, "10q_tankvakt_tempalarm2_time",    "min",      0,  2880},
            { 20, 1, "10s_tankvakt_agitation2_time",    "min",      0,  99},
            { 430, 10, "10t_tankvakt_washalarm_temp_min",   "degrees",  0,  999},
            { 380, 10, "10u_tankvakt_washalarm_temp",   "degrees",  0,  999},
            { 3, 1, "10v_tankvakt_washalarm_time",      "min",      0,  99},
            { 15, 1, "10m_tankvakt_clean_conductivity", "cm",       0,  99},
            { 46, 1, "10h_tankvakt_countrycode",        "none",     0,  99},
            { 0, 1, "10i_tankvakt_farmerid",            "id",       0,  999999999},
            { 0, 1, "10j_tankvakt_tank_number",         "none",     0,  999},
            { 0, 1, "10k_tankvakt_tankguardid",         "none",     0,  99},

            /// Lcd contrast
            { 32, 1, "11a_lcd_contrast",    "none",     0,  100},

            /// SMS subscription
            { 43690, 1, "11a_sms_tel_0a",   "none",     0,  47786},
            { 43690, 1, "11a_sms_tel_0b",   "none",     0,  43690},
            { 43690, 1, "11a_sms_tel_0c",   "none",     0,  43690},
            { 43690, 1, "11a_sms_tel_0d",   "none",     0,  43690},
            { 43690, 1, "11a_sms_tel_1a",   "none",     0,  47786},
            { 43690, 1, "11a_sms_tel_1b",   "none",     0,  43690},
            { 43690, 1, "11a_sms_tel_1c",   "none",     0,  43690},
            { 43690, 1, "11a_sms_tel_1d",   "none",     0,  43690},
            { 43690, 1, "11a_sms_tel_2a",   "none",     0,  47786},
            { 43690, 1, "11a_sms_tel_2b",   "none",     0,  43690},
            { 43690, 1, "11a_sms_tel_2c",   "none",     0,  43690},
            { 43690, 1, "11a_sms_tel_2d",   "none",     0,  43690},
            { 43690, 1, "11a_sms_tel_3a",   "none",     0,  47786},
            { 43690, 1, "11a_sms_tel_3b",   "none",     0,  43690},
            { 43690, 1, "11a_sms_tel_3c",   "none",     0,  43690},
            { 43690, 1, "11a_sms_tel_3d",   "none",     0,  43690},
            { 43690, 1, "11a_sms_tel_4a",   "none",     0,  47786},
            { 43690, 1, "11a_sms_tel_4b",   "none",     0,  43690},
            { 43690, 1, "11a_sms_tel_4c",   "none",     0,  43690},
            { 43690, 1, "11a_sms_tel_4d",   "none",     0,  43690},

            /// GPRS APN
            { 't'+('a'<<8)+('t'<<16)+('s'<<24), 1, "12a_gprs_apn_0a",     "none",     0,  'z'+('z'<<8)+('z'<<16)+('z'<<24)},
            { 't'+('.'<<8)+('c'<<16)+('i'<<24), 1, "12a_gprs_apn_0b",     "none",     0,  'z'+('z'<<8)+('z'<<16)+('z'<<24)},
            { 'n'+('e'<<8)+('l'<<16)+('e'<<24), 1, "12a_gprs_apn_0c",     "none",     0,  'z'+('z'<<8)+('z'<<16)+('z'<<24)},
            { 's'+('.'<<8)+('r'<<16)+('o'<<24), 1, "12a_gprs_apn_0d",     "none",     0,  'z'+('z'<<8)+('z'<<16)+('z'<<24)},
            { 0x00+(0x00<<8)+(0x00<<16)+('e'<<24), 1, "12a_gprs_apn_0e",  "none",     0,  'z'+('z'<<8)+('z'<<16)+('z'<<24)},
            { 0, 1, "12a_gprs_apn_0f",  "none",     0,  'z'+('z'<<8)+('z'<<16)+('z'<<24)},
            { 0, 1, "12a_gprs_apn_0g",  "none",     0,  'z'+('z'<<8)+('z'<<16)+('z'<<24)},
            { 0, 1, "12a_gprs_apn_0h",  "none",     0,  'z'+('z'<<8)+('z'<<16)+('z'<<24)},
            { 0, 1, "12a_gprs_apn_0i",  "none",     0,  'z'+('z'<<8)+('z'<<16)+('z'<<24)},
            { 0, 1, "12a_gprs_apn_0j",  "none",     0,  'z'+('z'<<8)+('z'<<16)+('z'<<24)},
            { 0, 1, "12a_gprs_apn_0k",  "none",     0,  'z'+('z'<<8)+('z'<<16)+('z'<<24)},
            
            /// GPRS dial
            { 0xC99C, 1, "12b_gprs_dial_0a",  "none",     0,  0xDDDD},
            { 0xCC1D, 1, "12b_gprs_dial_0b",  "none",     0,  0xDDDD},
            { 43690, 1, "12b_gprs_dial_0c",  "none",     0,  0xDDDD},
            { 43690, 1, "12b_gprs_dial_0d",  "none",     0,  0xDDDD},

            /// GPRS PIN
            { -1, 1, "12c_gprs_pin",     "none",        -1,  9999},
            
            /// Clean number
            { 0, 1, "13a_clean_no",     "none",     0,  99},
        };
    }
}
