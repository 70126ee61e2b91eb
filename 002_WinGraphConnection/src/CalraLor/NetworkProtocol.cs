/*
 * Protocol constants and numbered code lists for talking to the device: a protocol version byte, a
 * header size, two port numbers, packet type codes, feature flags, log type selectors, and index
 * lists for cleaning phases, detergents, events, inputs, programs, relays and machine states. None
 * of it has behaviour. Its only effect is the fixed numbers that other code sends, receives or
 * compares against.
 */
namespace CalraLor
{
public class NetworkProtocol {

    public const byte version = 1;
    public const ushort headersize = 5;
    public const ushort defaultport = 443;
    public const ushort hostport = 6666;


    /// <summary>
    /// Every packet code is written out explicitly, from VERSION = 0 to PRIRINOR_SENDMESREMIND =
    /// 25, so each name keeps its number even if entries are moved or inserted.
    /// </summary>
    public enum WinGraphPackets {
        VERSION		= 0,
        LOGIN		= 1,
        BINARY		= 2,
        PARAMETERLIST	= 3,
        REQUEST_PARAMETER = 4,
        EVENTLOG	= 5,
        STATELOG	= 6,
        SYSTEMLOG	= 7,
        REQUEST_LOG	= 8,
        CURRENTSTATE	= 9,
        QUIT        = 10,
        REQUEST_RESTART = 11,
        MACHINEID   = 12,
        PING        = 13,
        PONG        = 14,
        LOCKFEATURE = 15,
        UNLOCKFEATURE   = 16, 
       TIME_SYNC    = 17, 
        
        REALTIME    = 18, 
        REALTIME_EVENT    = 19,
        REALTIME_STATE    = 20,
        
        PRIRINOR_BROADCAST    = 21,
        PRIRINOR_SENDALIVE    = 22,
        PRIRINOR_SENDSTATUSUPDATE    = 23,
        PRIRINOR_SENDMESADDIND    = 24,
        PRIRINOR_SENDMESREMIND    = 25
    };
    /// <summary>
    /// Each value is a distinct power of two (0x1, 0x2), so several features can be combined in one
    /// mask with bitwise OR and tested with AND.
    /// </summary>
    public enum WinGraphFeatures
    {
        FEATURE_TANKVAKT    = 0x1,
        FEATURE_GSM         = 0x2,
    };


    /// <summary>
    /// These are numbered implicitly as 0, 1, 2, in a different order from the matching packet
    /// codes. LOGTYPE_STATELOG is 0 while the STATELOG packet is 6.
    /// </summary>
    public enum WinGraphLogTypes {
        LOGTYPE_STATELOG = 0,
        LOGTYPE_EVENTLOG,
        LOGTYPE_SYSTEMLOG
    };

    /// <summary>
    /// This is private, so only code inside NetworkProtocol can name it. Its eight entries,
    /// numbered 0 to 7, match the count of STATE_CLEANING_PHASE entries in States.
    /// </summary>
    private enum CleanPhases
    {    
        CLEAN_PHASE1 = 0,                
        CLEAN_PHASE2,                    
        CLEAN_PHASE3,                    
        CLEAN_PHASE4,                    
        CLEAN_PHASE5,                    
        CLEAN_PHASE6,                    
        CLEAN_PHASE7,                    
        CLEAN_PHASE8
    }

    public enum Detergents
    {
        CLEAN_DETERGENT_ALKALINE = 0,             
        CLEAN_DETERGENT_ACID,                     
        CLEAN_DETERGENT_ALL
    }

    public enum Events
    {
        EVENT_ALARM = 0,
        EVENT_TANKVAKT_ALARM,
        EVENT_POWER,
        EVENT_FIRSTMILK,
        EVENT_POWERFAILURE,
        EVENT_DEBUG
    }

    /// <summary>
    /// The values are implicit. INPUT_VISIBLE_END is 12, so it splits off the 12 entries numbered 0
    /// to 11 from the ones after it, and INPUT_END is 17, which equals the number of entries before
    /// it.
    /// </summary>
    public enum Inputs
    {  
        INPUT_CO11_COMPRESSOR1 = 0,          
        INPUT_CO21_COMPRESSOR2,              
        INPUT_CL1_CLEANING_PUMP,             
        INPUT_HE1_HEATER,                    
        INPUT_LD1_CLEANING_WATER_LEVEL,      
        INPUT_LV4_OUTLET,                    
        INPUT_MA1_AGITATOR,                  
        INPUT_LD2_DETERGENT_LEVEL,           
        INPUT_LV5_INLET,                     
        INPUT_MA2_MILKPUMP_FEEDBACK,         
        INPUT_SK_START_COOLING,              
        INPUT_PA_PUMP_ALARM,   
        INPUT_VISIBLE_END,                   
        INPUT_FI1_FUTURE_EXP1,               
        INPUT_FI2_FUTURE_EXP2,               
        INPUT_VPROT_DETECT,             
        INPUT_CS_CONDUCTIVITY_SENSOR,  
        
        INPUT_END
    }

    public enum Programs
    {
        CLEAN_PROGRAM_FULL = 0,
        CLEAN_PROGRAM_SHORT,
        CLEAN_PROGRAM_HOT,
        CLEAN_PROGRAM_COLD
    }

    /// <summary>
    /// The values are implicit. RELAY_VISIBLE_END is 19, after the 19 relays numbered 0 to 18, and
    /// RELAY_END is 23.
    /// </summary>
    public enum Relay {
        RELAY_EV2_HOT_WATER = 0,
        RELAY_EV3_COLD_WATER,
        RELAY_EV4_OUTLET,
        RELAY_EV6_DRAIN2,
        RELAY_EV7_DRAIN1,
        RELAY_EV8_CAP_REGULATOR,
        RELAY_CL_CLEANING_PUMP,
        RELAY_CO1_COMPRESSOR1,
        RELAY_CO2_COMPRESSOR2,
        RELAY_AL_ALARM_SIGNAL,
        RELAY_HE_HEATER,
        RELAY_LV6_REQ_TO_EMPTY_SIGNAL,
        RELAY_LV7_CLEANING_ON_SIGNAL,
        RELAY_ACI_ACID_PUMP,
        RELAY_DET_DETERGENT_PUMP,
       RELAY_MA2_MOTOR_AGITATOR,
        RELAY_LA1_COOLING_LAMP,
        RELAY_LA2_CRITICAL_TANKVAKT_LAMP,
        RELAY_LA3_POWER_OK_LAMP,
        RELAY_VISIBLE_END,
        RELAY_FO1_FUTURE_EXP_1,
        RELAY_FO2_FUTURE_EXP_2,
        RELAY_VP1_VPROT_CTRL,
       RELAY_END
    } 

   /// <summary>
   /// STATE_CLEANING_PHASE1 is 2, so cleaning phase n has the value n + 1 (phase 8 is 9).
   /// STATE_EMPTY follows at 10.
   /// </summary>
   public enum States
    {
        STATE_COOLING = 0,
        STATE_STOP,
        STATE_CLEANING_PHASE1,
        STATE_CLEANING_PHASE2,
        STATE_CLEANING_PHASE3,
        STATE_CLEANING_PHASE4,
        STATE_CLEANING_PHASE5,
        STATE_CLEANING_PHASE6,
        STATE_CLEANING_PHASE7,
        STATE_CLEANING_PHASE8,
        STATE_EMPTY,
        STATE_CLEANING_ANALYZE_POINT,
        STATE_CLEANING_MANUAL_STEP
    };

}
}
