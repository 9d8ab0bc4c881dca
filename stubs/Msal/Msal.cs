// Stand-in for Microsoft.Identity.Client (Azure AD sign-in). The interactive sign-in signs in the
// account named by DALREZA_SIGNIN_USER, or is cancelled by the user when it is unset; a silent
// sign-in works for an account signed in before in this run. Tokens are random, valid one hour.
using System;
using System.Collections.Generic;
using System.Linq;
using System.Security.Cryptography;
using System.Threading.Tasks;

namespace Microsoft.Identity.Client
{
    public enum LogLevel
    {
        Error = 0,
        Warning = 1,
        Info = 2,
        Verbose = 3
    }

    public enum AzureCloudInstance
    {
        None = 0,
        AzurePublic = 1
    }

    public enum Prompt
    {
        SelectAccount = 0
    }

    public delegate void LogCallback(LogLevel level, string message, bool containsPii);

    public class MsalException : Exception
    {
        public MsalException(string errorCode, string errorMessage) : base(errorMessage)
        {
            ErrorCode = errorCode;
        }

        public string ErrorCode { get; }
    }

    public class MsalClientException : MsalException
    {
        public MsalClientException(string errorCode, string errorMessage) : base(errorCode, errorMessage)
        {
        }
    }

    public class MsalUiRequiredException : MsalException
    {
        public MsalUiRequiredException(string errorCode, string errorMessage) : base(errorCode, errorMessage)
        {
        }
    }

    public interface IAccount
    {
        string Username { get; }
    }

    internal class Account : IAccount
    {
        public string Username { get; set; }
    }

    public class AuthenticationResult
    {
        internal AuthenticationResult(IAccount account)
        {
            Account = account;
            AccessToken = Convert.ToBase64String(RandomNumberGenerator.GetBytes(32));
            ExpiresOn = DateTimeOffset.Now.AddHours(1);
        }

        public string AccessToken { get; }

        public DateTimeOffset ExpiresOn { get; }

        public IAccount Account { get; }
    }

    public class PublicClientApplicationBuilder
    {
        public static PublicClientApplicationBuilder Create(string clientId) => new PublicClientApplicationBuilder();

        /// <summary>
        /// This and the following With methods return the builder unchanged, so the redirect URI
        /// and authority given here have no effect, while MSAL uses them to set up the client.
        /// </summary>
        public PublicClientApplicationBuilder WithRedirectUri(string redirectUri) => this;

        public PublicClientApplicationBuilder WithIosKeychainSecurityGroup(string keychainSecurityGroup) => this;

        public PublicClientApplicationBuilder WithAuthority(AzureCloudInstance azureCloudInstance, string tenant, bool validateAuthority) => this;

        /// <summary>
        /// The logging callback is never called in this stub, so it receives none of the log
        /// messages that MSAL would pass to it.
        /// </summary>
        public PublicClientApplicationBuilder WithLogging(LogCallback loggingCallback, LogLevel logLevel, bool enablePiiLogging) => this;

        public IPublicClientApplication Build() => new PublicClientApplication();
    }

    public interface IPublicClientApplication
    {
        Task<IEnumerable<IAccount>> GetAccountsAsync();

        AcquireTokenSilentParameterBuilder AcquireTokenSilent(IEnumerable<string> scopes, IAccount account);

        AcquireTokenInteractiveParameterBuilder AcquireTokenInteractive(IEnumerable<string> scopes);

        bool IsSystemWebViewAvailable();

        Task RemoveAsync(IAccount account);
    }

    internal class PublicClientApplication : IPublicClientApplication
    {
        /// <summary>
        /// Accounts signed in during this run.
        /// </summary>
        internal static readonly List<IAccount> Accounts = new List<IAccount>();

        public Task<IEnumerable<IAccount>> GetAccountsAsync()
        {
            lock (Accounts)
            {
                return Task.FromResult<IEnumerable<IAccount>>(Accounts.ToList());
            }
        }

        public AcquireTokenSilentParameterBuilder AcquireTokenSilent(IEnumerable<string> scopes, IAccount account) => new AcquireTokenSilentParameterBuilder(account);

        public AcquireTokenInteractiveParameterBuilder AcquireTokenInteractive(IEnumerable<string> scopes) => new AcquireTokenInteractiveParameterBuilder();

        /// <summary>
        /// Fixed to true in this stub, whereas MSAL checks whether the device actually offers a
        /// system browser or web view for sign-in.
        /// </summary>
        public bool IsSystemWebViewAvailable() => true;

        public Task RemoveAsync(IAccount account)
        {
            lock (Accounts)
            {
                Accounts.Remove(account);
            }
            return Task.CompletedTask;
        }
    }

    public class AcquireTokenSilentParameterBuilder
    {
        private readonly IAccount account;

        internal AcquireTokenSilentParameterBuilder(IAccount account)
        {
            this.account = account;
        }

        public Task<AuthenticationResult> ExecuteAsync()
        {
            lock (PublicClientApplication.Accounts)
            {
                if (account == null || !PublicClientApplication.Accounts.Contains(account))
                {
                    throw new MsalUiRequiredException("user_null", "No account or login hint was passed to the AcquireTokenSilent call.");
                }
            }
            return Task.FromResult(new AuthenticationResult(account));
        }
    }

    public class AcquireTokenInteractiveParameterBuilder
    {
        public AcquireTokenInteractiveParameterBuilder WithParentActivityOrWindow(object parent) => this;

        public AcquireTokenInteractiveParameterBuilder WithPrompt(Prompt prompt) => this;

        public Task<AuthenticationResult> ExecuteAsync()
        {
            var user = Environment.GetEnvironmentVariable("DALREZA_SIGNIN_USER");
            if (string.IsNullOrEmpty(user))
            {
                throw new MsalClientException("authentication_canceled", "User canceled authentication.");
            }
            var account = new Account { Username = user };
            lock (PublicClientApplication.Accounts)
            {
                PublicClientApplication.Accounts.Add(account);
            }
            return Task.FromResult(new AuthenticationResult(account));
        }
    }
}
