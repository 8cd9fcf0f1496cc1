using BeldaLor.Libraries.Http;
using Syncfusion.SfRating.XForms;
using BeldaLor.Pages.Report;
using BeldaLor.Utils;
using System.Resources;
using BeldaLor.Helpers.Extension;
using BeldaLor.CustomUIComponents.CEHBottomSheet;
using BeldaLor.CustomUIComponents;
using BeldaLor.CustomUIComponents.Components.EmptyState;
using BeldaLor.Pages.Reclamacoes;
using BeldaLor.Helpers;
using BeldaLor.CustomUIComponents.Components.VariantIcon;
using BeldaLor.Pages.EHFooter;
using BeldaLor.Pages.Notification;
using BeldaLor.Pages.Select;
using BeldaLor.CustomUIComponents.Components.Label;

using BeldaLor.CustomUIComponents.Animations;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;
using BeldaLor.Pages;

namespace BeldaLor.Pages.Report
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class ReportList : ContentPageBase
    {

    }
}
