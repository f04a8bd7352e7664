/*
 * Base for document actions. It holds the Word document, its application and the ribbon. Its
 * ScreenUpdating switch goes through the add-in singleton's Word application, skips writes that
 * change nothing, traces failures instead of throwing, and redraws the ribbon whenever updating is
 * turned back on.
 */
using System;
using System.Diagnostics;
using System.Diagnostics.CodeAnalysis;
using NetOffice.OfficeApi;
using NetOffice.OfficeApi.Enums;
using NetOffice.WordApi;
using NetOffice.WordApi.Enums;

namespace JalneTro.AddIn.Word.DocumentActions
{
    public abstract class BaseDocAction
    {
        protected readonly Document Document;
        protected readonly Application Application;
        protected readonly IRibbonUI RibbonUI;

        public BaseDocAction(Document document, IRibbonUI ribbonUI)
        {
            Document = document;
            Application = document.Application;
            RibbonUI = ribbonUI;
        }
        public bool ScreenUpdating
        {
            get => JalneTroWordAddIn.Singleton.WordApplication.ScreenUpdating;
            set
            {
                try
                {
                    if (JalneTroWordAddIn.Singleton.WordApplication.ScreenUpdating == value)
                    {
                        return;
                    }

                    JalneTroWordAddIn.Singleton.WordApplication.ScreenUpdating = value;
                }
                catch (Exception ex)
                {
                    Trace.TraceWarning("ScreenUpdating error: {0}", ex);
                }
                finally
                {
                    // This runs in finally, so every request to turn updating on invalidates the
                    // ribbon, even when the set was skipped as redundant or failed.
                    if (value)
                    {
                        RibbonUI.Invalidate();
                    }
                }
            }

        }
    }
}
