/*
 * Async contract to load a UserSettingsModel by user id and save one.
 */
using System.Threading.Tasks;
using PelneRix.Database.Models;

namespace PelneRix.Database.Services
{
    public interface IUserSettingsStorage
    {
        Task<UserSettingsModel> get(int pUserId);
        Task set(UserSettingsModel pData);
    }
}
