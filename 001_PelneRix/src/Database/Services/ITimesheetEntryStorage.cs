/*
 * Async contract for TimesheetEntryModel items: read all, insert, update, and delete one by id or
 * a list. Update and both deletes return an int.
 */
using System.Threading.Tasks;
using System.Collections.Generic;
using PelneRix.Database.Models;

namespace PelneRix.Database.Services
{
    public interface ITimesheetEntryStorage
    {
        Task<List<TimesheetEntryModel>> getAll();
        Task insert(TimesheetEntryModel pEntry);
        Task<int> update(TimesheetEntryModel pEntry);
        Task<int> delete(int pEntryId);
        Task<int> deleteList(List<TimesheetEntryModel> pEntries);
    }
}
