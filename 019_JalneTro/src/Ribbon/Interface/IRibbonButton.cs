using Microsoft.Practices.Prism.Commands;

namespace JalneTro.Ribbon.Interface
{
    public interface IRibbonButton
    {
        /// <summary>
        /// The button runs this command; IsEnabled is a separate flag alongside it.
        /// </summary>
        DelegateCommand Command { get; set; }
        System.Windows.Visibility Visibility { get; set; }
        bool IsEnabled { get; set; }
        string Name { get; set; }
        string Tooltip { get; set; }
        /// <summary>
        /// Used by toggle-style buttons.
        /// </summary>
        bool IsChecked { get; set; }
    }
}
