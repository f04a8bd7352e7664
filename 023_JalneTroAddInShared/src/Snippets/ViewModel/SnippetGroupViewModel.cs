/*
 * Represents a group node in the snippet tree: it holds its child nodes, a usage category, its
 * expansion state and commands to edit, delete or create subgroups. Each command is guarded by a
 * write-rights check on MainViewModel.SnippetsContainer and hands the actual work back to
 * MainViewModel. A root group, one without ParentId, takes its display title from its usage; other
 * groups use the base title. Clone and CopyFrom copy base fields and group fields through the two
 * static ApplyProperties helpers.
 */
using JalneTro.Shared.NetStandard.Collections.Extensions;
using JalneTro.UI.Components.Infrastructure;
using System;
using System.Collections.ObjectModel;
using System.Windows.Input;

namespace JalneTro.AddIn.Shared.Snippets.ViewModel
{
    public class SnippetGroupViewModel : BaseSnippetViewModel
    {
        private string _usage;
        private bool _isExpanded;
        private ObservableCollection<BaseSnippetViewModel> _children = new ObservableCollection<BaseSnippetViewModel>();

        public SnippetGroupViewModel(MainSnippetViewModel mainViewModel) : base(mainViewModel)
        {
            EditCommand = new DelegateCommand(EditGroup, CanEditGroup);
            DeleteCommand = new DelegateCommand(DeleteGroup, CanDeleteGroup);
            CreateNewGroupCommand = new DelegateCommand(CreateNewGroup, CanCreateNewGroup);

            // When this group's Parent changes, each child re-raises Parent, so bindings on child
            // groups whose Path is built from the parent chain can refresh.
            React(nameof(Parent), () =>
            {
                /* ACHTUNG: Weil man im Kindknoten nicht automatisch weiss, wenn sich der Parent ändert, macht man es so. */
                Children.ForEach(c =>
                {
                    c.RaisePropertyChanged(nameof(Parent));
                });
            });
        }

        private bool CanCreateNewGroup()
        {
            // Subgroups can be created only in a non-favorite group that the container lets the
            // user write.
            return !IsFavoriteGroup && MainViewModel.SnippetsContainer.CanWriteSnippetGroup(Id);
        }

        private void DeleteGroup()
        {
            // Re-checks the guard, so a direct call cannot bypass the command's CanExecute.
            if (CanDeleteGroup())
            {
                MainViewModel.DeleteSnippetGroup(this);
            }
        }

        private bool CanDeleteGroup()
        {
            // Deletion checks write rights on the parent group, not on this one; a root group has
            // no ParentId and can never be deleted.
            return !IsFavoriteGroup && ParentId.HasValue && MainViewModel.SnippetsContainer.CanWriteSnippetGroup((Guid)ParentId);
        }

        private void CreateNewGroup()
        {
            if (CanCreateNewGroup())
            {
                MainViewModel.CreateNewGroup(this);
            }
        }

        private void EditGroup()
        {
            if (CanEditGroup())
            {
                MainViewModel.EditGroup(this);
            }
        }

        private bool CanEditGroup()
        {
            // Editing needs write rights on this group itself and a parent as well, so root groups
            // cannot be edited.
            return !IsFavoriteGroup && ParentId.HasValue && MainViewModel.SnippetsContainer.CanWriteSnippetGroup(Id);
        }

        internal SnippetGroupViewModel Clone()
        {
            // The clone shares this group's MainViewModel.
            var otherGroup = new SnippetGroupViewModel(MainViewModel);

            /* ACHTUNG: Instead of calling ApplyProperties for the base class, we call it explicitly here to implicitly check whether everything is implemented properly  */
            BaseSnippetViewModel.ApplyProperties(this, otherGroup);
            ApplyProperties(this, otherGroup);

            return otherGroup;
        }

        public void CopyFrom(SnippetGroupViewModel source)
        {
            BaseSnippetViewModel.ApplyProperties(source, this);
            ApplyProperties(source, this);
        }

        /// <summary>
        /// Children becomes a new collection holding the same child objects, so adding or removing
        /// in one group's list leaves the other list alone, while the children themselves stay
        /// shared.
        /// </summary>
        protected static void ApplyProperties(SnippetGroupViewModel source, SnippetGroupViewModel target)
        {
            /* ACHTUNG: Children need to be instantiated, because of a deadlock in CMS (e.g. when changing a group's name and using CloneOnSave) */
            target.Children = new ObservableCollection<BaseSnippetViewModel>(source.Children);
            target.Usage = source.Usage;
        }

        #region Properties

        public ObservableCollection<BaseSnippetViewModel> Children
        {
            get => _children;
            set => RaisePropertyChanged(ref _children, value);
        }

        /// <summary>
        /// Path joins ancestor titles: for a root whose title is Public, the null Parent yields an
        /// empty prefix, giving "/Public", and a child titled Letters gives "/Public/Letters".
        /// </summary>
        public string Path => Parent?.Path + "/" + DisplayTitle;

        public ICommand CreateNewGroupCommand
        {
            get;
        }

        public ICommand EditCommand
        {
            get;
        }

        public ICommand DeleteCommand
        {
            get;
        }

        /* ACHTUNG: Darf nicht per ctor übergeben werden, weil im base ctor virtuell überschrieben wird. */
        public bool IsFavoriteGroup { get; set; }

        public override bool IsSnippetGroup => true;

        public override bool IsSnippet => false;

        public override string DisplayTitle
        {
            get
            {
                // Only root groups take their title from the usage; any value other than these
                // four throws NotSupportedException, so every root group needs one of them.
                if (!ParentId.HasValue)
                {
                    switch (_usage)
                    {
                        case "Private":
                            return Resource.SnippetGroupPrivate;
                        case "Public":
                            return Resource.SnippetGroupPublic;
                        case "Designer":
                            return Resource.SnippetGroupDesigner;
                        case "Favorite":
                            return Resource.SnippetGroupFavorite;
                        default:
                            throw new System.NotSupportedException();
                    }
                }

                return base.DisplayTitle;
            }
        }

        public string Usage
        {
            get => _usage;
            set => RaisePropertyChanged(ref _usage, value);
        }

        /// <summary>
        /// Expansion lives only in this field; ExpandOrCollapseAll and the drag-and-drop hover
        /// handling set it.
        /// </summary>
        public override bool IsExpanded
        {
            get => _isExpanded;
            set => RaisePropertyChanged(ref _isExpanded, value);
        }

        #endregion

        /// <summary>
        /// Recurses depth-first through child groups only; children that are not groups are
        /// skipped.
        /// </summary>
        public void ExpandOrCollapseAll(bool isExpanded)
        {
            IsExpanded = isExpanded;
            foreach (var item in Children)
            {
                if (item is SnippetGroupViewModel group)
                {
                    group.ExpandOrCollapseAll(isExpanded);
                }
            }
        }
    }
}
