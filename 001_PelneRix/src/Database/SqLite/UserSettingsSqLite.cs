/*
 * Stores one UserSettingsModel per user, found by using the user id as primary key; get creates,
 * saves and returns default settings when the user has none.
 */
using System;
using System.Threading.Tasks;

using PelneRix.Database.Models;
using PelneRix.Database.Services;

using SQLite;

namespace PelneRix.Database.SqLite
{
    public class UserSettingsSqLite : BaseSqLiteStorage<UserSettingsModel>, IUserSettingsStorage
    {
        public UserSettingsSqLite(SqLiteDatabase pDatabase) : base(pDatabase) { }
        public async Task<UserSettingsModel> get(int pUserId)
        {
            if (!await initializeDatabase())
                return null;

            // A missing row makes the sqlite-net lookup throw InvalidOperationException, which is
            // turned into a freshly saved default with only userId set.
            try
            {
                return await internalGet(pUserId);
            }
            catch (System.InvalidOperationException)
            {
                // User don't have settings
                var settings = new UserSettingsModel() { userId = pUserId };
                await set(settings);
                return settings;
            }
        }

        public async Task set(UserSettingsModel pData)
        {
            if (!await initializeDatabase())
                return;

            await internalInsertOrUpdate(pData);
        }
    }
}
