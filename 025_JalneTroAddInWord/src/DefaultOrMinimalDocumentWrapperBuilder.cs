/*
 * Chooses the wrapper for a Word document: the full DefaultDocumentAction when the supplied check
 * accepts the document, otherwise MinimalDocumentAction. For a minimal wrapper, when the
 * ReadTemplateIdFromDocumentProperty setting is on, the check is re-run on a timer. Once the check
 * passes, a full wrapper replaces the minimal one through the view provider. The chosen wrapper
 * has OpenDocument called before it is returned.
 */
using System;
using System.Linq;
using System.Windows;
using System.Windows.Threading;
using NetOffice.WordApi;
using NetOffice.WordApi.Events;
using JalneTro.AddIn.Shared;
using JalneTro.AddIn.Shared.Binding;
using JalneTro.AddIn.Shared.Settings;
using JalneTro.AddIn.Shared.Word;
using JalneTro.Core;
using JalneTro.Core.Settings;
using Document = NetOffice.WordApi.Document;
using Window = NetOffice.WordApi.Window;

namespace JalneTro.AddIn.Word
{
    public static class DefaultOrMinimalDocumentWrapperBuilder
    {
        #region IDocumentWrapper Factory
        public static IDocumentWrapper Get(Document doc, Window view, Func<Document, bool> isJalneTroDocumentCheck)
        {
            IDocumentWrapper wrapper;

            if (isJalneTroDocumentCheck(doc))
            {
                wrapper = new DefaultDocumentAction(doc, view);
            }
            else
            {
                wrapper = new MinimalDocumentAction(doc, view);

                if (JalneTroSettingsProvider<JalneTroSettings>.Settings.ReadTemplateIdFromDocumentProperty)
                {
                    // With 30 ticks at 150 ms each, the check is retried for about 4.5 seconds
                    // before the timer gives up.
                    var maxRetriesToReadId = 30;
                    var dispatcherTimer = new DispatcherTimer { Interval = TimeSpan.FromMilliseconds(150) };

                    System.Diagnostics.Trace.TraceInformation("Trying to get JalneTro-TemplateId from document properties");

                    // The handler captures the minimal wrapper, which is the one disposed. The
                    // recursive Get runs the check again, so it builds, opens and returns the full
                    // wrapper.
                    dispatcherTimer.Tick += (sender, args) =>
                    {
                        maxRetriesToReadId--;
                        if (isJalneTroDocumentCheck(doc))
                        {
                            // The timer is stopped before swapping wrappers so that the upgrade
                            // happens only once. The minimal wrapper is disposed so its panes are
                            // released before a full wrapper is built for the same document,
                            // which then takes the minimal one's place in the view provider.
                            dispatcherTimer.Stop();
                            wrapper.Dispose();
                            JalneTroWordAddIn.WordViewProvider.ReplaceWrapper(doc, Get(doc, view, isJalneTroDocumentCheck));
                        }

                        // This counter check also runs on the tick that succeeded, where the timer
                        // has already been stopped.
                        if (maxRetriesToReadId <= 0)
                        {
                            dispatcherTimer.Stop();
                        }
                    };
                    dispatcherTimer.Start();
                }
            }

            // OpenDocument is called for both kinds of wrapper, and the minimal one's is empty.
            wrapper.OpenDocument();
            return wrapper;
        }
        #endregion

    }
}
