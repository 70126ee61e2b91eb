using System;

namespace WinGraphConnection
{
    /// <summary>
    /// The UserState of the progress report that ends a request.
    /// </summary>
    public class NetworkResult
    {
        /// <summary>The NetworkRequest code that finished.</summary>
        public Byte request;
        /// <summary>The tank refused the request.</summary>
        public Boolean nack;
        /// <summary>The link failed; Connection.GetError tells why.</summary>
        public Boolean error;
        public Boolean abort;
        public String warning = "";
        public String internalError = "";

        public NetworkResult(Byte request)
        {
            this.request = request;
        }
    }
}
