/*
 * Represents one payslip line for binding: an id, a description, a quantity, a signed amount, a
 * type and a toggle for showing details. The constructor negates the amount when the item is
 * flagged as a discount. The text colour, the hint text and the summary string are worked out on
 * each read from the stored values, the details toggle and localized resource text. Changing
 * detailsVisible raises notifications for the strings derived from it so that bound views re-read
 * them.
 */
using System;
using Xamarin.Forms;
using PelneRix.RemoteComponents.Payslip;
using PelneRix.Utils;
using ValueType = PelneRix.RemoteComponents.Payslip.ValueType;

namespace BeldaLor.Pages.Payslip {
    public class PayslipValuesInfo : BaseViewModel {
        public int id { get; private set; }
        public string description { get; private set; }
        public double qty { get; private set; }
        public double value { get; private set; }
        public ValueType type { get; private set; }
        private bool _detailsVisible;

        /// <summary>
        /// strOfDetailsVisible and itemTemplatePayslipValue have no setters of their own, so this
        /// setter raises their change notifications for them.
        /// </summary>
        public bool detailsVisible {
            get { return _detailsVisible; }
            set {
                setProperty(ref _detailsVisible, value, "detailsVisible");
                notifyPropertyChanged("detailsVisible");
                notifyPropertyChanged("strOfDetailsVisible");
                notifyPropertyChanged("itemTemplatePayslipValue");
            }
        }
        /// <summary>
        /// Starts fully opaque (1); callers can lower it.
        /// </summary>
        private double _opacity = 1;
        public double opacity {
            get { return _opacity; }
            set { setProperty(ref _opacity, value, "opacity"); }
        }

        public Color textColor {
            get {
                // A negative amount or a discount item always gets the third colour, whatever its
                // type; otherwise salary items get the second and every other type the first.
                return type != ValueType.vtDiscount && !(value < 0) ?
                    type != ValueType.vtSalary ?
                        Color.FromHex("#017379") :
                        Color.FromHex("#26770a")
                    : Color.FromHex("#ab443e");
            }
        }

        public PayslipValuesInfo(int pId, string pDescription, double pQty, double pValue, ValueType pType, bool pDiscount) {
            id = pId;
            description = pDescription;
            qty = pQty;
            // Discount items are stored with the opposite sign. A pValue of 25 with pDiscount true
            // becomes -25, which then also gives the discount colour in textColor.
            value = pDiscount ? pValue * -1 : pValue;
            type = pType;
        }

        public string helptextdouble {
            get { return Translation.getValueFromResource("Helptextdouble"); }
        }

        public string strOfDetailsVisible {
            get {
                // Empty once the details are shown; otherwise the localized double-tap hint.
                return detailsVisible ? "" : Translation.getValueFromResource("DoubleTapForDetails");
            }
        }

        public string detailsSelected {
            get {
                // Joins the localized headers and the fields with single spaces. For id 7 and qty
                // 2 this gives "<DetailsOf> Overtime <PayslipIdHeader> 7 <PayslipQtdHeader> 2".
                return String.Format("{0} {1} {2} {3} {4} {5}",
                    Translation.getValueFromResource("DetailsOf"),
                    description,
                    Translation.getValueFromResource("PayslipIdHeader"),
                    id,
                    Translation.getValueFromResource("PayslipQtdHeader"),
                    qty
                );
            }
        }

        public string itemTemplatePayslipValue {
            get {
                // The collapsed form gives the description and the amount, then the button and
                // contracted labels. The expanded form gives the id and quantity instead of the
                // amount. In the expanded form the quantity follows its header with no separator.
                return String.Format("{0}",
                    detailsVisible == false ?
                    description + " " + value.ToString() + ", " + Translation.getValueFromResource("SemanticLabelButton") + ", " + Translation.getValueFromResource("ExpanderContracted") :
                    description + ", " + Translation.getValueFromResource("PayslipIdHeader") + ", " + id.ToString() + ", " + Translation.getValueFromResource("PayslipQtdHeader") + qty.ToString() + ", " + Translation.getValueFromResource("SemanticLabelButton") + ", " + Translation.getValueFromResource("ExpanderExpanded")
                );
            }
        }
    }
}
