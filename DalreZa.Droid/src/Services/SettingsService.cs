/*
 * Stores settings objects as JSON strings in the app's default shared preferences, one string per
 * key, on top of BaseSettingsService. Json.NET serializes and deserializes them inside Task.Run,
 * so the synchronous Commit writes run off the calling thread. If the preferences object is null,
 * saves return false, loads return fresh default instances, and clears do nothing.
 */
using Newtonsoft.Json;
using DalreZa.Core.Services;
using DalreZa.Contracts.Services;
using System;
using System.Collections.Generic;
using System.Text;
using System.Threading.Tasks;
using Android.App;
using AndroidX.Preference;
using Android.Content;

namespace DalreZa.Droid.Services
{
    public class SettingsService : BaseSettingsService
    {
        private readonly ISharedPreferences sharedPreferences;
        public SettingsService(ILogger logger) : base(logger)
        {
            sharedPreferences = PreferenceManager.GetDefaultSharedPreferences(Application.Context);
        }

        public override async Task ClearAllSettings()
        {
            // The base class clears its own state first. Then every entry in the default
            // preferences file is removed, not only the keys this service wrote.
            await base.ClearAllSettings();
            sharedPreferences?.Edit()?.Clear()?.Commit();
        }

        public override Task ClearSetting(string key)
        {
            return Task.Run(() =>
            {
                sharedPreferences?.Edit()?.Remove(key)?.Commit();
            });
        }

        public override Task<TSettings> LoadSettings<TSettings>(string key)
        {
            return Task.Run(() =>
            {
                if (sharedPreferences == null)
                    return new TSettings();
                string json = sharedPreferences.GetString(key, string.Empty);
                // A missing key reads as the empty default. A setting that was never saved or was
                // cleared therefore loads as new TSettings() rather than null.
                if (string.IsNullOrEmpty(json))
                    return new TSettings();
                return JsonConvert.DeserializeObject<TSettings>(json);
            });
        }

        public override Task<bool> SaveSettings<TSettings>(string key, TSettings model)
        {
            return Task.Run(() =>
            {
                string json = JsonConvert.SerializeObject(model);
                if (sharedPreferences == null)
                    return false;

                sharedPreferences.Edit()?.PutString(key, json)?.Commit();
                return true;
            });
        }
    }
}
