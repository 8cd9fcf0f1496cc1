/*
 * Stores timesheet entries in SQLite but keeps each entry's password in platform SecureStorage,
 * under a key built from the entry id. Writes blank the password column around the database call
 * and then save the password by id. Reads put the password back from SecureStorage, and deleteList
 * removes the rows and their stored passwords together.
 */
using System;
using System.Collections.Generic;
using System.Threading.Tasks;

using PelneRix.Database.Models;
using PelneRix.Database.Services;

using SQLite;

using Xamarin.Essentials;

namespace PelneRix.Database.SqLite
{
    public class TimesheetEntrySqLite : BaseSqLiteStorage<TimesheetEntryModel>, ITimesheetEntryStorage
    {
        public TimesheetEntrySqLite(SqLiteDatabase pDatabase) : base(pDatabase) { }

        public async Task<List<TimesheetEntryModel>> getAll()
        {
            if (!await initializeDatabase())
                return null;

            var lEntries = await internalGetAll();
            // The password of each entry is kept in SecureStorage, not in the database file; an
            // entry stored before that still holds its own.
            foreach (var item in lEntries)
                item.userPassword = await SecureStorage.GetAsync(passwordKey(item.id)) ?? item.userPassword;

            return lEntries;
        }

        /// <summary>
        /// Key is the fixed prefix plus the id, e.g. id 42 gives "timesheetEntryPassword42"; a null
        /// id adds nothing to the prefix.
        /// </summary>
        private static string passwordKey(int? pEntryId) => "timesheetEntryPassword" + pEntryId;

        /// <summary>
        /// Writes the row with an empty password column, then keeps the password in SecureStorage
        /// under the id the row has after the write.
        /// </summary>
        private static async Task<int> writeWithoutPassword(TimesheetEntryModel pEntry, Func<TimesheetEntryModel, Task<int>> pWrite)
        {
            var lPassword = pEntry.userPassword;
            pEntry.userPassword = null;
            var lCount = await pWrite(pEntry);
            // Restored so the caller's object still holds its password after the write.
            pEntry.userPassword = lPassword;
            // A null password is saved as an empty string, so getAll later returns "" for that
            // entry rather than null.
            await SecureStorage.SetAsync(passwordKey(pEntry.id), lPassword ?? "");
            return lCount;
        }

        public async Task insert(TimesheetEntryModel pEntry)
        {
            if (!await initializeDatabase())
                return;

            await writeWithoutPassword(pEntry, internalInsertOrUpdate);
        }

        public async Task<int> update(TimesheetEntryModel pEntry)
        {
            if (!await initializeDatabase())
                return 0;

            return await writeWithoutPassword(pEntry, internalUpdate);
        }

        public async Task<int> delete(int pEntryId)
        {
            if (!await initializeDatabase())
                return 0;

            return await internalDelete(pEntryId);
        }

        public async Task<int> deleteList(List<TimesheetEntryModel> pEntries)
        {
            if (!await initializeDatabase())
                return 0;

            // Every delete is started before any is awaited, and the sum of their row counts is
            // returned: three entries of which two exist give 2, and an empty list gives 0.
            var lTasks = new List<Task<int>>();
            foreach (var item in pEntries)
            {
                lTasks.Add(internalDelete(item.id));
                SecureStorage.Remove(passwordKey(item.id));
            }

            await Task.WhenAll(lTasks);

            var lCount = 0;
            // Result does not block here because WhenAll has already completed every task.
            foreach (var item in lTasks)
                lCount += item.Result;

            return lCount;
        }
    }
}
