/*
 * Async contract to load and save a single CustomizationModel.
 */
using System.Threading.Tasks;
using PelneRix.Database.Models;

namespace PelneRix.Database.Services
{
    public interface ICustomizationStorage
    {
        Task<CustomizationModel> get();
        Task set(CustomizationModel pData);
    }
}
