/*
 * Handles the delete and share buttons of a report popup, both acting on the report held in
 * _reportId. Delete removes it through ReportSignatureService, refreshes the notification page's
 * signature reports, shows any error message, then closes the popup. Share runs the static share
 * routine on a background task behind the loading screen.
 */
namespace BeldaLor.Pages.Report;


using System;

using Xamarin.Essentials;
using System.Threading.Tasks;
using BeldaLor.Pages.Packs;
using BeldaLor.Pages.Main;
using BeldaLor.Pages.Login;
using Syncfusion.ListView.XForms;
using static Helpers.OrderDelegatesProvider;
using BeldaLor.CustomUIComponents.Creations;
using Xamarin.Forms.Xaml;

using BeldaLor.CustomUIComponents.Inputs.Lookup;
using BeldaLor.Databases.Entities.Notifications;
using BeldaLor.DataServices;
using Helpers;
using BeldaLor.CustomUIComponents;
using Syncfusion.XForms.Buttons;
using Newtonsoft.Json;
using System.Net.Http;

[XamlCompilation(XamlCompilationOptions.Compile)]
public partial class ReportList : ContentPageBase
{



    public ReportList()
    {
        InitializeComponent();




    }

   

   
    private async void deleteClicked(object s, EventArgs e)
    {


    
        var service = new ReportSignatureService();
        // The delete completes before the reload starts, and the popup closes after both.
        try
        {
            await service.DeleteAsync(_reportId);
            await App.GetServiceInstance().GetNotificationPage().LoadSignatureReports();
        }
        catch (Exception ex)
        {
            // If the delete throws, the reload is skipped and only the exception message is shown.
            ScreenUtils.showException(ex.Message);
        }

        // The popup closes after success or a caught failure.
        App.GetReportPopup().ClosePopup();
    }

    private void shareClicked(object s , EventArgs e)
    {
        // Task.Run moves the share call off the UI thread, and the loading screen stays up until
        // that task ends.
        App.GetLoadingScreen().ShowScreenUntilFinished(Task.Run(() => {

            ReportListActionsPage.shareClickedStatic(_reportId, "filled");
        }));

    }


}
