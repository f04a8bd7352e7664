/*
 * Holds bindable state for one expandable navigation entry: a header, the panel and controller it
 * is tied to, and expansion flags that raise change notifications. Setting IsControlExpanded also
 * runs ExpandCommand when that command is set and can execute.
 */
using Microsoft.Practices.Prism.Commands;
using Microsoft.Practices.Prism.Logging;
using Microsoft.Practices.Prism.ViewModel;
using JalneTro.Organization.Controller;
using System;
using System.Windows.Controls;

namespace JalneTro
{
    public class NavigationExpanderItem : NotificationObject
    {
        private string header;
        private bool isControlExpanded;
        private bool isExpandable = true;
        private ISelectableController controller;

        public UserControl Panel { get; set; }

        public Guid Id { get; set; }

        public string Header
        {
            get => header;
            set
            {
                header = value;
                RaisePropertyChanged(() => Header);
            }
        }

        public bool IsExpandable
        {
            get => isExpandable;
            set
            {
                isExpandable = value;
                RaisePropertyChanged(() => IsExpandable);
            }
        }

        /// <summary>
        /// Returns null for entries that cannot be expanded and an empty string for all others.
        /// </summary>
        public object Tag
        {
            get
            {
                if (!isExpandable)
                {
                    return null;
                }

                return string.Empty;
            }
        }

        /// <summary>
        /// Raises no change notification, unlike the other settable properties.
        /// </summary>
        public ISelectableController Controller
        {
            get => controller;
            set => controller = value;
        }

        public bool IsControlExpanded
        {
            get => isControlExpanded;
            set
            {
                isControlExpanded = value;
                RaisePropertyChanged(() => IsControlExpanded);
                // Runs on every set, whether expanding or collapsing, even if the value does not
                // change.
                if (ExpandCommand != null && ExpandCommand.CanExecute())
                {
                    ExpandCommand.Execute();
                }
            }
        }

        public DelegateCommand ExpandCommand { get; set; }

        public override string ToString()
        {
            // Formats as "Id, Header".
            return string.Format("{0}, {1}", Id, Header);
        }
    }
}
