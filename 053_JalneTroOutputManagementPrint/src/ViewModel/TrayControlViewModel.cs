/*
 * Holds one tray selection row: a main tray and a first-page tray chosen from Trays. While
 * FirstPageChecked is off, the first-page tray follows the main tray. TrayChanged fires after
 * either selection changes.
 */
using System;
using System.Collections.ObjectModel;
using Microsoft.Practices.Prism.ViewModel;
using JalneTro.Core.Print;
using JalneTro.OutputManagement.Print.Resources;

namespace JalneTro.OutputManagement.Print.ViewModel
{
    public class TrayControlViewModel : NotificationObject
    {
        #region Fields

        private int id;
        private string name;
        private bool firstPageChecked;
        private Tray selectedTray;
        private Tray selectedFirstTray;
        private ObservableCollection<Tray> trays;

        #endregion

        /// <summary>
        /// Raised after SelectedTray or SelectedFirstTray takes a new value.
        /// </summary>
        public event EventHandler TrayChanged;

        #region Properties

        public int Id
        {
            get { return this.id; }
            set
            {
                if (this.id == value)
                    return;

                this.id = value;
                this.RaisePropertyChanged(() => this.Id);
            }
        }

        public string Name
        {
            get { return this.name; }
            set
            {
                if (this.name == value)
                    return;

                this.name = value;
                this.RaisePropertyChanged(() => this.Name);
            }
        }

        /// <summary>
        /// Computed from the localized tray label and Name. The setter ignores its value, and a
        /// change to Name raises no notification for this property.
        /// </summary>
        public string DisplayName
        {
            get { return $"{Resources.Resources.LabelTray} {Name}"; }
            set { 
            }
        }
        
        public bool FirstPageChecked
        {
            get { return this.firstPageChecked; }
            set
            {
                if (this.firstPageChecked == value)
                    return;

                this.firstPageChecked = value;

                // Unchecking copies the main tray into the first-page tray before notifying.
                // Checking leaves the first-page tray as it was.
                if (!this.firstPageChecked)
                    this.SelectedFirstTray = this.SelectedTray;

                this.RaisePropertyChanged(() => this.FirstPageChecked);
            }
        }

        public Tray SelectedTray
        {
            get { return this.selectedTray; }
            set
            {
                if (this.selectedTray == value)
                    return;

                this.selectedTray = value;
                this.RaisePropertyChanged(() => this.SelectedTray);

                // For example, with the box unchecked and both trays set to A, choosing B first
                // sets the first-page tray to B, which raises TrayChanged. The event is then
                // raised a second time just below.
                if (!this.FirstPageChecked)
                    this.SelectedFirstTray = this.selectedTray;

                if (this.TrayChanged != null)
                    this.TrayChanged(this, EventArgs.Empty);
            }
        }

        public Tray SelectedFirstTray
        {
            get { return this.selectedFirstTray; }
            set
            {
                if (this.selectedFirstTray == value)
                    return;

                this.selectedFirstTray = value;
                this.RaisePropertyChanged(() => this.SelectedFirstTray);

                if (this.TrayChanged != null)
                    this.TrayChanged(this, EventArgs.Empty);
            }
        }

        public ObservableCollection<Tray> Trays
        {
            get { return this.trays; }
            set
            {
                if (this.trays == value)
                    return;

                this.trays = value;
                this.RaisePropertyChanged(() => this.Trays);
            }
        }

        #endregion
    }
}
