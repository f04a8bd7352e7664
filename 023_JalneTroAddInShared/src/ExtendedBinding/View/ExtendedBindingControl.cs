using System.Windows.Controls;
using JalneTro.AddIn.Shared.ExtendedBinding.ViewModel;
using JalneTro.Shared.Document;

namespace JalneTro.AddIn.Shared.ExtendedBinding.View
{
    /// <summary>
    /// Task pane listing the extended bindings of the template being designed. The view model is
    /// the DataContext.
    /// </summary>
    public class ExtendedBindingControl : UserControl
    {
        public ExtendedBindingControl(ExtendedBindingController controller)
        {
            ViewViewModel = new ExtendedBindingViewModel(controller);

            var bindings = new ListBox { DisplayMemberPath = nameof(ExtendedBindingNode.Tag) };
            bindings.SetBinding(ItemsControl.ItemsSourceProperty, "Part.ExtendedBindings");
            Content = bindings;
        }

        public ExtendedBindingViewModel ViewViewModel
        {
            get { return DataContext as ExtendedBindingViewModel; }
            set { DataContext = value; }
        }

        public bool SavePart(bool isSavedDocument)
        {
            return ViewViewModel.SavePart(isSavedDocument);
        }
    }
}
