/*
 * Holds the serializable settings for the offer-of-evidence Word add-in: the evidence list,
 * categories, evidence types, languages, Word style references, tables, stamp options and file
 * naming. Most settable properties store the new value and then raise a Prism property-changed
 * notification so that bound views refresh. CultureInfo properties are marked XmlIgnore and travel
 * through XML as integer LCID properties, which rebuild CultureInfo objects when the XML is read.
 * CreateDefault fills a freshly constructed root with built-in categories, four languages,
 * evidence types and patterns that are converted through the shared pattern map. PatternMap
 * translates text between readable placeholders and format keys in both directions, while
 * StampInfo, StyleRef, Table and TypeCategoryFilter hold nested settings.
 */
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Drawing;
using System.Globalization;
using System.IO;
using System.Linq;
using System.Threading;
using System.Windows;
using System.Windows.Media;
using System.Windows.Media.Imaging;
using System.Xml.Serialization;
using JalneTro.AddIn.Shared.OfferOfEvidence.Localization;
using JalneTro.AddIn.Word.OfferOfEvidence.FileRepository;
using Microsoft.Practices.Prism.ViewModel;

namespace JalneTro.AddIn.Word.OfferOfEvidence.Data
{
    /// <summary>
    /// Root of the add-in settings. Field initializers supply the defaults, and they also apply on
    /// XML load: XmlSerializer calls the parameterless constructor and then overwrites only the
    /// elements present in the XML, so a value absent from an older file keeps its initializer
    /// value.
    /// </summary>
    [Serializable]
    public class OfferOfEvidenceDataRoot : NotificationObject
    {
        /// <summary>
        /// The collection is created inline so callers can add to it without a null check; later
        /// edits to its contents are reported by the collection itself, not by this class.
        /// </summary>
        private ObservableCollection<Evidence> allEvidence = new ObservableCollection<Evidence>();

        /// <summary>
        /// ObservableCollection containing different categories
        /// </summary>
        private ObservableCollection<string> categories = new ObservableCollection<string>();

        /// <summary>
        /// Current culture of the Local Module
        /// </summary>
        private CultureInfo defaultLanguage;

        /// <summary>
        /// Cultures offered for documents. This list is not written to XML directly; LanguageIDs
        /// carries it as LCIDs.
        /// </summary>
        private ObservableCollection<CultureInfo> languages = new ObservableCollection<CultureInfo>();

        /// <summary>
        /// ObservableCollection containing different types
        /// </summary>
        private ObservableCollection<EvidenceType> types = new ObservableCollection<EvidenceType>();

        private Version version = Version.Parse("1.0.0.0");

        /// <summary>
        ///     UI-Language of the Local Module
        /// </summary>
        private CultureInfo uiLanguage;

        /// <summary>
        ///     List of Tables
        /// </summary>
        private ObservableCollection<Table> tables = new ObservableCollection<Table>();

        // Insertion
        private InsertionBehaviour insertionBehaviour = InsertionBehaviour.InsertOneCompletlyThenCREF;

        // Style
        private string dateFormat;

        /// <summary>
        /// Created empty here; CreateDefault fills in its patterns, and the witness type copies
        /// several of them.
        /// </summary>
        private EvidenceStyle defaultStyle = new EvidenceStyle();

        // Stamp
        private StampInfo stampInfo;

        /// <summary>
        /// Each of these constructor calls uses the name overload of StyleRef, so IsBuiltInStyle
        /// stays false and the style is looked up by this local name.
        /// </summary>
        private StyleRef evidenceBaseStyle = new StyleRef("JalneTroLAW.EvidenceBaseStyle");

        private StyleRef evidenceIntroStyle = new StyleRef("JalneTroLAW.EvidencePrefixStyle");

        private StyleRef evidenceNumberStyle = new StyleRef("JalneTroLAW.EvidenceSuffixStyle");

        private StyleRef evidenceTextStyle = new StyleRef("JalneTroLAW.EvidenceTextStyle");

        /// <summary>
        /// Defaults to true for new and loaded instances alike unless the XML says otherwise.
        /// </summary>
        private bool groupEvidence = true;

        // Files 
        private bool autoPlaceEvidenceFiles = true;

        /// <summary>
        /// Default folder name for stamped files, taken from the localized resources in effect when
        /// the object is constructed.
        /// </summary>
        private string stampedFileRepository = Resources.StampedFilesRepository;

        private bool numberByType = true;

        /// <summary>
        /// Not initialized, so it starts as the enum member with value zero.
        /// </summary>
        private SortMethod sortMethod;
        private string documentPath;
        /// <summary>
        /// Default naming template built from brace-indexed placeholders in the style of
        /// string.Format.
        /// </summary>
        private string outputNaming = "{10}-{1}_{8}{9}";
        /// <summary>
        /// Default starting number; StartNumber starts counting at 1 unless changed.
        /// </summary>
        private int startNumber = 1;
        /// <summary>
        /// The repository entry starts with only its relative path set, taken from the resources.
        /// </summary>
        private RepositoryTable fileRepositoryTable = new RepositoryTable { RelativePath = Resources.FileRepository };
        private string datePrefix = Resources.EvidenceDatePrefixDefault;

        /// <summary>
        /// Returns/Sets insertion behaviour
        /// </summary>
        public InsertionBehaviour InsertionBehaviour
        {
            get => insertionBehaviour;
            set
            {
                insertionBehaviour = value;
                // Prism's NotificationObject reads the property name out of the lambda, so the
                // raised name stays correct if the property is renamed.
                RaisePropertyChanged(() => InsertionBehaviour);
            }
        }

        /// <summary>
        /// List that contains all the evidence
        /// </summary>
        public ObservableCollection<Evidence> AllEvidence
        {
            get => allEvidence;
            set
            {
                // Replacing the instance raises the AllEvidence notification, while Add or Remove
                // on the existing collection is reported through its own collection-changed event.
                allEvidence = value;
                RaisePropertyChanged(() => AllEvidence);
            }
        }

        /// <summary>
        /// Returns/Sets category of evidences
        /// </summary>
        public ObservableCollection<string> Categories
        {
            get => categories;
            set
            {
                categories = value;
                RaisePropertyChanged(() => Categories);
            }
        }

        /// <summary>
        /// Languages supported by the AddIn
        /// </summary>
        [XmlIgnore]
        public ObservableCollection<CultureInfo> Languages
        {
            get => languages;
            set
            {
                languages = value;
                RaisePropertyChanged(() => Languages);
                // LanguageIDs is computed from the same field, so it is announced as changed too.
                RaisePropertyChanged(() => LanguageIDs);
            }
        }

        /// <summary>
        /// XML form of Languages. The getter projects each culture to its LCID, so the neutral
        /// cultures de, fr, en and it from CreateDefault become 7, 12, 9 and 16; the setter builds
        /// a new CultureInfo per id.
        /// </summary>
        public int[] LanguageIDs
        {
            // A new array is built on every read, so changes to the returned array do not reach
            // the culture list.
            get => languages.Select(c => c.LCID).ToArray();
            // The assignment replaces the whole collection instance; new CultureInfo(int) throws
            // CultureNotFoundException for an id the system does not know, which aborts the load.
            set => languages = new ObservableCollection<CultureInfo>(value.Select(s => new CultureInfo(s)));
        }

        /// <summary>
        /// Returns/Sets evidence types
        /// </summary>
        public ObservableCollection<EvidenceType> Types
        {
            get => types;
            set
            {
                types = value;
                RaisePropertyChanged(() => Types);
            }
        }

        /// <summary>
        /// Returns/Sets default language
        /// </summary>
        [XmlIgnore]
        public CultureInfo DefaultLanguage
        {
            get => defaultLanguage;
            set
            {
                defaultLanguage = value;
                RaisePropertyChanged(() => DefaultLanguage);
                RaisePropertyChanged(() => DefaultLanguageID);
            }
        }

        /// <summary>
        /// Returns UI Language
        /// </summary>
        [XmlIgnore]
        public CultureInfo UILanguage
        {
            get => uiLanguage;
            set
            {
                // Returning early when the culture is unchanged skips resetting the thread
                // cultures and sending notifications that report nothing new.
                if (Equals(uiLanguage, value))
                {
                    return;
                }

                uiLanguage = value;

                // The UI culture controls which localized resources are used, while CurrentCulture
                // controls number and date formatting. Only the calling thread is affected.
                // CreateSpecificCulture turns a neutral name into a specific culture, for example
                // de into de-DE, because formatting works with a specific culture.
                Thread.CurrentThread.CurrentUICulture = value;
                Thread.CurrentThread.CurrentCulture = CultureInfo.CreateSpecificCulture(value.Name);

                RaisePropertyChanged(() => UILanguage);
                RaisePropertyChanged(() => UILanguageID);
            }
        }

        /// <summary>
        /// XML form of DefaultLanguage. The getter needs defaultLanguage to be set first, either by
        /// CreateDefault or by an earlier assignment. The setter goes through the DefaultLanguage
        /// property, so both notifications fire.
        /// </summary>
        public int DefaultLanguageID
        {
            get => defaultLanguage.LCID;
            set => DefaultLanguage = new CultureInfo(value);
        }

        /// <summary>
        /// XML form of UILanguage. The setter goes through UILanguage, so loading a UILanguageID
        /// from XML also switches the current thread's UI and formatting cultures.
        /// </summary>
        public int UILanguageID
        {
            get => uiLanguage.LCID;
            set => UILanguage = new CultureInfo(value);
        }

        /// <summary>
        /// Returns/Sets Version from Configuration
        /// </summary>
        public Version Version
        {
            get => version;
            set
            {
                version = value;
                RaisePropertyChanged(() => Version);
            }
        }

        public ObservableCollection<Table> Tables
        {
            get => tables;
            set
            {
                tables = value;
                RaisePropertyChanged(() => Tables);
            }
        }

        /// <summary>
        /// Intended for a freshly constructed root. It appends to the existing collections instead
        /// of replacing them, so a second call adds every category, language and type again. It
        /// writes fields directly, so no change notifications are raised.
        /// </summary>
        public void CreateDefault()
        {
            // One of the three sortings
            categories.Add(Resources.DefaultCategoryOfferOfEvidence);
            // The two default categories come from localized resources, so their text depends on
            // the UI culture active when this runs.
            categories.Add(Resources.DefaultCategoryThirdParty);

            // Culture of Document
            languages.Add(new CultureInfo("de"));
            // Neutral cultures are used here, without a region.
            languages.Add(new CultureInfo("fr"));
            languages.Add(new CultureInfo("en"));
            languages.Add(new CultureInfo("it"));

            // Both fields take the thread's current UI culture. Assigning the field rather than
            // the UILanguage property leaves the thread cultures as they are.
            defaultLanguage = uiLanguage = Thread.CurrentThread.CurrentUICulture;

            // Styles
            defaultStyle.CRefEvidencePattern = SingletonProvider
                .EvidencePatternMap.Format(Resources.DefaultCRefEvidencePattern);
            // Each default pattern is passed through the shared pattern map's Format, so what gets
            // stored is the format-key form of the resource text.
            defaultStyle.PrimaryPattern.TextEvidencePattern = SingletonProvider
                .EvidencePatternMap.Format(Resources.DefaultTextEvidencePattern);
            defaultStyle.PrimaryPattern.SuffixEvidencePattern = SingletonProvider
                .EvidencePatternMap.Format(Resources.DefaultSuffixEvidencePattern);
            // The line prefix is stored as written, without placeholder conversion.
            defaultStyle.PrimaryPattern.EvidenceLinePrefix = Resources.EvidenceLinePrefixValue;
            // The secondary pattern starts with the same text and suffix patterns as the primary
            // one.
            defaultStyle.SecondaryPattern.TextEvidencePattern = SingletonProvider
                .EvidencePatternMap.Format(Resources.DefaultTextEvidencePattern);
            defaultStyle.SecondaryPattern.SuffixEvidencePattern = SingletonProvider
                .EvidencePatternMap.Format(Resources.DefaultSuffixEvidencePattern);
            defaultStyle.SecondaryPattern.EvidenceLinePrefix = Resources.EvidenceLinePrefixValue;

            // Types
            types.Add(new EvidenceType(Resources.DefaultTypeAttachement));
            types.Add(new EvidenceType(Resources.DefaultTypeExpert));
            types.Add(new EvidenceType(Resources.DefaultTypeExpertise));
            types.Add(new EvidenceType(Resources.DefaultTypeJudicialInspection));
            types.Add(new EvidenceType(Resources.DefaultTypePartyQuestionnaire));
            types.Add(new EvidenceType(Resources.DefaultTypeSubponea));
            types.Add(new EvidenceType(Resources.DefaultTypeWithoutAnnotation));
            // The witness type is the only default type with its own settings; each of the others
            // is built from a name alone.
            var witness = new EvidenceType(Resources.DefaultTypeWitness)
            {
                HasOwnSettings = true
            };
            // The witness style reuses the default reference, text and line-prefix patterns; only
            // its suffix comes from the witness-specific resource. Strings are immutable, so
            // sharing these references ties nothing together.
            witness.Style.CRefEvidencePattern = defaultStyle.CRefEvidencePattern;
            witness.Style.PrimaryPattern.EvidenceLinePrefix = defaultStyle.PrimaryPattern.EvidenceLinePrefix;
            witness.Style.PrimaryPattern.SuffixEvidencePattern =
                SingletonProvider.EvidencePatternMap.Format(Resources.DefaultWitnessSuffixEvidencePattern);
            witness.Style.PrimaryPattern.TextEvidencePattern = defaultStyle.PrimaryPattern.TextEvidencePattern;
            // The secondary parts are copied from the default primary pattern, which was given the
            // same values as the secondary one above, so the result matches.
            witness.Style.SecondaryPattern.EvidenceLinePrefix = defaultStyle.PrimaryPattern.EvidenceLinePrefix;
            witness.Style.SecondaryPattern.SuffixEvidencePattern =
                SingletonProvider.EvidencePatternMap.Format(Resources.DefaultWitnessSuffixEvidencePattern);
            witness.Style.SecondaryPattern.TextEvidencePattern = defaultStyle.PrimaryPattern.TextEvidencePattern;
            // The witness type is added last, after its style has been filled in.
            types.Add(witness);

            // A new StampInfo brings its own field defaults: a disabled stamp, first page only,
            // top spacing 60 and font size 20.
            stampInfo = new StampInfo();

            // Custom .NET date format: two-digit day, two-digit month and four-digit year,
            // separated by dots.
            dateFormat = "dd.MM.yyyy";
        }

        /// <summary>
        /// Group identical evidence bodies
        /// </summary>
        public bool GroupEvidence { get => groupEvidence; set { groupEvidence = value; RaisePropertyChanged(() => GroupEvidence); } }

        /// <summary>
        /// Returns/Sets Default Style 
        /// </summary>
        public EvidenceStyle DefaultStyle
        {
            get => defaultStyle;
            set
            {
                defaultStyle = value;
                RaisePropertyChanged(() => DefaultStyle);
            }
        }

        /// <summary>
        /// Returns/Sets DateFormat
        /// </summary>
        public string DateFormat
        {
            get => dateFormat;
            set
            {
                dateFormat = value;
                RaisePropertyChanged(() => DateFormat);
            }
        }

        /// <summary>
        /// Stamp Information
        /// </summary>
        public StampInfo StampInfo
        {
            get => stampInfo;
            set
            {
                stampInfo = value;
                RaisePropertyChanged(() => StampInfo);
            }
        }

        /// <summary>
        /// Automatically create a folder to store evidence attachments and add them when inserting offer of evidence
        /// </summary>
        public bool AutoPlaceEvidenceFiles
        {
            get => autoPlaceEvidenceFiles;
            set
            {
                autoPlaceEvidenceFiles = value;
                RaisePropertyChanged(() => AutoPlaceEvidenceFiles);
            }
        }

        /// <summary>
        /// Raferemce formatting for the evidence base paragraph
        /// </summary>
        public StyleRef EvidenceBaseStyle { get => evidenceBaseStyle; set { evidenceBaseStyle = value; RaisePropertyChanged(() => EvidenceBaseStyle); } }


        /// <summary>
        /// Reference formatting for the evidence intro
        /// </summary>
        public StyleRef EvidenceIntroStyle { get => evidenceIntroStyle; set { evidenceIntroStyle = value; RaisePropertyChanged(() => EvidenceIntroStyle); } }

        /// <summary>
        /// Reference formatting for the evidence number
        /// </summary>
        public StyleRef EvidenceNumberStyle { get => evidenceNumberStyle; set { evidenceNumberStyle = value; RaisePropertyChanged(() => EvidenceNumberStyle); } }

        /// <summary>
        /// Reference formatting for the evidence text
        /// </summary>
        public StyleRef EvidenceTextStyle { get => evidenceTextStyle; set { evidenceTextStyle = value; RaisePropertyChanged(() => EvidenceTextStyle); } }

        /// <summary>
        /// Returns/Sets sort method
        /// </summary>
        public SortMethod SortMethod
        {
            get => sortMethod;
            set { sortMethod = value; }
        }

        /// <summary>
        /// If true Evidence is numbered Per Type Otherwise All Evidence Is Numbered
        /// </summary>
        public bool NumberPerType { get => numberByType; set { numberByType = value; RaisePropertyChanged(() => NumberPerType); } }

        /// <summary>
        /// Returns Folder where evidence attachments are stored
        /// </summary>
        public string StampedFilesRepository { get => stampedFileRepository; set { stampedFileRepository = value; RaisePropertyChanged(() => StampedFilesRepository); } }

        /// <summary>
        /// Returns/Sets path to the followign document
        /// </summary>
        public string DocumentPath
        {
            get => documentPath;
            set
            {
                documentPath = value;
                RaisePropertyChanged(() => DocumentPath);
            }
        }

        /// <summary>
        /// Returns/Sets file Name of the print
        /// </summary>
        public string OutputNaming
        {
            get => outputNaming;
            set
            {
                outputNaming = value;
                RaisePropertyChanged(() => OutputNaming);
            }
        }

        /// <summary>
        /// Returns/Sets Entry used to save Path Relation to DMS
        /// </summary>
        public RepositoryTable FileRepositoryTable
        {
            get => fileRepositoryTable;
            set => fileRepositoryTable = value;
        }

        /// <summary>
        /// Returns/Sets start number of the current prints.
        /// </summary>
        public int StartNumber
        {
            get => startNumber;
            set
            {
                startNumber = value;
                RaisePropertyChanged(() => StartNumber);
            }
        }

        /// <summary>
        /// Returns Date Prefix of Evidence.  
        /// </summary>
        public string DatePrefix
        {
            get => datePrefix;
            set
            {
                datePrefix = value;
                RaisePropertyChanged(() => DatePrefix);
            }
        }
    }

    /// <summary>
    /// Two-way placeholder translation. Format replaces each entry's Key with its Value, and
    /// Unformat replaces each Value with its Key. Both apply the entries in collection order.
    /// </summary>
    [Serializable]
    public class PatternMap : NotificationObject
    {
        /// <summary>
        /// Display name of the map; it plays no part in the translation.
        /// </summary>
        private string name;

        /// <summary>
        ///     Format PlaceHolder Pattern to sdt Keys
        /// </summary>
        /// <param name="input">Input String</param>
        /// <returns></returns>
        public string Format(string input)
        {
            // StringBuilder.Replace changes every occurrence of the key, and each later entry
            // works on the result of the earlier ones. For example, with the entries [A]→{0} and
            // [B]→{1}, the text "[A]/[B]" becomes "{0}/{1}". A null input gives an empty string.
            // Each Key must be non-empty, because Replace rejects an empty or null search value.
            var builder = new System.Text.StringBuilder(input);
            foreach (var placeHolderEntry in placeHolderMap)
            {
                builder.Replace(placeHolderEntry.Key, placeHolderEntry.Value);
            }

            return builder.ToString();
        }

        /// <summary>
        ///     Placeholder map used for serialization
        /// </summary>
        public ObservableCollection<PatternEntry> SerializablePlaceHolderMap
        {
            // Exposes the same collection instance that Format and Unformat read, so XmlSerializer
            // fills the live map when it loads.
            get => placeHolderMap;
            set
            {
                placeHolderMap = value;
                RaisePropertyChanged(() => SerializablePlaceHolderMap);
            }
        }

        /// <summary>
        ///     Format SdtkeyPattern to placeHolders
        /// </summary>
        /// <param name="formatString">Input String</param>
        /// <returns></returns>
        public string Unformat(string formatString)
        {
            // Runs the reverse of Format. If one entry's Value contains another entry's Key, or
            // the other way round, the round trip can change text that was there before Format
            // ran.
            var builder = new System.Text.StringBuilder(formatString);
            foreach (var placeHolderEntry in placeHolderMap)
            {
                builder.Replace(placeHolderEntry.Value, placeHolderEntry.Key);
            }

            return builder.ToString();
        }

        /// <summary>
        /// Entries are appended without checking for duplicates. When two entries share a Key, the
        /// first one replaces all occurrences and the later one finds nothing left to replace.
        /// </summary>
        public void AddEntry(string readablePlaceHolder, string formatPlaceHolder, string description)
        {
            placeHolderMap.Add(new PatternEntry
            {
                Key = readablePlaceHolder,
                Value = formatPlaceHolder,
                Description = description
            });
        }

        public string Name { get => name; set { name = value; RaisePropertyChanged(() => Name); } }

        /// <summary>
        /// Initialized inline, so AddEntry and XML loading have a collection to fill.
        /// </summary>
        private ObservableCollection<PatternEntry> placeHolderMap = new ObservableCollection<PatternEntry>() ;
    }

    /// <summary>
    /// One translation row. Only Key and Value are used by Format and Unformat; Description is
    /// carried along with the entry.
    /// </summary>
    [Serializable]
    public class PatternEntry
    {
        public string Key { get; set; }

        public string Description { get; set; }

        public string Value { get; set; }
    }

    /// <summary>
    /// Settings for a stamp made of an image and text. Rect here is the WPF System.Windows.Rect,
    /// built from x, y, width and height, so both rectangles start at position 10,10 with size 100
    /// by 100.
    /// </summary>
    [Serializable]
    public class StampInfo : NotificationObject
    {
        private string stampImagePath;
        /// <summary>
        /// Encoded image data. GetStampInfoImageSource decodes it on each call.
        /// </summary>
        private byte[] stampImageBytes;
        private Rect imageRectangle = new Rect(10, 10, 100, 100);

        private PositionOrigin positionOrigin;

        private Rect textRectangle = new Rect(10, 10, 100, 100);

        private string textPattern;

        #region Positioning

        private StampImageType stampImageType;

        private bool stampFirstPageOnly = true;

        private double bottomSideSpacing;

        private double leftSideSpacing;

        private double rightSideSpacing;

        /// <summary>
        /// Top spacing defaults to 60 and the other three sides to 0.
        /// </summary>
        private double topSideSpacing = 60;

        #endregion

        #region Textstyle

        /// <summary>
        /// Takes the name of the Windows Forms default font at the time the object is constructed.
        /// </summary>
        private string fontFamily = System.Drawing.SystemFonts.DefaultFont.FontFamily.Name;

        private int fontStyle;

        private double fontSize = 20; // Default size 

        /// <summary>
        /// Black as ARGB is 0xFF000000, which in a signed int is -16777216.
        /// </summary>
        private int fontColor = System.Drawing.Color.Black.ToArgb(); // Default Color

        #endregion

        /// <summary>
        /// Starts false, so a new stamp is switched off until it is enabled.
        /// </summary>
        private bool isEnabled;

        /// <summary>
        /// Returns/Sets Image rectangle
        /// </summary>
        public Rect ImageRectangle
        {
            get => imageRectangle;
            set
            {
                imageRectangle = value;
                RaisePropertyChanged(() => ImageRectangle);
            }
        }

        public Rect TextRectangle
        {
            get => textRectangle;
            set
            {
                textRectangle = value;
                RaisePropertyChanged(() => TextRectangle);
            }
        }

        /// <summary>
        /// Returns/Sets path to the image
        /// </summary>
        public string ImagePath
        {
            get => stampImagePath;
            set => stampImagePath = value;
        }

        /// <summary>
        /// Returns Position Origin
        /// </summary>
        public PositionOrigin PositionOrigin
        {
            get => positionOrigin;
            set
            {
                positionOrigin = value;
                RaisePropertyChanged(() => PositionOrigin);
            }
        }

        /// <summary>
        /// Stamp only the first page
        /// </summary>
        public bool StampFirstPageOnly
        {
            get => stampFirstPageOnly;
            set
            {
                stampFirstPageOnly = value;
                RaisePropertyChanged(() => StampFirstPageOnly);
            }
        }

        /// <summary>
        ///     Text Pattern that will be printed onto the pdf
        /// </summary>
        public string TextPattern
        {
            get => textPattern;
            set
            {
                textPattern = value;
                RaisePropertyChanged(() => TextPattern);
            }
        }

        #region StampPositioning

        /// <summary>
        /// Returns/Sets left side spacing
        /// </summary>
        public double LeftSideSpacing
        {
            get => leftSideSpacing;
            set
            {
                leftSideSpacing = value;
                RaisePropertyChanged(() => LeftSideSpacing);
            }
        }

        /// <summary>
        /// Returns/Sets top side spacing
        /// </summary>
        public double TopSideSpacing
        {
            get => topSideSpacing;
            set
            {
                topSideSpacing = value;
                RaisePropertyChanged(() => TopSideSpacing);
            }
        }

        /// <summary>
        /// Returns/Sets right side spacing
        /// </summary>
        public double RightSideSpacing
        {
            get => rightSideSpacing;
            set
            {
                rightSideSpacing = value;
                RaisePropertyChanged(() => RightSideSpacing);
            }
        }

        /// <summary>
        /// Returns/Sets bottom side spacing
        /// </summary>
        public double BottomSideSpacing
        {
            get => bottomSideSpacing;
            set
            {
                bottomSideSpacing = value;
                RaisePropertyChanged(() => BottomSideSpacing);
            }
        }

        #endregion

        #region Text Style

        /// <summary>
        /// Returns/Sets font style
        /// </summary>
        public int FontStyle
        {
            get => fontStyle;
            set
            {
                fontStyle = value;
                RaisePropertyChanged(() => FontStyle);
            }
        }

        /// <summary>
        /// Returns/Sets font
        /// </summary>
        public string FontFamily
        {
            get => fontFamily;
            set
            {
                fontFamily = value;
                RaisePropertyChanged(() => FontFamily);
            }
        }

        /// <summary>
        /// Returns/Sets font size
        /// </summary>
        public double FontSize { get => fontSize; set { fontSize = value; RaisePropertyChanged(() => FontSize); } }

        /// <summary>
        /// Returns/Sets font Color
        /// </summary>
        public int FontColor
        {
            get => fontColor;
            set
            {
                fontColor = value;
                RaisePropertyChanged(() => FontColor);
            }
        }

        #endregion

        /// <summary>
        /// Returns, if stamp information is complete #
        /// </summary>
        public bool IsEnabled { get => isEnabled; set { isEnabled = value; RaisePropertyChanged(() => IsEnabled); } }

        /// <summary>
        /// Returns/Sets bytes for the image
        /// </summary>
        public byte[] StampImageBytes
        {
            get => stampImageBytes;
            set
            {
                stampImageBytes = value;
                RaisePropertyChanged(() => StampImageBytes);
            }
        }

        /// <summary>
        /// Create Image Source for the stored stamp bytes
        /// </summary>
        /// <returns>ImageSource</returns>
        public ImageSource GetStampInfoImageSource()
        {
            // With no stored bytes the method returns null instead of an empty image.
            if (stampImageBytes == null)
            {
                return null;
            }

            // StreamSource has to be set between BeginInit and EndInit. EndInit throws if the
            // bytes are not an image format that WPF can decode.
            var image = new BitmapImage();
            image.BeginInit();
            image.StreamSource = new MemoryStream(stampImageBytes);
            image.EndInit();

            return image;
        }

        /// <summary>
        /// Returns/sets Stampimagetype
        /// </summary>
        public StampImageType StampImageType
        {
            get => stampImageType;
            set
            {
                stampImageType = value;
                RaisePropertyChanged(() => StampImageType);
            }
        }
    }

    /// <summary>
    /// Refers to a Word style either by its local name or by a built-in style number;
    /// IsBuiltInStyle tells which of the two is in use. The parameterless constructor is needed for
    /// XML loading.
    /// </summary>
    [Serializable]
    public class StyleRef : NotificationObject
    {
        private string nameLocal;
        private bool isBuiltInStyle;
        private int builtInStyle;

        public StyleRef()
        {
        }

        /// <summary>
        /// Name-based reference: IsBuiltInStyle stays false and BuiltInStyle stays 0.
        /// </summary>
        public StyleRef(string nameLocal)
        {
            this.nameLocal = nameLocal;
        }

        /// <summary>
        /// Number-based reference: the flag is set to true and NameLocal stays null.
        /// </summary>
        public StyleRef(int builtInStyle)
        {
            this.builtInStyle = builtInStyle;
            isBuiltInStyle = true;
        }

        public string NameLocal
        {
            get => nameLocal;
            set
            {
                nameLocal = value;
                RaisePropertyChanged(() => NameLocal);
            }
        }

        public bool IsBuiltInStyle
        {
            get => isBuiltInStyle;
            set
            {
                isBuiltInStyle = value;
                RaisePropertyChanged(() => IsBuiltInStyle);
            }
        }

        public int BuiltInStyle
        {
            get => builtInStyle;
            set
            {
                builtInStyle = value;
                RaisePropertyChanged(() => BuiltInStyle);
            }
        }
    }

    [Serializable]
    public class Table : BookmarkIdentifier
    {
        /// <summary>
        /// Each filter pairs a type name with a list of category names. All of the table's fields
        /// start null, because this class sets no defaults.
        /// </summary>
        private ObservableCollection<TypeCategoryFilter> listCriterias;
        private string title;
        private string preTableText;
        private string postTableText;
        private StyleRef titleStyle;
        private StyleRef preTableTextStyle;
        private StyleRef postTableTextStyle;
        private StyleRef tableStyle;
        private string tableEntryPattern;

        /// <summary>
        ///     Returns/Sets criteria of the table
        /// </summary>
        public ObservableCollection<TypeCategoryFilter> ListCriterias
        {
            get => listCriterias;
            set
            {
                listCriterias = value;
                RaisePropertyChanged(() => ListCriterias);
            }
        }

        /// <summary>
        ///     Returns/Sets Title of the Table
        /// </summary>
        public string Title
        {
            get => title;
            set
            {
                title = value;
                RaisePropertyChanged(() => Title);
            }
        }

        /// <summary>
        ///     Returns/Sets text prefixing the table
        /// </summary>
        public string PreTableText
        {
            get => preTableText;
            set
            {
                preTableText = value;
                RaisePropertyChanged(() => PreTableText);
            }
        }

        /// <summary>
        ///     Returns/Sets text suffixing the table
        /// </summary>
        public string PostTableText
        {
            get => postTableText;
            set
            {
                postTableText = value;
                RaisePropertyChanged(() => PostTableText);
            }
        }

        /// <summary>
        ///     Returns/Sets stylereference of the table title
        /// </summary>
        public StyleRef TitleStyle { get => titleStyle; set { titleStyle = value; RaisePropertyChanged(() => TitleStyle); } }

        /// <summary>
        ///     Returns/Sets stylereference of the text above the table
        /// </summary>
        public StyleRef PreTableTextStyle { get => preTableTextStyle; set { preTableTextStyle = value; RaisePropertyChanged(() => PreTableTextStyle); } }

        /// <summary>
        ///     Returns/Sets stylereference of the text below the table
        /// </summary>
        public StyleRef PostTableTextStyle { get => postTableTextStyle; set { postTableTextStyle = value; RaisePropertyChanged(() => PostTableTextStyle); } }

        /// <summary>
        ///     Returns/Sets stylereference ofthe table
        /// </summary>
        public StyleRef TableStyle
        {
            get => tableStyle;
            set
            {
                tableStyle = value;
                RaisePropertyChanged(() => TableStyle);
            }
        }

        /// <summary>
        ///     Returns/Sets pattern to format the evidece entries in the table. Can contain all kind of placeholders, text,
        ///     linebreaks etc..
        /// </summary>
        public string TableEntryPattern
        {
            get => tableEntryPattern;
            set
            {
                tableEntryPattern = value;
                RaisePropertyChanged(() => TableEntryPattern);
            }
        }
    }

    /// <summary>
    /// Pairs an evidence type name with a list of category names. Both start null until they are
    /// assigned.
    /// </summary>
    [Serializable]
    public class TypeCategoryFilter : NotificationObject
    {
        private string type;
        private ObservableCollection<string> categories;

        /// <summary>
        ///     Returns/Sets Type
        /// </summary>
        public string Type
        {
            get => type;
            set
            {
                type = value;
                RaisePropertyChanged(() => Type);
            }
        }

        /// <summary>
        ///     Returns/Sets Categories
        /// </summary>
        public ObservableCollection<string> Categories
        {
            get => categories;
            set
            {
                categories = value;
                RaisePropertyChanged(() => Categories);
            }
        }

        /// <summary>
        /// Builds a copy with its own categories collection, so adding or removing categories on
        /// the copy leaves the original untouched. Copying the strings themselves is enough because
        /// strings are immutable. It writes the fields directly, so no notifications fire, and
        /// categories must be non-null, because the ObservableCollection constructor rejects null.
        /// </summary>
        internal TypeCategoryFilter GetViewModelCopy()
        {
            return new TypeCategoryFilter
            {
                categories = new ObservableCollection<string>(categories),
                type = type
            };
        }
    }
}
