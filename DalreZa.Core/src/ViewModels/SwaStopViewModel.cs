/*
 * Backs a screen that offers to close or to move on to the contact card, and it loads the current
 * user profile during Initialize. Closing the screen, by either command, publishes SWAShownEvent.
 * SwaCardViewModel.ViewFrontCommand opens this screen, and ContactCommand opens the card again, so
 * the two screens can swap back and forth. Each one closes itself before navigating to the other.
 */
using System;
using System.Threading.Tasks;
using MvvmCross.Commands;
using MvvmCross.Navigation;
using MvvmCross.Plugin.Messenger;
using MvvmCross.ViewModels;
using DalreZa.Contracts.Interactions;
using DalreZa.Contracts.Models;
using DalreZa.Contracts.Services;
using DalreZa.Core.Events;
using Xamarin.Essentials;

namespace DalreZa.Core.ViewModels
{
    public class SwaStopViewModel : BaseViewModel, IMvxViewModel<bool>
    {
        readonly ISettingsService settingsService;

        public MvxInteraction<InformationQuestion> PhoneNotFoundInteraction { get; set; }
                    = new MvxInteraction<InformationQuestion>();

        // Fields
        UserProfile user;

        public SwaStopViewModel(IMvxNavigationService navigation, ISettingsService settingsService, IMvxMessenger messenger, ILogger logger)
                    : base(navigation, logger, messenger)
        {
            this.settingsService = settingsService;
        }

        public override void Prepare()
        {
            base.Prepare();
        }

        public void Prepare(bool parameter)
        {
        }

        public async override Task Initialize()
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
            // The event is published on every disappearance, including the close that
            // ContactCommand performs before it navigates.
            messenger.Publish(new SWAShownEvent(this));
        }

        protected async Task loadUser()
        {
            user = await settingsService.GetCurrentUser();
        }

        public IMvxCommand CloseCommand
        {
            get
            {
                return new MvxCommand(async () =>
                {
                    await navigation.Close(this);
                });
            }
        }

        public IMvxCommand ContactCommand
        {
            get
            {
                return new MvxCommand(async () =>
                {
                    // Closing first takes this screen off the stack, so moving between the stop
                    // and card screens does not stack up pages.
                    await navigation.Close(this);
                    // Passing true makes the card screen show its timed hint.
                    await navigation.Navigate<SwaCardViewModel, bool>(true);
                });
            }
        }

    }
}
