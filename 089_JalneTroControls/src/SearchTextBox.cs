using System.Windows.Controls;

namespace JalneTro.Controls
{
    /// <summary>
    /// The text box of a search field; the search runs through the binding of its Text.
    /// </summary>
    public class SearchTextBox : TextBox
    {
    }
}
