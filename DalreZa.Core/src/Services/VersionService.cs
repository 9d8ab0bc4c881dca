/*
 * Keeps a single VersionInfo row in a local SQLite file, opening the connection and creating the
 * table on the first call to either public method.
 */
using DalreZa.Core.Models;
using SQLite;
using System.Collections.Generic;
using System.IO;
using System.Threading.Tasks;
using Xamarin.Essentials;

namespace DalreZa.Core.Services
{
    public static class VersionService
    {
        static SQLiteAsyncConnection _database;

        static async Task Init()
        {
            if (_database != null)
                return;

            var databasePath = Path.Combine(FileSystem.AppDataDirectory, "CheckStatVersion.db");
            _database = new SQLiteAsyncConnection(databasePath);
            await _database.CreateTableAsync<VersionInfo>();
        }

        public static async Task<int> UpdateVersionAsync(VersionInfo versionInfo)
        {
            await Init();

            // Whatever row comes first is the one overwritten, so repeated calls update it instead
            // of adding rows. Both branches return the sqlite-net count of affected rows.
            var existingVersion = await _database.Table<VersionInfo>().FirstOrDefaultAsync();

            if (existingVersion == null)
            {
                return await _database.InsertAsync(versionInfo);
            }
            else
            {
                versionInfo.Id = existingVersion.Id; // Ensure the ID is carried over in case of an update
                return await _database.UpdateAsync(versionInfo);
            }

        }

        public static async Task<List<VersionInfo>> GetVersionsAsync()
        {
            await Init();
            // Given how UpdateVersionAsync writes, this usually holds at most one row.
            return await _database.Table<VersionInfo>().ToListAsync();
        }
    }
}
