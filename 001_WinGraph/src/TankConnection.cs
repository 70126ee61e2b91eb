/*
 * Holds the single link to a tank, over TCP or the serial port, and runs each network operation as
 * a modal step. Every public operation passes CheckConnection, stores a callback in resultHandler,
 * starts a request on the connection and shows a NetworkProgress window that blocks until it
 * closes. network_ProgressChanged takes the worker's reports: it logs text, closes the connection
 * on failures and hands each result to resultHandler, and a handler returning true ends the
 * operation. Connecting chains version check, password, tank info, an optional clock sync and the
 * parameter fetch through ConnectResultHandler, and callbacks added through Register hear of each
 * connect and disconnect.
 */
using System;
using System.Collections.Generic;
using System.Windows;
using System.ComponentModel;



namespace WinGraph
{
    /// <summary>
    /// Keeps track of the selected tank. Singleton.
    /// </summary>
    public sealed class TankConnection
    {
        /// <summary>
        /// Singleton
        /// </summary>
        private TankConnection()
        {
            // Starts empty rather than null and is replaced only by RequestTanklog.
            filename = "";
            // A null handler means no operation is in progress; CheckConnection relies on this.
            resultHandler = null;
            subscriberList = new List<OnConenctionChange>();
        }
        private static readonly TankConnection instance = new TankConnection();
        /// <summary>
        /// Access the singleton instance.
        /// </summary>
        public static TankConnection Instance { get { return instance; } }
 

        /// <summary>
        /// Virtual connection to the tank.
        /// </summary>
        private WinGraphConnection.Connection connection;
        /// <summary>
        /// Progress window.
        /// </summary>
        private NetworkProgress progressWindow;

        /// <summary>
        /// Called with each result of the running operation: returning false keeps it waiting for
        /// more results, and returning true ends the operation.
        /// </summary>
        public delegate bool ResultHanlder(WinGraphConnection.NetworkResult result);
        private ResultHanlder resultHandler;

        /// <summary>
        /// Kept from ConnectToTank until the version check succeeds, when it is sent to the tank.
        /// </summary>
        private string password;
        public delegate void OnConenctionChange(bool isConnected);
        /// <summary>
        /// Callbacks run in the order they were added, on every status change; adding one twice
        /// makes it run twice.
        /// </summary>
        private List<OnConenctionChange> subscriberList;

        /// <summary>
        /// Time limit for log request (used after password request).
        /// </summary>
        private uint days;
     

        /// <summary>Filename of the tank log file.</summary>
        private string filename;
        /// <summary>
        /// Filled through the out parameter of TankDialog.GetSaveFileName in RequestTanklog and
        /// reused for follow-up log requests.
        /// </summary>
        public string Filename
        {
            get { return filename; }
        }

        /// <summary>
        /// Subscribe to connection status change events.
        /// </summary>
        public void Register(OnConenctionChange cb)
        {
            subscriberList.Add(cb);
        }

        /// <summary>
        /// Callback on connection status changes.
        /// </summary>
        /// <param name="state">Connection state</param>
        private void ChangeStatus(bool state)
        {
            // CloseConnection sends false even when nothing was open, so subscribers may see it
            // more than once in a row.
            foreach (OnConenctionChange cb in subscriberList)
            {
                cb(state);
            }
        }

        /// <summary>
        /// Closes the connection
        /// </summary>
        private void CloseConnection() {
            // Tears down the connection, the progress window and the pending handler, then
            // notifies subscribers. Nulling progressWindow also makes any later worker report
            // cancel the worker.
            if (connection != null)
            {
                connection.Close();
                connection = null;
            }
            if (progressWindow != null)
            {
                progressWindow.Close();
                progressWindow = null;
            }
            resultHandler = null;
            ChangeStatus(false);
        }

        /// <summary>
        /// Called on binary data completion.
        /// </summary>
        /// <param name="result">Data describing the result.</param>
        /// <returns>Always true.</returns>
        private bool SendBinaryResultHandler(WinGraphConnection.NetworkResult result)
        {
            // Any result ends the operation; only the download request reports success or a nack
            // to the user.
            switch (result.request)
            {
                case WinGraphConnection.NetworkRequest.REQUEST_DOWNLOAD:
                    if (result.nack)
                    {
                        ErrorBox.Show(WinGraph.Properties.Resources.etBinary);
                    }
                    else
                    {
                        InfoBox.Show(WinGraph.Properties.Resources.itDownloadComplete);
                    }
                    break;
            }
            return true;
        }

        /// <summary>
        /// Called on completion of connection initiation.
        /// </summary>
        /// <param name="result">Data about the result.</param>
        /// <returns>true once the connection is established, false otherwise.</returns>
        private bool ConnectResultHandler(WinGraphConnection.NetworkResult result)
        {
            // Each handshake step issues the next request and returns false, so the handler stays
            // installed: open, version check, password, tank info, optional time sync, then
            // parameters. Receiving the parameters reports connected and returns true to end the
            // operation. RequestTanklog reuses this handler for REQUEST_LOGS.
            switch (result.request)
            {
                case WinGraphConnection.NetworkRequest.REQUEST_OPEN:
                    connection.RequestVersionCheck();
                    return false;

                case WinGraphConnection.NetworkRequest.REQUEST_VERSION_CHECK:
                    if (result.nack)
                    {
                        // A nack at the version or password step closes the connection, which
                        // clears this handler and the progress window.
                        ErrorBox.Show(WinGraph.Properties.Resources.etVersion);
                        CloseConnection();
                    }
                    else
                    {
                        connection.Connect(password);
                    }
                    return false;

                case WinGraphConnection.NetworkRequest.REQUEST_CONNECT:
                    if (result.nack)
                    {
                        ErrorBox.Show(WinGraph.Properties.Resources.etPassword);
                        CloseConnection();
                    }
                    else
                    {
                        connection.RequestTankInfo();
                    }
                    return false;

                case WinGraphConnection.NetworkRequest.REQUEST_INFO:
                    WinGraphConnection.TankInfo info = connection.GetTankInfo();
                    // Seconds since the Unix epoch, to compare with the tank's clock.
                    double seconds = (DateTime.UtcNow - new DateTime(1970, 01, 01, 0, 0, 0, DateTimeKind.Utc)).TotalSeconds;
                    double timeAbsDiff = Math.Abs(info.unixDateTime - seconds);
                    
                    // The clock is reset only when it is more than 120 seconds off either way;
                    // e.g. a tank 150 s behind gets RequestTimeSync, while one 60 s off goes
                    // straight to the parameter request.
                    if (2.0 * 60.0 < timeAbsDiff)
                    {
                        connection.RequestTimeSync((UInt32)seconds);
                    }
                    else
                    {
                        connection.RequestParameters();
                    }
                    return false;

                case WinGraphConnection.NetworkRequest.REQUEST_TIME_SYNC:
                    connection.RequestParameters();
                    return false;

                // Connected status is announced only once the parameters have arrived, so
                // subscribers can read them through GetConfigValues.
                case WinGraphConnection.NetworkRequest.REQUEST_GET_PARAMS:
                    
                    ChangeStatus(true);
                    break;

                case WinGraphConnection.NetworkRequest.REQUEST_LOGS:
                    // Requests further log numbers while GetLogCount reports fewer than two; e.g.
                    // at a count of 1 it asks for log 2 with the same days and file and returns
                    // false to keep waiting.
                    if (connection.GetLogCount() < 2)
                    {
                        connection.RequestTankLog(days, Filename, connection.GetLogCount() + 1);
                        return false;
                    }
                    else
                    {
                        ChangeStatus(true);
                    }
                    break;

                default:
                    // Unrelated requests are ignored and leave the operation running.
                    return false;

            }
            return true;
        }

        /// <summary>
        /// Handler of the network worker progress changed event.
        /// </summary>
        /// <param name="sender">The background worker</param>
        /// <param name="eventArgs">Data about the event.</param>
        private void network_ProgressChanged(object sender, ProgressChangedEventArgs eventArgs)
        {
            // If the progress bar have been closed, abort connection.
            if (progressWindow == null)
            {
                // CloseConnection nulls the field, so the next report from the worker asks it to
                // stop.
                BackgroundWorker worker = sender as BackgroundWorker;
                worker.CancelAsync();
                return;
            }

            // UserState carries either a log line as a string or a NetworkResult; anything else
            // counts as a plain percentage update.
            if (eventArgs.UserState != null && eventArgs.UserState.GetType() == typeof(string))
            {
                progressWindow.AddEvent((string)eventArgs.UserState);
            } else {
                if (eventArgs.UserState != null && eventArgs.UserState.GetType() == typeof(WinGraphConnection.NetworkResult))
                {
                    WinGraphConnection.NetworkResult result = (WinGraphConnection.NetworkResult)eventArgs.UserState;
                    // Warnings are shown first and do not stop the rest of the same result from
                    // being handled.
                    if (result.warning != "")
                    {
                        WarningBox.Show(result.warning);
                    }
                    // Failures are checked in the order error, abort, internal error; each shows a
                    // message and closes the connection without calling the handler.
                    if (result.error)
                    {
                        ErrorBox.Show(connection.GetError());
                        CloseConnection();
                    }
                    else if (result.abort)
                    {
                        ErrorBox.Show(WinGraph.Properties.Resources.etCancel);
                        CloseConnection();
                    }
                    else if (result.internalError != "")
                    {
                        ErrorBox.Show(result.internalError);
                        CloseConnection();
                    }
                    else
                    {
                        // A true return ends the operation: the handler is cleared so
                        // CheckConnection accepts the next command, and the progress window
                        // closes, letting the blocked ShowDialog call return.
                        if (resultHandler != null && resultHandler(result))
                        {
                            resultHandler = null;

                            if (progressWindow != null)
                            {
                                progressWindow.Close();
                            }
                        }
                    }
                } else if (progressWindow != null) {
                    progressWindow.SetProgress(eventArgs.ProgressPercentage);
                }
            }
        }

        /// <summary>
        /// Connect to a tank.
        /// </summary>
        /// <param name="useTcp">Connect over TCP instead of the serial port.</param>
        /// <param name="password">Password to authenticate toward the tank.</param>
        /// <param name="host">Host to connect to.</param>
        /// <param name="port">Port to connect to.</param>
        public void ConnectToTank(bool useTcp, String password, String host, ushort port)
        {
            // Drops any previous connection first, which also notifies subscribers of a
            // disconnect.
            CloseConnection();

            WinGraphConnection.IConnectionInterface connInterface;
            if (useTcp)
            {
                connInterface = new WinGraphConnection.TCPConnection();
            }
            else
            {
                connInterface = new WinGraphConnection.SerialConnection();
            }
               
            // Installed before Open so the first REQUEST_OPEN result reaches the handshake.
            resultHandler = ConnectResultHandler;
            connection = new WinGraphConnection.Connection(connInterface);

            ProgressChangedEventHandler progressHandler = new ProgressChangedEventHandler(network_ProgressChanged);
            WinGraphConnection.ConnectionParam param = new WinGraphConnection.ConnectionParam();
            param.Host = host;
            param.Port = port;

            // Saved for ConnectResultHandler, which sends it after the version check.
            this.password = password;

            // If Open fails, the state is cleared at once and no progress window is shown.
            if (!connection.Open(param, progressHandler))
            {
                CloseConnection();
            }
            else
            {
                progressWindow = new NetworkProgress();
                progressWindow.Owner = Application.Current.MainWindow;
                // ShowDialog blocks this call until the handshake ends or fails and the window is
                // closed.
                progressWindow.ShowDialog();
            }
        }

        /// <summary>
        /// Checks whether a connection is present and not busy.
        /// </summary>
        /// <returns>True if the connection is active and waiting for its next command.</returns>
        private bool CheckConnection()
        {
            // An operation is in progress while resultHandler is set; both refusals show an error
            // rather than queueing the request.
            if (connection == null)
            {
                ErrorBox.Show(WinGraph.Properties.Resources.etNoConnection);
                return false;
            }

            if (resultHandler != null)
            {
                ErrorBox.Show(WinGraph.Properties.Resources.etConnectionBusy);
                return false;
            }

            return true;
        }
        /// <summary>
        /// Download a Firmware to the tank.
        /// </summary>
        /// <param name="filename">Binary file to be sent.</param>
        public void DownloadFile(String filename)
        {
            if (CheckConnection())
            {
                // The callback is installed before the request starts, so the first result finds
                // it; the call then blocks in the modal progress window.
                resultHandler = SendBinaryResultHandler;
                
                connection.Download(filename);

                progressWindow = new NetworkProgress();
                progressWindow.Owner = System.Windows.Application.Current.MainWindow;
                progressWindow.ShowDialog();
            }
        }

        /// <summary>
        /// Download parameters to the tank.
        /// </summary>
        /// <param name="parameters">Parameter list.</param>
        public void DownloadParameters(ref int[] parameters, ResultHanlder cb)
        {
            if (CheckConnection())
            {
                resultHandler = cb;
                // Passed on by ref, so the connection may replace the caller's array variable; the
                // callback runs for each result until it returns true.
                connection.SetParameters(ref parameters);
                progressWindow = new NetworkProgress();
                progressWindow.Owner = System.Windows.Application.Current.MainWindow;
                progressWindow.ShowDialog();
            }
        }

        public void LockFeature(byte feature, string code, ResultHanlder cb)
        {
            if (CheckConnection())
            {
                // Locking and unlocking a feature follow the same modal pattern, with the caller's
                // callback deciding when the operation ends.
                resultHandler = cb;
                connection.RequestFeatureLock(feature, code);
                progressWindow = new NetworkProgress();
                progressWindow.Owner = System.Windows.Application.Current.MainWindow;
                progressWindow.ShowDialog();
            }
        }

        public void UnlockFeature(byte feature, string code, ResultHanlder cb)
        {
            if (CheckConnection())
            {
                resultHandler = cb;
                connection.RequestFeatureUnlock(feature, code);
                progressWindow = new NetworkProgress();
                progressWindow.Owner = System.Windows.Application.Current.MainWindow;
                progressWindow.ShowDialog();
            }
        }

        /// <summary>
        /// Request the tank log.
        /// </summary>
        /// <param name="weeks">How many weeks back should be requested?</param>
        public void RequestTanklog(UInt32 weeks)
        {
            if (!CheckConnection())
                return;

            // Weeks are stored as days, e.g. 4 weeks gives 28, and the field is reused when
            // ConnectResultHandler requests further logs.
            this.days = weeks * 7;
            WinGraphConnection.TankInfo info = connection.GetTankInfo();
            // Writes the chosen path into the filename field through the out parameter; when this
            // returns false, no log is requested.
            if (TankDialog.GetSaveFileName(out filename, info.serialNumber, progressWindow))
            {
                // Log results go through the connect handler, whose REQUEST_LOGS case fetches the
                // next log before reporting connected and ending the operation.
                resultHandler = ConnectResultHandler;
                // Starts with log number 1.
                connection.RequestTankLog(days, Filename,1);

                progressWindow = new NetworkProgress();
                progressWindow.Owner = System.Windows.Application.Current.MainWindow;
                progressWindow.ShowDialog();
            }
        }

        /// <summary>
        /// Request the system log.
        /// </summary>
        /// <param name="timeLimitInDays">How many days back should be requested?</param>
        public void RequestSyslog(UInt32 timeLimitInDays, string filename, int logNumber, ResultHanlder cb)
        {
            if (CheckConnection())
            {
                // Unlike the tank log, the caller supplies the file name, log number and
                // completion callback.
                resultHandler = cb;
                connection.RequestSyslog(timeLimitInDays, filename, logNumber);
                progressWindow = new NetworkProgress();
                progressWindow.Owner = System.Windows.Application.Current.MainWindow;
                progressWindow.ShowDialog();
            }
        }

        /// <summary>
        /// Gets the bitflags.
        /// </summary>
        /// <returns>Returns 0 if not connected.</returns>
        public uint GetFeatures()
        {
            if (connection != null)
            {
                return connection.GetFeatures();
            }
            // 0 when not connected, so every feature bit reads as absent.
            return 0;
        }

        /// <summary>
        /// Get tank version.
        /// </summary>
        /// <returns>Empty string on error.</returns>
        public string GetVersion()
        {
            if (connection != null)
            {
                return connection.GetVersion();
            }
            // Empty when not connected; SettingsWindow then keeps the nominal parameter list and
            // shows an empty version.
            return "";
        }

        public string GetFeatureId()
        {
            if (connection != null)
            {
                return connection.GetTankInfo().featureId;
            }
            return "";
        }

        /// <summary>
        /// Disconnect and stop all communication.
        /// </summary>
        public void DisconnectTank()
        {
            CloseConnection();
        }

        public void AbortNetworkOperation()
        {
            if (connection != null)
            {
                // When Abort returns false, the connection is closed outright instead.
                if (!connection.Abort())
                {
                    CloseConnection();
                }
            }
        }

        public void GetConfigValues(out int[] configValues)
        {
            if (connection != null)
            {
                connection.GetParameters(out configValues);
            }
            else
            {
                // Null when not connected; SettingsWindow treats that as offline mode and uses a
                // zero-filled array.
                configValues = null;
            }
        }
    }
}
