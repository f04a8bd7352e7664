/*
 * Holds one folder's display name, description, description editability, default check state and
 * id. Each assignment raises PropertyChanged, which is how the dialog view model marks itself
 * changed. IsDefault sets the initial check mark for this folder in every FileViewModel created
 * afterwards. IsDescriptionChangeable picks the row template in FolderItemTemplateSelector.
 */
using System;
using Microsoft.Practices.Prism.ViewModel;

namespace JalneTro.FileIndex.ViewModel
{
    public class FolderViewModel : NotificationObject
    {
        private string displayName;
        private string description;
        private bool isDescriptionChangeable;
        private bool isDefault;

        public string DisplayName
        {
            get
            {
                return displayName;
            }
            set
            {
                displayName = value;
                RaisePropertyChanged(() => DisplayName);
            }
        }
        public string Description
        {
            get
            {
                return description;
            }
            set
            {
                description = value;
                RaisePropertyChanged(() => Description);
            }
        }
        public bool IsDescriptionChangeable
        {
            get
            {
                return isDescriptionChangeable;
            }
            set
            {
                isDescriptionChangeable = value;
                RaisePropertyChanged(() => IsDescriptionChangeable);
            }
        }

        public bool IsDefault
        {
            get { return isDefault; }
            set
            {
                isDefault = value;
                RaisePropertyChanged(() => IsDefault);
            }
        }

        /// <summary>
        /// A new Guid per instance. It is replaced with the saved id when a FileIndexCxmlPart is
        /// loaded, so ids survive a save and reload.
        /// </summary>
        private Guid id = Guid.NewGuid();

        public Guid Id
        {
            get { return id; }
            set
            {
                id = value;
                RaisePropertyChanged(() => Id);
            }
        }
    }
}
