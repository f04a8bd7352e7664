// Stand-in for JalneTro.PreviewHandlerHost: the process-wide manager of the loaded shell preview handlers.
// The stand-in loads none, so it has nothing to release.
using System;

namespace JalneTro.PreviewHandlerHost
{
    public sealed class PreviewHandlerManager : IDisposable
    {
        public static PreviewHandlerManager Singleton { get; } = new PreviewHandlerManager();

        public void Dispose()
        {
        }
    }
}
