using System.Windows;
using System.Windows.Controls;
using System.Windows.Data;

namespace JalneTro.Controls
{
    /// <summary>
    /// A text block that cuts its text with an ellipsis where it does not fit and shows the whole
    /// text as its tool tip.
    /// </summary>
    public class AutoTextBlock : TextBlock
    {
        public AutoTextBlock()
        {
            this.TextTrimming = TextTrimming.CharacterEllipsis;
            this.SetBinding(ToolTipProperty, new Binding(nameof(this.Text)) { Source = this });
        }
    }
}
