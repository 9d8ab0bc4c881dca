/*
 * Backs a screen that shows the current user's supervisor, hotline and global VP phone numbers and
 * dials them on request. It can also show a hint that hides itself after a few seconds. MvvmCross
 * passes the navigation parameter to Prepare(bool), which decides whether the hint shows.
 * Initialize then loads the user profile and copies its numbers into bindable properties.
 * ViewAppeared starts the hint timer, and ViewDisappearing publishes SWAShownEvent.
 * ViewFrontCommand swaps this screen for SwaStopViewModel. Dialing goes through DialIfExists with
 * a translated not-available message.
 */
using System;
using System.Threading;
using System.Threading.Tasks;
using MvvmCross.Commands;
using MvvmCross.Navigation;
using MvvmCross.Plugin.Messenger;
using MvvmCross.ViewModels;
using DalreZa.Contracts.Interactions;
using DalreZa.Contracts.Models;
using DalreZa.Contracts.Services;
using DalreZa.Core.Events;

namespace DalreZa.Core.ViewModels
{
    public class SwaCardViewModel : BaseViewModel, IMvxViewModel<bool>
    {
        readonly ISettingsService settingsService;

        /// <summary>
        /// Passed to DialIfExists together with the translated not-available text for the chosen
        /// number.
        /// </summary>
        public MvxInteraction<InformationQuestion> PhoneNotFoundInteraction { get; set; }
                    = new MvxInteraction<InformationQuestion>();

        // Fields
        UserProfile user;
        string supervisorNo = string.Empty;
        string globalVpNo = string.Empty;
        string hotLineNo = string.Empty;
        bool showSWAHint;

        /// <summary>
        /// Delay before the hint hides: 5 seconds becomes a 5000 ms timer due time.
        /// </summary>
        int timerHazardHintSec = 5;
        private Timer swaHintTimer;

        public SwaCardViewModel(IMvxNavigationService navigation, ISettingsService settingsService, IMvxMessenger messenger, ILogger logger)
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
            // SwaStopViewModel.ContactCommand navigates here with true, so the hint is shown when
            // the card is opened from that screen.
            ShowSWAHint = parameter;
        }

        public async override Task Initialize()
        {
            await base.Initialize();

            // The user must be loaded before setupButtons runs, because setupButtons reads from
            // the user.
            await loadUser();

            setupButtons();
        }

        public override void ViewAppeared()
        {
            base.ViewAppeared();
            if (ShowSWAHint)
            {
                startHintTimer();
            }
        }

        public override void ViewDisappearing()
        {
            base.ViewDisappearing();
            // Every close of this screen publishes SWAShownEvent, whether it closes through
            // CloseCommand or ViewFrontCommand.
            messenger.Publish(new SWAShownEvent(this));
        }

        protected async Task loadUser()
        {
            user = await settingsService.GetCurrentUser();
        }

        public IMvxCommand ViewFrontCommand
        {
            get
            {
                // A new command is created on each read. Closing this screen first raises
                // ViewDisappearing and its SWAShownEvent before the stop screen opens.
                return new MvxCommand(async () =>
                {
                    await navigation.Close(this);
                    await navigation.Navigate<SwaStopViewModel, bool>(true);
                });
            }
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

        public IMvxCommand<CallType> CallCommand
        {
            get
            {
                return new MvxCommand<CallType>((who) =>
                {
                    DialNumber(who);
                });
            }
        }

        private void setupButtons()
        {
            // SupervisorPhoneNo is read from the user directly. The other two numbers stay null
            // when the user has no Settings.
            SupervisorNumber = user.SupervisorPhoneNo;
            HotLineNo = user.Settings?.HotLineNo;
            GlobalVpNo = user.Settings?.GlobalVpNo;
        }

        public bool ShowSWAHint
        {
            get => showSWAHint;
            set => SetProperty(ref showSWAHint, value);
        }

        private void startHintTimer()
        {
            // A timer left from an earlier appearance is stopped, so only the new one runs.
            swaHintTimer?.Dispose();
            // The timer first fires after timerHazardHintSec * 1000 ms, on a thread-pool thread.
            // The callback hides the hint and then disposes the timer, so its 1000 ms period does
            // not keep it firing.
            swaHintTimer = new Timer((x) =>
            {
                ShowSWAHint = false;

                if (swaHintTimer != null)
                {
                    swaHintTimer.Dispose();
                }
            }, null, timerHazardHintSec * 1000, 1000);
        }

        public string SupervisorNumber
        {
            get { return supervisorNo; }
            set { SetProperty(ref supervisorNo, value); }
        }

        public string GlobalVpNo
        {
            get { return globalVpNo; }
            set { SetProperty(ref globalVpNo, value); }
        }

        public string HotLineNo
        {
            get { return hotLineNo; }
            set { SetProperty(ref hotLineNo, value); }
        }

        /// <summary>
        /// The value bound to CallCommand from the view. The enum order does not match the
        /// numbering of the translation keys in DialNumber.
        /// </summary>
        public enum CallType
        {
            SuperVisor,
            OiHotline,
            GlobalVp
        }

        /// <summary>
        /// Each case pairs a number with its own text key, looked up under this type's name. For
        /// example, GlobalVp uses "Phone3NotAvailableText" under "SwaCardViewModel". A value that
        /// matches no case does nothing.
        /// </summary>
        public void DialNumber(CallType callWho)
        {
            var errorText = string.Empty;

            switch (callWho)
            {
                case CallType.SuperVisor:
                    errorText = GetTranslation(GetType().Name, "Phone1NotAvailableText");
                    DialIfExists(user.SupervisorPhoneNo, errorText, PhoneNotFoundInteraction);
                    break;

                case CallType.GlobalVp:
                    errorText = GetTranslation(GetType().Name, "Phone3NotAvailableText");
                    DialIfExists(user.Settings?.GlobalVpNo, errorText, PhoneNotFoundInteraction);
                    break;

                case CallType.OiHotline:
                    errorText = GetTranslation(GetType().Name, "Phone2NotAvailableText");
                    DialIfExists(user.Settings?.HotLineNo, errorText, PhoneNotFoundInteraction);
                    break;
            }
        }
    }
}
