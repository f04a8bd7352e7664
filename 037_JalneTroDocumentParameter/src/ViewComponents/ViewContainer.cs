/*
 * Serves as the root "Views" object for a form definition and as its runtime state. FromConfig
 * deserializes the XML, takes window sizes from a separate section element and loads the data
 * nodes into Data. At runtime the Bag holds current values and validity under lower-cased keys.
 * WpfElements maps binding keys to the WPF controls built for them, and ValidationSummaryMessages
 * collects script validation messages. JavascriptV1Api reads and writes the Bag and WpfElements
 * through this class.
 */
using JalneTro.DocumentParameter.ViewComponents.Controls;
using JalneTro.Shared.Document;
using JalneTro.Shared.Helper;
using JalneTro.Shared.NetStandard.Collections;
using System.Collections.Generic;
using System.ComponentModel;
using System.Globalization;
using System.Linq;
using System.Xml.Linq;
using System.Xml.Serialization;
using System.Xml.XPath;
using WindowsBase = System.Windows;
using WpfButton = System.Windows.Controls.Button;
using WpfContentControl = System.Windows.Controls.ContentControl;
using WpfTextBox = System.Windows.Controls.TextBox;

namespace JalneTro.DocumentParameter.ViewComponents
{
    [XmlRoot(Namespace = "", ElementName = "Views")]
    public class ViewContainer
    {
        /// <summary>
        /// One binding key can map to several controls, for example radio buttons that share a key.
        /// </summary>
        [XmlIgnore]
        public DistinctMultiValueDictionary<string, WpfViewItem> WpfElements = new DistinctMultiValueDictionary<string, WpfViewItem>();

        public ViewContainer()
        {
            Bag = new Dictionary<string, BagItem>();
            Navigation = new ViewNavigation();
            ValidationSummaryMessages = new List<KeyValuePair<string, string>>();
            IsVisible = true;
        }

        /// <summary>
        /// A null key is ignored. An existing item gets the new value, and its validity changes
        /// only when isValid is given. A new item is valid unless isValid is false. For example,
        /// AddOrUpdateBag("Name", "x") followed by AddOrUpdateBag("NAME", "y") updates one item,
        /// whose Key stays "Name".
        /// </summary>
        public void AddOrUpdateBag(string key, string value, bool? isValid = null)
        {
            if (key == null)
            {
                return;
            }

            var lowercaseKey = key.ToLowerInvariant();
            if (this.Bag.TryGetValue(lowercaseKey, out var bagItem))
            {
                bagItem.Value = value;
                if (isValid.HasValue)
                {
                    bagItem.IsValid = isValid.Value;
                }
                return;
            }
            var valid = !isValid.HasValue || isValid.Value;
            Bag.Add(lowercaseKey, new BagItem { Key = key, Value = value, IsValid = valid });
        }

        [DefaultValue(0)] // Since the server likes to represent 0 as missing attribute instead of the attribute = 0
        public int WindowWidth { get; set; }

        [DefaultValue(0)]
        public int WindowHeight { get; set; }

        [DefaultValue(0)]
        public int WindowMinWidth { get; set; }

        [DefaultValue(0)]
        public int WindowMaxWidth { get; set; }

        [DefaultValue(0)]
        public int WindowMinHeight { get; set; }

        [DefaultValue(0)]
        public int WindowMaxHeight { get; set; }

        [XmlIgnore]
        public CultureInfo CurrentDocCulture { get; set; }

        [XmlAttribute(AttributeName = "IsDebug")]
        [DefaultValue(false)]
        public bool IsDebug { get; set; }


        [XmlAttribute(AttributeName = "IsVisible")]
        public bool IsVisible { get; set; }

        [XmlAttribute(AttributeName = "OnSubmit")]
        [DefaultValue(null)]
        public string OnSubmit { get; set; }

        [XmlElement(ElementName = "View")]
        public List<View> Views { get; set; }

        [XmlElement(ElementName = "Script")]
        [DefaultValue(null)]
        public string Script { get; set; }

        /// <summary>
        /// Window sizes come from customContentSectionElement, read with attribute names compared
        /// without case; each missing size becomes zero.
        /// </summary>
        public static ViewContainer FromConfig(string xml, XElement customContentSectionElement)
        {
            var viewContainer = XmlHelper.DeserializeNotStrict<ViewContainer>(xml);
            viewContainer.WindowHeight = customContentSectionElement.AttributeCaseIrrelevant("WindowHeight", 0);
            viewContainer.WindowWidth = customContentSectionElement.AttributeCaseIrrelevant("WindowWidth", 0);
            viewContainer.WindowMinHeight = customContentSectionElement.AttributeCaseIrrelevant("WindowMinHeight", 0);
            viewContainer.WindowMaxHeight = customContentSectionElement.AttributeCaseIrrelevant("WindowMaxHeight", 0);
            viewContainer.WindowMinWidth = customContentSectionElement.AttributeCaseIrrelevant("WindowMinWidth", 0);
            viewContainer.WindowMaxWidth = customContentSectionElement.AttributeCaseIrrelevant("WindowMaxWidth", 0);

            // The XML is parsed a second time, because the DataNodes children are read separately
            // from deserialization.
            var xdocument = XDocument.Parse(xml);
            viewContainer.Data = new Data();
            // The path is relative to the document, so this works only when the root element is
            // "Views"; without DataNodes, Data stays empty.
            var dataNodes = xdocument.XPathSelectElement("./Views/DataNodes");
            if (dataNodes != null)
            {
                foreach (var dataNode in dataNodes.Elements())
                {
                    var customDataNode = CustomDataNode.ConvertFrom(dataNode);
                    // Node Ids are lower-cased, and two nodes with the same Id make Dictionary.Add
                    // throw.
                    viewContainer.Data.Nodes.Add(customDataNode.Id.ToLowerInvariant(), customDataNode);
                }
            }
            return viewContainer;
        }

        [XmlIgnore]
        public List<KeyValuePair<string, string>> ValidationSummaryMessages { get; set; }

        [XmlIgnore]
        public ViewNavigation Navigation { get; set; }

        /// <summary>
        /// Keys are lower-cased binding keys; BagItem.Key keeps the original casing.
        /// </summary>
        [XmlIgnore]
        public Dictionary<string, BagItem> Bag { get; set; }

        [XmlIgnore]
        public Dictionary<string, CustomDataNode> CustomDataNodes { get; set; }

        [XmlIgnore]
        public Data Data { get; set; }

        /// <summary>
        /// Ensures that the <see cref="RadioButton"/>s sharing the same key have distinct initial values,
        /// otherwise an <see cref="System.InvalidOperationException"/> is thrown.
        /// </summary>
        public void VerifyCyclicDependencies()
        {
            foreach (var group in this.WpfElements)
            {
                var radioCount = group.Count(w => w.BaseControl is RadioButton);
                // For example, two radio buttons both valued "A" under one key give a count of 2
                // against 1 distinct value, so the method throws. Groups without radio buttons
                // compare 0 to 0 and pass.
                var radioWithUniqueInitialValueCount = group.Where(w => w.BaseControl is RadioButton).Select(w => ((RadioButton)w.BaseControl).InitialValue).Distinct().Count();
                if (radioCount != radioWithUniqueInitialValueCount)
                {
                    // The message is built from a resource string filled with the failing group's
                    // key.
                    throw new System.InvalidOperationException(string.Format(JalneTro.Server.DocumentParameter.Resources.Resources.VerifyCyclic_RadioButton, group.Key));
                }
            }
        }
    }
}
