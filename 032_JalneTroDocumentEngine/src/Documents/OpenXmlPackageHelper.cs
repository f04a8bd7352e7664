using System;
using System.Globalization;
using System.IO;
using System.IO.Packaging;
using System.Linq;
using DocumentFormat.OpenXml.CustomProperties;
using DocumentFormat.OpenXml.Packaging;
using DocumentFormat.OpenXml.VariantTypes;
using System.Diagnostics;

namespace JalneTro.DocumentEngine.Documents
{
    /// <summary>
    /// Helper class to allow setting custom properties
    /// </summary>
    public static class OpenXmlPackageHelper
    {
        /// <summary>
        /// Set the custom property for any kind of OpenXmlPackage
        /// </summary>
        /// <param name="propertyName">property name</param>
        /// <param name="propertyValue">property value</param>
        /// <param name="packageXml">OpenXmlPackage to work with</param>
        /// <exception cref="ArgumentException">If package is of unsupported type</exception>
        /// <exception cref="InvalidDataException">If the value is of unsupported type</exception>
        public static void SetCustomProperty(string propertyName, object propertyValue, OpenXmlPackage packageXml)
        {
            // Exactly one of these three is set by the switch below; later steps test each for
            // null to pick the package's own part accessors.
            WordprocessingDocument wordDoc = null;
            PresentationDocument presentationDoc = null;
            SpreadsheetDocument spreadSheet = null;

            switch (packageXml)
            {
                case WordprocessingDocument _:
                    wordDoc = packageXml as WordprocessingDocument;
                    break;

                case PresentationDocument _:
                    presentationDoc = packageXml as PresentationDocument;
                    break;

                case SpreadsheetDocument _:
                    spreadSheet = packageXml as SpreadsheetDocument;
                    break;

                default:
                    // The type check runs before the null-value check, so an unsupported package
                    // throws even when there is nothing to write.
                    throw new ArgumentException("Unkown package type received: " + packageXml);
            }

            // A null value leaves any existing property with this name untouched rather than
            // removing it.
            if (propertyValue == null) return;

            var customDocumentProperty = new CustomDocumentProperty();

            switch (propertyValue)
            { // Only setting values for text, bool, datetime, double and Integers for now
                case DateTime time:
                    {
                        var dt = time.ToUniversalTime();
                        // The value is converted to UTC, the "s" format gives a sortable timestamp
                        // and "Z" is appended, e.g. 2020-03-01 14:05:00 UTC becomes
                        // "2020-03-01T14:05:00Z".
                        customDocumentProperty.VTFileTime = new VTFileTime($"{Convert.ToDateTime(dt):s}Z");
                        break;
                    }

                case int _:
                    customDocumentProperty.VTInt32 = new VTInt32(
                        ((int)propertyValue).ToString());
                    break;

                // Invariant culture keeps the decimal point as "." so 1.5 is stored as "1.5" on
                // any server locale.
                case double value:
                    customDocumentProperty.VTDouble = new VTDouble(
                        ((double)value).ToString(CultureInfo.InvariantCulture));
                    break;

                case string _:
                    customDocumentProperty.VTLPWSTR = new VTLPWSTR(
                        ((string)propertyValue).ToString());
                    break;

                // The lower-casing turns "True"/"False" into "true"/"false".
                case bool _:
                    customDocumentProperty.VTBool = new VTBool(
                        Convert.ToBoolean(((bool)propertyValue))
                            .ToString(CultureInfo.InvariantCulture)
                            .ToLower());
                    break;

                default:
                    // Any other type, including long, float or decimal, is rejected here before
                    // the package is touched.
                    throw new InvalidDataException("PropertyTypes");
            }

            try
            {
                // This is the standard format id for user-defined custom document properties;
                // every property written here carries it.
                customDocumentProperty.FormatId
                   = "{D5CDD505-2E9C-101B-9397-08002B2CF9AE}";
                customDocumentProperty.Name = propertyName;
                CustomFilePropertiesPart customFilePropertiesPart = null;

                // Retrieve the custom file properties part
                if (presentationDoc != null) customFilePropertiesPart = presentationDoc.CustomFilePropertiesPart;
                if (spreadSheet != null) customFilePropertiesPart = spreadSheet.CustomFilePropertiesPart;
                if (wordDoc != null)
                    customFilePropertiesPart = wordDoc.CustomFilePropertiesPart;

                // Create the custom file properties part if they do not 
                // exist
                if (customFilePropertiesPart == null)
                {
                    if (presentationDoc != null) customFilePropertiesPart = presentationDoc.AddCustomFilePropertiesPart();
                    if (spreadSheet != null) customFilePropertiesPart = spreadSheet.AddCustomFilePropertiesPart();
                    if (wordDoc != null) customFilePropertiesPart = wordDoc.AddCustomFilePropertiesPart();
                    // A newly added part has no root element, so one is created before properties
                    // can be read or appended.
                    customFilePropertiesPart.Properties
                        = new Properties();
                }

                var customProperties
                    = customFilePropertiesPart.Properties;

                // Only reachable when an existing part lacks a root element; in that case nothing
                // is written.
                if (customProperties == null) return;

                // This will trigger an exception if the property's Name 
                // property is null, but if that happens, the property is damaged, 
                // and probably should raise an exception.
                var p
                    = customProperties.FirstOrDefault(
                        p1 => ((CustomDocumentProperty)p1).Name.Value == propertyName);

                // Delete existing property
                if (p != null)
                    p.Remove();

                // The new property is appended at the end, so replacing a property moves it to the
                // last position.
                customProperties.AppendChild(customDocumentProperty);
                // Property ids are renumbered from 2 on every write, so ids stay contiguous after
                // a removal; e.g. three properties get ids 2, 3 and 4.
                var pid = 2;

                foreach (CustomDocumentProperty property in customProperties.Cast<CustomDocumentProperty>())
                {
                    property.PropertyId = pid++;
                }

                customProperties.Save();
            }
            catch (Exception ex)
            {
                // Failures while writing the part are only traced; the caller sees no exception,
                // unlike the argument and type errors above.
                Trace.TraceError("Error updateing document properties: {0}", ex);
            }
        }

        /// <summary>
        /// Set a core related property of the zip container of the file. This will set the standard
        /// category, contentStatus, contentType, created, creator, description, identifier, keywords, language, lastModifiedBy,
        /// lastPrinted, modified, subject, title and version properties of the file.
        /// </summary>
        /// <param name="propertyName">Must be one of the standards properties listed here: https://en.wikipedia.org/wiki/Office_Open_XML_file_formats#Core_properties</param>
        /// <param name="propertyValue">Value to assign to the property</param>
        /// <param name="package">Package to work on</param>
        public static void SetCoreProperty(string propertyName, object propertyValue, Package package)
        {
            // A null value leaves the existing core property unchanged.
            if (propertyValue == null) return;
            var val = propertyValue.ToString();

            switch (propertyName)
            {
                case "Category":
                    package.PackageProperties.Category = val;
                    break;

                case "ContentStatus":
                    package.PackageProperties.ContentStatus = val;
                    break;

                case "ContentType":
                    package.PackageProperties.ContentType = val;
                    break;

                case "Created":
                    // Dates that do not parse under the current culture are skipped silently,
                    // leaving the old value in place.
                    if (DateTime.TryParse(val, out var created))
                        package.PackageProperties.Created = created;
                    break;

                case "Creator":
                    package.PackageProperties.Creator = val;
                    break;

                case "Description":
                    package.PackageProperties.Description = val;
                    break;

                case "Identifier":
                    package.PackageProperties.Identifier = val;
                    break;

                case "Keywords":
                    package.PackageProperties.Keywords = val;
                    break;

                case "Language":
                    package.PackageProperties.Language = val;
                    break;

                case "LastModifiedBy":
                    package.PackageProperties.LastModifiedBy = val;
                    break;

                case "LastPrinted":
                    if (DateTime.TryParse(val, out var printed))
                        package.PackageProperties.LastPrinted = printed;
                    break;

                case "Modified":
                    if (DateTime.TryParse(val, out var modified))
                        package.PackageProperties.Modified = modified;
                    break;

                case "Subject":
                    package.PackageProperties.Subject = val;
                    break;

                case "Title":
                    package.PackageProperties.Title = val;
                    break;

                case "Version":
                    package.PackageProperties.Version = val;
                    // Names not listed above fall through with no effect and no error; matching is
                    // case-sensitive.
                    break;
            }
        }
    }
}
