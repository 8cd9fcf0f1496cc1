/*
 * Declares a remote component that exposes a list of Dashboard models.
 */
using System.Collections.Generic;
using PelneRix.Models;

namespace PelneRix.RemoteComponents.Dashboard
{
    public interface IDashboardService : IRemoteBaseComponentService
    {
        List<Models.Dashboard> dashboards { get; }
    }
}
