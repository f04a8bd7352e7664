/*
 * Models one evidence item as a Prism notification object: identity, text, classification strings,
 * a linked file, audit stamps, numbering and affixes, an optional date, and two collections of
 * bookmark identifiers for where the item and its cross references sit in the document. Every
 * setter stores its value and raises PropertyChanged; Date and UseDate are also coupled so that a
 * date exists whenever UseDate is switched on. Most properties carry ExportImportData tags, some
 * with a default value; File, CreationTime, Creator, LastEdited, LastEditedBy, Occurrences and
 * CrossReferences carry none. GetViewModelDataCopy produces a partly shallow copy.
 */
using System;
using System.Collections.ObjectModel;
using JalneTro.AddIn.Word.OfferOfEvidence.FileRepository;
using System.Windows.Controls;
using JalneTro.AddIn.Word.OfferOfEvidence.Data.ExportImport;
using Microsoft.Practices.Prism.ViewModel;
using System.Windows;

namespace JalneTro.AddIn.Word.OfferOfEvidence.Data
{
    [Serializable]
    [ExportImportData("Evidence")]
    public class Evidence : NotificationObject
    {
        private Guid id;
        /// <summary>
        /// Stored as given; nothing here generates or checks the Guid, so Guid.Empty is accepted.
        /// </summary>
        [ExportImportData("ID")]
        public Guid ID
        {
            get
            {
                return id;
            }
            set
            {
                id = value;
                base.RaisePropertyChanged(() => ID);
            }
        }

        /// <summary>
        /// Starts as a fresh EvidenceText whose Language is null, so reading Text.LCID throws until
        /// a language is assigned.
        /// </summary>
        private EvidenceText text = new EvidenceText();
        [ExportImportData("Text")]
        public EvidenceText Text
        {
            get
            {
                return text;
            }
            set
            {
                text = value;
                base.RaisePropertyChanged(() => Text);
            }
        }

        private string category;
        [ExportImportData("Category", "")]
        public string Category
        {
            get
            {
                return category;
            }
            set
            {
                category = value;
                base.RaisePropertyChanged(() => Category);
            }
        }

        private string type;
        [ExportImportData("Type", "")]
        public string Type
        {
            get
            {
                return type;
            }
            set
            {
                type = value;
                base.RaisePropertyChanged(() => Type);
            }
        }

        /// <summary>
        /// Defaults to an EvidenceFile with InheritsSettingsOfType true and
        /// PublishOption.ExportAndStamp, as set by that type's constructor.
        /// </summary>
        private EvidenceFile file = new EvidenceFile();
        public EvidenceFile File
        {
            get
            {
                return file;
            }
            set
            {
                file = value;
                base.RaisePropertyChanged(() => File);
            }
        }

        /// <summary>
        /// The audit fields are plain storage; nothing in this class updates LastEdited or
        /// LastEditedBy when other properties change.
        /// </summary>
        private DateTime creationTime;
        public DateTime CreationTime
        {
            get
            {
                return creationTime;
            }
            set
            {
                creationTime = value;
                base.RaisePropertyChanged(() => CreationTime);
            }
        }

        private string creator;
        public string Creator
        {
            get
            {
                return creator;
            }
            set
            {
                creator = value;
                base.RaisePropertyChanged(() => Creator);
            }
        }

        private DateTime lastEdited;
        public DateTime LastEdited
        {
            get
            {
                return lastEdited;
            }
            set
            {
                lastEdited = value;
                base.RaisePropertyChanged(() => LastEdited);
            }
        }

        private string lastEditedby;
        public string LastEditedBy
        {
            get
            {
                return lastEditedby;
            }
            set
            {
                lastEditedby = value;
                base.RaisePropertyChanged(() => LastEditedBy);
            }
        }

        /// <summary>
        /// Both bookmark collections can be replaced wholesale by their setters; anything bound to
        /// the old instance keeps the old list, so PropertyChanged is what signals the swap.
        /// </summary>
        private ObservableCollection<BookmarkIdentifier> occurrences =
            new ObservableCollection<BookmarkIdentifier>();

        /// <summary>
        /// A list of all bookmark identifiers pointing to this evidence in the document
        /// </summary>
        public ObservableCollection<BookmarkIdentifier> Occurrences
        {
            get
            {
                return occurrences;
            }
            set
            {
                occurrences = value;
                base.RaisePropertyChanged(() => Occurrences);
            }
        }

        /// <summary>
        /// Stored independently of IsFixed; this class does not renumber anything itself.
        /// </summary>
        private int number;
        [ExportImportData("Number", 0)]
        public int Number
        {
            get
            {
                return number;
            }
            set
            {
                number = value;
                base.RaisePropertyChanged(() => Number);
            }
        }

        /// <summary>
        /// Builds a new Evidence by writing fields directly, so no PropertyChanged fires on the
        /// copy. Only text is duplicated, through GetViewModelCopy; file and occurrences are the
        /// same instances as in this object, so edits to them show through both. crossReferences is
        /// not listed, so the copy keeps the empty collection from its field initializer. date and
        /// useDate are copied as they are, bypassing the Date/UseDate setter coupling.
        /// </summary>
        public Evidence GetViewModelDataCopy()
        {
            return new Evidence()
            {
                id = id,
                text = text.GetViewModelCopy(),
                category = category,
                type = type,
                file = file,
                creationTime = creationTime,
                creator = creator,
                lastEdited = lastEdited,
                lastEditedby = lastEditedby,
                number = number,
                occurrences = occurrences,
                isFixed = isFixed,
                date = date,
                datePrefix = datePrefix,
                useDate = useDate,
                courtNumber = courtNumber,
                counterPartyNumber = counterPartyNumber,
                notes = notes,
                keywords = keywords,
                prefix = prefix,
                suffix = suffix,
            };
        }

        private ObservableCollection<BookmarkIdentifier> crossReferences =
            new ObservableCollection<BookmarkIdentifier>();
        /// <summary>
        /// A list of all bookmark identifiers pointing to cross references on this evidence in the document
        /// </summary>
        public ObservableCollection<BookmarkIdentifier> CrossReferences
        {
            get
            {
                return crossReferences;
            }
            set
            {
                crossReferences = value;
                base.RaisePropertyChanged(() => CrossReferences);
            }
        }

        /// <summary>
        /// Exported under the name IsFixedNumber, which differs from the property name.
        /// </summary>
        private bool isFixed;
        [ExportImportData("IsFixedNumber", false)]
        public bool IsFixed
        {
            get
            {
                return isFixed;
            }
            set
            {
                isFixed = value;
                RaisePropertyChanged(() => IsFixed);
            }
        }

        private string suffix;
        [ExportImportData("Suffix", "")]
        public string Suffix
        {
            get
            {
                return suffix;
            }
            set
            {
                suffix = value;
                RaisePropertyChanged(() => Suffix);
            }
        }

        private string prefix;
        [ExportImportData("Prefix", "")]
        public string Prefix
        {
            get
            {
                return prefix;
            }
            set
            {
                prefix = value;
                RaisePropertyChanged(() => Prefix);
            }
        }

        /// <summary>
        /// Null means no date is set; clearing it back to null leaves UseDate unchanged.
        /// </summary>
        private DateTime? date;
        [ExportImportData("Date", null)]
        public DateTime? Date
        {
            get
            {
                return date;
            }
            set
            {
                // Only a change from null to a value switches UseDate on; replacing one date with
                // another leaves it alone. Trace: date is null and 1 March is assigned, so initial
                // is true and UseDate = true runs; that setter sees date already set and just
                // stores true.
                var initial = date == null;
                date=value;
                if (date != null && initial)
                {
                    UseDate = true;
                }
                RaisePropertyChanged(() => Date);
            }
        }

        private string datePrefix;
        [ExportImportData("DatePrefix", "")]
        public string DatePrefix
        {
            get => datePrefix;
            set
            {
                datePrefix = value;
                RaisePropertyChanged(() => DatePrefix);
            }
        }

        private bool useDate;
        [ExportImportData("UseDate", false)]
        public bool UseDate
        {
            get
            {
                return useDate;
            }
            set
            {
                // Switching on with no date first sets Date to now; that re-enters the Date
                // setter, which (date having been null) sets UseDate true and raises its change,
                // then this setter stores value again and raises a second UseDate change.
                // Switching off keeps the date.
                if(value && date == null)
                {
                    Date = DateTime.Now;
                }
                useDate = value;
                RaisePropertyChanged(() => UseDate);
            }
        }

        /// <summary>
        /// These four strings start as empty strings, whereas category, type, prefix, suffix and
        /// datePrefix start as null.
        /// </summary>
        private string courtNumber = "";
        [ExportImportData("CourtNumber", "")]
        public string CourtNumber
        {
            get => courtNumber;
            set
            {
                courtNumber = value;
                RaisePropertyChanged(() => CourtNumber);
            }
        }

        private string counterPartyNumber = "";
        [ExportImportData("CounterPartyNumber", "")]
        public string CounterPartyNumber
        {
            get => counterPartyNumber;
            set
            {
                counterPartyNumber = value;
                RaisePropertyChanged(() => CounterPartyNumber);
            }
        }

        private string notes = "";
        [ExportImportData("Notes", "")]
        public string Notes
        {
            get => notes;
            set
            {
                notes = value;
                RaisePropertyChanged(() => Notes);
            }
        }

        private string keywords = "";
        [ExportImportData("Keywords", "")]
        public string Keywords
        {
            get => keywords;
            set
            {
                keywords = value;
                RaisePropertyChanged(() => Keywords);
            }
        }
    }
}
