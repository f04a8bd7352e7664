using System;
using Microsoft.Practices.Prism.ViewModel;
using System.Xml.Serialization;
using JalneTro.AddIn.Word.OfferOfEvidence.Business;

namespace JalneTro.AddIn.Word.OfferOfEvidence.Data
{
    [Serializable]
    public class EvidenceType : NotificationObject
    {
        public EvidenceType()
        {   }

        public EvidenceType(string name)
        {
            this.name = name;
            this.hasOwnStyle = false;
        }

        private string name;
        public string Name
        {
            get
            {
                return name;
            }
            set
            {
                name = value;
                base.RaisePropertyChanged(() => Name);
            }
        }

        private bool hasOwnStyle;
        /// <summary>
        /// The field is named hasOwnStyle but is exposed as HasOwnSettings; the name constructor
        /// sets it to false.
        /// </summary>
        public bool HasOwnSettings
        {
            get
            {
                return hasOwnStyle;
            }
            set
            {
                hasOwnStyle = value;
                base.RaisePropertyChanged(() => HasOwnSettings);
            }
        }

        /// <summary>
        /// Determines if has is the default evidence type on the current level.
        /// Does not determine, if the default setting is coming from an inherited level
        /// </summary>
        [XmlIgnore]
        private bool isDefaultSetting;

        private EvidenceStyle style = new EvidenceStyle();
        public EvidenceStyle Style
        {
            get
            {
                return style;
            }
            set
            {
                style = value;
                base.RaisePropertyChanged(() => Style);
            }
        }

        /// <summary>
        /// Determines if has is the default evidence type on the current level.
        /// Does not determine, if the default setting is coming from an inherited level
        /// </summary>
        [XmlIgnore]
        public bool IsDefaultSetting
        {
            get { return isDefaultSetting; }
            set
            {
                isDefaultSetting = value;
                base.RaisePropertyChanged(() => IsDefaultSetting);
                base.RaisePropertyChanged(() => IsNotDefaultSetting);
            }
        }
        /// <summary>
        /// Inverse of IsDefaultSetting, for binding. Both setters write the same field and raise
        /// both notifications.
        /// </summary>
        [XmlIgnore]
        public bool IsNotDefaultSetting
        {
            get { return !isDefaultSetting; }
            set
            {
                isDefaultSetting = !value;
                base.RaisePropertyChanged(() => IsDefaultSetting);
                base.RaisePropertyChanged(() => IsNotDefaultSetting);
            }
        }

        /// <summary>
        /// Neither field is read or exposed in this class; PublishOption carries the export and
        /// stamp choice.
        /// </summary>
        private bool isExported = true;

        private bool isStamped = true;

        private PublishOption publishOption = PublishOption.ExportAndStamp;
        public PublishOption PublishOption
        {
            get => publishOption;
            set
            {
                publishOption = value;
                RaisePropertyChanged(() => PublishOption);
            }
        }
    }
}
