/*
 * Async contract to load a VirtualClockInOutUserConfigModel by user id and to save one.
 */
using System.Threading.Tasks;
using PelneRix.Database.Models;

namespace PelneRix.Database.Services
{
    public interface IVirtualClockInOutUserConfigStorage
    {
        Task<VirtualClockInOutUserConfigModel> get(int pUserId);
        Task set(VirtualClockInOutUserConfigModel pData);
    }
}
