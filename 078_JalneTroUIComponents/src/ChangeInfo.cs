using System;
using JalneTro.UI.Components.Infrastructure;

namespace JalneTro.UI.Components
{
    /// <summary>
    /// Who created and last changed a template, and when; a save updates it in place.
    /// </summary>
    public class ChangeInfo : BaseViewModel
    {
        private DateTime _created;
        private string _createdBy;
        private DateTime _lastModified;
        private string _lastModifiedBy;

        public DateTime Created
        {
            get => _created;
            set => RaisePropertyChanged(ref _created, value);
        }

        public string CreatedBy
        {
            get => _createdBy;
            set => RaisePropertyChanged(ref _createdBy, value);
        }

        public DateTime LastModified
        {
            get => _lastModified;
            set => RaisePropertyChanged(ref _lastModified, value);
        }

        public string LastModifiedBy
        {
            get => _lastModifiedBy;
            set => RaisePropertyChanged(ref _lastModifiedBy, value);
        }
    }
}
