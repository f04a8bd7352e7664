/*
 * Holds the editable state of the file index dialog: folders, files with a check mark per folder,
 * default file names and folder properties. Three constructors seed it from configuration, from a
 * saved FileIndexCxmlPart, or from built-in sample data. Each constructor then appends a blank
 * placeholder file and subscribes to PropertyChanged on every file, property and folder, so any
 * edit sets Changed. When the placeholder stops being new, another blank row is appended.
 * AsCxmlPart turns the state back into the part that FileIndexModule serializes and later reads
 * again.
 */
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.ComponentModel;
using System.Linq;
using Microsoft.Practices.Prism.ViewModel;
using JalneTro.FileIndex.Configuration;
using JalneTro.FileIndex.Data;

namespace JalneTro.FileIndex.ViewModel
{
    public class FileIndexDialogViewModel : NotificationObject
    {
        /// <summary>
        /// Order matters: index i in each FileViewModel.SelectedFolders refers to folders[i].
        /// </summary>
        List<FolderViewModel> folders = new List<FolderViewModel>();

        ObservableCollection<FileViewModel> files = new ObservableCollection<FileViewModel>();

        ObservableCollection<string> defaultFileNames = new ObservableCollection<string>();

        List<PropertyViewModel> properties = new List<PropertyViewModel>();

        /// <summary>
        /// The current trailing blank row. Only this instance is watched for leaving the new state.
        /// </summary>
        FileViewModel newFileViewModel;

        private bool changed;

        /// <summary>
        /// Seeds folders with fresh ids, the display texts of the default file names, and
        /// properties with names but no values. Apart from the placeholder, the file list starts
        /// empty.
        /// </summary>
        public FileIndexDialogViewModel(FileIndexConfiguration config)
        {
            folders.AddRange(config.Folders.Select(fc => new FolderViewModel()
            {
                Description = fc.Description,
                DisplayName = fc.DisplayName,
                IsDescriptionChangeable = fc.IsDescriptionChangeable,
                IsDefault = fc.IsDefault
            }));

            Array.ForEach(config.DefaultFileNames, df => { this.defaultFileNames.Add(df.DisplayText); });
            properties.AddRange(config.FolderProperties.Select(pc => new PropertyViewModel()
            {
                DisplayName = pc.DisplayName,
            })); 

            // Must follow the folder setup, because the placeholder's check marks are sized from
            // the folders present at this moment. PrepareChangedDetection comes last so that it
            // also covers the placeholder.
            AddNewFileViewModel();
            PrepareChangedDetection();
        }

        private void PrepareChangedDetection()
        {
            AddPropertyChangedEvent(files);
            AddPropertyChangedEvent(properties);
            AddPropertyChangedEvent(folders);
        }

        /// <summary>
        /// Items added to these lists after construction are not subscribed here. Only placeholders
        /// added through AddNewFileViewModel get change tracking.
        /// </summary>
        private void AddPropertyChangedEvent(IEnumerable<INotifyPropertyChanged> items)
        {
            foreach (var item in items)
            {
                item.PropertyChanged += item_PropertyChanged;
            }
        }

        void item_PropertyChanged(object sender, PropertyChangedEventArgs e)
        {
            Changed = true;
        }

        /// <summary>
        /// Rebuilds the state saved by AsCxmlPart, restoring folder, file and property ids and
        /// marking the loaded files as not new. Folders are built first because each FileViewModel
        /// sizes its check marks from them.
        /// </summary>
        public FileIndexDialogViewModel(FileIndexCxmlPart cxmlPart)
        {
            folders.AddRange(cxmlPart.FolderData.Select(fc => new FolderViewModel()
            {
                Id = fc.Id,
                Description = fc.Description,
                DisplayName = fc.DisplayName,
                IsDescriptionChangeable = fc.IsDescriptionChangeable,
                IsDefault = fc.IsDefault
            }));

            cxmlPart.DefaultFileNames.ForEach(fileName => { this.defaultFileNames.Add(fileName); });

            cxmlPart.FileData.ForEach(file =>
            {
                FileViewModel viewModel = new FileViewModel(folders)
                {
                    Id = file.Id,
                    Name = file.Name,
                    IsNew = false
                };
                // Saved check marks are copied by position and override the folder defaults. A
                // saved array longer than the folder list would throw IndexOutOfRangeException. A
                // shorter one leaves the remaining folders at their IsDefault value.
                int i = 0;
                Array.ForEach(file.SelectedFolders, (value) =>
                {
                    viewModel.SelectedFolders[i].Value = value;
                    i++;
                });
                files.Add(viewModel);
            });

            properties.AddRange(cxmlPart.PropertyData.Select(pc => new PropertyViewModel()
            {
                Id = pc.Id,
                DisplayName = pc.DisplayName,
                Value = pc.Value
            }));

            AddNewFileViewModel();
            PrepareChangedDetection();
        }

        /// <summary>
        /// Setting Name on the placeholder also clears its IsNew, so typing a name into the blank
        /// row appends a new blank row.
        /// </summary>
        void newFileViewModel_PropertyChanged(object sender, PropertyChangedEventArgs e)
        {
            if (e.PropertyName == "IsNew")
            {
                if (!newFileViewModel.IsNew)
                {
                    AddNewFileViewModel();
                }
            }
        }

        /// <summary>
        /// Detaches the old placeholder's IsNew handler so that only the current blank row can
        /// trigger another addition. The old row keeps its change-tracking handler.
        /// </summary>
        private void AddNewFileViewModel()
        {
            if (newFileViewModel != null)
            {
                newFileViewModel.PropertyChanged -= newFileViewModel_PropertyChanged;
            }
            newFileViewModel = new FileViewModel(Folders) {IsNew = true};
            newFileViewModel.PropertyChanged += newFileViewModel_PropertyChanged;
            newFileViewModel.PropertyChanged += item_PropertyChanged;
            files.Add(newFileViewModel);
        }

        /// <summary>
        /// Sample data for the DesignData command: four fixed folders, three properties with
        /// values, four default names and 25 files.
        /// </summary>
        public FileIndexDialogViewModel()
        {
            folders.Add(new FolderViewModel() { DisplayName = "Mappe weiss", Description = "Beilagen zum Antrag an den Regierungsrat", IsDescriptionChangeable = false });
            folders.Add(new FolderViewModel() { DisplayName = "Mappe rot", Description = "intern", IsDescriptionChangeable = false });
            folders.Add(new FolderViewModel() { DisplayName = "Mappe gelb", Description = "Unterlagen zur Verteilung an die Direktionen.", IsDescriptionChangeable = false });
            folders.Add(new FolderViewModel() { DisplayName = "Mappe grün", Description = "Die Beschreibung lässt sich auch ändern.", IsDescriptionChangeable = true });

            properties.Add(new PropertyViewModel() {DisplayName = "Geschäftsbezeichnung", Value = "Wert 1" });
            properties.Add(new PropertyViewModel() { DisplayName = "Sachverhalt/Vorhaben/Titel", Value = "Wert 2" });
            properties.Add(new PropertyViewModel() { DisplayName = "Geschäftsnummern", Value = "Wert 3" });
 
            DefaultFileNames.Add("Default file name 1");
            DefaultFileNames.Add("Default file name 2");
            DefaultFileNames.Add("Default file name 3");
            DefaultFileNames.Add("Default file name 4");

            // Folder membership comes from divisibility. File 12 is divisible by 3, 4 and 2 but
            // not by 5, so it is checked in folders 0, 1 and 3. File 1 is in no folder, so it
            // appears in no folder group but is still saved in the part.
            for (int i = 1; i <= 25; i++)
            {
                bool inWhiteFolder = (i%3 == 0);
                bool inRedFolder = (i % 4 == 0);
                bool inYellowFolder = (i % 5 == 0);
                bool inGreenFolder = (i % 2 == 0);
                FileViewModel vm = new FileViewModel(folders);
                vm.SelectedFolders[0].Value = inWhiteFolder;
                vm.SelectedFolders[1].Value = inRedFolder;
                vm.SelectedFolders[2].Value = inYellowFolder;
                vm.SelectedFolders[3].Value = inGreenFolder;
                vm.IsNew = false;
                vm.Name = "Akte " + i;
                files.Add(vm);
            }
            AddNewFileViewModel();
            PrepareChangedDetection();
        }

        public List<FolderViewModel> Folders { get { return folders; } }

        public ObservableCollection<FileViewModel> Files { get { return files; } }

        public ObservableCollection<string> DefaultFileNames { get { return defaultFileNames; } }

        public List<PropertyViewModel> FolderProperties
        {
            get { return properties; }
        }

        /// <summary>
        /// Any assignment sets the flag to true and raises the notification, so once set it stays
        /// true for the life of the view model. FileIndexModule reads it to decide whether an
        /// update run rewrites the document.
        /// </summary>
        public bool Changed
        {
            get { return changed; }
            set
            {
                changed = true;
                RaisePropertyChanged(() => Changed);
            }
        }

        /// <summary>
        /// Skips the placeholder and any file whose name is empty or whitespace. Each file's check
        /// marks are saved as a bool array in folder order, which the cxmlPart constructor maps
        /// back by index. Folders and properties are saved in full, with their ids.
        /// </summary>
        public FileIndexCxmlPart AsCxmlPart()
        {
            FileIndexCxmlPart part = new FileIndexCxmlPart();
            part.DefaultFileNames.AddRange(defaultFileNames);
            foreach (var file in files)
            {
                if (!file.IsNew && !string.IsNullOrWhiteSpace(file.Name))
                {
                    part.FileData.Add(new FileData()
                    {
                        Id = file.Id,
                        Name = file.Name,
                        SelectedFolders = file.SelectedFolders.Select((v) => v.Value).ToArray()
                    });
                }
            }
            foreach (var folder in folders)
            {
                part.FolderData.Add(new FolderData()
                {
                    Id = folder.Id,
                    Description = folder.Description,
                    DisplayName = folder.DisplayName,
                    IsDefault = folder.IsDefault,
                    IsDescriptionChangeable = folder.IsDescriptionChangeable
                });
            }
            foreach (var property in properties)
            {
                part.PropertyData.Add(new PropertyData()
                {
                    Id = property.Id,
                    DisplayName = property.DisplayName,
                    Value = property.Value
                });
            }
            return part;
        }
    }
}
