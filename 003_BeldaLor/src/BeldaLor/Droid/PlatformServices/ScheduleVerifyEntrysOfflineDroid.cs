/*
 * Schedules the offline entry check to run in the background through WorkManager.
 */
using AndroidX.Work;
using System;
using Xamarin.Essentials;
using BeldaLor.PlatformServices;

namespace BeldaLor.Droid.PlatformServices
{
    public class ScheduleVerifyEntrysOfflineDroid : IVerifyEntrysOfflineService
    {        
        public void DoSchedule()
        {
            // Runs VerifyEntrysOfflineDroid about every 30 minutes. Plain Enqueue adds a new
            // periodic request on each call.
            var request = PeriodicWorkRequest.Builder.From<VerifyEntrysOfflineDroid>(TimeSpan.FromMinutes(30)).Build();
            WorkManager.GetInstance(Platform.AppContext).Enqueue(request);
        }
    }
}
