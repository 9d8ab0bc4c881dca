/*
 * Signs the user in to Azure AD through MSAL and keeps the access token, its expiry and the
 * account's user name on the instance. SignIn tries a cached token first and falls back to an
 * interactive prompt. The client id, authority and scopes are read from
 * PELSARAWebServices.Instance when the service is constructed. SignIn and SignOut each build their
 * own public client application on the shared iOS keychain group, so SignOut removes the accounts
 * that SignIn cached. Progress and failures are reported through the injected ILogger.
 */
using System;
using System.Linq;
using System.Threading.Tasks;
using Microsoft.Identity.Client;
using DalreZa.Contracts.Services;
using DalreZa.Core.Services.Interfaces;

namespace DalreZa.Core.Services
{
	public class AzureAdAuthenticationService : IAzureAdAuthenticationService
	{
		/// <summary>
		/// Read once, when the instance is created, so later changes to PELSARAWebServices.Instance
		/// do not reach an existing service.
		/// </summary>
		readonly string ClientId = PELSARAWebServices.Instance.AzureAdClientId;
		readonly string Authority = PELSARAWebServices.Instance.AzureAdAuthority;
		readonly string[] scopes = PELSARAWebServices.Instance.AzureAdScopes;
		// Sign-in and sign-out share this keychain group, so they read the same token cache on iOS.
		readonly string KeychainSecurityGroup = "com.pelsara.xamarin.oi.checkstatus";

		/// <summary>
		/// Set only by the two-argument constructor. The single-argument constructor leaves it
		/// null.
		/// </summary>
		readonly IBrowserCookiesService browserCookiesService;
        readonly ILogger logger;

        /// <summary>
        /// The flag is checked and set with no await in between, so two SignIn calls started on the
        /// same thread cannot both pass the check.
        /// </summary>
        bool inProgress = false;

		public AzureAdAuthenticationService(ILogger logger)
		{
            this.logger = logger;
		}

		public AzureAdAuthenticationService(IBrowserCookiesService browserCookiesService, ILogger logger)
		{
			this.browserCookiesService = browserCookiesService;
            this.logger = logger;
		}

		public string Token { get; internal set; }

		public DateTimeOffset ExpiresOn { get; private set; }

		public string UserEmailAddress { get; set; }

		/// <summary>
		/// Returns true only when a token was obtained. It returns false when another sign-in is
		/// running, when the interactive step fails, or when no result came back.
		/// </summary>
		public async Task<bool> SignIn()
		{
            // make sure we don't authenticate two times in a row
            if (inProgress)
            {
                await logger.LogInfo("AAD.SignIn called while another SignIn is in progress");
                return false;
            }
            inProgress = true;

            await logger.LogInfo("AAD.SignIn called");

			try
			{
				await logger.LogInfo($"Creating PublicClientApplication using Client Id '{ClientId}' and Authority '{Authority}'...");
				
				IPublicClientApplication app = PublicClientApplicationBuilder
					.Create(ClientId)
					.WithRedirectUri($"msal{ClientId}://auth")
					.WithIosKeychainSecurityGroup(KeychainSecurityGroup)
					.WithAuthority(AzureCloudInstance.AzurePublic, Authority, true)
					.Build();

                await logger.LogInfo("Calling IPublicClientApplication.TokenCache.ReadItems()...");
				var accounts = await app.GetAccountsAsync();

				AuthenticationResult result = null;

                try
                {
					await logger.LogInfo($"Calling IPublicClientApplication.AcquireTokenSilent(scopes='{scopes}', firstAccount?.UserName='{accounts.FirstOrDefault()?.Username}')...");
					// With no cached account, or a cached token that cannot be renewed silently,
					// MSAL raises MsalUiRequiredException, which leads to the interactive prompt
					// below.
					result = await app.AcquireTokenSilent(scopes, accounts.FirstOrDefault()).ExecuteAsync();
				}
                catch (MsalUiRequiredException silentEx)
				{
                    await logger.LogInfo($"MsalUiRequired: {silentEx.Message}");

					try
					{
						bool useSystemBrowser = app.IsSystemWebViewAvailable();
						useSystemBrowser = true;
                        await logger.LogInfo(useSystemBrowser 
							? $"System Browser does support Custom Tabs. Will use it to Authenticate" 
							: $"System Browser does not support Custom Tabs. Will use Embedded Web View to Authenticate");
                        
                        await logger.LogInfo($"Getting Token by calling IPublicClientApplication.AcquireTokenInteractive(scopes='{scopes}')");
						try
						{
							// Prompt.SelectAccount always shows the account picker. Any exception
							// here is only logged, which leaves result null so that the check
							// below returns false.
							result = await app.AcquireTokenInteractive(scopes)
								.WithParentActivityOrWindow(App.currentActivity)
								.WithPrompt(Prompt.SelectAccount)
								.ExecuteAsync();
						}
						catch (MsalUiRequiredException ex)
						{
                            await logger.LogException(ex);
						}
						catch (MsalException ex)
						{
                            await logger.LogException(ex);
                        }
						catch (Exception ex)
						{
                            await logger.LogException(ex);
                        }
					}
					catch (Exception ex)
					{
                        await logger.LogException(ex);
						return false;
					}
				}
				catch (Exception ee)
                {
                    await logger.LogException(ee);
					return false;
				}

				if (result == null)
				{
					return false;
				}

				// These values are updated only after a successful result, so after a failed
				// attempt the properties keep any earlier token.
				Token = result.AccessToken;
				ExpiresOn = result.ExpiresOn;
				UserEmailAddress = result.Account.Username;

				await logger.LogInfo($"Signed In Using AD: ExpiresOn='{ExpiresOn}' ");

				return true;
			}
			finally
			{
				inProgress = false;
                await logger.LogInfo($"AAD.SignIn finished.");
            }
		}

		/// <summary>
		/// Executed when an MSAL event happens.
		/// </summary>
		private async void Log(LogLevel level, string message, bool containsPii = false)
		{
			// Error-level MSAL messages go to analytics as Error events, all other levels as Info.
			if (level == LogLevel.Error)
			{
				await logger.LogInfo("Error", message);
			}
			else
			{
				await logger.LogInfo(message);
			}
		}

		public async Task SignOut()
		{
            await logger.LogInfo("AAD.SignOut called");

            // WithLogging sends MSAL messages at Info level and above to Log, with personal data
            // allowed in them.
            IPublicClientApplication app = PublicClientApplicationBuilder.Create(ClientId)
				.WithIosKeychainSecurityGroup(KeychainSecurityGroup)
				.WithLogging(Log, LogLevel.Info, true)
				.Build();

            await logger.LogInfo("Calling IPublicClientApplication.TokenCache.ReadItems()...");
			var accounts = await app.GetAccountsAsync();
            
			// Each cached account is removed in turn, so a later SignIn finds none and has to
			// prompt.
			foreach (var account in accounts)
			{
				await app.RemoveAsync(account);
			}
			// Browser cookies are cleared only on Android, through the injected cookie service.
			if (Xamarin.Forms.Device.RuntimePlatform == Xamarin.Forms.Device.Android) await browserCookiesService.ClearCookiesAsync();
		}
	}
}
