using System;

namespace WinGraphConnection
{
    /// <summary>
    /// Codes below REQUEST_ACTIONS (0xF0) are dispatched by the worker loop; codes from 0xF0 up are
    /// control values it handles separately or ignores.
    /// </summary>
    public class NetworkRequest
    {
        public const Byte REQUEST_CONNECT = 0;  // Request wheter the device is available or not.
        public const Byte REQUEST_INFO = 1;     // Request for the info packets with the details of the tanks.
        public const Byte REQUEST_DOWNLOAD = 2; // Request for download of the latest firmware.
        public const Byte REQUEST_GET_PARAMS = 3;  // Request for reading the parameters stored in the tank.
        public const Byte REQUEST_SET_PARAMS = 4;  // Request for setting the parameters in the tank.
        public const Byte REQUEST_VERSION_CHECK = 5; // Request for the latest firmwareversions from the server.
        public const Byte REQUEST_LOCK_FEATURE = 6;
        public const Byte REQUEST_FEATURE = 7;
        public const Byte REQUEST_TIME_SYNC = 8;

        /// <summary>
        /// Has the high bit set but stays below 0xF0, so the worker loop still dispatches it as a
        /// normal request.
        /// </summary>
        public const Byte REQUEST_OPEN = 0x80; // Request for opening the port, used at first time. 
        /// <summary>
        /// Also below 0xF0, so it is dispatched like the low-numbered requests.
        /// </summary>
        public const Byte REQUEST_LOGS = 0x81;   // Request for the logs stored in the tank.
        public const Byte REQUEST_ACTIONS = 0xF0;
        public const Byte REQUEST_CLOSE = 0xFD; // Request for closing the connection.
        public const Byte REQUEST_ABORT = 0xFE;
        public const Byte REQUEST_NONE = 0xFF;  // No request.
    }
}
