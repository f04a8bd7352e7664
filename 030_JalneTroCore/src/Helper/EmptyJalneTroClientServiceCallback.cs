using System.Collections.Generic;
using JalneTro.Core.Interfaces;

namespace JalneTro.Core.Helper
{
    /// <summary>
    /// Callback for proxies that only make plain request-reply calls and expect no answer through
    /// the callback channel; every answer is dropped.
    /// </summary>
    public class EmptyJalneTroClientServiceCallback : IJalneTroClientServiceCallback
    {
        public void OnCustomDocumentXmlPartChanged(string[] cxmlParts, string[] commands, IDictionary<string, string> settings, bool cancel)
        {
        }

        public void OnGenerateDocument(string outputXml, string themePath, bool cancel)
        {
        }

        public void OnGetSignaturePackage(byte[] data)
        {
        }
    }
}
