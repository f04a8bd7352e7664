using System;
using System.Windows;

using Xceed.Wpf.Toolkit;

namespace JalneTro.AddIn.Word.OfferOfEvidence.View {
  /// <summary>
  /// Class to customize the base behavior of a <see cref="CheckComboBox"/>. We need this fixed version
  /// to always update the shown text of the combobox.
  /// </summary>
  public class FixedCheckComboBox : CheckComboBox {
    public FixedCheckComboBox() {
      RaiseUpdateText();
    }

    /// <summary>
    /// Metadata can be overridden only once per type. The catch covers a second attempt, which
    /// throws.
    /// </summary>
    static FixedCheckComboBox() {
      // We are fixing some issues in the base logic, see related issue
      // https://github.com/xceedsoftware/wpftoolkit/issues/523
      // Unfortunately we cannot override the base property.
      try {
        ItemsSourceProperty.OverrideMetadata(typeof(FixedCheckComboBox), new FrameworkPropertyMetadata(ItemSourceChangedHandler));
      } catch (Exception) {
        // Would happen only when taken over base property twice.
      }
    }
    public event EventHandler UpdateText;

    /// <summary>
    /// The base call changes Text as part of updating the selection. The value captured before the
    /// call is written back so the text shown in the combobox is kept.
    /// </summary>
    protected override void OnSelectedValueChanged(string oldValue, string newValue) {
      var newText = Text;
      base.OnSelectedValueChanged(oldValue, newValue);
      Text = newText;
    }

    /// <summary>
    /// Raising UpdateText on every ItemsSource change lets subscribers recompute the displayed text
    /// for the new items.
    /// </summary>
    private static void ItemSourceChangedHandler(DependencyObject sender, DependencyPropertyChangedEventArgs eventArgs) {
      (sender as FixedCheckComboBox).RaiseUpdateText();
    }

    private void RaiseUpdateText() {
      if (UpdateText != null) UpdateText(this, EventArgs.Empty);
    }
  }
}
