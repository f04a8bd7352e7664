/*
 * Typed client for the JalneTro client service; each method forwards its call to the channel from
 * IPCServiceProxy. By default, construction makes sure the host is reachable: if a ping fails, it
 * goes through ClientHostLauncher.StartAndWaitForRunningHost, which can throw
 * HostNotAvailableException. Passing false skips this check. IsHostUpAndRunning relies on that,
 * because its own ping would otherwise lead back into starting the host.
 */
using System;
using JalneTro.Shared.Enum;
using JalneTro.Shared.DocumentFunction;
using JalneTro.Core.Interfaces;

namespace JalneTro.Core.IPC
{
    public class JalneTroClientServiceProxy : IPCServiceProxy<IJalneTroClientService>
    {
        /// <summary>
        /// Konstruktor für den ServiceClient des JalneTro Clients.
        /// </summary>
        /// <param name="clientServiceCallback">Der ClientServiceCallback vom aufrufenden Service.</param>
        public JalneTroClientServiceProxy(IJalneTroClientServiceCallback clientServiceCallback)
            : this(clientServiceCallback, true)
        {
        }

        /// <summary>
        /// Konstruktor für den ServiceClient des JalneTro Clients.
        /// </summary>
        /// <param name="clientServiceCallback">Der ClientServiceCallback vom aufrufenden Service.</param>
        /// <param name="waitTillHostIsRunning">Wird eine Verbindung zu dem Clienthost aufgebaut? True ist der default</param>
        public JalneTroClientServiceProxy(IJalneTroClientServiceCallback clientServiceCallback, bool waitTillHostIsRunning)
            : base(new System.ServiceModel.InstanceContext(clientServiceCallback))
        {
            // Returning early keeps the constructor free of any host lookup; the channel has
            // already been created by the base constructor.
            if (waitTillHostIsRunning == false)
                return;

            // IsHostUpAndRunning builds a separate non-waiting proxy and pings through it, so this
            // check opens one extra channel before any start sequence.
            if (ClientHostLauncher.IsHostUpAndRunning() == false)
                ClientHostLauncher.StartAndWaitForRunningHost();
        }

        public void OpenMainWindow()
        {
            Service.OpenMainWindow();
        }

        public bool Ping()
        {
            return Service.Ping();
        }

        public void GetSignaturePackage(Guid templateId)
        {
            Service.GetSignaturePackage(templateId);
        }

        public void SaveTemplateData(Guid templateId, BlobTypeEnum blobType, string contentType, System.IO.MemoryStream stream)
        {
            // ToArray copies the stream's entire content, whatever its current position, and sends
            // it as one byte array.
            Service.SaveTemplateData(templateId, blobType, contentType, stream.ToArray());
        }

        public byte[] GetTemplateData(Guid templateId, BlobTypeEnum blobType)
        {
            return Service.GetTemplateData(templateId, blobType);
        }

        public ProfileListChangeArgs GetProfiles()
        {
            return Service.GetProfileList(null);
        }

        public void CommandDelegate(IDocumentFunctionArgs args)
        {
            Service.CommandDelegate(args);
        }
    }
}
