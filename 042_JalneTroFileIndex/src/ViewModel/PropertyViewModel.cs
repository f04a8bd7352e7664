/*
 * Bindable copy of a property's display name, value and Id; every setter stores, then raises
 * change notification.
 */
namespace JalneTro.FileIndex.ViewModel
{
    using Microsoft.Practices.Prism.ViewModel;

    using System;

    public class PropertyViewModel : NotificationObject
    {
        #region Fields

        private string displayName;

        private string value;

        private Guid id;

        #endregion

        #region Public Properties

        public string DisplayName
        {
            get
            {
                return displayName;
            }

            set
            {
                displayName = value;

                // The expression form yields the property name from code, and the event fires even
                // when the value is unchanged.
                RaisePropertyChanged(() => DisplayName);
            }
        }

        public string Value
        {
            get
            {
                return value;
            }

            set
            {
                // The this prefix is required because the field is hidden by the setter's value
                // parameter.
                this.value = value;

                RaisePropertyChanged(() => Value);
            }
        }

        public Guid Id
        {
            get
            {
                return id;
            }

            set
            {
                id = value;

                RaisePropertyChanged(() => Id);
            }
        }

        #endregion
    }
}
