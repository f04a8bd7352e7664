// Part of the stand-in servers under stubs/ (linked into each): the HttpListener loop they share, which hands every
// request to the server's own answer.
using System;
using System.Net;

namespace Stubs
{
    internal sealed class HttpServer : IDisposable
    {
        private readonly HttpListener listener = new HttpListener();
        private readonly Action<HttpListenerContext> answer;

        /// <summary>Starts answering at the given http prefix.</summary>
        public HttpServer(string prefix, Action<HttpListenerContext> answer, AuthenticationSchemes authentication = AuthenticationSchemes.Anonymous)
        {
            this.answer = answer;
            listener.AuthenticationSchemes = authentication;
            listener.Prefixes.Add(prefix);
            listener.Start();
            listener.BeginGetContext(OnRequest, null);
        }

        public void Dispose() => listener.Close();

        private void OnRequest(IAsyncResult result)
        {
            HttpListenerContext context;
            try
            {
                context = listener.EndGetContext(result);
                listener.BeginGetContext(OnRequest, null);
            }
            catch (Exception) when (!listener.IsListening)
            {
                return;
            }

            answer(context);
        }
    }
}
