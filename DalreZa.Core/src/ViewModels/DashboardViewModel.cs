/*
 * Shows the current user's inspection history, newest first, along with the device's online state.
 * History is loaded from the offline data service each time the view appears, and again whenever
 * the synchronization service reports a change. Single inspections pushed by that service are
 * merged in directly. Synchronization is enabled only between ViewAppeared and ViewDisappearing,
 * and the event handlers attached in the constructor are detached in ViewDestroy. Setting History
 * also refreshes NoHistory and the button text.
 */
using MvvmCross.Commands;
using MvvmCross.Navigation;
using DalreZa.Core.Services.Interfaces;
using DalreZa.Contracts.Models;
using DalreZa.Contracts.Services;
using MvvmCross;
using MvvmCross.Plugin.Messenger;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading;
using System.Threading.Tasks;

namespace DalreZa.Core.ViewModels
{
	public class DashboardViewModel : BaseViewModel
    {
        private readonly ISettingsService settingsService;
        private CancellationTokenSource historyCancellation;
		private readonly IOfflineDataService offlineDataService;
		private readonly IConnectivityService connectivityService;
        private readonly ISynchronizationService synchronizationService;
		private UserProfile user;
		private bool isOnline;
		private string checkStatusButtonText;
		private bool authenticatingTextVisible;

        private IList<HistoryInspection> history = new List<HistoryInspection>();
		public DashboardViewModel(IMvxNavigationService navigation
			, ILogger logger
			, ISettingsService settingsService
			, IMvxMessenger messenger
			, IOfflineDataService offlineDataService

			, IConnectivityService connectivityService
			, ISynchronizationService synchronizationService)
			: base(navigation, logger, messenger)
		{
			this.settingsService = settingsService;
			this.offlineDataService = offlineDataService;
			this.connectivityService = connectivityService;
			// Handlers are attached here for the lifetime of the view model, and IsOnline starts
			// from the service's current value.
			this.connectivityService.OnlineStatusChanged += ConnectivityServiceOnOnlineStatusChanged;
			this.synchronizationService = synchronizationService;
            this.synchronizationService.InspectionHistoryDataChanged += SynchronizationServiceOnInspectionHistoryDataChanged;
            this.synchronizationService.NewInspectionHistoryLoaded += NewInspectionHistoryLoaded;
			IsOnline = connectivityService.IsOnline;
		}

        
        /// <summary>
        /// isNew replaces the first entry, which the descending order makes the newest; otherwise,
        /// or when the list is still empty, the item is appended at the end.
        /// </summary>
        private void NewInspectionHistoryLoaded(object sender, HistoryInspection inspection, bool isNew = false)
        {
            // A new list is built because SetProperty only notifies when the reference changes;
            // editing the existing list in place would not update the view.
            var list = this.history.ToList();
            if(!isNew || list.Count == 0)
                list.Add(inspection);
            else
                list[0] = inspection;
            History = list;
        }
        
       

        private void SynchronizationServiceOnInspectionHistoryDataChanged(object sender)
        {
            // Not awaited: the handler returns at once, and LoadHistoryAsync catches and logs its
            // own errors.
            LoadHistoryAsync();
        }

		private void ConnectivityServiceOnOnlineStatusChanged(object sender, OnlineStatusChangedEventArgs e)
		{
			IsOnline = e.IsOnline;
		}

		private IAzureAdAuthenticationService azureAdAuthenticationService => Mvx.IoCProvider.Resolve<IAzureAdAuthenticationService>();

		public override async Task Initialize()
		{
			await base.Initialize();
			// LoadHistoryAsync reads user.Id from this field.
			user = await settingsService.GetCurrentUser();
			SetupButtonText();
		}

		public bool IsOffLine => !IsOnline;

		public bool IsOnline
		{
			get => isOnline;
			private set
			{
				SetProperty(ref isOnline, value);
				// IsOffLine is computed, so its change is raised here by hand.
				RaisePropertyChanged(() => IsOffLine);
			}
		}

        private bool loginIsInProgress = false;

        private async Task LoadHistoryAsync()
		{
			try
			{
                await RaisePropertyChanged(() => NoHistory);
                // A fresh source for each load lets ViewDisappearing cancel the latest request.
                historyCancellation = new CancellationTokenSource();
                ActivityIndicatorVisible = true;
				var history = await offlineDataService.GetHistory(user.Id, historyCancellation);
				
				// Sorted by Created descending so index 0 is the newest, which
				// NewInspectionHistoryLoaded relies on when it replaces an entry.
				this.History = history.OrderByDescending(x => x.Created).ToList();
			}
			catch (Exception e)
			{
				// Any failure is logged, and History keeps its previous value.
				await logger.LogException(e);
			}
			finally
			{
				await RaisePropertyChanged(() => NoHistory);
				// In finally so the indicator is hidden on success and on failure alike.
				ActivityIndicatorVisible = false;
			}
		}

        public bool AuthenticatingTextVisible
        {
            get => authenticatingTextVisible;
            private set => SetProperty(ref authenticatingTextVisible, value);
        }

        private void SetupButtonText()
		{
			// For example, an empty or null history picks CheckStatusTextNoHistory and any other
			// history picks CheckStatusText, both under the DashboardViewModel texts.
			CheckStatusButtonText =  GetTranslation("DashboardViewModel", NoHistory ? "CheckStatusTextNoHistory" : "CheckStatusText");
		}

		public bool NoHistory => History == null || History.Count == 0;

		public string CheckStatusButtonText
		{
			get => checkStatusButtonText;
			private set => SetProperty(ref checkStatusButtonText, value);
		}

		public IList<HistoryInspection> History {
			get => history;
			private set
			{
				SetProperty(ref history, value);
                RaisePropertyChanged(() => NoHistory);
                SetupButtonText();
			}
		}

        /// <summary>
        /// Each read of the property builds a new command.
        /// </summary>
        public IMvxCommand CheckStatusCommand => new MvxCommand(
            async () => await navigation.Navigate<InspectionViewModel>());

		public IMvxCommand<HistoryInspection> ShowInspectionCommand => new MvxCommand<HistoryInspection>(async (inspection) => await navigation.Navigate<InspectionViewModel, HistoryInspection>(inspection));

		public override void ViewAppeared()
		{
			base.ViewAppeared();

            LoadHistoryAsync();
            // Paired with ViewDisappearing, so synchronization runs only while the dashboard is on
            // screen.
            synchronizationService.Enabled = true;
		}

		public override void ViewDisappearing()
		{
			base.ViewDisappearing();
			historyCancellation?.Cancel();
            synchronizationService.Enabled = false;
		}

		public override void ViewDestroy(bool viewFinishing = true)
		{
			// Detaching stops the services from calling into this view model and from keeping it
			// reachable through their event lists.
			connectivityService.OnlineStatusChanged -= ConnectivityServiceOnOnlineStatusChanged;
			synchronizationService.InspectionHistoryDataChanged -= SynchronizationServiceOnInspectionHistoryDataChanged;
			synchronizationService.NewInspectionHistoryLoaded -= NewInspectionHistoryLoaded;
			base.ViewDestroy(viewFinishing);
		}
    }
}
