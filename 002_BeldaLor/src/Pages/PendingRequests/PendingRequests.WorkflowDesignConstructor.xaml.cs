/*
 * Sets up the page for one codDsnDesenho: it creates a GenericWfViewModel for the
 * WFPendentesDesenho component, marks it busy, and gives it the code and a title built from
 * dssdesenho.
 */
using BeldaLor.AppCode.Constants;
using BeldaLor.AppCode.Utils;
using BeldaLor.BusinessObjects;
using BeldaLor.Converters;
using BeldaLor.Helpers;
using BeldaLor.Service;
using BeldaLor.Service.Interfaces;
using BeldaLor.ViewModels;
using Syncfusion.ListView.XForms;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace BeldaLor.Pages.PendingRequests
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class PendingRequests : ContentPageBase
    {
        public PendingRequests(int codDsnDesenho, string dssdesenho) : base()
        {
            InitializeComponent();
            // Each page builds its own view model with a new GenericWfService.
            var pageModel = new GenericWfViewModel(new GenericWfService(), ComponentType.WFPendentesDesenho);
            ((GenericWfViewModel) pageModel).IsBusy = true;
            ((GenericWfViewModel) pageModel).CodDsnDesenho = codDsnDesenho;
            ((GenericWfViewModel) pageModel).SetPageTitle("Solicitações Pendentes - " + dssdesenho);
            // The LoadDataTemplate template is selected while the model is still flagged busy.
            SetTemplate("LoadDataTemplate");
            // The binding is set last, after the code, busy flag and title are already on the
            // model.
            BindingContext = pageModel;
        }
    }
}
