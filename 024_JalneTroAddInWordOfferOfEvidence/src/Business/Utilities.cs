using JalneTro.AddIn.Word.OfferOfEvidence.Data;
using JalneTro.AddIn.Word.OfferOfEvidence.Data.Migration;
using JalneTro.Core.Repository;
using JalneTro.Shared.Document;
using JalneTro.Shared.Helper;
using Microsoft.Practices.ServiceLocation;
using System;
using System.Collections.Generic;
using System.Drawing;
using System.Drawing.Imaging;
using System.Globalization;
using System.IO;
using System.Linq;
using System.Security.Cryptography;
using System.Windows;
using System.Windows.Interop;
using System.Windows.Media;
using System.Windows.Media.Imaging;

namespace JalneTro.AddIn.Word.OfferOfEvidence.Business
{
    /// <summary>
    /// Helpers shared by the add-in and the client module: the data part, evidence texts, paths,
    /// files and images.
    /// </summary>
    public static class Utilities
    {
        #region Data

        /// <summary>
        /// Brings the container to the current data version and reads the data root from it. doc is
        /// the Word document for steps that change the document too, or null.
        /// </summary>
        public static OfferOfEvidenceDataRoot LoadFromDataContainer(DataContainer container, object doc, IntPtr windowHandle)
        {
            MigrationManager.TransformToCurrentVersion(container, doc, windowHandle);
            MigrationManager.PerformOutOfOrderMigrations(container, doc, windowHandle);
            container.DataVersion = DataContainer.CurrentDataVersion;
            return XmlHelper.DeserializeNotStrict<OfferOfEvidenceDataRoot>(CheckForCDATA(container.Data));
        }

        public static DataContainer WrapIntoDataContainer(OfferOfEvidenceDataRoot data)
        {
            return new DataContainer
            {
                DataVersion = DataContainer.CurrentDataVersion,
                Data = XmlHelper.Serialize(data)
            };
        }

        /// <summary>
        /// Returns the XML inside a CDATA section, or the text as it is when it has none.
        /// </summary>
        public static string CheckForCDATA(string data)
        {
            var trimmed = data.Trim();
            if (trimmed.StartsWith("<![CDATA[") && trimmed.EndsWith("]]>"))
            {
                return trimmed.Substring(9, trimmed.Length - 12);
            }
            return data;
        }

        /// <summary>
        /// Turns the stored patterns into their readable form. An empty pattern of source is taken
        /// from fallback when one is given.
        /// </summary>
        public static void CopyAndUnformatStyle(EvidenceStyle source, EvidenceStyle target, EvidenceStyle fallback)
        {
            Func<Func<EvidenceStyle, string>, string> unformat = get =>
            {
                var value = get(source);
                if (string.IsNullOrEmpty(value) && fallback != null)
                {
                    value = get(fallback);
                }
                return SingletonProvider.EvidencePatternMap.Unformat(value);
            };
            target.CRefEvidencePattern = unformat(s => s.CRefEvidencePattern);
            target.PrimaryPattern.EvidenceLinePrefix = unformat(s => s.PrimaryPattern.EvidenceLinePrefix);
            target.PrimaryPattern.TextEvidencePattern = unformat(s => s.PrimaryPattern.TextEvidencePattern);
            target.PrimaryPattern.SuffixEvidencePattern = unformat(s => s.PrimaryPattern.SuffixEvidencePattern);
            target.SecondaryPattern.EvidenceLinePrefix = unformat(s => s.SecondaryPattern.EvidenceLinePrefix);
            target.SecondaryPattern.TextEvidencePattern = unformat(s => s.SecondaryPattern.TextEvidencePattern);
            target.SecondaryPattern.SuffixEvidencePattern = unformat(s => s.SecondaryPattern.SuffixEvidencePattern);
            target.UseSecondaryStyle = source.UseSecondaryStyle;
            target.Numbering = source.Numbering;
            target.ShowNumberInTaskPane = source.ShowNumberInTaskPane;
        }

        /// <summary>
        /// Numbering of the evidence's type when it has its own settings, otherwise the default.
        /// </summary>
        private static NumberingType GetNumbering(Evidence evidence, OfferOfEvidenceDataRoot data)
        {
            var type = data.Types.FirstOrDefault(t => t.Name == evidence.Type);
            return type != null && type.HasOwnSettings ? type.Style.Numbering : data.DefaultStyle.Numbering;
        }

        /// <summary>
        /// Fills a stored pattern ({0} category, {1} type, {2} prefix, {3} suffix, {4} date, {5} date
        /// prefix, {6} number, {7} text, {8} file name, {9} file extension, {10} number with prefix
        /// and suffix, {11} counter party number, {12} court number). Date and date prefix stay
        /// empty unless the evidence uses its date. With trim the result loses surrounding white
        /// space; column is the column of an evidence line the text is written into and does not
        /// change it.
        /// </summary>
        public static string GetString(Evidence evidence, string pattern, OfferOfEvidenceDataRoot data, bool trim = false, int column = 0)
        {
            var numbering = GetNumbering(evidence, data);
            var fileName = evidence.File == null ? "" : evidence.File.DisplayName ?? "";
            var useDate = evidence.UseDate && evidence.Date.HasValue;
            var text = string.Format(pattern ?? "",
                evidence.Category,
                evidence.Type,
                evidence.Prefix,
                evidence.Suffix,
                useDate ? evidence.Date.Value.ToString(data.DateFormat) : "",
                useDate ? evidence.DatePrefix : "",
                EvidenceNumberingFormatter.Format(evidence.Number, numbering),
                evidence.Text.Text,
                Path.GetFileNameWithoutExtension(fileName),
                Path.GetExtension(fileName),
                EvidenceNumberingFormatter.Format(evidence, numbering),
                evidence.CounterPartyNumber,
                evidence.CourtNumber);
            return trim ? text.Trim() : text;
        }

        #endregion

        #region Cultures

        /// <summary>
        /// The culture's LCID followed by those of its parents, e.g. de-CH gives 2055 and 7.
        /// </summary>
        public static List<int> GeneratedFlattenLCIDTree(CultureInfo culture)
        {
            var result = new List<int>();
            for (var current = culture; current != null && !current.Equals(CultureInfo.InvariantCulture); current = current.Parent)
            {
                result.Add(current.LCID);
            }
            return result;
        }

        #endregion

        #region Files and paths

        public static string GetCurrentUserName()
        {
            return Environment.UserName;
        }

        /// <summary>
        /// SHA-256 of the file content as hex, so equal content gives the same hash.
        /// </summary>
        public static string GetFileHash(string fileName)
        {
            using (var stream = File.OpenRead(fileName))
            using (var sha = SHA256.Create())
            {
                return BitConverter.ToString(sha.ComputeHash(stream)).Replace("-", "");
            }
        }

        public static string MakeValidFilename(string name)
        {
            foreach (var c in Path.GetInvalidFileNameChars())
            {
                name = name.Replace(c, '_');
            }
            return name;
        }

        /// <summary>
        /// True when the path names an existing file rather than a folder.
        /// </summary>
        public static bool IsFileName(string path)
        {
            return File.Exists(path);
        }

        /// <summary>
        /// Path of path seen from relativeTo, e.g. "Files\a" for "C:\Doc\Files\a" from "C:\Doc".
        /// relativeTo is a folder when relativeToIsDirectory, otherwise a file in its folder.
        /// </summary>
        public static string GetRelativePath(string relativeTo, string path, bool relativeToIsDirectory)
        {
            if (!relativeToIsDirectory)
            {
                relativeTo = Path.GetDirectoryName(relativeTo);
            }
            var from = new Uri(Path.GetFullPath(relativeTo).TrimEnd(Path.DirectorySeparatorChar) + Path.DirectorySeparatorChar);
            var relative = from.MakeRelativeUri(new Uri(Path.GetFullPath(path)));
            return Uri.UnescapeDataString(relative.ToString()).Replace('/', Path.DirectorySeparatorChar);
        }

        /// <summary>
        /// Combines without checking that the result exists; a rooted path is returned as it is.
        /// </summary>
        public static string GetAbsolutePathUnsafe(string basePath, string path, bool basePathIsDirectory)
        {
            if (!basePathIsDirectory)
            {
                basePath = Path.GetDirectoryName(basePath);
            }
            return Path.GetFullPath(Path.Combine(basePath, path));
        }

        /// <summary>
        /// A GUID without dashes, usable in bookmark and shape names.
        /// </summary>
        public static string CompressGUID(Guid guid)
        {
            return guid.ToString().Replace("-", "");
        }

        #endregion

        #region Images

        public static BitmapSource BitmapToBitmapSource(Bitmap bitmap, bool freeze)
        {
            using (var stream = new MemoryStream())
            {
                bitmap.Save(stream, ImageFormat.Png);
                var image = new BitmapImage();
                image.BeginInit();
                image.CacheOption = BitmapCacheOption.OnLoad;
                image.StreamSource = new MemoryStream(stream.ToArray());
                image.EndInit();
                if (freeze)
                {
                    image.Freeze();
                }
                return image;
            }
        }

        /// <summary>
        /// An icon from an .ico file is taken in the size it holds nearest to width and height;
        /// any other icon is drawn at that size.
        /// </summary>
        public static BitmapSource IconToBitmapSource(Icon icon, int width, int height, bool isIcoFile)
        {
            if (!isIcoFile)
            {
                return BitmapToBitmapSource(new Bitmap(icon.ToBitmap(), width, height), true);
            }
            using (var sized = new Icon(icon, width, height))
            {
                var source = Imaging.CreateBitmapSourceFromHIcon(sized.Handle, Int32Rect.Empty, BitmapSizeOptions.FromWidthAndHeight(width, height));
                source.Freeze();
                return source;
            }
        }

        /// <summary>
        /// Turns the bitmap grey in place; alpha is the most opacity a pixel keeps.
        /// </summary>
        public static void GreyscaleBitmap(Bitmap bitmap, int alpha)
        {
            for (int x = 0; x < bitmap.Width; x++)
            {
                for (int y = 0; y < bitmap.Height; y++)
                {
                    var pixel = bitmap.GetPixel(x, y);
                    var grey = (int)(pixel.R * 0.3 + pixel.G * 0.59 + pixel.B * 0.11);
                    bitmap.SetPixel(x, y, System.Drawing.Color.FromArgb(Math.Min(pixel.A, alpha), grey, grey, grey));
                }
            }
        }

        /// <summary>
        /// The image of the default profile's image field with the given field definition ID, or
        /// null when the profile has none.
        /// </summary>
        public static ImageSource GetCurrentProfileImage(string fieldDefinitionId)
        {
            var repository = ServiceLocator.Current.GetInstance<IRepositoryProxy>();
            var field = repository.GetProfileContainer(repository.DefaultProfileId).Fields
                .FirstOrDefault(f => f.Field.FieldDefinitionId.ToString() == fieldDefinitionId && f.Blob != null);
            var image = field?.Blob.GetImage();
            return image == null ? null : BitmapToBitmapSource(new Bitmap(image), true);
        }

        /// <summary>
        /// Keeps the rectangle's width and sets its height to the image's aspect ratio.
        /// </summary>
        public static Rect CorrectAspectRatio(Rect rect, ImageSource image)
        {
            if (image != null && image.Width > 0)
            {
                rect.Height = rect.Width * image.Height / image.Width;
            }
            return rect;
        }

        #endregion
    }
}
