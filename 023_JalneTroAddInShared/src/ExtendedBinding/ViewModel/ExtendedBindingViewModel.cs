using System;
using System.Diagnostics;
using JalneTro.Shared.Document;
using JalneTro.UI.Components.Infrastructure;

namespace JalneTro.AddIn.Shared.ExtendedBinding.ViewModel
{
    /// <summary>
    /// The extended bindings of the document being designed, read from and written back to its
    /// extended binding part.
    /// </summary>
    public class ExtendedBindingViewModel : BaseViewModel
    {
        private readonly ExtendedBindingController controller;
        private JalneTroExtendedBindingPart part;

        public ExtendedBindingViewModel(ExtendedBindingController controller)
        {
            this.controller = controller;
            part = controller.Application.GetActiveDocument()?.GetJalneTroCustomXmlPart<JalneTroExtendedBindingPart>()
                   ?? new JalneTroExtendedBindingPart();
        }

        public JalneTroExtendedBindingPart Part
        {
            get { return part; }
            set { RaisePropertyChanged(ref part, value); }
        }

        /// <summary>
        /// Writes the part into the document, unless the document is a saved one: its bindings are
        /// only designed while the template is edited. False when the part could not be stored.
        /// </summary>
        public bool SavePart(bool isSavedDocument)
        {
            if (isSavedDocument)
            {
                return true;
            }

            try
            {
                controller.Application.GetActiveDocument().SetJalneTroDocumentPart(part);
                return true;
            }
            catch (Exception ex)
            {
                Trace.TraceError("Storing the extended binding part failed: {0}", ex);
                return false;
            }
        }
    }
}
