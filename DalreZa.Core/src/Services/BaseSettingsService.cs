using System.Threading.Tasks;
using DalreZa.Contracts.Models;
using DalreZa.Contracts.Services;

namespace DalreZa.Core.Services
{
    /// <summary>
    /// Settings kept by the platform; the current user is one of them, under its own key.
    /// </summary>
    public abstract class BaseSettingsService : ISettingsService
    {
        private const string CurrentUserKey = "CURRENT_USER";

        protected readonly ILogger logger;

        protected BaseSettingsService(ILogger logger)
        {
            this.logger = logger;
        }

        public abstract Task<bool> SaveSettings<TSettings>(string key, TSettings model);

        public abstract Task<TSettings> LoadSettings<TSettings>(string key) where TSettings : new();

        public abstract Task ClearSetting(string key);

        public virtual Task ClearAllSettings() => ClearSetting(CurrentUserKey);

        /// <summary>
        /// Null when no user is saved.
        /// </summary>
        public async Task<UserProfile> GetCurrentUser()
        {
            var user = await LoadSettings<UserProfile>(CurrentUserKey);
            return user.Id == System.Guid.Empty ? null : user;
        }

        public Task<bool> SaveCurrentUser(UserProfile user) => SaveSettings(CurrentUserKey, user);

        public async Task<bool> DeleteCurrentUser()
        {
            await ClearSetting(CurrentUserKey);
            return true;
        }
    }
}
