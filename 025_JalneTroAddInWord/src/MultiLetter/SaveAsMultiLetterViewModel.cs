/*
 * Holds the multi-letter save options with change notification, and its setters cascade. Choosing
 * a Type resets Combine to true and enables Combine only for All. Combine in turn drives both Open
 * and whether Open can be changed.
 */
using Microsoft.Practices.Prism.ViewModel;

namespace JalneTro.AddIn.Word.MultiLetter
{
    public class SaveAsMultiLetterViewModel : NotificationObject
    {
        public enum SaveType { All, Selected }

        private SaveType type;
        public SaveType Type
        {
            get => type;
            set
            {
                // A write of the current value returns early, so no cascade or notification runs.
                if (value == type) return;

                type = value;

                // Combine is set before its enabled state, so switching to Selected leaves Combine
                // true and locked. If Combine was already true, Open is not touched.
                Combine = true;
                CombineEnabled = type == SaveType.All;

                RaisePropertyChanged(() => Type);
            }
        }

        private bool typeEnabled = true;
        public bool TypeEnabled
        {
            get => typeEnabled;
            set
            {
                if (value == typeEnabled) return;

                typeEnabled = value;

                RaisePropertyChanged(() => TypeEnabled);
            }
        }

        private bool combine = true;
        public bool Combine
        {
            get => combine;
            set
            {
                if (value == combine) return;

                combine = value;

                // Unchecking Combine unchecks Open and disables it; rechecking checks and
                // re-enables it.
                Open = combine;
                OpenEnabled = combine;

                RaisePropertyChanged(() => Combine);
            }
        }

        private bool combineEnabled = true;
        public bool CombineEnabled
        {
            get => combineEnabled;
            set
            {
                if (value == combineEnabled) return;

                combineEnabled = value;

                RaisePropertyChanged(() => CombineEnabled);
            }
        }

        private bool open = true;
        public bool Open
        {
            get => open;
            set 
            {
                if (value == open) return;

                open = value;

                RaisePropertyChanged(() => Open);
            }
        }

        private bool openEnabled = true;
        public bool OpenEnabled
        {
            get => openEnabled;
            set
            {
                if (value == openEnabled) return;

                openEnabled = value;

                RaisePropertyChanged(() => OpenEnabled);
            }
        }
    }
}
