/*
 * Drives the home screen: once the view exists, it records the running app version and then finds
 * the current user. The user is found by an id passed to Prepare or read from stored settings, or,
 * when there is none, by an Azure AD sign-in whose email is looked up. A found user is saved, its
 * language sets the culture used for localized resources, and the app moves on to the dashboard.
 * The bindable text and visibility properties show progress and the offline or sign-in state to
 * the view.
 */
using DalreZa.Contracts.Models;
using DalreZa.Contracts.Services;
using DalreZa.Core.Helpers;
using DalreZa.Lang;
using DalreZa.Core.Services;
using MvvmCross;
using MvvmCross.ViewModels;
using MvvmCross.Navigation;
using System.Globalization;
using System;
using System.Threading.Tasks;
using DalreZa.Core.Services.Interfaces;
using MvvmCross.Plugin.Messenger;
using Xamarin.Essentials;
using DalreZa.Core.Models;
using DalreZa.Lang.Localization;

namespace DalreZa.Core.ViewModels
{
	/// <summary>
	/// Taking a Guid parameter lets navigation hand over a user id through Prepare before
	/// Initialize and ViewCreated run.
	/// </summary>
	public class HomeViewModel : BaseViewModel, IMvxViewModel<Guid>
	{
		readonly IDataService dataService;
		readonly IConnectivityService connectivityService;
		readonly ISettingsService settingsService;
		readonly IApiConfig config;

		/// <summary>
		/// Resolved on every access rather than injected, so SignIn and UserEmailAddress go to whatever
		/// instance the container returns at that moment.
		/// </summary>
		private IAzureAdAuthenticationService azureAdAuthenticationService => Mvx.IoCProvider.Resolve<IAzureAdAuthenticationService>();
		/// <summary>
		/// Guid.Empty means no user is known yet, which sends LoadUserDetails down the AD sign-in
		/// path.
		/// </summary>
		Guid userId;
		bool authenticatingTextVisible;
		bool loadingTextVisible;
		/// <summary>
		/// Set only while SignIn is pending, so overlapping calls to AzureAuthLogin cannot start a
		/// second sign-in.
		/// </summary>
		private bool loginIsInProgress = false;
		private string authenticatingText;
		public HomeViewModel(IDataService dataService
							, IConnectivityService connectivityService
							, ILogger logger
							, IMvxNavigationService navigation
							, ISettingsService settingsService
							, IMvxMessenger messenger
							, IApiConfig config)
							: base(navigation, logger, messenger)
		{
			this.dataService = dataService;
			this.connectivityService = connectivityService;
			this.settingsService = settingsService;
			this.config = config;
		}

		/// <summary>
		/// The version is stored first, and user loading starts only after that save has finished.
		/// </summary>
		public override async void ViewCreated()
		{
			base.ViewCreated();
			await this.SaveVersionToDB();
			await LoadUserDetails();
		}

		/// <summary>
		/// Navigation awaits Initialize before the view is created, so ViewCreated reads the stored
		/// user's id.
		/// </summary>
		public override async Task Initialize()
		{
			await base.Initialize();

			var user = await this.settingsService.GetCurrentUser();
			// A user id given by Prepare(Guid), as from a login link, wins over the stored user.
			if (user != null && this.userId == Guid.Empty)
			{
				this.userId = user.Id;
			}
		}

		public void Prepare(Guid parameter)
		{
			this.userId = parameter;
		}

		public string VersionNumber => "v" + VersionTracking.CurrentVersion + " " + config.Environment;

		public async Task SaveVersionToDB()
		{
			await VersionService.UpdateVersionAsync(new VersionInfo
			{
				Version = VersionTracking.CurrentVersion
			});
		}

		public async Task LoadUserDetails()
		{
			try
			{
				bool isOnline = await connectivityService.RevalidateConnectivity();
				// Offline, the message is shown and the method returns; the finally block still
				// hides the loading and activity indicators.
				if (!isOnline)
				{
					AuthenticatingTextVisible = true;
					AuthenticatingText = "No internet connection";
					return;
				}

				var user = default(UserProfile);
				if (this.userId == Guid.Empty)
				{
					AuthenticatingTextVisible = true;
					AuthenticatingText = "Authenticating using AD...";
					var isAuthSuccess = await AzureAuthLogin(isOnline);
					// A failed or overlapping sign-in stops here without a lookup, leaving the
					// authentication text as AzureAuthLogin left it.
					if (!isAuthSuccess)
						return;

					LoadingTextVisible = true;
					// The email comes from the service instance resolved now, the same lookup the
					// not-found log uses later.
					user = await dataService.GetUser(azureAdAuthenticationService.UserEmailAddress);
				}
				else
				{
					LoadingTextVisible = true;
					user = await dataService.GetUserUsingId(userId.ToString());
				}

				await LoadUserProfile(user);
			}
			catch (Exception ex)
			{
				await logger.LogException(ex);
			}
			finally
			{
				// Runs on every path, including the early returns and after navigating to the
				// dashboard, so both indicators are always cleared.
				LoadingTextVisible = false;
				ActivityIndicatorVisible = false;
			}
		}

		private async Task LoadUserProfile(UserProfile user)
		{
			// With no matching user, nothing is saved and there is no navigation, so the home
			// screen stays up with the authentication text hidden.
			if (user == null)
			{
				AuthenticatingTextVisible = false;
				// Names the email signed in with, or the id from the login link, that was looked up.
				await logger.LogInfo("User " + (userId == Guid.Empty ? azureAdAuthenticationService.UserEmailAddress : userId.ToString()) + " not found");
				return;
			}

			var isSuccess = await settingsService.SaveCurrentUser(user);

			// Culture setup and navigation happen only when the user was saved, so the dashboard
			// can rely on the stored current user.
			if (isSuccess)
			{
				// Setting up app locale.
				try
				{
					string language = "";
					// Each known caption maps to a culture name; for example "Dutch" gives
					// "nl-BE", and both Chinese captions give "zh-TW". "English" gives the empty
					// name, the invariant culture, so the default resources are used. Any other
					// caption uses Language.Value as the culture name directly.
					switch (user.Language.Caption)
					{
						case "Traditional Chinese":
						case "Simplified Chinese":
							language = "zh-TW";
							break;
						case "English":
							language = "";
							break;
						case "Italian":
							language = "it-IT";
							break;
						case "Dutch":
							language = "nl-BE";
							break;
						case "Mongolian":
							language = "mn-MN";
							break;
						case "Korean":
							language = "ko-KR";
							break;
						case "Arabic":
							language = "ar-AE";
							break;
						case "Hungarian":
							language = "hu-HU";
							break;
						case "Spanish":
							language = "es-ES";
							break;
						case "Azerbaijani":
							language = "az-Latn-AZ";
							break;
						case "Japanese":
							language = "ja-JP";
							break;
						case "Portuguese":
							language = "pt-PT";
							break;
						case "Turkish":
							language = "tr-TR";
							break;
						case "Albanian":
							language = "sq-AL";
							break;
						case "Slovak":
							language = "sk-SK";
							break;
						case "Vietnamese":
							language = "vi-VN";
							break;
						case "Ukrainian":
							language = "uk-UA";
							break;
						case "Greek":
							language = "el-GR";
							break;
						case "Hindi":
							language = "hi-IN";
							break;
						case "Tamil":
							language = "ta-IN";
							break;
						case "Romanian":
							language = "ro-RO";
							break;
						case "Indonesian":
							language = "id-ID";
							break;
						case "Swedish":
							language = "sv-SE";
							break;
						case "French":
							language = "fr-FR";
							break;
						case "German":
							language = "de-DE";
							break;
						case "Finnish":
							language = "fi-FI";
							break;
						case "Georgian":
							language = "ka-GE";
							break;
						case "Bangladesh":
							language = "bn-BD";
							break;
						case "Bulgaria":
							language = "bg-BG";
							break;
						case "Persian":
							language = "fa-IR";
							break;
						case "Danish":
							language = "da-DK";
							break;
						default:
							language = user.Language.Value;
							break;
					}
					AppResources.Culture = new CultureInfo(language);
				}
				catch (Exception)
				{
					// A culture name that CultureInfo rejects, or a user without a Language, ends
					// up here and falls back to the invariant culture.
					AppResources.Culture = new CultureInfo("");
				}

				await navigation.Navigate<DashboardViewModel>();
			}
		}

		public async Task<bool> AzureAuthLogin(bool isOnline)
		{
			// If a sign-in is still pending, this returns false, so the caller's LoadUserDetails
			// stops without looking up a user.
			if (!isOnline || loginIsInProgress)
			{
				AuthenticatingText = "No internet connection";
				return !loginIsInProgress;
			}

			try
			{
				// The flag is set before SignIn and cleared in finally, so a later call can retry
				// whether SignIn returned or threw.
				this.loginIsInProgress = true;
				return await azureAdAuthenticationService.SignIn();
			}
			catch (Exception ex)
			{
				// Sign-in errors are logged and reported as a failed login instead of being thrown
				// to LoadUserDetails.
				await logger.LogInfo($"AzureAuthLogin: OnAppearing error-AzureAuthLogin-{ex}");
				AuthenticatingTextVisible = false;
				return false;
			}
			finally
			{
				this.loginIsInProgress = false;
			}
		}

		/// <summary>
		/// The setters are private and go through SetProperty, so only this view model changes the
		/// state and the view is told of each change.
		/// </summary>
		public bool AuthenticatingTextVisible
		{
			get => authenticatingTextVisible;
			private set => SetProperty(ref authenticatingTextVisible, value);
		}

		public string AuthenticatingText
		{
			get => authenticatingText;
			private set => SetProperty(ref authenticatingText, value);
		}

		public bool LoadingTextVisible
		{
			get => loadingTextVisible;
			private set => SetProperty(ref loadingTextVisible, value);
		}

	}
}
