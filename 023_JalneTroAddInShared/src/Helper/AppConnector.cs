using System;
using System.Collections.Generic;
using System.Windows.Threading;
using JalneTro.AddIn.Shared.RibbonFactory;
using JalneTro.Core.Interfaces;
using JalneTro.Shared.Document;
using NetOffice.WordApi;

namespace JalneTro.AddIn.Shared.Helper
{
    /// <summary>
    /// Base of every document wrapper: answers the client program's callbacks and tells the
    /// snippet, binding and subdocument parts which document, range and window they work on.
    /// </summary>
    public abstract class AppConnector : IJalneTroClientServiceCallback
    {
        #region IJalneTroClientServiceCallback

        public virtual void OnCustomDocumentXmlPartChanged(string[] cxmlParts, string[] commands, IDictionary<string, string> settings, bool cancel)
        {
        }

        public virtual void OnGenerateDocument(string outputXml, string themePath, bool cancel)
        {
        }

        public virtual void OnGetSignaturePackage(byte[] data)
        {
        }

        #endregion

        public virtual Dispatcher GetUiDispatcher()
        {
            return Dispatcher.CurrentDispatcher;
        }

        public virtual SenderType GetApplicationType()
        {
            return default(SenderType);
        }

        public virtual bool GetDesignMode()
        {
            return false;
        }

        public virtual Range GetRange()
        {
            return null;
        }

        public virtual int GetLcid()
        {
            return System.Threading.Thread.CurrentThread.CurrentCulture.LCID;
        }

        public virtual nint GetActiveOfficeWindow()
        {
            return IntPtr.Zero;
        }

        public virtual Binding.Document GetActiveDocument()
        {
            return null;
        }

        public virtual void UpdateImages()
        {
        }

        public virtual void UpdatePanes()
        {
        }

        public virtual void OnProfileListChanged(ProfileListChangeArgs profileListChangeArgs)
        {
        }

        /// <summary>
        /// Whether the application redraws the document; without a document it stays on.
        /// </summary>
        public virtual bool ScreenUpdating
        {
            get => GetActiveDocument()?.WordDocument.Application.ScreenUpdating ?? true;
            set
            {
                var document = GetActiveDocument();
                if (document != null)
                {
                    document.WordDocument.Application.ScreenUpdating = value;
                }
            }
        }

        /// <summary>
        /// True where the item takes plain text only, e.g. a plain-text mail.
        /// </summary>
        public virtual bool IsPlainTextContentRequired()
        {
            return false;
        }

        public virtual object GetSelectedLanguage(RibbonFactoryActionArgs arg)
        {
            return null;
        }
    }
}
