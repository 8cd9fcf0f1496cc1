/*
 * Shows one member's monthly payslip values for the year in selYear, keyed by a member id and a
 * process id read from a stored JSON selection. Construction sets up the month list and a
 * two-segment selector, checks the local SQLite cache, and loads values from the server at most
 * once per page. Server rows replace the table rows for the year range. With none, placeholders
 * built from cached dates, or the cached table, fill the month list. Five seconds later, when
 * online, a background pass downloads details and concepts for payslips with listed statuses,
 * stores them offline and publishes them to Settings.
 */
using BeldaLor.CustomUIComponents.Attachments;
using BeldaLor.CustomUIComponents.BaseComponents;
using BeldaLor.CustomUIComponents.Emptyview;
using BeldaLor.CustomUIComponents.Ink;
using BeldaLor.CustomUIComponents.Lookup;
using BeldaLor.CustomUIComponents.MasterPage;
using BeldaLor.CustomUIComponents.NetworkConnection;
using BeldaLor.CustomUIComponents.Time;
using BeldaLor.CustomUIComponents.Utils;
using BeldaLor.Entities;
using BeldaLor.Entities.Offline;
using BeldaLor.Entities.Tables;
using BeldaLor.Helpers;
using BeldaLor.Interfaces;
using BeldaLor.Resources.Utils;
using BeldaLor.Services;
using BeldaLor.ServicesOffline.Tables;
using BeldaLor.UWP;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;
using Plugin.FilePicker.Abstractions;
using Syncfusion.SfDiagram.XForms;
using Syncfusion.XForms.Border;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using System.Runtime.CompilerServices;
using System.Threading.Tasks;
using Xamarin.CommunityToolkit.UI.Views;
using Xamarin.Essentials;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace BeldaLor.Pages.Payslip
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class PayslipValues : ContentPageBase
    {
        //Variables
        private string IdMemberRegistry { get; set; } = string.Empty;
        private string IdLpcProcess { get; set; } = string.Empty;
        /// <summary>
        /// Guard for GetPayslipValueOnline. Once true it stays true for the life of the page, so
        /// the server load runs at most once.
        /// </summary>
        private bool PayslipValuesRequested { get; set; }

        public PayslipValues()
        {
            // InitializeComponent must run first because InitComponents works on named XAML
            // elements such as lstMonths and the segment borders.
            InitializeComponent();

            InitComponents();
        }

        private void InitComponents()
        {
            try
            {
                // The chained assignment gives Settings.SelectedOptionMenu and the page Title the
                // same resource string.
                Settings.SelectedOptionMenu = Title = AppResources.OptMenuPayrollPayment;
                Settings.SelectedFrom = Settings.FROM_PAYSLIP_VALUES;
                string processProperties = Services.Constants.GetJson(Settings.LPC_PROCESS_SELECTED);
                var LpsPropertiesJson = JObject.Parse(processProperties);
                // If the JSON lacks this key, the indexer returns null and ToString throws. The
                // catch below then only logs, and the list setup, the segment state and both loads
                // are skipped.
                IdMemberRegistry = LpsPropertiesJson["idMemberRegistry"].ToString();
                IdLpcProcess = LpsPropertiesJson["idLpcProcess"].ToString();

                //List Months
                lstMonths.HorizontalOptions = LayoutOptions.Center;
                lstMonths.HeightRequest = 50;
                lstMonths.ItemSize = 50;
                lstMonths.IsScrollBarVisible = false;
                lstMonths.SelectionMode = Syncfusion.ListView.XForms.SelectionMode.Single;
                lstMonths.ItemSpacing = new Thickness(5, 0, 5, 0);
                lstMonths.ItemTemplate = new DataTemplate(() =>
                {
                    Label labName = new Label();
                    // The "{0:MMMM}" format shows the bound date as its full month name in the
                    // current culture, so a value in March reads "March".
                    labName.SetBinding(Label.TextProperty, new Binding("value", stringFormat: "{0:MMMM}"));
                    // The item's selected flag picks the text colour through boolColorConverter,
                    // which receives "3|4" as its parameter.
                    labName.SetBinding(Label.TextColorProperty, new Binding("selected", converter: (IValueConverter)Resources["boolColorConverter"], converterParameter: "3|4"));
                    labName.VerticalTextAlignment = TextAlignment.Center;
                    labName.HorizontalOptions = LayoutOptions.CenterAndExpand;
                    labName.FontSize = 17;
                    labName.VerticalOptions = LayoutOptions.CenterAndExpand;

                    return labName;
                });

                btMonthlyPayment.SetDynamicResource(Label.StyleProperty, "LabelBarFunctionalityBold");
                btOtherPayments.SetDynamicResource(Label.StyleProperty, "LabelBarFunctionalityBold");
                stackSegmentButtons.HeightRequest = Constants.SELECTOR_HEIGHT;
                borderSegment0.HasShadow = false;
                // Using half of SELECTOR_HEIGHT as the corner radius rounds the ends fully; a
                // height of 40 would give a radius of 20.
                borderSegment0.CornerRadius = Constants.SELECTOR_HEIGHT / 2;
                // Only tablets get the fixed 400 width, and only there are borderSegment1's shadow
                // and radius set. On other idioms borderSegment1 is not touched here.
                if ((bool)(Settings.DeviceIdiom == TargetIdiom.Tablet ? true : false))
                {
                    borderSegment0.WidthRequest = 400;

                    borderSegment1.HasShadow = false;
                    borderSegment1.CornerRadius = Constants.SELECTOR_HEIGHT / 2;
                    borderSegment1.WidthRequest = 400;
                }

                // Starts on the monthly segment, which also shows layLookupProcessLpc.
                ButtonChanged(0);

                // The cache is checked first, and it calls the online fetch itself when empty. The
                // online fetch is then called again; it runs only once per page, so with an empty
                // cache the second call returns at once.
                GetOffLineMonthlyPayslipValues();
                GetPayslipValueOnline();
            }
            catch (Exception error)
            {
                _ = LogErrorTxt.SetErrorInFile(ref error, (Settings.IsConnected == NetworkAccess.Internet ? true : false), GetType().Name + " " + MethodBase.GetCurrentMethod().Name).ConfigureAwait(false);
            }
        }

        /// <summary>
        /// Builds a cell made of a padded StackLayout holding one white, right-aligned label. The
        /// label shows the bound "value" through floatConverter with "2" as its parameter.
        /// </summary>
        private DataTemplate CreatePayslipValueTemplate()
        {
            return new DataTemplate(() =>
            {
                StackLayout layValue = new StackLayout();
                layValue.Padding = new Thickness(5);
                layValue.Margin = new Thickness(0);

                Label labValue = new Label();
                labValue.VerticalTextAlignment = TextAlignment.Center;
                labValue.HorizontalOptions = LayoutOptions.EndAndExpand;
                labValue.TextColor = Color.White;
                labValue.FontSize = 12;
                labValue.SetBinding(Label.TextProperty, new Binding("value", converter: (IValueConverter)Resources["floatConverter"], converterParameter: "2"));
                layValue.Children.Add(labValue);

                return layValue;
            });
        }

        #region SegmentControlls
        async private void ClickSegmentButton_Tapped(object sender, EventArgs e)
        {
            try
            {
                // The selector is disabled while the handler runs, so taps during the scroll are
                // ignored. Every path, including the catch, turns it back on.
                stackSegmentButtons.IsEnabled = false;
                // If the sender is not a StackLayout, the cast yields null, reading ClassId
                // throws, and the catch shows the error alert.
                var stackLayout = (sender as StackLayout);

                switch (stackLayout.ClassId)
                {
                    case "0":
                        ButtonChanged(0);
                        // Both segments scroll the month list back to January 1 of the selected
                        // year.
                        await lstMonths.ScrollToAsync(new DateTime(selYear.Value, 1, 1));
                        break;

                    case "1":
                        ButtonChanged(1);
                        await lstMonths.ScrollToAsync(new DateTime(selYear.Value, 1, 1));
                        break;

                    // An unknown ClassId falls back to the monthly segment without scrolling.
                    default:
                        ButtonChanged(0);
                        break;
                }
                stackSegmentButtons.IsEnabled = true;

            }
            catch (Exception error)
            {
                _ = MessagesUtils.DisplayErrorAlertAsync(AppResources.ErrorTitle, AppResources.ErrorSelectedItems, AppResources.AcceptButtonText);
                _ = LogErrorTxt.SetErrorInFile(ref error, (Settings.IsConnected == NetworkAccess.Internet ? true : false), GetType().Name + " " + MethodBase.GetCurrentMethod().Name).ConfigureAwait(false);
                stackSegmentButtons.IsEnabled = true;
            }
        }

        /// <summary>
        /// Keeps exactly one segment border visible with its label white, dims the other label, and
        /// shows layLookupProcessLpc only for segment 0. Any id other than 0 or 1 changes nothing.
        /// </summary>
        private void ButtonChanged(int idButton)
        {
            switch (idButton)
            {
                case 0:
                    borderSegment0.IsVisible = true;
                    btMonthlyPayment.SetDynamicResource(Label.TextColorProperty, "colorWhite");
                    borderSegment1.IsVisible = false;
                    btOtherPayments.SetDynamicResource(Label.TextColorProperty, "colorCheckInNoActive");
                    layLookupProcessLpc.IsVisible = true;
                    break;

                case 1:
                    borderSegment0.IsVisible = false;
                    btMonthlyPayment.SetDynamicResource(Label.TextColorProperty, "colorCheckInNoActive");
                    borderSegment1.IsVisible = true;
                    btOtherPayments.SetDynamicResource(Label.TextColorProperty, "colorWhite");
                    layLookupProcessLpc.IsVisible = false;
                    break;
            }
        }
        #endregion SegmentControlls

        /// <summary>
        /// Reads the cached offline rows for this member, process and date range, ordered by date.
        /// Its only effect is to start the server load when that read returns no rows; the rows it
        /// finds are not shown here.
        /// </summary>
        private void GetOffLineMonthlyPayslipValues()
        {
            try
            {
                DateTime dateStartYear = new DateTime(selYear.Value, 1, 1);
                // End month: 12 for a past year; otherwise next month's number (e.g. in May 2024 →
                // June 1, 2024). In December it stays 12, so the whole year is covered.
                DateTime dateEndYear = new DateTime(selYear.Value, DateTime.Now.Year > selYear.Value || DateTime.Now.Month == 12 ? 12 : DateTime.Now.AddMonths(1).Month, 1);

                List<PayslipValuesOffLine> lstPayslipValues = (App.syncConnection.Table<PayslipValuesOffLine>().Where(m => m.IdMemberRegistry == IdMemberRegistry && m.IdLpcProcess == IdLpcProcess && m.Date >= dateStartYear && m.Date <= dateEndYear).OrderBy(p => p.Date))?.ToList();
                if (lstPayslipValues == null || lstPayslipValues.Count == 0)
                    GetPayslipValueOnline();
            }
            catch (Exception error)
            {
                _ = LogErrorTxt.SetErrorInFile(ref error, (Settings.IsConnected == NetworkAccess.Internet ? true : false), GetType().Name + " " + MethodBase.GetCurrentMethod().Name).ConfigureAwait(false);
            }
        }

        /// <summary>
        /// Being async void, it cannot be awaited. Each caller fires it and moves on, and its
        /// errors are handled inside.
        /// </summary>
        async void GetPayslipValueOnline()
        {
            // The page loads its payslip values once; later calls return at once.
            if (PayslipValuesRequested)
                return;
            PayslipValuesRequested = true;
            try
            {
                DateTime dateStartYear = new DateTime(selYear.Value, 1, 1);
                // Same range as the offline query, so the delete and the insert below cover
                // exactly the rows that the offline read selects. In December the end month stays
                // 12.
                DateTime dateEndYear = new DateTime(selYear.Value, DateTime.Now.Year > selYear.Value || DateTime.Now.Month == 12 ? 12 : DateTime.Now.AddMonths(1).Month, 1);

                // A null result becomes an empty list, so the code below can read Count and index
                // into the list without null checks.
                List<Entities.PayslipValues> lstPayslipValues = await App.apFunctions.GetMonthlyPayslipValues(IdMemberRegistry, IdLpcProcess, dateStartYear, dateEndYear, Settings.IsConnected) ?? new List<Entities.PayslipValues>();
                if (lstPayslipValues != null && lstPayslipValues.Count > 0)
                {
                    // The delete for this member, process and range runs before SetListData
                    // inserts the server list. GetActiveProcesses then runs for the same member
                    // and process.
                    await new GenericTable<Entities.PayslipValues>().DeleteAllData(IdMemberRegistry, IdLpcProcess, dateStartYear, dateEndYear, Settings.IsConnected);
                    bool i = await new GenericTable<Entities.PayslipValues>().SetListData(lstPayslipValues);
                    
                    bool r = await new GenericTable<Entities.PayslipValues>().GetActiveProcesses(IdMemberRegistry, IdLpcProcess, Settings.IsConnected);
                }
                else
                {
                    // GroupBy on Date followed by FirstOrDefault keeps one cached row per distinct
                    // date, so three cached rows on two dates give two placeholders.
                    List<PayslipValuesOffLine> lstPayslipValuesOffLine = App.syncConnection.Table<PayslipValuesOffLine>().Where(p => p.IdMemberRegistry == IdMemberRegistry && p.IdLpcProcess == IdLpcProcess && p.Date >= dateStartYear && p.Date <= dateEndYear).GroupBy(p => p.Date).Select(grp => grp.FirstOrDefault()).OrderBy(p => p.Date)?.ToList();
                    if (lstPayslipValuesOffLine != null)
                    {
                        List<Entities.PayslipValues> lstPayslipValuesDefault = new List<Entities.PayslipValues>();
                        foreach (PayslipValuesOffLine payslipOffLine in lstPayslipValuesOffLine)
                        {
                            Entities.PayslipValues payslipValues = new Entities.PayslipValues();
                            payslipValues.IdMemberRegistry = IdMemberRegistry;
                            // Each placeholder carries status "0", a zero amount and Id -1, and
                            // takes only its date from the cached row.
                            payslipValues.IdLpcPayrollStatus = "0";
                            payslipValues.IdLpcProcess = IdLpcProcess;
                            payslipValues.TotalAmount = 0;
                            payslipValues.Date = payslipOffLine.Date;
                            payslipValues.Id = -1;
                            lstPayslipValuesDefault.Add(payslipValues);
                        }
                        // Offline, this list is replaced below by GenericTable.GetData(), because
                        // the empty server list sends control to the else branch. Online it stays
                        // in place behind the alert.
                        lstMonths.ItemsSource = lstPayslipValuesDefault;
                        await lstMonths.ScrollToAsync(new DateTime(selYear.Value, 1, DateTime.Now.AddMonths(-1).Month));
                    }
                }

                // This branch is reached on any path where the server call returned an empty list.
                // With no internet connection it falls to the else branch and shows the cached
                // table instead of the alert. A null result from GetMonthlyPayslipValues counts as
                // an empty list.
                if (lstPayslipValues.Count == 0 && Settings.IsConnected == NetworkAccess.Internet)
                    await MessagesUtils.DisplayOkAlertAsync(AppResources.MessageAlertTittleInformation, AppResources.LblWithoutPayslipValues);
                else
                {
                    // After a non-empty server load this shows what GetData returns from the table
                    // SetListData wrote to. Offline it shows whatever that table already holds.
                    lstMonths.ItemsSource =  await new GenericTable<Entities.PayslipValues>().GetData();
                    await lstMonths.ScrollToAsync(new DateTime(selYear.Value, 1, lstPayslipValues.Count == 0 ? DateTime.Now.AddMonths(-1).Month : lstPayslipValues[0].Date.Day));
                }

                // After a five-second wait the offline save starts only with internet access. It
                // is not awaited, so this method ends while it runs and its errors go to its own
                // catch.
                await Task.Delay(TimeSpan.FromSeconds(5));
                if (Settings.IsConnected == NetworkAccess.Internet)
                    _ = SaveMonthlyPayslipValuesOffLineAsync(dateStartYear, dateEndYear);
            }
            catch (Exception error)
            {
                _ = MessagesUtils.DisplayErrorAlertAsync(AppResources.ErrorTitle, AppResources.ErrorSelectedItems, AppResources.AcceptButtonText);
                _ = LogErrorTxt.SetErrorInFile(ref error, (Settings.IsConnected == NetworkAccess.Internet ? true : false), GetType().Name + " " + MethodBase.GetCurrentMethod().Name).ConfigureAwait(false);
                // Re-enables the selector so an error here does not leave the segment buttons
                // locked.
                stackSegmentButtons.IsEnabled = true;
            }
        }

        /// <summary>
        /// Called from GetPayslipValueOnline after its delay, with internet access. It rebuilds the
        /// offline detail cache for the given range month by month.
        /// </summary>
        async Task SaveMonthlyPayslipValuesOffLineAsync(DateTime StartpayrollDate, DateTime EndpayrollDate)
        {
            try
            {
                // Removes the cached offline rows with a non-null Id in the range before the
                // downloads, so this pass rebuilds them.
                App.syncConnection.Table<PayslipValuesOffLine>().Where(t => t.IdMemberRegistry == IdMemberRegistry && t.IdLpcProcess == IdLpcProcess && t.Id != null && t.Date >= StartpayrollDate && t.Date <= EndpayrollDate).Delete();

                // Only payslips whose IdLpcPayrollStatus is "5" or "2" get their details and
                // concepts fetched; all others are skipped.
                List<string> lstAllowedMonths = new List<string> { "5", "2" };
                // There is no null fallback here. A null result makes the foreach throw and the
                // outer catch only logs, so nothing is saved and the Settings lists are not
                // updated.
                List<Entities.PayslipValues> lstPayslipValues = await App.apFunctions.GetMonthlyPayslipValues(IdMemberRegistry, IdLpcProcess, StartpayrollDate, EndpayrollDate, Settings.IsConnected);
                foreach (Entities.PayslipValues payslip in lstPayslipValues)
                {
                    if (!lstAllowedMonths.Contains(payslip.IdLpcPayrollStatus))
                        continue;

                    try
                    {
                        // Details are requested per payslip by the year and month of its Date, one
                        // server call each. A failure anywhere in a month is caught below and the
                        // loop moves to the next payslip.
                        List<Entities.PayslipValues> lstMonthlyDetailPayslip = await App.apFunctions.GetMonthlyDetails(IdMemberRegistry, IdLpcProcess, payslip.Date.Year, payslip.Date.Month, Settings.IsConnected);
                        if (lstMonthlyDetailPayslip != null && lstMonthlyDetailPayslip.Count > 0)
                        {
                            foreach (Entities.PayslipValues payslipValue in lstMonthlyDetailPayslip)
                            {
                                try
                                {
                                    // Each detail line gets its own concepts call by its Id. A
                                    // failure there is caught per line, so the line is saved
                                    // without concepts and the loop goes on.
                                    List<PayslipConcepts> lstPayslipConcepts = await App.apFunctions.GetPayslipConcepts(IdMemberRegistry, IdLpcProcess, payslipValue.Id, Settings.IsConnected);
                                    if (lstPayslipConcepts != null && lstPayslipConcepts.Count > 0)
                                    {
                                        payslipValue.PayslipConceptsList = lstPayslipConcepts;

                                        // This setting is overwritten on every non-empty result,
                                        // so after the loop it holds the concepts of the last
                                        // detail line that had any.
                                        Settings.WorkingMonthlyPayslipConceptsFromAnyoldDate = lstPayslipConcepts;
                                    }
                                }
                                catch (Exception er)
                                {

                                }
                            }
                            // Saved once per month, after all of that month's detail lines have
                            // been given their concepts.
                            App.apSyncMobileServices.SaveMonthlyPayslipDetailOffLine(IdMemberRegistry, IdLpcProcess, lstMonthlyDetailPayslip);
                        }
                    }
                    catch (Exception ex)
                    {

                    }
                }

                await Task.Delay(TimeSpan.FromSeconds(5));
                // The full server list is published, including payslips whose status was skipped
                // above.
                Settings.WorkingMonthlyPayslipFromAnyoldDate = lstPayslipValues;
                // This re-reads the cache for the current selYear. If that read finds nothing, it
                // calls GetPayslipValueOnline, which returns at once because the page has already loaded.
                GetOffLineMonthlyPayslipValues();
            }
            catch (Exception error)
            {
                _ = LogErrorTxt.SetErrorInFile(ref error, (Settings.IsConnected == NetworkAccess.Internet ? true : false), GetType().Name + " " + MethodBase.GetCurrentMethod().Name).ConfigureAwait(false);
            }
        }

        /// <summary>
        /// A nested StackLayout subclass that adds no members, so it lays out exactly as a
        /// StackLayout.
        /// </summary>
        public class ExStackLayout : StackLayout
        {
        }
    }
}
