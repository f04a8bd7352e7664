using System;
using System.Collections.Generic;
using Microsoft.Practices.Prism.ViewModel;

namespace JalneTro.Themes.ViewModel
{
    /// <summary>
    /// An organization unit in the check box tree of the configuration dialog.
    /// </summary>
    public class CheckBoxTreeViewItem : NotificationObject
    {
        private bool _isChecked;

        public Guid Id { get; set; }

        public string Name { get; set; }

        public List<CheckBoxTreeViewItem> OrganizationUnits { get; } = new List<CheckBoxTreeViewItem>();

        public bool IsChecked
        {
            get => _isChecked;
            set
            {
                _isChecked = value;
                RaisePropertyChanged(nameof(IsChecked));
            }
        }
    }
}
