using System;
using System.Collections.Generic;
using System.Xml.Linq;
using System.Xml.Serialization;
using JalneTro;
using JalneTro.Shared.Document.Pipeline;

namespace JalneTro.Shared.Connect
{
    /// <summary>
    /// Argument block of the request; the Version default means a request without Version asks for
    /// the published document.
    /// </summary>
    [Serializable]
    public class Arguments
    {
        // GUID for the template. Required for new document, can be omitted for open saved documents
        
        public Guid? TemplateId { get; set; }

        // Indicator for editing a template (only valid for a new document)
        
        public bool Editor { get; set; }

        // Indicator for creating a draft or get a published host document.
        
        public string Version { get; set; } = CreationMode.Published.ToString();

        // Filter used for template select.

        [XmlArray("TemplateFilter") ]
        [XmlArrayItem("Tag")]
        public List<string> TemplateTagFilter { get; set; }

        // Use a specific language (only for New Document)
        
        public int? LanguageLcid { get; set; }

        // Is only used on saving a document, not otherwise
        
        public string DocumentLocation { get; set; }

        // Indicator for force the selection window to be non minimize
        
        public bool ForceWindowOnTop { get; set; }

        // Indicator for force treat warnings as errors
        
        public bool TreatWarningsAsErrors { get; set; }

        // ProfileId for createing the profile context
        
        public string ProfileId { get; set; }

        // Fill context with current user and specific OrganizationId of profile
        
        public Profile Profile { get; set; }
    }

    /// <summary>
    /// One function entry in the request, written as a Function element with name and id
    /// attributes.
    /// </summary>
    public class DocumentFunction
    {
        public DocumentFunction()
        {
            // Settings starts empty so a Function element without values still yields a usable
            // list.
            Settings = new List<SettingValue>();
        }

        [XmlAttribute(AttributeName = "name")]
        public string Name { get; set; }

        [XmlAttribute(AttributeName = "id")]
        public Guid Id { get; set; }

        [XmlArrayItem("Value")]
        public List<SettingValue> Settings { get; set; }

        /// <summary>
        /// Catches any child element not matched by the other members, so host-specific argument
        /// XML passes through unparsed.
        /// </summary>
        [XmlAnyElement]
        public XElement Arguments { get; set; }
    }

    [Serializable]
    public class JalneTroConnect
    {
        /// <summary>
        /// All collections are created up front so an empty request serializes and deserializes
        /// without null members.
        /// </summary>
        public JalneTroConnect()
        {
            Arguments = new Arguments();
            Commands = new List<Command>();
            DocumentFunctions = new List<DocumentFunction>();
        }


        public Arguments Arguments { get; set; }

        /// <summary>
        /// Element name selects the command type: OnSuccess, OnError, OnCancel and OnExit become
        /// filter commands, Command a plain one. Each filter type must be listed here or
        /// XmlSerializer rejects it.
        /// </summary>
        [XmlArrayItem("OnSuccess", Type = typeof(OnSuccessCommandFilter))]
        [XmlArrayItem("OnError", Type = typeof(OnErrorCommandFilter))]
        [XmlArrayItem("OnCancel", Type = typeof(OnCancelCommandFilter))]
        [XmlArrayItem("OnExit", Type = typeof(OnExitCommandFilter))]
        [XmlArrayItem("Command", Type = typeof(Command))]
        
        public List<Command> Commands { get; set; }

        /// <summary>
        /// Functions appear as repeated Function elements directly under the root, with no wrapping
        /// list element.
        /// </summary>
        [XmlElement("Function" )]
        
        public List<DocumentFunction> DocumentFunctions { get; set; }
    }
}
