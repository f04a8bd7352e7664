using System;
using System.Collections.Generic;
using JalneTro.Controls;
using JalneTro.Controls.Prism;
using JalneTro.Core.Interfaces;
using JalneTro.Extensions.AddressProvider;

namespace JalneTro.Core.AddressProviders
{
    /// <summary>
    /// View model of <see cref="GenericSearchMaskView"/>: one input per search parameter, a search
    /// command that runs the provider's search, and an overlay with message and spinner.
    /// </summary>
    public class GenericSearchMaskViewModel : BaseModel
    {
        private IEnumerable<SearchParameter> searchParameters;
        private string overlayMessage;
        private bool showOverlay;
        private bool showSpinner;
        private bool showOverlayMessage;
        private string title;
        private bool isSearching;

        /// <summary>
        /// The command runs <paramref name="search"/> when <paramref name="canSearch"/> allows it
        /// and no search of the provider is running.
        /// </summary>
        public GenericSearchMaskViewModel(IAddressSearchProvider provider, Action search, Func<bool> canSearch)
        {
            SearchCommand = new DelegateCommand(search, () => !isSearching && canSearch());
            provider.BeginSearchEvent += (sender, args) => SetSearching(true);
            provider.EndSearchEvent += (sender, args) => SetSearching(false);
        }

        public DelegateCommand SearchCommand { get; private set; }

        public IEnumerable<SearchParameter> SearchParameters
        {
            get { return searchParameters; }
            set
            {
                searchParameters = value;
                RaisePropertyChanged(() => SearchParameters);
                SearchCommand.RaiseCanExecuteChanged();
            }
        }

        public string Title
        {
            get { return title; }
            set
            {
                title = value;
                RaisePropertyChanged(() => Title);
            }
        }

        public bool ShowOverlay
        {
            get { return showOverlay; }
            set
            {
                showOverlay = value;
                RaisePropertyChanged(() => ShowOverlay);
            }
        }

        public bool ShowSpinner
        {
            get { return showSpinner; }
            set
            {
                showSpinner = value;
                RaisePropertyChanged(() => ShowSpinner);
            }
        }

        public bool ShowOverlayMessage
        {
            get { return showOverlayMessage; }
            set
            {
                showOverlayMessage = value;
                RaisePropertyChanged(() => ShowOverlayMessage);
            }
        }

        public string OverlayMessage
        {
            get { return overlayMessage; }
            set
            {
                overlayMessage = value;
                RaisePropertyChanged(() => OverlayMessage);
            }
        }

        private void SetSearching(bool searching)
        {
            isSearching = searching;
            SearchCommand.RaiseCanExecuteChanged();
        }
    }
}
