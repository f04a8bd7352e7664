/*
 * Holds the options and progress state that a publish dialog binds to: output folder, format,
 * number fixing, stamping, links, single-PDF output, and a status icon and text. Each setter
 * stores the value and raises change notifications, including for the read-only properties derived
 * from it. OutputFormat and CreateSinglePdf are kept consistent: a single PDF forces the PDF
 * format, and choosing another format clears the single-PDF option.
 */
using System;
using System.Windows.Media.Imaging;
using Microsoft.Practices.Prism.ViewModel;
using JalneTro.AddIn.Shared.OfferOfEvidence.Localization;
using JalneTro.AddIn.Word.OfferOfEvidence.Data;

namespace JalneTro.AddIn.Word.OfferOfEvidence.ViewModel
{
    public class PublishWindowViewModel : NotificationObject
    {
        #region Private fields and properties

        private string outputDirectory;
        private bool fixNumbers = false;
        private bool stamp = false;
        /// <summary>
        /// Starts with the info icon and the localized default state text until they are replaced.
        /// </summary>
        private BitmapSource stateIcon = SingletonProvider.InfoIcon;
        private string stateString = Resources.PublishStateString;
        /// <summary>
        /// Defaults are PDF output, links included, and single-PDF off.
        /// </summary>
        private OutputFormat outputFormat = OutputFormat.PDF;
        private bool isWorking;
        private bool includeLinks = true;
        private bool createSinglePdf;

        #endregion

        #region Public Properties

        public string OutputDirectory
        {
            get
            {
                return outputDirectory;
            }
            set
            {
                outputDirectory = value;
                RaisePropertyChanged(() => OutputDirectory);
                // IsOutputDirectoryValid has no setter, so its change must be raised here for
                // bindings to read it again.
                RaisePropertyChanged(() => IsOutputDirectoryValid);
            }
        }

        public bool IsOutputDirectoryValid
        {
            // Null, empty or whitespace-only paths are invalid; the code does not check whether
            // the directory exists.
            get { return !String.IsNullOrWhiteSpace(OutputDirectory); }
        }

        public bool FixNumbers
        {
            get
            {
                return fixNumbers;
            }

            set
            {
                fixNumbers = value;
                RaisePropertyChanged(() => FixNumbers);
            }
        }

        public bool Stamp
        {
            get
            {
                return stamp;
            }

            set
            {
                stamp = value;
                RaisePropertyChanged(() => Stamp);
            }
        }

        public BitmapSource StateIcon
        {
            get
            {
                return stateIcon;
            }
            set
            {
                stateIcon = value;
                RaisePropertyChanged(() => StateIcon);
            }
        }

        public string StateString
        {
            get
            {
                return stateString;
            }
            set
            {
                stateString = value;
                RaisePropertyChanged(() => StateString);
            }
        }

        public OutputFormat OutputFormat
        {
            get
            {
                return outputFormat;
            }
            set
            {
                outputFormat = value;
                // Example: with CreateSinglePdf true, choosing a format other than PDF sets it to
                // false. Setting it to false does not touch the format again, so the two setters
                // do not call each other back and forth.
                if (createSinglePdf && outputFormat != OutputFormat.PDF)
                {
                    CreateSinglePdf = false;
                }
                RaisePropertyChanged(() => OutputFormat);
            }
        }

        public bool IsWorking
        {
            get
            {
                return isWorking;
            }
            set
            {
                isWorking = value;
                RaisePropertyChanged(() => IsWorking);
                // IsNotWorking is derived from the same field and needs its own notification.
                RaisePropertyChanged(() => IsNotWorking);
            }
        }

        public bool IsNotWorking
        {
            get
            {
                return !isWorking;
            }
        }

        public bool IncludeLinks
        {
            get
            {
                return includeLinks;
            }
            set
            {
                includeLinks = value;
                RaisePropertyChanged(() => IncludeLinks);
            }
        }

        public bool CreateSinglePdf
        {
            get
            {
                return createSinglePdf;
            }
            set
            {
                createSinglePdf = value;

                if (value)
                {
                    // Setting true forces PDF; the OutputFormat setter then sees the flag true and
                    // the format PDF, so it leaves the flag alone. Setting false leaves the format
                    // unchanged.
                    OutputFormat = OutputFormat.PDF;
                }

                // Raised after the OutputFormat notification, so listeners see the new format
                // first.
                RaisePropertyChanged(() => CreateSinglePdf);
            }
        }

        #endregion
    }
}
