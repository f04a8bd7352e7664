/*
 * Holds the dependency entries shown on a template editor tab, along with loading and first-time
 * flags that decide whether an empty-list state should appear. Setting Dependencies, IsLoading or
 * IsFirstTime also raises notifications for the computed properties that read them, so bound views
 * re-read HasDependencies, IsNotLoadingOrFirstTime and the draft-parent subset. RefreshCommand and
 * OpenDependency are assigned from outside. The constructor only ties IsLoading changes to
 * RefreshCommand's can-execute state. Each Dependency wraps a Template and a list of Version rows.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using JalneTro.Core;
using JalneTro.Core.JalneTroService;
using JalneTro.Shared.Enum;
using JalneTro.UI.Components.Infrastructure;

namespace JalneTro.UI.Components.TemplateEditor.ViewModel
{
    public class EditorTabDependenciesViewModel : BaseViewModel
    {
        private bool _isLoading;

        /// <summary>
        /// Starts as an empty list so DraftSubTemplateParents and HasDependencies have a sequence
        /// to read before the first load assigns one.
        /// </summary>
        private IEnumerable<Dependency> _dependencies = new List<Dependency>();
        private bool _isFirstTime = true;

        public EditorTabDependenciesViewModel()
        {
            // RefreshCommand is a settable property and may still be null when IsLoading first
            // changes, hence the null-conditional call.
            this.React(nameof(IsLoading), () => { RefreshCommand?.RaiseCanExecuteChanged(); });
        }

        public IEnumerable<Dependency> Dependencies
        {
            get { return _dependencies; }

            set
            {
                RaisePropertyChanged(ref _dependencies, value);
                // HasDependencies, DraftSubTemplateParents and HasDraftSubTemplateParents are
                // computed from _dependencies, so each assignment must announce them too.
                RaisePropertyChanged(nameof(HasDependencies), nameof(DraftSubTemplateParents), nameof(HasDraftSubTemplateParents));
            }
        }

        /// <summary>
        /// Lazily filtered, so every read re-enumerates the current _dependencies.
        /// </summary>
        public IEnumerable<Dependency> DraftSubTemplateParents => _dependencies.Where(d => d.IsDraftSubTemplateParent);

        public bool HasDraftSubTemplateParents => DraftSubTemplateParents.Any();

        public bool IsLoading
        {
            get
            {
                return _isLoading;
            }
            set
            {
                RaisePropertyChanged(ref _isLoading, value);
                // Both of these read _isLoading, so they must be re-evaluated whenever it flips.
                RaisePropertyChanged(nameof(IsNotLoadingOrFirstTime), nameof(HasDependencies));
            }
        }

        public bool IsNotLoadingOrFirstTime => !_isLoading && !_isFirstTime;

        public bool IsFirstTime
        {
            get
            {
                return _isFirstTime;
            }
            set
            {
                RaisePropertyChanged(ref _isFirstTime, value);
                RaisePropertyChanged(nameof(HasDependencies), nameof(IsNotLoadingOrFirstTime));
            }
        }

        /// <summary>
        /// Reports true while nothing final is known (first time, loading, or a null list), so only
        /// a finished load that produced an empty sequence gives false. Example: IsFirstTime false,
        /// IsLoading false, Dependencies an empty list gives false; the same with IsLoading true
        /// gives true.
        /// </summary>
        public bool HasDependencies
        {
            get
            {
                if (_isFirstTime)
                {
                    return true;
                }

                if (_isLoading)
                {
                    return true;
                }

                IEnumerable<Dependency> dependencies = Dependencies;
                if (dependencies == null)
                {
                    return true;
                }

                return dependencies.Any();
            }
        }

        public DelegateCommand<object> RefreshCommand { get; set; }

        public DelegateCommand<Dependency> OpenDependency { get; set; }

        public class Dependency
        {
            /// <summary>
            /// DefaultName, MetaData, IsSubDocument and TemplateState read Template on every
            /// access, so Template must be set before any of them is read.
            /// </summary>
            public string DefaultName => Template.GetName();

            public string Id { get; set; }

            public bool IsPublished { get; set; }

            public bool IsDraft { get; set; }

            public DocumentEngine.Documents.IMetaTemplate MetaData => Template.GetMetaData();

            public bool IsSubDocument => Template.IsSubDocument;

            public string ContentType { get; set; }

            /// <summary>
            /// All returns true for an empty Versions list, so an entry with no versions counts as
            /// all dependent.
            /// </summary>
            public bool AreAllDependent => Versions.All(v => v.IsDependent);

            public TemplateState TemplateState => (TemplateState)Template.TemplateState;

            public Template Template { get; set; }

            public bool IsDraftSubTemplateParent { get; set; }

            public string Category { get; set; }

            public List<Version> Versions { get; set; } = new List<Version>();
        }

        public class Version
        {
            public string Name { get; set; }

            public string Id { get; set; }

            public bool IsPublished { get; set; }

            public bool IsDraft { get; set; }

            public bool IsDependent { get; set; }
        }
    }

    public enum DependencyCategory
    {
        Indicated
    }
}
