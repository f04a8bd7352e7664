/*
 * Holds the designer's whole document-parameter setup as an XML-serializable tree: the main views,
 * a custom content section with its own views and data nodes, and the data source definitions. The
 * read-only lists flatten this tree. AllViews joins the main views with the section's views, and
 * the control lists walk views, rows and controls. The element list also appends the section's
 * data nodes. Equality and cloning both go through the XML text, so two configurations count as
 * equal when they serialize to the same string.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Xml.Serialization;
using JalneTro.DocumentParameter.Designer.Elements;
using JalneTro.DocumentParameter.Designer.Providers;
using JalneTro.DocumentParameter.ViewComponents;
using JalneTro.DocumentParameter.ViewComponents.Controls;
using JalneTro.Server.DocumentParameter.DataSourceComponents;
using JalneTro.Server.DocumentParameter.DataSourceComponents.DataSources;
using JalneTro.Shared.Helper;

namespace JalneTro.DocumentParameter.Designer.Models
{
    [Serializable]
    [XmlType(AnonymousType = true)]
    public class Configuration : ConfigurationBase
    {
        [XmlElement("CustomContentSection", Form = System.Xml.Schema.XmlSchemaForm.Unqualified)]
        public CustomContentSection CustomContentSection { get; set; }

        [XmlElement("Views", Form = System.Xml.Schema.XmlSchemaForm.Unqualified)]
        public ViewContainer Views { get; set; }

        [XmlElement("DataSources", Form = System.Xml.Schema.XmlSchemaForm.Unqualified)]
        public DatasourceConfig DataSources { get; set; }

        /// <summary>
        /// Get Views
        /// </summary>
        [XmlIgnore]
        public List<ViewComponents.View> AllViews => Views.Views.Concat(CustomContentSection.Views?.Views ?? new List<ViewComponents.View>()).ToList();

        /// <summary>
        /// Get all DocumentParameterElements generated in the designer.
        /// </summary>
        [XmlIgnore]
        public List<DocumentParameterElement> DocumentParametElements =>
            AllViews.SelectMany(v => v.Rows)
                .SelectMany(r => r.Controls)
                .Cast<DocumentParameterElement>()
                .Concat(CustomContentSection.DataNodes.Cast<DocumentParameterElement>())
                .ToList();

        /// <summary>
        /// Gets all BaseControls generated in the designer.
        /// </summary>
        [XmlIgnore]
        public List<BaseControl> ViewControls => AllViews.SelectMany(v => v.Rows).SelectMany(r => r.Controls).ToList();

        public Configuration()
        {
            // Views is created here because callers fill it through a nested object initializer
            // without new, as ConfigurationProvider does. CustomContentSection and DataSources
            // start null, and AllViews reads CustomContentSection, so it must be set before the
            // lists are used.
            Views = new ViewContainer { Views = new List<ViewComponents.View>() };
        }

        public override string ToString()
        {
            return XmlHelper.Serialize<Configuration>(this);
        }

        public override bool Equals(object obj)
        {
            Configuration otherObject = (Configuration)obj;

            if (otherObject == null)
            {
                return false;
            }

            // Both sides are serialized and the strings compared, so any difference in serialized
            // state, element order included, makes them unequal, while members marked XmlIgnore
            // play no part.
            string xml1 = XmlHelper.Serialize<Configuration>(otherObject);
            string xml2 = XmlHelper.Serialize<Configuration>(this);

            return Equals(xml1, xml2);
        }

        public override int GetHashCode()
        {
            unchecked
            {
                return ((this.Views != null ? this.Views.GetHashCode() : 0) * 397) ^ (this.CustomContentSection != null ? this.CustomContentSection.GetHashCode() : 0);
            }
        }

        public Configuration DeepClone()
        {
            // Round-trips through XML text, so the copy shares no references with this instance
            // and keeps only what the XML form carries.
            return XmlHelper.DeserializeNotStrict<Configuration>(XmlHelper.Serialize(this));
        }
    }
}
