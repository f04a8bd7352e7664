using DocumentFormat.OpenXml.Packaging;
using JalneTro.AddIn.Word.OfferOfEvidence.Data;
using JalneTro.AddIn.Word.OfferOfEvidence.Data.ExportImport;
using JalneTro.Shared.Document;
using JalneTro.Shared.Helper;
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Text;
using System.Xml.Linq;

namespace JalneTro.AddIn.Word.OfferOfEvidence.Business
{
    /// <summary>
    /// Reads evidence back from what <see cref="Exporter"/> writes and from the data part of
    /// another document.
    /// </summary>
    public static class Importer
    {
        /// <summary>
        /// Loads the data part of a .docx, migrated to the current version. Returns false with the
        /// exception, or with null when the document has no data part.
        /// </summary>
        public static bool LoadCustomXMLPartFromDOCX(string fileName, IntPtr windowHandle, out OfferOfEvidenceDataRoot data, out Exception exception)
        {
            data = null;
            exception = null;
            try
            {
                using (var file = File.Open(fileName, FileMode.Open, FileAccess.Read, FileShare.ReadWrite))
                using (var document = WordprocessingDocument.Open(file, false))
                {
                    foreach (var part in document.MainDocumentPart.CustomXmlParts)
                    {
                        XDocument xml;
                        using (var stream = part.GetStream())
                        {
                            xml = XDocument.Load(stream);
                        }
                        if (xml.Root != null && xml.Root.Name.NamespaceName == DataContainer.CustomXMLPartNamespace)
                        {
                            data = Utilities.LoadFromDataContainer(XmlHelper.DeserializeNotStrict<DataContainer>(xml.ToString()), null, windowHandle);
                            return data != null;
                        }
                    }
                }
            }
            catch (Exception ex)
            {
                exception = ex;
            }
            return false;
        }

        /// <summary>
        /// Reads a file written by <see cref="Exporter.ExportCSV"/>: a header row of field names,
        /// then one evidence per row. Columns with unknown names are skipped, and an empty unquoted
        /// cell leaves the field as a new evidence has it.
        /// </summary>
        public static IEnumerable<Evidence> ImportCSV(string fileName)
        {
            var map = ExportImportMap.GetExportImportMap(typeof(Evidence));
            var rows = ReadRows(File.ReadAllText(fileName, Encoding.UTF8));
            var header = rows.FirstOrDefault() ?? new List<string>();
            var result = new List<Evidence>();
            foreach (var row in rows.Skip(1))
            {
                var evidence = new Evidence();
                for (int i = 0; i < header.Count && i < row.Count; i++)
                {
                    ExportImportField field;
                    if (row[i] != null && map.ExportImportFieldsByName.TryGetValue(header[i], out field))
                    {
                        field.SetValue(evidence, ConvertValue(row[i], field.PropertyType));
                    }
                }
                result.Add(evidence);
            }
            return result;
        }

        private static object ConvertValue(string value, Type type)
        {
            type = Nullable.GetUnderlyingType(type) ?? type;
            if (type == typeof(string))
                return value;
            if (type == typeof(Guid))
                return Guid.Parse(value);
            if (type == typeof(DateTime))
                return DateTime.Parse(value);
            if (type.IsEnum)
                return Enum.Parse(type, value);
            return Convert.ChangeType(value, type);
        }

        /// <summary>
        /// Splits semicolon-separated text into rows of cells. Quoted cells may hold delimiters,
        /// line breaks and doubled quotes; an empty unquoted cell is null.
        /// </summary>
        private static List<List<string>> ReadRows(string text)
        {
            var rows = new List<List<string>>();
            var row = new List<string>();
            var cell = new StringBuilder();
            bool quoted = false, wasQuoted = false;
            for (int i = 0; i < text.Length; i++)
            {
                char c = text[i];
                if (quoted)
                {
                    if (c == '"' && i + 1 < text.Length && text[i + 1] == '"')
                    {
                        cell.Append('"');
                        i++;
                    }
                    else if (c == '"')
                        quoted = false;
                    else
                        cell.Append(c);
                }
                else if (c == '"')
                {
                    quoted = wasQuoted = true;
                }
                else if (c == Exporter.CSVDelimeter[0] || c == '\n')
                {
                    row.Add(wasQuoted || cell.Length > 0 ? cell.ToString() : null);
                    cell.Clear();
                    wasQuoted = false;
                    if (c == '\n')
                    {
                        rows.Add(row);
                        row = new List<string>();
                    }
                }
                else if (c != '\r')
                {
                    cell.Append(c);
                }
            }
            if (wasQuoted || cell.Length > 0 || row.Count > 0)
            {
                row.Add(wasQuoted || cell.Length > 0 ? cell.ToString() : null);
                rows.Add(row);
            }
            return rows;
        }
    }
}
