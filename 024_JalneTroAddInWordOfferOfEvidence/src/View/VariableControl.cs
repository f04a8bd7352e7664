using System.Windows.Controls;
using System.Windows.Data;

namespace JalneTro.AddIn.Word.OfferOfEvidence.View
{
    /// <summary>
    /// Edits the stamp text of the <see cref="ViewModel.StampSettingsWindowViewModel"/> it sits in.
    /// </summary>
    public class VariableControl : TextBox
    {
        public VariableControl()
        {
            SetBinding(TextProperty, new Binding(nameof(ViewModel.StampSettingsWindowViewModel.StampText)) { UpdateSourceTrigger = UpdateSourceTrigger.PropertyChanged });
        }
    }
}
