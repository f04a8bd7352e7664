/*
 * Wraps a PowerPoint presentation in the shared binding type and offers virtual hooks for open,
 * before-save, before-close, close and final close. Dispose forwards to Destruct. By default,
 * opening invalidates the ribbon, and every other hook does nothing.
 */
using NetOffice.PowerPointApi;
using JalneTro.AddIn.Shared.Helper;

namespace JalneTro.AddIn.PowerPoint
{
    public class PresentationWrapper : AppConnector
    {
        /// <summary>
        /// Set only in the constructor.
        /// </summary>
        public Shared.Binding.Presentation Presentation { get; private set; }

        public PresentationWrapper(Presentation presentation)
        {
            Presentation = new Shared.Binding.Presentation(presentation);
        }

        public virtual void Destruct()
        {
            
        }

        public void Dispose()
        {
            // Sends disposal to the overridable Destruct so that subclass cleanup runs.
            Destruct();
        }

        public virtual void PresentationOpen()
        {
            // Invalidating makes the ribbon evaluate its callbacks again for the newly opened
            // presentation.
            DrabeVanAddIn.Singleton.Ribbon.Invalidate();
        }

        public virtual void PresentationBeforeSave(ref bool cancel)
        {
            
        }

        public virtual void PresentationBeforeClose(ref bool cancel)
        {
            
        }



        public virtual void PresentationClose()
        {
            
        }

        public virtual void PresentationCloseFinal()
        {
            
        }
    }
}
