/*
 * Pairs an integer with a double amount; it is the item type of the salary, extras and discounts
 * series.
 */
using Xamarin.Forms;

namespace BeldaLor.Pages.Payslip {
    public class SalaryComposition {
        public int dummy { get; set; }
        public double value { get; set; }

        public SalaryComposition(int pDummy, double pValue) {
            dummy = pDummy;
            value = pValue;
        }
    }
}
