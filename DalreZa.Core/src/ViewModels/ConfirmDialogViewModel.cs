/*
 * Dialog view model that receives a CheckListItem and returns a bool to the navigation caller:
 * Confirm closes it with true and Back closes it with false. It loads the current user during
 * Initialize and publishes an SWAShownEvent whenever the view starts to disappear.
 */
using MvvmCross.Commands;
using MvvmCross.Navigation;
using MvvmCross.ViewModels;
using DalreZa.Core.Events;
using DalreZa.Contracts.Models;
using DalreZa.Contracts.Services;
using System.Threading.Tasks;
using MvvmCross.Plugin.Messenger;

namespace DalreZa.Core.ViewModels
{
	public class ConfirmDialogViewModel
		: BaseViewModel, IMvxViewModel<CheckListItem, bool>
	{
		private readonly ISettingsService settingsService;
		private UserProfile user;
		private int timerHazardHintSec = 5;

		public ConfirmDialogViewModel
			(IMvxNavigationService navigation, ISettingsService settingsService
				, IMvxMessenger messenger
				, ILogger logger)
			 : base(navigation, logger, messenger)
		{
			this.settingsService = settingsService;
		}

		public override void Prepare()
		{
			base.Prepare();
		}

		public void Prepare(CheckListItem parameter)
		{
			// With a null item no commands are created, so both stay null.
			if (parameter != null)
			{
				ConfirmCommand = new MvxAsyncCommand(() => navigation.Close(this, true));
				BackCommand = new MvxAsyncCommand(() => navigation.Close(this, false));
			}
		}


		public override async Task Initialize()
		{
			await base.Initialize();
			await loadUser();
		}
		public override void ViewAppeared()
		{
			base.ViewAppeared();
		}

		public override void ViewDisappearing()
		{
			base.ViewDisappearing();
			messenger.Publish(new SWAShownEvent(this));
		}

		protected async Task loadUser()
		{
			user = await settingsService.GetCurrentUser();
		}

		public IMvxAsyncCommand ConfirmCommand { get; private set; }
		public IMvxAsyncCommand BackCommand { get; private set; }
		
		public TaskCompletionSource<object> CloseCompletionSource { get; set; }

		public override void ViewDestroy(bool viewFinishing = true)
		{
			// When the view is torn down for good before a result is set, the pending close task
			// is cancelled so an awaiting caller does not wait forever.
			if (viewFinishing && CloseCompletionSource != null && !CloseCompletionSource.Task.IsCompleted && !CloseCompletionSource.Task.IsFaulted)
				CloseCompletionSource?.TrySetCanceled();
			base.ViewDestroy(viewFinishing);
		}
	}
}
