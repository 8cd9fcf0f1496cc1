/*
 * Stores one VirtualClockInOutUserConfigModel per user, found by using the user id as primary key;
 * get creates, saves and returns a default config when none exists yet.
 */
using System;
using System.Threading.Tasks;

using PelneRix.Database.Models;
using PelneRix.Database.Services;

using SQLite;

namespace PelneRix.Database.SqLite
{
    public class VirtualClockInOutUserConfigSqLite : BaseSqLiteStorage<VirtualClockInOutUserConfigModel>, IVirtualClockInOutUserConfigStorage
    {
        public VirtualClockInOutUserConfigSqLite(SqLiteDatabase pDatabase) : base(pDatabase) { }
        public async Task<VirtualClockInOutUserConfigModel> get(int pUserId)
        {
            if (!await initializeDatabase())
                return null;

            try
            {
                return await internalGet(pUserId);
            }
            catch (InvalidOperationException)
            {
                // User doesn't have a VirtualClockInOutUserConfig
                var settings = new VirtualClockInOutUserConfigModel() { userId = pUserId };
                await set(settings);
                return settings;
            }
        }

        public async Task set(VirtualClockInOutUserConfigModel pData)
        {
            if (!await initializeDatabase())
                return;

            // Insert-or-replace on the primary key, so saving a config for the same user again
            // overwrites the old row rather than adding a second one.
            await internalInsertOrUpdate(pData);
        }
    }
}
