/*
 * Checkbox view model that mirrors Field.Checked in IsChecked and writes user changes back as
 * local values.
 */
using JalneTro.Core.Repository;
using JalneTro.Ribbon.Interface;
using JalneTro.Shared.Enum;
using System;

namespace JalneTro.Organization.ViewModels.Fields
{
    public class FieldCheckboxViewModel : FieldBaseViewModel
    {
        private bool _isChecked;

        public FieldCheckboxViewModel(Action onChange, FieldContainer fieldContainer, FieldUIFactory.Context viewMode, int defaultDocLcid, IFieldOptionsGroupBox ribbonFieldOptionsGroupBox)
            : base(onChange, fieldContainer, viewMode, defaultDocLcid, ribbonFieldOptionsGroupBox)
        {
            this.MapFromUnderlyingField();
        }

        public bool IsChecked
        {
            get
            {
                return this._isChecked;
            }

            set
            {
                // Only a real change is handled. When the new value also differs from
                // Field.Checked, the field becomes local (not inherited, Level 0) and is marked
                // for Save.
                if (this._isChecked != value)
                {
                    this._isChecked = value;
                    // During MapFromUnderlyingField the value already equals Field.Checked, so
                    // this test keeps a refresh from marking the field as changed again.
                    if (this.UnderlyingFieldContainer != null && this.UnderlyingFieldContainer.Field.Checked != value)
                    {
                        this.UnderlyingFieldContainer.Field.Inherited = false;
                        this.UnderlyingFieldContainer.Field.Level = 0;
                        this.UnderlyingFieldContainer.Field.Checked = value;

                        this.MarkUnderlyingFieldAsChanged(SyncCommandEnum.Save);
                    }
                }
            }
        }

        protected override void MapFromUnderlyingField()
        {
            base.MapFromUnderlyingField();

            this.IsChecked = this.UnderlyingFieldContainer.Field.Checked;
            // Raised here explicitly because the setter itself never raises a notification.
            this.RaisePropertyChanged(nameof(this.IsChecked));
        }
    }
}
