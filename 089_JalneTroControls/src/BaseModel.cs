using Microsoft.Practices.Prism.ViewModel;

namespace JalneTro.Controls
{
    /// <summary>
    /// Base of the view models and controllers: raises PropertyChanged by name or by a property
    /// expression, e.g. <c>RaisePropertyChanged(() => Name)</c>.
    /// </summary>
    public abstract class BaseModel : NotificationObject
    {
    }
}
