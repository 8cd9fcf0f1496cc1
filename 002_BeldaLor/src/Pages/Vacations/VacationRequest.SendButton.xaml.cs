/*
 * Sends the vacation request after the user confirms, copying the page's period state onto the
 * request service first; on success it leaves the page and shows a toast whose callback opens the
 * rating dialog, otherwise it shows the returned message.
 */
using PelneRix.RemoteComponents.VacationRequest;
using BeldaLor.Helpers;
using System;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;
using static BeldaLor.Helpers.ScreenUtils;

namespace BeldaLor.Pages.Vacations
{
    public partial class VacationRequest : ContentPageBase
    {
        private async void btnSendClicked(object pSender, EventArgs pE)
        {
            // The page is left untouched if the user picks Cancel.
            var result = await DisplayAlert(getDisplayString("YourRequestWillBeSend"), getDisplayString("DoYouWantContinue"), getDisplayString("Ok"), getDisplayString("Cancel"));
            if (!result)
                return;

            showOrHideFullPageActivityIndicator(true);
            try
            {
                // These four values are assigned before sendRequest is awaited.
                vacationRequestService.periodRest = periodRestId;
                vacationRequestService.qtyPeriodsAdded = _periodAdded;
                vacationRequestService.statusPeriodsToSend = buildStrPeriodStatus();
                vacationRequestService.removedPksToSend = _removedPks;

                var (sended, resultMessage) = await vacationRequestService.sendRequest();
                if (sended)
                {
                    await App.getNavigationPage().PopAsync();
                    showOkToast(getDisplayString("VacationRequestSent"),2000, async () => await App.showAppRatingDialog()); 
                }
                else ScreenUtils.showException(resultMessage);
            }
            finally
            {
                // In finally, so the indicator is hidden even when sending or navigation throws.
                showOrHideFullPageActivityIndicator(false);
            }
        }
    }
}
