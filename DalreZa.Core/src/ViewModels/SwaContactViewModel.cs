/*
 * Backs a contact screen that shows translated call labels with the user's hotline and global VP
 * numbers and dials a chosen contact. Prepare(bool) takes the navigation parameter as the hint
 * flag. Initialize loads the user profile and then builds the labels from it. A hint shown on
 * appearance is hidden by a timer after five seconds, and closing the screen publishes
 * SWAShownEvent.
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
    public class SwaContactViewModel : BaseViewModel, IMvxViewModel<bool>
    {
        readonly ISettingsService settingsService;

        public MvxInteraction<InformationQuestion> PhoneNotFoundInteraction { get; set; }
                            = new MvxInteraction<InformationQuestion>();

        // Fields
        UserProfile user;

        /// <summary>
        /// Label text shown to the user, not a bare phone number. It is filled by setupButtons.
        /// </summary>
        string oiHotLineText = string.Empty;
        string globalVPText = string.Empty;
        bool showSWAHint;

        /// <summary>
        /// Seconds until the hint hides. The timer receives this value multiplied by 1000.
        /// </summary>
        int timerHazardHintSec = 5;
        private Timer swaHintTimer;

        public SwaContactViewModel(IMvxNavigationService navigation, ISettingsService settingsService, IMvxMessenger messenger, ILogger logger)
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
            ShowSWAHint = parameter;
        }

        public async override Task Initialize()
        {
            await base.Initialize();

            // The user must be loaded first, because setupButtons reads its Settings.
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
            // Every close of this screen publishes the event, as the card and stop screens do.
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
            // Each label is a translated template with the number filled in. With a template such
            // as "Call {0}" and the number "123", the label reads "Call 123". Unlike DialNumber,
            // this line reads user.Settings without a null check, so Settings must be present
            // here.
            GlobalVPText = string.Format(GetTranslation(GetType().Name, "CallGlobalVPText"), user.Settings.GlobalVpNo);
            OiHotLineText = string.Format(GetTranslation(GetType().Name, "CallOiHotLineText"), user.Settings.HotLineNo); 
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
            // The callback first runs after 5000 ms on a thread-pool thread. It hides the hint and
            // disposes the timer, so the 1000 ms period never triggers another hide.
            swaHintTimer = new Timer((x) =>
            {
                ShowSWAHint = false;

                if (swaHintTimer != null)
                {
                    swaHintTimer.Dispose();
                }
            }, null, timerHazardHintSec * 1000, 1000);
        }

        public string OiHotLineText
        {
            get { return oiHotLineText; }
            set { SetProperty(ref oiHotLineText, value); }
        }

        public string GlobalVPText
        {
            get { return globalVPText; }
            set { SetProperty(ref globalVPText, value); }
        }

        public enum CallType
        {
            SuperVisor,
            OiHotline,
            GlobalVp
        }

        /// <summary>
        /// This method matches SwaCardViewModel.DialNumber, but the text keys are looked up under
        /// "SwaContactViewModel". A missing Settings passes null to DialIfExists instead of
        /// throwing.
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
