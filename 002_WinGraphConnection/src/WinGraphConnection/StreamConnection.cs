/*
 * Puts the IConnectionInterface rule that failures become return values on top of a Stream. Open
 * gets the stream from the subclass's OpenStream, and each later Write and Read uses it. Each
 * caught exception is stored as a message for GetError, and Open must succeed before Write or Read
 * are called.
 */
using System;
using System.IO;

namespace WinGraphConnection
{
    /// <summary>
    /// Reading and writing shared by the links that carry the tank's bytes on a Stream.
    /// </summary>
    public abstract class StreamConnection : IConnectionInterface
    {
        protected Stream stream;
        protected String error = "";

        /// <summary>
        /// Opens the link and gives the stream its bytes travel on.
        /// </summary>
        protected abstract Stream OpenStream(ConnectionParam param);
        public abstract Boolean IsOpen();
        public abstract void Close();
        public abstract Int32 GetAvailableData();

        public Boolean Open(ConnectionParam param)
        {
            try
            {
                stream = OpenStream(param);
                // A read that gets no byte within 30 seconds throws; the catch in Read turns that
                // into 0, which Protocol treats as a failed link.
                stream.ReadTimeout = 30000;
                return true;
            }
            catch (Exception e)
            {
                // Exceptions from OpenStream, such as an unknown port or a refused connection, end
                // up as this message, and Open returns false.
                error = e.Message;
                return false;
            }
        }

        public Boolean Write(Byte[] buffer, Int32 count)
        {
            try
            {
                stream.Write(buffer, 0, count);
                return true;
            }
            catch (Exception e)
            {
                error = e.Message;
                return false;
            }
        }

        public Int32 Read(Byte[] buffer, Int32 offset, Int32 count)
        {
            try
            {
                Int32 n = stream.Read(buffer, offset, count);
                // A 0 from the stream means the other end closed it. The message is set so
                // GetError explains the 0 that the caller receives.
                if (n == 0)
                {
                    error = "The tank closed the connection.";
                }
                return n;
            }
            catch (Exception e)
            {
                error = e.Message;
                return 0;
            }
        }

        /// <summary>
        /// Gives the message of the last failure; it is not cleared by a later success.
        /// </summary>
        public String GetError()
        {
            return error;
        }
    }
}
