/*
 * Holds the bindable state of one ribbon button: its command, visibility, enabled and checked
 * flags, name and tooltip. Each property setter stores the new value and raises a change
 * notification through the Prism NotificationObject base, so a bound view updates when a value
 * changes.
 */
using System.Windows;

using Microsoft.Practices.Prism.Commands;
using Microsoft.Practices.Prism.ViewModel;

using JalneTro.Ribbon.Interface;

namespace JalneTro.Ribbon
{
    public class RibbonButtonControl
        : NotificationObject,
          IRibbonButton
    {
        private DelegateCommand command;

        /// <summary>
        /// Buttons start visible. The other fields start at their type defaults, so enabled and
        /// checked are false and command, name and tooltip are null until they are set.
        /// </summary>
        private Visibility visibility = Visibility.Visible;

        /// <summary>
        /// Because this starts false, a button built without setting IsEnabled begins disabled; the
        /// group boxes in this folder set it to true in their initializers.
        /// </summary>
        private bool enabled;

        private string name;

        private string tooltip;

        private bool isChecked;

        public DelegateCommand Command
        {
            get
            {
                return this.command;
            }

            set
            {
                // Assigning the value already held returns here without raising PropertyChanged.
                // Every setter below has the same guard, so repeated identical writes cause no
                // view refresh.
                if (this.command == value)
                {
                    return;
                }

                this.command = value;
                // The lambda form lets the base class take the property name from the expression,
                // so renaming the property keeps the notification in step.
                this.RaisePropertyChanged(() => this.Command);
            }
        }

        public Visibility Visibility
        {
            get
            {
                return this.visibility;
            }

            set
            {
                if (this.visibility == value)
                {
                    return;
                }

                this.visibility = value;
                this.RaisePropertyChanged(() => this.Visibility);
            }
        }

        public bool IsEnabled
        {
            get
            {
                return this.enabled;
            }

            set
            {
                if (this.enabled == value)
                {
                    return;
                }

                this.enabled = value;
                this.RaisePropertyChanged(() => this.IsEnabled);
            }
        }

        public string Name
        {
            get
            {
                return this.name;
            }

            set
            {
                if (this.name == value)
                {
                    return;
                }

                this.name = value;
                this.RaisePropertyChanged(() => this.Name);
            }
        }

        public string Tooltip
        {
            get
            {
                return this.tooltip;
            }

            set
            {
                if (this.tooltip == value)
                {
                    return;
                }

                this.tooltip = value;
                this.RaisePropertyChanged(() => this.Tooltip);
            }
        }

        public bool IsChecked
        {
            get
            {
                return this.isChecked;
            }

            set
            {
                if (this.isChecked == value)
                {
                    return;
                }

                this.isChecked = value;
                this.RaisePropertyChanged(() => this.IsChecked);
            }
        }
    }
}
