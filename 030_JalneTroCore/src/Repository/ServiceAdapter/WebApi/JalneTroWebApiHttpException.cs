/*
 * Exception carrying the failed web API call's HTTP response for callers.
 */
using System;
using System.Net.Http;

namespace JalneTro.Core.Repository.ServiceAdapter.WebApi
{
    public class JalneTroWebApiHttpException : Exception
    {
        public HttpResponseMessage Response { get; internal set; }
    }
}
