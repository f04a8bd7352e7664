using System.Net.Http;

namespace JalneTro.Core.Network
{
    /// <summary>
    /// One HttpClient for the whole process, sending the Windows credentials; HttpClient is meant
    /// to be reused rather than created per request.
    /// </summary>
    public static class SingleHttpClient
    {
        public static HttpClient HttpClient { get; } = new HttpClient(new HttpClientHandler { UseDefaultCredentials = true });
    }
}
