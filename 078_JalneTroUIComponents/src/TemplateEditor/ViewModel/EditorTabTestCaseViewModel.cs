using System;
using JalneTro.UI.Components.Infrastructure;

namespace JalneTro.UI.Components.TemplateEditor.ViewModel
{
    /// <summary>
    /// A test case of the template: the data a mock document is created with, for document
    /// functions of the kind T.
    /// </summary>
    public class EditorTabTestCaseViewModel<T> : ChangeViewModel where T : DocumentFunctionViewModel
    {
        public Guid Guid { get; set; }

        public string Name { get; set; }
    }

    /// <summary>
    /// A document function as the web client runs it.
    /// </summary>
    public class BrowserDocumentFunctionViewModel : DocumentFunctionViewModel
    {
    }
}
