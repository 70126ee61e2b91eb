/*
 * State shared between the caller's thread, which sets a request code and its arguments through
 * Connection, and the worker thread, which reads them and stores results. Most properties take a
 * lock on the instance for each single get or set. CurrentTank, LogTime, NewTime, Param and
 * WaitForRead are plain auto-properties with no lock. Each access is locked on its own, so a
 * series of reads and writes is not atomic as a whole. The parameter list is copied into a new
 * array both when stored and when read.
 */
using System;

namespace WinGraphConnection
{
    public class SharedData
    {
        /// <summary>
        /// Holds one of the NetworkRequest codes. REQUEST_NONE means the connection is idle and can
        /// accept a new request.
        /// </summary>
        private Byte currentRequest;
        private String version;
        private String password;
        private String filename;
        private TankInfo info;
        private Byte logCount;
        private UInt32 features;
        private Byte feature;

        private Int32[] paramList;

        public Byte CurrentRequest
        {
            get
            {
                lock (this)
                {
                    return currentRequest;
                }
            }
            set
            {
                lock (this)
                {
                    currentRequest = value;
                }
            }
        }

        /// <summary>
        /// The constructor leaves version null. Reading this before a value is stored, or storing
        /// null, throws NullReferenceException from the Clone call.
        /// </summary>
        public String Version
        {
            get
            {
                lock (this)
                {
                    return version.Clone().ToString();
                }
            }
            set
            {
                lock (this)
                {
                    version = value.Clone().ToString();
                }
            }
        }

        public String Password
        {
            get
            {
                lock (this)
                {
                    return password.Clone().ToString();
                }
            }
            set
            {
                lock (this)
                {
                    password = value.Clone().ToString();
                }
            }
        }

        public String Filename
        {
            get
            {
                lock (this)
                {
                    return filename.Clone().ToString();
                }
            }
            set
            {
                lock (this)
                {
                    filename = value.Clone().ToString();
                }
            }
        }

public Tank CurrentTank
{
    get;
    set;
}
        /// <summary>
        /// Declaring TankInfo with no new and filling it field by field works because it is a
        /// struct. Both directions call Clone on all three strings, so each must be non-null. The
        /// info field starts with null strings until the setter has run.
        /// </summary>
        public TankInfo Info
        {
            get
            {
                TankInfo i;
                lock (this)
                {
                    i.serialNumber = info.serialNumber.Clone().ToString();
                    i.winMasterCode = info.winMasterCode.Clone().ToString();
                    i.featureId = info.featureId.Clone().ToString();
                    i.unixDateTime = info.unixDateTime;
                }
                return i;
            }
            set
            {
                lock (this)
                {
                    info.serialNumber = value.serialNumber.Clone().ToString();
                    info.winMasterCode = value.winMasterCode.Clone().ToString();
                    info.featureId = value.featureId.Clone().ToString();
                    info.unixDateTime = value.unixDateTime;
                }
            }
        }

        public Byte LogCount
        {
            get
            {
                lock (this)
                {
                    return logCount;
                }
            }
            set
            {
                lock (this)
                {
                    logCount = value;
                }
            }
        }

        public UInt32 Features
        {
            get
            {
                lock (this)
                {
                    return features;
                }
            }
            set
            {
                lock (this)
                {
                    features = value;
                }
            }
        }
        public Byte Feature
        {
            get
            {
                lock (this)
                {
                    return feature;
                }
            }
            set
            {
                lock (this)
                {
                    feature = value;
                }
            }
        }

public UInt32 LogTime
{
    get;
    set;
}


        /// <summary>
        /// Replaces the stored array with a new one of the same length, element by element. A null
        /// newParams throws.
        /// </summary>
        public void SetParams(ref Int32[] newParams)
        {
            lock (this)
            {
                paramList = new Int32[newParams.Length];

                for (int i = 0; i < paramList.Length; i++)
                    paramList[i] = newParams[i];
            }
        }


        public UInt32 NewTime
        {
            get;
            set;
        }
        public ConnectionParam Param
        {
            get;
            set;
        }
        /// <summary>
        /// Always returns a new array. Before any SetParams call it has length 0.
        /// </summary>
        public void GetParams(out Int32[] copyParams)
        {
            lock (this)
            {
                copyParams = new Int32[paramList.Length];

                for (int i = 0; i < paramList.Length; i++)
                    copyParams[i] = paramList[i];
            }
        }
/// <summary>
/// Read by the worker loop on every pass without a lock.
/// </summary>
public Boolean WaitForRead
{
    get;
    set;
}
        /// <summary>
        /// Starts idle with REQUEST_NONE, empty strings for password and filename, an empty
        /// parameter list and a fresh Tank.
        /// </summary>
        public SharedData()
        {
            currentRequest = NetworkRequest.REQUEST_NONE;
            
            password = "";
            filename = "";
            
            WaitForRead = false;
            paramList = new Int32[0];
            CurrentTank = new Tank();
            LogCount = 0;
        }
    };
}
