/*
 * Text field view model that mirrors Field.Text in Text and keeps the length and multiline
 * settings of the field definition for the view.
 */
using JalneTro.Core.JalneTroService;
using JalneTro.Core.Repository;
using JalneTro.Ribbon.Interface;
using JalneTro.Shared.Enum;
using System;

namespace JalneTro.Organization.ViewModels.Fields
{
    public class FieldTextViewModel : FieldBaseViewModel
    {
        private string _text;

        public FieldTextViewModel(Action onChange, FieldContainer fieldContainer, FieldDefinition fieldDefinition, FieldUIFactory.Context context, int defaultDocLcid, IFieldOptionsGroupBox ribbonFieldOptionsGroupBox)
            : base(onChange, fieldContainer, context, defaultDocLcid, ribbonFieldOptionsGroupBox)
        {
            // Both settings are copied once in the constructor; later changes to the definition
            // are not reflected.
            this.FieldDefinitionTextLength = fieldDefinition.FieldTextLength;
            this.FieldDefinitionIsMultiline = fieldDefinition.Multiline;
            this.MapFromUnderlyingField();
        }

        protected override void MapFromUnderlyingField()
        {
            base.MapFromUnderlyingField();

            // When Text is set here it already equals Field.Text, so the refresh does not mark the
            // field changed; the notification is therefore raised explicitly.
            this.Text = this.UnderlyingFieldContainer.Field.Text;
            this.RaisePropertyChanged(nameof(this.Text));
        }

        public FieldTextLengthEnum FieldDefinitionTextLength { get; internal set; }

        public bool FieldDefinitionIsMultiline { get; internal set; }

        public string Text
        {
            get
            {
                return this._text;
            }

            set
            {
                // Only an edit that also differs from Field.Text makes the field local (not
                // inherited, Level 0) and marks it for Save.
                if (this._text != value)
                {
                    this._text = value;
                    if (this.UnderlyingFieldContainer != null && this.UnderlyingFieldContainer.Field.Text != value)
                    {
                        this.UnderlyingFieldContainer.Field.Inherited = false;
                        this.UnderlyingFieldContainer.Field.Level = 0;
                        this.UnderlyingFieldContainer.Field.Text = value;
                        this.MarkUnderlyingFieldAsChanged(SyncCommandEnum.Save);
                    }
                }
            }
        }
    }
}
