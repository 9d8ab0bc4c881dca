/*
 * Gives every view model shared navigation, logging, messaging and translation, plus some
 * lifecycle behaviour. Initialize starts a timer that refreshes DateText every minute, and
 * ViewDestroy stops it. ViewAppeared subscribes to UserLoginRequired messages and ViewDisappeared
 * drops that subscription, so only visible views react. A list of names lets subclasses record
 * which commands are running, and DialIfExists falls back to an information dialog.
 */
using MvvmCross.Commands;
using MvvmCross.Localization;
using MvvmCross.Navigation;
using MvvmCross.ViewModels;
using DalreZa.Core.Events;
using DalreZa.Core.Helpers;
using DalreZa.Contracts.Interactions;
using DalreZa.Contracts.Services;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading;
using System.Threading.Tasks;
using DalreZa.Contracts.Models;
using MvvmCross.Plugin.Messenger;
using Xamarin.Essentials;

namespace DalreZa.Core.ViewModels
{
	public class BaseViewModel : MvxViewModel, IMvxLocalizedTextSourceOwner
	{
		protected readonly ILogger logger;
		public IMvxNavigationService navigation { get; private set; }
		/// <summary>
		/// Resolved in a field initializer, which runs before the constructor body, so the provider
		/// must already be registered in the container.
		/// </summary>
		protected IMvxTextProvider translator = MvvmCross.Mvx.IoCProvider.Resolve<IMvxTextProvider>();
		private Timer timer;
		protected readonly IMvxMessenger messenger;
		protected MvxSubscriptionToken userNeedLoginSubscription;
		public MvxInteraction<YesNoQuestion> InteractionYesNo { get; set; } = new MvxInteraction<YesNoQuestion>();
		public MvxInteraction<InformationQuestion> InfoInteraction { get; set; } = new MvxInteraction<InformationQuestion>();
		/// <summary>
		/// Names of commands marked as running; StartCommand checks before adding, so each name
		/// appears at most once.
		/// </summary>
		private readonly List<string> Commands = new List<string>();

		public BaseViewModel(IMvxNavigationService navigation, ILogger logger
				, IMvxMessenger messenger)
		{
			this.navigation = navigation;
			this.logger = logger;
			this.messenger = messenger;
		}

		/// <summary>
		/// Texts are looked up with an empty namespace and the concrete class name as the type key.
		/// </summary>
		public IMvxLanguageBinder LocalizedTextSource => new MvxLanguageBinder("", GetType().Name);

		private bool activityIndicatorVisible;

		public bool ActivityIndicatorVisible
		{
			get => activityIndicatorVisible;
			set => SetProperty(ref activityIndicatorVisible, value);
		}

		private string date;

		public string DateText
		{
			get => date;
			set => SetProperty(ref date, value);
		}

		public override async Task Initialize()
		{
			await base.Initialize();
			// Due time 0 fires the callback at once and then every 60 000 ms, so DateText is
			// filled immediately rather than after a minute.
			timer = new Timer(TimerMinuteElapsed, null, 0, 1000 * 60);
		}

		protected virtual void TimerMinuteElapsed(object e)
		{
			DateText = SWADateConverter.NoTime(DateTime.Now);
		}

		public override void ViewDestroy(bool viewFinishing = true)
		{
			base.ViewDestroy(viewFinishing);
			// Clearing the field makes a second ViewDestroy do nothing.
			if (timer != null)
			{
				timer.Dispose();
				timer = null;
			}
		}

		public override void ViewAppeared()
		{
			base.ViewAppeared();
			// The token is kept in a field because disposing it ends the subscription; each
			// appearance replaces it with a new one.
			userNeedLoginSubscription = messenger.Subscribe<UserLoginRequired>((e) =>
			   {
				   UserLoginRequired(e);
			   });
		}

		public override void ViewDisappeared()
		{
			base.ViewDisappeared();
			userNeedLoginSubscription?.Dispose();
		}

		protected virtual void UserLoginRequired(UserLoginRequired message)
		{
			navigation.Navigate<HomeViewModel>();
		}

		public string GetTranslation(string key, string code)
		{
			// key is the type key and code the text name, under an empty namespace; for example
			// GetTranslation("General", "OK") reads the OK entry of the General texts.
			return translator.GetText("", key, code);
		}

        protected bool IsCommandRunning(string command)
        {
            return Commands.Any(c => c == command);
        }

        protected void StartCommand(string command)
        {
            if (!Commands.Any(c => c == command)) Commands.Add(command);
        }

        protected void FinishCommand(string command)
        {
            // Unknown names are ignored, so finishing a command twice is harmless.
            if (Commands.Any(c => c == command)) Commands.Remove(command);
        }

        protected void RemoveAllCommands()
        {
            Commands.Clear();
        }

        /// <summary>
        /// Opens the dialer. A null, empty or blank number, or a device that cannot place calls,
        /// raises phoneNotFound with the given text instead; the view shows it as a notice.
        /// </summary>
        protected void DialIfExists(string number, string text, MvxInteraction<InformationQuestion> phoneNotFound)
        {
            if (!string.IsNullOrWhiteSpace(number))
            {
                try
                {
                    PhoneDialer.Open(number);
                    return;
                }
                catch (FeatureNotSupportedException)
                {
                }
            }
            // The title key is the concrete class name, so each subclass needs its own
            // PhoneNotAvailableTitle text.
            phoneNotFound.Raise(new InformationQuestion
            {
                Question = text,
                Title = GetTranslation(GetType().Name, "PhoneNotAvailableTitle"),
                ConfirmText = GetTranslation("General", "OK")
            });
        }
    }
}
