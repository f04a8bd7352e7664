/*
 * Date field view model whose Value getter relabels the stored DateTime as local time.
 */
using System;
using JalneTro.Server.CoreDocumentFunctions.Forms.Configuration.Fields;

namespace JalneTro.CoreDocumentFunctions.Forms.View
{
    public class DateElementViewModel : FieldElementViewModel
    {
        public DateElementViewModel(FormsViewModel mainViewModel, string fieldId, string description, string label, string validationMessage, DateTime? value) : base(mainViewModel, fieldId, description, label, validationMessage, value)
        {
        }

        internal static DateElementViewModel CreateFromConfig(FormsViewModel result, Date date) => new DateElementViewModel(result, date.Id, date.Description, date.Label, date.ValidationMessage, date.CalculatedValue);

        public override object Value
        {
            // SpecifyKind changes only the Kind, not the clock time: a stored 10:00 UTC is
            // returned as 10:00 Local. A null stays null.
            get => base.Value == null ? null : (DateTime?)DateTime.SpecifyKind((DateTime)base.Value, DateTimeKind.Local);
            set => base.Value = value;
        }
    }
}
