/*
 * Edits a YesNo configuration element through a nullable required value and a plain boolean value.
 * The YesNo constructor copies both fields in, and ToConfig builds a fresh YesNo from them and
 * hands it to SetConfigElementProperties with both languages. Three boolean properties expose
 * RequiredValue's true, false and null states separately, and each of their setters chooses its
 * own state. RequiredValue's setter notifies all three, so bindings refresh together.
 */
using JalneTro.CoreDocumentFunctions.Resources;
using JalneTro.Server.CoreDocumentFunctions.Forms.Configuration;
using JalneTro.Server.CoreDocumentFunctions.Forms.Configuration.Fields;

namespace JalneTro.CoreDocumentFunctions.Forms.Editor.ViewModels
{
    internal class YesNoViewModel : BaseFieldViewModel
    {
        private bool? _requiredValue;
        private bool _value;

        public YesNoViewModel(YesNo yesNo, EditorMainViewModel mainViewModel) : base(yesNo, mainViewModel)
        {
            RequiredValue = yesNo.RequiredValue;
            Value = yesNo.Value;
        }

        /// <summary>
        /// RequiredValue starts null and Value false, the field defaults.
        /// </summary>
        public YesNoViewModel(EditorMainViewModel mainViewModel) : base(mainViewModel) { }

        public bool? RequiredValue
        {
            get => _requiredValue;
            set
            {
                RaisePropertyChanged(ref _requiredValue, value);
                // Each flag setter goes through RequiredValue, so without this line the other two
                // flags would keep showing the old state.
                RaisePropertyChanged(nameof(IsRequiredValueFalse), nameof(IsRequiredValueTrue), nameof(IsNotRequiredValue));
            }
        }

        public bool Value
        {
            get => _value;
            set => RaisePropertyChanged(ref _value, value);
        }

        public override string IdPrefix => Resource.Forms_Editor_Elements_YesNo_Prefix;

        internal override BaseElementOrGroup ToConfig(LanguageInfo uiLanguage, LanguageInfo docLanguage)
        {
            var yesNo = new YesNo
            {
                RequiredValue = RequiredValue,
                Value = Value
            };

            return SetConfigElementProperties(yesNo, uiLanguage, docLanguage);
        }

        public bool IsRequiredValueTrue
        {
            get => RequiredValue == true;
            set => RequiredValue = true;
        }

        public bool IsRequiredValueFalse
        {
            get => RequiredValue == false;
            set => RequiredValue = false;
        }

        public bool IsNotRequiredValue
        {
            get => RequiredValue == null;
            set => RequiredValue = null;
        }
    }
}
