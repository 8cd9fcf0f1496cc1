/*
 * Adds to the timesheet approval page a bindable property that holds an ApproveTimesheet value, so
 * bindings can supply that data to the page.
 */
using System.Net.Http;
using BeldaLor.Assets.Languages;
using BeldaLor.Classes;
using BeldaLor.Controls.PopUp;
using BeldaLor.DataAccessLayer;
using BeldaLor.Models;
using BeldaLor.ViewModels;
using Newtonsoft.Json;
using Xamarin.Essentials;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace BeldaLor.Pages.Timesheet
{
    /// <summary>
    /// To visualize the approve timeshhet items
    /// </summary>
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class ApproveTimesheetManualBatidas : ContentPageBase
    {
        /// <summary>
        /// No default value is passed to Create, so the property starts as null until a binding or
        /// SetValue assigns an ApproveTimesheet.
        /// </summary>
        public static readonly BindableProperty ParentValuesProperty = BindableProperty.Create(nameof(ListCollection), typeof(ApproveTimesheet), typeof(ApproveTimesheetManualBatidas));
    }
}
