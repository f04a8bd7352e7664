/*
 * A one-way WPF value converter that turns a ContactList into a CustomContentSection. It
 * serializes the contacts, together with per-instance salutation and greeting value lists, to XML,
 * runs that XML through a stylesheet compiled once in the static constructor, and parses the
 * result back into an object. The file also declares XML-serializable classes for a contact
 * mapping configuration: a root holding an item XPath, namespace entries and a list of
 * ContactElement entries.
 */
using System;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Linq;
using System.Windows.Data;
using System.Xml;
using System.Xml.Linq;
using System.Xml.Serialization;
using System.Xml.XPath;
using System.Xml.Xsl;
using System.Xml.Schema;
using JalneTro.Shared.Contact;
using JalneTro.Shared.Document;
using JalneTro.Shared.DocumentFunction;
using JalneTro.Shared.Helper;
using JalneTro.Shared.Stylesheet;

namespace JalneTro.Shared.Converter
{
    public class ContactListToCustomXmlPartConverter : IValueConverter
    {
        static readonly XslCompiledTransform transformer;

        static ContactListToCustomXmlPartConverter()
        {
            transformer = new XslCompiledTransform();
            transformer.Load(XmlReader.Create(ContentInStylesheetLoader.GetStreamFor("JalneTroContactListToCustomXmlPart.xsl")));
        }

        /// <summary>
        /// Each instance has its own options. The three lists start empty and are filled only by
        /// the constructor.
        /// </summary>
        private readonly GlobalViewOptions globalViewOptions = new GlobalViewOptions()
        {
            ValueList = new ValueList()
            {
                Salutation = new List<Value>(),
                SalutationShort = new List<Value>(),
                Greeting = new List<Value>()
            }
        };

        /// <summary>
        /// A null config falls back to the named resource file. The names cross over:
        /// salutationArrayConfig fills SalutationShort, and letterSalutationArrayConfig fills
        /// Salutation.
        /// </summary>
        public ContactListToCustomXmlPartConverter(XElement salutationArrayConfig = null,
            XElement letterSalutationArrayConfig = null, XElement greetingFormulaArrayConfig = null)
        {
            var salutations = salutationArrayConfig == null
                ? CreateResources.Get<Salutation>(CreateResources.FileName.Salutation)
                : CreateResources.Get<Salutation>(salutationArrayConfig);
            salutations.ToList().ForEach(x => globalViewOptions.ValueList.SalutationShort.Add(new Value{Content = x.DisplayName}));

            var letterSalutations = letterSalutationArrayConfig == null
                ? CreateResources.Get<Salutation>(CreateResources.FileName.LetterSalutation)
                : CreateResources.Get<Salutation>(letterSalutationArrayConfig);
            letterSalutations.ToList().ForEach(x => globalViewOptions.ValueList.Salutation.Add(new Value { Content = x.DisplayName }));

            var greetingFormulars = greetingFormulaArrayConfig == null
                ? CreateResources.Get<GreetingFormula>(CreateResources.FileName.GreetingFormula)
                : CreateResources.Get<GreetingFormula>(greetingFormulaArrayConfig);
            greetingFormulars.ToList().ForEach(x => globalViewOptions.ValueList.Greeting.Add(new Value { Content = x.DisplayName }));
        }

        /// <summary>
        /// Any value that is not a ContactList, including null, gives string.Empty rather than a
        /// CustomContentSection, so callers get two different result types.
        /// </summary>
        public object Convert(object value, Type targetType, object parameter, CultureInfo culture)
        {
            if (!(value is ContactList resultContacts))
	        {
		        return string.Empty;
	        }

	        var converterParameter = new ConvertParameterContacts
	        {
		        ContactItems = resultContacts.ContactItems,
		        GlobalViewOptions = globalViewOptions
	        };
            var arguments = new XsltArgumentList();
            // The parameter is used only when it is a key/value collection. Anything else means
            // the stylesheet runs with no parameters.
            if (!(parameter is ICollection<KeyValuePair<string, object>> parameters)) { }
            else
            {
                parameters.ToList().ForEach(x => arguments.AddParam(x.Key, string.Empty, x.Value));
            }

            Stream input = new MemoryStream();
            XmlHelper.Serialize(input, converterParameter);
            // Rewinds the stream after serializing; without this the reader would start at the end
            // and read nothing.
            input.Position = 0;
            var contactReader = XmlReader.Create(input);

            var enhancedListBuilder = new StringWriter();
            transformer.Transform(contactReader, arguments, enhancedListBuilder);

            // The XSLT output text is deserialized into the CustomContentSection that the binding
            // receives.
            return enhancedListBuilder.ToString().DeserializeNotStrict<CustomContentSection>();
        }

        /// <summary>
        /// Conversion works in one direction only, so a TwoWay binding fails when it writes back.
        /// </summary>
        public object ConvertBack(object value, Type targetType, object parameter, CultureInfo culture)
        {
	        throw new NotSupportedException();
        }
    }

    [Serializable]
    public class ContactElement
    {
        /// <summary>
        /// Only this constructor sets IsText explicitly. The other constructor leaves it at its
        /// default of false, and Path at null.
        /// </summary>
        public ContactElement()
        {
            IsText = false;
        }

        public ContactElement(string id, string displayName)
        {
            this.Id = id;
            this.DisplayText = displayName;
        }

        [XmlAttribute("id")]
        public string Id { get; set; }

        [XmlAttribute("isText")]
        public bool IsText { get; set; }

        [XmlAttribute("isExtendedField")]
        public bool IsExtendedField { get; set; }

        [XmlAttribute("displayText")]
        public string DisplayText { get; set; }

        /// <summary>
        /// The mapping path is stored as the element's text content rather than as an attribute.
        /// </summary>
        [XmlText]
        public string Path { get; set; }
    }

    [Serializable]
    public class ContactMappingNamespace
    {
        [XmlAttribute("name")]
        public string Name { get; set; }

        [XmlText]
        public string Url { get; set; }
    }

    [Serializable]
    [XmlRoot("ContactMapping")]
    public class ContactMappingConfiguration
    {
        public string ContactItemXPath { get; set; }

        /// <summary>
        /// Serialized as a wrapping Namespaces element; each entry holds its name in an attribute
        /// and its URL as text.
        /// </summary>
        public List<ContactMappingNamespace> Namespaces { get; set; }
        
        /// <summary>
        /// The entries appear as repeated ContactElement children directly under ContactMapping,
        /// without a wrapping element.
        /// </summary>
        [XmlElement("ContactElement")]
        public List<ContactElement> ContactMapping { get; set; }
    }
}
