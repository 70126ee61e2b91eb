/*
 * Opens a serial port as the tank link and hands its BaseStream to StreamConnection, which does
 * all reads, writes and error capture. IsOpen, Close and the byte count go to the SerialPort
 * itself.
 */
using System;
using System.IO;
using System.IO.Ports;

namespace WinGraphConnection
{
    /// <summary>
    /// Link to the tank over a serial port; ConnectionParam.Host is the port name (e.g. COM1).
    /// </summary>
    public class SerialConnection : StreamConnection
    {
        private const Int32 baudRate = 115200;
        private SerialPort port;

        protected override Stream OpenStream(ConnectionParam param)
        {
            // The line runs at 115200 baud, no parity, 8 data bits and 1 stop bit; the tank end
            // must use the same settings.
            port = new SerialPort(param.Host, baudRate, Parity.None, 8, StopBits.One);
            port.Open();
            return port.BaseStream;
        }

        public override Boolean IsOpen()
        {
            return port != null && port.IsOpen;
        }

        public override void Close()
        {
            if (IsOpen())
            {
                port.Close();
            }
        }

        public override Int32 GetAvailableData()
        {
            // A closed or never-opened port reports 0 bytes instead of throwing.
            return IsOpen() ? port.BytesToRead : 0;
        }
    }
}
