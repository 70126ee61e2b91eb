using System;

namespace WinGraphConnection
{
    /// <summary>
    /// The link to the tank. Failures are not thrown: the call returns false (or 0 bytes) and
    /// GetError tells why.
    /// </summary>
    public interface IConnectionInterface
    {
        Boolean Open(ConnectionParam param);
        Boolean IsOpen();
        void Close();
        Int32 GetAvailableData();
        Boolean Write(Byte[] buffer, Int32 count);
        /// <summary>
        /// Blocks until at least one byte arrives; returns 0 when the link failed or timed out.
        /// </summary>
        Int32 Read(Byte[] buffer, Int32 offset, Int32 count);
        String GetError();
    }
}
