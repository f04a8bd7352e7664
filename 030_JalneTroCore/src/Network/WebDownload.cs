using System;
using System.Net;

namespace JalneTro.Core.Network
{
    /// <summary>
    /// A WebClient whose requests time out after the given milliseconds.
    /// </summary>
    public class WebDownload : WebClient
    {
        private readonly int timeout;

        public WebDownload(int timeout)
        {
            this.timeout = timeout;
        }

        protected override WebRequest GetWebRequest(Uri address)
        {
            var request = base.GetWebRequest(address);
            if (request != null)
            {
                request.Timeout = timeout;
            }

            return request;
        }
    }
}
