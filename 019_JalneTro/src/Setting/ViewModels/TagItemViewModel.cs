/*
 * Holds the bindable state of one tag row in the tag administration. Every property setter raises
 * a change notification. The item listens to its own notifications and sets Changed for any edit
 * except to Changed, Usage*, IsRemoveColorVisible or IsActive, and the page view model listens for
 * that flag. The color is stored as a nullable Color and exposed as a "#RRGGBB" string through
 * RawColor. RemoveColorCommand clears the color.
 */
using Microsoft.Practices.Prism.ViewModel;
using System;
using System.ComponentModel;
using System.Diagnostics.CodeAnalysis;
using System.Linq;
using System.Linq.Expressions;
using System.Windows.Media;
using Microsoft.Practices.Prism.Commands;

namespace JalneTro.Setting.ViewModels
{
    public class TagItemViewModel : NotificationObject
    {
        private string description;
        private Guid id;
        private string name;
        private Color? color;
        private bool changed;
        private bool isNew;
        private string usage;
        private string usageDetails;
        private bool isDeleted;
        private bool isChecked;
        private bool removeColorVisible;
        private bool isActive;

        public DelegateCommand RemoveColorCommand
        {
            get;
            set;
        }

        public TagItemViewModel()
        {
            this.RemoveColorCommand = new DelegateCommand(this.RemoveColor, () => { return true; });
            // Subscribing to its own event is what turns edits of Name, Description, Color, Id,
            // IsNew, IsDeleted or IsChecked into Changed = true.
            this.PropertyChanged += this.TagItemViewModel_PropertyChanged;
        }

        private void TagItemViewModel_PropertyChanged(object sender, PropertyChangedEventArgs e)
        {
            // Changed is excluded because setting it raises its own notification and would
            // recurse. The StartsWith checks also cover UsageDetails, so background usage updates
            // do not count as edits.
            if (e.PropertyName != nameof(Changed)
                && e.PropertyName.StartsWith(nameof(Usage)) == false
                && e.PropertyName.StartsWith(nameof(IsRemoveColorVisible)) == false
                && e.PropertyName.StartsWith(nameof(IsActive)) == false)
            {
                // Set tag admin as changed if tag has been changed.
                Changed = true;
            }
        }

        #region properties

        public string Description
        {
            get
            {
                return this.description;
            }

            set
            {
                this.description = value;
                this.RaisePropertyChanged(() => Description);
            }
        }

        public Guid Id
        {
            get
            {
                return this.id;
            }

            set
            {
                this.id = value;
                this.RaisePropertyChanged(() => Id);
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
                this.name = value;

                // remove invalid characters from Tagname
                if (!String.IsNullOrEmpty(this.name) && this.name.Contains(';'))
                {
                    // For example, "a;b|c" is stored as "abc", and the notification carries the
                    // cleaned name.
                    this.name = this.name.Replace(";", "");
                }

                if (!String.IsNullOrEmpty(this.name) && this.name.Contains('|'))
                {
                    this.name = this.name.Replace("|", "");
                }

                this.RaisePropertyChanged(() => Name);
            }
        }

        public string RawColor
        {
            get
            {
                // A missing color gives an empty string. A Color prints as "#AARRGGBB", and
                // removing two characters after "#" drops the alpha: "#FF112233" becomes
                // "#112233".
                var colorText = this.color.ToString();
                if (colorText.Length > 7) // remove alpha channel
                {
                    colorText = colorText.Remove(1, 2);
                }

                return colorText;
            }

            set
            {
                // Null or empty clears the color; any other text is parsed by the WPF
                // ColorConverter, so named colors and "#RRGGBB" both work.
                this.Color = string.IsNullOrEmpty(value) ? default(Color?) : (Color?)ColorConverter.ConvertFromString(value);
            }
        }

        public Color? Color
        {
            get
            {
                return this.color;
            }

            set
            {
                // Assigning the same color raises nothing, so the tag is not marked changed.
                if (color == value)
                    return;

                this.color = value;
                this.RaisePropertyChanged(() => RawColor);
                this.RaisePropertyChanged(() => Color);
                this.RaisePropertyChanged(() => IsRemoveColorVisible);
            }
        }

        public bool Changed
        {
            get
            {
                return this.changed;
            }

            set
            {
                this.changed = value;
                this.RaisePropertyChanged(() => Changed);
            }
        }

        public bool IsNew
        {
            get
            {
                return this.isNew;
            }

            set
            {
                this.isNew = value;
                this.RaisePropertyChanged(() => IsNew);
            }
        }

        public bool IsActive
        {
            get
            {
                return this.isActive;
            }

            set
            {
                this.isActive = value;
                this.RaisePropertyChanged(() => IsActive);
            }
        }

        public string Usage
        {
            get
            {
                return this.usage;
            }

            set
            {
                this.usage = value;
                this.RaisePropertyChanged(() => Usage);
            }
        }

        public string UsageDetails
        {
            get
            {
                return this.usageDetails;
            }

            set
            {
                this.usageDetails = value;
                this.RaisePropertyChanged(() => UsageDetails);
            }
        }

        public bool IsDeleted
        {
            get
            {
                return this.isDeleted;
            }

            set
            {
                this.isDeleted = value;
                this.RaisePropertyChanged(() => IsDeleted);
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
                this.isChecked = value;
                this.RaisePropertyChanged(() => IsChecked);
            }
        }
        #endregion

        #region RemoveColorVisible
        public bool IsRemoveColorVisible
        {
            get
            {
                // The button shows only when it has been switched on and a color is present.
                if (this.removeColorVisible == true)
                {
                    return this.Color.HasValue;
                }

                return false;
            }

            set
            {
                if (this.removeColorVisible != value)
                {
                    this.removeColorVisible = value;
                }

                // Raised even when the value did not change, so bindings re-read the getter, which
                // also depends on Color.
                this.RaisePropertyChanged(() => IsRemoveColorVisible);
            }
        }

        private void RemoveColor()
        {
            // Going through RawColor with null clears Color, raises its notifications and so marks
            // the tag changed.
            this.RawColor = null;
        }
        #endregion
    }
}
