/*
 * Stores, loads and clears settings by string key, with helpers for the current user profile.
 */
using DalreZa.Contracts.Models;
using System.Threading.Tasks;

namespace DalreZa.Contracts.Services
{
    public interface ISettingsService
    {
        Task<bool> SaveSettings<TSettings>(string key, TSettings model);

        /// <summary>
        /// The new() constraint lets an implementation create a fresh instance when nothing is
        /// stored.
        /// </summary>
        Task<TSettings> LoadSettings<TSettings>(string key) where TSettings : new();

        Task ClearSetting(string key);

        Task ClearAllSettings();

        Task<UserProfile> GetCurrentUser();

        Task<bool> SaveCurrentUser(UserProfile user);

        Task<bool> DeleteCurrentUser();
    }
}
