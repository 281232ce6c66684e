using System;
using System.Collections.Generic;

using BestHTTP.Extensions;

namespace BestHTTP
{
    /// <summary>
    /// Helper class to parse the Keep-Alive header. See https://tools.ietf.org/id/draft-thomson-hybi-http-timeout-02.html for more information.
    /// </summary>
    internal sealed class KeepAliveHeader
    {
        /// <summary>
        /// How much time the server insist to keep this connection alive. After this amount, the server can close the connection.
        /// </summary>
        public TimeSpan TimeOut { get; private set; }

        /// <summary>
        /// The max. usage of the connection.
        /// </summary>
        public int MaxRequests { get; private set; }

        public void Parse(List<string> headerValues)
        {
            // Only the first header value is read, so the list must hold at least one entry.
            var hdr = new HeaderParser(headerValues[0]);

            HeaderValue hvTimeOut;
            // A missing or value-less Timeout leaves TimeOut unchanged. A non-numeric value gives
            // TimeSpan.MaxValue, and "Timeout=5" gives 5 seconds.
            if (hdr.TryGet("Timeout", out hvTimeOut) && hvTimeOut.HasValue)
            {
                int timeOutValue;
                if (int.TryParse(hvTimeOut.Value, out timeOutValue))
                    this.TimeOut = TimeSpan.FromSeconds(timeOutValue);
                else
                    this.TimeOut = TimeSpan.MaxValue;
            }

            HeaderValue hvMaxRequests;
            // Max follows the same rule: if absent it is unchanged, and if non-numeric it becomes
            // int.MaxValue.
            if (hdr.TryGet("Max", out hvMaxRequests) && hvMaxRequests.HasValue)
            {
                int maxRequestValue;
                if (int.TryParse(hvMaxRequests.Value, out maxRequestValue))
                    this.MaxRequests = maxRequestValue;
                else
                    this.MaxRequests = int.MaxValue;
            }
        }
    }
}
