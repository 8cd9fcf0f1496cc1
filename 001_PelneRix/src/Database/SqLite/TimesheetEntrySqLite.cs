using System.Collections.Generic;
using System.Threading.Tasks;

using PelneRix.Database.Models;
using PelneRix.Database.Services;

using SQLite;

namespace PelneRix.Database.SqLite
{
    public class TimesheetEntrySqLite : BaseSqLiteStorage<TimesheetEntryModel>, ITimesheetEntryStorage
    {
        public TimesheetEntrySqLite(SqLiteDatabase pDatabase) : base(pDatabase) { }

        public async Task<List<TimesheetEntryModel>> getAll()
        {
            if (!await initializeDatabase())
                return null;

            return await internalGetAll();
        }

        public async Task insert(TimesheetEntryModel pEntry)
        {
            if (!await initializeDatabase())
                return;

            await internalInsertOrUpdate(pEntry);
        }

        public async Task<int> update(TimesheetEntryModel pEntry)
        {
            if (!await initializeDatabase())
                return 0;

            return await internalUpdate(pEntry);
        }

        public async Task<int> delete(int pEntryId)
        {
            if (!await initializeDatabase())
                return 0;

            return await internalDelete(pEntryId);
        }

        /// <summary>
        /// Deletes run together and the result is the number of rows removed; ids not found add 0.
        /// </summary>
        public async Task<int> deleteList(List<TimesheetEntryModel> pEntries)
        {
            if (!await initializeDatabase())
                return 0;

            var lTasks = new List<Task<int>>();
            foreach (var item in pEntries)
                lTasks.Add(internalDelete(item.id));

            await Task.WhenAll(lTasks);

            var lCount = 0;
            foreach (var item in lTasks)
                lCount += item.Result;

            return lCount;
        }
    }
}
