using System.Collections.ObjectModel;
using System.Windows.Controls;
using JalneTro.Core.Print;
using JalneTro.OutputManagement.Print.ViewModel;

namespace JalneTro.OutputManagement.Print.View
{
    /// <summary>
    /// The trays of one section; its values are those of its view model.
    /// </summary>
    public partial class TrayControl : UserControl
    {
        public TrayControl()
        {
            InitializeComponent();
        }

        public TrayControlViewModel ViewModel
        {
            get { return DataContext as TrayControlViewModel; }
            set { DataContext = value; }
        }

        public int Id
        {
            get { return ViewModel.Id; }
            set { ViewModel.Id = value; }
        }

        /// <summary>
        /// The section's name; the control shows it as the tray label.
        /// </summary>
        public string DisplayName
        {
            get { return ViewModel.DisplayName; }
            set { ViewModel.Name = value; }
        }

        public ObservableCollection<Tray> Trays
        {
            get { return ViewModel.Trays; }
            set { ViewModel.Trays = value; }
        }

        public Tray SelectedTray
        {
            get { return ViewModel.SelectedTray; }
            set { ViewModel.SelectedTray = value; }
        }

        public Tray SelectedFirstTray
        {
            get { return ViewModel.SelectedFirstTray; }
            set { ViewModel.SelectedFirstTray = value; }
        }

        public bool FirstPageChecked
        {
            get { return ViewModel.FirstPageChecked; }
            set { ViewModel.FirstPageChecked = value; }
        }
    }
}
