/*
 * Drives Connection over TCPConnection against a TankStandIn listening on a loopback port, with
 * one test per request kind. Requests run asynchronously. The Progress handler queues each
 * NetworkResult as it arrives, and Next takes them out in order, checking the request code and
 * that there was no internal error. Most tests first run Login, which opens the link, checks the
 * version and sends the password, so later requests run on a logged-in link. Dispose closes the
 * connection and stops the listener after each test.
 */
using System;
using System.Collections.Concurrent;
using System.ComponentModel;
using System.IO;
using System.Linq;
using TankController;
using WinGraphConnection;
using Xunit;

namespace WinGraph.Tests
{
    /// <summary>
    /// Connection and Protocol against the tank-controller stand-in on a loopback port.
    /// </summary>
    public class ConnectionTests : IDisposable
    {
        /// <summary>
        /// The folder next to the test binaries, passed to TankStandIn.
        /// </summary>
        private static readonly String DataDir = Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "data");
        /// <summary>
        /// xUnit makes a new instance for each test, so each test gets its own tank with a fixed
        /// UTC start time that the clock and log checks compare against.
        /// </summary>
        private readonly TankStandIn tank = new TankStandIn(DataDir, new DateTime(2026, 1, 2, 3, 4, 5, DateTimeKind.Utc));
        private readonly Int32 port;
        private readonly BlockingCollection<NetworkResult> results = new BlockingCollection<NetworkResult>();
        private Connection connection;

        public ConnectionTests()
        {
            // Port 0 lets the OS pick a free port, and Listen returns the one it chose for the
            // connections below.
            port = tank.Listen(0);
        }

        public void Dispose()
        {
            if (connection != null)
            {
                connection.Close();
            }
            tank.Stop();
        }

        private void Progress(object sender, ProgressChangedEventArgs e)
        {
            // Progress events whose UserState is not a NetworkResult are ignored.
            NetworkResult result = e.UserState as NetworkResult;
            if (result != null)
            {
                results.Add(result);
            }
        }

        private NetworkResult Next(Byte request)
        {
            NetworkResult result;
            // Waits up to 20 seconds, so a lost answer fails the test and names the request
            // instead of hanging.
            Assert.True(results.TryTake(out result, 20000), "no result for request " + request);
            Assert.Equal(request, result.request);
            Assert.Equal("", result.internalError);
            return result;
        }

        private void Open(String host = "127.0.0.1")
        {
            connection = new Connection(new TCPConnection());
            // The outcome of the open itself is checked separately, through the REQUEST_OPEN
            // result that Next takes.
            Assert.True(connection.Open(new ConnectionParam { Host = host, Port = (UInt16)port }, Progress));
            Assert.False(Next(NetworkRequest.REQUEST_OPEN).error);
        }

        /// <summary>
        /// The connect sequence of TankConnection.ConnectResultHandler.
        /// </summary>
        private void Login()
        {
            Open();
            connection.RequestVersionCheck();
            Assert.False(Next(NetworkRequest.REQUEST_VERSION_CHECK).nack);
            // TankStandIn accepts this password. WrongPasswordIsRefused shows that another one
            // gets a nack.
            Assert.True(connection.Connect("tank"));
            Assert.False(Next(NetworkRequest.REQUEST_CONNECT).nack);
        }

        [Fact]
        public void ConnectSequenceReadsVersionInfoClockAndParameters()
        {
            Login();
            Assert.StartsWith("ValsavikVS version 1.0.3", connection.GetVersion());
            connection.RequestTankInfo();
            Next(NetworkRequest.REQUEST_INFO);
            TankInfo info = connection.GetTankInfo();
            Assert.Equal("SN-000123", info.serialNumber);
            Assert.Equal("WM-4711", info.winMasterCode);
            Assert.Equal("FID-0042", info.featureId);
            // 1767323045 is the start time given to TankStandIn in Unix seconds. The range allows
            // a minute of clock run during the test.
            Assert.InRange(info.unixDateTime, 1767323045u, 1767323045u + 60);
            Assert.Equal(0u, connection.GetFeatures());

            // Seconds since 1970 in UTC, the same scale as unixDateTime, so after the sync the
            // tank clock must read within a minute of this value.
            UInt32 now = (UInt32)(DateTime.UtcNow - new DateTime(1970, 1, 1, 0, 0, 0, DateTimeKind.Utc)).TotalSeconds;
            connection.RequestTimeSync(now);
            Next(NetworkRequest.REQUEST_TIME_SYNC);
            connection.RequestTankInfo();
            Next(NetworkRequest.REQUEST_INFO);
            Assert.InRange(connection.GetTankInfo().unixDateTime, now, now + 60);

            connection.RequestParameters();
            Next(NetworkRequest.REQUEST_GET_PARAMS);
            Int32[] parameters;
            connection.GetParameters(out parameters);
            // Index 99 holds the same raw value that the IP row in ConfigurationTests shows as
            // 10.10.40.113.
            Assert.Equal(174, parameters.Length);
            Assert.Equal(168437873, parameters[99]);
            Assert.Equal(-1, parameters[172]);
        }

        [Fact]
        public void WrongPasswordIsRefused()
        {
            Open();
            connection.Connect("wrong");
            Assert.True(Next(NetworkRequest.REQUEST_CONNECT).nack);
        }

        [Fact]
        public void UnreachableHostGivesAnErrorWithItsReason()
        {
            // The listener is stopped first, so the connect fails. The failure arrives as an error
            // result, and GetError gives the reason.
            tank.Stop();
            connection = new Connection(new TCPConnection());
            connection.Open(new ConnectionParam { Host = "127.0.0.1", Port = (UInt16)port }, Progress);
            Assert.True(Next(NetworkRequest.REQUEST_OPEN).error);
            Assert.NotEqual("", connection.GetError());
        }

        [Fact]
        public void TankLogIsSavedAsATankFile()
        {
            Login();
            connection.RequestTankInfo();
            // Info and parameters are fetched before the log, and the saved tank carries the
            // serial number, feature id and parameters checked below.
            Next(NetworkRequest.REQUEST_INFO);
            connection.RequestParameters();
            Next(NetworkRequest.REQUEST_GET_PARAMS);
            String file = Path.GetTempFileName();
            // Only a free path is needed. Deleting it makes the File.Exists check after the first
            // request meaningful.
            File.Delete(file);

            // With 1 as the last argument, the request ends with GetLogCount at 1 and no file
            // written. Repeated with GetLogCount() + 1, the count reaches 2 and the tank file is
            // written.
            Assert.True(connection.RequestTankLog(0, file, 1));
            Next(NetworkRequest.REQUEST_LOGS);
            Assert.Equal(1, connection.GetLogCount());
            Assert.False(File.Exists(file));
            connection.RequestTankLog(0, file, connection.GetLogCount() + 1);
            Next(NetworkRequest.REQUEST_LOGS);
            Assert.Equal(2, connection.GetLogCount());

            Tank saved = Tank.LoadTank(file);
            File.Delete(file);
            Assert.Equal(145, saved.DishwashLog.Count);
            Assert.Equal(7, saved.EventLog.Count);
            Assert.Equal("SN-000123", saved.SerialNumber);
            Assert.Equal("FID-0042", saved.FeatureId);
            Assert.Equal(174, saved.Parameters.Length);
            // The sample state log ends at the stand-in's start time.
            Assert.Equal(new DateTime(2026, 1, 2, 3, 4, 5, DateTimeKind.Utc), saved.LastDate.ToUniversalTime());
            // The first row in state 11 is the analyse point, and the test reads its temperature
            // and conductivity.
            DishwashLogEntry analysePoint = saved.DishwashLog.First(e => e.State == 11);
            Assert.Equal(55.0, analysePoint.Temperature);
            Assert.Equal(12.5, analysePoint.Conductivity);
            Assert.Equal(0x8B, saved.EventLog[1].Payload);
        }

        [Fact]
        public void SystemLogIsWrittenAsTextAndLimitedByDays()
        {
            Login();
            String file = Path.GetTempFileName();
            // With 0 as the middle argument all five lines are written. With 1 the same log is cut
            // to the four lines of the last day.
            connection.RequestSyslog(0, file, 2);
            Next(NetworkRequest.REQUEST_LOGS);
            String[] all = File.ReadAllLines(file);
            connection.RequestSyslog(1, file, 2);
            Next(NetworkRequest.REQUEST_LOGS);
            String[] lastDay = File.ReadAllLines(file);
            File.Delete(file);
            Assert.Equal(5, all.Length);
            Assert.EndsWith("system: start, firmware 1.0.3", all[0]);
            Assert.Equal(4, lastDay.Length);
        }

        [Fact]
        public void SetParametersAnswersWithWhatTheTankHolds()
        {
            Login();
            Int32[] parameters = { 5, -7, 300000 };
            connection.SetParameters(ref parameters);
            // The local array is changed right after the call, yet the tank answers with the
            // values as passed: 5, not 99.
            parameters[0] = 99;
            Next(NetworkRequest.REQUEST_SET_PARAMS);
            Int32[] held;
            connection.GetParameters(out held);
            Assert.Equal(new[] { 5, -7, 300000 }, held);
        }

        [Fact]
        public void FirmwareImageIsSentInPiecesAndAcknowledged()
        {
            Login();
            String file = Path.GetTempFileName();
            // A 3000-byte image with a repeating 0 to 255 pattern. The whole download reports one
            // REQUEST_DOWNLOAD result, with no nack when the tank accepts it.
            File.WriteAllBytes(file, Enumerable.Range(0, 3000).Select(i => (Byte)i).ToArray());
            connection.Download(file);
            Assert.False(Next(NetworkRequest.REQUEST_DOWNLOAD).nack);
            File.Delete(file);
        }

        [Fact]
        public void FeatureCodesAreRefused()
        {
            Login();
            connection.RequestFeatureUnlock(2, "1234-5678");
            Assert.True(Next(NetworkRequest.REQUEST_FEATURE).nack);
            connection.RequestFeatureLock(2, "1234-5678");
            Assert.True(Next(NetworkRequest.REQUEST_LOCK_FEATURE).nack);
            // After both refusals the feature mask is still 0.
            Assert.Equal(0u, connection.GetFeatures());
        }
    }
}
