using System;
using System.Collections.ObjectModel;
using System.ComponentModel;
using System.Globalization;
using System.Linq;
using JalneTro.AddIn.Shared.OfferOfEvidence.Localization;
using JalneTro.AddIn.Word.OfferOfEvidence.Data;
using Microsoft.Practices.Prism.ViewModel;
using JalneTro.Core.Helper;
using JalneTro.Core.Settings;
using JalneTro.AddIn.Word.OfferOfEvidence.FileSources;

namespace JalneTro.AddIn.Word.OfferOfEvidence.ViewModel
{
    public class CreateEditEvidenceWindowViewModel : NotificationObject
    {
        private string windowTitle = null;

        /// <summary>
        /// The setter attaches handlers to the new evidence and to its Text, so any property change
        /// on either marks the view model as changed; the initial evidence from the field
        /// initializer gets no such handlers.
        /// </summary>
        public Evidence Evidence
        {
            get { return evidence; }
            set
            {
                evidence = value;
                evidence.PropertyChanged += evidence_PropertyChanged;
                evidence.Text.PropertyChanged += evidence_PropertyChanged;
                RaisePropertyChanged(() => Evidence);
            }
        }

        void evidence_PropertyChanged(object sender, PropertyChangedEventArgs e)
        {
            Changed = true;
            RaisePropertyChanged(() => CanSave);
        }

        public ObservableCollection<CultureInfo> AllLanguages
        {
            get { return allLanguages; }
            set
            {
                allLanguages = value;
                RaisePropertyChanged(() => AllLanguages);
            }
        }

        public ObservableCollection<string> AllCategories
        {
            get { return allCategories; }
            set
            {
                allCategories = value;
                RaisePropertyChanged(() => AllCategories);
            }
        }

        public ObservableCollection<string> AllTypes
        {
            get { return allTypes; }
            set
            {
                allTypes = value;
                RaisePropertyChanged(() => AllTypes);
            }
        }

        public string JointCreatedString
        {
            // Joins creation date and time in the current culture's short formats with the
            // creator, separated by " / ".
            get { return evidence.CreationTime.ToShortDateString() + " " + evidence.CreationTime.ToShortTimeString() + " / " + evidence.Creator; }
        }

        public string JointEditedString
        {
            get
            {
                // A LastEdited of default(DateTime) is read as never edited and shows the
                // NotYetEdited resource instead of a date.
                return evidence.LastEdited == default(DateTime)
                    ? Resources.NotYetEdited
                    : evidence.LastEdited.ToShortDateString() + " " + evidence.LastEdited.ToShortTimeString() + " / " + evidence.LastEditedBy;
            }
        }

        public string WindowTitle
        {
            get { return windowTitle; }
            set
            {
                windowTitle = value;
                RaisePropertyChanged(() => WindowTitle);
            }
        }

        public bool InverseIsFixed
        {
            get { return !evidence.IsFixed; }
        }

        /// <summary>
        /// The setter also raises InverseIsFixed, since that getter is derived from the same flag.
        /// </summary>
        public bool IsFixed
        {
            get { return evidence.IsFixed; }
            set
            {
                evidence.IsFixed = value;
                RaisePropertyChanged(() => IsFixed);
                RaisePropertyChanged(() => InverseIsFixed);
            }
        }

        public bool InheritsSettingsOfType
        {
            get { return evidence.File.InheritsSettingsOfType; }
            set
            {
                // Changed is set when this assignment differs from the stored value.
                // Re-selecting the current value leaves it as it was.
                Changed = Changed || !(evidence.File.InheritsSettingsOfType == value);
                evidence.File.InheritsSettingsOfType = value;
                RaisePropertyChanged(() => InheritsSettingsOfType);
            }
        }

        public PublishOption PublishOption
        {
            get { return evidence.File.PublishOption; }
            set
            {
                // Changed is likewise set when this assignment differs from the stored
                // value.
                Changed = Changed || !(evidence.File.PublishOption == value);
                evidence.File.PublishOption = value;
                RaisePropertyChanged(() => PublishOption);
            }
        }

        /// <summary>
        /// Navigation availability is derived from whether a neighbouring evidence is set; the
        /// NextEvidence and LastEvidence setters raise these flags.
        /// </summary>
        public bool CanGoNext
        {
            get { return nextEvidence != null; }
        }

        public bool CanGoLast
        {
            get { return lastEvidence != null; }
        }


        public Evidence NextEvidence
        {
            get
            {
                return nextEvidence;
            }
            set
            {
                nextEvidence = value;
                RaisePropertyChanged(() => NextEvidence);
                RaisePropertyChanged(() => CanGoNext);

            }
        }

        public Evidence LastEvidence
        {
            get
            {
                return lastEvidence;
            }
            set
            {
                lastEvidence = value;
                RaisePropertyChanged(() => LastEvidence);
                RaisePropertyChanged(() => CanGoLast);
            }
        }

        private bool changed = false;
        public bool Changed
        {
            get { return changed; }
            // Every assignment also raises CanSave, because CanSave combines this flag with the
            // evidence text.
            set
            {
                changed = value;
                RaisePropertyChanged(() => Changed);
                RaisePropertyChanged(() => CanSave);
            }
        }

        public bool CanSave
        {
            // Example: with Changed true but text "   ", IsNullOrWhiteSpace is true, so saving
            // stays disabled.
            get { return changed && !string.IsNullOrWhiteSpace(evidence.Text.Text); }
        }

        private string newFileName;

        public string NewFileName
        {
            get { return newFileName; }
            // Any assignment, even of the same name, marks the view model as changed; IsExternal
            // and IsExternalAvailable are re-announced because both are derived from the name.
            set
            {
                newFileName = value;
                Changed = true;
                RaisePropertyChanged(() => NewFileName);
                RaisePropertyChanged(() => IsExternal);
                RaisePropertyChanged(() => IsExternalAvailable);
            }
        }

        /// <summary>
        /// These auto-properties raise no change notification, so bindings see only the value
        /// present when they read it.
        /// </summary>
        public ILookup<string, EvidenceType> NameToTypeLookup { get; set; }
        public NumberingType DefaultNumbering { get; set; }

        public FileSource LastExternalFileSource
        {
            get
            {
                // Picks the source whose Id matches the last used one in user settings, else the
                // first available source, else null when the list is empty.
                var id = JalneTroSettingsProvider<UserSettings>.Settings.LastUsedExternalFileSource;
                return AvailableFileSources.FirstOrDefault(ef => ef.Id == id) ?? AvailableFileSources.FirstOrDefault();
            }
        }

        /// <summary>
        /// The backing field has no initial value, so this must be assigned before
        /// LastExternalFileSource or HasAvailableFileSources is read.
        /// </summary>
        public ObservableCollection<FileSource> AvailableFileSources
        {
            get
            {
                return availableFileSources;
            }
            set
            {
                availableFileSources = value;
                RaisePropertyChanged(() => AvailableFileSources);
                RaisePropertyChanged(() => LastExternalFileSource);
                RaisePropertyChanged(() => HasAvailableFileSources);
            }
        }

        public bool HasAvailableFileSources
        {
            get { return AvailableFileSources.Any(); }
        }

        public bool IsExternal
        {
            get
            {
                return NewFileName != null && NewFileName.StartsWith("local://") && NewFileName.Contains("IsExternal=true");
            }
            set
            {
                if (NewFileName != null && NewFileName.StartsWith("local://"))
                {
                    if (value)
                    {
                        if (!NewFileName.Contains("IsExternal=true"))
                        {
                            if (NewFileName.Contains("?"))
                            {
                                if (NewFileName.EndsWith("?"))
                                {
                                    NewFileName += "IsExternal=true";
                                }
                                else
                                {
                                    NewFileName += "&IsExternal=true";
                                }
                            }
                            else
                            {
                                NewFileName += "?IsExternal=true";
                            }
                        }
                    }
                    else
                    {
                        if (NewFileName.Contains("IsExternal=true"))
                        {
                            var strippedFileName = NewFileName.Replace("IsExternal=true", "");
                            if (strippedFileName.EndsWith("&") || strippedFileName.EndsWith("?"))
                            {
                                strippedFileName = strippedFileName.Substring(0, strippedFileName.Length - 1);
                            }
                            NewFileName = strippedFileName;
                        }
                    }
                }
            }
        }

        public bool IsExternalAvailable
        {
            get
            {
                return NewFileName != null && NewFileName.StartsWith("local://");
            }
        }

        /// <summary>
        /// The evidence starts as a fresh Evidence, so the derived getters have an object to read
        /// before Evidence is assigned.
        /// </summary>
        private Evidence evidence = new Evidence();
        private ObservableCollection<CultureInfo> allLanguages = new ObservableCollection<CultureInfo>();
        private ObservableCollection<string> allCategories = new ObservableCollection<string>();
        private ObservableCollection<string> allTypes = new ObservableCollection<string>();
        private ObservableCollection<FileSource> availableFileSources;
        private Evidence nextEvidence;
        private Evidence lastEvidence;

    }

}
