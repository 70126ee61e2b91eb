/*
 * A command channel to a device that serves one request at a time over an IConnectionInterface.
 * The public request methods never talk to the device. When no request is pending they store a
 * request code and its arguments in SharedData and return true, and otherwise they return false. A
 * BackgroundWorker started by Open polls that code in HandleConnectionThread and hands it to the
 * matching Protocol method, passing the worker so progress can be reported. Results come back
 * through the SharedData getters. The log entry types and Tank hold downloaded tank data, and Tank
 * saves and loads it with BinaryFormatter, with a binder limiting which types a file may contain.
 */
using System;
using System.ComponentModel;
using System.IO;
using System.Threading;
using System.Collections.Generic;

namespace WinGraphConnection
{
	/// <summary>
	/// Because this is a struct, assigning it to data.Param stores a separate copy of Host and
	/// Port.
	/// </summary>
	public struct ConnectionParam
	{
	    public String Host
	    {
	        get;
	        set;
	    }
	    public UInt16 Port
	    {
		    get;
		    set;
	    }
	}

    public class Connection
    {
        IConnectionInterface ifc;
        /// <summary>
        /// Shared between the caller's thread and the worker thread. Every request and result
        /// passes through it.
        /// </summary>
        SharedData data;
	    BackgroundWorker worker;

	    /// <summary>
	    /// Nothing is opened here. Requests are only acted on once Open has started the worker
	    /// loop.
	    /// </summary>
	    public Connection(IConnectionInterface connectionInterface)
        {
            ifc = connectionInterface;
            data = new SharedData();
	    }


	    /// <summary>
	    /// The request code is set before the worker starts, so the loop's first pass dispatches
	    /// Protocol.Open. This returns false only if creating or starting the worker throws.
	    /// Whether the device could be opened is not known when it returns.
	    /// </summary>
	    public Boolean Open(ConnectionParam param, ProgressChangedEventHandler progressCB)
        {
            data.CurrentRequest = NetworkRequest.REQUEST_OPEN;
            data.Param = param;

            try
            {
                worker = new BackgroundWorker();
                worker.DoWork += new DoWorkEventHandler(worker_DoWork);
                worker.ProgressChanged += progressCB;
                // ReportProgress on a BackgroundWorker throws unless this is true, and the
                // Protocol methods receive this worker.
                worker.WorkerReportsProgress = true;
                // This lets a cancellation set CancellationPending, which the loop checks before
                // closing the interface and returning.
                worker.WorkerSupportsCancellation = true;
                worker.RunWorkerAsync();
            }
            catch
            {
                return false;
            }

            return true;
	    }

	    /// <summary>
	    /// Runs on the worker's thread and stays in the loop until HandleConnectionThread returns.
	    /// </summary>
	    void worker_DoWork(object sender, DoWorkEventArgs e)
	    {
		    HandleConnectionThread();
	    }

        public String GetError()
        {
            return ifc.GetError();
        }
    
    

	    /// <summary>
	    /// Only queues REQUEST_CLOSE while idle. The worker closes the interface and exits on a
	    /// later pass, and only when no data is waiting and WaitForRead is false.
	    /// </summary>
	    public Boolean Close()
        {
            if (data.CurrentRequest == NetworkRequest.REQUEST_NONE)
            {
                data.CurrentRequest = NetworkRequest.REQUEST_CLOSE;
                return true;
            }
            
            return false;
	    }

	    /// <summary>
	    /// The password is stored before the request code, so it is already in place when the
	    /// worker sees REQUEST_CONNECT.
	    /// </summary>
	    public Boolean Connect(String password)
        {
            if (data.CurrentRequest == NetworkRequest.REQUEST_NONE)
            {
                data.Password = password;
                data.CurrentRequest = NetworkRequest.REQUEST_CONNECT;
                return true;
            }
            
            return false;
        }

        /// <summary>
        /// Unlike the other requests, this replaces any pending request without checking, and it
        /// closes the interface directly on the caller's thread. The worker calls Protocol.Abort on
        /// each pass for as long as the code stays REQUEST_ABORT. The return value only says
        /// whether the interface was open.
        /// </summary>
        public Boolean Abort()
        {
            data.CurrentRequest = NetworkRequest.REQUEST_ABORT;
            if (ifc.IsOpen())
            {
                ifc.Close();
                return true;
            }
            return false;
        }

        public Boolean RequestVersionCheck()
        {
            if (data.CurrentRequest == NetworkRequest.REQUEST_NONE)
            {
                data.CurrentRequest = NetworkRequest.REQUEST_VERSION_CHECK;
                return true;
            }

            return false;
        }

	    public Boolean RequestTankInfo()
        {
            if (data.CurrentRequest == NetworkRequest.REQUEST_NONE)
            {
                data.CurrentRequest = NetworkRequest.REQUEST_INFO;
                return true;
            }
          
            return false;
	    }

        /// <summary>
        /// This value, like the other getters below, holds whatever the worker last stored. It is
        /// only meaningful once the matching request has been handled.
        /// </summary>
        public TankInfo GetTankInfo()
        {
            return data.Info;
        }

        public UInt32 GetFeatures()
        {
            return data.Features;
        }

        public Byte GetLogCount()
        {
            return data.LogCount;
        }

	    public String GetVersion()
        {
            return data.Version;
	    }

	    public Boolean RequestParameters()
        {
            if (data.CurrentRequest == NetworkRequest.REQUEST_NONE)
            {
                data.CurrentRequest = NetworkRequest.REQUEST_GET_PARAMS;
                return true;
            }
            
            return false;
	    }

        /// <summary>
        /// The feature code is stored in the Password field, so it replaces any password stored by
        /// Connect.
        /// </summary>
        public Boolean RequestFeatureLock(Byte feature, String code)
        {
            if (data.CurrentRequest == NetworkRequest.REQUEST_NONE)
            {
                data.Feature = feature;
                data.Password = code;
                data.CurrentRequest = NetworkRequest.REQUEST_LOCK_FEATURE;
                return true;
            }

            return false;
        }

        /// <summary>
        /// Uses REQUEST_FEATURE, which the worker loop sends to Protocol.UnlockFeature.
        /// </summary>
        public Boolean RequestFeatureUnlock(Byte feature, String code) 
        {
            if (data.CurrentRequest == NetworkRequest.REQUEST_NONE)
            {
                data.Feature = feature;
                data.Password = code;
                data.CurrentRequest = NetworkRequest.REQUEST_FEATURE;
                return true;
            }

            return false; 
        }

        /// <summary>
        /// SharedData.GetParams fills paramList with a new array, so changing it does not affect
        /// the stored list.
        /// </summary>
        public void GetParameters(out Int32[] paramList)
        {
            data.GetParams(out paramList);
        }

        /// <summary>
        /// The array is copied element by element in SetParams, so the caller may change it after
        /// this returns without affecting the request.
        /// </summary>
        public Boolean SetParameters(ref Int32[] paramList)
        {
            if (data.CurrentRequest == NetworkRequest.REQUEST_NONE)
            {
                data.SetParams(ref paramList);
                data.CurrentRequest = NetworkRequest.REQUEST_SET_PARAMS;
                return true;
            }

            return false;
        }
        
        public Boolean RequestSyslog(UInt32 timeLimitInDays, String filename, Int32 logNumber)
        {
            // Check if we should start over the download process.
            if (data.CurrentRequest == NetworkRequest.REQUEST_NONE)
            {
                // Numbering starts over at log 1. LogCount finally takes the value of logNumber
                // cast to a byte (for example 3 gives 3).
                if (logNumber == 1)
                {
                    data.LogCount = 0;
                }

                data.LogTime = timeLimitInDays;
                data.Filename = filename;
                data.LogCount = (byte)logNumber;
                data.CurrentRequest = NetworkRequest.REQUEST_LOGS;

                return true;
            }

            return false;
        }

        /// <summary>
        /// This uses the same REQUEST_LOGS code as RequestSyslog, but it leaves LogCount unchanged
        /// unless logNumber is 1, when it is reset to 0.
        /// </summary>
        public Boolean RequestTankLog(UInt32 timeLimitInDays, String filename, Int32 logNumber)
        {
            // Check if we should start over the download process.
            if (data.CurrentRequest == NetworkRequest.REQUEST_NONE)
            {
                if (logNumber == 1)
                {
                    data.LogCount = 0;
                }

                data.LogTime = timeLimitInDays;
                data.Filename = filename;
                data.CurrentRequest = NetworkRequest.REQUEST_LOGS;

                return true;
            }

            return false;
        }

        public Boolean RequestTimeSync(UInt32 newTime)
        {
            if (data.CurrentRequest == NetworkRequest.REQUEST_NONE)
            {
                data.NewTime = newTime;
                data.CurrentRequest = NetworkRequest.REQUEST_TIME_SYNC;
                return true;
            }

            return false;
        }

        /// <summary>
        /// The worker loop sends REQUEST_DOWNLOAD to Protocol.UpgradeFirmware, which receives this
        /// filename through SharedData.
        /// </summary>
        public Boolean Download(String filename)
        {
            if (data.CurrentRequest == NetworkRequest.REQUEST_NONE)
            {
                data.Filename = filename;
                data.CurrentRequest = NetworkRequest.REQUEST_DOWNLOAD;
                return true;
            }

            return false;
        }

        /// <summary>
        /// Each pass takes the first branch that applies, in this order: reading incoming data,
        /// dispatching a request, aborting, then closing. A request below REQUEST_ACTIONS (0xF0) is
        /// dispatched again on every pass until CurrentRequest or WaitForRead changes. REQUEST_NONE
        /// (0xFF) matches none of the first three branches, so an idle connection only sleeps and
        /// pings.
        /// </summary>
        private void HandleConnectionThread()
        {
            Int32 timeCounter = 0;

            while (true)
            {
                // Reading comes first. WaitForRead forces Protocol.Read even when no bytes are
                // available, and it also blocks the dispatch branch below.
                if (ifc.GetAvailableData() > 0 || data.WaitForRead)
                {
                    Protocol.Read(worker, ifc, data);
                    timeCounter = 0;
                }
                else if (data.CurrentRequest < NetworkRequest.REQUEST_ACTIONS && data.WaitForRead == false)
                {
                    // Every code in NetworkRequest below REQUEST_ACTIONS has a case here: the nine
                    // codes from 0 to 8, plus REQUEST_OPEN and REQUEST_LOGS.
                    switch (data.CurrentRequest)
                    {
                        case NetworkRequest.REQUEST_OPEN:
					        Protocol.Open(worker, ifc, data);
                            break;

                        case NetworkRequest.REQUEST_CONNECT:
				            Protocol.Connect(worker, ifc, data);
                            break;

                        case NetworkRequest.REQUEST_INFO:
                            Protocol.GetInfo(worker, ifc, data);
					        break;
                        
                        case NetworkRequest.REQUEST_LOGS:
				            Protocol.GetLog(worker, ifc, data);
                            break;

                        case NetworkRequest.REQUEST_DOWNLOAD:
				            Protocol.UpgradeFirmware(worker, ifc, data);
					        break;
                            
                        case NetworkRequest.REQUEST_GET_PARAMS:
				            Protocol.GetParams(worker, ifc, data);
					        break;

                        case NetworkRequest.REQUEST_SET_PARAMS:
				            Protocol.SetParams(worker, ifc, data);
					        break;

                        case NetworkRequest.REQUEST_VERSION_CHECK:
                            Protocol.CheckVersion(worker, ifc, data);
					        break;

                        case NetworkRequest.REQUEST_LOCK_FEATURE:
                            Protocol.LockFeature(worker, ifc, data);
                            break;

                        case NetworkRequest.REQUEST_FEATURE:
                            Protocol.UnlockFeature(worker, ifc, data);
                            break;

                        case NetworkRequest.REQUEST_TIME_SYNC:
                            Protocol.SyncTime(worker, ifc, data);
                            break;
                    }

                    timeCounter = 0;
                }
                else if (data.CurrentRequest == NetworkRequest.REQUEST_ABORT)
                {
                    Protocol.Abort(worker, ifc, data);
                }
                else if (ifc.IsOpen() == false || data.CurrentRequest == NetworkRequest.REQUEST_CLOSE || worker.CancellationPending)
                {
                    // Reached only when no data is waiting, WaitForRead is false, no request below
                    // 0xF0 is pending and no abort is set. A dropped interface is therefore
                    // noticed only at such a pass.
                    ifc.Close();
                    return;
                }

                // The counter only grows while passes neither read nor dispatch. After 6001 such
                // passes it reaches 60010, which is above 60000, so a ping is sent after roughly a
                // minute of idle time.
                Thread.Sleep(10);
                timeCounter += 10;
                if (timeCounter > 60000)
                {
                    Protocol.SendPing(worker, ifc, data);
                    timeCounter = 0;
                }
            }
        }
    };

    /// <summary>
    /// Orders entries by Timestamp alone. BinarySearch in GetDishwashLogEntry relies on it.
    /// </summary>
    class DishwashLogEntryCompare : IComparer<DishwashLogEntry>
    {
        public int Compare(DishwashLogEntry x, DishwashLogEntry y)
        {
            return x.Timestamp.CompareTo(y.Timestamp);
        }
    }

    /// <summary>
    /// The key names used in GetObjectData and in the serialization constructor must match exactly,
    /// including the prefixed "DTimestamp" and "DState". Renaming a key stops earlier saved files
    /// from loading.
    /// </summary>
    [Serializable]
    public class DishwashLogEntry : System.Runtime.Serialization.ISerializable
    {
        public DateTime Timestamp { get; set; }
        public double Temperature { get; set; }
        public UInt16 Volume { get; set; }
        public double Conductivity { get; set; }
        public UInt16 InputBits { get; set; }
        public UInt32 RelayBits { get; set; }
        public byte State { get; set; }

        public DishwashLogEntry(DateTime timestamp, double temperature, UInt16 volume, double conductivity, UInt16 inputBits, UInt32 relayBits, byte state)
        {
            Timestamp = timestamp;
            Temperature = temperature;
            Volume = volume;
            Conductivity = conductivity;
            InputBits = inputBits;
            RelayBits = relayBits;
            State = state;
        }

        /// <summary>
        /// SerializationInfo.GetValue throws when a key is absent, so a file missing any of these
        /// keys fails to load.
        /// </summary>
        public DishwashLogEntry(System.Runtime.Serialization.SerializationInfo info, System.Runtime.Serialization.StreamingContext ctxt)
        {
            Timestamp = (DateTime)info.GetValue("DTimestamp", typeof(DateTime));
            Temperature = (double)info.GetValue("Temperature", typeof(double));
            Volume = (UInt16)info.GetValue("Volume", typeof(UInt16));
            Conductivity = (double)info.GetValue("Conductivity", typeof(double));
            InputBits = (UInt16)info.GetValue("InputBits", typeof(UInt16));
            RelayBits = (UInt32)info.GetValue("RelayBits", typeof(UInt32));
            State = (byte)info.GetValue("DState", typeof(byte));
        }

        public void GetObjectData(System.Runtime.Serialization.SerializationInfo info, System.Runtime.Serialization.StreamingContext ctxt)
        {
            info.AddValue("DTimestamp", Timestamp);
            info.AddValue("Temperature", Temperature);
            info.AddValue("Volume", Volume);
            info.AddValue("Conductivity", Conductivity);
            info.AddValue("InputBits", InputBits);
            info.AddValue("RelayBits", RelayBits);
            info.AddValue("DState", State);
        }
    };

    /// <summary>
    /// Stored with its own keys, such as "ETimestamp", and a read fails in the same way as
    /// DishwashLogEntry when a key is missing.
    /// </summary>
    [Serializable]
    public class EventLogEntry : System.Runtime.Serialization.ISerializable
    {
        public DateTime Timestamp { get; set; }
        public byte EventCode { get; set; }
        public byte Payload { get; set; }

        public EventLogEntry(DateTime timestamp, byte code, byte payload)
        {
            Timestamp = timestamp;
            EventCode = code;
            Payload = payload;
        }
        
        public EventLogEntry(System.Runtime.Serialization.SerializationInfo info, System.Runtime.Serialization.StreamingContext ctxt)
        {
            Timestamp = (DateTime)info.GetValue("ETimestamp", typeof(DateTime));
            EventCode = (byte)info.GetValue("EventCode", typeof(byte));
            Payload = (byte)info.GetValue("Payload", typeof(byte));
        }

        public void GetObjectData(System.Runtime.Serialization.SerializationInfo info, System.Runtime.Serialization.StreamingContext ctxt)
        {
            info.AddValue("ETimestamp", Timestamp);
            info.AddValue("EventCode", EventCode);
            info.AddValue("Payload", Payload);
        }
    };

    // Only the types a saved tank file consists of may be deserialized.
    class TankSerializationBinder : System.Runtime.Serialization.SerializationBinder
    {
        /// <summary>
        /// A List&lt;T&gt; is stored together with its backing array, so both the list and the
        /// array type of each entry class are listed. Int32[] covers Tank.Parameters, and String
        /// covers the text fields.
        /// </summary>
        static readonly Type[] allowedTypes =
        {
            typeof(Tank),
            typeof(DishwashLogEntry),
            typeof(EventLogEntry),
            typeof(List<DishwashLogEntry>),
            typeof(List<EventLogEntry>),
            typeof(DishwashLogEntry[]),
            typeof(EventLogEntry[]),
            typeof(Int32[]),
            typeof(String)
        };

        /// <summary>
        /// Any name that does not resolve, or resolves to a type outside the list, throws
        /// SerializationException. Deserialize then fails, and LoadTank catches that and returns
        /// null.
        /// </summary>
        public override Type BindToType(string assemblyName, string typeName)
        {
            // Passing false makes Type.GetType return null instead of throwing when the type
            // cannot be found.
            Type type = Type.GetType(typeName + ", " + assemblyName, false);
            if (type == null || Array.IndexOf(allowedTypes, type) < 0)
            {
                throw new System.Runtime.Serialization.SerializationException("Unexpected type in tank file: " + typeName);
            }
            return type;
        }
    }

    [Serializable]
    public class Tank : System.Runtime.Serialization.ISerializable
    {
        public String WinMasterCode { get; set; }
        public String SerialNumber { get; set; }

        public String FeatureId { get; set; }
	    public List<EventLogEntry> EventLog { get; set; }
	    public List<DishwashLogEntry> DishwashLog { get; set; }
	    public Int32[] Parameters { get; set; }
	    public UInt32 Features { get; set; }

        /// <summary>
        /// Takes the first list element as the earliest, so the log is assumed to be sorted by
        /// ascending Timestamp. An empty log gives a DateTime of zero ticks.
        /// </summary>
        public DateTime FirstDate 
        { 
            get 
            {
                if (DishwashLog.Count > 0)
                {
                    return DishwashLog[0].Timestamp;
                }
                return new DateTime(0);
            } 
        }

        public DateTime LastDate
        {
            get
            {
                if (DishwashLog.Count > 0)
                {
                    return DishwashLog[DishwashLog.Count - 1].Timestamp;
                }
                return new DateTime(0);
            }
        }

	    /// <summary>
	    /// BinarySearch gives a matching index, or the complement of the index of the first later
	    /// entry. Example: entries at ticks 100 and 200. A query of 150 gives ~1, so the entry at
	    /// 200 is returned. A query of 250 gives ~2, which equals Count, so null is returned. With
	    /// duplicate timestamps, any one of them may be returned.
	    /// </summary>
	    public DishwashLogEntry GetDishwashLogEntry(DateTime date)
	    {
            DishwashLogEntry dummy = new DishwashLogEntry(date, 0.0, 0, 0.0, 0, 0, 0);
            int result = DishwashLog.BinarySearch(dummy, new DishwashLogEntryCompare());
            if (result >= 0)
            {
                return DishwashLog[result];
            }
            else if (~result == DishwashLog.Count)
            {
                return null;
            }
            else
            {
                return DishwashLog[~result];
            }
	    }

	    /// <summary>
	    /// Strings start empty and collections start empty rather than null, so FirstDate, LastDate
	    /// and the search work on a new Tank.
	    /// </summary>
	    public Tank()
	    {
            WinMasterCode = "";
            SerialNumber = "";
            FeatureId = "";
            DishwashLog = new List<DishwashLogEntry>();
            EventLog = new List<EventLogEntry>();
            Parameters = new Int32[0];
            Features = 0;
	    }
        
        public Tank(System.Runtime.Serialization.SerializationInfo info, System.Runtime.Serialization.StreamingContext ctxt) 
        {
            WinMasterCode = (String)info.GetValue("WinMasterCode", typeof(String));
            SerialNumber = (String)info.GetValue("SerialNumber", typeof(String));

            // "FeatureId" is the only optional key. A file without it still loads, with FeatureId
            // null rather than the "" the default constructor gives. Every other key here throws
            // when missing.
            try
            {
                FeatureId = (String)info.GetValue("FeatureId", typeof(String));
            }
            catch
            {
                FeatureId = null;
            }
            
            DishwashLog = (List<DishwashLogEntry>)info.GetValue("DLog", typeof(List<DishwashLogEntry>));
            
            EventLog = (List<EventLogEntry>)info.GetValue("ELog", typeof(List<EventLogEntry>));

            Parameters = (Int32[])info.GetValue("Param", typeof(Int32[]));
            
            Features = (UInt32)info.GetValue("Features", typeof(UInt32));
        }

        public void GetObjectData(System.Runtime.Serialization.SerializationInfo info, System.Runtime.Serialization.StreamingContext ctxt)
        {
            info.AddValue("WinMasterCode", WinMasterCode);
            info.AddValue("SerialNumber", SerialNumber);
            info.AddValue("FeatureId", FeatureId);
            info.AddValue("DLog", DishwashLog);
            info.AddValue("ELog", EventLog);
            info.AddValue("Param", Parameters);
            info.AddValue("Features", Features);
        }
        
	    /// <summary>
	    /// Returns null when the file is missing or when deserializing throws, including for types
	    /// the binder rejects. The stream is closed on both paths. An exception from File.OpenRead
	    /// itself is not caught.
	    /// </summary>
	    public static Tank LoadTank(string filename)
	    {
            Tank t;
            FileInfo f = new FileInfo(filename);

            if (f.Exists)
            {
                Stream openFileStream = File.OpenRead(filename);
                try
                {
				    System.Runtime.Serialization.Formatters.Binary.BinaryFormatter deserializer =
						    new System.Runtime.Serialization.Formatters.Binary.BinaryFormatter();
				    deserializer.Binder = new TankSerializationBinder();
				    t = (Tank)deserializer.Deserialize(openFileStream);
				    
                }
                catch 
                {
				    openFileStream.Close();
				    return null;
                }
                openFileStream.Close();
			    return t;
            }
            return null;
	    }

	    /// <summary>
	    /// Any exception while opening, serializing or closing makes this return false instead of
	    /// throwing.
	    /// </summary>
	    public static Boolean SaveTank(Tank tank, string filename)
	    {
            try
            {
                System.IO.Stream SaveFileStream = File.OpenWrite(filename);
                System.Runtime.Serialization.Formatters.Binary.BinaryFormatter serializer =
                      new System.Runtime.Serialization.Formatters.Binary.BinaryFormatter();
                serializer.Serialize(SaveFileStream, tank);
                SaveFileStream.Close();
            }
            catch 
            {
                return false;    
            }
		    return true;
	    }
    };
}
