/*
 * Reads annotation settings from an XML configuration in which each entry under Annotation holds
 * an XPath, and evaluates those paths to fill the public string properties. Subject, note text and
 * file name are taken from the document part; the reference object's type name and id are looked
 * up in the arguments element first and then in the document part. The constructor runs every
 * lookup once through Parse, so later changes to Configuration, DocumentPart or Arguments do not
 * update the results. A missing entry or a path that matches nothing gives an empty string, except
 * the file name, which falls back to the name given to the constructor.
 */
using System.Xml.Linq;
using System.Xml.XPath;

namespace JalneTro.DynamicsCRM
{
    public class AnnotationDataBuilder
    {
        /// <summary>
        /// Fallback file name, used when FileNameSource is absent or its path matches nothing.
        /// </summary>
        private readonly string initialFileName;

        public XDocument Configuration { get; set; }

        public XElement DocumentPart { get; set; }

        public XElement Arguments { get; set; }

        public string AnnotationSubjectSourceValue { get; set; }

        public string AnnotationNoteTextSourceValue { get; set; }

        public string AnnotationFileNameSourceValue { get; set; }

        public string ReferenceObjectTypeName { get; set; }

        public string ReferenceObjectId { get; set; }

        /// <summary>
        /// Parse runs last so that every input is assigned before the lookups. Configuration must
        /// not be null, since every lookup queries it; Arguments may be null.
        /// </summary>
        public AnnotationDataBuilder(XDocument configuration, XElement arguments, XElement documentPart, string currentFileName)
        {
            this.initialFileName = currentFileName;
            this.Configuration = configuration;
            this.Arguments = arguments;
            this.DocumentPart = documentPart;
            this.Parse();
        }

        private void Parse()
        {
            this.AnnotationSubjectSourceValue = this.GetAnnotationSubjectSourceValue();
            this.AnnotationNoteTextSourceValue = this.GetAnnotationNoteTextSourceValue();
            this.AnnotationFileNameSourceValue = this.GetAnnotationFileNameSourceValue();
            // The id is read before the type name, but either getter replaces a null Arguments, so
            // their order does not change the results.
            this.ReferenceObjectId = this.GetReferenceObjectId();
            this.ReferenceObjectTypeName = this.GetReferenceObjectTypeName();
        }

        /// <summary>
        /// XPathSelectElement returns the first matching element or null, so any match at all
        /// counts as present.
        /// </summary>
        private bool HasConfigEntryFor(string xpath)
        {
            var entry = this.Configuration.XPathSelectElement(xpath);
            if (entry == null)
            {
                return false;
            }

            return true;
        }

        public bool HasAnnotationSubjectSource()
        {
            return this.HasConfigEntryFor("//Annotation/SubjectSource");
        }

        private string GetAnnotationSubjectSourceValue()
        {
            if (this.HasAnnotationSubjectSource())
            {
                var pathElement = this.Configuration.XPathSelectElement("//Annotation/SubjectSource");
                // The entry's text is itself an XPath, evaluated relative to DocumentPart; for
                // example, an entry containing Title selects the Title child of the document part.
                var realValue = this.DocumentPart.XPathSelectElement(pathElement.Value);

                if (realValue == null)
                {
                    return string.Empty;
                }

                // Value joins the text of all descendant nodes, so a matched element with children
                // gives their combined text.
                return realValue.Value;
            }

            return string.Empty;
        }

        public bool HasAnnotationNoteTextSource()
        {
            return this.HasConfigEntryFor("//Annotation/NoteTextSource");
        }

        private string GetAnnotationNoteTextSourceValue()
        {
            if (this.HasAnnotationNoteTextSource())
            {
                var pathElement = this.Configuration.XPathSelectElement("//Annotation/NoteTextSource");
                var realValue = this.DocumentPart.XPathSelectElement(pathElement.Value);

                if (realValue == null)
                {
                    return string.Empty;
                }

                return realValue.Value;
            }

            return string.Empty;
        }

        private string GetAnnotationFileNameSourceValue()
        {
            if (this.HasConfigEntryFor("//Annotation/FileNameSource"))
            {
                var pathElement = this.Configuration.XPathSelectElement("//Annotation/FileNameSource");
                var realValue = this.DocumentPart.XPathSelectElement(pathElement.Value);

                // Both this case and the missing entry fall back to the constructor's file name
                // rather than to an empty string.
                if (realValue == null)
                {
                    return this.initialFileName;
                }

                return realValue.Value;
            }

            return this.initialFileName;
        }

        /// <summary>
        /// Both entries must exist; with only one of them configured, both the type name and the id
        /// come out empty.
        /// </summary>
        public bool HasReferenceObjectData()
        {
            var typeNameConfigEntry = this.Configuration.XPathSelectElement("//Annotation/ReferenceObjectTypeNameSource");
            if (typeNameConfigEntry == null)
            {
                return false;
            }

            var idConfigEntry = this.Configuration.XPathSelectElement("//Annotation/ReferenceObjectIdSource");
            if (idConfigEntry == null)
            {
                return false;
            }

            return true;
        }

        private string GetReferenceObjectTypeName()
        {
            if (this.HasReferenceObjectData())
            {
                var pathElement = this.Configuration.XPathSelectElement("//Annotation/ReferenceObjectTypeNameSource");
                // Replacing a null Arguments with an empty element lets the lookup below run; it
                // finds nothing and falls through to the document part. This also changes the
                // public Arguments property.
                if (this.Arguments == null)
                {
                    this.Arguments = new XElement("Arguments");
                }

                // The same XPath is tried against the arguments first, so a match there overrides
                // any value in the document part.
                var realValue = this.Arguments.XPathSelectElement(pathElement.Value);

                if (realValue == null)
                {
                    var realValueFromDocument = this.DocumentPart.XPathSelectElement(pathElement.Value);
                    if (realValueFromDocument == null)
                    {
                        return string.Empty;
                    }

                    return realValueFromDocument.Value;
                }

                return realValue.Value;
            }

            return string.Empty;
        }

        private string GetReferenceObjectId()
        {
            if (this.HasReferenceObjectData())
            {
                // Mirrors the type name lookup: arguments first, then the document part, otherwise
                // an empty string.
                var pathElement = this.Configuration.XPathSelectElement("//Annotation/ReferenceObjectIdSource");
                if (this.Arguments == null)
                {
                    this.Arguments = new XElement("Arguments");
                }

                var realValue = this.Arguments.XPathSelectElement(pathElement.Value);

                if (realValue == null)
                {
                    var realValueFromDocument = this.DocumentPart.XPathSelectElement(pathElement.Value);
                    if (realValueFromDocument == null)
                    {
                        return string.Empty;
                    }

                    return realValueFromDocument.Value;
                }

                return realValue.Value;
            }

            return string.Empty;
        }
    }
}
