/*
 * Declares a message board component exposing bindable buffers for records, a timesheet summary
 * and a dashboard list. It also has an onboarding count and async calls to fetch that count and to
 * send a reading receipt.
 */
using System.Threading.Tasks;

namespace PelneRix.RemoteComponents.MessageBoard
{
    using BufferRecord;

    public interface IMessageBoardService : IRemoteBaseComponentService
    {
        BindableBuffer recordsBuffer { get; set; }
        /// <summary>
        /// pContinueOnCapturedContext is optional and defaults to false.
        /// </summary>
        Task<(bool success, string errorMessage)> sendMessageReadingReceipt(int pIdMessage, bool pContinueOnCapturedContext = false);
        BindableBuffer timesheetPortletSummary { get; }
        BindableBuffer dashboardList { get; }
        int onboardingQty { get; }
        Task<(bool success, string errorMessage)> getOnboardingQty();
    }
}
