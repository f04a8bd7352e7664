/*
 * Backs the placeholder view shown before a user profile is picked, exposing two visibilities that
 * tell the user whether a connection is needed or whether its state is unknown. The constructor
 * subscribes to connectivity changes, and both visibility properties are re-raised on each change
 * and on every navigation to the view. When the view is navigated to while no connection is
 * possible, a connect attempt starts in the background. Navigating away is never refused.
 */
using Microsoft.Practices.Prism.Regions;
using JalneTro.Core.Network;
using JalneTro.Controls;
using System;
using System.ComponentModel.Composition;
using System.Threading.Tasks;
using System.Windows;

namespace JalneTro.Organization.ViewModels
{
    /// <summary>
    ///     View model which represents the view when the administration modules are in place but no user profile has been
    ///     selected yet.
    /// </summary>
    [Export]
    public class EmptyUserProfileAdministrationViewModel : BaseModel, IConfirmNavigationRequest
    {
        public EmptyUserProfileAdministrationViewModel()
        {
            ConnectivityManager.ConnectivityChanged +=
                (sender, args) => { RaiseConnectivityChanges(); };
        }

        /// <summary>
        /// Visible only when a connection may be possible but is not established. The
        /// NoConnectionPossible state is shown by ConnectionUnknownVisibility instead, so at most
        /// one of the two is Visible at a time.
        /// </summary>
        public Visibility ConnectionNeededVisibility
        {
            get
            {
                if (ConnectivityManager.ConnectionState == ConnectionState.NoConnectionPossible)
                {
                    return Visibility.Collapsed;
                }

                if (ConnectivityManager.IsConnected())
                {
                    return Visibility.Collapsed;
                }

                return Visibility.Visible;
            }
        }

        public Visibility ConnectionUnknownVisibility
        {
            get
            {
                if (ConnectivityManager.ConnectionState != ConnectionState.NoConnectionPossible)
                {
                    return Visibility.Collapsed;
                }

                return Visibility.Visible;
            }
        }

        private void RaiseConnectivityChanges()
        {
            RaisePropertyChanged(() => ConnectionNeededVisibility);
            RaisePropertyChanged(() => ConnectionUnknownVisibility);
        }



        /// <inheritdoc />
        public void OnNavigatedTo(NavigationContext navigationContext)
        {
            // Connectivity may have changed while the view was inactive, so both bindings are
            // refreshed before anything else.
            RaiseConnectivityChanges();

            // The connect call runs on a thread-pool task, so navigation does not wait for it to
            // finish.
            if (ConnectivityManager.ConnectionState == ConnectionState.NoConnectionPossible)
            {
                // try to reconnect
                Task.Factory.StartNew(() => ConnectivityManager.Connect());
            }
        }

        /// <inheritdoc />
        public bool IsNavigationTarget(NavigationContext navigationContext)
        {
            // Returning true makes Prism reuse this instance for every navigation to the view
            // instead of creating a new one.
            return true;
        }

        /// <inheritdoc />
        public void OnNavigatedFrom(NavigationContext navigationContext)
        {
        }

        /// <inheritdoc />
        public void ConfirmNavigationRequest(NavigationContext navigationContext, Action<bool> continuationCallback)
        {
            // Confirms immediately, so leaving this view is never blocked or delayed.
            continuationCallback(true);
        }
    }
}
