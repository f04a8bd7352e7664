using System;
using System.Collections.Generic;
using System.Xml.Linq;
using System.Xml.Serialization;
using JalneTro.Shared.Document;
using JalneTro.Shared.Connect;

namespace JalneTro.Shared.DocumentFunction
{
    /// <summary>
    /// State passed to document functions for one document operation.
    /// </summary>
    public interface IDocumentFunctionArgs : ICxmlPartStorage
    {
        /// <summary>
        /// Gets or sets the template id.
        /// </summary>
        /// <value>The template id.</value>
        TemplateIds TemplateId { get; set; }

        /// <value>The document id.</value>
        Guid DocumentId { get; set; }

        /// <summary>
        /// Gets or sets the default metatempelate id.
        /// </summary>
        /// <value>The default metatempelate id.</value>
        Guid MetaTemplateId { get; set; }

        /// <summary>
        /// Gets or sets the LCID of the document.
        /// </summary>
        int DocumentLanguageId { get; set; }

        /// <summary>
        /// Gets or sets the LCID of the JalneTro document
        ///  for DocumentFunctions to determine which modules are available.
        /// </summary>
        int DefaultDocumentLcid { get; set; }

        /// <summary>
        /// Gets or sets the LCID of the User´s UI.
        /// </summary>
        int UILanguageId { get; set; }

        /// <summary>
        /// Gets or sets the IntPtr.ToInt32() value of the active window, if applicable.
        /// </summary>
        /// <value>The current window handle.</value>
        IntPtr WindowHandle { get; set; }

        /// <summary>
        /// Stored binary stream data of the document.
        /// </summary>
        /// <value>The stream.</value>
        byte[] DocumentData { get; set; }

        /// <summary>
        /// Gets or sets the commands that are executed in right order of the collection.
        /// </summary>
        /// <example>
        /// <code>
        /// <![CDATA[
        /// {
        ///     "build[print,printpreview]",
        ///     "update",
        ///     "clone[script,print]",
        ///     "save",
        ///     "saveas",
        ///     "new-from-saved",
        ///     "new"
        /// }
        /// ]]>
        /// </code>
        /// </example>
        string[] Commands { get; set; }

        /// <summary>
        /// Gets or sets a value indicating the sender.
        /// </summary>
        SenderType Sender { get; set; }

        /// <summary>
        /// Gets or sets the current user configuration.
        /// </summary>
        /// <value>The configuration.</value>
        Configuration Configuration { get; set; }

        /// <summary>
        /// Profile context given with the request.
        /// </summary>
        Profile Profile { get; set; }

        /// <summary>
        /// Additional static function runtime argument structure, which can be filled in by the host.
        /// </summary>
        XElement Arguments { get; set; }

        /// <summary>
        /// Additional global settings, which can be loaded in the document in function modules.
        /// </summary>
        /// <value>The settings.</value>
        IDictionary<string, string> Settings { get; set; }

        /// <summary>
        /// Gets or sets the name of the file of the current template.
        /// </summary>
        string FileName { get; set; }
        /// <summary>
        /// Tells whether the file has been saved.
        /// </summary>
        bool IsFileSaved { get; set; }

        /// <summary>
        /// Visibility state per shape name.
        /// </summary>
        Dictionary<string, bool> ShapeStates { get; set; }

        bool EmitDocumentContext { get; set; }

        bool ValidateSupportedLanguages { get; set; }
    }
}
