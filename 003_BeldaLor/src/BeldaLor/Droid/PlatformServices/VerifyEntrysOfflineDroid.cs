/*
 * Background job that WorkManager runs to send clock entries that were saved offline.
 */
using Android.Content;
using AndroidX.Work;
using PelneRix.RemoteComponents.VirtualClockInClockOut;
using Xamarin.Forms;

namespace BeldaLor.Droid.PlatformServices
{
    public class VerifyEntrysOfflineDroid : Worker
    {
        public VerifyEntrysOfflineDroid(Context context, WorkerParameters workerParameters) : base(context, workerParameters)
        {
        }

        public override ListenableWorker.Result DoWork()
        {
            // When no Forms application is running, the job reports success without sending
            // anything.
            if (Application.Current != null)
            {
                try
                {
                    OfflineClockInOutHandler handler = new OfflineClockInOutHandler(App.client, App.database);
                    // Blocks the worker thread until sending ends. Any exception, wrapped or not,
                    // leads to Retry, so WorkManager runs the job again later.
                    _ = handler.sendEntrys(true, false).Result;
                }
                catch
                {
                    //não importa o tamanho que seja, se offline dará erro, então pedir para refazer a consulta mais tarde
                    return ListenableWorker.Result.InvokeRetry();
                }
            }

            return ListenableWorker.Result.InvokeSuccess();
        }
    }
}
