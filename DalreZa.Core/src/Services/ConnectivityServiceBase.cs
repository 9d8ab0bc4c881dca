using System;
using System.Threading.Tasks;
using DalreZa.Contracts.Services;
using Xamarin.Essentials;

namespace DalreZa.Core.Services
{
    /// <summary>
    /// Online means the API's host answers on its port; rechecked when the device's network
    /// changes, and OnlineStatusChanged is raised when IsOnline turns.
    /// </summary>
    public abstract class ConnectivityServiceBase : IConnectivityService
    {
        protected readonly ILogger logger;
        private readonly IApiConfig apiConfig;

        protected ConnectivityServiceBase(ILogger logger, IApiConfig apiConfig)
        {
            this.logger = logger;
            this.apiConfig = apiConfig;
            Connectivity.ConnectivityChanged += async (s, e) => await RevalidateConnectivity();
        }

        public bool IsOnline { get; private set; }

        public event OnlineStatusChangedEventHandler OnlineStatusChanged;

        public abstract Task<bool> IsRemoteReachable(string host, int port = 443, int msTimeout = 1000);

        public async Task<bool> RevalidateConnectivity()
        {
            var isOnline = await IsRemoteReachable(apiConfig.Url, new Uri(apiConfig.Url).Port);
            if (isOnline != IsOnline)
            {
                IsOnline = isOnline;
                await logger.LogInfo($"Online status changed to {isOnline}");
                OnlineStatusChanged?.Invoke(this, new OnlineStatusChangedEventArgs(isOnline));
            }
            return isOnline;
        }

        /// <summary>
        /// The host of a URL; a bare host name is returned as it is.
        /// </summary>
        public string GetHostNameFromUrl(string url)
        {
            return Uri.TryCreate(url, UriKind.Absolute, out var uri) && !string.IsNullOrEmpty(uri.Host) ? uri.Host : url;
        }
    }
}
