/*
 * Central static holder for the add-in's shared values: Word style, shape and document-property
 * names, the logger, supported UI cultures, default date formats, WPF icons and three lazily built
 * placeholder maps. Each pattern map field stays null until its property is first read, and the
 * getter then creates the map and fills it with localized names read from Resources at that
 * moment. RecreateSingletons refills the evidence and stamped-files maps in place if they exist,
 * so references held elsewhere see the new entries. The logger and all icons are static field
 * initializers, so a failure converting any one resource makes every static field and property of
 * the class unusable.
 */
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Drawing;
using System.Globalization;
using System.Runtime.InteropServices;
using System.Windows.Media.Imaging;

using NLog;

using JalneTro.AddIn.Shared.OfferOfEvidence.Localization;
using JalneTro.AddIn.Word.OfferOfEvidence.Business;
using JalneTro.AddIn.Word.OfferOfEvidence.Data;

namespace JalneTro.AddIn.Word.OfferOfEvidence {
    /// <summary>
    /// Static, so every member is shared across the whole process and no instance exists.
    /// </summary>
    public static class SingletonProvider {

        #region Constants

        /// <summary>
        /// Word style names, all under the same JalneTroLAW. prefix; the strings themselves are the
        /// identifiers, so any edit changes which style they refer to.
        /// </summary>
        public const string OfferOfEvidenceTableStyleName = "JalneTroLAW.TableStyle";

        public const string OfferOfEvidenceTableCharacterStyle = "JalneTroLAW.TableCharacterStyle";

        public const string OfferOfEvidenceBaseStyleName = "JalneTroLAW.EvidenceBaseStyle";

        public const string OfferOfEvidenceTextStyleName = "JalneTroLAW.EvidenceTextStyle";

        public const string OfferOfEvidencePrefixStyleName = "JalneTroLAW.EvidencePrefixStyle";

        public const string OfferOfEvidenceSuffixStyleName = "JalneTroLAW.EvidenceSuffixStyle";

        public const string MarginStyleName = "JalneTroLAW.MarginStyle";

        public const string NumberingStyleName = "JalneTroLAW.MarginNumberingStyle";

        /// <summary>
        /// This format allows to create links in Word to a bookmark with the value {0}. 
        /// It can be used as a dragdrop format.
        /// </summary>
        public const string WordDragAndDropRTFFormatPreset = @"{{\rtf1 {{\*\bkmkstart {0}}} {{\*\bkmkend {0}}} }}";

        #endregion

        #region Singletons

        /// <summary>
        /// Backing fields for the pattern map properties; null means not built yet, which is also
        /// how RecreateSingletons decides what to refill.
        /// </summary>
        private static PatternMap evidencePatternMap;
        private static PatternMap stampedFilesPatternMap;
        private static PatternMap pRefPatternMap;

        /// <summary>
        /// Backing list for DefaultDateFormats, created on first read.
        /// </summary>
        private static IEnumerable<string> defaultDateFormats;

        /// <summary>
        /// Initialize the logger
        /// </summary>
        public static readonly Logger Logger = LogManager.GetLogger("OfferOfEvidenceLogger");

        /// <summary>
        /// Builds a new read-only list of five neutral cultures on every read, so two reads never
        /// return the same instance; order is English, German, French, Italian, Spanish.
        /// </summary>
        public static ReadOnlyCollection<CultureInfo> AvailableUILanguages {
            get {
                return new ReadOnlyCollection<CultureInfo>(
                    new List<CultureInfo>()
                        {
                            new CultureInfo("en"),
                            new CultureInfo("de"),
                            new CultureInfo("fr"),
                            new CultureInfo("it"),
                            new CultureInfo("es")
                        });
            }
        }

        /// <summary>
        /// Singleton property providing an PatternMap with placeholder patterns for 
        /// all evidence.
        /// </summary>
        public static PatternMap EvidencePatternMap {
            get {
                // First read only: later reads skip this block and return the same instance.
                if (evidencePatternMap == null) {
                    evidencePatternMap = new PatternMap();
                    // The rebuild below clears only SerializablePlaceHolderMap, so this name
                    // survives every later RecreateSingletons call.
                    evidencePatternMap.Name = "EvidencePatternMap";
                    RecreateEvidencePatternMap();
                }
                return evidencePatternMap;
            }
        }

        /// <summary>
        /// Singleton property providing an PatternMap with placeholder patterns for 
        /// all stamped files.
        /// </summary>
        public static PatternMap StampedFilesPatternMap {
            get {
                // Same lazy pattern as EvidencePatternMap, with a single file-name placeholder.
                if (stampedFilesPatternMap == null) {
                    stampedFilesPatternMap = new PatternMap();
                    stampedFilesPatternMap.Name = "StampedFilesPatternMap";
                    RecreateStampedFilesPatternMap();
                }
                return stampedFilesPatternMap;
            }
        }

        /// <summary>
        /// Singleton property providing an PatternMap with placeholder patterns for 
        /// the PRef pattern.
        /// </summary>
        public static PatternMap PRefPatternMap {
            get {
                if (pRefPatternMap == null) {
                    pRefPatternMap = new PatternMap();
                    pRefPatternMap.Name = "PRefPatternMap";
                    RecreatePRefPatternMap();
                }
                return pRefPatternMap;
            }
        }

        private static void RecreatePRefPatternMap() {
            // Assigns a new PatternMap to the field rather than clearing the current one, then
            // adds one entry mapping the localized PRef number name to placeholder {0}.
            pRefPatternMap = new PatternMap();
            pRefPatternMap.AddEntry(Resources.PRefPatternNumber, "{0}", Resources.PRefPatternNumberDescription);
        }

        public static IEnumerable<string> DefaultDateFormats {
            get {
                // Built once; afterwards the same list is returned, exposed as
                // IEnumerable<string>.
                if (defaultDateFormats == null) {
                    CreateDefaultDatePattern();
                }
                return defaultDateFormats;
            }
        }

        private static void CreateDefaultDatePattern() {
            // Custom .NET date format strings: dd and MM pad day and month to two digits, yyyy is
            // the four-digit year, and dddd and MMMM are the full weekday and month names of the
            // culture used when formatting.
            defaultDateFormats = new List<string>()
            {
                "dd.MM.yyyy",
                "dddd, dd. MMMM yyyy",
                "dd. MMMM.yyyy",
                "MMMM yyyy"
            };
        }

        private static void RecreateEvidencePatternMap() {
            // Clearing first keeps a rebuild from adding a second copy of each entry; on the first
            // build from the getter the map is still empty.
            evidencePatternMap.SerializablePlaceHolderMap.Clear();
            // Each entry pairs a localized name and description from Resources with a
            // composite-format placeholder; the indices run from {0} to {12} with no gaps, one per
            // entry, in the order listed.
            evidencePatternMap.AddEntry(Resources.EvidencePatternMapCategory, "{0}", Resources.EvidencePatternMapCategoryDescription);
            evidencePatternMap.AddEntry(Resources.EvidencePatternMapType, "{1}", Resources.EvidencePatternMapTypeDescription);
            evidencePatternMap.AddEntry(Resources.EvidencePatternMapPrefix, "{2}", Resources.EvidencePatternMapPrefixDescription);
            evidencePatternMap.AddEntry(Resources.EvidencePatternMapSuffix, "{3}", Resources.EvidencePatternMapSuffixDescription);
            evidencePatternMap.AddEntry(Resources.EvidencePatternMapDate, "{4}", Resources.EvidencePatternMapDateDescription);
            evidencePatternMap.AddEntry(Resources.EvidencePatternMapDatePrefix, "{5}", Resources.EvidencePatternMapDatePrefixDescription);
            evidencePatternMap.AddEntry(Resources.EvidencePatternMapNumber, "{6}", Resources.EvidencePatternMapNumberDescription);
            evidencePatternMap.AddEntry(Resources.EvidencePatternMapText, "{7}", Resources.EvidencePatternMapTextDescription);
            evidencePatternMap.AddEntry(Resources.EvidencePatternMapFileName, "{8}", Resources.EvidencePatternMapFileNameDescription);
            evidencePatternMap.AddEntry(Resources.EvidencePatternMapFileExt, "{9}", Resources.EvidencePatternMapFileExtDescription);
            evidencePatternMap.AddEntry(Resources.EvidencePatternMapNumberFormat, "{10}", Resources.EvidencePatternMapNumberFormatDescription);
            evidencePatternMap.AddEntry(Resources.EvidencePatternMapCounterPartyNumber, "{11}", Resources.EvidencePatternMapCounterPartyNumberDescription);
            evidencePatternMap.AddEntry(Resources.EvidencePatternMapCourtNumber, "{12}", Resources.EvidencePatternMapCourtNumberDescription);
        }

        private static void RecreateStampedFilesPatternMap() {
            // Cleared for the same reason as the evidence map, then given its only entry.
            stampedFilesPatternMap.SerializablePlaceHolderMap.Clear();
            stampedFilesPatternMap.AddEntry(Resources.StampedFilesPatternMapFileName, "{0}", Resources.StampedFilesPatternMapFileNameDescription);
        }

        /// <summary>
        /// Entry names and descriptions are read from Resources at call time, so calling this again
        /// rebuilds any map already built with the values Resources returns then. The instances stay the same,
        /// so existing references see the new entries.
        /// </summary>
        public static void RecreateSingletons() {
            // The null checks keep this from building maps nobody has read yet; such a map, once
            // first read, gets the Resources values current at that time anyway.
            if (evidencePatternMap != null) {
                RecreateEvidencePatternMap();
            }
            if (stampedFilesPatternMap != null) {
                RecreateStampedFilesPatternMap();
            }
        }

        /// <summary>
        /// Writes one informational line to the shared logger and does nothing else.
        /// </summary>
        public static void RegisterThread() {
            Logger.Info("New Thread started");
        }

        #endregion

        #region Icons

        /// <summary>
        /// Converted once during type initialization into WPF BitmapSource objects so image
        /// controls can use them directly; the second argument is true for every bitmap here.
        /// </summary>
        public static readonly BitmapSource SearchIcon = Utilities.BitmapToBitmapSource(
            Resources.Search, true);

        public static readonly BitmapSource ClearIcon = Utilities.BitmapToBitmapSource(
            Resources.Clear, true);

        public static readonly BitmapSource AddIcon = Utilities.BitmapToBitmapSource(
            Resources.Add1, true);

        public static readonly BitmapSource AutoNumberIcon = Utilities.BitmapToBitmapSource(
            Resources.AutoNumber, true);

        public static readonly BitmapSource NoteasAvailableIcon = Utilities.BitmapToBitmapSource(
            Resources.NotesAvailable, true);

        public static readonly BitmapSource NoteasAvailableIcon_Grey = Utilities.BitmapToBitmapSource(
            Resources.NotesAvailable_Grey, true);

        /// <summary>
        /// Kept as a System.Drawing.Bitmap without conversion, as are LinkIcon and PropertiesIcon.
        /// </summary>
        public static readonly Bitmap DeleteIcon = Resources.Delete1;

        public static readonly BitmapSource InsertIcon = Utilities.BitmapToBitmapSource(
            Resources.Insert1, true);

        public static readonly BitmapSource InsertTableIcon = Utilities.BitmapToBitmapSource(
            Resources.InsertTable, true);

        public static readonly Bitmap LinkIcon = Resources.Link;

        public static readonly BitmapSource PublishIcon = Utilities.BitmapToBitmapSource(
            Resources.Publish1, true);

        public static readonly BitmapSource ExportImportIcon = Utilities.BitmapToBitmapSource(
            Resources.ExportImport, true);

        public static readonly BitmapSource HorizontalAlignementLeftIcon = Utilities.BitmapToBitmapSource(
            Resources.HorizontalAlignementLeft, true);

        public static readonly BitmapSource HorizontalAlignementCenterIcon = Utilities.BitmapToBitmapSource(
            Resources.HorizontalAlignementCenter, true);

        public static readonly BitmapSource HorizontalAlignemenRightIcon = Utilities.BitmapToBitmapSource(
            Resources.HorizontalAlignementRight, true);

        public static readonly BitmapSource VerticalAlignementTopIcon = Utilities.BitmapToBitmapSource(
            Resources.VerticalAlignementTop, true);

        public static readonly BitmapSource VerticalAlignementMiddleIcon = Utilities.BitmapToBitmapSource(
            Resources.VerticalAlignementMiddle, true);

        public static readonly BitmapSource VerticalAlignementBottomIcon = Utilities.BitmapToBitmapSource(
            Resources.VerticalAlignementBottom, true);

        public static readonly Bitmap PropertiesIcon = Resources.Properties;

        public static readonly BitmapSource SettingsIcon = Utilities.BitmapToBitmapSource(
            Resources.Settings1, true);

        public static readonly BitmapSource VariableIcon = Utilities.BitmapToBitmapSource(
            Resources.Variable, true);

        public static readonly BitmapSource AddButtonImage = Utilities.BitmapToBitmapSource(
            Resources.AddButton, true);

        public static readonly BitmapSource DeleteButtonImage = Utilities.BitmapToBitmapSource(
            Resources.DeleteButton, true);

        /// <summary>
        /// Converted from an icon resource at 16 by 16 pixels, unlike the bitmap fields above.
        /// </summary>
        public static readonly BitmapSource WinJurIcon = Utilities.IconToBitmapSource(
            Resources.WinJur2013, 16, 16, isIcoFile: true);

        /// <summary>
        /// Not readonly, so this one icon can be replaced at run time; every other icon field is
        /// fixed after type initialization.
        /// </summary>
        public static BitmapSource OfferOfEvidenceIcon = Utilities.BitmapToBitmapSource(
            Resources.OfferOfEvidenceJalneTroAdImage, true);

        /// <summary>
        /// Standard Windows system icons converted at 256 by 256 pixels.
        /// </summary>
        public static readonly BitmapSource ExclamationIcon = Utilities.IconToBitmapSource(
            SystemIcons.Exclamation, 256, 256, isIcoFile: true);

        public static readonly BitmapSource ErrorIcon = Utilities.IconToBitmapSource(
            SystemIcons.Error, 256, 256, isIcoFile: true);

        public static readonly BitmapSource InfoIcon = Utilities.IconToBitmapSource(
            SystemIcons.Information, 256, 256, isIcoFile: true);

        #endregion

        /// <summary>
        /// Carriage return and line feed, in a form ready for string.Trim or string.Split.
        /// </summary>
        public static readonly char[] LineControlWhitespaces = { '\r', '\n' };

        #region Constants

        /// <summary>
        /// Must be a compile-time constant because it sizes ExceptionInformation inside the
        /// MarshalAs attribute below.
        /// </summary>
        private const int EXCEPTION_MAXIMUM_PARAMETERS = 15;

        public const string NumberingShapeNamePrefix = "OOEMarg_";

        /// <summary>
        /// Formatting {0} as 3 yields OOEMargBookmark3_, which starts with
        /// NumberingShapeBookmarkPrefix; the trailing underscore keeps the name for 3 from being a
        /// prefix of the name for 31.
        /// </summary>
        public const string NumberingShapeBookmarkPattern = "OOEMargBookmark{0}_";

        public const string NumberingShapeBookmarkPrefix = "OOEMargBookmark";

        public const string OfferOfEvidenceStartNumberDocProperty = "OfferOfEvidenceParagraphStartNumber";

        public const string OfferOfEvidenceNextParagraphNumberDocProperty = "OfferOfEvidenceNextParagraphNumber";

        public const string OfferOfEvidenceKeepAlwaysUpToDateDocProperty = "OfferOfEvidenceKeepAlwaysUpToDate";

        public const string OfferOfEvidenceParagraphHorizontalDocProperty = "OfferOfEvidencePNHorizontalMargin";

        public const string OfferOfEvidenceParagraphVerticalDocProperty = "OfferOfEvidencePNVerticalMargin";

        public const string OfferOfEvidencePRefPattern = "OfferOfEvidencePRefPattern";

        public const string OfferOfEvidencePRefSearchAll = "OfferOfEvidencePRefSearchAll";

        #endregion

        #region Exceptions

        /// <summary>
        /// Sequential layout with Pack = 1 places fields back to back without alignment padding, so
        /// offsets depend only on field order and size.
        /// </summary>
        [StructLayout(LayoutKind.Sequential, Pack = 1)]
        private struct EXCEPTION_RECORD {
            public uint ExceptionCode;
            public uint ExceptionFlags;
            public IntPtr pExceptionRecord;
            public IntPtr ExceptionAddress;
            public uint NumberParameters;
            /// <summary>
            /// ByValArray embeds exactly 15 uint values inline in the structure instead of a
            /// pointer to an array.
            /// </summary>
            [MarshalAs(UnmanagedType.ByValArray, SizeConst = EXCEPTION_MAXIMUM_PARAMETERS)]
            public uint[] ExceptionInformation;
        }

        /// <summary>
        /// Field order matches the Win32 EXCEPTION_POINTERS structure: a pointer to the exception
        /// record followed by a pointer to the thread context record.
        /// </summary>
        public struct EXCPointers {
            public IntPtr pExceptionRecord;
            public IntPtr pContextRecord;
        }
        #endregion
    }
}
