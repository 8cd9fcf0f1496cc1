/*
 * Lets the user pick the date and hour of a new schedule entry and then save it. On initialization
 * the page loads screen date entries and the current month's available days into the shared
 * EmployeeScheduleViewModel, and turns those days into green calendar events. Tapping the date
 * label opens a calendar popup; closing it refreshes the labels and opens the hour popup, whose
 * closing refreshes them again. Both popups receive the same view model, from which the labels and
 * the final save read the choices. Saving goes through the service, pops three pages and refreshes
 * the schedule grid left on top.
 */
using PelneRix.RemoteComponents.EmployeeSchedule;
using PelneRix.Utils;
using BeldaLor.Helpers;
using BeldaLor.Pages.PopUp;
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using Syncfusion.SfCalendar.XForms;
using System.Threading.Tasks;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace BeldaLor.Pages.EmployeeSchedule
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class NewScheduleDate : ContentPageBase
    {
        private IEmployeeScheduleService _employeeSchedule { get; set; }
        /// <summary>
        /// Shared with both popups and used as the binding context; its _selectedDate, _onlyHours,
        /// _dd and _cdiConAgendaSaude drive the labels and the checks before saving.
        /// </summary>
        private EmployeeScheduleViewModel _viewModel { get; set; }

        /// <summary>
        /// Application-wide property bag, so values written here are visible beyond this page.
        /// </summary>
        private readonly IDictionary<String, Object> _appProps;
        private int _cdiAgendaSaudexProf { get; set; }

        /// <summary>
        /// Holds a single row, rebuilt on every label refresh and used as ItemsSource of both
        /// lstDateList and lstHourList.
        /// </summary>
        public ObservableCollection<ScreenDateList> collectionDatesSelections { get; private set; }
        private String _strSelect = Translation.getValueFromResource("Select");

        /// <summary>
        /// Starts as an empty string until setLblDateSelected runs in the constructor; OneWay
        /// binding.
        /// </summary>
        public static readonly BindableProperty lblDateSelectedProperty =
            BindableProperty.Create("lblDateSelected", typeof(String), typeof(NewScheduleDate), String.Empty, BindingMode.OneWay);

        public String lblDateSelected
        {
            get { return (String)GetValue(lblDateSelectedProperty); }
            set { SetValue(lblDateSelectedProperty, value); }
        }

        public static readonly BindableProperty lblHourSelectedProperty =
            BindableProperty.Create("lblHourSelected", typeof(String), typeof(NewScheduleDate), String.Empty, BindingMode.OneWay);

        public String lblHourSelected
        {
            get { return (String)GetValue(lblHourSelectedProperty); }
            set { SetValue(lblHourSelectedProperty, value); }
        }

        /// <summary>
        /// BindingContext is set before InitializeComponent so XAML bindings resolve against the
        /// view model, and setLblDateSelected comes after it because it assigns ItemsSource on
        /// lstDateList and lstHourList, which exist only once InitializeComponent has run.
        /// </summary>
        public NewScheduleDate(string pServerContext, IEmployeeScheduleService pEmployeeSchedule, EmployeeScheduleViewModel viewModel, int cdiAgendaSaudexProf)
          : base(pServerContext)
        {
            _appProps = Xamarin.Forms.Application.Current.Properties;
            _cdiAgendaSaudexProf = cdiAgendaSaudexProf;
            _employeeSchedule = pEmployeeSchedule;
            _viewModel = viewModel;
            BindingContext = _viewModel;


            InitializeComponent();


            canHideActivityIndicatorAfterInitialize = false;
            setLblDateSelected();
        }

        /// <summary>
        /// Recomputes both labels from the view model and rebinds both lists; any exception is
        /// shown to the user rather than thrown.
        /// </summary>
        private async void setLblDateSelected()
        {
            try
            {
                // Both keys are overwritten with the placeholder just before the lookups below, so
                // the lookups find them and both labels are always assigned.
                _appProps["dateSelected"] = Translation.getValueFromResource("Select");
                _appProps["hourSelected"] = Translation.getValueFromResource("Select");
                var props = Xamarin.Forms.Application.Current.Properties;

                object dateSelected;
                if (props.TryGetValue("dateSelected", out dateSelected))
                {
                    // An unset date (the DateTime default, day one of year one) shows the
                    // placeholder; otherwise the date is formatted with App.currentCultureInfo.
                    lblDateSelected = _viewModel._selectedDate.ToString("dd/MM/yyyy") == "01/01/0001" ? _strSelect : _viewModel._selectedDate.ToString("dd/MM/yyyy", App.currentCultureInfo);
                }

                object hourSelected;
                if (props.TryGetValue("hourSelected", out hourSelected))
                {
                    lblHourSelected = _viewModel._onlyHours == null ? _strSelect : _viewModel._onlyHours;
                }

                // A new collection replaces the old one instead of editing its row, so the lists
                // pick up the change through the new ItemsSource.
                collectionDatesSelections = new ObservableCollection<ScreenDateList>
                {
                    new ScreenDateList
                    {
                        dateSelected = lblDateSelected,
                        hourSelected = lblHourSelected,
                    }
                };

                lstDateList.ItemsSource = collectionDatesSelections;
                lstHourList.ItemsSource = collectionDatesSelections;
                await Task.Delay(1);
            }
            catch (Exception ex)
            {
                ScreenUtils.showException(ex);
                return;
            }
        }

        /// <summary>
        /// Runs in the background once initialization starts; the full-page indicator stays visible
        /// until the finally block, including on the early return.
        /// </summary>
        private async void initList()
        {
            showOrHideFullPageActivityIndicator(true);

            try
            {
                _viewModel.infosScreenDateList = new ObservableCollection<ScreenDateList>();

                (var lcokret, var lsMsg) = await _employeeSchedule.setInfosScreenDateList();
                // When the service reports failure its message is shown and no calendar markers
                // are built.
                if (!lcokret)
                {
                    ScreenUtils.showException(lsMsg);
                    return;
                }

                // Copies the service's list into the view model one entry at a time through
                // addInfosScreenDateList, after the view model's list was reset above.
                for (int i = 0; i < _employeeSchedule.infosSreenDateList.Count; i++)
                {
                    _viewModel.addInfosScreenDateList(_employeeSchedule.infosSreenDateList[i]);
                }

                // The free days of the month the calendar opens on, the current one, get markers.
                await _employeeSchedule.getDaysAvailable(_cdiAgendaSaudexProf, DateTime.Today.Month, DateTime.Today.Year);


                // Each available day becomes a one-day event: for cdiAno 2030, cdiMes 3,
                // dtdExecucaoPrevista 14 the event starts and ends on 14 March 2030. A combination
                // that is not a real date makes the DateTime constructor throw and stops the loop.
                for (int i = 0; i < _employeeSchedule.infosDaysAvailable.Count; i++)
                {
                    var year = _employeeSchedule.infosDaysAvailable[i].cdiAno;
                    var day = _employeeSchedule.infosDaysAvailable[i].dtdExecucaoPrevista;
                    var month = _employeeSchedule.infosDaysAvailable[i].cdiMes;

                    _viewModel.Collcetion.Add(new CalendarInlineEvent
                    {
                        StartTime = new DateTime(year, month, day),
                        EndTime = new DateTime(year, month, day),
                        Subject = "available",
                        Color = Color.Green,
                    });
                }
            }
            finally
            {
                showOrHideFullPageActivityIndicator(false);
            }
        }

        protected override void internalFinalize(List<Task> pEndTasks)
        {
        }

        /// <summary>
        /// Returns true as soon as initList has started, before its data arrives.
        /// </summary>
        protected override bool internalInitialize()
        {
            canHideActivityIndicatorAfterInitialize = false;
            try
            {
                initList();
            }
            catch (Exception ex)
            {
                ScreenUtils.showException(ex);
                return false;
            }

            return true;
        }

        /// <summary>
        /// The date popup can be dismissed by tapping the background; both of its commands only
        /// close it.
        /// </summary>
        void lblDate_Tapped(object pSender, EventArgs pE)
        {
            Popup popup = new Popup(pSender)
            {
                CloseWhenBackgroundIsClicked = true,
                WidthRequest = Application.Current.MainPage.Width * 0.95,
                HeightRequest = Application.Current.MainPage.Height * 0.9,
                animationDuration = 300,
                animationType = PopupAnimationType.patSlideFromBottom,
            };

            popup.contentTemplate = new DataTemplate(() =>
            {
                return new DatePickerEmployeeScheduleScreen(popup, _viewModel, _viewModel.Collcetion, _employeeSchedule)
                {
                    closeCommand = new Command(() =>
                    {
                        popup.closePopup();
                    }),

                    sendReceiptCommand = new Command(() =>
                    {
                        popup.closePopup();
                    })
                };
            });

            // Closing the date popup, by either command or by the background, always leads into
            // the hour popup.
            popup.onPopupClose += popupClosing;
            popup.showPopup();
        }

        private void popupClosing(object pSender, EventArgs pE)
        {
            // Labels are refreshed first so the chosen date shows before the hour popup opens.
            refreshLabels();

            // Background taps do not close this popup, so it closes only through its content.
            Popup popupHour = new Popup(pSender)
            {
                CloseWhenBackgroundIsClicked = false,
                WidthRequest = Application.Current.MainPage.Width * 0.95,
                HeightRequest = Application.Current.MainPage.Height * 0.95,
                animationDuration = 300,
                animationType = PopupAnimationType.patSlideFromBottom,
            };

            popupHour.contentTemplate = new DataTemplate(() =>
            {
                return new NewScheduleHourPopUp(popupHour, _viewModel, _employeeSchedule)
                {
                    closeCommand = new Command(() =>
                    {
                        popupHour.closePopup();
                    })
                };
            });

            // When the hour popup closes the labels are refreshed again to show the chosen hour.
            popupHour.onPopupClose += forceRefreshLabels;
            popupHour.showPopup();
        }

        private void refreshLabels()
        {
            setLblDateSelected();
        }

        /// <summary>
        /// Handler form of the refresh for popup close events; errors are shown instead of thrown.
        /// </summary>
        private void forceRefreshLabels(object pSender, EventArgs pE)
        {
            try
            {
                setLblDateSelected();
            }
            catch (Exception ex)
            {
                ScreenUtils.showException(ex);
            }
        }

        private void popupHourClosing()
        {
            setLblDateSelected();
        }
        private async void lblHour_Tapped(object sender, EventArgs e)
        {
            // A zero _dd means no date has been chosen yet, so the hour popup is refused with the
            // select-date message.
            if (_viewModel._dd == 0)
            {
                await DisplayAlert(null, getDisplayString("SelDateMsg"), getDisplayString("Ok"));
                return;
            }

            // Same hour popup as the one chained from the date popup, opened directly when a date
            // already exists.
            Popup popup = new Popup(sender)
            {
                CloseWhenBackgroundIsClicked = false,
                WidthRequest = Application.Current.MainPage.Width * 0.95,
                HeightRequest = Application.Current.MainPage.Height * 0.95,
                animationDuration = 300,
                animationType = PopupAnimationType.patSlideFromBottom,
            };

            popup.contentTemplate = new DataTemplate(() =>
            {
                return new NewScheduleHourPopUp(popup, _viewModel, _employeeSchedule)
                {
                    closeCommand = new Command(() =>
                    {
                        popup.closePopup();
                    })
                };
            });

            popup.onPopupClose += forceRefreshLabels;
            popup.showPopup();
        }
        private async void callSetSchedule(object pSender, EventArgs pE)
        {
            // Saving needs both _dd and _cdiConAgendaSaude; either being zero shows the same
            // select-date message.
            if (_viewModel._dd == 0 || _viewModel._cdiConAgendaSaude == 0)
            {
                await DisplayAlert(null, getDisplayString("SelDateMsg"), getDisplayString("Ok"));
                return;
            }

            showOrHideFullPageActivityIndicator(true);
            try
            {
                // The value checked above is passed on to setNewSchedule.
                await _employeeSchedule.setNewSchedule(_viewModel._cdiConAgendaSaude);
                ScreenUtils.showOkToast(LocalizationExtension.getDisplayString("SchedSuccesMsg"), 5000, null);

                // Three unanimated pops remove this page and the two beneath it, leaving the
                // schedule list on top.
                await App.getNavigationPage().PopAsync(false);
                await App.getNavigationPage().PopAsync(false);
                await App.getNavigationPage().PopAsync(false);

                // The as cast yields null when the top page is not an EmployeeSchedule, and then
                // no grid refresh happens.
                var screen = App.getNavigationPage().Navigation.NavigationStack[App.getNavigationPage().Navigation.NavigationStack.Count - 1] as EmployeeSchedule;

                if (screen != null)
                {
                    screen.refreshGrid();
                }
            }
            finally
            {
                // The indicator is hidden even if saving or navigation throws.
                showOrHideFullPageActivityIndicator(false);
            }
        }
    }
}
