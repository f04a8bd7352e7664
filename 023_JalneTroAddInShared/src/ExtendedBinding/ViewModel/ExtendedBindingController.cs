/*
 * Holds the AppConnector given at construction in a settable Application property.
 */
using JalneTro.AddIn.Shared.Helper;

namespace JalneTro.AddIn.Shared.ExtendedBinding.ViewModel
{
    public class ExtendedBindingController
    {

        public AppConnector Application { get; set; }

        public ExtendedBindingController(AppConnector application)
        {
            Application = application;
        }
    }
}
