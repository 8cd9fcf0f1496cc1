/*
 * Keeps at most one CustomizationModel row: set empties the table and then inserts the given
 * model, and get returns the first row, or null when the table is empty.
 */
using System;
using System.Threading.Tasks;

using PelneRix.Database.Models;
using PelneRix.Database.Services;

using SQLite;

namespace PelneRix.Database.SqLite
{
    public class CustomizationSqLite : BaseSqLiteStorage<CustomizationModel>, ICustomizationStorage
    {
        public CustomizationSqLite(SqLiteDatabase pDatabase) : base(pDatabase) { }

        public async Task<CustomizationModel> get()
        {
            if (!await initializeDatabase())
                return null;

            var lItems = await connection.Table<CustomizationModel>().ToListAsync();

            return lItems.Count > 0 ? lItems[0] : null;
        }

        public async Task set(CustomizationModel pData)
        {
            if (!await initializeDatabase())
                return;

            // Truncating first keeps the table to a single row, and passing null just clears it.
            await internalTruncate();

            if (pData != null)
                await internalInsertOrUpdate(pData);
        }
    }
}
