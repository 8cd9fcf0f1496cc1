/*
 * Holds the state of the payslip page for binding: calculation bases, payslip lines, the available
 * payslip dates and the selected one, the salary, extras and discounts series, a year range, and
 * the chosen payment segment. Callers fill the collections and use clearPayslipInfos,
 * clearPayslipDates and insertPayslipDates, which also raise the matching notifications. Most
 * labels are getters that combine localized resource strings with the current state, and the
 * setters of that state raise notifications for the labels that depend on it. The total labels
 * read currentSelectedDate directly, so a date has to be selected before they are read.
 */
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using PelneRix.Buffer;
using PelneRix.BufferRecord;
using PelneRix.RemoteComponents.Payslip;
using Xamarin.Forms;
using PelneRix.Utils;
using PelneRix.RemoteComponents;
using ValueType = PelneRix.RemoteComponents.Payslip.ValueType;

namespace BeldaLor.Pages.Payslip {
    public class PayslipViewModel : BaseViewModel {
        private ObservableCollection<PayslipTaxBaseInfo> _payslipTaxBases = new ObservableCollection<PayslipTaxBaseInfo>();

        public ObservableCollection<PayslipTaxBaseInfo> payslipTaxBases {
            get { return _payslipTaxBases; }
            set {
                // Replacing the whole collection goes through setProperty. Clearing or adding in
                // place relies on the collection's own change events.
                setProperty(ref _payslipTaxBases, value, "payslipTaxBases");
            }
        }
        
        /// <summary>
        /// These are public fields rather than properties, so reassigning them raises no change
        /// notification.
        /// </summary>
        public ObservableCollection<PayslipValuesInfo> payslipValuesInfos = new ObservableCollection<PayslipValuesInfo>();
        public ObservableCollection<PayslipAvailableDate> payslipValuesDates = new ObservableCollection<PayslipAvailableDate>();
        
        public ObservableCollection<SalaryComposition> salary { get; private set; } =  new ObservableCollection<SalaryComposition>();
        public ObservableCollection<SalaryComposition> extras { get; private set; } =  new ObservableCollection<SalaryComposition>();
        public ObservableCollection<SalaryComposition> discounts { get; private set; } =  new ObservableCollection<SalaryComposition>();

        public ObservableCollection<PayslipValuesSpecialInfo> payslipValuesSpecial = new ObservableCollection<PayslipValuesSpecialInfo>();

        /// <summary>
        /// Writing this public field directly skips the notifications that the property setter
        /// raises.
        /// </summary>
        public int _lastSegmentSelectionIndex;
        /// <summary>
        /// A value of 0 means the monthly-payment segment is selected and any other value means
        /// other payments. Both segment labels read this value, so the setter notifies both.
        /// </summary>
        public int lastSegmentSelectionIndex {
            get { return _lastSegmentSelectionIndex; }
            set {
                _lastSegmentSelectionIndex = value;
                notifyPropertyChanged("getStateMonthlyPayment");
                notifyPropertyChanged("getOtherPayments");
            }
        }
        
        private PayslipAvailableDate _currentSelectedDate;
        private BindableBuffer _lpcProcessBuffer;
        private int _dateSelectedIndex;

        public BindableBuffer lpcProcessBuffer {
            get { return _lpcProcessBuffer; }
            set {
                _lpcProcessBuffer = value;
                notifyPropertyChanged("lpcProcessBuffer");
                notifyPropertyChanged("paymentSelectionVisible");
            }
        }

        public bool paymentSelectionVisible {
            // A null buffer gives false through the null-conditional and ?? operators.
            get { return ((RPCBuffer)lpcProcessBuffer)?.hasData ?? false; }
        }
        
        /// <summary>
        /// Filled in the constructor, monthly first and other payments second, matching index 0 and
        /// 1 of lastSegmentSelectionIndex.
        /// </summary>
        public List<string> paymentsTypes { get; } = new List<string>();
                
        /// <summary>
        /// On platforms other than Android the text begins with the segment name, and on Android
        /// with a blank. The last part reads as selected when the index is 0 and as the double-tap
        /// hint otherwise.
        /// </summary>
        public string _getStateMonthlyPayment { get{ return String.Format("{0} {1} {2}",
                                                            Device.RuntimePlatform!="Android" ? Translation.getValueFromResource("MonthlyPayment"):" ",
                                                            Translation.getValueFromResource("SemanticLabelButton"),
                                                            lastSegmentSelectionIndex == 0? Translation.getValueFromResource("SelectedState"):Translation.getValueFromResource("Helptextdouble"));  } }
 
        public string getStateMonthlyPayment {
            get {
                return _getStateMonthlyPayment;
            }
            // Ignores the assigned value and only raises the change notification, so an assignment
            // just makes bindings re-read the label.
            set {
                notifyPropertyChanged("getStateMonthlyPayment");
                notifyPropertyChanged("getStateMonthlyPayment");
            }
        }

        /// <summary>
        /// Mirrors the monthly label: this one reads as selected when the index is anything other
        /// than 0.
        /// </summary>
        public string _getOtherPayments { get{ return String.Format("{0} {1} {2}",
                                                                Device.RuntimePlatform!="Android" ? Translation.getValueFromResource("OtherPayments") : " " ,
                                                                Translation.getValueFromResource("SemanticLabelButton"),
                                                                lastSegmentSelectionIndex == 0? Translation.getValueFromResource("Helptextdouble"):Translation.getValueFromResource("SelectedState"));  } }
 
        public string getOtherPayments {
            get {
                return _getOtherPayments;
            }
            set {
                notifyPropertyChanged("getOtherPayments");
                notifyPropertyChanged("getOtherPayments");
            }
        }

        public PayslipViewModel() {
            paymentsTypes.Add(BeldaLor.Helpers.LocalizationExtension.getDisplayString("MonthlyPayment"));
            paymentsTypes.Add(BeldaLor.Helpers.LocalizationExtension.getDisplayString("OtherPayments"));
        }

        /// <summary>
        /// Empties the bases and the three series in place. payslipValuesInfos,
        /// payslipValuesSpecial and the dates are left as they are.
        /// </summary>
        public void clearPayslipInfos() {
            payslipTaxBases.Clear();
            notifyPropertyChanged("payslipTaxBases");
            
            salary.Clear();
            extras.Clear();
            discounts.Clear();
            notifyPropertyChanged("salary");
            notifyPropertyChanged("extras");
            notifyPropertyChanged("discounts");
        }

        public void clearPayslipDates() {
            payslipValuesDates.Clear();
            // hasDateToSelect is derived from the count, so it is the property to notify.
            notifyPropertyChanged("hasDateToSelect");
        }

        public void insertPayslipDates(PayslipAvailableDate pItem) {
            // Each date is inserted at the front: inserting A and then B gives [B, A].
            payslipValuesDates.Insert(0, pItem);
            notifyPropertyChanged("hasDateToSelect");
            notifyPropertyChanged("payslipValuesDates");
        }

        public PayslipAvailableDate currentSelectedDate {
            get { return _currentSelectedDate; }
            set {
                // Raises notifications even when the same date is assigned again, including
                // hasSelectedDate, which is derived from this value.
                _currentSelectedDate = value;
                notifyPropertyChanged("currentSelectedDate");
                notifyPropertyChanged("hasSelectedDate");
                notifyPropertyChanged("payslipValuesDates");
            }
        }

        public bool hasSelectedDate { get { return currentSelectedDate != null; } }

        public bool hasDateToSelect { get { return payslipValuesDates.Count > 0; } }

        public int dateSelectedIndex {
            get { return _dateSelectedIndex; }
            set {
                setProperty(ref _dateSelectedIndex, value, "dateSelectedIndex");
            }
        }

        public string conctDescValue {
            get { return String.Format("{0} {1}", Translation.getValueFromResource("PayslipDescriptionHeader"), Translation.getValueFromResource("PayslipValueHeader")); }
        }

        public string calculationBasesTitleStatus {
            get {
                // The last part switches between the expanded and contracted wording according to
                // basesCalcOpened.
                return String.Format("{0} {1} {2}",
                            Translation.getValueFromResource("CalculationBases"),
                            Translation.getValueFromResource("SemanticLabelButton"),
                            (basesCalcOpened ? Translation.getValueFromResource("ExpanderExpanded") : Translation.getValueFromResource("ExpanderContracted")));
            }
        }

        public string payslipTotalEarningsLabel {
            get {
                // Reads currentSelectedDate with no null check, so read this only while
                // hasSelectedDate is true; the same holds for the two labels below.
                return String.Format("{0} {1}", Translation.getValueFromResource("PayslipTotalEarnings"), currentSelectedDate.totalEarnings);
            }
        }

        public string payslipTotalDiscountsLabel {
            get {
                return String.Format("{0} {1}", Translation.getValueFromResource("PayslipTotalDiscounts"), currentSelectedDate.totalDiscounts);
            }
        }

        public string payslipNetTotalLabel {
            get {
                return String.Format("{0} {1}", Translation.getValueFromResource("PayslipNetTotal"), currentSelectedDate.netAmount);
            }
        }
        /// <summary>
        /// Thickness takes left, top, right, bottom, so the card starts with 15 on each side, -10
        /// at the top and 20 at the bottom.
        /// </summary>
        private Thickness _netSalaryCardMargin = new Thickness(15,-10,15,20);
        public Thickness netSalaryCardMargin {
            get {
                return _netSalaryCardMargin;
            }
            set {
                setProperty(ref _netSalaryCardMargin, value, "netSalaryCardMargin");
            }
        }

        private bool _basesCalcOpened;
        public bool basesCalcOpened {
            get { return _basesCalcOpened; }
            set {
                setProperty(ref _basesCalcOpened, value, "basesCalcOpened");
                // calculationBasesTitleStatus depends on this flag and has no setter, so it is
                // notified here.
                notifyPropertyChanged("calculationBasesTitleStatus");
            }
        }

        /// <summary>
        /// Starts at Int32.MinValue, and lastYear at Int32.MaxValue, so the range has no limit
        /// until both are set.
        /// </summary>
        private int _firstYear = Int32.MinValue;
        public int firstYear {
            get { return _firstYear; }
            set {
                setProperty(ref _firstYear, value, "firstYear");
            }
        }

        private int _lastYear = Int32.MaxValue;
        public int lastYear {
            get { return _lastYear; }
            set {
                setProperty(ref _lastYear, value, "lastYear");
            }
        }

        private int _selectedYear;
        public int selectedYear {
            get { return _selectedYear; }
            set {
                setProperty(ref _selectedYear, value, "selectedYear");
            }
        }

        /// <summary>
        /// Computed once at construction: false on iOS and true on every other platform.
        /// </summary>
        public bool saveButtonVisible { get; } = Device.RuntimePlatform != Device.iOS;

        public int saveButtonCol { get { return 0; } }
        public int saveButtonColSpan { get { return 1; } }

        /// <summary>
        /// With the save button shown, save sits at column 0 and share at column 1, each spanning
        /// one column. With it hidden, share takes column 0 and spans both columns.
        /// </summary>
        public int shareButtonCol { get { return saveButtonVisible ? 1 : 0; } }
        public int shareButtonColSpan { get { return saveButtonVisible ? 1 : 2; } }

        /// <summary>
        /// Has the same fields, sign handling and colour rule as PayslipValuesInfo but different
        /// colour values. Its detailsVisible setter raises only its own notification, and it has no
        /// derived text members.
        /// </summary>
        public class PayslipValuesSpecialInfo : BaseViewModel {
            public int id { get; private set; }
            public string description { get; private set; }
            public double qty { get; private set; }
            public double value { get; private set; }
            public ValueType type { get; private set; }
            private bool _detailsVisible;

            public bool detailsVisible {
                get { return _detailsVisible; }
                set {
                    setProperty(ref _detailsVisible, value, "detailsVisible");
                }
            }
            private double _opacity = 1;
            public double opacity {
                get { return _opacity; }
                set { setProperty(ref _opacity, value, "opacity"); }
            }

            public Color textColor {
                get {
                    // A negative amount or a discount type gives the third colour. Otherwise
                    // salary items get the second colour and every other type gets the first.
                    return type != ValueType.vtDiscount && !(value < 0) ?
                        type != ValueType.vtSalary ?
                            Color.FromHex("#217C83") :
                            Color.FromHex("#54751A")
                        : Color.FromHex("#B44D46");
                }
            }

            public PayslipValuesSpecialInfo(int pId, string pDescription, double pQty, double pValue, ValueType pType, bool pDiscount) {
                id = pId;
                description = pDescription;
                qty = pQty;
                // A discount flag flips the sign, so 40 becomes -40 and -40 becomes 40.
                value = pDiscount ? pValue * -1 : pValue;
                type = pType;
            }
        }
    }
}
