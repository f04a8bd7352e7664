using System;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Linq;
using System.Printing;
using System.Runtime.Serialization;
using System.Xml.Linq;
using System.Xml.XPath;
using System.Xml.Serialization;
using DocumentFormat.OpenXml.Packaging;
using JalneTro.Shared.Document;
using JalneTro.Shared.DocumentFunction;
using Wp = DocumentFormat.OpenXml.Wordprocessing;

namespace JalneTro.Core.Print
{
    /// <summary>
    /// How a document is printed: the paper and tray of each of its sections.
    /// </summary>
    [DataContract]
    public class PrintDefinition
    {
        public PrintDefinition()
        {
            Sections = new List<PrintSection>();
        }

        [DataMember]
        public List<PrintSection> Sections { get; set; }

        /// <summary>
        /// One letter per recipient.
        /// </summary>
        [DataMember]
        public bool MultiLetter { get; set; }

        [DataMember]
        public string PrinterName { get; set; }

        [DataMember]
        public int Copies { get; set; }

        [DataMember]
        public Duplexing Duplex { get; set; }

        /// <summary>
        /// Pages per sheet, as the dialog names it.
        /// </summary>
        [DataMember]
        public string MultiPage { get; set; }

        /// <summary>
        /// 0 prints all pages, any other value the pages in <see cref="Pages"/>.
        /// </summary>
        [DataMember]
        public int PrintRangeOfPages { get; set; }

        [DataMember]
        public string Pages { get; set; }

        /// <summary>
        /// Print in draft quality.
        /// </summary>
        [DataMember]
        public bool SaveMode { get; set; }

        // The document's optional shapes: printed or not; null when the document has no such shape.

        [DataMember]
        public bool? Logo { get; set; }

        [DataMember]
        public bool? Draft { get; set; }

        [DataMember]
        public bool? Fax { get; set; }

        [DataMember]
        public bool? VectorSignature { get; set; }

        [DataMember]
        public bool? Campaign { get; set; }

        // Whether the document has the shape, so the dialog offers it.

        [DataMember]
        public bool IsLogoVisible { get; set; }

        [DataMember]
        public bool IsDraftVisible { get; set; }

        [DataMember]
        public bool IsFaxVisible { get; set; }

        [DataMember]
        public bool IsVectorSignatureVisible { get; set; }

        [DataMember]
        public bool IsCampaignVisible { get; set; }

        // What the definition was generated from, kept to regenerate it; not stored.
        private XDocument _configuration;
        private List<PrinterDevice> _printers;
        private int _languageId;
        private Guid? _organizationUnitId;

        /// <summary>
        /// The definition for a document: one section per section of the document with the papers
        /// of the print configuration that fit it, the shapes the document has (from its shape
        /// states), and the printer that prints the papers best (see PrinterDevice.IsAbleToPrint),
        /// with the trays it takes them from.
        /// </summary>
        public static PrintDefinition GenerateDefinition(IDocumentFunctionArgs arguments, XDocument configuration, List<PrinterDevice> printers, Guid? organizationUnitId)
        {
            var definition = new PrintDefinition
            {
                Copies = 1,
                Duplex = Duplexing.OneSided,
                Pages = string.Empty,
                _configuration = configuration,
                _printers = printers,
                _languageId = arguments.DocumentLanguageId,
                _organizationUnitId = organizationUnitId
            };

            var shapeStates = arguments.ShapeStates ?? new Dictionary<string, bool>();
            bool? State(string shape) => shapeStates.TryGetValue(shape, out var visible) ? visible : (bool?)null;
            definition.Logo = State("###Logo###");
            definition.Draft = State("###DraftMode###");
            definition.Fax = State("###FaxStamper###");
            definition.VectorSignature = State("###VectorSignature###");
            definition.Campaign = State("###Campaign###");
            definition.IsLogoVisible = definition.Logo.HasValue;
            definition.IsDraftVisible = definition.Draft.HasValue;
            definition.IsFaxVisible = definition.Fax.HasValue;
            definition.IsVectorSignatureVisible = definition.VectorSignature.HasValue;
            definition.IsCampaignVisible = definition.Campaign.HasValue;

            definition.Sections = ReadSections(arguments.DocumentData);
            definition.SelectPapersAndPrinter();
            return definition;
        }

        /// <summary>
        /// Chooses the papers and the printer again after a change of the shapes (the logo decides
        /// between letterhead and plain paper); the other choices stay. A definition read back from
        /// a document is returned as it is.
        /// </summary>
        public PrintDefinition RegenerateDefinition()
        {
            if (_configuration != null)
            {
                SelectPapersAndPrinter();
            }

            return this;
        }

        /// <summary>
        /// Page sizes in millimetres (short side, long side) of the formats a section is matched
        /// against; a size off by more than 2 mm has no format.
        /// </summary>
        private static readonly (PageFormats Format, double Short, double Long)[] s_formatSizes =
        {
            (PageFormats.A3, 297, 420),
            (PageFormats.A4, 210, 297),
            (PageFormats.A5, 148, 210),
            (PageFormats.A6, 105, 148),
            (PageFormats.B5, 176, 250),
            (PageFormats.Letter, 215.9, 279.4),
            (PageFormats.Legal, 215.9, 355.6),
            (PageFormats.EnvelopeDL, 110, 220),
            (PageFormats.EnvelopeC4, 229, 324),
            (PageFormats.EnvelopeC5, 162, 229),
            (PageFormats.EnvelopeC6, 114, 162)
        };

        /// <summary>
        /// The sections of a .docx in document order, with the format and orientation of their
        /// pages; a document without section properties gives one section without format.
        /// </summary>
        private static List<PrintSection> ReadSections(byte[] documentData)
        {
            var sections = new List<PrintSection>();
            using (var stream = new MemoryStream(documentData))
            using (var document = WordprocessingDocument.Open(stream, false))
            {
                foreach (var sectionProperties in document.MainDocumentPart.Document.Body.Descendants<Wp.SectionProperties>())
                {
                    var pageSize = sectionProperties.GetFirstChild<Wp.PageSize>();
                    var width = pageSize?.Width?.Value ?? 0;
                    var height = pageSize?.Height?.Value ?? 0;
                    var landscape = pageSize?.Orient?.Value == Wp.PageOrientationValues.Landscape || width > height;
                    sections.Add(new PrintSection
                    {
                        SectionName = string.Format(Resources.PrintSectionName, sections.Count + 1),
                        PaperFormat = GetFormat(width, height),
                        Orientation = landscape ? "Landscape" : "Portrait"
                    });
                }
            }

            if (sections.Count == 0)
            {
                sections.Add(new PrintSection { SectionName = string.Format(Resources.PrintSectionName, 1) });
            }

            return sections;
        }

        /// <summary>
        /// The PageFormats name of a page size given in twips, or null.
        /// </summary>
        private static string GetFormat(uint width, uint height)
        {
            const double twipsPerMillimetre = 1440 / 25.4;
            var shortSide = Math.Min(width, height) / twipsPerMillimetre;
            var longSide = Math.Max(width, height) / twipsPerMillimetre;
            var match = s_formatSizes.FirstOrDefault(f => Math.Abs(f.Short - shortSide) <= 2 && Math.Abs(f.Long - longSide) <= 2);
            return match.Format == PageFormats.Undefined ? null : match.Format.ToString();
        }

        private void SelectPapersAndPrinter()
        {
            var papers = _configuration?.XPathSelectElements("/Configuration/Papers/Paper").ToList() ?? new List<XElement>();
            foreach (var section in Sections)
            {
                // Unless the logo is printed, the first page goes on letterhead (paper with Logo);
                // the other pages, and the first one when the logo is printed, on plain paper.
                section.SelectedPaperFirstPage = SelectPaper(papers, section, Logo != true);
                section.SelectedPaper = SelectPaper(papers, section, false);
                section.PaperFirstPageName = GetPaperName(section.SelectedPaperFirstPage);
                section.PaperName = GetPaperName(section.SelectedPaper);
            }

            // Best fit first (lowest score), then the printer's priority, then the default printer.
            var printer = (_printers ?? new List<PrinterDevice>())
                .Select(p => new { Printer = p, Score = p.IsAbleToPrint(this, _configuration) })
                .OrderBy(x => x.Score)
                .ThenBy(x => x.Printer.Priority)
                .ThenByDescending(x => x.Printer.IsDefault)
                .FirstOrDefault();
            if (printer == null)
                return;

            // IsAbleToPrint of the chosen printer is run last so its trays are the ones it found.
            printer.Printer.IsAbleToPrint(this, _configuration);
            PrinterName = printer.Printer.Name;
            for (var i = 0; i < Sections.Count; i++)
            {
                Sections[i].Tray = printer.Printer.LatestTrays[i];
                Sections[i].FirstTray = printer.Printer.LatestFirstTrays[i];
            }
        }

        /// <summary>
        /// The paper for a section: its format and orientation (a paper without them fits any),
        /// the document language and the user's organization unit (a paper without them fits any,
        /// one with them is preferred), with or without logo as asked if there is such a paper,
        /// else the default paper first.
        /// </summary>
        private XElement SelectPaper(List<XElement> papers, PrintSection section, bool logo)
        {
            string Attribute(XElement paper, string name) => (string)paper.Attribute(name) ?? string.Empty;
            bool Flag(XElement paper, string name) => bool.TryParse(Attribute(paper, name), out var value) && value;
            bool IsAny(string value) => value.Length == 0 || value == "0" || value == "Undefined" || value == Guid.Empty.ToString();

            var candidates = papers
                .Where(p => IsAny(Attribute(p, "Format")) || section.PaperFormat == null || Attribute(p, "Format") == section.PaperFormat)
                .Where(p => IsAny(Attribute(p, "Orientation")) || section.Orientation == null || string.Equals(Attribute(p, "Orientation"), section.Orientation, StringComparison.OrdinalIgnoreCase))
                .Where(p => IsAny(Attribute(p, "Lcid")) || Attribute(p, "Lcid") == _languageId.ToString(CultureInfo.InvariantCulture))
                .Where(p => IsAny(Attribute(p, "OrganizationUnit")) || (_organizationUnitId.HasValue && Guid.TryParse(Attribute(p, "OrganizationUnit"), out var unit) && unit == _organizationUnitId.Value))
                .ToList();

            return candidates
                .OrderByDescending(p => Flag(p, "Logo") == logo)
                .ThenByDescending(p => !IsAny(Attribute(p, "OrganizationUnit")))
                .ThenByDescending(p => !IsAny(Attribute(p, "Lcid")))
                .ThenByDescending(p => Flag(p, "Default"))
                .FirstOrDefault();
        }

        private static string GetPaperName(XElement paper)
        {
            if (paper == null)
                return null;
            var displayName = (string)paper.Element("DisplayName");
            return string.IsNullOrEmpty(displayName) ? (string)paper.Element("Name") : displayName;
        }
    }

    /// <summary>
    /// The print definition stored in the document as custom XML part.
    /// </summary>
    [DataContract]
    [XmlRoot(Namespace = SharedNamespaces.PrintDefinitionPartNamespace, ElementName = "JalneTroPrintDefinitionPart")]
    public class JalneTroPrintDefinitionPart : ICxmlPart
    {
        [DataMember]
        public PrintDefinition PrintDefinition { get; set; }

        public string GetNamespace()
        {
            return SharedNamespaces.PrintDefinitionPartNamespace;
        }
    }
}
