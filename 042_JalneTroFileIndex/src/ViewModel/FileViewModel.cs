/*
 * Represents one row of the file list: a name, an id and one boolean check mark per folder. The
 * check marks are created from the folder list passed in, start at each folder's IsDefault, and
 * their changes are re-raised as PropertyChanged on the file, so a listener on the file sees every
 * toggle. Setting Name also sets IsNew to false, which is how FileIndexDialogViewModel notices
 * that its blank row has been used.
 */
using System;
using System.Collections.Generic;
using Microsoft.Practices.Prism.ViewModel;

namespace JalneTro.FileIndex.ViewModel
{
    public class FileViewModel : NotificationObject
    {
        private string name;

        private ValueViewModel<bool>[] selectedFolders;

        private bool isNew = true;

        public FileViewModel(IList<FolderViewModel> folders)
        {
            selectedFolders = new ValueViewModel<bool>[folders.Count];
            for (int i = 0; i < folders.Count; i++)
            {
                selectedFolders[i] = new ValueViewModel<bool>(folders[i].IsDefault);
                selectedFolders[i].PropertyChanged += FileViewModel_PropertyChanged;
            }
        }

        void FileViewModel_PropertyChanged(object sender, System.ComponentModel.PropertyChangedEventArgs e)
        {
            // The relayed property name is the sender's string form joined to the original name
            // with a dot.
            RaisePropertyChanged(sender + "." + e.PropertyName);
        }

        public string Name
        {
            get { return name; }
            set
            {
                name = value;
                RaisePropertyChanged(() => Name);
                IsNew= false;
            }
        }

        public bool IsNew
        {
            get { return isNew; }
            set
            {
                isNew = value;
                RaisePropertyChanged(() => IsNew);
            }
        }

        /// <summary>
        /// A fresh Guid per instance. Loading saved data overwrites it with the stored id.
        /// </summary>
        private Guid id = Guid.NewGuid();

        public ValueViewModel<bool>[] SelectedFolders
        {
            get { return selectedFolders; }
        }

        public Guid Id {
            get { return id; }
            set
            {
                id = value;
                RaisePropertyChanged(() => Id);
            }
        }
    }
}
