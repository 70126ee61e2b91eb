using System;

namespace WinGraphConnection
{
    /// <summary>
    /// Identity and clock of the tank, as its info packet reports them.
    /// </summary>
    public struct TankInfo
    {
        public String serialNumber;
        public String winMasterCode;
        public String featureId;
        /// <summary>
        /// Tank clock in seconds since 1970-01-01 UTC.
        /// </summary>
        public UInt32 unixDateTime;
    }
}
