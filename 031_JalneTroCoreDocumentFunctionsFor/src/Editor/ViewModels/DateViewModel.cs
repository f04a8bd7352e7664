/*
 * Edits one date field of a form. It loads a Date configuration into bindable properties and keeps
 * either a fixed date or a relative option with month and day offsets as the active choice;
 * setting one of the two clears the other. Every input re-raises CalculatedValue, which
 * Date.CalculateDate derives from all four values. ToConfig writes the state back into a new Date
 * element.
 */
using System;
using JalneTro.Server.CoreDocumentFunctions.Forms.Configuration;
using JalneTro.Server.CoreDocumentFunctions.Forms.Configuration.Fields;
using JalneTro.UI.Components.Infrastructure;

namespace JalneTro.CoreDocumentFunctions.Forms.Editor.ViewModels
{
    internal class DateViewModel:BaseFieldViewModel
    {
        private int _offsetDays;

        private int _offsetMonths;

        private RelativeDateOption? _relativeDate;

        private bool _required;

        private DateTime? _value;

        public DateViewModel(Date date, EditorMainViewModel mainViewModel) : base(date, mainViewModel)
        {
            // The display format is a translatable document-language text that must not be null or
            // empty.
            this.Format = this.Track(new TranslatableText(mainViewModel.TranslationCompletionService,
                TranslationLanguage.Document, date.Format, TranslatableText.ValidationMode.DisallowNullOrEmpty,
                false));
            this.OffsetDays = date.OffsetDays;
            this.OffsetMonths = date.OffsetMonths;
            // RelativeDate is assigned before Value. When a stored configuration holds both, the
            // non-null Value is set last and clears RelativeDate, so the fixed date wins.
            this.RelativeDate = date.RelativeDate;
            this.Required = date.Required;
            this.Value = date.Value;
        }

        public DateViewModel(EditorMainViewModel mainViewModel) : base(mainViewModel)
        {
            // New fields start with the current culture's short date pattern, for example M/d/yyyy
            // under en-US.
            this.Format = this.Track(new TranslatableText(mainViewModel.TranslationCompletionService,
                TranslationLanguage.Document, System.Globalization.CultureInfo.CurrentCulture.DateTimeFormat.ShortDatePattern,
                TranslatableText.ValidationMode.DisallowNullOrEmpty,
                false));
        }

        public TranslatableText Format { get; }

        public int OffsetDays
        {
            get => this._offsetDays;
            set
            {
                this.RaisePropertyChanged(ref this._offsetDays, value);
                // The offsets feed the calculated date, so its binding is refreshed after every
                // change.
                this.RaisePropertyChanged(nameof(this.CalculatedValue));
            }
        }

        public int OffsetMonths
        {
            get => this._offsetMonths;
            set
            {
                this.RaisePropertyChanged(ref this._offsetMonths, value);
                this.RaisePropertyChanged(nameof(this.CalculatedValue));
            }
        }

        public RelativeDateOption? RelativeDate
        {
            get => this._relativeDate;
            set
            {
                // A relative option and a fixed date exclude each other, and this clearing also
                // happens when the option is set to null.
                if (this.Value.HasValue)
                    this.Value = null;
                this.RaisePropertyChanged(ref this._relativeDate, value);
                // All the radio-style flags are re-raised together because each one reads this
                // same option.
                this.RaisePropertyChanged(nameof(this.IsNotPrechosen), nameof(this.IsPrechosen),
                    nameof(this.IsToday), nameof(this.IsFirstDayOfMonth), nameof(this.FirstDayOfYear),
                    nameof(this.CalculatedValue));
            }
        }

        public bool Required
        {
            get => this._required;
            set => this.RaisePropertyChanged(ref this._required, value);
        }

        public DateTime? Value
        {
            get => this._value;
            set
            {
                // Choosing a fixed date drops the relative option. That nested setter can reset
                // _value to null before the new value is stored below.
                if (value.HasValue)
                    this.RelativeDate = null;
                this.RaisePropertyChanged(ref this._value, value);
                this.RaisePropertyChanged(nameof(this.CalculatedValue));
            }
        }

        public DateTime? CalculatedValue => Date.CalculateDate(this.RelativeDate, this.OffsetMonths, this.OffsetDays, this.Value);

        /// <summary>
        /// The setter ignores its argument and always clears the relative option.
        /// </summary>
        public bool IsNotPrechosen { get => !this.RelativeDate.HasValue;
            set => this.RelativeDate = null;
        }

        public bool IsPrechosen => this.RelativeDate.HasValue;

        /// <summary>
        /// For these three flags, assigning true selects the named option and assigning false
        /// clears the option, whichever one is currently set.
        /// </summary>
        public bool IsToday { get => this.RelativeDate == RelativeDateOption.Today;
            set => this.RelativeDate = value ? RelativeDateOption.Today : (RelativeDateOption?)null;
        }

        public bool IsFirstDayOfMonth { get => this.RelativeDate == RelativeDateOption.FirstDayOfMonth;
            set => this.RelativeDate = value ? RelativeDateOption.FirstDayOfMonth : (RelativeDateOption?)null;
        }

        public bool FirstDayOfYear { get => this.RelativeDate == RelativeDateOption.FirstDayOfYear;
            set => this.RelativeDate = value ? RelativeDateOption.FirstDayOfYear : (RelativeDateOption?)null;
        }
        public override string IdPrefix => Resources.Resource.Forms_Editor_Elements_Date_Prefix;
        
        internal override BaseElementOrGroup ToConfig(LanguageInfo uiLanguage, LanguageInfo docLanguage)
        {
            // Offsets are stored only together with a relative option; with a fixed date they are
            // written as 0. The fixed date is marked DateTimeKind.Local without changing its
            // ticks, so the clock time stays as entered.
            var date = new Date
            {
                Format = this.Format.GetTextOrKey(uiLanguage, docLanguage),
                OffsetDays = this.RelativeDate.HasValue ? this.OffsetDays : 0,
                OffsetMonths = this.RelativeDate.HasValue ? this.OffsetMonths : 0,
                RelativeDate = this.RelativeDate,
                Required = this.Required,
                Value = this.Value.HasValue ? DateTime.SpecifyKind(this.Value.Value, DateTimeKind.Local) : this.Value,
            };

            return this.SetConfigElementProperties(date, uiLanguage, docLanguage);
        }
    }
}
