/*
 * Bindable configuration text plus a use-default flag, with change notification inherited.
 */
using System.ComponentModel;

namespace JalneTro.Shared.DocumentFunction
{
    public interface IConfigurationViewModel: INotifyPropertyChanged
    {
        string Config { get; set; }
        bool UseDefaultConfig { get; set; }
    }
}
