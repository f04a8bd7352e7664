using Microsoft.Practices.Prism.ViewModel;

namespace JalneTro.Core.Security.ViewModels
{
    /// <summary>
    /// One right of one account in the permission dialog.
    /// </summary>
    public class PermissionItem : NotificationObject
    {
        private bool _isChecked;

        public Permission Permission { get; set; }

        public string Title { get; set; }

        public bool IsChecked
        {
            get { return _isChecked; }
            set
            {
                if (_isChecked == value)
                    return;
                _isChecked = value;
                RaisePropertyChanged(() => IsChecked);
            }
        }

        /// <summary>
        /// The right cannot be changed in the dialog.
        /// </summary>
        public bool IsLocked { get; set; }
    }
}
