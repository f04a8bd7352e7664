/*
 * Draws a history line through a list of template branches. Whenever SelectedBranch changes,
 * ShowHistoryLine recomputes the ShowPoint, ShowUpperLine and ShowBottomLine flags of every item,
 * marking the selected branch and the branches it came from (found by following BranchedFrom) and
 * linking them with a line. Branches must be assigned before a selection is made, because the
 * redraw reads that list directly.
 */
namespace JalneTro.UI.Components.TemplateEditor.ViewModel
{
    using System;
    using System.Collections.Generic;
    using System.Linq;
    using JalneTro.Core.JalneTroService;
    using JalneTro.Shared;
    using JalneTro.UI.Components.Infrastructure;
    using JalneTro.Shared.NetStandard.Collections;
    using JalneTro.Shared.NetStandard.Collections.Extensions;

    public class EditorTabVersioningViewModel : ChangeViewModel
    {
        private SimpleTemplateViewModel branchSource;
        private IList<ConnectedListItem<SimpleTemplateViewModel>> branches;
        private ConnectedListItem<SimpleTemplateViewModel> selectedBranch;

        public EditorTabVersioningViewModel()
        {
            Untrack("SelectedBranch");
            Untrack("Branches");

            // The redraw is registered against SelectedBranch, so every new selection recomputes
            // the line.
            React("SelectedBranch", () => ShowHistoryLine());
        }

        private void ShowHistoryLine()
        {
            // All flags are cleared first, so a null selection leaves no line drawn.
            branches.ForEach(c => c.ShowPoint = c.ShowUpperLine = c.ShowBottomLine = false);

            var current = this.SelectedBranch;
            var index = branches.IndexOf(current);
            // A selection that is not in the list gives index -1; no line is drawn for it, since
            // branches[-1] would throw on the first pass.
            for (var i = index; index >= 0 && i < branches.Count && current != null; i++)
            {
                // Walking down from the selection, every row gets a bottom line and every row
                // after the first gets an upper line, so the line also passes through the rows in
                // between. A row that matches the current ancestor also gets a point, and the walk
                // then moves on to that row's BranchedFrom parent. For example, with A selected at
                // 0, B at 1 and C at 2, where A was branched from C: A gets a point, B gets only
                // the line, and C gets a point but, having no parent, no bottom line, after which
                // the loop ends. An ancestor placed above its child is never reached, and in that
                // case the line runs to the end of the list.
                branches[i].ShowUpperLine = i != index;
                branches[i].ShowBottomLine = true;

                if (current == branches[i])
                {
                    current.ShowPoint = true;
                    current = branches.FirstOrDefault(c => c.Item.Id == current.Item.BranchedFrom);
                    if (current == null)
                        branches[i].ShowBottomLine = false;
                }
            }
        }

        public SimpleTemplateViewModel BranchSource
        {
            get { return branchSource; }
            set
            {
                RaisePropertyChanged(ref branchSource, value);
            }
        }

        public IList<ConnectedListItem<SimpleTemplateViewModel>> Branches
        {
            get { return branches; }
            set
            {
                RaisePropertyChanged(ref branches, value);
            }
        }


        public ConnectedListItem<SimpleTemplateViewModel> SelectedBranch
        {
            get { return selectedBranch; }
            set
            {
                RaisePropertyChanged(ref selectedBranch, value);
            }
        }

        public DelegateCommand<SimpleTemplateViewModel> OpenBranch { get; set; }

        public DelegateCommand<SimpleTemplateViewModel> DeleteBranch { get; set; }

        public DelegateCommand<SimpleTemplateViewModel> PublishBranch { get; set; }

        public DelegateCommand<SimpleTemplateViewModel> DraftBranch { get; set; }
    }
}
