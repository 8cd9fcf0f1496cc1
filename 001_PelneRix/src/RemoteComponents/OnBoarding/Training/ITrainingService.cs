/*
 * Declares a training component. Available trainings arrive asynchronously and registered ones
 * synchronously. Further calls subscribe, cancel participation, initialize a grid and kill the
 * process.
 */
using System.Collections.Generic;
using System.Threading.Tasks;

namespace PelneRix.RemoteComponents.OnBoarding.Training
{
    public interface ITrainingService : IRemoteBaseComponentService
    {
        Task<List<Training>> getAvailableTrainings();
        List<Training> getRegisteredTrainings();
        Task<(bool success, string message)> subscribe(Training pTraining);
        Task<(bool success, string message)> cancelParticipation(Training pTraining);
        Task<(bool success, string message)> initializeGrid();
        void killProcess();
    }
}
