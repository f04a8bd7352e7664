/*
 * Holds paragraph-numbering settings for binding: a start number, two margins and two on/off
 * options. Each setter stores the value as given and raises a change notification for that
 * property. No validation, range check or cross-property rule is applied.
 */
using Microsoft.Practices.Prism.ViewModel;

namespace JalneTro.AddIn.Word.OfferOfEvidence.ViewModel
{
    public class ParagraphNumberingSettingsViewModel : NotificationObject
    {
        private int startNumber;
        private int horizontalMargin;
        private int verticalMargin;
        private bool showHugeDocumentsWarnings;
        private bool enableHotkeys;

        public bool ShowHugeDocumentsWarnings
        {
            get => showHugeDocumentsWarnings;
            set
            {
                showHugeDocumentsWarnings = value;
                RaisePropertyChanged(() => ShowHugeDocumentsWarnings);
            }
        }

        /// <summary>
        /// Accepts any int, including zero or negative values, and bound views see the change
        /// through the notification.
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

        public int HorizontalMargin
        {
            get => horizontalMargin;
            set
            {
                horizontalMargin = value;
                RaisePropertyChanged(() => HorizontalMargin);
            }
        }

        public int VerticalMargin
        {
            get => verticalMargin;
            set
            {
                verticalMargin = value;
                RaisePropertyChanged(() => VerticalMargin);
            }
        }

        public bool EnableHotkeys
        {
            get => enableHotkeys; 
            set
            {
                enableHotkeys = value;
                RaisePropertyChanged(() => EnableHotkeys);
            }
        }
    }
}
