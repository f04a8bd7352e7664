/*
 * Xceed masked text box that picks up its own default style, keeps mask literals in its value and
 * does not reset on space.
 */
using System.Windows;

using Xceed.Wpf.Toolkit;

namespace JalneTro.DocumentParameter.Controls
{
    public class StyledMaskedTextBox : MaskedTextBox
    {
        static StyledMaskedTextBox()
        {
            DefaultStyleKeyProperty.OverrideMetadata(typeof(StyledMaskedTextBox), new FrameworkPropertyMetadata(typeof(StyledMaskedTextBox)));
        }

        public StyledMaskedTextBox()
        {
            ResetOnSpace = false;
            IncludeLiteralsInValue = true;
        }
    }
}
