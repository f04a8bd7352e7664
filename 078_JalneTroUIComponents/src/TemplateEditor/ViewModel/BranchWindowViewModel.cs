using JalneTro.UI.Components.Infrastructure;

namespace JalneTro.UI.Components.TemplateEditor.ViewModel
{
    /// <summary>
    /// Label and information of a new version, and whether it becomes the draft.
    /// </summary>
    public class BranchWindowViewModel : BaseViewModel
    {
        private string label;
        private string information;
        private bool isDraft;

        public string Label
        {
            get => label;
            set => RaisePropertyChanged(ref label, value);
        }

        public string Information
        {
            get => information;
            set => RaisePropertyChanged(ref information, value);
        }

        public bool IsDraft
        {
            get => isDraft;
            set => RaisePropertyChanged(ref isDraft, value);
        }
    }
}
