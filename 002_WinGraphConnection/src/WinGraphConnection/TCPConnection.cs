/*
 * Opens a TCP connection to the tank and hands its network stream to StreamConnection for reading
 * and writing. IsOpen, Close and the count of waiting bytes go to the TcpClient.
 */
using System;
using System.IO;
using System.Net.Sockets;

namespace WinGraphConnection
{
    /// <summary>
    /// Link to the tank over TCP, to ConnectionParam.Host and Port.
    /// </summary>
    public class TCPConnection : StreamConnection
    {
        private TcpClient client;

        protected override Stream OpenStream(ConnectionParam param)
        {
            client = new TcpClient();
            // Connect blocks until the connection is made or throws; StreamConnection.Open catches
            // the exception.
            client.Connect(param.Host, param.Port);
            return client.GetStream();
        }

        public override Boolean IsOpen()
        {
            // Connected reflects the socket state as of the last operation, so a link the tank has
            // dropped can still report open until a read or write fails.
            return client != null && client.Client != null && client.Connected;
        }

        public override void Close()
        {
            if (client != null)
            {
                // Closing the client also disposes the network stream that StreamConnection reads
                // and writes.
                client.Close();
            }
        }

        public override Int32 GetAvailableData()
        {
            return IsOpen() ? client.Available : 0;
        }
    }
}
