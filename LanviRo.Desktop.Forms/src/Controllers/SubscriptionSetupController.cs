/*
 * Connects the subscription setup view to the media library. It shows a loading indicator until
 * loading reaches Done, sends Search to the sidebar's search node and opens the subscription
 * import dialog on Import. Only the first Start with a view binds anything; later calls keep the
 * first view.
 */
using System;
using LanviRo.Desktop.Interfaces;
using LanviRo.Desktop.Views;
using LanviRo.Model.Implementation;
using LanviRo.Model.Interfaces;
using LanviRo.Services;
using Solbenex.Components.Common;
using Solbenex.Repository;

namespace LanviRo.Desktop.Controllers
{
    class SubscriptionSetupController : IController
    {
        #region Event handlers

        static void OnSearch(object sender, EventArgs e)
        {
            DTInject.Kernel.Get<ISidebarLibraryView>().SelectNode("searchnodekey");
        }

        static void OnImport(object sender, EventArgs e)
        {
            // Each Import click builds a new import controller, so each dialog starts again at the
            // NotSelected step.
            new ImportSubscriptionsController().ShowDialog();
        }

        void OnLoadingStateChange(object sender, LoadingStateEventArgs e)
        {
            subscriptionSetupView.ShowLoading(persistentMediaLibraryModel.LoadingState < LoadingState.Done);
        }

        bool registered;
        SubscriptionSetupView subscriptionSetupView;

        IPersistentMediaLibraryModel persistentMediaLibraryModel;
        #endregion

        public void Start()
        {
        }

        public void Stop()
        {
        }

        /// <summary>
        /// The registered flag stops handlers from being added more than once when this is called
        /// repeatedly.
        /// </summary>
        public void Start(SubscriptionSetupView newSubscriptionSetupView)
        {
            persistentMediaLibraryModel = DtModel.Instance.MediaLibrary;
            if (!registered)
            {
                subscriptionSetupView = newSubscriptionSetupView;
                persistentMediaLibraryModel.LoadingStateChange +=
                    OnLoadingStateChange;

                subscriptionSetupView.ShowLoading(persistentMediaLibraryModel.LoadingState < LoadingState.Done);
                subscriptionSetupView.Search += OnSearch;
                subscriptionSetupView.Import += OnImport;

                registered = true;
            }
        }
    }
}
